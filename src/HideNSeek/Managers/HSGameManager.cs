/*
 * Drives a single-machine hide-and-seek round. Awake caches a random generator, the agents
 * container and the render pipeline. Init then picks and shows one map, gathers its hiding spots,
 * spawns the local player as seeker or hider, fills the remaining slots with hiding bots, attaches
 * the camera and starts a countdown coroutine. All round state lives in the shared HSGameData
 * (_Data): the player, the seeker object and name, the bot list, the hiding spots and a running
 * player count that spawning, capturing and releasing adjust. Listeners learn of role choice,
 * capture, release, countdowns, clock ticks and the end of the round through events that reject
 * duplicate handlers.
 */
using UnityEngine;
using Photon.Pun;
using System.Collections;
using System.Linq;
using Cinemachine;
using System;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace HideNSeek.Managers
{
    /// <summary>
    /// Base for the offline and online managers. Its virtual members are where networked play swaps
    /// in its own spawning, capture and start sequence.
    /// </summary>
    public class HSGameManager : MonoBehaviourPunCallbacks, IHideNSeekGameManager
    {
        #region FIELDS

        /// <summary>
        /// Seeded in Awake. It drives the role roll, the map choice, bot placement and bot names.
        /// Releasing an offline hider and offsetting the hiding player use UnityEngine.Random
        /// instead.
        /// </summary>
        private System.Random random;
        /// <summary>
        /// Most methods dereference this without a null check, so it must be assigned before Init
        /// runs.
        /// </summary>
        [field : SerializeField] public HSGameData _Data { get; set; }
        /// <summary>
        /// Init overwrites this from the BotNames text resource. Spawning removes each name it
        /// hands out, so no name repeats within a round.
        /// </summary>
        [field : SerializeField] private BotNameHolder _NameContainer { get; set; }

        /// <summary>
        /// Found by the AgentsContainer tag in Awake, so a scene without that tag fails there.
        /// Seeker and bot instances are parented under it.
        /// </summary>
        protected Transform spawnParentContainer;
        protected HideNSeekRenderPipeline pipeline;

        /// <summary>
        /// Backing delegates for the public events below. Subclasses invoke them directly.
        /// </summary>
        protected System.Action onHidingChose;
        protected System.Action onSeekerChoose;
        protected System.Action onCaptured;
        protected System.Action onReleased;
        protected System.Action onWin;
        protected System.Action onLost;

        protected System.Action<int> onSeekerCountdownStarted;
        protected System.Action<int> onHiderCountdownStarted;

        protected System.Action<int, int> onClockUpdate;

        /// <summary>
        /// A handler already in the invocation list is not added again, and removing an absent
        /// handler does nothing, so each handler runs at most once per raise. Delegates compare
        /// equal only when both target and method match, so the same method on two instances counts
        /// as two handlers. Every event below follows this pattern.
        /// </summary>
        public event System.Action OnHidingChose
        {
            add
            {
                if(onHidingChose == null || onHidingChose.GetInvocationList().Contains(value) == false)
                {
                    onHidingChose += value;
                }
            }
            remove
            {
                if (onHidingChose != null && onHidingChose.GetInvocationList().Contains(value) == true)
                {
                    onHidingChose -= value;
                }
            }
        }
        public event System.Action OnSeekerChoose
        {
            add
            {
                if(onSeekerChoose == null || onSeekerChoose.GetInvocationList().Contains(value) == false)
                {
                    onSeekerChoose += value;
                }
            }
            remove
            {
                if (onSeekerChoose != null && onSeekerChoose.GetInvocationList().Contains(value) == true)
                {
                    onSeekerChoose -= value;
                }
            }
        }
        public event System.Action OnCaptured
        {
            add
            {
                if(onCaptured == null || onCaptured.GetInvocationList().Contains(value) == false)
                {
                    onCaptured += value;
                }
            }
            remove
            {
                if(onCaptured != null && onCaptured.GetInvocationList().Contains(value) == true)
                {
                    onCaptured -= value;
                }
            }
        }
        public event System.Action OnReleased
        {
            add
            {
                if (onReleased == null || onReleased.GetInvocationList().Contains(value) == false)
                {
                    onReleased += value;
                }
            }
            remove
            {
                if (onReleased != null && onReleased.GetInvocationList().Contains(value) == true)
                {
                    onReleased -= value;
                }
            }
        }
        public event System.Action OnWin
        {
            add
            {
                if (onWin == null || onWin.GetInvocationList().Contains(value) == false)
                {
                    onWin += value;
                }
            }
            remove
            {
                if (onWin != null && onWin.GetInvocationList().Contains(value) == true)
                {
                    onWin -= value;
                }
            }
        }
        public event System.Action OnLost
        {
            add
            {
                if (onLost == null || onLost.GetInvocationList().Contains(value) == false)
                {
                    onLost += value;
                }
            }
            remove
            {
                if (onLost != null && onLost.GetInvocationList().Contains(value) == true)
                {
                    onLost -= value;
                }
            }
        }
        public event System.Action<int> OnSeekerCountdownStarted
        {
            add
            {
                if (onSeekerCountdownStarted == null || onSeekerCountdownStarted.GetInvocationList().Contains(value) == false)
                {
                    onSeekerCountdownStarted += value;
                }
            }
            remove
            {
                if (onSeekerCountdownStarted != null && onSeekerCountdownStarted.GetInvocationList().Contains(value) == true)
                {
                    onSeekerCountdownStarted -= value;
                }
            }
        }
        public event System.Action<int> OnHiderCountdownStarted
        {
            add
            {
                if (onHiderCountdownStarted == null || onHiderCountdownStarted.GetInvocationList().Contains(value) == false)
                {
                    onHiderCountdownStarted += value;
                }
            }
            remove
            {
                if (onHiderCountdownStarted != null && onHiderCountdownStarted.GetInvocationList().Contains(value) == true)
                {
                    onHiderCountdownStarted -= value;
                }
            }
        }
        public event System.Action<int,int> OnClockUpdate
        {
            add
            {
                if (onClockUpdate == null || onClockUpdate.GetInvocationList().Contains(value) == false)
                {
                    onClockUpdate += value;
                }
            }
            remove
            {
                if (onClockUpdate != null && onClockUpdate.GetInvocationList().Contains(value) == true)
                {
                    onClockUpdate -= value;
                }
            }
        }

        #endregion

        /// <summary>
        /// True only when the local player object is the same instance as the seeker object.
        /// SpawnSeekerPlayer makes them the same; SpawnSeekerBot puts the bot in the seeker slot
        /// instead.
        /// </summary>
        public virtual bool _PlayerIsSeeker
        {
            get
            {
                return _Data._Player == _Data._SeekerObj;
            }
        }

        public int _Minutes { get; set; }
        public int _Seconds { get; set; }
        /// <summary>
        /// Set by WinGame or LoseGame. The online manager reads it to ignore players who leave
        /// after the round ends.
        /// </summary>
        public bool _HasFinished { get; private set; }

        private void Awake()
        {
            random = new System.Random((int)DateTime.Now.Ticks);
            spawnParentContainer = GameObject.FindGameObjectWithTag("AgentsContainer").transform;

            // Camera.main must carry a HideNSeekRenderPipeline. StartGameSequence and the
            // subclasses call into this reference.
            pipeline = Camera.main.GetComponent<HideNSeekRenderPipeline>();

            _HasFinished = false;
        }

        #region PUBLIC

        #region PUBLIC INHERITS

        /// <summary>
        /// Initializes the game environment and starts the game sequence. 
        /// Call before the game starts
        /// </summary>
        public void Init(bool gameAlreadyStarted, params GameObject[] playersToSwap)
        {
            // A round already in progress is left untouched: nothing is loaded or spawned.
            if (gameAlreadyStarted) return;
            // JsonUtility fills BotNameHolder from a JSON object whose botNames array becomes the
            // name pool.
            _NameContainer = JsonUtility.FromJson<BotNameHolder>(Resources.Load<TextAsset>("BotNames").text);

            /* The general sequence to begin a game is the following:
             * 
             * 1. Select map to play
             * 2. Fill the hiding spot container for the selected map
             * 
             * 3. Spawn the player as seeker, or as hider together with a seeker bot
             * 4. Spawn the hiding bots for the remaining places
             * 
             * 5. Attach the camera to the selected prefab to start tracking the player
             * 6. Start the game	    
             */

            SelectMap(SelectMap());
            // Runs after the chosen map is activated, because tag lookup finds only objects active
            // in the hierarchy.
            FillHidingSpots();

            // Next(100) yields 0 to 99, so the test passes for 21 of the 100 values. That gives
            // about a 21% chance that the player seeks; otherwise the player hides and a bot
            // seeks.
            int seekerChance = random.Next(100);
            if (seekerChance <= 20)
            {
                SpawnSeekerPlayer();
            }
            else
            {
                SpawnHidingPlayer();
                SpawnSeekerBot();
            }

            // Must follow the role spawn, because bots fill slots from the current _PlayerCount up
            // to _MaxPlayers.
            SpawnHidingBots();

            // Needs _Data._Player, which whichever spawn branch ran above has set.
            AttachCamera();
            StartGame();
        } 

        /// <summary>
        /// Called when capturing a player
        /// </summary>
        public virtual void CapturePlayer()
        {
            // Without a jail the capture is abandoned before any event fires or the player is
            // locked.
            if (_Data.jail == null)
            {
                Debug.LogError("Jail reference is not present");
                return;
            }

            // Here the base capture only notifies listeners and freezes the player. Moving a hider
            // to the jail happens in ReportCatched.
            onCaptured?.Invoke();

            LockPlayer();
        }
        public void FillHidingSpots()
        {
            // An existing list is cleared and reused, so repeated calls replace the spots rather
            // than append to them.
            if (_Data.hidingSpots != null)
            {
                _Data.hidingSpots.Clear();
            }
            else {
                _Data.hidingSpots = new List<Vector3>();
            }

            // Only objects active in the hierarchy are returned. Positions are stored as values,
            // so later moves of a spot object are not reflected.
            GameObject[] hidingSpots = GameObject.FindGameObjectsWithTag("HidingSpot");

            foreach (GameObject spot in hidingSpots)
            {
                // Ignore disabled hiding locations
                if (!spot.gameObject.activeSelf) continue;

                _Data.hidingSpots.Add(spot.transform.position);
            }
        }

        /// <summary>
        /// Locks through the HSPlayer component. An object without one is left as it is, with no
        /// error.
        /// </summary>
        public virtual void LockPlayer()
        {
            if (_Data._Player == null)
            {
                Debug.LogError("Player reference is not present");
                return;
            }

            if (_Data._Player.TryGetComponent<HSPlayer>(out HSPlayer player))
            {
                player.Lock();
            }
        }
        /// <summary>
        /// Disabling each BotBase stops its Unity update calls. The bot objects stay in the scene.
        /// </summary>
        public void LockBots()
        {
            foreach (BotBase bot in _Data._Bots)
            {
                bot.enabled = false;
            }
        }
        /// <summary>
        /// Freezes whichever side is seeking: the local player through HSPlayer, or the seeker bot
        /// through SeekingBot.Deactivate. UnlockSeeker reverses this when the countdown ends.
        /// </summary>
        private void LockSeeker()
        {
            if (_PlayerIsSeeker)
            {
                LockPlayer();
                return;
            }

            if (_Data._SeekerObj.TryGetComponent<SeekingBot>(out SeekingBot seekingbot))
            {
                seekingbot.Deactivate();
            }
        }

        /// <summary>
        /// Called when releasing a captured player. Must be triggered by another player (since is expected
        /// that the player can't free themselves)
        /// </summary>
        public virtual void ReleasePlayer(string playerName)
        {   
            // GameObject.Find matches by object name, so this relies on spawned objects being
            // named after their player or bot.
            GameObject removedPlayer = GameObject.Find(playerName);
            // An object with IHidingPlayer handles its own rescue, and the released event fires
            // only for the local player. Any other object is teleported to a random hiding spot.
            // Random.Range with int bounds excludes the upper bound, so the index stays inside the
            // list.
            if (removedPlayer.TryGetComponent<IHidingPlayer>(out IHidingPlayer hider))
            {
                hider.GetRescued();
                if (removedPlayer == _Data._Player)
                {
                    onReleased?.Invoke();
                }
            }
            else
            {
                // Release the offline hider
                removedPlayer.transform.position = _Data.hidingSpots[UnityEngine.Random.Range(0, _Data.hidingSpots.Count)];
            }

            // Reverses the decrement in ReportCatched, restoring the count to its value before the
            // capture.
            _Data._PlayerCount++;
        }
        /// <summary>
        /// Mirror of LockSeeker: it unlocks the local seeker player or activates the seeker bot.
        /// </summary>
        public virtual void UnlockSeeker()
        {
            if (_PlayerIsSeeker)
            {
                UnlockPlayer();
                return;
            }

            if (_Data._SeekerObj.TryGetComponent<SeekingBot>(out SeekingBot seekingbot))
            {
                seekingbot.Activate();
            }
        }

        /// <summary>
        /// Called when a hider has been caught
        /// </summary>
        public virtual void ReportCatched(String playerName)
        {   
            GameObject removedPlayer = GameObject.Find(playerName);
            if (removedPlayer.TryGetComponent<IHidingPlayer>(out IHidingPlayer hider))
            {
                // A hider component receives the jail transform and handles its own capture. Any
                // other object is placed at the jail position directly.
                hider.GetCaptured(_Data.jail.transform);
            }
            else
            {
                // Capture the offline hider
                removedPlayer.transform.position = _Data.jail.transform.position;
            }
            // Counterpart to the increment in ReleasePlayer.
            _Data._PlayerCount--;
        }

        /// <summary>
        /// Selects a random map from the maps present in <see cref="HSGameData.maps"/>
        /// </summary>
        /// <returns>The seleted map. If the map wasn't properly selected, the value -1 is returned</returns>
        public int SelectMap()
        {
            // Returns -1 when no maps exist. Passed to the base SelectMap(int), that value
            // activates nothing.
            if (_Data.maps == null || _Data.maps.Length == 0)
            {
                Debug.LogError("Map data for hide n seek is not present");
                return -1;
            }

            // The map arrangement will be determined by the Editor, so we just pick a random one
            return random.Next(_Data.maps.Length);
        }
        /// <summary>
        /// Activates the matching map and deactivates every other one. For example, with three maps
        /// and index 1, maps 0 and 2 are hidden. An index outside the array leaves every map
        /// inactive.
        /// </summary>
        public virtual void SelectMap(int index)
        {
            // Make sure we only show the selected map !
            for (int i = 0; i < _Data.maps.Length; i++)
            {
                _Data.maps[i].SetActive(i == index);
            }
        }

        public void UnlockPlayer()
        {
            if (_Data._Player == null)
            {
                Debug.LogError("Player reference is not present");
                return;
            }

            if (_Data._Player.TryGetComponent<HSPlayer>(out HSPlayer player))
            {
                player.Unlock();
            }
        }
        /// <summary>
        /// Only forwards to listeners; _Minutes and _Seconds are not changed here.
        /// </summary>
        public void UpdateClock(int minutes, int seconds)
        {
            onClockUpdate?.Invoke(minutes, seconds);
        }

        /// <summary>
        /// Starts the game through the virtual <see cref="StartGameSequence"/> method
        /// </summary>
        public void StartGame()
        {
            // StartCoroutine steps the iterator once straight away, so the sequence runs up to its
            // first yield within this call.
            StartCoroutine(StartGameSequence());
        }
        #endregion

        #region PUBLIC VIRTUAL

        /// <summary>
        /// Both endings freeze the player and all registered bots before setting _HasFinished and
        /// notifying listeners, so handlers see a stopped scene.
        /// </summary>
        public void WinGame()
        {
            LockPlayer();
            LockBots();

            _HasFinished = true;

            onWin?.Invoke();
        }
        public void LoseGame()
        {
            LockPlayer();
            LockBots();

            _HasFinished = true;

            onLost?.Invoke();
        }

        public virtual void SpawnHidingPlayer()
        {
            if (_Data == null)
            {
                Debug.LogError("Relevant data for correct game loading is not present");
                return;
            }
            if (_Data._SeekerPlayerPrefab == null)
            {
                Debug.LogError("Seeker player prefab is not present");
                return;
            }

            if (_Data.SeekerSpawnpoint == null)
            {
                Debug.LogError("Spawnpoint reference is not present");
                return;
            }

            Vector3 seekerSpawnPos = _Data.SeekerSpawnpoint.position;
            Vector3 normal = _Data.SeekerSpawnpoint.up;

            // ProjectOnPlane removes the component along the spawn point's up axis, so the hider
            // lands within one unit of the seeker spawn on that plane. For example, a sample of
            // (0.3, 0.8, -0.2) with up = (0,1,0) gives an offset of (0.3, 0, -0.2).
            Vector3 myPos = seekerSpawnPos + Vector3.ProjectOnPlane(UnityEngine.Random.insideUnitSphere, normal);
            // Unlike the seeker and the bots, this instance is not parented to the agents
            // container.
            var spawnPlayer = Instantiate(_Data._HidingPlayerPrefab, myPos, _Data._HidingPlayerPrefab.transform.rotation);

            try
            {
                // If the personalization lookup throws, the exception is swallowed and the
                // instance keeps Unity's default clone name.
                spawnPlayer.name = LogConfiguration.instance.Ppersonalization.name;
            } catch { }

            _Data._PlayerCount++;
            _Data._Player = spawnPlayer;
            // _Player is already set here, so listeners can read it.
            onHidingChose?.Invoke();
        }
        public virtual void SpawnSeekerPlayer()
        {
            if (_Data == null)
            {
                Debug.LogError("Relevant data for correct game loading is not present");
                return;
            }
            if (_Data._SeekerPlayerPrefab == null)
            {
                Debug.LogError("Seeker player prefab is not present");
                return;
            }

            if (_Data.SeekerSpawnpoint == null)
            {
                Debug.LogError("Spawnpoint reference is not present");
                return;
            }

            // Parented under the agents container and placed exactly on the spawn point, with no
            // random offset.
            var spawnPlayer = Instantiate(_Data._SeekerPlayerPrefab, _Data.SeekerSpawnpoint.position, _Data._SeekerPlayerPrefab.transform.rotation, spawnParentContainer);

            try
            {
                spawnPlayer.name = LogConfiguration.instance.Ppersonalization.name;
            }catch { }

            _Data._PlayerCount++;
            _Data._Player = spawnPlayer;
            // Sharing one instance between _Player and _SeekerObj is what makes _PlayerIsSeeker
            // true. _Seeker stores the instance's name.
            _Data._SeekerObj = spawnPlayer;
            _Data._Seeker = spawnPlayer.name;
        }
        #endregion

        #endregion

        #region PRIVATE

        /// <summary>
        /// Requires _Data._Player. The Cinemachine camera both follows and aims at it.
        /// </summary>
        protected void AttachCamera()
        {
            // Start following the chosen player prefabs
            _Data.playerVCam.Follow = _Data._Player.transform;
            _Data.playerVCam.LookAt = _Data._Player.transform;
        }
        protected virtual IEnumerator StartGameSequence()
        {
            // Defers the rest of the sequence to the end of the frame in which Init spawned
            // everything.
            yield return new WaitForEndOfFrame();

            pipeline.Initialize();

            // Both roles receive the same value, maxSeekerCountdown.
            if (_PlayerIsSeeker)
            {
                onSeekerCountdownStarted?.Invoke(_Data.maxSeekerCountdown);
            }
            else
            {
                onHiderCountdownStarted?.Invoke(_Data.maxSeekerCountdown);
            }

            // The seeker is frozen for the countdown, whether it is the player or the bot.
            LockSeeker();

            // The wait is in seconds of scaled time. For example, a value of 10 holds the seeker
            // for ten seconds.
            yield return new WaitForSeconds(_Data.maxSeekerCountdown);

            if (_PlayerIsSeeker)
            {
                onSeekerChoose?.Invoke();
            }

            UnlockSeeker();
        }

        public virtual void StartGameOnline() { }
        public virtual void StartGameOffline() { }

        #endregion

        private void SpawnHidingBots()
        {
            if (_Data._HidingPlayerPrefab == null)
            {
                Debug.LogError("Hiding prefab is not present");
                return;
            }
            if (_Data == null)
            {
                Debug.LogError("Relevant _Data for correct game loading is not present");
                return;
            }
            if (_Data.SeekerSpawnpoint == null)
            {
                Debug.LogError("Spawnpoint reference is not present");
                return;
            }
            if (_NameContainer == null || _NameContainer.botNames == null)
            {
                Debug.LogError("bot name database could not be loaded");
                return;
            }

            // Fills the slots left after the role spawns. For example, with _PlayerCount 2 (the
            // hiding player and the seeker bot) and _MaxPlayers 6, four bots spawn. If the count
            // already meets the maximum, none spawn.
            for (int i = _Data._PlayerCount; i < _Data._MaxPlayers; i++)
            {
                // Spots are drawn with replacement, so two bots can share one.
                Vector3 myPos = _Data.hidingSpots[random.Next(_Data.hidingSpots.Count)];

                // With an unlimited search distance, the spot snaps to the nearest point on any
                // NavMesh area. If sampling fails, the raw spot is kept.
                if (NavMesh.SamplePosition(myPos, out NavMeshHit hit, Mathf.Infinity, NavMesh.AllAreas))
                {
                    myPos = hit.position;
                }

                var spawnedBot = Instantiate(_Data.hidingbotPrefab, myPos, _Data._HidingPlayerPrefab.transform.rotation, spawnParentContainer);
                try
                {
                    // Each used name is removed from the pool so no two bots share one. Once the
                    // pool is empty, Next(0) returns 0 and indexing throws. The catch swallows
                    // that, and the bot keeps its clone name.
                    int nameindex = random.Next(_NameContainer.botNames.Count);
                    string chosenName = _NameContainer.botNames[nameindex];
                    spawnedBot.name = chosenName;
                    _NameContainer.botNames.RemoveAt(nameindex);
                } catch { }

                _Data._PlayerCount++;
                // Registered in _Bots so that LockBots can disable it when the round ends.
                _Data._Bots.Add(spawnedBot.GetComponent<BotBase>());
            }
        }
        private void SpawnSeekerBot()
        {
            if (_Data._SeekerPlayerPrefab == null)
            {
                Debug.LogError("Seeker prefab is not present");
                return;
            }
            if (_Data == null)
            {
                Debug.LogError("Relevant data for correct game loading is not present");
                return;
            }

            // Placed on the seeker spawn point under the agents container, using the seeker player
            // prefab's rotation.
            var spawnedBot = Instantiate(_Data.seekerBotPrefab, _Data.SeekerSpawnpoint.position, _Data._SeekerPlayerPrefab.transform.rotation, spawnParentContainer);
            try
            {
                int nameindex = random.Next(_NameContainer.botNames.Count);
                string chosenName = _NameContainer.botNames[nameindex];
                spawnedBot.name = chosenName;
                _NameContainer.botNames.RemoveAt(nameindex);
            }catch { }

            _Data._PlayerCount++;
            // The bot takes the seeker slot, so _PlayerIsSeeker stays false while the local player
            // hides.
            _Data._SeekerObj = spawnedBot;
            _Data._Seeker = spawnedBot.name;

            _Data._Bots.Add(spawnedBot.GetComponent<BotBase>());
        }

        /// <summary>
        /// Serializable so JsonUtility can populate it. The field name botNames must match the key
        /// in the JSON.
        /// </summary>
        [Serializable]
        public class BotNameHolder
        {
            public List<string> botNames;
        }
    }
}
