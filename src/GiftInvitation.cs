/*
 * Shows a gift message and, when opened, deletes that message on the server before presenting a
 * chest popup that carries the gift. Construct must run first, since Open relies on the stored
 * message ID, gift and callbacks. Open must be triggered from a button click because it disables
 * the currently selected button while the delete request is pending.
 */
using System;
using System.Net;
using Attributes;
using City;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GiftInvitation : MonoBehaviour
{
    [Foldout("Information")] public string gift;

    private string invitationID;

    [Foldout("Information")] [SerializeField]
    private GameObject popupPrefab;

    [Foldout("Components")] [SerializeField]
    private TMP_Text txt;

    private Action onOpen;

    private Action onClose;

    public void Construct(string invitationID, string txt, string gift, Action onOpen, Action onClose = null)
    {
        this.invitationID = invitationID;
        this.txt.text = txt + "un regalo";
        this.gift = gift;
        this.onOpen = onOpen;
        this.onClose = onClose;
    }

    public void Open()
    {
        // Disabling the button keeps a second click from sending another delete while one is
        // pending; only the error path turns it back on.
        var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        button.interactable = false;

        WebHeaderCollection headers = new();
        headers.Add("access-token:" + LogConfiguration.instance.Ptoken);
        Rest._Instance.DEL("messages", delegate
        {
            Debug.Log(gift);
            var uiManager = FindObjectOfType<UIManager>();
            if (uiManager != null)
            {
                uiManager.ToggleNotifications();
                uiManager.TogglePauseMenu();
                // onOpen is invoked without a null check, so Construct must receive a non-null
                // action.
                onOpen();
                // The popup is anchored and pivoted at the centre and its local position then
                // zeroed, so it sits in the middle of its parent.
                uiManager.ShowPopUp(popupPrefab, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
                    new Vector2(0.5f, 0.5f), delegate (GameObject instance)
                {
                    instance.GetComponent<RectTransform>().localPosition = Vector3.zero;
                    instance.GetComponentInChildren<ChestMenu>().gift = gift;
                    instance.GetComponentInChildren<ChestMenu>().onClose = onClose;
                }, false, true);
            }
            else
            {
                Debug.Log("UiManager not found");
            }

            Debug.Log("Delete Message Complete");
        }, delegate(object none)
        {
            button.interactable = true;
            Debug.Log("Delete Message error: " + (string)none);
        }, headers, 100, "{\"IdMessage\":\"" + invitationID + "\"}");
    }
}
