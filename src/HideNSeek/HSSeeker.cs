/*
 * Seeker player. After normal movement each frame, it scans for hiders by casting a grid of rays
 * over a hemisphere. Any object hit often enough is reported as caught through
 * HSGameStateObserver._GameManager.ReportCatched.
 */
using Attributes;
using System.Collections.Generic;
using UnityEngine;

namespace HideNSeek
{
    public class HSSeeker : HSPlayer
    {
        [SerializeField, Title("Detection")] private float detectionRadius = 20;
        [SerializeField] private float uIterations = 20;
        [SerializeField] private float vIterations = 20;
        [SerializeField] private string blockingTag = "Obstacle";
        [SerializeField] private string detectableTag = "Player";
        [SerializeField, Range(0, 1)] private float detectonThreshold = 0.1f;

        [SerializeField, Header("Detection cone")] float angle = 60f;
        [SerializeField] int numSeg = 10;

        [SerializeField] LayerMask detectionMask;

        Dictionary<GameObject, int> occurrences = new Dictionary<GameObject, int>();
        int totalOccurrences;

        protected override void Update()
        {
            base.Update();
            DetectPlayer();
        }

        private void DetectPlayer()
        {
            if (isLocked || MonoBehaviourSingleton<PauseGameManager>.Instance.softPaused)
                return;

            float pi = 3.1416f;

            occurrences.Clear();


            // About uIterations × vIterations rays are cast, roughly 400 with the defaults.
            // Because u spans 0 to π, sin u is never negative, so every ray has y ≥ 0 and the rays
            // cover the upper hemisphere around the seeker.
            for (float u = 0; u < pi; u += pi / uIterations)
            {
                for (float v = 0; v < pi; v += pi / vIterations)
                {
                    var direection = new Vector3(Mathf.Cos(u) * Mathf.Sin(v), Mathf.Sin(u) * Mathf.Sin(v), Mathf.Cos(v)) * detectionRadius;
                    // Raycast returns only the first collider hit, so an obstacle in front of a
                    // player hides that player from the ray.
                    if (Physics.Raycast(new Ray(transform.position, direection), out RaycastHit info, detectionRadius, detectionMask))
                    {
                        GameObject target = info.collider.gameObject;

                        if (target.gameObject == gameObject || target.CompareTag(blockingTag) || !target.CompareTag(detectableTag)) continue;

                        if (occurrences.ContainsKey(target))
                        {
                            occurrences[target]++;
                        }
                        else
                        {
                            occurrences.Add(target, 1);
                        }
                    }
                }
            }

            foreach (var v in occurrences)
            {
                // An object must be hit by more than five rays in the same frame. The report
                // repeats every frame the object stays visible, and its name is used as the player
                // id.
                if (v.Value > 5)
                {
                    Debug.Log(v.Key.name);
                    HSGameStateObserver._GameManager.ReportCatched(v.Key.name);
                }
            }
        }

    }
}
