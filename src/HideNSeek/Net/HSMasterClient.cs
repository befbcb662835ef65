/*
 * Master-side client that runs the match: it starts the game once the room is full, keeps the jail
 * list, decides victory and defeat, and drives the clock. Incoming reports from players arrive as
 * event codes, are checked against shared state such as Jail and hasEnded, and are re-broadcast to
 * all clients, usually under a different code. Because broadcasts go to ReceiverGroup.All, the
 * master also receives its own Start and end events and handles them like any player. The timer
 * coroutine begins on Start and sends the remaining time every second until hasEnded is set.
 */
using ExitGames.Client.Photon;
using HideNSeek.Managers;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;


using System.Linq;

using UnityEngine;

namespace HideNSeek.Net
{
    public class HSMasterClient : HSClient
    {


        protected List<Player> players = new List<Player>();

        protected override Dictionary<byte, Action<object, object[]>> FunctionDictionary { get; set; }



        protected override void Awake()
        {



            // Must be assigned before base.Awake, which rejects a null table and merges the base
            // handlers around these.
            FunctionDictionary = new Dictionary<byte, Action<object, object[]>>
            {

                {(byte)NetFunctions.OnPlayerConnected,(sender, args) => { // On player joined room




                    var playerId = ((string[])args[0])[0];
                                        
                                        

                    // Runs for each join report; the game begins once the room holds at least
                    // _MaxPlayers, e.g. on the 4th join when the limit is 4.
                    if (PhotonNetwork.CurrentRoom.PlayerCount >= _Manager._Data._MaxPlayers) 
                    {

                        Debug.Log("the game will now begin");

                        hasEnded = false;

                        string newSeeker = "";
                        int seeds = 0;


                        // Selects the map here and broadcasts its index as a one-item int[].
                        HSEventManager.RaiseEvent(
                        (byte)NetFunctions.PullMap,
                        new int[] { _Manager.SelectMap() },
                        new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                        SendOptions.SendReliable);

                        // Draws up to 10 times while the chosen id is null or empty; if all draws
                        // fail, the master's own id is used as seeker.
                        do
                        {
                            newSeeker = SelectSeeker();
                            seeds++;

                        } while (string.IsNullOrEmpty(newSeeker) && seeds < 10);

                        if (string.IsNullOrEmpty(newSeeker))
                        {

                            Debug.Log("failed 10 attempts to pick a random seeker, master client will be seeker");

                            newSeeker = PhotonNetwork.LocalPlayer.UserId;

                        }

                        Debug.Log($"Seeker: {newSeeker}");

                        HSEventManager.RaiseEvent(
                        (byte)NetFunctions.Start,
                        new string[] { newSeeker },
                        new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                        SendOptions.SendReliable);

                    }

                    

                }},

                {(byte)NetFunctions.Start, (sender, args) => {// start game

                    // The clock only runs on the master; other clients receive its ReportTime
                    // updates.
                    StartCoroutine(UpdateTimeCoroutine());


                    Debug.Log("Game Initialized");

                    // Stored before the ImSeeker checks below, which read it.
                    _Manager._Data._Seeker = ((string[])args[0])[0]; // The seeker is the first parameter to the function



                    if (!ImSeeker)
                    {
                        _Manager.SpawnHidingPlayer();
                        _Manager.UnlockPlayer();
                    }
                    else
                    {
                        _Manager.SpawnSeekerPlayer();
                        _Manager.LockPlayer();
                        
                        Debug.Log("You are seeker, wait for countdown to end");


                    }

                    _Manager.StartGame();

                }},

                {(byte)NetFunctions.ReportOnCaught, (sender, args) => { //player captured


                    var capturedPlayer = ((string[])args[0])[0];




                    // Ignores repeat reports for an already jailed player, so each capture is
                    // announced once.
                    if (!Jail.Contains(capturedPlayer))
                    {
                        Jail.Add(capturedPlayer);

                        print("Raise confirm player captured");

                        HSEventManager.RaiseEvent(
                        (byte)NetFunctions.Capture,
                        new string[] { capturedPlayer },
                        new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                        SendOptions.SendReliable);


                        if (!manager._HasFinished)
                        {

                            // The seeker wins when every player except the seeker is jailed: with
                            // 4 in the room, the 3rd distinct capture triggers it.
                            if(PhotonNetwork.CurrentRoom.PlayerCount - 1 == Jail.Count)
                            {

                                HSEventManager.RaiseEvent(
                                    (byte)NetFunctions.ReportSeekerVictory,
                                    null,
                                    new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                                    SendOptions.SendReliable);

                            }

                        }
                    }


                }},

                {(byte)NetFunctions.Release, (sender, args) => { // release

                    var releasedID = ((string[])args[0])[0];

                    // Remove returns false for ids not in Jail, so releases of free players are
                    // not re-sent.
                    if(Jail.Remove(releasedID))
                    {


                        Debug.Log("Released Player");

                        // Sends the received args array itself, which is why ReportRelease
                        // handlers unwrap one extra level.
                        HSEventManager.RaiseEvent(
                            (byte)NetFunctions.ReportRelease,
                            args,
                            new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                            SendOptions.SendUnreliable);


                    }
                    

                }},

                {(byte)NetFunctions.PostRelease, (sender, args) => { // report player released

                    // Echoes the report to every client under PostReleaseAnounce, with the same
                    // nested payload.
                    HSEventManager.RaiseEvent(
                        (byte)NetFunctions.PostReleaseAnounce,
                        args,
                        new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                        SendOptions.SendUnreliable);

                }},


                {(byte)NetFunctions.ReportSeekerVictory, (sender, args) => { //seeker victory
                    
                    Debug.Log("Reported seeker victory");


                    print(string.Format("am I seeker {0}", ImSeeker));

                    if (ImSeeker)
                    {
                        _Manager.WinGame();
                    }
                    else 
                    {
                        _Manager.LoseGame();
                    }


                    hasEnded = true;
                }},

                {(byte)NetFunctions.ReportSeekerDefeat, (sender, args) => { //seeker defeat
                    Debug.Log("Reported seeker defeat");

                    

                    if(ImSeeker)
                    {
                        _Manager.LoseGame();
                    }
                    else 
                    {
                        _Manager.WinGame();
                    }

                    hasEnded = true;

                }}

            };

            base.Awake();
        }



