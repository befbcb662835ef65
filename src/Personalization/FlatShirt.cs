/*
 * Wraps one serialized GameObject as a FlatItem, passing on its name and the object.
 */
using System;
using UnityEngine;

namespace Personalization
{
    [Serializable]
    public class FlatShirt : FlatItem
    {
        public GameObject item;

        public override string name => item.name;

        public override UnityEngine.Object Pitem => item;
    }
}
