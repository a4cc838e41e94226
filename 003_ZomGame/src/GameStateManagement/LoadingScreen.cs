using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Takes over from the screens that are there, then adds the screens it was given.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        private bool loadingIsSlow;
        private bool resetElapsedTime;
        private bool loadingMessageDrawn;
        private GameScreen[] screensToLoad;

        private LoadingScreen(bool loadingIsSlow, bool resetElapsedTime, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.resetElapsedTime = resetElapsedTime;
            this.screensToLoad = screensToLoad;
        }

        /// <summary>
        /// loadingIsSlow shows "Loading..." for a frame before the screens are added;
        /// resetElapsedTime keeps the game from catching up on the time the loading took; the
        /// controlling player is handed to every loaded screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, bool resetElapsedTime,
                                PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, resetElapsedTime, screensToLoad), controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
            if (loadingIsSlow && !loadingMessageDrawn)
            {
                return;
            }

            ExitScreen();
            foreach (GameScreen screen in screensToLoad)
            {
                ScreenManager.AddScreen(screen, ControllingPlayer);
            }

            if (resetElapsedTime)
            {
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (loadingIsSlow)
            {
                DrawCentredText("Loading...", 0, Color.White);
                loadingMessageDrawn = true;
            }
        }
    }
}
