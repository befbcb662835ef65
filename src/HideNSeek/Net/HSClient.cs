/*
 * Base network client that turns incoming events into calls on the game manager. Each event code
 * maps to a handler in FunctionDictionary, which a subclass must fill before this Awake runs.
 * Awake then adds the shared handlers from BaseFunctionDictionary for codes the subclass left out,
 * and subscribes to Photon's event stream. Every arriving event goes through Execute, which looks
 * up the code and passes the sender and payload. Handlers act through _Manager and compare player
 * ids against the local player to decide who reacts.
 */
using Photon.Pun;
using Photon.Realtime;

using System;
using System.Collections.Generic;

using HideNSeek.Managers;

using UnityEngine;

using ExitGames.Client.Photon;

namespace HideNSeek.Net 
{ 
    public abstract class HSClient : MonoBehaviour
   {

        [SerializeField] protected HSGameManager manager;

        protected Dictionary<byte, Action<object, object[]>> BaseFunctionDictionary;

        /// <summary>
        /// Filled by the subclass; its entries take priority over base entries with the same code.
        /// </summary>
        protected abstract Dictionary<byte, Action<object, object[]>> FunctionDictionary { get; set; }

        /// <summary>
        /// The master client's handlers add and remove ids here.
        /// </summary>
        protected List<string> Jail = new List<string>();

        protected GameObject respawnPoint;


        protected bool hasEnded;

        public abstract void ReportCountDownEnded();




        public int JailCount => Jail.Count;

        

        protected virtual void Awake()
        {
            InitBaseFunctions();

            // The object is deactivated before throwing, so a client with no handler table stays
            // inactive.
            if (FunctionDictionary == null) {

                gameObject.SetActive(false);
                throw new ArgumentException("Function dictionary has not been initialized, this is not permitted");

            }

            foreach (var item in BaseFunctionDictionary)
            {

                if (!FunctionDictionary.ContainsKey(item.Key))
                {

                    FunctionDictionary.Add(item.Key, item.Value);

                }
            }


            PhotonNetwork.NetworkingClient.EventReceived += OnEventReceived;
            

            
        }

        private void OnDestroy()
        {
            PhotonNetwork.NetworkingClient.EventReceived -= OnEventReceived;
        }
        
        



        //receive events from photon and call their corresponding actions through the Execute method
        protected void OnEventReceived(EventData data) => Execute(data.Code, data.Sender, data.CustomData);

        /// <summary>
        /// Matches HSEventManager's offline handler shape; there is no sender, so null is passed.
        /// </summary>
        protected void OnEventReceived(byte index, object data) => Execute(index, null, data);



        /// <summary>
        /// Callers pass the payload as a single object, so params wraps it: a string[] payload
        /// arrives as args[0].
        /// </summary>
        public void Execute(byte index, object sender, params object[] args)
        {

            
            if (!FunctionDictionary.ContainsKey(index))
            {

                Debug.LogWarning($"Event #{index} not found!");
                return;

            }


            FunctionDictionary[index]?.Invoke(sender, args);

        }


        protected virtual HSGameManager _Manager
        {
            get
            {

                if (manager == null)
                {
                    // The as cast gives null when the current game manager is not the online type,
                    // which leads to the error below.
                    manager = HSGameStateObserver._GameManager as HSGameManagerOnline;

                    if (manager == null)
                    {

                        Debug.LogError("Game mode is still on offline mode but there are online elements present souch as this one, this will cause game instability");

                    }

                }

                return manager;
            } 

        }



        public virtual bool ImSeeker
        {
            get
            {
                // Compares the stored seeker id with this client's Photon user id.
                return _Manager._Data._Seeker == PhotonNetwork.LocalPlayer.UserId;
            }
        }


        protected virtual bool ItsMe(string id)
        {
            return id == PhotonNetwork.LocalPlayer.UserId;
        }


        public void ReportPlayerJoined()
        {

            
            HSEventManager.RaiseEvent(
                (byte)NetFunctions.OnPlayerConnected,
                new string[] { PhotonNetwork.LocalPlayer.UserId },
                new RaiseEventOptions() { Receivers = ReceiverGroup.All },
                SendOptions.SendReliable
            );


        }

        protected virtual void InitBaseFunctions() {


            BaseFunctionDictionary = new Dictionary<byte, Action<object, object[]>> {

                {(byte)NetFunctions.Unlock, (sender, args) => {//seeker released from prison

                    // Unlock is broadcast to everyone, but only the seeker acts on it.
                    if(ImSeeker)
                    {
                        _Manager.UnlockPlayer();
                    }

                }},

                {(byte)NetFunctions.Capture, (sender, args) => {//player captured

                    
                    string[] jailedPlayer = (string[])args[0];


                    Debug.Log($"{jailedPlayer[0]} was reported captrued by {_Manager._Data._Seeker}");


                    if(ItsMe(jailedPlayer[0]))
                    {
                        _Manager.CapturePlayer();
                    }
                    

                }},

                {(byte)NetFunctions.ReportRelease, (sender, args) => {//player released 

                    // This payload is the master's re-sent args array, so it arrives nested:
                    // args[0] is an object[] whose first item is the string[] of ids.
                    string[] releasePlayer = (string[])((object[])args[0])[0];


                    // Only the released player restores itself here; PostReleaseAnounce is the
                    // variant every client acts on.
                    if (ItsMe(releasePlayer[0])) {

                        
                        _Manager.ReleasePlayer(releasePlayer[0]);


                    }



                    

                }},
                {(byte)NetFunctions.PostReleaseAnounce, (sender, args) => {
                    
                    string[] releasePlayer = (string[])((object[])args[0])[0];
                    _Manager.ReleasePlayer(releasePlayer[0]);
                }},
                {(byte)NetFunctions.ReportSeekerVictory, (sender, args) => {//seeker victory
                    
                    Debug.Log("Reported seeker victory");

                    

                    // Every client gets the same event and decides locally whether it won, based
                    // on whether it is the seeker.
                    if(ImSeeker)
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
                }},

                {(byte)NetFunctions.ReportTime, (sender, args) => {//update time

                    // Payload is {minutes, seconds}, as sent by the master's timer.
                    int[] masterTime = (int[])args[0];


                    int min = masterTime[0];
                    int sec = masterTime[1];

                    _Manager.UpdateClock(min, sec);


                }},

                {(byte)NetFunctions.PullMap, (sender, args) =>  {//Select map

                    

                    // Payload is a one-item int[] holding the map index chosen by the master.
                    _Manager.SelectMap(((int[])args[0])[0]);




                }}



            };


        }
    }


    
}
