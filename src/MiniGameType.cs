using System;
using FMODUnity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

//Enum to indicate which type of minigame this will change the UI views and some config to indicate which position to send the players after the minigame
public enum MiniGameType {
    /// <summary>
    /// UrbanKeeper is 0. Inserting a member shifts every later stored value.
    /// </summary>
    UrbanKeeper,
    Conduction,
    TowerBlox,
    FlappyBird,
    Tubing
}
