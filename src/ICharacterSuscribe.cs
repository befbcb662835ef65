/*
 * Two interfaces: one exposes settable movement Action callbacks, the other a capture spot plus
 * capture and rescue methods.
 */
using System;

public interface ICharacterSuscribe {
        Action OnActiveMovement { get; set; }
        Action OnUnactiveMovement { get; set; }
}

public interface IHidingPlayer
{
    UnityEngine.Vector3 CaptureSpot { get; set; }
    void GetCaptured(UnityEngine.Transform jail);
    void GetRescued();
}
