/*
 * Shows a shared yes/no dialog that scales in and out with an animation curve on unscaled time, so
 * it still animates while the game is paused. The instance is created lazily from a prefab and
 * kept across scene loads. Open stores the callbacks, registers No with the exit controller and
 * animates in; Yes and No close the popup and then run their callback, and Close unregisters No
 * and plays the shrink animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System;

public class YesNoPopUp : MonoBehaviour
{
	static YesNoPopUp instance;
	public static YesNoPopUp _instance
	{
		get
		{
			if (instance == null) {
				// The prefab's child 0 is the blocker and child 1 the panel; both are scaled
				// together during the animations.
				instance = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Yes No Popup")).GetComponent<YesNoPopUp>();
				instance._panel = instance.gameObject.transform.GetChild(1).GetComponent<RectTransform>();
				instance.blocker = instance.gameObject.transform.GetChild(0).GetComponent<RectTransform>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	[Attributes.Foldout("Information")] [SerializeField] GameObject tittleText;
	[Attributes.Foldout("Information")] [SerializeField] GameObject msgText;
	[Attributes.Foldout("Information")] [SerializeField] GameObject yes;
	[Attributes.Foldout("Information")] [SerializeField] GameObject no;
	[Attributes.Foldout("Information")] [SerializeField] AnimationCurve animationCurve;

	public static bool IsOpen { get; private set; }

	[HideInInspector] public RectTransform blocker; 
	[HideInInspector] public RectTransform _panel;

	CharacterMovement ch;
	Action onYes;
	Action onNo;

	public void Open(Action onYes = null, Action onNo = null)
	{
		this.onYes = onYes;
		this.onNo = onNo;
		// Stopping coroutines first cancels any close animation still running, so reopening
		// quickly is not shrunk again.
		StopAllCoroutines();
		StartCoroutine(OpenCoroutine());
		if (ch == null)
			ch = FindObjectOfType<CharacterMovement>();
		if (ch != null)
			ch.CanMove(true);
	}
	public void Open(string tittleText = "", string msgText = "", Action onYes = null, Action onNo = null)
	{
		this.tittleText.GetComponent<TextMeshProUGUI>().text = tittleText;
		this.msgText.GetComponent<TextMeshProUGUI>().text = msgText;
		Open(onYes, onNo);
	}
	public System.Collections.IEnumerator OpenCoroutine()
	{
		// Registering No lets the exit action dismiss the popup as a No; Close removes it again.
		City.ExitController.AddAction(No);
		IsOpen = true;
		if (!MonoBehaviourSingleton<PauseGameManager>.Instance.paused)
		{
			if (City.FocusObjectUI.instance != null)
				City.FocusObjectUI.instance.FocusUI(true);
		}
        else if (Loading._IsBelvivexScene) { City.FocusObjectUI.FocusUIPause();}
        else
		{
			City.FocusObjectUI.instance.FocusUI(true);
		}
		// Texts and buttons stay hidden while the panel grows, e.g. at 0.1 s the curve is sampled
		// at 0.5, and appear only once the scale is snapped to one.
		tittleText.SetActive(false);
		msgText.SetActive(false);
		yes.SetActive(false);
		no.SetActive(false);
		_panel.localScale = Vector3.zero;
		blocker.localScale = Vector3.zero;

		float time = Time.unscaledTime;
		for (; Time.unscaledTime <= time + 0.2f;)
		{
			_panel.localScale = Vector3.one * animationCurve.Evaluate((Time.unscaledTime - time) / 0.2f);
			blocker.localScale = Vector3.one * animationCurve.Evaluate((Time.unscaledTime - time) / 0.2f);
			yield return null;
		}

		_panel.localScale = Vector3.one;
		blocker.localScale = Vector3.one;
		tittleText.SetActive(true);
		msgText.SetActive(true);
		yes.SetActive(true);
		no.SetActive(true);
	}
	public void Yes()
	{
		Close(0.1f);
		onYes?.Invoke();
	}
	public void No()
	{
		// StartCoroutine runs the close coroutine up to its first yield, so IsOpen is already
		// false when the callback runs.
		Close(0.2f);
		onNo?.Invoke();
	}
	public void Close(float timeToClose)
	{
		City.ExitController.RemoveAction(No);
		StopAllCoroutines();
		StartCoroutine(CloseCoroutine(timeToClose));
		if (ch != null)
			ch.CanMove(false);
	}
	public System.Collections.IEnumerator CloseCoroutine(float timeToClose)
	{
		if (!MonoBehaviourSingleton<PauseGameManager>.Instance.paused)
		{
            if (City.FocusObjectUI.instance != null)
                City.FocusObjectUI.instance.UnFocusUI(true,true);
        }
        else if (Loading._IsBelvivexScene) { City.FocusObjectUI.UnFocusUIPause(); }
        else
        {
            City.FocusObjectUI.instance.UnFocusUI(true,true);
        }

        IsOpen = false;
		tittleText.SetActive(false);
		msgText.SetActive(false);
		yes.SetActive(false);
		no.SetActive(false);
		_panel.localScale = Vector3.one;
		blocker.localScale = Vector3.one;

		float time = Time.unscaledTime;

		for (; Time.unscaledTime <= time + timeToClose;)
		{
			// Samples the curve backwards: with timeToClose 0.2 and 0.05 s elapsed it evaluates
			// 0.75, reaching 0 at the end.
			_panel.localScale = Vector3.one * animationCurve.Evaluate(1 - (Time.unscaledTime - time) / timeToClose);
			blocker.localScale = Vector3.one * animationCurve.Evaluate(1 - (Time.unscaledTime - time) / timeToClose);
			yield return null;
		}
		_panel.localScale = Vector3.zero;
		blocker.localScale = Vector3.zero;
	}
}
