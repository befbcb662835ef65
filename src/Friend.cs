/*
 * One row of the friends list, exposing its avatar sprite and name label and offering gifting and
 * deletion. Gift passes the name to ShopPopUp through a static field and switches the city UI from
 * friends to shop. DeleteFriend sends a DEL with this object's name as the friend id, and on
 * success runs BeforeDelete, destroys itself and then runs OnDeleted, so the owning list can
 * notify and unlink it. GetFriends is a static helper that queries the same list and collects
 * accepted friend ids.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Friend : MonoBehaviour
{
    [Attributes.Foldout("Components"),SerializeField] private Image img;
    [Attributes.Foldout("Components"),SerializeField] private TMP_Text name;

    public Sprite _Sprite { get { return img.sprite; } set { img.sprite = value; } }
    public string _Name { get { return name.text; } set { name.text = value; } } 

    /// <summary>
    /// Assigned by the owning list. Both run only after a successful server delete, BeforeDelete
    /// before Destroy and OnDeleted after it.
    /// </summary>
    public System.Action BeforeDelete;
    public System.Action OnDeleted;

    public void Gift()
    {
        // The shop reads this static field, so it is set before the shop is toggled open.
        ShopPopUp.friendName = name.text;
        City.UIManager cityUI = FindObjectOfType<City.UIManager>();

        if(cityUI != null)
        {
            cityUI.ToggleFriends();
            cityUI.ToggleShop();
            ShopPopUp shop = FindObjectOfType<ShopPopUp>();
            if(shop != null)
            {
                shop.Gifts();
            }
        }
    }

    public void DeleteFriend()
    {
        // The button is taken from the event system's current selection, so this must be triggered
        // by a button click. That button stays disabled while the request runs and is re-enabled
        // only on error.
        Button deleteBtn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        deleteBtn.interactable = false;
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
        {
            {"access-token:" + LogConfiguration.instance.Ptoken}
        };
            // gameObject.name holds the friend id given by the list that built this row, sent as
            // the body {"id":"<name>"}.
            Rest._Instance.DEL("friends",
            output =>
            {
                Dictionary<string, string> friend = Rest.ToDicitionary((string)output);
                Debug.Log("Deleted friend: " + friend["body"]);
                BeforeDelete?.Invoke();
                // Unity's Destroy is deferred to the end of the frame, so OnDeleted can still be
                // invoked right after it.
                Destroy(gameObject);
                OnDeleted?.Invoke();
            },
            output =>
            {
                deleteBtn.interactable = true;
                Debug.Log("Delete friend error: " + (string)output);
                Banner._Instance.ShowMessage((string)output, TypePose.sad, BannerType.Little, true, true, true);
            }, headers, 100, "{\"id\":\"" + gameObject.name + "\"}");
        }
        else
        {
            // Outside web save mode no request is sent and the row stays in place.
            Debug.Log("Eliminado, wink wink. porfavor jugarlo en web");
        }
    }

    public static List<string> GetFriends()
    {
        List<string> friends = new List<string>();

        if (Configuration._Instance._IsWebSaved)
        {
            System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection
        {
            {"access-token:" + LogConfiguration.instance.Ptoken}
        };
            Rest._Instance.GET("myfriends",
            output =>
            {
                Dictionary<string, string> result = Rest.ToDicitionary((string)output);
                // A body of two characters or fewer (e.g. "[]") is treated as an empty list and
                // nothing is parsed.
                if (result["body"].Length > 2)
                {
                    List<string> listOfFriends = Rest.ToList(result["body"]);

                    for (int i = 0; i < listOfFriends.Count; i++)
                    {
                        // An entry counts unless its "accepted" field is the text "false". The id
                        // comes from "_id" in the first element of the entry's "id" list.
                        if (Rest.ToDicitionary(listOfFriends[i])["accepted"] != "false")
                        {
                            Dictionary<string, string> innerDictionary = Rest.ToDicitionary(Rest.ToList(Rest.ToDicitionary(listOfFriends[i])["id"])[0]);

                            friends.Add(innerDictionary["_id"]);
                        }
                    }
                }
            },
            output =>
            {
                Debug.Log("Get friend error: " + (string)output);
            }, headers, 10, null, true);
        }
        return friends;
    }
}
