/*
 * Keeps a persistent list of crafted items, built from a catalogue of template elements whose
 * names must parse as the Type enum. GetInventory creates a single instance lazily from a
 * Resources prefab and keeps it across scene loads. Add, AddAndReturn and GetRandomItem copy a
 * template's name and sprite into a new Item, and the add and remove methods can save right away.
 * Save writes the item names as JSON either to a local file or through a REST POST, depending on
 * the Configuration asset. Load reads them back the same way and rebuilds the list through Set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using UnityEngine;
using Attributes;

namespace Craft
{
    public class Inventory : MonoBehaviour, IEnumerable<Item>
    {
        /// <summary>
        /// Set on the first GetInventory call; CopyInventoryInInstance writes into it, so it must
        /// already be set when that method runs.
        /// </summary>
        public static Inventory instance;

        /// <summary>
        /// Items currently held; the indexer, Count, enumeration and Save all work on this list,
        /// and Set replaces it with a new one.
        /// </summary>
        [Title("Information", order = 0), SerializeField] private List<Item> items;
        /// <summary>
        /// Catalogue of template items, one per kind, and each Pname must be a Type enum name;
        /// GetRandomItem casts a position straight to Type, so positions are expected to match enum
        /// values.
        /// </summary>
        [Space(order = 1), Subtitle("Elements", 0, order = 2), SerializeField] private List<Item> elements;
        /// <summary>
        /// Lookup from enum value to template, built from elements on the first Add or AddAndReturn
        /// and not rebuilt afterwards, so later changes to elements are not picked up.
        /// </summary>
        private Dictionary<Type, Item> entries;

        /// <summary>
        /// Alternate sprites that GetInventory puts on elements 2 and 3 when the personalization
        /// value equals 2.
        /// </summary>
        public Sprite bagCoin;
        public Sprite armorCoin;

        public List<Item> Pelements { get { return elements; } }

        /// <summary>
        /// Throws ArgumentOutOfRangeException outside 0 to Count-1, as List indexing does.
        /// </summary>
        public Item this[int i] { get { return items[i]; } }

        /// <summary>
        /// Appends a fresh Item carrying the template's name and sprite, so the held item is a
        /// separate object from the template. Enum.Parse throws on an element name that is not a
        /// Type name, Dictionary.Add throws if two elements share a name, and the lookup throws
        /// KeyNotFoundException when no element matches type.
        /// </summary>
        public void Add(Type type, bool save)
        {
            if (entries == null)
            {
                entries = new Dictionary<Type, Item>();
                for (int i = 0; i < elements.Count; i++)
                {
                    entries.Add((Type)Enum.Parse(typeof(Type), elements[i].Pname), elements[i]);
                }
            }

            items.Add(new Item(entries[type].Pname, entries[type].Psprt));

            if (save)
                Save();
        }

        /// <summary>Same as Add but also returns inserted item from inventory</summary>
        public Item AddAndReturn(Type type, bool save)
        {
            if (entries == null)
            {
                entries = new Dictionary<Type, Item>();
                for (int i = 0; i < elements.Count; i++)
                {
                    entries.Add((Type)Enum.Parse(typeof(Type), elements[i].Pname), elements[i]);
                }
            }

            items.Add(new Item(entries[type].Pname, entries[type].Psprt));

            if(save)
                Save();

            // The last entry is the Item appended just above.
            return items[items.Count-1];
        }

        /// <summary>
        /// Removes the first entry equal to item; Item does not override equality, so this matches
        /// by reference. When save is true the list is saved whether or not anything was removed.
        /// </summary>
        public bool Remove(Item item, bool save)
        {
            if (items.Contains(item))
            {
                items.Remove(item);

                if (save)
                    Save();

                return true;
            }

            if (save)
                Save();

            return false;
        }

        /// <summary>
        /// When save is true, Save runs on both the removal path and the out-of-range path.
        /// </summary>
        public bool RemoveAt(int i , bool save)
        {
            if(i < items.Count)
            {
                items.RemoveAt(i);

                if (save)
                    Save();

                return true;
            }

            if (save)
                Save();

            return false;
        }

        /// <summary>
        /// Searches elements, not the held items, so it tells whether name is a known kind rather
        /// than whether one is held; the comparison is exact and case-sensitive.
        /// </summary>
        public bool Contains(string name)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                if (name == elements[i].Pname)
                {
                    return true;
                }
            }

            return false;
        }

        public int Count { get { return items.Count; } }

        /// <summary>
        /// Empties the held list without calling Save, so the stored data keeps its old contents
        /// until the next save.
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<Item> GetEnumerator()
        {
            return ((IEnumerable<Item>)items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)items).GetEnumerator();
        }

        /// <summary>
        /// On the first call a new GameObject gets an Inventory component, which then takes the
        /// lists and coin sprites of the prefab at Resources path Prefabs/Craft Inventory; later
        /// calls return the same instance.
        /// </summary>
        public static Inventory GetInventory(bool debug = false)
        {
            if (instance == null)
            {
                instance = new GameObject("Craft Inventory [Generated]", typeof(Inventory)).GetComponent<Inventory>();

                Inventory craftInventory = Resources.Load<GameObject>("Prefabs/Craft Inventory").GetComponent<Inventory>();
                CopyInventoryInInstance(craftInventory);

                // The sprite swap is skipped when no LogConfiguration exists. It writes into the
                // element templates themselves, so items added afterwards copy the swapped
                // sprites.
                if (LogConfiguration.instance != null)
                {
                    if (LogConfiguration.instance.Ppersonalization.sex == 2)
                    {
                        instance.Pelements[2].Psprt = instance.bagCoin;
                        instance.Pelements[3].Psprt = instance.armorCoin;
                    }
                }


                // Keeps the generated object alive across scene loads so the list survives scene
                // changes.
                DontDestroyOnLoad(instance.gameObject); 

                return instance;
            }

            return instance;
        }

        /// <summary>
        /// Assigns references, so the singleton and the prefab component share the same List
        /// objects.
        /// </summary>
        public static void CopyInventoryInInstance(Inventory inventory)
        {
            instance.items = inventory.items;
            instance.elements = inventory.elements;
            instance.bagCoin = inventory.bagCoin;
            instance.armorCoin = inventory.armorCoin;
        }

        /// <summary>
        /// Draws a kind and pushes the draw toward the less represented group: enum values below 6
        /// form one group and 6 or more the other. Example: with 3 held items below 6 and 1 at 6 or
        /// more, a first draw of 2 is replaced by a draw from 6 to elements.Count-1; with equal
        /// counts the first draw stands.
        /// </summary>
        public Item GetRandomItem(bool save = false)
        {
            int randomElement = UnityEngine.Random.Range(0, elements.Count);

            int nhollows = 0;
            int nrealItems = 0;
            for (int i = 0; i < items.Count; i++)
            {
                // Each held name is parsed back to its enum value to find its group; a name that
                // is not a Type name throws here.
                if((int)Enum.Parse(typeof(Type), items[i].Pname) < 6)
                {
                    nhollows++;
                }
                else
                {
                    nrealItems++;
                }
            }


            if (randomElement < 6)
            {
                if (nhollows > nrealItems)
                {
                    randomElement = UnityEngine.Random.Range(6, elements.Count);
                }
            }
            else
            {
                if (nrealItems > nhollows)
                {
                    randomElement = UnityEngine.Random.Range(0, 6);
                }
            }
                

            // The index is cast straight to Type, so this relies on elements being ordered by enum
            // value.
            Add((Type)randomElement, save);
            return items[items.Count-1];
        }

        /// <summary>
        /// Builds the JSON by hand: items A and B give {"items":["A","B"]}, and an empty list gives
        /// {"items":[]}. output runs after the local write and on both success and error of the
        /// remote POST.
        /// </summary>
        public void Save(Action output = null)
        {
            string jsonData = "";

            jsonData += "{";
            jsonData += "\"items\":[";

            int i;
            for (i = 0; i < items.Count; i++)
            {
                jsonData += "\"" + items[i].Pname + "\"";
                // Adds a comma after every name but the last.
                jsonData += i < items.Count - 1 ? "," : "";
            }

            jsonData += "]";
            jsonData += "}";

            // The Configuration asset is loaded on each call; any setting other than local takes
            // the remote path.
            if(Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                // A local save writes the current list and keeps the same item objects in memory.
                File.WriteAllText(Application.persistentDataPath + "/" + "Ulumina Craft Inventory" + ".json", jsonData);

                output?.Invoke();
            }
            else
            {

                // The remote path needs LogConfiguration.instance, since the request header's
                // token is read from it.
                WebHeaderCollection _format = new WebHeaderCollection
                {
                    "access-token:" + LogConfiguration.instance.Ptoken
                };


                Rest._Instance.POST("CraftInventory", jsonData,

                    obj =>
                    {
                        Debug.Log("Save CraftInventory: 200");
                        // The list in memory is kept as it is after the server confirms or on
                        // error; only the callback runs.
                        output?.Invoke();

                    },


                    obj =>
                    {
                        Debug.Log("Save CraftInventory Error: " + (string)obj);
                        ErrorReceiver.ViewError((string)obj);
                        output?.Invoke();
                    },


                    _format, 5, true);

            }
        }

        /// <summary>
        /// Restores items from where Save writes them. With no local file, items is left unchanged
        /// and only output runs; on success Set replaces the list and calls output itself.
        /// </summary>
        public void Load(Action output = null)
        {
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                if (File.Exists(Application.persistentDataPath + "/" + "Ulumina Craft Inventory" + ".json"))
                {
                    Set(File.ReadAllText(Application.persistentDataPath + "/" + "Ulumina Craft Inventory" + ".json"), output);
                }
                else
                {
                    output?.Invoke();
                }
            }
            else
            {

                WebHeaderCollection _format = new WebHeaderCollection
                {
                    "access-token:" + LogConfiguration.instance.Ptoken
                };

                Rest._Instance.GET("CraftInventory",


                    obj =>
                    {
                        // The response is parsed into a dictionary, and its body field is passed
                        // on as the inventory JSON.
                        Dictionary<string, string> _dictionary = Rest.ToDicitionary((string)obj);
                        Set(_dictionary["body"], output);
                    },


                    obj =>
                    {
                        Debug.Log("Load CraftInventory Error: " + (string)obj);
                        ErrorReceiver.ViewError((string)obj);
                        output?.Invoke();
                    },


                    _format, 5, null, true);

            }
        }

        /// <summary>
        /// Replaces items with a new list, then re-adds each stored name through Add with save
        /// false, so loading does not write the data straight back. Quotes are stripped before
        /// parsing, and a name missing from Type or from elements throws and leaves the list partly
        /// filled.
        /// </summary>
        public void Set(string inventory, Action output = null)
        {
            items = new List<Item>();

            List<string> _list = Rest.ToList(Rest.ToDicitionary(inventory)["items"]);
            for (int i = 0; i < _list.Count; i++)
            {
                Add((Type)Enum.Parse(typeof(Type), _list[i].Replace("\"", "")), false);
            }

            if (output != null)
                output();
        }
    }

    /// <summary>
    /// Serializable record of one item: a name that is read-only from outside and a sprite that can
    /// be replaced, as GetInventory does on templates.
    /// </summary>
    [Serializable]
    public class Item
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private bool modified;
        [SerializeField]
        private Sprite sprt;

        public string Pname { get { return name; } }

        public Sprite Psprt { get { return sprt; } set { sprt = value; } }

        /// <summary>
        /// Leaves all fields at their defaults.
        /// </summary>
        public Item()
        {

        }

        public Item(string name, Sprite sprt)
        {
            this.name = name;
            this.sprt = sprt;
        }
    }
}
