/*
 * Handles a press on an invitation element. Construct must first store the invitation id and a
 * callback. A later pointer press then sends a delete request for that message, with the access
 * token as a header, and runs the callback.
 */
using Attributes;
using System;
using System.Net;
using UnityEngine;
using UnityEngine.EventSystems;

public class FriendResolution : MonoBehaviour, IPointerDownHandler
{
    [Foldout("Information")]
    [SerializeField] private string invitationID;
    private Action onTouched;

    public void Construct(string invitationID, Action onTouched)
    {
        this.invitationID = invitationID;
        this.onTouched = onTouched;
    }

    /// <summary>
    /// Deletes the invitation message on the server and notifies the listener
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        var headers = new WebHeaderCollection()
        {
            "access-token:" + LogConfiguration.instance.Ptoken
        };

        Rest._Instance.DEL("messages",
            (object none) => Debug.Log("Delete Message Complete"),
            (object none) => Debug.Log("Delete Message error: " + (string)none),
            headers, 100, "{\"IdMessage\":\"" + invitationID + "\"}");

        // The callback runs immediately, without waiting for the delete request to succeed or
        // fail.
        onTouched?.Invoke();
    }
}
