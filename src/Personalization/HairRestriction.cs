using UnityEngine;

namespace Personalization
{
    /// <summary>
    /// Allowed hairs for each character.
    /// </summary>
    [System.Serializable]
    public class HairRestriction : Restriction
    {
        /// <summary>
        /// Private constructor; every hair rule starts with hat as its target.
        /// </summary>
        private HairRestriction()
        {
            this.target = Inventory.Type.hat;
        }

        /// <summary>
        /// Mesh and material shown in place of the real hair when this rule applies.
        /// </summary>
        public Mesh fakeHair;
        public Material material;
    }
}
