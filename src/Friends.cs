/*
 * Holds the player's current friend list and a static instance that other panels read. In web save
 * mode Start calls GetFriends, which destroys existing rows, requests "myfriends" and builds a
 * Friend row under content for each accepted entry. It wires BeforeDelete to notify the chat and
 * OnDeleted to drop the row from the list. The indexer and Count let FriendFinder check names, and
 * OnValueChanged filters the visible rows by the search text.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class Friends : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last Friends to awake is the one the other scripts reach.
    /// </summary>
    public static Friends instance;
    [Attributes.Foldout("Information"), SerializeField] GameObject friend;
    [Attributes.Foldout("Information"), SerializeField] List<Friend> friends;
    [Attributes.Foldout("Components"), SerializeField] TMP_InputField field;
    [Attributes.Foldout("Components"), SerializeField] RectTransform content;
    Chat chat;
    /// <summary>
    /// An index at or past Count returns null instead of throwing. A negative index still goes to
    /// the list.
    /// </summary>
    public Friend this[int i]
    {
        get
        {
            if (i < friends.Count)
            {
                return friends[i];
            }
            else
            {
                return null;
            }
        }
    }
    public int Count { get { return friends.Count; } }
    void Awake()
    {
        instance = this;
        chat = FindObjectOfType<Chat>();
    }
    private void Start()
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            GetFriends();
        }
    }
    public void OnValueChanged()
    {
        for (int i = 0; i < content.childCount; i++)
        {
            Friend child = content.GetChild(i).gameObject.GetComponent<Friend>();
            bool isDifferent = false;
            // Compares position by position up to the typed length, skipping positions past the
            // end of the name. Typing "Anna" keeps a row named "An" visible, "Ax" hides it, and
            // empty text shows every row.
            for (int k = 0; k < field.text.Length; k++)
            {
                if (k <= child._Name.Length - 1)
                {
                    char value = child._Name[k];
                    if (value != field.text[k])
                    {
                        isDifferent = true;
                    }
                }
            }
            child.gameObject.SetActive(!isDifferent);
        }
    }
    public void GetFriends(System.Action output = null)
    {
        // The count is saved first because each pass removes element 0 and shrinks the list, and
        // every removed row is destroyed.
        int countFriends = friends.Count;
        for (int i = 0; i < countFriends; i++)
        {
            GameObject friend = friends[0].gameObject;
            friends.Remove(friend.GetComponent<Friend>());
            Destroy(friend);
        }

        System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
        {
            {"access-token:" + LogConfiguration.instance.Ptoken}
        };
        Rest._Instance.GET("myfriends",
        response =>
        {
            Dictionary<string, string> result = Rest.ToDicitionary((string)response);
            // A body of two characters or fewer (e.g. "[]") means no friends, and only the
            // callback runs.
            if (result["body"].Length > 2)
            {
                List<string> listOfFriends = Rest.ToList(result["body"]);

                for (int i = 0; i < listOfFriends.Count; i++)
                {
                    Debug.Log(Rest.ToDicitionary(listOfFriends[i])["accepted"]);
                    if (Rest.ToDicitionary(listOfFriends[i])["accepted"] != "false")
                    {
                        Dictionary<string, string> innerDictionary = Rest.ToDicitionary(Rest.ToList(Rest.ToDicitionary(listOfFriends[i])["id"])[0]);

                        Friend friend = Instantiate(this.friend, content).GetComponent<Friend>();
                        // The object name holds the friend id, which Friend.DeleteFriend sends
                        // back to the server.
                        friend.gameObject.name = innerDictionary["_id"];

                        Dictionary<string, string> innerInnerDictionary = Rest.ToDicitionary(innerDictionary["personalization"]);

                        // The sprite path is built from the "sex" field of the nested
                        // "personalization" entry.
                        friend._Sprite = Resources.Load<Sprite>("Sprites/Characters/" + innerInnerDictionary["sex"]);
                        friend._Name = innerInnerDictionary["name"];

                        friends.Add(friend);

                        friend.BeforeDelete = () =>
                        {
                            // Runs before the row is destroyed, so _Name is still readable.
                            chat.SendNotifiactionTo(friend._Name, false);
                        };

                        friend.OnDeleted = () =>
                        {
                            friends.Remove(friend);
                        };

                        // Height uses the number of entries returned, e.g. 4 entries with 120-unit
                        // rows give 480.
                        content.sizeDelta = new Vector2(content.sizeDelta.x, friend.GetComponent<RectTransform>().sizeDelta.y * listOfFriends.Count);
                    }
                }
            }
            // Invoked only on success, once every row has been built.
            output?.Invoke();
        },
        response =>
        {
            Debug.Log("Get friend error: " + (string)response);
            ErrorReceiver.ViewError((string)response);
        }, headers, 100, null, true);
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
