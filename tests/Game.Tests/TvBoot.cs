using Host;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>Boots the TV program in this process, as `host server` does, and runs its first frame.</summary>
    public static class TvBoot
    {
        public static void Start(int players = 4)
        {
            Engine.Reset();
            Program.Boot(HostOptions.Parse(new[] { "server", "--players", players.ToString() }));
            Engine.Step();
        }
    }
}
