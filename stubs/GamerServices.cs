// Stand-in for Microsoft.Xna.Framework.GamerServices, the console sign-in and presence service,
// which no package serves: only the members the game calls, with nothing of the service behind them.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public enum GamerPresenceMode
    {
        InMenus
    }
}
