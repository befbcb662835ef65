/*
 * Serializable bundle of the hide-and-seek match's scene references, prefabs and settings, handed
 * to the game managers as their _Data. Inspector fields hold prefabs and limits, and the
 * properties for players, bots, seeker, hiding spots and walkable surface are filled in at
 * runtime. The three player prefabs come from PrefabSelector pairs resolved by _Online, so
 * flipping _Online switches what each prefab getter returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using HideNSeek.Managers;
using System;
using Cinemachine;


[Serializable]
public class HSGameData
{
    public List<BotBase> _Bots { get; set; } = new();

    public GameObject _Player { get; set; }
    public HSUIManager _UiManager { get; set; }
    public bool _Online { get; set; }

    public int _PlayerCount { get; set; }
    /// <summary>
    /// Read-only view of maxPlayers, which stays editable in the Inspector.
    /// </summary>
    public int _MaxPlayers   => maxPlayers;
    /// <summary>
    /// Starts as the text "NULL" rather than a null reference.
    /// </summary>
    public string _Seeker    { get; set; } = "NULL";

    const string SELECTOR_TOOLTIP = "(A = Online prefab, B = Offline prefab)";

    [Attributes.Title("Required system")]
    [SerializeField, Tooltip(SELECTOR_TOOLTIP)] PrefabSelector seekerPlayerPrefab;
    [SerializeField, Tooltip(SELECTOR_TOOLTIP)] PrefabSelector hidingPlayerPrefab;
    [SerializeField, Tooltip(SELECTOR_TOOLTIP)] PrefabSelector playerMockPrefab;

    public GameObject hidingbotPrefab;
    public GameObject seekerBotPrefab;
    public GameObject jail;

    public Transform SeekerSpawnpoint;
    public CinemachineVirtualCamera playerVCam;

    public List<Vector3> hidingSpots { get; set; }
    public GameObject _SeekerObj { get; set; }
    public NavMeshSurface _WalkableSurface { get; set; }

    public GameObject[] maps;

    public GameObject _SeekerPlayerPrefab   => seekerPlayerPrefab.GetPrefab(_Online);
    public GameObject _HidingPlayerPrefab   => hidingPlayerPrefab.GetPrefab(_Online);
    public GameObject _PlayerMockPrefab     => playerMockPrefab.GetPrefab(_Online);

    [Attributes.Title("Game Settings")]
    public int maxSeekerCountdown = 10;
    public int maxGameTime        = 180;
    public int maxPlayers         = 5;
}

[Serializable]
public class PrefabSelector {
    [SerializeField] GameObject online;
    [SerializeField] GameObject offline;

    /// <summary>
    /// True picks the online prefab, false the offline one.
    /// </summary>
    public GameObject GetPrefab(bool selector) => selector ? online : offline;
}
