using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// One layer of the screen stack, such as a menu or the background behind it.
    /// </summary>
    public abstract class GameScreen
    {
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose input the screen takes; null takes any player's.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// Called every frame; otherScreenHasFocus is true while a screen above this one takes the
        /// input.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
        }

        /// <summary>
        /// Called only for the top screen.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Called inside the screen manager's SpriteBatch.Begin and End.
        /// </summary>
        public abstract void Draw(GameTime gameTime);

        public void ExitScreen()
        {
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Draws text centred on the screen, moved down by yOffset.
        /// </summary>
        protected void DrawCentredText(string text, float yOffset, Color color)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 size = ScreenManager.Font.MeasureString(text);
            Vector2 position = new Vector2(viewport.Width - size.X, viewport.Height - size.Y) / 2 + new Vector2(0, yOffset);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, text, position, color);
        }
    }
}
