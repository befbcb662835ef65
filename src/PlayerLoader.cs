/*
 * If enabled on Awake, places the referenced player object using data from GameData.
 */
using UnityEngine;

public class PlayerLoader : MonoBehaviour
{
    [SerializeField] private bool initializeOnAwake;
    [SerializeField] private GameObject playerReference;

    private void Awake()
    {
        if (initializeOnAwake)
        {
            Load();
        }
    }

    void Load()
    {
        // When firstTime is false, the player goes to the literal position GameData's constructor
        // uses; when true, to the saved _Position. Current must already be loaded here.
        if (!GameData.Current.firstTime)
        {
            playerReference.transform.position = new Vector3(-205.056f, 0.01f, -28.191f);
        }
        else
        {
            playerReference.transform.position = GameData.Current._Position;
        }
    }
}
