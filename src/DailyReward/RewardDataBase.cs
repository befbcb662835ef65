/*
 * Asset holding the reward list; GetReward returns a copy of the struct at an index, and an
 * out-of-range index throws.
 */
using UnityEngine;

namespace DailyReward
{
    [CreateAssetMenu(fileName = "RewardDB", menuName = "Daily Reward System / Rewards Database")]
    public class RewardDataBase : ScriptableObject
    {
        public Reward[] rewards;

        public int rewardsCount { get { return rewards.Length; } }

        public Reward GetReward(int index)
        {
            return rewards[index];
        }
    }
}
