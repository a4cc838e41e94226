using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ZomLib
{
    // The game adds these managers as components; nothing calls more of them yet.

    public class SaveManager : IGameComponent
    {
        public void Initialize()
        {
        }
    }

    public class RumbleManager : IGameComponent
    {
        public void Initialize()
        {
        }
    }

    public class TrialManager : IGameComponent
    {
        public void Initialize()
        {
        }
    }

    /// <summary>
    /// Keeps what the players are doing, as the game last set it.
    /// </summary>
    public class PresenceManager : IGameComponent
    {
        public GamerPresenceMode PresenceMode { get; set; }

        public void Initialize()
        {
        }
    }
}
