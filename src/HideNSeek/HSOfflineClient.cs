/*
 * Runs a whole hide-and-seek round inside one client, which acts both as master and as a receiving
 * player. Awake fills a table of handlers keyed by NetFunctions codes and subscribes
 * OnEventReceived to HSEventManager. Start raises OnPlayerConnected to all receivers, and the
 * OnPlayerConnected handler picks a map, raises PullMap and then raises Start naming the seeker.
 * Master-side handlers (ReportOnCaught, Release, PostRelease) keep the Jail set and re-raise
 * Capture, ReportRelease or PostReleaseAnounce. The handlers for those events move the local
 * player through the game manager.
 */
using System;
using System.Collections.Generic;

using Photon.Pun;
using HideNSeek.Managers;
using Photon.Realtime;
using ExitGames.Client.Photon;
using HideNSeek.Net;
using UnityEngine;

namespace HideNSeek
{
    public class HSOfflineClient : HSMasterClient
    {
        protected override Dictionary<byte, Action<object, object[]>> FunctionDictionary { get; set; }

        public override bool ImSeeker { get => _Manager._PlayerIsSeeker; }
        /// <summary>
        /// Resolves the manager on first use by casting HSGameStateObserver._GameManager to
        /// HSGameManagerOffline. When the cast yields null (an online manager or none), it logs an
        /// error, returns null and tries again on the next access.
        /// </summary>
        protected override HSGameManager _Manager
        {
            get
            {
                if(manager == null)
                {
                    manager = HSGameStateObserver._GameManager as HSGameManagerOffline;
                    if(manager == null)
                    {
                        UnityEngine.Debug.LogError("Game mode is still on offline mode but there are online elements present souch as this one, this will cause game instability");
                    }
                }

                return manager;
            }
        }

        protected override void Awake()
        {
            InitBaseFunctions();
            // Subscribed here and removed in OnDisable, so a disabled client stops handling
            // events.
            HSEventManager.OnEventReceived += OnEventReceived;
        }
                
        private void OnDisable()
        {
            HSEventManager.OnEventReceived -= OnEventReceived;
        }

        protected override void Start()
        {
            base.Start();

            // The event is addressed to all receivers, and this class's own OnPlayerConnected
            // handler is what starts the round.
            HSEventManager.RaiseEvent((byte)NetFunctions.OnPlayerConnected, null, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);
        }

