using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Fills the screen behind the menus; a plain colour stands in until there is background art.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Draw(ScreenManager.BlankTexture, ScreenManager.GraphicsDevice.Viewport.Bounds, Color.DarkSlateGray);
        }
    }
}
