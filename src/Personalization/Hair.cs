/*
 * Wraps a Mesh as a hair Item; name and Pitem both read that mesh, so item must be assigned first.
 */
using UnityEngine;

namespace Personalization
{
    [System.Serializable]
    public class Hair : Item
    {
        public Mesh item;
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
