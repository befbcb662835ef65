/*
 * Restores and saves tutorial progress through a singleton that is not kept across scenes. In web
 * mode, Start reads the saved step index. At index 0 it records the player's current position;
 * otherwise it moves the player back to the saved spot. It then raises OnTutorialInitialized with
 * the index, which is always 0 in local mode. SaveState writes the index and position to GameData
 * and saves in web mode; in local mode it only calls onSuccess.
 */
using System;
using UnityEngine;

public class TutorialInitializer : MonoBehaviourSingleton<TutorialInitializer>
{
    protected override bool Persistent => false;

    private static Transform player;

    public static event Action<int> OnTutorialInitialized;

    protected override void Awake()
    {
        base.Awake();

        // The player is cached here because Start and SaveState both move or read it; a scene with
        // no "Player" tag throws at this point.
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Start()
    {
        int index = 0;

        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            index = GameData.Current._TutorialIndex;

            if (index == 0)
            {
                GameData.Current._TutorialPosition = player.transform.position;
            }
            else
            {
                player.transform.position = GameData.Current._TutorialPosition;
            }
        }

        OnTutorialInitialized?.Invoke(index);
    }

    public void SaveState(int index, Action onSuccess = null)
    {
        if(Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            GameData.Current._TutorialIndex = index;
            GameData.Current._TutorialPosition = player.transform.position;

            GameData.Save(onSuccess, null, true);
        }
        else
        {
            if (onSuccess != null)
                onSuccess();
        }
    }
}
