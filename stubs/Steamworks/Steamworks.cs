// Stand-in for Steamworks.NET (the Steam client's API). No Steam client runs here: a Steam id is a
// plain value, the player has none, and every avatar call answers "no image".
namespace Steamworks
{
    public struct CSteamID : System.IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID(0);
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object obj) => obj is CSteamID other && Equals(other);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
        public static bool operator ==(CSteamID a, CSteamID b) => a.Equals(b);
        public static bool operator !=(CSteamID a, CSteamID b) => !a.Equals(b);
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => CSteamID.Nil;
    }

    public static class SteamFriends
    {
        /// <summary>0: the user has no avatar.</summary>
        public static int GetLargeFriendAvatar(CSteamID id) => 0;
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int image, out uint width, out uint height)
        {
            width = height = 0;
            return false;
        }

        public static bool GetImageRGBA(int image, byte[] dest, int destBufferSize) => false;
    }
}
