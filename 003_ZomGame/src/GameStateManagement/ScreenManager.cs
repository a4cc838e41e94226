using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Keeps the stack of screens: updates them from the top down, hands the input to the top
    /// screen only, and draws them from the bottom up so later screens lie over earlier ones.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        public static ScreenManager Instance { get; private set; }

        /// <summary>
        /// Set once the game has crashed; the screens are no longer updated from then on.
        /// </summary>
        public bool HandledException { get; set; }

        public SpriteBatch SpriteBatch { get; private set; }
        public SpriteFont Font { get; private set; }

        /// <summary>
        /// A 1x1 white texture, stretched and tinted to draw plain rectangles.
        /// </summary>
        public Texture2D BlankTexture { get; private set; }

        private List<GameScreen> screens = new List<GameScreen>();
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        private InputState input = new InputState();

        public ScreenManager(Game game) : base(game)
        {
            Instance = this;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Game.Content.Load<SpriteFont>("Font");
            BlankTexture = new Texture2D(GraphicsDevice, 1, 1);
            BlankTexture.SetData(new[] { Color.White });
        }

        public override void Update(GameTime gameTime)
        {
            if (HandledException)
            {
                return;
            }

            input.Update();

            // A copy, since screens may add or remove screens while they update.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            for (int i = screensToUpdate.Count - 1; i >= 0; i--)
            {
                GameScreen screen = screensToUpdate[i];
                screen.Update(gameTime, otherScreenHasFocus);

                if (!otherScreenHasFocus)
                {
                    screen.HandleInput(input);
                    otherScreenHasFocus = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();
            foreach (GameScreen screen in screens)
            {
                screen.Draw(gameTime);
            }
            SpriteBatch.End();
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ScreenManager = this;
            screen.ControllingPlayer = controllingPlayer;
            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            screens.Remove(screen);
        }

        /// <summary>
        /// A copy of the stack, bottom first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }
    }
}
