/*
 * An IDraggable that tweens over 0.1 s of unscaled time, toward the dragger on grab and on drop
 * toward the target or back to its rest parent. When a tween finishes, it applies the matching
 * TransformState and raises a static event. Sound hooks are virtual so subclasses can replace
 * them.
 */
using UnityEngine;

public class SimpleDraggable : MonoBehaviour, IDraggable
{
	Transform restParent;
	[SerializeField]
	private string targetId;
	[SerializeField]
	TransformState grabState, droppedStatePositive, droppedStateNegative, dragState;
	IDropReceiver currentSocket;
	public static event System.Action<int> OnGrabEvent;
	public static System.Action OnDragEvent, OnDropEvent;
	public bool Active { get; set; }
	public IDropReceiver _CurrentSocket { get => currentSocket; set => currentSocket = value; }

	void Awake()
	{
		Init(transform.parent);
	}
	public void Init(Transform parent)
	{
		// With no parent, the object itself serves as the rest point.
		restParent = parent == null ? gameObject.transform : parent;
		gameObject.layer = 11;
		Active = true;
	}
	public virtual void OnDrag(Transform parent)
	{
		OnDragEvent?.Invoke();
	}
	public virtual void OnDrop(Transform target, IDropReceiver receiver, string id)
	{
		// A null target, a null receiver and an empty id together mark a drop that found nothing.
		if (target == null && receiver == null && id == "")
		{
			OnInvalidDropSound();
		}
		Transform t = target == null ? restParent : target;
		// Landing on a target uses the positive state; returning to rest uses the negative one.
		TransformState state = target != null ? droppedStatePositive : droppedStateNegative;
		receiver?.OnReceive(transform);
		currentSocket = receiver;
		transform.LeanMove(t.position, 0.1f).setIgnoreTimeScale(true).setOnComplete(() =>
		{
			state.Apply(transform, t);
			OnDropEvent?.Invoke();
		});
		OnDropSound();
	}

	public void OnGrab(Dragger dragger)
	{
		if (!Active) return;
		// Reports the sibling index only when grabbed from the rest parent, otherwise -1.
		int index = transform.parent == restParent ? transform.GetSiblingIndex() : -1;
		// Leaving a socket tells that receiver the item was removed.
		currentSocket?.OnRemove();
		transform.LeanMove(dragger.transform.position, 0.1f).setIgnoreTimeScale(true).setOnComplete(() =>
		{
			grabState.Apply(transform, dragger.transform);
			OnGrabEvent?.Invoke(index);
		});
		OnDragSound();
	}

	public virtual void OnDropSound()
	{
		FModHandler.Play("event:/UserInteface/Drop");
	}
	public virtual void OnDragSound()
	{
		FModHandler.Play("event:/UserInteface/Drag");
	}

	public virtual void OnInvalidDropSound()
	{
		FModHandler.Play("event:/UserInteface/Drop");
	}
}
