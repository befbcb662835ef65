// Stand-in for Photon.Chat.AuthenticationValues (who connects to the chat).
namespace Photon.Chat
{
    /// <summary>
    /// Identity a ChatClient connects with; the user id is the name others see.
    /// </summary>
    public class AuthenticationValues
    {
        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }
}
