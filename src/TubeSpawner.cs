/*
 * Spawns tube pieces through the Spawner base and gives each one a rotation in 90-degree steps,
 * chosen either at random or from the caller.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Tubing;

public class TubeSpawner : Spawner
{
    float currentRotation;

    public float _CurrentRotation
    {
        get => currentRotation;
        private set => currentRotation = value;
    }
    public Dictionary<string, List<GameObject>> _Stock { get => stock; }

    public Tube GetTube()
    {
        // Random.Range with int arguments excludes the maximum, so one of the first four prefabs
        // is picked and the rotation index falls between 0 and 3.
        Tube spawnedTube = Spawn(prefabs[UnityEngine.Random.Range(0, 4)].name, Vector3.zero).GetComponent<Tube>();

        spawnedTube._CurrentRotationIndex = UnityEngine.Random.Range(0, 4);
        spawnedTube.SetRotation(90 * spawnedTube._CurrentRotationIndex);

        return spawnedTube;
    }

    public Tube GetTube(string id, int rotationIndex)
    {
        Tube spawnedTube = Spawn(id, Vector3.zero).GetComponent<Tube>();

        // Clamping keeps the index between 0 and 3; for example, 5 becomes 3 for 270 degrees, and
        // -1 becomes 0.
        spawnedTube._CurrentRotationIndex = Mathf.Clamp(rotationIndex, 0, 3);
        spawnedTube.SetRotation(90 * spawnedTube._CurrentRotationIndex);

        return spawnedTube;
    }

    public StartTube GetStartTube(int rotationIndex)
    {
        StartTube spawnedTube = Spawn("Start", Vector3.zero).GetComponent<StartTube>();

        spawnedTube._CurrentRotationIndex = Mathf.Clamp(rotationIndex, 0, 3);
        spawnedTube.SetRotation(90 * spawnedTube._CurrentRotationIndex);

        return spawnedTube;
    }
}
