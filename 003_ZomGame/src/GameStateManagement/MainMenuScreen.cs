using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// The title menu. Its one entry, Exit, ends the game.
    /// </summary>
    public class MainMenuScreen : GameScreen
    {
        private bool startPressed;

        /// <summary>
        /// Until Start has been pressed the menu stays hidden behind the press-start screen; it
        /// shows once it has the focus.
        /// </summary>
        public MainMenuScreen(bool startPressed)
        {
            this.startPressed = startPressed;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
            if (!otherScreenHasFocus)
            {
                startPressed = true;
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuSelect(ControllingPlayer))
            {
                ScreenManager.Game.Exit();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (startPressed)
            {
                DrawCentredText("Main Menu", -60, Color.White);
                DrawCentredText("Exit", 0, Color.Yellow);
            }
        }
    }
}
