/*
 * Client for players other than the master: it only reacts to the join confirmation and the Start
 * event, and relies on the inherited handlers for capture, release, time, map and end-of-game
 * events. It runs no timer and raises nothing when its countdown ends.
 */
using ExitGames.Client.Photon;
using HideNSeek.Managers;

using Photon.Pun;

using System;

using System.Collections.Generic;

using UnityEngine;

namespace HideNSeek.Net
{
    public class HSSubClient : HSClient
    {


        protected override Dictionary<byte, Action<object, object[]>> FunctionDictionary { get; set; }

        protected override void Awake()
        {

            // Assigned before base.Awake so the shared handlers are merged into it.
            FunctionDictionary = new Dictionary<byte, Action<object, object[]>>
            {

                 {(byte)NetFunctions.OnPlayerConnected,(sender, args) => { //Join checker
                    Debug.Log("Joined room successfully");

                    }},

                {(byte)NetFunctions.Start, (sender, args) => {// start game

                    Debug.Log("Game Initialized");

                    _Manager._Data._Seeker = ((string[])args[0])[0]; // The seeker is the first parameter to the function



                    


                    // The hider spawns free to move, while the seeker stays locked until Unlock
                    // arrives.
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

                }}


            };

            base.Awake();
        }

        public override void ReportCountDownEnded()
        {

            Debug.Log("GameStarted");

        }
    }
}
