// Stand-in for SteamManaged.ManagedSteam, the Steam store's ownership check that Program.Main calls.
// Init() and Shutdown() succeed; BIsSubscribedApp answers "not owned" unless a test sets
// Subscribed (internal, visible to TheGameTests only), so the check in Program.Main stays in force.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TheGameTests")]

namespace SteamManaged
{
    public class ManagedSteam
    {
        internal static bool Subscribed { get; set; }

        public bool Init()
        {
            return true;
        }

        public bool BIsSubscribedApp(int appId)
        {
            return Subscribed;
        }

        public void Shutdown()
        {
        }
    }
}
