using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Shows "Press Start" until a player presses it, then leaves the screen below to take over.
    /// </summary>
    public class PressStartScreen : GameScreen
    {
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuSelect(ControllingPlayer))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            DrawCentredText("Press Start", 0, Color.White);
        }
    }
}
