// Stand-in for the game's REST server: the per-account state it keeps in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>
    /// One player account: the seed fields read from accounts.json and what the client saves.
    /// Saved documents are kept as compact JSON text; null means nothing saved yet.
    /// </summary>
    public class Account
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("email")] public string Email;
        [JsonProperty("password")] public string Password;
        /// <summary>Name shown to others until the player saves a personalization.</summary>
        [JsonProperty("nickname")] public string Nickname;
        /// <summary>"hombre" or "mujer", as the registration form kept it; null when not given.</summary>
        [JsonProperty("gender")] public string Gender;
        [JsonProperty("coins")] public int Coins;
        /// <summary>Best score per minigame name (MiniGameType member), used by the rankings.</summary>
        [JsonProperty("scores")] public Dictionary<string, int> Scores = new Dictionary<string, int>();

        [JsonIgnore] public string Game;
        [JsonIgnore] public string Personalization;
        [JsonIgnore] public string PersonalizationInventory;
        [JsonIgnore] public string CraftInventory;
        [JsonIgnore] public string Pets;
        /// <summary>Answers in the order first given, one JSON object each, keyed by question id.</summary>
        [JsonIgnore] public List<KeyValuePair<string, string>> Answers = new List<KeyValuePair<string, string>>();
        [JsonIgnore] public DateTime? LastDailyReward;
        [JsonIgnore] public List<Message> Messages = new List<Message>();
    }

    /// <summary>
    /// A message in an account's inbox: 1 friend invitation, 2 answer to an invitation, 3 gift.
    /// </summary>
    public class Message
    {
        public string Id;
        public int Type;
        public string SenderId;
        public string SenderName;
        public string Text;
    }

    /// <summary>
    /// An invitation from one account to another; accepted once the invited account says yes.
    /// </summary>
    public class Friendship
    {
        public string From;
        public string To;
        public bool Accepted;

        public bool Joins(string a, string b)
        {
            return (From == a && To == b) || (From == b && To == a);
        }

        public string Other(string id)
        {
            return From == id ? To : From;
        }
    }
}
