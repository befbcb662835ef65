/*
 * Wraps a GameObject as an Item; name and Pitem both read that object, so item must be assigned
 * first.
 */
using UnityEngine;

namespace Personalization
{
    [System.Serializable]
    public class Accessorie : Item
    {
        public GameObject item;
        public override string name
        {
            get
            {
                return item.name;
            }
        }
        public override Object Pitem
        {
            get
            {
                return item;
            }
        }
    }
}
