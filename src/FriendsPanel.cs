/*
 * Switches between the friends view and the finder view, swapping the two tab sprites to show
 * which one is active. In web save mode, opening the finder rebuilds the pending invitations: old
 * rows are destroyed, the container height is reset, and "messages" is fetched. Each message of
 * "tipo" 1 gets a FriendInvitation row, and the container grows by that row's height. Accepting
 * notifies the chat, reloads Friends and removes the row, while declining only removes it. A
 * coroutine spins the request loader.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendsPanel : MonoBehaviour
{
    [Attributes.Foldout("Information/Friends"), SerializeField] Image friendsBtn;
    [Attributes.Foldout("Information/Friends"), SerializeField] GameObject friendsPanel;
    [Attributes.Foldout("Information/Finder"), SerializeField] Image finderBtn;
    [Attributes.Foldout("Information/Finder"), SerializeField] GameObject finderPanel;
    [Attributes.Foldout("Information/Finder"), SerializeField] GameObject requestLoader;
    [Attributes.Foldout("Information/Finder"), SerializeField] RectTransform invitationsParent;
    [Attributes.Foldout("Information/Finder"), SerializeField] GameObject bigInvitations;
    [Attributes.Foldout("Components/Sender"), SerializeField] Chat chat; 

    void Start()
    {
        StartCoroutine(LoadCoroutine());
    }
    public void Friends()
    {
        // The sprites are exchanged, not assigned, so each call flips them. Calling Friends twice
        // in a row puts the tabs back as they were.
        Sprite aux = friendsBtn.sprite;
        friendsBtn.sprite = finderBtn.sprite;
        finderBtn.sprite = aux;

        friendsPanel.SetActive(true);
        finderPanel.SetActive(false);

        // Re-enables the finder tab so it can be used to switch views again.
        finderBtn.gameObject.GetComponent<Button>().interactable = true;
    }
    public void Finder()
    {
        Sprite aux = finderBtn.sprite;
        finderBtn.sprite = friendsBtn.sprite;
        friendsBtn.sprite = aux;

        friendsPanel.SetActive(false);
        finderPanel.SetActive(true);

        friendsBtn.gameObject.GetComponent<Button>().interactable = true;

        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            while (invitationsParent.childCount > 0)
            {
                // DestroyImmediate removes the child at once, so childCount drops on each pass. A
                // deferred Destroy would leave the count unchanged and the loop would never end.
                DestroyImmediate(invitationsParent.GetChild(0).gameObject);
            }
            // Reset to zero because each new row adds its own height below.
            invitationsParent.sizeDelta = new Vector2(invitationsParent.sizeDelta.x, 0);

            requestLoader.SetActive(true);
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
            {
                {"access-token:" + LogConfiguration.instance.Ptoken}
            };
            Rest._Instance.GET("messages",
            output =>
            {
                List<string> list = Rest.ToList(Rest.ToDicitionary((string)output)["body"]);
                for (int i = 0; i < list.Count; i++)
                {
                    Dictionary<string, string> dictionary = Rest.ToDicitionary(list[i]);
                    // "tipo" must parse as an integer. Messages of any type other than 1 create no
                    // row.
                    switch (int.Parse(dictionary["tipo"]))
                    {
                        case 1:
                            FriendInvitation friendInvitation = Instantiate(bigInvitations, invitationsParent).GetComponent<FriendInvitation>();
                            // Captured for the accept closure, which runs later.
                            string senderName = dictionary["Emisor"];
                            // The sender id comes from "idEmisor" and the message id from
                            // "idMessage".
                            friendInvitation.Construct(dictionary["idEmisor"], dictionary["idMessage"], dictionary["Emisor"], dictionary["message"],
                                () =>
                                {   //accept Invitation
                                    chat.SendNotifiactionTo(senderName, true);
                                    // Reloads the friend list so the newly accepted friend appears
                                    // there.
                                    global::Friends.instance.GetFriends();
                                    // Shrinks the container by this row's height before destroying
                                    // the row, matching the growth applied when it was added.
                                    invitationsParent.sizeDelta -= new Vector2(0, friendInvitation.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                    Destroy(friendInvitation.gameObject);
                                },
                                () =>
                                {   //declive Invitation
                                    invitationsParent.sizeDelta -= new Vector2(0, friendInvitation.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                    Destroy(friendInvitation.gameObject);
                                });
                            invitationsParent.sizeDelta += new Vector2(0, friendInvitation.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                            break;
                    }
                }
                // The loader is hidden once every row is built, and also in the error path.
                requestLoader.SetActive(false);
            },
            output =>
            {
                requestLoader.SetActive(false);
                Debug.Log("Get Notifications Error: " + (string)output);
                ErrorReceiver.ViewError((string)output);
            }, headers, 5, null, true);
        }
    }
    IEnumerator LoadCoroutine()
    {
        RectTransform rect = requestLoader.GetComponent<RectTransform>();
        while (true)
        {
            // Rotates 90 degrees per second about the z axis, scaled by frame time.
            rect.localEulerAngles += Vector3.forward * (90 * Time.deltaTime);
            yield return null;
        }
    }
}