        protected override void InitBaseFunctions()
        {
            FunctionDictionary = new Dictionary<byte, Action<object, object[]>>
            {
                {
                    (byte)NetFunctions.OnPlayerConnected, (sender, args) => 
                    {

                        Debug.Log("the game will now begin");
                        // The map index from _Manager.SelectMap() is raised before Start, and the
                        // PullMap handler below passes it to the SelectMap(int) overload.
                        HSEventManager.RaiseEvent((byte)NetFunctions.PullMap, new int[] { _Manager.SelectMap() }, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);

                        var target = _Manager._Data._Seeker;

                        Debug.Log(target);

                        // The seeker's name travels as the only element of a string array.
                        HSEventManager.RaiseEvent((byte)NetFunctions.Start, new string[] { target }, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);
                    }
                },
                {
                    (byte)NetFunctions.Start, (sender, args) =>
                    {
                        // UpdateTimeCoroutine is started only when the Start event arrives.
                        StartCoroutine(UpdateTimeCoroutine());

                        Debug.Log("Game Initialized");
                    }
                },
                {
                    (byte)NetFunctions.ReportOnCaught, (sender, args) => {
                        // The payload is a one-element string array holding the caught player's
                        // id.
                        var target = (string[]) args[0];

                        var captured = target[0];

                        // Jail acts as a duplicate filter: a player reported again while jailed
                        // raises no second Capture.
                        if (Jail.Contains(captured))
                            return;

                        Jail.Add(captured);
                        HSEventManager.RaiseEvent((byte)NetFunctions.Capture, new string[] { captured }, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);

                        // Seeker victory is raised only when _PlayerCount is exactly 1 at the
                        // moment of a new capture.
                        if (_Manager._Data._PlayerCount - 1 == 0)
                        {
                            HSEventManager.RaiseEvent((byte)NetFunctions.ReportSeekerVictory, null, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);
                        }
                    }
                },
                {
                    (byte)NetFunctions.Release, (sender,args) => 
                    {
                        var target = (string[]) args[0];
                        var released = target[0];

                        // Remove returns false for an id not in Jail, so releasing a free player
                        // raises nothing.
                        if (Jail.Remove(released))
                        {
                            Debug.Log("Released Player");
                            // The whole args array is forwarded as the payload, which is why the
                            // ReportRelease handler unwraps one extra level.
                            HSEventManager.RaiseEvent((byte)NetFunctions.ReportRelease, args, new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);
                        }
                    }
                },
                {
                    (byte)NetFunctions.PostRelease, (sender, args) =>
                    {
                        // Only the first argument is re-broadcast, so the PostReleaseAnounce
                        // handler reads the id one level shallower than ReportRelease does.
                        HSEventManager.RaiseEvent((byte)NetFunctions.PostReleaseAnounce, args[0], new RaiseEventOptions { Receivers = ReceiverGroup.All }, SendOptions.SendUnreliable);
                    }
                },
                {
                    (byte)NetFunctions.Unlock,(sender,args) =>
                    {
                        // Only the seeker's client unlocks its player.
                        if(ImSeeker)
                        {
                            _Manager.UnlockPlayer();
                        }
                    }
                },
                {
                    (byte)NetFunctions.Capture, (sender, args) =>
                    {
                        var target = ((string[]) args[0])[0];

                        Debug.Log($"{target} was reported captrued by {manager._Data._Seeker}");

                        // Each client compares the captured id with its own player object's name,
                        // and only the matching player is sent to jail.
                        if (manager._Data._Player.name == target)
                        {
                            _Manager.CapturePlayer();

                        } 
                    }
                },
                {
                    (byte)NetFunctions.ReportRelease, (sender, args) =>
                    {
                        // Here args[0] is the object array forwarded by the Release handler,
                        // shaped as object[] { string[] { id } }, so two indexings reach the id.
                        var released = ((string[])((object[]) args[0])[0])[0];
                        _Manager.ReleasePlayer(released);
                    }
                },
                {
                    (byte)NetFunctions.PostReleaseAnounce, (sender, args) =>
                    {
                        var released = ((string[]) args[0])[0];
                        _Manager.ReleasePlayer(released);
                    }
                },
                {
                    (byte)NetFunctions.ReportSeekerVictory, (sender, args) =>
                    {
                        Debug.Log("Reported seeker victory");
                        // The victory and defeat handlers mirror each other: the seeker wins on
                        // seeker victory and the hiders win on seeker defeat, and both set
                        // hasEnded.
                        if(ImSeeker)
                        {
                            _Manager.WinGame();
                        } else
                        {
                            _Manager.LoseGame();
                        }
                        hasEnded = true;
                    }
                },
                {
                    (byte)NetFunctions.ReportSeekerDefeat, (sender, args) =>
                    {
                        Debug.Log("Reported seeker defeat");
                        if (ImSeeker)
                        {
                            _Manager.LoseGame();
                        }
                        else
                        {
                            _Manager.WinGame();
                        }
                        hasEnded = true;
                    }
                },
                {
                    (byte)NetFunctions.ReportTime, (sender, args) =>
                    {
                        // The payload is an int array holding minutes, then seconds.
                        var time = (int[]) args[0];
                        var min = time[0];
                        var sec = time[1];

                        _Manager.UpdateClock(min, sec);
                    }
                },
                {
                    (byte)NetFunctions.PullMap, (sender, args) =>
                    {
                        _Manager.SelectMap(((int[])args[0])[0]);
                    }
                }
            };

        }

        protected override bool ItsMe(string id)
        {
            return (manager._Data._Player.name == id); // this is true because the visible name is also the user id here 
        }
    }
}
