/*
 * Keeps the on-screen coin counter in step with Money.Pinstance.Pmoney. UIManager's OnUpdateMoney
 * runs the animated update and OnUpdateMoneyWithoutAnimation runs the quiet one. Both read the
 * previous amount back from the label text, compare it with the current balance, rewrite the label
 * and save game data when the Configuration asset selects web saving. Only the animated path
 * restarts coin particles and shows a colored delta.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace City
{
    [System.Serializable]
    public class MoneyUIModule : IConsistencyDependant
    {
        [SerializeField] private bool useMoney = false;
        [SerializeField] TextMeshProUGUI moneyTxt;
        [SerializeField] TextMeshProUGUI feedBackCoin;
        [SerializeField] private AnimationCurve curveFeedBackMoney;
        [SerializeField] private RectTransform imgMoneyPlayer;
        [SerializeField] private Transform parentParticleCoins;
        UIManager uIManager;
        public bool UseMoney => useMoney;
        /// <summary>
        /// Not a MonoBehaviour or ToggleGeneral; the constructor copies inspector values from a
        /// deserialized instance and subscribes both update methods.
        /// </summary>
        public MoneyUIModule(UIManager _uiManager, MoneyUIModule serializedData)
        {
            useMoney = serializedData.useMoney;
            moneyTxt = serializedData.moneyTxt;
            feedBackCoin = serializedData.feedBackCoin;
            curveFeedBackMoney = serializedData.curveFeedBackMoney;
            imgMoneyPlayer = serializedData.imgMoneyPlayer;
            parentParticleCoins = serializedData.parentParticleCoins;
            uIManager = _uiManager;
            _uiManager.OnUpdateMoney += UpdateMoney;
            _uiManager.OnUpdateMoneyWithoutAnimation += UpdateMoneyWithoutAnimations;
        }
        
        void UpdateMoney()
        {
            Debug.Log("Update money is called");
            int previousMoney;
            // The label doubles as the stored previous value. If it does not parse as an int, no
            // feedback is shown and the label is simply overwritten below.
            if (int.TryParse(moneyTxt.text, out previousMoney))
            {
                if (previousMoney < Money.Pinstance.Pmoney)
                {
                    if(parentParticleCoins.gameObject.activeSelf ==false)
                        parentParticleCoins.gameObject.SetActive(true);
                    foreach (Transform child in parentParticleCoins)
                    {
                        if (child.gameObject.activeSelf == false)
                            child.gameObject.SetActive(true);
                        // Calling Stop before Play restarts a system that is still emitting from
                        // an earlier gain instead of leaving it mid-cycle.
                        child.GetComponent<ParticleSystem>().Stop();
                        child.GetComponent<ParticleSystem>().Play();
                    }
                    FModHandler.Play("event:/UserInteface/Reclamar");
                    // Example: label 100 and balance 150 gives "+50".
                    feedBackCoin.text = "+" + (Money.Pinstance.Pmoney - previousMoney).ToString();
                    feedBackCoin.color=Color.green;
                    // Cancelling first stops an earlier two-second scale tween from running
                    // alongside the new one when money changes quickly.
                    LeanTween.cancel(feedBackCoin.gameObject);
                    LeanTween.scale(feedBackCoin.gameObject,Vector3.one , 2f).setEase(curveFeedBackMoney);
                }
                else if(previousMoney > Money.Pinstance.Pmoney)
                {
                    // The difference is already negative, so no sign is added: label 150 and
                    // balance 120 gives "-30".
                    feedBackCoin.text = (Money.Pinstance.Pmoney - previousMoney).ToString();
                    feedBackCoin.color = Color.red;
                    LeanTween.cancel(feedBackCoin.gameObject);
                    LeanTween.scale(feedBackCoin.gameObject, Vector3.one, 2f).setEase(curveFeedBackMoney);
                }
                else if(previousMoney== Money.Pinstance.Pmoney)
                {
                    Debug.Log("Las monedas estan iguales");
                }
                
            }
            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
            // The Configuration asset is loaded on every update, and GameData.Save runs only for
            // the web save mode.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                GameData.Save();
            }
        }
        void UpdateMoneyWithoutAnimations()
        {
            Debug.Log("Update money is called");
            int previousMoney;
            if (int.TryParse(moneyTxt.text, out previousMoney))
            {
                // Only gains matter here, and they just ensure the particle parent is active;
                // losses fall through with no feedback.
                if (previousMoney < Money.Pinstance.Pmoney)
                {
                    if (parentParticleCoins.gameObject.activeSelf == false)
                        parentParticleCoins.gameObject.SetActive(true);
                }
                else if (previousMoney == Money.Pinstance.Pmoney)
                {
                    Debug.Log("Las monedas estan iguales");
                }

            }
            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                GameData.Save();
            }
        }
        void UpdateMoney(PauseReason reason)
        {
        }


        [RuntimeInitializeOnLoadMethod]
        public void ConsistencyCheck()
        {
        }

    }

}
