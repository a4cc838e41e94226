using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZomLib.Audio;
using Core;
using GameStateManagement;
using ZomLib;
using DebugUtil;

namespace ZomGame
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class ZomGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public static bool handledException = false;
        private CrashScreen crashScreen;

        public ZomGame()
        {
            graphics = new GraphicsDeviceManager(this);

            SetupGraphics();
            
            Content.RootDirectory = "Content";
        }

        protected void SetupGraphics()
        {
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // A depth format with a stencil buffer is requested; LoadContent then sets the default
            // depth-stencil state.
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            this.screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            // The audio manager is given the game before it is added, so it holds the reference by
            // the time the components are initialized.
            Singleton<AudioManager>.Instance.Game = this;
            Components.Add(Singleton<AudioManager>.Instance);
            Components.Add(Singleton<SaveManager>.Instance);
            Components.Add(Singleton<RumbleManager>.Instance);

            Components.Add(Singleton<TrialManager>.Instance);
            Components.Add(Singleton<PresenceManager>.Instance);
            // Presence starts as in-menus because the game opens on the title menus.
            Singleton<PresenceManager>.Instance.PresenceMode = GamerPresenceMode.InMenus;

            // Gamer services are added here alongside the trial and presence managers that use
            // them; base.Initialize then initializes every component added above.
            Components.Add(new GamerServicesComponent(this));

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            
            // The background, main menu and press-start screens are loaded together behind a
            // loading screen.
            LoadingScreen.Load(screenManager, true, true, null,
                               new BackgroundScreen(),
                               new MainMenuScreen(false),
                               new PressStartScreen());

            crashScreen = new CrashScreen(this);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Once an exception is caught, normal updating stops for good; only the crash screen
            // runs and any controller's A button exits. handledException is never reset.
            try
            {
                if (handledException)
                {
                    crashScreen.Update(gameTime);
                    // All four controller slots are polled because the player who crashed may not
                    // be on slot one.
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) ||
                        GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A) ||
                        GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.A) ||
                        GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.A))
                    {
                        Exit();
                    }
                }
                else
                {
                    base.Update(gameTime);
                }
            }
            catch (Exception e)
            {
                // Only the first failure is recorded, so the crash screen keeps the original
                // message and stack trace rather than a later fault raised while already in the
                // crash state.
                if (!handledException)
                {
                    HandleCriticalError(e.Message + "\n" + e.StackTrace);
                    handledException = true;
                    // The screen manager gets the same flag so it can react to the crash state as
                    // well.
                    ScreenManager.Instance.HandledException = true;
                }
                
            }
            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            try
            {
                GraphicsDevice.Clear(Color.Black);
                if (handledException)
                {
                    // crashScreen is created in LoadContent, so this path assumes content has
                    // loaded before the first failure.
                    crashScreen.Draw(gameTime);
                }
                else
                {
                    base.Draw(gameTime);
                }
            }
            catch (Exception e)
            {
                // Draw faults overwrite the crash screen text every frame they recur but do not
                // set handledException, so drawing keeps retrying base.Draw until Update also
                // fails.
                HandleCriticalError(e.Message + "\n" + e.StackTrace);
            }
            
        }

        protected override bool BeginDraw()
        {
            return base.BeginDraw();
        }

        protected override void EndDraw()
        {
            base.EndDraw();
        }

        protected void HandleCriticalError(string callstack)
        {
            crashScreen.TitleMessage = "Something Evil happened! Sorry! Email support@studio.example";
            crashScreen.Callstack = callstack;
        }
    }
}
