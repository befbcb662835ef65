using System.Collections.Generic;
using UnityEngine;

namespace Personalization
{
    /// <summary>
    /// Allowed hats, shirts, pants, shoes and accessories for each character.
    /// </summary>
    [System.Serializable]
    public class Restriction
    {
        /// <summary>
        /// Holds editor state only: fold and scrollPosition do not affect the rule.
        /// </summary>
        public bool fold;

        /// <summary>
        /// Rule reads: for this character, when slot item index "item" is worn, targets[i] marks
        /// which entries of slot "target" are allowed.
        /// </summary>
        public Character.Type character;
        public int item;

        public Inventory.Type target;
        /// <summary>
        /// Indexed by the target slot's item index, so it must be at least as long as that list.
        /// </summary>
        public List<bool> targets;

        public Vector2 scrollPosition;
    }
}
