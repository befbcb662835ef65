/*
 * Shows a daily chest reward fetched from the server and closes it after reporting back. In web
 * save mode, Start requests "dalyrewards". When the response carries a gift, it focuses the UI,
 * shows the panel and chest, and wires the chest's onOpen to set the win text. GetCoins credits
 * the coin amount, refreshes the money display, stops the chest sound and calls Quit. Quit posts
 * to the same endpoint and, on success, runs QuitCorotuine to shrink the panel and release the
 * focus. QuitCorotuine uses ch, which is assigned only in Start's gift branch.
 */
using City;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using TMPro;
using UnityEngine;
using Attributes;

namespace DailyReward
{
    public class DailyReward : MonoBehaviour, IConsistencyDependant
    {
        [SerializeField, Foldout("Information")] RectTransform control = default;
        [SerializeField, Foldout("Information/Rewards")] RectTransform coinsReward = default;
        [SerializeField, Foldout("Information/Rewards/Coins")] TextMeshProUGUI coinsTxt = default;
        [SerializeField, Foldout("Information/Rewards")] RectTransform chestReward = default;
        [SerializeField, Foldout("Information/Rewards/Chest")] RectTransform QuitBtn = default;
        [SerializeField, Foldout("Information/Rewards")] TextMeshProUGUI winTxt = default;
        /// <summary>
        /// Found in Start only when a gift is shown; QuitCorotuine later calls CanMove(false) on
        /// it.
        /// </summary>
        CharacterMovement ch;
        /// <summary>
        /// Guards GetCoins so the shown amount is added to the money at most once per instance.
        /// </summary>
        bool coinsCredited;
        // Start is called before the first frame update
        void Start()
        {
            // Outside web save mode no request is made, so the reward panel stays hidden.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                WebHeaderCollection header = new WebHeaderCollection();
                // WebHeaderCollection.Add(string) takes the "name:value" form, so this sends the
                // token as the access-token header.
                header.Add("access-token:" + LogConfiguration.instance.Ptoken);
                Rest._Instance.GET("dalyrewards",
                    (obj) =>
                    {
                        Debug.Log("Load Daily Reward: 200");
                        Dictionary<string, string> parms = Rest.ToDicitionary((string)obj);
                        // A body of "{}" carries no reward data, so nothing is shown.
                        if (parms["body"] != "{}")
                        {
                            // The body is itself a serialized object and is parsed a second time
                            // to read gift.
                            parms = Rest.ToDicitionary(parms["body"]);
                            Debug.Log(parms["gift"]);
                            // Only the exact string "true" opens the reward; any other value
                            // leaves it hidden.
                            if (parms["gift"] == "true")
                            {
                                FocusObjectUI.instance.FocusUI(true);
                                control.gameObject.SetActive(true);
                                chestReward.gameObject.SetActive(true);
                                chestReward.gameObject.GetComponent<ChestMenu>().clickable = false;
                                chestReward.gameObject.GetComponent<ChestMenu>().onOpen = () =>
                                {
                                    if (winTxt != null)
                                    {
                                        winTxt.text = "¡Ganaste!";
                                    }
                                };
                                ch = FindObjectOfType<CharacterMovement>();
                                ch.CanMove(true);
                            }
                        }
                    },
                    (obj) =>
                    {
                        Debug.Log("Load Daily Reward fail: " + obj);
                        ErrorReceiver.ViewError(((string)obj));
                    },
                    header, 5, null, true);
            }
        }
        [RuntimeInitializeOnLoadMethod()]
        void IConsistencyDependant.ConsistencyCheck()
        {
        }
        public void GetCoins()
        {
            if (!coinsCredited)
            {
                // int.Parse reads the amount from the on-screen text, so "50" adds 50; text that
                // is not an integer throws before the flag is set.
                Money.Pinstance.Pmoney += int.Parse(coinsTxt.text);
                coinsCredited = true;
            }
            UIManager uIManager = FindObjectOfType<UIManager>();
            if (uIManager != null)
            {
                uIManager.UpdateMoney();
            }
            FModHandler.Stop("event:/UserInteface/ChestId");
            // Quit only acts in web mode; in any other mode the panel stays open.
            Quit();
        }
        public void ActiveQuit()
        {
            // The sound stops at once, while the Quit button appears 0.1 s later.
            StartCoroutine(ActiveQuitoroutine());
            FModHandler.Stop("event:/UserInteface/ChestId");
        }
        IEnumerator ActiveQuitoroutine()
        {
            yield return new WaitForSeconds(.1f);
            QuitBtn.gameObject.SetActive(true);
        }
        public void Quit()
        {
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                WebHeaderCollection header = new WebHeaderCollection();
                header.Add("access-token:" + LogConfiguration.instance.Ptoken);
                Rest._Instance.POST("dalyrewards", null, (obj) =>
                {
                    Debug.Log("Save Daily Reward: 200");
                    StartCoroutine(QuitCorotuine());
                },
                (obj) =>
                {
                    Debug.Log("Save Daily Reward fail: " + obj);
                    ErrorReceiver.ViewError(((string)obj));
                }, header, 5, true);
            }
        }
        IEnumerator QuitCorotuine()
        {
            // Hides the first child before the shrink so only the container animates.
            control.GetChild(0).gameObject.SetActive(false);
            AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0, 1f, 1);
            float time = Time.time;
            while (time + .25f >= Time.time)
            {
                // Scale runs from 1 down to 0 along the ease-in-out curve over 0.25 s; at 0.125 s
                // the curve gives 0.5, so the scale is 0.5.
                control.localScale = Vector3.one - Vector3.one * curve.Evaluate((Time.time - time) / .25f);
                yield return null;
            }
            // Forces an exact zero, since the last loop frame can end short of it.
            control.localScale = Vector3.zero;
            FocusObjectUI.instance.UnFocusUI(true, true);
            ch.CanMove(false);
            City.ExitController.RemoveNone();
        }
    }
}
