/*
 * Holds, for each pet kind, a scene object and a serialized list of items, and lets callers look
 * items up by name or position, count them and hide their scene objects. Each public member
 * switches on the Pet value to pick one of four lists, and any value other than cat, dog or bird
 * falls to the octopus list. That includes none and any undefined cast value. Item is a plain
 * serializable record, and its instances live in those lists, filled in the inspector.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Personalization.Pet {
    public class Inventory : MonoBehaviour {
        /// <summary>
        /// This enum is the selector for both indexers, Count and Clear. none has no list of its
        /// own, so it is served by the octopus branch.
        /// </summary>
        public enum Pet { none, cat, dog, bird , octopus };

        #region Properties

        // Cat.
        [SerializeField] GameObject cat;
        public GameObject _Cat { get { return cat; } }
        [SerializeField] List<Item> catItems;

        // Dog.
        [SerializeField] GameObject dog;
        public GameObject _Dog { get { return dog; } }
        [SerializeField] List<Item> dogItems;

        // Bird.
        [SerializeField] GameObject bird;
        public GameObject _Bird { get { return bird; } }
        [SerializeField] List<Item> birdItems;

        // Octopus.
        [SerializeField] GameObject octopus;
        public GameObject _Octopus { get { return octopus; } }
        [SerializeField] List<Item> octopusItems;

        #endregion

        #region Indexers

        /// <summary>
        /// Does a linear search that compares item with each entry's _Name using ordinal string
        /// equality. When names repeat, the first match wins. It returns null when nothing matches;
        /// a null item matches only an entry whose name is also null.
        /// </summary>
        public Item this[Pet pet, string item] {
            get {
                switch (pet) {
                    case Pet.cat:
                        for (int i = 0; i < catItems.Count; i++) {
                            if (item == catItems[i]._Name)
                                return catItems[i]._Item;
                        }
                        return null;
                    case Pet.dog:
                        for (int i = 0; i < dogItems.Count; i++)
                        {
                            if (item == dogItems[i]._Name)
                                return dogItems[i]._Item;
                        }
                        return null;
                    case Pet.bird:
                        for (int i = 0; i < birdItems.Count; i++)
                        {
                            if (item == birdItems[i]._Name)
                                return birdItems[i]._Item;
                        }
                        return null;
                    // Reached for Pet.octopus and also for Pet.none or any out-of-range enum
                    // value.
                    default: // Octopus
                        for (int i = 0; i < octopusItems.Count; i++)
                        {
                            if (item == octopusItems[i]._Name)
                                return octopusItems[i]._Item;
                        }
                        return null;
                }
            }
        }

        /// <summary>
        /// Gives positional access with a bounds check. A negative or too-large index yields null
        /// instead of throwing; for example, index 3 on a three-item list returns null.
        /// </summary>
        public Item this[Pet pet, int index] {
            get {
                switch (pet) {
                    case Pet.cat:
                        if (index >= 0 && index < catItems.Count)
                            return catItems[index];
                        return null;
                    case Pet.dog:
                        if (index >= 0 && index < dogItems.Count)
                            return dogItems[index];
                        return null;
                    case Pet.bird:
                        if (index >= 0 && index < birdItems.Count)
                            return birdItems[index];
                        return null;
                    default: // Octopus.
                        if (index >= 0 && index < octopusItems.Count)
                            return octopusItems[index];
                        return null;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the upper bound for the int indexer, so callers can loop from 0 to Count minus 1.
        /// As elsewhere, none reports the octopus list's size.
        /// </summary>
        public int Count(Pet pet)
        {
            switch (pet) {
                case Pet.cat:
                    return catItems.Count;
                case Pet.dog:
                    return dogItems.Count;
                case Pet.bird:
                    return birdItems.Count;
                default: // Octopus.
                    return octopusItems.Count;
            }
        }

        // Hide GameObjects.
        public void Clear(Pet pet) {
            // Deactivates each item object of the chosen pet that is currently active, skipping
            // entries with no object assigned. Objects already inactive are not touched, so
            // repeated calls change nothing further.
            switch (pet)
            {
                case Pet.cat:
                    for (int i = 0; i < catItems.Count; i++)
                    {
                        if(catItems[i]._GameObject != null && catItems[i]._GameObject.activeSelf)
                            catItems[i]._GameObject.SetActive(false);
                    }
                    break;
                case Pet.dog:
                    for (int i = 0; i < dogItems.Count; i++)
                    {
                        if (dogItems[i]._GameObject != null && dogItems[i]._GameObject.activeSelf)
                            dogItems[i]._GameObject.SetActive(false);
                    }
                    break;
                case Pet.bird:
                    for (int i = 0; i < birdItems.Count; i++)
                    {
                        if (birdItems[i]._GameObject != null && birdItems[i]._GameObject.activeSelf)
                            birdItems[i]._GameObject.SetActive(false);
                    }
                    break;
                default: // Octopus.
                    for (int i = 0; i < octopusItems.Count; i++)
                    {
                        if (octopusItems[i]._GameObject != null && octopusItems[i]._GameObject.activeSelf)
                            octopusItems[i]._GameObject.SetActive(false);
                    }
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// A serialized entry edited in the inspector. Its fields are private and exposed read-only,
    /// except that _Obtained has a setter.
    /// </summary>
    [Serializable]
    public class Item {
        #region Properties

        /// <summary>
        /// Returns the instance itself, which is what the name indexer hands back on a match.
        /// </summary>
        public Item _Item { get { return this; } }

        [SerializeField] string name;
        public string _Name { get { return name; } }

        [SerializeField] bool obtained;
        /// <summary>
        /// The setter stores true whatever value is assigned, so through this property an item can
        /// be marked obtained but never unmarked.
        /// </summary>
        public bool _Obtained { get { return obtained; } set { obtained = true; } }

        [SerializeField] Sprite sprite;
        public Sprite _Sprite { get { return sprite; } }

        /// <summary>
        /// The item's scene object, which may be left empty. Clear checks it for null before hiding
        /// it.
        /// </summary>
        [SerializeField] GameObject gameObject;
        public GameObject _GameObject { get { return gameObject; } }
        #endregion
    }
}
