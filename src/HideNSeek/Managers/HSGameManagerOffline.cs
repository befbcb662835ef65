/*
 * Offline variant of the game manager. It adds an HSOfflineClient when enabled. When a hider is
 * caught, it leaves a respawn marker where the hider stood, lets the base logic jail the hider,
 * then notifies the master client of the capture.
 */
using HideNSeek.Net;
using Photon.Realtime;
using System.Collections;
using UnityEngine;

namespace HideNSeek.Managers
{
    public class HSGameManagerOffline : HSGameManager
    {
        private HSClient client;

        public override void OnEnable()
        {
            base.OnEnable();

            // The ?? keeps an existing client, so re-enabling adds no second component.
            client = client ?? gameObject.AddComponent<HSOfflineClient>();
        }

        public override void ReportCatched(string userId)
        {
            Transform detainedPlayer = GameObject.Find(userId).transform;
            // Spawned at the hider's position before base.ReportCatched moves the hider to the
            // jail, so the marker stays where the capture happened.
            var detainedUI = Instantiate(Resources.Load<GameObject>("PlayerRespawnOffline"), detainedPlayer.transform.position, Quaternion.identity);
            detainedUI.GetComponent<HSRespawnPointOffline>().OnInstantiate(userId);

            // These renderers should be re-rendered
            Renderer[] renderers = detainedUI.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in renderers)
            {
                pipeline.EnqueueRenderer(RenderingCategory.Lit, renderer);
            }

            base.ReportCatched(userId);

            HSEventManager.RaiseEvent((byte)HSEvents.CAPTURE_HIDER, new string[] { userId },
                        new RaiseEventOptions()
                        {
                            Receivers = ReceiverGroup.MasterClient
                        }, ExitGames.Client.Photon.SendOptions.SendUnreliable);
        }

        /// <summary>
        /// This override is not an iterator, so HideLobby runs as soon as StartGame calls it,
        /// before the base sequence takes its first step.
        /// </summary>
        protected override IEnumerator StartGameSequence()
        {
            // Close any UI that could've been left opened
            _Data._UiManager.HideLobby();

            // Do the base game sequence
            return base.StartGameSequence();
        }

        /// <summary>
        /// Called when capturing a player
        /// </summary>
        public override void CapturePlayer()
        {
            base.CapturePlayer();
        }
    }
}
