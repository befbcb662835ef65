/*
 * Fetches the user's messages from the "messages" REST endpoint and shows them as badge counts and
 * as a scrolling list of cards. Awake starts an endless loader spin. Only when the Configuration
 * resource's Psave is web does it fetch counts at once and set chat.notification to refetch them.
 * ShowNotifications updates only the two badges; Show resets the badges, rebuilds the list from a
 * new fetch and keeps the content height in step with every card added or removed. Both requests
 * send the LogConfiguration token as an access-token header; on failure they hide the loader and
 * pass the error text to ErrorReceiver.
 */
using Attributes;
using City;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace notifications
{
    public class Notificator : MonoBehaviour
    {
        #region Components
        [Foldout("Information")]
        [SerializeField] RectTransform loader;

        [Foldout("Information/Notifications")]
        [SerializeField] GameObject friendInvitation;
        [Foldout("Information/Notifications")]
        [SerializeField] GameObject friendResolution;
        [Foldout("Information/Notifications")]
        [SerializeField] GameObject gift;

        [Foldout("Components")]
        [SerializeField] RectTransform how;
        [Foldout("Components")]
        [SerializeField] RectTransform how2;
        [Foldout("Components")]
        [SerializeField] ScrollRect scrollRect;

        [Foldout("Sender")]
        [SerializeField] Chat chat;
        #endregion

        #region Functions
        private void Awake()
        {
            StartCoroutine(LoadCoroutine());
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                ShowNotifications();
                // Plain assignment, so this replaces whatever callback chat.notification held
                // before.
                chat.notification = () => { ShowNotifications(); };
            }
        }

        public void ShowNotifications()
        {
            System.Net.WebHeaderCollection headerCollection = new System.Net.WebHeaderCollection();
            // This WebHeaderCollection.Add overload takes a single "name:value" string and splits
            // it into header name and value.
            headerCollection.Add("access-token:" + LogConfiguration.instance.Ptoken);

            Rest._Instance.GET("messages", (object obj) => {
                loader.gameObject.SetActive(false);

                // The response is parsed into a dictionary, and its "body" entry into a list with
                // one entry per message.
                var resultado = Rest.ToDicitionary((string)obj);

                var mensajes = Rest.ToList(resultado["body"]);

                // Counts from 1 to 9 show as the number and 10 or more as "+"; for example, 12
                // messages show "+". With no messages the badges are left as they were.
                if (mensajes.Count > 0)
                {
                    how.gameObject.SetActive(true);
                    if (mensajes.Count < 10)
                        how.GetChild(0).gameObject.GetComponent<TMP_Text>().text = mensajes.Count.ToString();
                    else
                        how.GetChild(0).gameObject.GetComponent<TMP_Text>().text = "+";


                    how2.gameObject.SetActive(true);
                    if (mensajes.Count < 10)
                        how2.GetChild(0).gameObject.GetComponent<TMP_Text>().text = mensajes.Count.ToString();
                    else
                        how2.GetChild(0).gameObject.GetComponent<TMP_Text>().text = "+";
                }
            },
            (object obj) => { loader.gameObject.SetActive(false); ErrorReceiver.ViewError((string)obj); Debug.Log("Get Notifications Error: " + (string)obj); },
            headers: headerCollection);
        }
        #region Acceso directo UI
        public void Show()
        {
            // Opening the list hides both badges and resets them to "0" before the new fetch.
            if (how.gameObject.activeSelf)
            {
                how.gameObject.SetActive(false);
                how.GetChild(0).gameObject.GetComponent<TMP_Text>().text = "0";

                how2.gameObject.SetActive(false);
                how2.GetChild(0).gameObject.GetComponent<TMP_Text>().text = "0";
            }

            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                // DestroyImmediate lowers childCount at once, which lets this loop end; Destroy
                // would defer removal to the end of the frame. The height is then reset to 0
                // because each card adds its own height below.
                while (scrollRect.content.childCount > 0)
                    DestroyImmediate(scrollRect.content.GetChild(0).gameObject);
                scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 0f);

                loader.gameObject.SetActive(true);
                System.Net.WebHeaderCollection headerCollection = new System.Net.WebHeaderCollection();
                headerCollection.Add("access-token:" + LogConfiguration.instance.Ptoken);

                Rest._Instance.GET("messages", (object obj) => {
                    Debug.Log((string)obj);
                    loader.gameObject.SetActive(false);
                    var resultado = Rest.ToDicitionary((string)obj);

                    var mensajes = Rest.ToList(resultado["body"]);

                    for (int i = 0; i < mensajes.Count; i++)
                    {
                        var m = Rest.ToDicitionary(mensajes[i]);
                        // Only "tipo" values 1, 2 and 3 produce a card; any other value is
                        // skipped.
                        switch (int.Parse(m["tipo"]))
                        {
                            case 1: // Invitacion de amigo
                                var request = Instantiate(friendInvitation, scrollRect.content).GetComponent<FriendInvitation>();
                                string _name = m["Emisor"];
                                // Type 1 is a friend request. Accepting notifies the sender
                                // through chat and refreshes the Friends list; both callbacks
                                // shrink the content by the card's height and destroy the card.
                                request.Construct(m["idEmisor"],
                                                  m["idMessage"],
                                                  m["Emisor"],
                                                  m["message"],
                                                  () => { chat.SendNotifiactionTo(_name, true); 
                                                          Friends.instance.GetFriends();
                                                          scrollRect.content.sizeDelta -= new Vector2(0, request.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                                          Destroy(request.gameObject);
                                                        },
                                                  () => { scrollRect.content.sizeDelta -= new Vector2(0, request.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                                          Destroy(request.gameObject);
                                                        }
                                                  );
                                // The content grows by the card's height so the scroll range fits
                                // it; the callbacks subtract the same amount.
                                scrollRect.content.sizeDelta += new Vector2(0, request.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                break;

                            case 2:
                                // Respuesta de peticion de amistad
                                bool _exist = false;
                                // Type 2 is skipped when an existing card's child at index 2
                                // already shows this idMessage in its TMP_Text, which prevents
                                // duplicates.
                                for(int j=0;j<scrollRect.content.childCount;j++)
                                {
                                    if(scrollRect.content.GetChild(j).GetChild(2).gameObject.GetComponent<TMP_Text>().text == m["idMessage"])
                                    {
                                        _exist = true;
                                        break;
                                    }
                                }
                                if (_exist) break;
                                var resolution = Instantiate(friendResolution, scrollRect.content).GetComponent<FriendResolution>();
                                resolution.gameObject.GetComponent<RectTransform>().GetChild(0).gameObject.GetComponent<TMP_Text>().text = m["message"];
                                resolution.Construct(m["idMessage"], () => {
                                    scrollRect.content.sizeDelta -= new Vector2(0, 20);
                                    scrollRect.content.sizeDelta -= new Vector2(0, resolution.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                    Destroy(resolution.gameObject);
                                });
                                // Resolution cards add an extra 20 units on top of their height,
                                // and their close callback removes both amounts.
                                scrollRect.content.sizeDelta += new Vector2(0, 20);
                                scrollRect.content.sizeDelta += new Vector2(0, resolution.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                break;
                            case 3:
                                var giftInvitation = Instantiate(gift, scrollRect.content).GetComponent<GiftInvitation>();
                                // The type 3 message text is split on '@', and its first two parts
                                // become separate arguments. Example: "a@b" passes "a" and "b".
                                giftInvitation.Construct(m["idMessage"], m["message"].Split('@')[0], m["message"].Split('@')[1],
                                                        () => {
                                                            Debug.Log(scrollRect.content.sizeDelta.y + " / " + (scrollRect.content.sizeDelta.y - giftInvitation.GetComponent<RectTransform>().sizeDelta.y));
                                                            scrollRect.content.sizeDelta -= new Vector2(0, giftInvitation.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                                            Destroy(giftInvitation.gameObject);
                                                        },
                                                        () => {
                                                            // The second callback finds the scene's UIManager
                                                            // and toggles its pause menu and notifications
                                                            // panel.
                                                            UIManager uI = GameObject.FindObjectOfType<UIManager>();
                                                            uI.TogglePauseMenu();
                                                            uI.ToggleNotifications();
                                                        }
                                                        );
                                scrollRect.content.sizeDelta += new Vector2(0, giftInvitation.gameObject.GetComponent<RectTransform>().sizeDelta.y);
                                break;
                        }
                    }

                    // The scroll view is shown only after a successful fetch has rebuilt it.
                    scrollRect.gameObject.SetActive(true);
                },
                (object obj) => { loader.gameObject.SetActive(false); ErrorReceiver.ViewError((string)obj); Debug.Log("Get Notifications Error: " + (string)obj); },
                headers: headerCollection);
            }
        }
        #endregion

        IEnumerator LoadCoroutine()
        {
            while (true)
            {
                // Rotates the loader 90° per second around z, with no exit from the loop.
                loader.localEulerAngles += new Vector3(0, 0, 90) * Time.deltaTime;
                yield return null;
            }
        }
        #endregion
    }
}
