using UnityEngine;


namespace Photon.Chat.UtilityScripts
{
	/// <summary>
	/// Will add an EventSystem to the scene if there is none yet.
	/// Attach this script to a GameObject and forget about the EventSystem needed for NGUI or Unity uGUI.
	/// <u>Important:</u>
	/// If you use a new EventSystem, you have to make sure Input is done as desired.
	/// For example, you can't use UI and FPS staight forward. You'll have to change the Input constantly.
	/// Also: Disable either script when not needed.
	/// </summary>
    public class EventSystemSpawner : MonoBehaviour
    {
        void Start()
        {
            // FindObjectOfType skips inactive objects, so an inactive EventSystem in the scene
            // still leads to a new one.
            if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
            {
                GameObject es = new GameObject("EventSystem");
                es.AddComponent<UnityEngine.EventSystems.EventSystem>();
                // Without an input module the new EventSystem passes no pointer or keyboard input
                // to the UI.
                es.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            }
        }
    }
}
