/*
 * Turns a crash message and a stack trace into a screen the player can read. Update cuts the trace
 * to the rows and widths that fit the viewport and keeps the result in visibleCallstack. Draw
 * prints the title in red, with the cut trace below it in white at a smaller scale. Update cuts
 * again only when Callstack differs from the text it last cut, so it has to run after Callstack is
 * set and before Draw can show the new trace.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DebugUtil
{
    /// <summary>
    /// Shows the crash message and the stack trace once the game has crashed.
    /// </summary>
    public class CrashScreen
    {
        private const int Margin = 40;
        private const float CallstackScale = 0.7f;

        public string TitleMessage { get; set; } = string.Empty;
        public string Callstack { get; set; } = string.Empty;

        private Game game;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private string cutFrom;
        private string visibleCallstack = string.Empty;

        public CrashScreen(Game game)
        {
            this.game = game;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            font = game.Content.Load<SpriteFont>("Font");
        }

        /// <summary>
        /// Cuts the stack trace to the lines and characters that fit on the screen.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // cutFrom starts as null while Callstack starts empty, so the first call always cuts;
            // later calls return at once until a different trace is set.
            if (Callstack == cutFrom)
            {
                return;
            }
            cutFrom = Callstack;

            Viewport viewport = game.GraphicsDevice.Viewport;
            float maxWidth = viewport.Width - 2 * Margin;
            // The space left below the title and the blank row after it, counted in scaled rows.
            // For example, a 720-high viewport with a line spacing of 20 gives (720 - 80 - 40) /
            // (20 * 0.7) = 42.8, which truncates to 42 rows.
            int maxLines = (int)((viewport.Height - 2 * Margin - 2 * font.LineSpacing) / (font.LineSpacing * CallstackScale));

            List<string> lines = new List<string>();
            foreach (string line in Callstack.Split('\n'))
            {
                // Rows past maxLines are dropped, not wrapped.
                if (lines.Count == maxLines)
                {
                    break;
                }

                // Splitting on '\n' leaves the '\r' of CRLF line ends in place, and trimming it
                // keeps that character out of the measured width.
                string cut = line.TrimEnd('\r');
                // Drops one character at a time from the end until the scaled width fits.
                while (font.MeasureString(cut).X * CallstackScale > maxWidth)
                {
                    cut = cut.Substring(0, cut.Length - 1);
                }
                lines.Add(cut);
            }

            visibleCallstack = string.Join("\n", lines);
        }

        public void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(font, TitleMessage, new Vector2(Margin, Margin), Color.Red);
            // The trace starts two line spacings below the title and is drawn at the same 0.7
            // scale that Update measured with, so the cut rows fit.
            spriteBatch.DrawString(font, visibleCallstack, new Vector2(Margin, Margin + 2 * font.LineSpacing), Color.White,
                                   0, Vector2.Zero, CallstackScale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
