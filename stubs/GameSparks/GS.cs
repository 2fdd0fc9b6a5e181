// Stand-in for the GameSparks SDK: GS, the connection state (driven by GSTestServer; down until a test starts it).
namespace GameSparks.Core
{
    public static class GS
    {
        internal static bool ServerUp;
        internal static bool Disconnected;
        internal static bool LoggedIn;

        public static bool Available
        {
            get { return ServerUp && !Disconnected; }
        }

        public static bool Authenticated
        {
            get { return Available && LoggedIn; }
        }

        public static void Disconnect()
        {
            Disconnected = true;
        }

        public static void Reconnect()
        {
            Disconnected = false;
        }

        // Forgets the player and connects afresh (available again if the server is up).
        public static void Reset()
        {
            LoggedIn = false;
            Disconnected = false;
        }
    }
}
