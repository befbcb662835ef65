/*
 * Networked variant of the game manager, built on Photon PUN. Room callbacks choose the client
 * component: the room creator gets HSMasterClient, and other joiners get HSSubClient and report
 * their arrival. The seeker role is decided by comparing the local UserId with _Data._Seeker. Each
 * local player object is paired with a network-instantiated tracker aimed at its transform.
 * Capture and release act only on the local player, while catching a hider is sent as an event to
 * the master client instead of being handled locally.
 */
using ExitGames.Client.Photon;
using HideNSeek.Net;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HideNSeek.Managers
{
    [RequireComponent(typeof(PhotonView))]
    public class HSGameManagerOnline : HSGameManager
    {
        public List<Vector3> hidingSpots { get; set; } = new List<Vector3>();

        private HSClient client;
        /// <summary>
        /// Position at the moment of capture. ReleasePlayer returns the local player here.
        /// </summary>
        private Vector3 capturedPos;

        // ByteEvents
        private const byte GAME_STARTED = 0;
        private const byte PLAYERS_READY = 1;

        public string _Seeker { get => _Data._Seeker; }
        public int _MaxPlayers { get => _Data.maxPlayers; }

        public override bool _PlayerIsSeeker
        {
            get
            {
                // Compares user ids rather than object references, because the seeker may be on
                // another machine.
                return PhotonNetwork.LocalPlayer.UserId == _Data._Seeker;
            }
        }

        private void OnValidate()
        {
            // max player check
            if (_Data != null && _Data.maxPlayers < 2) { _Data.maxPlayers = 2; }
        }
        private void ReportPlayerEntered()
        {
            client.ReportPlayerJoined();
        }

        public override void OnCreatedRoom()
        {
            // PUN calls OnCreatedRoom before OnJoinedRoom for the creator. The master client
            // component is therefore added first, and the ?? in OnJoinedRoom keeps it.
            base.OnCreatedRoom();

            client = client ?? gameObject.AddComponent<HSMasterClient>();
        }
        public override void OnJoinedRoom()
        {
            client = client ?? gameObject.AddComponent<HSSubClient>();
            // Runs for every joiner, including the room creator.
            ReportPlayerEntered();
        }

        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            // Departures after the round has ended are ignored. Because WinGame sets _HasFinished,
            // later callbacks stop here.
            if (_HasFinished) return;

            print($"Seeker: {_Seeker}, other: {otherPlayer.UserId}");
            
            // case Seeker left
            if (_Seeker == otherPlayer.UserId)
            {
                // Either the seeker leaving or the room shrinking to one player ends the round as
                // a win for this client.
                WinGame();
            }
            // case all hiders left
            else if(PhotonNetwork.CurrentRoom.PlayerCount <= 1)
            {
                WinGame();
            }

            // Game release check
            if(PhotonNetwork.CurrentRoom.PlayerCount - 1 == client.JailCount)
            {
                // This check runs regardless of the branches above. For example, with 4 players
                // left and a JailCount of 3, ALL_JAIL is sent reliably to everyone.
                HSEventManager.RaiseEvent((byte)HSEvents.ALL_JAIL, null,
                        new RaiseEventOptions()
                        {
                            Receivers = ReceiverGroup.All
                        }, SendOptions.SendReliable);
            }
        }

        /// <summary>
        /// Called when capturing a player
        /// </summary>
        public override void CapturePlayer()
        {
            // The local player is locked and listeners are notified before the teleport to the
            // jail.
            LockPlayer();
            onCaptured?.Invoke();

            Debug.Log("Capturing local player");
            // Saved before the teleport, so ReleasePlayer can put the player back where it was
            // caught.
            capturedPos = _Data._Player.transform.position;
            _Data._Player.transform.position = _Data.jail.transform.position;

            string prefabName = "PlayerRespawnOnline";
            Vector3 pos = capturedPos;
            Quaternion quaternion = Quaternion.identity;
            byte group = 0;
            // The UserId travels as instantiation data, so each client's copy of the respawn point
            // carries the captured player's id.
            object[] data = new string[] { PhotonNetwork.LocalPlayer.UserId }; 
            // PUN loads the prefab by name, so PlayerRespawnOnline must be a Resources prefab.
            GameObject player = PhotonNetwork.Instantiate(prefabName, pos, quaternion, group, data);

            // These renderers should be re-rendered
            Renderer[] renderers = player.GetComponentsInChildren<Renderer>();

            foreach(Renderer renderer in renderers)
            {
                pipeline.EnqueueRenderer(RenderingCategory.Lit, renderer);
            }
        }
        public override void ReleasePlayer(string playerName)
        {
            // playerName is not read here. The local player is always the one unlocked and moved
            // back to capturedPos.
            UnlockPlayer();
            onReleased?.Invoke();

            _Data._Player.transform.position = capturedPos;
        }
        public override void ReportCatched(string userId)
        {
            // Nothing changes locally. The caught user id is only sent, reliably, to the master
            // client.
            HSEventManager.RaiseEvent((byte)HSEvents.CAPTURE_HIDER, new string[] { userId }, 
                new RaiseEventOptions()
                {
                    Receivers = ReceiverGroup.MasterClient
                }, SendOptions.SendReliable);
        }

        public override void SelectMap(int index)
        {
            // Only activates the given map and never deactivates the others; an out-of-range
            // index, including -1, changes nothing. Hiding spots are refilled after activation
            // because tag lookup finds only active objects.
            if (index >= 0 && index < _Data.maps.Length)
            {
                _Data.maps[index].SetActive(true);
                FillHidingSpots();
            }
        }
        public override void SpawnSeekerPlayer()
        {
            // Spawn the local player inside the agents container
            _Data._Player = Instantiate(_Data._SeekerPlayerPrefab, _Data.SeekerSpawnpoint.position, Quaternion.identity, spawnParentContainer);

            // Everyone gets a network tracker
            string name =  _Data._PlayerMockPrefab.name;
            Vector3 pos = _Data._Player.transform.position;
            Quaternion rot = _Data._Player.transform.rotation;
            byte group = 0;
            object[] data = new string[] { PhotonNetwork.LocalPlayer.UserId };

            // Only this tracker is network-instantiated. It is parented and named after the local
            // UserId here, and its TransformTracker is aimed at the local player.
            GameObject playerTracker = PhotonNetwork.Instantiate(name, pos, rot, group, data);
            playerTracker.transform.SetParent(spawnParentContainer);
            // Renaming affects only this client's copy.
            playerTracker.name = PhotonNetwork.LocalPlayer.UserId;

            if (playerTracker.TryGetComponent<TransformTracker>(out TransformTracker tracker))
            {
                tracker.trackingTarget = _Data._Player.transform;
            }

            AttachCamera();
        }

        public override void SpawnHidingPlayer()
        {
            // Listeners are notified before the instance exists, so _Data._Player still holds its
            // previous value during the event.
            onHidingChose?.Invoke();
            // Both horizontal components lie between 0.5 and 1, so the hider starts offset
            // diagonally from the seeker spawn. For example, (0.7, 0, 0.9) with up = (0,1,0) is
            // left unchanged by the projection.
            Vector3 randomDir = Vector3.ProjectOnPlane(new Vector3(UnityEngine.Random.Range(0.5f, 1), 0, UnityEngine.Random.Range(0.5f, 1)), _Data.SeekerSpawnpoint.up);

            _Data._Player = Instantiate(_Data._HidingPlayerPrefab, _Data.SeekerSpawnpoint.position + randomDir, Quaternion.identity, spawnParentContainer);

            // Everyone gets a network tracker
            string name = _Data._PlayerMockPrefab.name;
            Vector3 pos = _Data._Player.transform.position;
            Quaternion rot = _Data._Player.transform.rotation;
            byte group = 0;
            object[] data = new string[] { PhotonNetwork.LocalPlayer.UserId };

            GameObject playerTracker = PhotonNetwork.Instantiate(name, pos, rot, group, data);
            playerTracker.transform.SetParent(spawnParentContainer);
            playerTracker.name = PhotonNetwork.LocalPlayer.UserId;

            if (playerTracker.TryGetComponent<TransformTracker>(out TransformTracker tracker))
            {
                tracker.trackingTarget = _Data._Player.transform;
            }

            AttachCamera();
        }

        /// <summary>
        /// Unlike the base sequence, there is no end-of-frame wait, and the role comes from
        /// client.ImSeeker instead of _PlayerIsSeeker.
        /// </summary>
        protected override IEnumerator StartGameSequence()
        {
            // Close any UI that could've been left opened
            _Data._UiManager.HideLobby();

            // Prepare the game visuals
            pipeline.Initialize();

            // The seeker stays locked during the countdown
            if(client.ImSeeker)
            {
                LockPlayer();
            }

            // Start the countdown for the local role
            if(client.ImSeeker)
            {
                onSeekerCountdownStarted?.Invoke(_Data.maxSeekerCountdown);
            }
            else
            {
                onHiderCountdownStarted?.Invoke(_Data.maxSeekerCountdown);
            }

            // Hiders are never locked here; only the seeker waits out the countdown.
            yield return new WaitForSeconds(_Data.maxSeekerCountdown);


            if (client.ImSeeker)
            {
                onSeekerChoose?.Invoke();
            }

            if (client.ImSeeker)
            {
                UnlockPlayer();
            }

            Debug.Log("Game has started");
            // Each client reports this once its own countdown finishes.
            client.ReportCountDownEnded();
        }

        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }
    }
}
