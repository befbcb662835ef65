// Stand-in for Photon.Realtime.Player (a client in a room).
namespace Photon.Realtime
{
    /// <summary>
    /// A player: the local client or a remote one added through Photon.Pun.StandInCloud.
    /// The actor number is given when the player enters a room (-1 before).
    /// </summary>
    public class Player
    {
        internal Player(string nickName, string userId)
        {
            NickName = nickName;
            UserId = userId;
        }

        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; }
        public string UserId { get; internal set; }
    }
}
