/*
 * Search panel for finding and inviting new friends. Each edit of the input field sends a name
 * search. Results leave out the player and anyone already in Friends, then fill existing child
 * rows, instantiating more only when needed and hiding any surplus. searchRequest numbers each
 * search so only the reply to the latest one is applied. FriendOption toggles a row's first child
 * to mark it selected, and Invite posts a request for the first visible selected row.
 * LoadCoroutine spins the loader every frame while the object is active.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendFinder : MonoBehaviour
{
    [Attributes.Foldout("Information"), SerializeField] RectTransform friends;
    [Attributes.Foldout("Information"), SerializeField] GameObject friendOption;
    [Attributes.Foldout("Components"), SerializeField] TMP_InputField field;
    [SerializeField] Banners.BannerManager bannermanager;
    [Attributes.Foldout("Components/Field"), SerializeField] RectTransform loader;
    [Attributes.Foldout("Components"), SerializeField] Button inviteBtn;
    [Attributes.Foldout("Components"), SerializeField] FriendsPanel friendsPanel;
    [Attributes.Foldout("Components/Sender"), SerializeField] Chat chat;
    /// <summary>
    /// Incremented once per search. Callbacks compare it with their captured copy, so if "ab" and
    /// then "abc" are typed quickly, the reply for "ab" is dropped.
    /// </summary>
    int searchRequest;

    void Start()
    {
        StartCoroutine(LoadCoroutine());
    }

    public void OnValueChanged()
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            // The counter is bumped even when the field is empty, so clearing the text also makes
            // any reply still in flight be ignored.
            int request = ++searchRequest;
            if (field.text.Length > 0)
            {
                loader.gameObject.SetActive(true);
                System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
            {
                {"access-token:" + LogConfiguration.instance.Ptoken}
            };
                Rest._Instance.GET("friends?name=" + field.text,
                output =>
                {
                    if (request != searchRequest) return;
                    loader.gameObject.SetActive(false);
                    List<string> objs = Rest.ToList(Rest.ToDicitionary((string)output)["body"]);
                    for (int i = 0; i < objs.Count; i++)
                    {
                        Dictionary<string, string> value = Rest.ToDicitionary(objs[i]);
                        // After RemoveAt, i is set to -1 so that the loop's i++ restarts the scan
                        // at 0 and the shortened list is checked again from the start.
                        if (value["Name"] == LogConfiguration.instance.Ppersonalization.name)
                        {
                            objs.RemoveAt(i);
                            i = -1;

                        }
                        else
                        {
                            // Names are compared exactly against each existing friend through the
                            // Friends.instance indexer.
                            for (int j = 0; j < Friends.instance.Count; j++)
                            {
                                if (value["Name"] == Friends.instance[j]._Name)
                                {
                                    objs.RemoveAt(i);
                                    i = -1;
                                    break;
                                }

                            }
                        }
                    }

                    // Height is 65 plus 160 per result, e.g. 3 results give 65 + 480 = 545.
                    friends.sizeDelta = new Vector2(friends.sizeDelta.x, 65 + 160 * objs.Count);
                    for (int j = 0; j < objs.Count; j++)
                    {
                        Dictionary<string, string> value = Rest.ToDicitionary(objs[j]);
                        GameObject obj = null;

                        // Rows are pooled: indexes below childCount reuse existing children, and
                        // the rest are instantiated from friendOption.
                        if (j < friends.childCount)
                        {
                            obj = friends.GetChild(j).gameObject;
                        }
                        else
                        {
                            obj = Instantiate(friendOption, friends);
                        }

                        // The row's name holds the user id, which Invite later sends as the body.
                        obj.name = value["Id"];
                        // Child 0 is the selection marker and child 1 the name label. Every filled
                        // row starts unselected.
                        obj.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(false);
                        obj.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text = value["Name"];


                        obj.SetActive(true);
                        // A copy of j is captured so each closure keeps its own row index, not the
                        // final loop value.
                        int selected = j;
                        obj.GetComponent<FriendOption>().onSelect = () =>
                        {
                            // Turns off the marker on every other active row, so choosing a row
                            // clears the previous choice.
                            for (int k = 0; k < friends.childCount; k++)
                            {
                                if (k != selected && friends.GetChild(k).gameObject.activeSelf)
                                {
                                    friends.GetChild(k).gameObject.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(false);
                                }
                            }
                        };
                    }

                    // Rows left over from a longer earlier result are cleared and hidden, not
                    // destroyed, so later searches can reuse them.
                    for (int j = objs.Count; j < friends.childCount; j++)
                    {
                        GameObject obj = friends.GetChild(j).gameObject;
                        obj.name = "";
                        obj.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(false);
                        obj.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text = "";
                        obj.SetActive(false);
                    }

                },
                output =>
                {
                    if (request != searchRequest) return;
                    loader.gameObject.SetActive(false);
                    ErrorReceiver.ViewError((string)output);
                    Debug.Log("Get Friends Error: " + (string)output);
                }, headers, 5, null, true);
            }
            else
            {
                // With empty text no request is made and every row is cleared and hidden.
                loader.gameObject.SetActive(false);
                for (int j = 0; j < friends.childCount; j++)
                {
                    GameObject obj = friends.GetChild(j).gameObject;
                    obj.name = "";
                    obj.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(false);
                    obj.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text = "";
                    obj.SetActive(false);
                }
            }
        }
    }

    IEnumerator LoadCoroutine()
    {
        while (true)
        {
            // Rotates 90 degrees per second about the z axis, scaled by frame time.
            loader.localEulerAngles += Vector3.forward * (90 * Time.deltaTime);
            yield return null;
        }
    }

    public void Invite()
    {
        // Only the first active row whose marker is on gets invited, because the method returns
        // right after sending that one request.
        for (int i = 0; i < friends.childCount; i++)
        {
            GameObject friend = friends.GetChild(i).gameObject;
            if (friend.activeSelf && friend.GetComponent<RectTransform>().GetChild(0).gameObject.activeSelf)
            {
                // Input and button stay disabled until either callback runs.
                field.interactable = false;
                inviteBtn.interactable = false;
                System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
                {
                    {"access-token:" + LogConfiguration.instance.Ptoken}
                };
                Rest._Instance.POST("friends", "{\"id\":\"" + friend.name + "\"}",
                output =>
                {
                    field.interactable = true;
                    inviteBtn.interactable = true;
                    // The invite counts as sent only when the body is exactly "1". Then the chat
                    // is notified with the row's displayed name and the banner sequence starts.
                    // Any other body just re-enables the controls.
                    if (Rest.ToDicitionary((string)output)["body"] == "1")
                    {
                        chat.SendNotifiactionTo(friend.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text, true);
                        bannermanager.StartSequence(false);
                    }
                },
                output =>
                {
                    field.interactable = true;
                    inviteBtn.interactable = true;
                    Debug.Log("Invite Friend Error: " + (string)output);
                    ErrorReceiver.ViewError((string)output);
                }, headers, 5, true);

                return;
            }
        }
    }


    public void OnClose()
    {
        // Clears the search text and every row, then hands back to the friends view through
        // FriendsPanel.Friends.
        field.text = "";
        for (int i = 0; i < friends.childCount; i++)
        {
            GameObject obj = friends.GetChild(i).gameObject;
            obj.name = "";
            obj.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(false);
            obj.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text = "";
            obj.SetActive(false);
        }
        friendsPanel.Friends();
    }
}
