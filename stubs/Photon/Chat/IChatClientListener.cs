// Stand-in for Photon.Chat.IChatClientListener (receiver of a chat client's callbacks).
using ExitGames.Client.Photon;

namespace Photon.Chat
{
    /// <summary>
    /// Callbacks of a ChatClient, delivered from inside ChatClient.Service.
    /// </summary>
    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnChatStateChange(ChatState state);
        void OnConnected();
        void OnDisconnected();
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
    }
}
