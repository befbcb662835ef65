/*
 * Shows a popup through the scene's UIManager when the player enters this trigger, and in web save
 * mode it also saves the player's position. Leaving the trigger clears pending UI actions and
 * destroys the popup instance handed back through InitCallback. Subclasses override what is shown
 * or when it may open.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using City;

[RequireComponent(typeof(BoxCollider))]
public abstract class PopupHandler : MonoBehaviour
{
	[SerializeField]
	protected GameObject popupPrefab;
	[SerializeField]
	private bool usePrefabAsPopup;
	[SerializeField]
	private Vector2 customPivot;
	[SerializeField]
	private Vector2 anchorMin;
	[SerializeField]
	private Vector2 anchorMax;

	private GameObject cachedCotnents;
	private bool entered;

	void OnValidate()
	{
		// OnTriggerEnter and OnTriggerExit fire only for trigger colliders, so the collider is
		// forced into trigger mode.
		GetComponent<BoxCollider>().isTrigger = true;
	}

	public virtual void InitCallback(GameObject instance)
	{
		cachedCotnents = instance;
	}
	public void OnTriggerEnter(Collider other)
	{
		// entered blocks a second schedule until the player exits.
		if (other.gameObject.CompareTag("Player") && !entered && OpenCondition())
		{
			Schedule();
			
			if(Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
			{
				GameData.Current._Position = other.transform.position;
				GameData.Save(() => Debug.Log("Save compelete"),
						()=> Debug.LogWarning("Save Failed"), false);
			}
		}
	}

	public void Schedule()
	{
        FindObjectOfType<City.UIManager>().ScheduleAction(ShowPopUp);
        entered = true;
	}

	public virtual void ShowPopUp()
	{
        // InitCallback is passed so the created instance is kept and destroyed on exit.
        FindObjectOfType<City.UIManager>().ShowPopUp(popupPrefab, customPivot, anchorMin, anchorMax, InitCallback, usePrefabAsPopup, !Loading._IsTutorialScene);
    }

	public virtual void HidePopUp()
	{
        FindObjectOfType<City.UIManager>().HidePopUp();
    }

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
            FindObjectOfType<City.UIManager>().ClearActions();
			Destroy(cachedCotnents);
			entered = false;
		}
	}

	public void End()
	{

	}
	protected virtual bool OpenCondition()
	{
		return true;
	}
}
