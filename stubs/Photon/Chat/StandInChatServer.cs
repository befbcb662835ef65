// Stand-in only: the in-process chat server behind Photon.Chat.ChatClient.
using System.Collections.Generic;
using System.Linq;

namespace Photon.Chat
{
    /// <summary>
    /// Holds the connected ChatClients of this process and routes their messages. The host can
    /// also speak as a user that has no client here, or drop a user's connection.
    /// </summary>
    public static class StandInChatServer
    {
        internal static readonly List<ChatClient> Clients = new List<ChatClient>();

        static StandInChatServer()
        {
            UnityEngine.StandIn.OnReset += Reset;
        }

        /// <summary>A message from sender reaches every client subscribed to the channel.</summary>
        public static void PublishFrom(string sender, string channelName, object message)
        {
            foreach (ChatClient client in Clients.Where(c => c.IsSubscribed(channelName)))
            {
                client.Receive(channelName, sender, message);
            }
        }

        /// <summary>
        /// A private message reaches the clients of target and of sender, with the channel name
        /// "sender:target".
        /// </summary>
        public static void SendPrivateFrom(string sender, string target, object message)
        {
            string channelName = sender + ":" + target;
            foreach (ChatClient client in Clients.Where(c => c.UserIdValue == target || c.UserIdValue == sender))
            {
                client.ReceivePrivate(sender, message, channelName);
            }
        }

        /// <summary>Drops every client without callbacks (also run by StandIn.Reset).</summary>
        public static void Reset()
        {
            foreach (ChatClient client in Clients.ToArray())
            {
                client.Drop(false);
            }
        }
    }
}
