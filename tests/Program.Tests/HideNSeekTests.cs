/*
 * Builds a hide-and-seek scene in code and drives offline and online rounds through it with button
 * taps, movement axes and network events. It then checks roles, captures, rescues, timers, the end
 * panel, the render overlay and the exit button. Build wires prefab templates, a lobby, a UI
 * canvas and a state observer into a Scene record, and activates the root last so their components
 * wake with every field already set. Tap and Chase act from inside a frame's Update as player
 * input would. FillRoom, Locked and Seeker are helpers shared by the online tests, which rely on
 * the base class's reset statics and seeded random.
 */
using System.IO;
using System.Linq;
using Example;
using HideNSeek;
using HideNSeek.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs M1–M4: the offline and online hide-and-seek rounds, the render overlay and the exit button.
    /// </summary>
    public class HideNSeekTests : GameTest
    {
        /// <summary>
        /// Makes a bare child with only a RectTransform, for panels that just need to exist and be
        /// toggled.
        /// </summary>
        static RectTransform Ui(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        /// <summary>
        /// Adds T to a fresh child and returns the component, so Build can hand it straight to a
        /// private field or keep it in the Scene record.
        /// </summary>
        static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent).gameObject.AddComponent<T>();

        /// <summary>What the hide-and-seek scene holds.</summary>
        class Scene
        {
            /// <summary>
            /// Data is the game data the observer is given; every other field is a reference Build
            /// also wires into the lobby, UI or camera, so tests click or read the same objects the
            /// game uses.
            /// </summary>
            public HSGameData Data;
            public HSUIManager UI;
            public Button OfflineButton, OnlineButton, ExitButton, CreateButton, JoinButton;
            public TMP_Dropdown Rooms;
            public TMP_InputField RoomName;
            public GameObject EndPanel;
            public TMP_Text Time, Title;
            public Camera Camera;
            public HideNSeekRenderPipeline Pipeline;
        }

        /// <summary>
        /// Templates hang under an inactive holder, so their own components never run; only the
        /// game's copies do.
        /// </summary>
        static GameObject Template(Transform holder, string name, string tag, bool hiding, params System.Type[] types)
        {
            var obj = new GameObject(name, types);
            obj.transform.SetParent(holder);
            obj.tag = tag;
            if (hiding)
            {
                // Resolves to 8 only because Build registers the name first; hiding templates also
                // get a BoxCollider, which Chase later reads through GetComponent<Collider>.
                obj.layer = LayerMask.NameToLayer("Hiding");
                obj.AddComponent<BoxCollider>();
            }

            return obj;
        }

        /// <summary>
        /// spot places both hiding spots, gameTime becomes maxGameTime in seconds, and online
        /// raises maxPlayers from 3 to 4, adds a Connector and switches the observer's override
        /// mode.
        /// </summary>
        static Scene Build(Vector3 spot, int gameTime, bool online = false)
        {
            // Registers the "Hiding" layer name, so NameToLayer gives 8 and GetMask("Hiding")
            // gives 1 << 8 = 256 for the seeker's detection mask.
            LayerMask.StandInNames["Hiding"] = 8;
            var s = new Scene();
            var root = new GameObject("Hide N Seek");
            // The root stays inactive until every reference is set, so the observer, UI and
            // pipeline never wake with empty fields.
            root.SetActive(false);
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.SetParent(root.transform);
            s.Camera = camera.GetComponent<Camera>();
            s.Pipeline = camera.AddComponent<HideNSeekRenderPipeline>();
            LoginScene.Set(s.Pipeline, "renderWindow", s.Camera);
            LoginScene.Set(s.Pipeline, "trackingPosition", new GameObject("Tracking", typeof(UnityEngine.Animations.ParentConstraint)).GetComponent<UnityEngine.Animations.ParentConstraint>());
            // Left outside the root, so it is active from the start and can be found by its tag.
            new GameObject("Agents").tag = "AgentsContainer";
            var wall = new GameObject("Wall", typeof(MeshRenderer), typeof(CommandBufferID));
            wall.transform.SetParent(root.transform);

            // Kept inactive so the templates below stay asleep while the game copies them.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var hider = Template(prefabs.transform, "Hider", "Player", true, typeof(HSHider));
            var seeker = Template(prefabs.transform, "Seeker", "Untagged", false, typeof(HSSeeker));
            LoginScene.Set(seeker.GetComponent<HSSeeker>(), "detectionMask", (LayerMask)LayerMask.GetMask("Hiding"));
            var hidingBot = Template(prefabs.transform, "Hiding Bot", "Player", true, typeof(NavMeshAgent), typeof(HidingBot));
            var seekerBot = Template(prefabs.transform, "Seeker Bot", "Untagged", false, typeof(NavMeshAgent), typeof(SeekingBot));

            var map = new GameObject("Map");
            map.transform.SetParent(root.transform);
            // Both spots share one position, so whichever spot a hiding bot is sent to, it ends up
            // at spot; the first test asserts exactly that.
            for (int i = 0; i < 2; i++)
            {
                var hidingSpot = new GameObject("Spot " + i);
                hidingSpot.tag = "HidingSpot";
                hidingSpot.transform.SetParent(map.transform);
                hidingSpot.transform.position = spot;
            }

            s.Data = new HSGameData();
            // Each selector offers the template for offline play; online, only the mock swaps to
            // the "PlayerMock" resource, the same name remote players instantiate in the online
            // tests.
            foreach (var (field, prefab) in new[] { ("seekerPlayerPrefab", seeker), ("hidingPlayerPrefab", hider), ("playerMockPrefab", hider) })
            {
                var selector = new PrefabSelector();
                LoginScene.Set(selector, "offline", prefab);
                LoginScene.Set(selector, "online", field == "playerMockPrefab" ? Resources.Load<GameObject>("PlayerMock") : prefab);
                LoginScene.Set(s.Data, field, selector);
            }

            s.Data.hidingbotPrefab = hidingBot;
            s.Data.seekerBotPrefab = seekerBot;
            s.Data.jail = new GameObject("Jail");
            // Puts the jail at x = 500, far from any spot, so a jailed hider is the one within 6
            // units of it and a released one is more than 100 away.
            s.Data.jail.transform.position = new Vector3(500f, 0f, 0f);
            s.Data.SeekerSpawnpoint = new GameObject("Seeker Spawn").transform;
            s.Data.playerVCam = new GameObject("VCam").AddComponent<Cinemachine.CinemachineVirtualCamera>();
            s.Data.maps = new[] { map };
            // A one-second seeker countdown keeps each round's wait before the hunt short.
            s.Data.maxSeekerCountdown = 1;
            s.Data.maxGameTime = gameTime;
            // Three offline players match the count of 3 the offline tests expect; four online
            // means the local player plus FillRoom's three remote players fill the room.
            s.Data.maxPlayers = online ? 4 : 3;

            var lobby = new GameObject("Lobby", typeof(RectTransform)).AddComponent<TalleRa.Net.UIManager>();
            lobby.transform.SetParent(root.transform);
            s.CreateButton = Ui<Button>("Create", lobby.transform);
            // The lobby's own handlers are hooked to the buttons here, so Click reaches CreateRoom
            // and JoinedRoom just as a tap would.
            s.CreateButton.onClick.AddListener(lobby.CreateRoom);
            s.RoomName = Ui<TMP_InputField>("Room", lobby.transform);
            LoginScene.Set(lobby, "createBtn", s.CreateButton);
            LoginScene.Set(lobby, "roomName", s.RoomName);
            LoginScene.Set(lobby, "canvas", Ui<Canvas>("Lobby Canvas", lobby.transform));
            s.Rooms = Ui<TMP_Dropdown>("Rooms", lobby.transform);
            s.Rooms.gameObject.AddComponent<TalleRa.Net.Rooms>();
            s.JoinButton = Ui<Button>("Join", lobby.transform);
            s.JoinButton.onClick.AddListener(lobby.JoinedRoom);
            LoginScene.Set(lobby, "roomsDd", s.Rooms);
            LoginScene.Set(lobby, "joinBtn", s.JoinButton);
            LoginScene.Set(lobby, "backBtn", Ui<Button>("Back", lobby.transform));
            // Only online builds get a Connector, with the image it sets to show the connection.
            if (online)
            {
                var connector = Ui<TalleRa.Net.Connector>("Connector", lobby.transform);
                connector.isConnected = Ui<Image>("Connected", lobby.transform);
            }

            var canvas = Ui("Canvas", root.transform);
            s.UI = canvas.gameObject.AddComponent<HSUIManager>();
            // Gives every UI panel its own object; endPanel is replaced just below so the test
            // holds the very object the UI toggles at the end.
            foreach (var panel in new[] { "lobbyUI", "selectorPanel", "seekerCountdownPanel", "hidingCountdownPanel", "hudPanel", "notificationPanel", "endPanel", "focusPanel" })
            {
                LoginScene.Set(s.UI, panel, Ui(panel, canvas).gameObject);
            }

            s.EndPanel = Ui("endPanel", canvas).gameObject;
            LoginScene.Set(s.UI, "endPanel", s.EndPanel);
            s.OfflineButton = Ui<Button>("Offline", canvas);
            s.ExitButton = Ui<Button>("Exit", canvas);
            LoginScene.Set(s.UI, "offlineBtn", s.OfflineButton);
            s.OnlineButton = Ui<Button>("Online", canvas);
            LoginScene.Set(s.UI, "onlineBtn", s.OnlineButton);
            LoginScene.Set(s.UI, "exitBtn", s.ExitButton);
            s.Time = Ui<TextMeshProUGUI>("Time", canvas);
            s.Title = Ui<TextMeshProUGUI>("Title", canvas);
            LoginScene.Set(s.UI, "timeText", s.Time);
            LoginScene.Set(s.UI, "notificationTitle", s.Title);
            // These texts are never read by the tests, but the UI writes to them during the round.
            foreach (var text in new[] { "seekerCountDownText", "hidingCountDownText", "notificationSubTitle" })
            {
                LoginScene.Set(s.UI, text, Ui<TextMeshProUGUI>(text, canvas));
            }

            var observer = root.AddComponent<HSGameStateObserver>();
            LoginScene.Set(observer, "gameData", s.Data);
            // overrideMode is private, so it is set by reflection: the value 1 for online builds
            // and 2 for offline ones.
            var mode = typeof(HSGameStateObserver).GetField("overrideMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            mode.SetValue(observer, System.Enum.ToObject(mode.FieldType, online ? 1 : 2));
            // Activates the root last, which wakes everything under it in one pass.
            root.SetActive(true);
            return s;
        }

        /// <summary>Clicks a button during a frame's Update, as the event system does with a tap.</summary>
        class Tap : MonoBehaviour
        {
            /// <summary>
            /// Cleared on the first Update after it is set, so one tap clicks once even though the
            /// object keeps updating every frame.
            /// </summary>
            public Button Target;

            void Update()
            {
                var button = Target;
                Target = null;
                button?.StandInClick();
            }
        }

        static void Click(Button button)
        {
            // Each click adds a new Tap object and runs exactly one frame, so the click lands
            // inside that frame's Update.
            new GameObject("Tap").AddComponent<Tap>().Target = button;
            StandIn.Frame();
        }

        /// <summary>A seeking player walks up to the nearest free hider with the movement axes, as a player would.</summary>
        class Chase : MonoBehaviour
        {
            public HSGameData Data;

            void Update()
            {
                // Recomputed each frame from the live positions, so the chase keeps up with hiders
                // that move or get jailed.
                var me = Data._Player.transform.position;
                // Only hiders whose collider is still enabled count, nearest first; with none
                // left, prey is null.
                var prey = Hiders(Data).Where(h => h.GetComponent<Collider>().enabled).OrderBy(h => (h.transform.position - me).magnitude).FirstOrDefault();
                // Keeps about a step away: the seeker's rays do not see a hider it stands inside.
                var gap = prey == null ? 1f : (prey.transform.position - me).magnitude;
                // Example: a gap of 1.0 lies inside 0.8 to 1.3, so the seeker stands still; at 0.5
                // it backs off, and at 3.0 it walks in. When prey is null the gap is 1, so the
                // zero vector is chosen and prey is never read.
                var way = gap > 0.8f && gap < 1.3f ? Vector3.zero : (prey.transform.position - me).normalized * (gap < 1f ? -1f : 1f);
                // World x feeds the horizontal axis and world z the vertical axis.
                StandIn.SetAxis("Horizontal", way.x);
                StandIn.SetAxis("Vertical", way.z);
            }
        }

        /// <summary>
        /// Hiding bots plus the player when the player got the hider component, so the same list
        /// serves both role outcomes.
        /// </summary>
        static GameObject[] Hiders(HSGameData data) =>
            data._Bots.OfType<HidingBot>().Select(b => b.gameObject).Concat(data._Player.GetComponent<HSHider>() ? new[] { data._Player } : new GameObject[0]).ToArray();

        [Fact]
        public void OfflineRoundDealsRolesJailsUnderADrawnMarkerAndRescuesUntilTheSeekerWins()
        {
            // Spots near the origin keep hiders within reach, and 120 seconds leaves the seeker
            // time to catch them.
            var s = Build(new Vector3(0.3f, 0f, 0.3f), 120);
            Click(s.OfflineButton);
            var data = s.Data;
            Assert.False(HSGameStateObserver._IsOnline);
            Assert.False(data._Online);
            Assert.NotNull(data._Player);
            Assert.NotNull(data._SeekerObj);
            Assert.Equal(3, data._PlayerCount);
            // Roles are dealt by the game; the random seed set in the base class makes the deal
            // repeat from run to run.
            bool playerSeeks = data._Player == data._SeekerObj;
            // With three players, a seeking player leaves two hiding bots, while a hiding player
            // leaves one beside itself.
            Assert.Equal(playerSeeks ? 2 : 1, data._Bots.OfType<HidingBot>().Count());
            Assert.All(data._Bots.OfType<HidingBot>(), b => Assert.Equal(new Vector3(0.3f, 0f, 0.3f), b.transform.position));
            Assert.Same(data._Player.transform, data.playerVCam.Follow);

            var seekerStart = data._SeekerObj.transform.position;
            if (playerSeeks)
            {
                // Euler(90, 0, 0) points the camera straight down at the ground plane that the
                // player moves across.
                s.Camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                // Raises the seeker's private speed to 12 so the chase finishes well inside the
                // wait.
                LoginScene.Set(data._Player.GetComponent<HSSeeker>(), "motionSpeed", 12f);
                new GameObject("Player Input").AddComponent<Chase>().Data = data;
            }

            HSRespawnPointOffline respawn = null;
            // A respawn point appears only once somebody has been caught; the assignment keeps it
            // for the rescue below.
            Assert.True(Until(() => (respawn = Object.FindObjectOfType<HSRespawnPointOffline>()) != null, 20f), "nobody was caught");
            var overlay = s.Camera.GetCommandBuffers(CameraEvent.AfterReflections).Single();
            // The overlay's single command buffer records its draw calls as text; this one must
            // mention the respawn marker.
            Assert.Contains("DrawRenderer Marker Respawn Marker", Field<System.Collections.Generic.List<string>>(overlay, "commands"));
            if (!playerSeeks)
            {
                // When a bot seeks, it must have left its spawn to make the catch.
                Assert.NotEqual(seekerStart, data._SeekerObj.transform.position);
            }

            // Exactly one hider sits near the jail after the first capture; any other hider is
            // still free to rescue it.
            var jailed = Hiders(data).Single(h => (h.transform.position - data.jail.transform.position).magnitude < 6f);
            var free = Hiders(data).First(h => h != jailed);
            Assert.Equal(2, data._PlayerCount);
            // Delivers the free hider's collider to the respawn point's trigger as a touch would,
            // which must raise the count from 2 back to 3 and send the jailed hider far from the
            // jail.
            StandIn.Send(respawn.gameObject, "OnTriggerEnter", free.GetComponent<Collider>());
            Assert.Equal(3, data._PlayerCount);
            Assert.True((jailed.transform.position - data.jail.transform.position).magnitude > 100f);

            // The chase must then catch every hider, leaving the seeker alone, with the count at
            // 1.
            Assert.True(Until(() => s.EndPanel.activeSelf, 30f), "the seeker did not win");
            Assert.Equal(1, data._PlayerCount);
            Assert.Equal(playerSeeks ? "Ganaste" : "Perdiste", s.Title.text);
            // Starting at 120 seconds, the clock still shows more than a minute when the seeker
            // wins.
            Assert.StartsWith("01 : ", s.Time.text);
        }

        [Fact]
        public void WithoutOverrideTheNetworkCheckStartsOneOfflineRound()
        {
            // Spots 300 units away keep the seeker from catching anyone during the checks.
            var s = Build(new Vector3(300f, 0f, 0f), 60);
            var mode = typeof(HSGameStateObserver).GetField("overrideMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Sets override mode 0 after activation but before any frame has run, so the game's
            // own network check chooses the mode.
            mode.SetValue(Object.FindObjectOfType<HSGameStateObserver>(), System.Enum.ToObject(mode.FieldType, 0));
            StandIn.Run(1f);
            Assert.False(HSGameStateObserver._IsOnline);
            Assert.Equal(3, s.Data._PlayerCount);
            Assert.Single(Object.FindObjectsOfType<HSPlayer>());
            // One local player plus two bots make up the count of 3.
            Assert.Equal(2, Object.FindObjectsOfType<BotBase>().Length);
        }

        [Fact]
        public void OfflineRoundTimeOutIsTheHidersWin()
        {
            // A three-second round with far-off spots can only end on the clock.
            var s = Build(new Vector3(300f, 0f, 0f), 3);
            Click(s.OfflineButton);
            Assert.True(Until(() => s.Time.text == "00 : 01", 5f));
            Assert.True(Until(() => s.EndPanel.activeSelf, 10f));
            // A time-out is a defeat for a seeking player and a win for a hiding one.
            Assert.Equal(s.Data._Player == s.Data._SeekerObj ? "Perdiste" : "Ganaste", s.Title.text);
            // Every bot is switched off once the round ends.
            Assert.All(s.Data._Bots, b => Assert.False(b.enabled));
        }

        /// <summary>
        /// Opens the online lobby, creates a room and lets three remote players join and report it, as their
        /// clients do; returns them once the master has dealt the roles and the local player is spawned.
        /// </summary>
        static Photon.Realtime.Player[] FillRoom(Scene s)
        {
            // The create button becoming interactable is the sign that the lobby connection is
            // done.
            Click(s.OnlineButton);
            Assert.True(Until(() => s.CreateButton.interactable, 2f), "not connected to the lobby");
            s.RoomName.text = "Sala";
            Click(s.CreateButton);
            Assert.True(Until(() => Photon.Pun.PhotonNetwork.CurrentRoom != null, 2f));
            // The room's creator is the master, so this client deals the roles and map.
            Assert.True(Photon.Pun.PhotonNetwork.IsMasterClient);
            var players = new[] { "Ana", "Beto", "Caro" }.Select(name =>
            {
                var player = Photon.Pun.StandInCloud.AddRemotePlayer(name);
                // Each remote player announces itself by sending its own UserId, as a joining
                // client does.
                Photon.Pun.StandInCloud.SendEventFrom(player, (byte)NetFunctions.OnPlayerConnected, new[] { player.UserId });
                return player;
            }).ToArray();
            // The local player appearing means the master dealt roles and spawned it.
            Assert.True(Until(() => s.Data._Player != null, 3f), "the round did not start");
            return players;
        }

        /// <summary>
        /// Reads the player's private lock flag, which holds while it waits out a countdown or sits
        /// in jail.
        /// </summary>
        static bool Locked(HSGameData data) =>
            Field<bool>(data._Player.GetComponent<HSPlayer>(), "isLocked");

        /// <summary>
        /// Returns null when no remote player is the seeker, which means the local player seeks.
        /// </summary>
        static Photon.Realtime.Player Seeker(HSGameData data, Photon.Realtime.Player[] remote) => remote.SingleOrDefault(p => p.UserId == data._Seeker);

        [Fact]
        public void OnlineRoomStartsWhenFullAndCapturesRescuesAndSeekerLeavingGoThroughEvents()
        {
            var s = Build(new Vector3(300f, 0f, 0f), 120, online: true);
            var remote = FillRoom(s);
            var data = s.Data;
            string me = Photon.Pun.PhotonNetwork.LocalPlayer.UserId;
            Assert.True(HSGameStateObserver._IsOnline && data._Online);
            Assert.True(data.maps[0].activeSelf);
            var sent = Photon.Pun.StandInCloud.SentEvents;
            // The master pulls map 0, the only map Build provides, and it must be active locally.
            Assert.Contains(sent, e => e.Code == (byte)NetFunctions.PullMap && ((int[])e.Content)[0] == 0);
            // The start event carries the chosen seeker's UserId as its first entry.
            Assert.Contains(sent, e => e.Code == (byte)NetFunctions.Start && ((string[])e.Content)[0] == data._Seeker);
            var seeker = Seeker(data, remote);
            Assert.True(seeker != null || data._Seeker == me);
            Assert.NotNull(data._Player.GetComponent(seeker == null ? typeof(HSSeeker) : typeof(HSHider)));
            // The local player also gets a mock object named by its UserId.
            Assert.NotNull(GameObject.Find(me).GetComponent<HSPlayerMock>());

            if (seeker == null)
            {
                // Our seeker sees the three hiders' players where their clients put them; the master jails each one.
                Assert.True(Until(() => !Locked(data), 3f));
                var at = data._Player.transform.position;
                foreach (var (player, way) in remote.Zip(new[] { Vector3.right, Vector3.left, Vector3.forward }))
                {
                    // Each remote hider appears 1.5 units from the seeker in a different
                    // direction, within the seeker's reach.
                    Photon.Pun.StandInCloud.InstantiateFrom(player, "PlayerMock", at + way * 1.5f, Quaternion.identity, new[] { player.UserId });
                }

                Assert.True(Until(() => s.EndPanel.activeSelf, 10f), "the seeker did not win");
                // Every remote hider must have been captured by the master's event before the
                // seeker's win is reported.
                Assert.All(remote, p => Assert.Contains(sent, e => e.Code == (byte)NetFunctions.Capture && ((string[])e.Content)[0] == p.UserId));
                Assert.Contains(sent, e => e.Code == (byte)NetFunctions.ReportSeekerVictory);
                Assert.Equal("Ganaste", s.Title.text);
                return;
            }

            // The seeker's client reports us caught: the master jails us and we leave a respawn point behind.
            var hiding = data._Player.transform.position;
            // Reporting the local player caught must make the master jail it.
            Photon.Pun.StandInCloud.SendEventFrom(seeker, (byte)NetFunctions.ReportOnCaught, new[] { me });
            HSRespawnPointOnline point = null;
            Assert.True(Until(() => (point = Object.FindObjectOfType<HSRespawnPointOnline>()) != null, 2f), "not captured");
            // The respawn point stays where the player hid.
            Assert.Equal(hiding, point.transform.position);
            Assert.Equal(data.jail.transform.position, data._Player.transform.position);
            Assert.True(Locked(data));

            // Another hider touches our respawn point on its client: the master releases us back to where we were caught.
            var friend = remote.First(p => p != seeker);
            // A release from another hider must return the player to its hiding place and unlock
            // it.
            Photon.Pun.StandInCloud.SendEventFrom(friend, (byte)NetFunctions.Release, new[] { me });
            Assert.True(Until(() => data._Player.transform.position == hiding, 2f), "not rescued");
            Assert.False(Locked(data));
            Assert.Contains(sent, e => e.Code == (byte)NetFunctions.ReportRelease);

            // The seeker leaving the room ends the round as a win for the hiders.
            Photon.Pun.StandInCloud.RemovePlayer(seeker);
            Assert.True(Until(() => s.EndPanel.activeSelf, 10f), "the seeker leaving did not end the round");
            Assert.Equal("Ganaste", s.Title.text);
        }

        [Fact]
        public void OnlineJoinedRoomFollowsTheRemoteMastersEvents()
        {
            var s = Build(new Vector3(300f, 0f, 0f), 120, online: true);
            Click(s.OnlineButton);
            var host = Photon.Pun.StandInCloud.CreateRemoteRoom("Sala", 4, "Ana", "Beto");
            // The dropdown always begins with a "None" entry, so one room makes two options.
            Assert.True(Until(() => s.Rooms.options.Count == 2, 2f), "the room is not listed");
            // A second room opens and closes while we look: the lobby's updates name only that room.
            var other = Photon.Pun.StandInCloud.CreateRemoteRoom("Otra", 4, "Eva");
            Assert.True(Until(() => s.Rooms.options.Count == 3, 2f), "the second room is not listed beside the first");
            Assert.Equal(new[] { "None", "[2/4] Sala", "[1/4] Otra" }, s.Rooms.options.Select(o => o.text));
            // Selects the second room, which then closes; the selection must fall back to "None"
            // while the first room keeps index 1.
            s.Rooms.value = 2;
            Photon.Pun.StandInCloud.RemovePlayer(other[0]);
            Assert.True(Until(() => s.Rooms.options.Count == 2, 2f), "the closed room is still listed");
            Assert.Equal(0, s.Rooms.value);
            Assert.Equal("[2/4] Sala", s.Rooms.options[1].text);
            s.Rooms.value = 1;
            Click(s.JoinButton);
            Assert.True(Until(() => Photon.Pun.PhotonNetwork.CurrentRoom != null, 2f));
            // Joining someone else's room leaves this client as a non-master that follows events.
            Assert.False(Photon.Pun.PhotonNetwork.IsMasterClient);
            string me = Photon.Pun.PhotonNetwork.LocalPlayer.UserId;
            var sent = Photon.Pun.StandInCloud.SentEvents;
            // This client must still report its own join to the room.
            Assert.True(Until(() => sent.Any(e => e.Code == (byte)NetFunctions.OnPlayerConnected && ((string[])e.Content)[0] == me), 2f), "our join was not reported");

            // The last player fills the room; the remote master deals the map and makes itself the seeker.
            Photon.Pun.StandInCloud.AddRemotePlayer("Caro");
            // The remote master makes itself the seeker, so the local player must spawn as a
            // hider.
            Photon.Pun.StandInCloud.SendEventFrom(host[0], (byte)NetFunctions.PullMap, new[] { 0 });
            Photon.Pun.StandInCloud.SendEventFrom(host[0], (byte)NetFunctions.Start, new[] { host[0].UserId });
            Assert.True(Until(() => s.Data._Player != null, 2f), "the round did not start");
            Assert.True(s.Data.maps[0].activeSelf);
            Assert.NotNull(s.Data._Player.GetComponent<HSHider>());
            // The time event carries minutes and seconds, so 1 and 30 show as "01 : 30".
            Photon.Pun.StandInCloud.SendEventFrom(host[0], (byte)NetFunctions.ReportTime, new[] { 1, 30 });
            Assert.True(Until(() => s.Time.text == "01 : 30", 2f));

            // The remote master is also the seeker, so its leaving ends the round as the hiders'
            // win.
            Photon.Pun.StandInCloud.RemovePlayer(host[0]);
            Assert.True(Until(() => s.EndPanel.activeSelf, 10f), "the seeker leaving did not end the round");
            Assert.Equal("Ganaste", s.Title.text);
        }

        [Fact]
        public void OnlineSeekerReportsNoCatchWhileTheGameIsSoftPaused()
        {
            var s = Build(new Vector3(300f, 0f, 0f), 120, online: true);
            Click(s.OnlineButton);
            var host = Photon.Pun.StandInCloud.CreateRemoteRoom("Sala", 4, "Ana", "Beto");
            Assert.True(Until(() => s.Rooms.options.Count == 2, 2f), "the room is not listed");
            s.Rooms.value = 1;
            Click(s.JoinButton);
            Assert.True(Until(() => Photon.Pun.PhotonNetwork.CurrentRoom != null, 2f));
            string me = Photon.Pun.PhotonNetwork.LocalPlayer.UserId;

            // The remote master makes us the seeker; once our countdown is over a hider stands a step away.
            Photon.Pun.StandInCloud.SendEventFrom(host[0], (byte)NetFunctions.PullMap, new[] { 0 });
            Photon.Pun.StandInCloud.SendEventFrom(host[0], (byte)NetFunctions.Start, new[] { me });
            // The lock lifting marks the end of the seeker countdown, when catching becomes
            // possible.
            Assert.True(Until(() => s.Data._Player != null && !Locked(s.Data), 3f), "the seeker was not released");
            var sent = Photon.Pun.StandInCloud.SentEvents;
            PauseGameManager.Instance.SoftPause(PauseReason.PausedByUser);
            // A hider appears 1.5 units away while the game is soft-paused.
            Photon.Pun.StandInCloud.InstantiateFrom(host[1], "PlayerMock", s.Data._Player.transform.position + Vector3.right * 1.5f, Quaternion.identity, new[] { host[1].UserId });
            StandIn.Run(1f);
            // A full second in pause must pass without a capture being sent.
            Assert.DoesNotContain(sent, e => e.Code == (byte)HSEvents.CAPTURE_HIDER);

            PauseGameManager.Instance.SoftResume(PauseReason.PausedByUser);
            // Once resumed, the same hider must be caught.
            Assert.True(Until(() => sent.Any(e => e.Code == (byte)HSEvents.CAPTURE_HIDER && ((string[])e.Content)[0] == host[1].UserId), 2f), "the hider was not caught after the pause");
        }

        [Fact]
        public void OnlineMastersClockEndsTheRoundAsTheSeekersDefeat()
        {
            // Two seconds of play with FillRoom's far spots make the master's clock end the round.
            var s = Build(new Vector3(300f, 0f, 0f), 2, online: true);
            var remote = FillRoom(s);
            Assert.True(Until(() => s.Time.text == "00 : 01", 3f));
            Assert.True(Until(() => s.EndPanel.activeSelf, 10f));
            Assert.Equal("00 : 00", s.Time.text);
            Assert.Contains(Photon.Pun.StandInCloud.SentEvents, e => e.Code == (byte)NetFunctions.ReportSeekerDefeat);
            // The clock running out is the seeker's defeat, so a remote seeker means a local win.
            Assert.Equal(Seeker(s.Data, remote) == null ? "Perdiste" : "Ganaste", s.Title.text);
        }

        [Fact]
        public void RenderOverlayInitialisesTakesLaterRenderersAndRemovesItselfWithoutShader()
        {
            var s = Build(new Vector3(300f, 0f, 0f), 60);
            Click(s.OfflineButton);
            // The pipeline sets itself up once the round starts, adding one command buffer, a
            // render camera and a render UI.
            Assert.True(Until(() => s.Pipeline.Initialized, 2f));
            Assert.Single(s.Camera.GetCommandBuffers(CameraEvent.AfterReflections));
            Assert.NotNull(GameObject.Find("renderCamera").GetComponent<Camera>());
            Assert.NotNull(GameObject.Find("renderUI").GetComponent<Canvas>());
            var later = new GameObject("Later", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            later.sharedMaterial = new Material(Resources.Load<Shader>("Shaders/HideNSeekRender"));
            // Queuing a renderer succeeds the first time and refuses a duplicate, without adding a
            // second buffer.
            Assert.True(s.Pipeline.EnqueueRenderer(RenderingCategory.Lit, later));
            Assert.False(s.Pipeline.EnqueueRenderer(RenderingCategory.Lit, later));
            Assert.Single(s.Camera.GetCommandBuffers(CameraEvent.AfterReflections));

            // An empty resources folder means the shader cannot be loaded for the next pipeline.
            var empty = Path.Combine(Path.GetTempPath(), "program-tests", "empty-resources");
            Directory.CreateDirectory(empty);
            StandIn.ResourcesRoot = empty;
            var bare = new GameObject("Bare", typeof(Camera)).AddComponent<HideNSeekRenderPipeline>();
            // Without the shader, initialization fails and the pipeline removes its own component
            // within a frame.
            bare.Initialize();
            StandIn.Frame();
            Assert.False(bare.Initialized);
            Assert.Null(GameObject.Find("Bare").GetComponent<HideNSeekRenderPipeline>());
        }

        [Fact]
        public void ExitButtonReloadsTheHideNSeekScene()
        {
            var s = Build(new Vector3(300f, 0f, 0f), 60);
            Click(s.OfflineButton);
            // Exit must load the scene again, and Loading.isPlaying falling back to false shows
            // the reload finished.
            Click(s.ExitButton);
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "Hide N Seek" && !Loading.isPlaying, 15f));
            // The observer Build created did not survive the reload.
            Assert.Null(Object.FindObjectOfType<HSGameStateObserver>());
        }
    }
}