        protected virtual void Start()
        {
            // Splits maxGameTime seconds into a clock: 150 gives 2 minutes and 30 seconds.
            _Manager._Minutes = _Manager._Data.maxGameTime / 60;
            _Manager._Seconds = _Manager._Data.maxGameTime % 60;
        }
        

        protected IEnumerator UpdateTimeCoroutine() 
        {
            

            // Checked before each wait; the loop ends after time runs out or an end event sets
            // hasEnded.
            while (!hasEnded)
            {

                yield return new WaitForSeconds(1);
                UpdateTime();


            } 
        }

        private void UpdateTime()
        {




            // Decrements first, then borrows a minute on underflow: 2:00 becomes 1:59, while 0:00
            // ends the game as a seeker defeat.
            _Manager._Seconds--;


            if (_Manager._Seconds < 0)
            {

                

                if (_Manager._Minutes > 0)
                {

                    _Manager._Minutes--;


                    _Manager._Seconds = 59;
                }
                else 
                {
                    _Manager._Minutes = 0;
                    _Manager._Seconds = 0;
                    // Stops the coroutine after this tick.
                    hasEnded = true;

                    HSEventManager.RaiseEvent(
                        (byte)NetFunctions.ReportSeekerDefeat,
                        null,
                        new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                        SendOptions.SendReliable);

                }

            }

            
            // Sent every tick, including the final 0:00.
            HSEventManager.RaiseEvent(
               (byte)NetFunctions.ReportTime,
               new int[] {_Manager._Minutes, _Manager._Seconds },
               new RaiseEventOptions() { Receivers = ReceiverGroup.All },
               SendOptions.SendUnreliable);


        }

        protected virtual string SelectSeeker()
        {

            // Next(n) returns an index from 0 to n-1, seeded from the current tick count.
            var seeker = PhotonNetwork.CurrentRoom.Players.Values.ToList()[new System.Random((int)DateTime.Now.Ticks)
                .Next(PhotonNetwork.CurrentRoom.Players.Values.Count)]
                .UserId;




            return seeker;
        }

        /// <summary>
        /// Broadcasts Unlock so the seeker's movement is freed once the countdown ends.
        /// </summary>
        public override void ReportCountDownEnded()
        {
            HSEventManager.RaiseEvent(
            (byte)NetFunctions.Unlock,
            null,
            new RaiseEventOptions() { Receivers = ReceiverGroup.All },
            SendOptions.SendUnreliable);
        }

    }
}
