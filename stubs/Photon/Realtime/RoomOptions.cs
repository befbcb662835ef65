// Stand-in for Photon.Realtime.RoomOptions (settings of a room to create).
namespace Photon.Realtime
{
    /// <summary>
    /// Settings for CreateRoom. MaxPlayers 0 means no limit. User ids are always visible in the stand-in.
    /// </summary>
    public class RoomOptions
    {
        public int MaxPlayers;
        public bool PublishUserId;
    }
}
