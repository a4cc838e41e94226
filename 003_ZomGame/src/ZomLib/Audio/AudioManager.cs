using Microsoft.Xna.Framework;

namespace ZomLib.Audio
{
    /// <summary>
    /// The game's audio component; it holds the game it is given and nothing plays through it yet.
    /// </summary>
    public class AudioManager : IGameComponent
    {
        public Game Game { get; set; }

        public void Initialize()
        {
        }
    }
}
