/*
 * Coin balance held by a lazily created singleton that survives scene loads, plus an optional
 * mini-game purse that takes over reads and writes while it exists. EndMiniGameMoney takes the
 * purse total, drops the purse and hands the total to TrySave, which adds it to the stored
 * balance. In web mode, changes are posted to the "Coins" endpoint as a delta with the access
 * token. Load reads the balance back from the same endpoint.
 */
using System;
using UnityEngine;
using System.Net;
using Attributes;
using Banners;
using Personalization;

/// <summary>
/// Coins earned during one mini-game; a new purse starts at 0.
/// </summary>
public class MiniGameMoney
{
    public int Pmoney { get; set; }
}

public class Money : MonoBehaviour
{
    private static Money instance;
    [Title("Information")]
    [SerializeField] private int money;
    public static MiniGameMoney minigameMoney;
    public static Money Pinstance
    {
        get
        {
            if (instance == null)
            {
                // instance is only assigned here, so the first access builds a new GameObject
                // carrying Money and marks it to persist across scenes.
                instance = (new GameObject("Money [Generated]", typeof(Money))).GetComponent<Money>();
                DontDestroyOnLoad(instance.gameObject);
                return instance;
            }
            return instance;
        }
    }
    public int Pmoney 
    { 
        get 
        {
            if (minigameMoney == null)
                return money;
            else
                return minigameMoney.Pmoney; 
        }
        set 
        {
            if (minigameMoney == null)
            {
                // Δ is the change to report: a balance of 100 set to 70 gives Δ = -30. If the
                // result is negative, for example 20 set to -10, the balance clamps to 0 and Δ
                // becomes 0, so no deduction is posted.
                int Δ = value - money;
                money = value;
                if (money < 0)
                {
                    money = 0;
                    Δ = 0;
                }
                if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
                    Save(money, Δ);
            }
            else
            {
                minigameMoney.Pmoney = value;
                // The purse is clamped at zero locally, with no server call.
                if (minigameMoney.Pmoney < 0)
                    minigameMoney.Pmoney = 0;
            }
        } 
    }

    public int StartMiniGameMoney(Action onGainMoney = null)
    {
        // Replaces any existing purse with a fresh one, so the value returned is 0.
        minigameMoney = new MiniGameMoney();
        return minigameMoney.Pmoney;
    }

    public void ClearMiniGame()
    {
        minigameMoney = null;
    }

    public void EndMiniGameMoney(Action onSuccess = null)
    {
        Debug.Log(minigameMoney == null);
        if (minigameMoney != null)
        {
            // The total is read before clearing, because once minigameMoney is null, Pmoney reads
            // the stored balance instead.
            int finalMoney = Pmoney;
            minigameMoney = null;
            TrySave(finalMoney, onSuccess);
        }
    }

    public void SpendOnTravel(int valueTravel, Action transportPlayer, Transform parentShowMesage)
    {
        // The cost comes off through Pmoney, so in web mode a negative delta is posted and inside
        // a mini-game the purse pays. transportPlayer runs at once, without waiting for the post.
        if (valueTravel <= Pmoney)
        {
            Pmoney -= valueTravel;
            transportPlayer();
        }
        else
        {
            BannerContainer._Instance.SetUnfocus("Not Enough Money", 0, false);
            BannerContainer._Instance.StartSequence("Not Enough Money");
        }
    }

    /// <summary>
    /// Δ here is an amount to add. In web mode the local balance grows only in the success
    /// callback, so a failed post leaves it unchanged. In local mode it is added immediately.
    /// </summary>
    public void TrySave(int Δ, Action onSuccess = null, Action onFail = null)
    {
        // This checks the stored balance, not Δ; a negative balance also zeroes the amount being
        // added.
        if(money < 0)
        {
            money = 0;
            Δ = 0;
        }

        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            WebHeaderCollection webHeaderCollection = new WebHeaderCollection()
            {
                "access-token:" + LogConfiguration.instance.Ptoken
            };

            Rest._Instance.POST("Coins", "{\"coins\":" + Δ + "}", obj =>
            {
                Debug.Log("Save Coins: 200");
                money += Δ;
                if (onSuccess != null)
                    onSuccess();
            }, obj =>
            {
                Debug.Log("Save Coins Error: " + (string)obj);
                if (onFail != null)
                    onFail(); 
                ErrorReceiver.ViewError((string)obj);
            }, webHeaderCollection, showLoading: true);
        }
        else
        {
            money += Δ;
            if (onSuccess != null)
                onSuccess();
        }
    }

    /// <summary>
    /// Posts Δ without changing the balance, which the Pmoney setter has already updated; the money
    /// argument is not included in the request.
    /// </summary>
    public void Save(int money, int Δ)
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            WebHeaderCollection webHeaderCollection = new WebHeaderCollection()
            {
                "access-token:" + LogConfiguration.instance.Ptoken
            };

            Rest._Instance.POST("Coins", "{\"coins\":" + Δ + "}", obj =>
            {
                Debug.Log("Save Coins: 200");
            }, obj =>
            {
                Debug.Log("Save Coins Error: " + (string)obj);
                ErrorReceiver.ViewError((string)obj);
            }, webHeaderCollection, showLoading: true);
        }
    }

    public void Load(Action output)
    {
        WebHeaderCollection webHeaderCollection = new WebHeaderCollection()
        {
            "access-token:" + LogConfiguration.instance.Ptoken
        };

        Rest._Instance.GET("Coins", obj =>
        {
            Debug.Log("Load Coins: " + (string)obj);
            // A body of the literal text "null" leaves the balance as it was, but output still
            // runs.
            if (Rest.ToDicitionary((string)obj)["body"] != "null")
            {
                money = int.Parse(Rest.ToDicitionary((string)obj)["body"]);
            }
            if (output != null)
                output();
        }, obj =>
        {
            Debug.Log("Load Coins Error: " + (string)obj);
            ErrorReceiver.ViewError((string)obj);
            // On error, output is called only in local mode, so a web-mode caller's continuation
            // does not run.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                if (output != null)
                    output();
            }
        }, webHeaderCollection, showLoading: true);
    }
}
