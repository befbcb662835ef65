// Stand-in for Photon.Chat.ChatState (connection state of a chat client).
namespace Photon.Chat
{
    /// <summary>
    /// States a ChatClient reports through IChatClientListener.OnChatStateChange.
    /// </summary>
    public enum ChatState
    {
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        Disconnected
    }
}
