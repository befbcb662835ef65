/*
 * One pending friend-request row. Construct must run after instantiation: it stores the sender id
 * in gameObject.name, the message id, the sender name, the display text and two callbacks.
 * Accepting and declining both PUT to "friends" with the sender id and a true or false "respuesta"
 * flag. On success the owner's callback runs, and then a DEL removes the invitation message by its
 * id. Both buttons are disabled while requests run and re-enabled on any failure.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendInvitation : MonoBehaviour
{
    [Attributes.Foldout("Information"), SerializeField] string name;
    [Attributes.Foldout("Information"), SerializeField] string invitationID;
    [Attributes.Foldout("Components"), SerializeField] TMP_Text txt;
    [Attributes.Foldout("Components"), SerializeField] Button accpetBtn;
    [Attributes.Foldout("Components"), SerializeField] Button decliveBtn;

    /// <summary>
    /// Supplied by the creator and invoked after the PUT succeeds, before the message is deleted.
    /// </summary>
    System.Action onAccept;
    System.Action onDeclive;

    public string _Name { get { return name; } }

    /// <summary>
    /// id is the sender's id, invitationID the message id, name the sender's name, and txt the text
    /// shown in the row.
    /// </summary>
    public void Construct(string id, string invitationID, string name, string txt, System.Action onAccept, System.Action onDeclive)
    {
        gameObject.name = id;
        this.invitationID = invitationID;
        this.name = name;
        this.txt.text = txt;
        this.onAccept = onAccept;
        this.onDeclive = onDeclive;
    }

    public void OnAccept()
    {
        // Both buttons are locked while the answer is in flight.
        accpetBtn.interactable = false;
        decliveBtn.interactable = false;
        // Outside web save mode no request is sent and the buttons stay disabled.
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
        {
            {"access-token:" + LogConfiguration.instance.Ptoken}
        };
            Rest._Instance.PUT("friends",
            output =>
            {
                Dictionary<string, string> result = Rest.ToDicitionary((string)output);
                onAccept.Invoke();
                // Headers are rebuilt for the second request, reading the token as it stands at
                // that moment.
                headers = new System.Net.WebHeaderCollection
                {
                    {"access-token:" + LogConfiguration.instance.Ptoken}
                };
                // The message is deleted only after the PUT succeeds. If this delete fails the
                // buttons are re-enabled, even though the answer was already accepted by the
                // server.
                Rest._Instance.DEL("messages",
                none =>
                {
                    Debug.Log("Delete Message Complete");
                },
                none =>
                {
                    accpetBtn.interactable = true;
                    decliveBtn.interactable = true;
                    Debug.Log("Delete Message error: " + (string)none);
                }, headers, 100, "{\"IdMessage\":\"" + invitationID + "\"}");
            },
            output =>
            {
                accpetBtn.interactable = true;
                decliveBtn.interactable = true;
                Debug.Log("Accept friend error: " + (string)output);
            }, headers, 100, "{\"id\":\"" + this.gameObject.name + "\",\"respuesta\":true}");
        }
    }

    public void Declive()
    {
        accpetBtn.interactable = false;
        decliveBtn.interactable = false;
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
        {
            {"access-token:" + LogConfiguration.instance.Ptoken}
        };
            Rest._Instance.PUT("friends",
            output =>
            {
                Debug.Log(Rest.ToDicitionary((string)output)["body"]);
                // Same order as OnAccept: callback first, then the invitation message is deleted.
                onDeclive.Invoke();
                headers = new System.Net.WebHeaderCollection
                {
                    {"access-token:" + LogConfiguration.instance.Ptoken}
                };
                Rest._Instance.DEL("messages",
                none =>
                {
                    Debug.Log("Delete Message Complete");
                },
                none =>
                {
                    accpetBtn.interactable = true;
                    decliveBtn.interactable = true;
                    Debug.Log("Delete Message error: " + (string)none);
                }, headers, 100, "{\"IdMessage\":\"" + invitationID + "\"}");
            },
            output =>
            {
                accpetBtn.interactable = true;
                decliveBtn.interactable = true;
                Debug.Log("Accept friend error: " + (string)output);
            }, headers, 100, "{\"id\":\"" + this.gameObject.name + "\",\"respuesta\":false}");
        }
    }
}
