/*
 * Pairs a reward type with an amount; being serializable lets arrays of it, such as the rewards
 * database, be edited in the Inspector.
 */
using UnityEngine;

namespace DailyReward
{
    [System.Serializable]
    public struct Reward
    {
        #region V A R I A B L E S

        [SerializeField] ETypeReward typeReward;
        [SerializeField] int amount;

        #endregion

        #region GETTERS / SETTERS

        public ETypeReward _TypeReward { get { return typeReward; } set { typeReward = value; } }
        public int _Amount { get { return amount; } set { amount = value; } }

        #endregion
    }
}
