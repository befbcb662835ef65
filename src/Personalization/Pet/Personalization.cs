/*
 * A serializable record of string fields holding the chosen pet, one pair of values per pet kind,
 * and an array of item names.
 */
using System;
using UnityEngine;

namespace Personalization.Pet {
    [Serializable]
    public class Personalization {
        public string pet;

        public string cat;
        public string catItem;

        public string dog;
        public string dogItem;

        public string bird;
        public string birdItem;

        public string octopus;
        public string octopusItem;

        public string[] items;
    }
}
