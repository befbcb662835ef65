// Stand-in for Photon.Chat.ChatClient (a client of the chat service).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Chat
{
    /// <summary>
    /// A chat client on the in-process chat server (<see cref="StandInChatServer"/>): clients of this
    /// process talk to each other. Every callback is queued and handed to the listener when the
    /// game calls Service.
    /// </summary>
    public class ChatClient
    {
        private readonly IChatClientListener listener;
        private readonly Queue<Action> pending = new Queue<Action>();
        private readonly HashSet<string> channels = new HashSet<string>();
        private bool connecting;
        private bool connected;
        private int session;
        private string userId;

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
        }

        public string ChatRegion { get; set; } = "EU";

        internal string UserIdValue => userId;

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (connecting || connected)
            {
                return false;
            }
            // The appId and appVersion arguments are ignored here, unlike the real client, which
            // sends them to the Photon name server.
            connecting = true;
            userId = authValues != null && !string.IsNullOrEmpty(authValues.UserId) ? authValues.UserId : Guid.NewGuid().ToString();
            int current = ++session;
            Post(() =>
            {
                if (current != session)
                {
                    return;
                }
                connecting = false;
                connected = true;
                StandInChatServer.Clients.Add(this);
                // Only these two states are reported, unlike the real client, which also passes
                // through name-server and authentication states before reaching the front end.
                listener.OnChatStateChange(ChatState.ConnectingToFrontEnd);
                listener.OnChatStateChange(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>Hands the callbacks queued so far to the listener.</summary>
        public void Service()
        {
            int count = pending.Count;
            while (count-- > 0 && pending.Count > 0)
            {
                pending.Dequeue()();
            }
        }

        public bool Subscribe(string[] channels)
        {
            if (!Ready("Subscribe"))
            {
                return false;
            }
            bool[] results = new bool[channels.Length];
            for (int i = 0; i < channels.Length; i++)
            {
                this.channels.Add(channels[i]);
                // Every channel is reported as subscribed, unlike the real server, which can
                // refuse a channel.
                results[i] = true;
            }
            Post(() => listener.OnSubscribed(channels, results));
            return true;
        }

        /// <summary>Sends the message to every subscriber of the channel, this client included.</summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (!Ready("PublishMessage"))
            {
                return false;
            }
            if (!channels.Contains(channelName))
            {
                Post(() => listener.DebugReturn(DebugLevel.ERROR, $"PublishMessage: not subscribed to \"{channelName}\"."));
                return false;
            }
            StandInChatServer.PublishFrom(userId, channelName, message);
            return true;
        }

        /// <summary>Sends the message to the clients of the target user and back to this client.</summary>
        public bool SendPrivateMessage(string target, object message)
        {
            if (!Ready("SendPrivateMessage"))
            {
                return false;
            }
            StandInChatServer.SendPrivateFrom(userId, target, message);
            return true;
        }

        public void Disconnect()
        {
            Drop(true);
        }

        internal bool IsSubscribed(string channelName)
        {
            return channels.Contains(channelName);
        }

        internal void Post(Action action)
        {
            pending.Enqueue(action);
        }

        internal void Receive(string channelName, string sender, object message)
        {
            Post(() => listener.OnGetMessages(channelName, new[] { sender }, new[] { message }));
        }

        internal void ReceivePrivate(string sender, object message, string channelName)
        {
            Post(() => listener.OnPrivateMessage(sender, message, channelName));
        }

        /// <summary>Leaves the server; with notify, OnDisconnected follows on the next Service.</summary>
        internal void Drop(bool notify)
        {
            if (!connecting && !connected)
            {
                return;
            }
            session++;
            connecting = false;
            connected = false;
            channels.Clear();
            StandInChatServer.Clients.Remove(this);
            if (notify)
            {
                Post(() =>
                {
                    listener.OnChatStateChange(ChatState.Disconnected);
                    listener.OnDisconnected();
                });
            }
            else
            {
                pending.Clear();
            }
        }

        private bool Ready(string operation)
        {
            if (connected)
            {
                return true;
            }
            Post(() => listener.DebugReturn(DebugLevel.ERROR, $"{operation}: the chat client is not connected."));
            return false;
        }
    }
}
