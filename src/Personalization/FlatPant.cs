/*
 * Wraps one serialized GameObject as a FlatItem, reporting its name and the object itself.
 */
using System;
using UnityEngine;

namespace Personalization
{
    [Serializable]
    public class FlatPant : FlatItem
    {
        public GameObject item;

        public override string name => item.name;

        public override UnityEngine.Object Pitem => item;

    }
}
