/*
 * Holds one reward label's references: title text, image, claim button and claimed marker. Each is
 * exposed through a read-write property.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Attributes;

namespace DailyReward
{
    public class LabelReward : MonoBehaviour, IConsistencyDependant
    {
        [Title("information label")]
        [SerializeField] TextMeshProUGUI titleReward = default;
        [SerializeField] Image imageReward = default;
        [SerializeField] Button buttonClaimReward = default;
        [SerializeField] Image claimedRewardImage = default;


        #region Getters and Setters
        /// <summary>
        /// These properties read and write the serialized fields directly, so assigning one
        /// replaces the reference set in the Inspector.
        /// </summary>
        public TextMeshProUGUI _TitleReward { get => titleReward; set => titleReward = value; }
        public Image _ImageReward { get => imageReward; set => imageReward = value; }
        public Button _ButtonClaimReward { get => buttonClaimReward; set => buttonClaimReward = value; }
        public Image _ClaimedRewardImage { get => claimedRewardImage; set => claimedRewardImage = value; }

        #endregion


        [RuntimeInitializeOnLoadMethod()]
        public void ConsistencyCheck()
        {

        }
    }
}
