/*
 * Serializable pairing of a name with a particle min-max curve.
 */
using System;
using UnityEngine;

[Serializable]
public class ControlCurve
{
    public string name;
    public ParticleSystem.MinMaxCurve curve;
}
