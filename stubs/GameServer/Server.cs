// Stand-in for the game's REST server: an HttpListener on 127.0.0.1 serving the paths the client calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Serves <c>http://127.0.0.1:{port}/api/users/...</c> with per-account state in memory. Replies are
    /// compact JSON <c>{"body":...}</c> with status 200; a missing or unknown <c>access-token</c> gets 401,
    /// an unknown path or record 404, an unreadable request 400. Requests are handled one at a time on a
    /// background thread.
    /// </summary>
    public class Server : IDisposable
    {
        const string Prefix = "/api/users/";

        readonly List<Account> accounts;
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        readonly List<Friendship> friendships = new List<Friendship>();
        int lastMessageId;
        HttpListener listener;
        Thread thread;

        public int Port { get; private set; }

        public string BaseUrl => $"http://127.0.0.1:{Port}{Prefix}";

        /// <summary>
        /// Seeds the accounts from the given file, by default accounts.json beside this assembly.
        /// </summary>
        public Server(string accountsFile = null)
        {
            accountsFile ??= Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "accounts.json");
            accounts = JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(accountsFile));
        }

        /// <summary>
        /// Starts listening on the port (0 picks a free loopback port) and returns the port.
        /// </summary>
        public int Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            return port;
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }

            listener.Stop();
            listener.Close();
            thread.Join(1000);
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The account with this e-mail, for hosts that check what the client saved.
        /// </summary>
        public Account FindAccount(string email)
        {
            return accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                int status;
                string reply;
                try
                {
                    string text;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        text = reader.ReadToEnd();
                    }

                    (status, reply) = Handle(context.Request, text);
                }
                catch (JsonException)
                {
                    (status, reply) = Error(400, "Bad request");
                }
                catch (Exception exception)
                {
                    (status, reply) = Error(500, exception.Message);
                }

                try
                {
                    byte[] bytes = new UTF8Encoding(false).GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away; nothing to tell it.
                }
            }
        }

        (int, string) Handle(HttpListenerRequest request, string text)
        {
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return Error(404, "Not found");
            }

            string route = request.HttpMethod + " " + path.Substring(Prefix.Length);
            if (route == "POST login")
            {
                return LogIn(Parse(text));
            }

            string token = request.Headers["access-token"];
            if (token == null || !tokens.TryGetValue(token, out Account me))
            {
                return Error(401, "Unauthorized");
            }

            switch (route)
            {
                case "POST refreshtoken":
                    return Ok("{\"Token\":" + Str(NewToken(me)) + "}");
                case "GET game":
                    return Ok(me.Game ?? "{}");
                case "POST game":
                    return Ok(me.Game = Compact(text));
                case "GET Personalization":
                    return Ok(me.Personalization ?? "{}");
                case "POST Personalization":
                    return Ok(me.Personalization = Compact(text));
                case "POST hash":
                    return Hash(me);
                case "GET PersonalizationInventory":
                    return Ok(me.PersonalizationInventory ?? "{}");
                case "POST PersonalizationInventory":
                    return Ok(me.PersonalizationInventory = Compact(text));
                case "GET CraftInventory":
                    return Ok(me.CraftInventory ?? "{\"items\":[]}");
                case "POST CraftInventory":
                    return Ok(me.CraftInventory = Compact(text));
                case "GET PetsInventory":
                    return Ok(me.Pets ?? "{}");
                case "POST PetsInventory":
                    return Ok(me.Pets = Compact(text));
                case "GET Coins":
                    return Ok(me.Coins.ToString());
                case "POST Coins":
                    me.Coins += (int)Parse(text)["coins"];
                    return Ok(me.Coins.ToString());
                case "GET dalyrewards":
                    return Ok("{\"gift\":" + (me.LastDailyReward != DateTime.UtcNow.Date ? "true" : "false") + "}");
                case "POST dalyrewards":
                    me.LastDailyReward = DateTime.UtcNow.Date;
                    return Ok("{\"gift\":false}");
                case "GET answers":
                    return Ok(me.Answers.Count == 0 ? "{}" : "[" + string.Join(",", me.Answers.Select(a => a.Value)) + "]");
                case "POST answers":
                    return SaveAnswer(me, Parse(text));
                case "GET gender":
                    return Ok(me.Gender != null ? Str(me.Gender) : "{}");
                case "GET messages":
                    return Ok("[" + string.Join(",", me.Messages.Select(MessageJson)) + "]");
                case "DELETE messages":
                    return DeleteMessage(me, (string)Parse(text)["IdMessage"]);
                case "GET friends":
                    return Search(me, request.QueryString["name"] ?? "");
                case "POST friends":
                    return Invite(me, (string)Parse(text)["id"]);
                case "PUT friends":
                    JObject answer = Parse(text);
                    return Answer(me, (string)answer["id"], (bool)answer["respuesta"]);
                case "DELETE friends":
                    return Unfriend(me, (string)Parse(text)["id"]);
                case "GET myfriends":
                    return MyFriends(me);
                case "POST gifts":
                    JObject gift = Parse(text);
                    return Gift(me, (string)gift["iduser"], (string)gift["message"]);
                case "POST saveScore":
                    return SaveScore(me, Parse(text));
                case "POST getGlobalRanking":
                    return Ranking(accounts, (string)Parse(text)["minigame"]);
                case "POST getFriendsRanking":
                    return Ranking(FriendsOf(me, true).Prepend(me), (string)Parse(text)["minigame"]);
                default:
                    return Error(404, "Not found");
            }
        }

        /// <summary>
        /// Wrong credentials still get 200, but with no body, which the client shows as a log-in error.
        /// </summary>
        (int, string) LogIn(JObject request)
        {
            Account account = FindAccount((string)request["user"]);
            if (account == null || account.Password != (string)request["password"])
            {
                return (200, "{\"message\":\"Usuario o contrasena incorrectos\"}");
            }

            return Ok("{\"Token\":" + Str(NewToken(account)) + "}");
        }

        string NewToken(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = account;
            return token;
        }

        /// <summary>
        /// Gives the personalized name its '#' tag (the account id) and keeps it.
        /// </summary>
        (int, string) Hash(Account me)
        {
            if (me.Personalization == null)
            {
                return Error(404, "No personalization");
            }

            JObject personalization = Parse(me.Personalization);
            string name = (string)personalization["name"] ?? "";
            if (!name.Contains('#'))
            {
                name += "#" + me.Id;
            }

            personalization["name"] = name;
            me.Personalization = personalization.ToString(Formatting.None);
            return Ok("{\"name\":" + Str(name) + "}");
        }

        /// <summary>
        /// An answer to a question already answered replaces it.
        /// </summary>
        (int, string) SaveAnswer(Account me, JObject answer)
        {
            string id = (string)answer["id"];
            string json = answer.ToString(Formatting.None);
            int index = me.Answers.FindIndex(a => a.Key == id);
            if (index >= 0)
            {
                me.Answers[index] = new KeyValuePair<string, string>(id, json);
            }
            else
            {
                me.Answers.Add(new KeyValuePair<string, string>(id, json));
            }

            return Ok(json);
        }

        (int, string) DeleteMessage(Account me, string id)
        {
            if (me.Messages.RemoveAll(m => m.Id == id) == 0)
            {
                return Error(404, "No such message");
            }

            return Ok(Str(id));
        }

        /// <summary>
        /// Other accounts whose shown name contains the text, as {"Id","Name"}.
        /// </summary>
        (int, string) Search(Account me, string name)
        {
            var found = accounts.Where(a => a != me && NameOf(a).Contains(name, StringComparison.OrdinalIgnoreCase))
                .Select(a => "{\"Id\":" + Str(a.Id) + ",\"Name\":" + Str(NameOf(a)) + "}");
            return Ok("[" + string.Join(",", found) + "]");
        }

        /// <summary>
        /// Body 1 when the invitation is made (and lands in the other inbox), 0 when the two are
        /// already friends or invited, or it is the player's own id.
        /// </summary>
        (int, string) Invite(Account me, string id)
        {
            Account other = accounts.FirstOrDefault(a => a.Id == id);
            if (other == null)
            {
                return Error(404, "No such user");
            }

            if (other == me || friendships.Any(f => f.Joins(me.Id, id)))
            {
                return Ok("0");
            }

            friendships.Add(new Friendship { From = me.Id, To = id });
            Send(other, 1, me, NameOf(me) + " quiere ser tu amigo");
            return Ok("1");
        }

        /// <summary>
        /// Accepts or declines the invitation from id; either way the inviter gets a type 2 message.
        /// </summary>
        (int, string) Answer(Account me, string id, bool accept)
        {
            Friendship invitation = friendships.FirstOrDefault(f => f.From == id && f.To == me.Id && !f.Accepted);
            if (invitation == null)
            {
                return Error(404, "No such invitation");
            }

            if (accept)
            {
                invitation.Accepted = true;
            }
            else
            {
                friendships.Remove(invitation);
            }

            Account inviter = accounts.First(a => a.Id == id);
            Send(inviter, 2, me, NameOf(me) + (accept ? " acepto tu solicitud de amistad" : " rechazo tu solicitud de amistad"));
            return Ok(accept ? "true" : "false");
        }

        (int, string) Unfriend(Account me, string id)
        {
            if (friendships.RemoveAll(f => f.Joins(me.Id, id)) == 0)
            {
                return Error(404, "Not a friend");
            }

            return Ok(Str(id));
        }

        /// <summary>
        /// Every invitation the player is in, sent or received: {"accepted":bool,"id":[{"_id","personalization"}]}.
        /// </summary>
        (int, string) MyFriends(Account me)
        {
            var list = friendships.Where(f => f.From == me.Id || f.To == me.Id).Select(f =>
            {
                Account other = accounts.First(a => a.Id == f.Other(me.Id));
                string personalization = other.Personalization ?? "{\"name\":" + Str(other.Nickname) + ",\"sex\":0}";
                return "{\"accepted\":" + (f.Accepted ? "true" : "false") + ",\"id\":[{\"_id\":" + Str(other.Id) +
                    ",\"personalization\":" + personalization + "}]}";
            });
            return Ok("[" + string.Join(",", list) + "]");
        }

        /// <summary>
        /// The gift lands in the friend's inbox as "sender te ha enviado @gift" (type 3).
        /// </summary>
        (int, string) Gift(Account me, string id, string gift)
        {
            Account other = accounts.FirstOrDefault(a => a.Id == id);
            if (other == null)
            {
                return Error(404, "No such user");
            }

            Send(other, 3, me, NameOf(me) + " te ha enviado @" + gift);
            return Ok("1");
        }

        /// <summary>
        /// Keeps the player's best score of the minigame.
        /// </summary>
        (int, string) SaveScore(Account me, JObject request)
        {
            string minigame = (string)request["minigame"];
            int score = (int)request["score"];
            me.Scores[minigame] = me.Scores.TryGetValue(minigame, out int best) ? Math.Max(best, score) : score;
            return Ok(me.Scores[minigame].ToString());
        }

        /// <summary>
        /// Saved scores for the minigame, best first; equal scores share a rank.
        /// </summary>
        (int, string) Ranking(IEnumerable<Account> players, string minigame)
        {
            var scores = players.Where(a => a.Scores.ContainsKey(minigame))
                .Select(a => (name: NameOf(a), score: a.Scores[minigame]))
                .OrderByDescending(s => s.score).ThenBy(s => s.name, StringComparer.Ordinal).ToList();
            var rows = scores.Select(s => "{\"name\":" + Str(s.name) + ",\"score\":" + s.score +
                ",\"rank\":" + (1 + scores.Count(o => o.score > s.score)) + "}");
            return Ok("[" + string.Join(",", rows) + "]");
        }

        IEnumerable<Account> FriendsOf(Account me, bool acceptedOnly)
        {
            return friendships.Where(f => (f.From == me.Id || f.To == me.Id) && (f.Accepted || !acceptedOnly))
                .Select(f => accounts.First(a => a.Id == f.Other(me.Id)));
        }

        void Send(Account to, int type, Account from, string text)
        {
            to.Messages.Add(new Message { Id = "m" + (++lastMessageId), Type = type, SenderId = from.Id, SenderName = NameOf(from), Text = text });
        }

        static string MessageJson(Message m)
        {
            return "{\"idMessage\":" + Str(m.Id) + ",\"tipo\":" + m.Type + ",\"idEmisor\":" + Str(m.SenderId) +
                ",\"Emisor\":" + Str(m.SenderName) + ",\"message\":" + Str(m.Text) + "}";
        }

        /// <summary>
        /// The personalized name once saved, the seeded nickname before.
        /// </summary>
        static string NameOf(Account account)
        {
            if (account.Personalization != null)
            {
                string name = (string)Parse(account.Personalization)["name"];
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }

            return account.Nickname;
        }

        static (int, string) Ok(string body)
        {
            return (200, "{\"body\":" + body + "}");
        }

        static (int, string) Error(int status, string message)
        {
            return (status, "{\"message\":" + Str(message) + "}");
        }

        static string Str(string text)
        {
            return JsonConvert.ToString(text);
        }

        static JToken ParseToken(string text)
        {
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        static JObject Parse(string text)
        {
            return ParseToken(text) as JObject ?? throw new JsonReaderException("A JSON object was expected.");
        }

        /// <summary>
        /// Posted documents are kept compact, since the client's reader does not skip spaces; text
        /// that is not JSON is kept as sent.
        /// </summary>
        static string Compact(string text)
        {
            try
            {
                return ParseToken(text).ToString(Formatting.None);
            }
            catch (JsonException)
            {
                return text.Trim();
            }
        }
    }
}
