/*
 * Holds one inspector-set name for a shop item; no behaviour.
 */
using UnityEngine;

namespace Shop
{
    public class PetHatItem : MonoBehaviour
    {
        public string name;
    }
}
