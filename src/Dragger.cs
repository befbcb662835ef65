/*
 * Runs pointer dragging for one touch area and picks targets in one of two ways. If the shared
 * canvas is a screen-space overlay, it uses EventSystem UI raycasts; otherwise it uses physics
 * raycasts filtered by the drag and drop masks. Each frame, Update either tracks a press that
 * began on a "Start"-tagged object's child, or runs grab, then drag, then drop. While an item is
 * held, this object's transform follows the pointer, and that transform is what the item attaches
 * to and receives in OnDrag. OnEnable swaps the shared TouchUtils canvas and OnDisable restores
 * it, so the swaps must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Dragger : MonoBehaviour
{
	/// <summary>
	/// When true, the canvas is searched from the root of touchableArea's hierarchy; when false, it
	/// must sit on touchableArea itself.
	/// </summary>
	[SerializeField]
	bool useRootCanvas = true;

	/// <summary>
	/// The item currently held, or null when nothing is held. Grab sets it, Drop clears it, and a
	/// new grab can only start while it is null.
	/// </summary>
	IDraggable draggable;

	[SerializeField]
	private RectTransform touchableArea;
	[SerializeField]
	private LayerMask dragMask;
	[SerializeField]
	private LayerMask dropMask;
	/// <summary>
	/// Used as the distance from the camera when converting the pointer to world space for
	/// non-overlay canvases.
	/// </summary>
	[SerializeField]
	private float zPlane;
	[SerializeField]
	public bool useCheckDrop;
	[SerializeField]
	bool useClick;

	public static Action OnClick;
	public static Action<Transform> OnCheckDrop;
	public static Action<bool> OnPressing;

	/// <summary>
	/// Depends on TouchUtils.currentCanvas, which OnEnable sets, and decides between UI raycasts
	/// and physics raycasts throughout.
	/// </summary>
	bool ScreenSpace => TouchUtils.currentCanvas.renderMode == RenderMode.ScreenSpaceOverlay;

	Canvas lastCanvas { get; set; }
	void OnEnable()
	{
		// The previous canvas is kept so OnDisable can put it back.
		lastCanvas = TouchUtils.currentCanvas;
		TouchUtils.currentCanvas = useRootCanvas ? touchableArea.transform.root.GetComponentInChildren<Canvas>() : touchableArea.GetComponent<Canvas>();
	}

	void OnDisable()
	{
		TouchUtils.currentCanvas = lastCanvas;
	}

	/// <summary>
	/// Set by QueryGrab. While true, grabbing, dragging and dropping are all skipped until the left
	/// button is released.
	/// </summary>
	bool startTube;
	void Update()
	{
		if (startTube)
		{
			// Reports true every frame the press lasts, then false once on release.
			OnPressing?.Invoke(true);
			if (Input.GetMouseButtonUp(0))
			{
				OnPressing?.Invoke(false);
				startTube = false;
			}
			return;
		}

		ProcessGrab();
		ProcessDrag();
		ProcessDrop();
	}

	protected virtual void ProcessGrab()
	{
		// A grab starts only when TouchUtils reports a usable touch-down inside touchableArea and
		// no item is already held.
		if (TouchUtils.GetUsableTouchatDown(touchableArea, Camera.main) && draggable == null)
		{
			if (useClick) OnClick?.Invoke();
			Camera.main.ScreenPointToRay(Input.mousePosition);
			if (QueryGrab(out IDraggable comp, out Transform t))
			{
				// The dragger moves to the pointer before Grab, so the item's grab tween heads for
				// the current pointer position.
				transform.position = MouseWorld;
				Grab(comp);
			}
		}
	}

	protected virtual void ProcessDrag()
	{
		if (draggable == null) return;
		transform.position = MouseWorld;
		Drag();
	}

	Vector3 MouseWorld {
		get {
			// For an overlay canvas this perspective result is replaced below.
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zPlane));
			if (ScreenSpace)
			{
				Vector3[] worldCorners = new Vector3[4];
				(TouchUtils.currentCanvas.transform as RectTransform).GetWorldCorners(worldCorners);
				// Normalizes the pointer to 0..1 of the screen; for example, (960,540) on a
				// 1920x1080 screen gives (0.5,0.5).
				mouseWorldPosition = new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0);
				// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. So x lerps
				// from corner 0 to corner 2, y lerps from corner 0 to corner 1, and the canvas
				// plane's z is kept.
				mouseWorldPosition = new Vector3(Mathf.Lerp(worldCorners[0].x, worldCorners[2].x, mouseWorldPosition.x), Mathf.Lerp(worldCorners[0].y, worldCorners[1].y, mouseWorldPosition.y), worldCorners[0].z);
			}
			return mouseWorldPosition;
		}
	}

	protected virtual void ProcessDrop()
	{
		if (draggable == null) return;
		// A drop happens only on left-button release; until then the item keeps following.
		if (Input.GetMouseButtonUp(0))
		{
			if (QueryDrop(out IDropReceiver comp, out Transform t))
			{
				// A locked receiver accepts the drop only when useCheckDrop is on, after
				// OnCheckDrop is raised. Otherwise the drop is reported with a null target, an
				// empty id and a null receiver, the same as a miss.
				if (comp.Locked)
				{
					if (useCheckDrop)
					{
						OnCheckDrop?.Invoke(t);
						Drop(t, t.gameObject.name, comp);
					}
					else
					{
						Drop(null, "", null);
					}
				}
				else
				{
					Drop(t, t.gameObject.name, comp);
				}
			}
			else
			{
				Drop(null, "", null);
			}
		}
	}

	bool QueryDrop(out IDropReceiver comp, out Transform t)
	{
		if (!ScreenSpace)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Only the nearest hit within farClipPlane + 5 on dropMask is checked, so a collider
			// without a receiver in front blocks any receiver behind it.
			if (Physics.Raycast(ray, out RaycastHit hit, Camera.main.farClipPlane + 5, dropMask))
			{
				
		        
				IDropReceiver comp1 = null;
				comp1 = hit.collider.gameObject.GetComponent<IDropReceiver>();
				comp = comp1;
				t = comp1 == null ? null : hit.collider.transform;
				return comp1 != null;
			}
		}
		else
		{
			PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current);
			//Set the Pointer Event Position to that of the mouse position
			m_PointerEventData.position = Input.mousePosition;

			//Create a list of Raycast Results
			List<RaycastResult> not_Raycast_Results = new List<RaycastResult>();

			//Raycast using the Graphics Raycaster and mouse click position
			EventSystem.current.RaycastAll(m_PointerEventData, not_Raycast_Results);

			if (not_Raycast_Results.Count > 0)
			{
				try
				{
					IDropReceiver comp1 = null;
					// Takes the first result in RaycastAll order that carries a receiver. First
					// throws when there is none, and the empty catch turns that into a false
					// return.
					var elemnt = not_Raycast_Results.First(x => x.gameObject.GetComponent<IDropReceiver>() != null);
					comp1 = elemnt.gameObject.GetComponent<IDropReceiver>();
					comp = comp1;
					t = comp1 == null ? null : elemnt.gameObject.transform;
					return comp1 != null;
				}
				catch { }
			}
		}

		comp = null;
		t = null;
		return false;
	}
	int IDSelect;
	bool QueryGrab(out IDraggable comp, out Transform t)
	{
		if (ScreenSpace)
		{
			//Set up the new Pointer Event
			PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current);
			//Set the Pointer Event Position to that of the mouse position
			m_PointerEventData.position = Input.mousePosition;

			//Create a list of Raycast Results
			List<RaycastResult> not_Raycast_Results = new List<RaycastResult>();

			//Raycast using the Graphics Raycaster and mouse click position
			EventSystem.current.RaycastAll(m_PointerEventData, not_Raycast_Results);

			if (not_Raycast_Results.Count > 0)
			{
				try
				{
					IDraggable comp1 = null;
					// Same pattern as QueryDrop: the first UI hit carrying an IDraggable wins, and
					// a throw from First means nothing was found.
					var element = not_Raycast_Results.First(x => x.gameObject.GetComponent<IDraggable>() != null);
					comp1 = element.gameObject.GetComponent<IDraggable>();
					comp = comp1;
					t = comp1 == null ? null : element.gameObject.transform;
					return comp1 != null;
				}
				catch { }
			}
		}
		else
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out RaycastHit hit, Camera.main.farClipPlane + 5, dragMask))
			{
				// A hit on a child of a "Start"-tagged object starts press tracking instead of a
				// grab; a hit collider without a parent goes on to the grab check.
				if(hit.collider.transform.parent != null && hit.collider.transform.parent.CompareTag("Start")) {
					startTube = true;
					comp = null;
					t = null;
					return false;
				}
				// Only the hit collider's own GameObject is searched, not its parents.
				if (hit.collider.gameObject.TryGetComponent<IDraggable>(out IDraggable res))
				{
					comp = res;
					// hit.transform is the attached rigidbody's transform when there is one,
					// otherwise the collider's.
					t = hit.transform;
					return true;
				}
			}
		}
		comp = null;
		t = null;
		return false;
	}
	protected virtual void Grab(IDraggable draggable)
	{
		this.draggable = draggable;
		// The field is set first, so Drag and Drop reach this item from the next ProcessDrag
		// onward.
		draggable.OnGrab(this);
	}

	protected virtual void Drag()
	{
		// Passes this dragger's transform, which ProcessDrag has just moved to the pointer.
		draggable?.OnDrag(transform);
	}

	protected virtual void Drop(Transform t, string id, IDropReceiver receiver)
	{
		draggable?.OnDrop(t, receiver, id);
		// Clearing the held item lets ProcessGrab start a new grab.
		draggable = null;
	}
}
