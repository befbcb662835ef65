/*
 * Tracks which cosmetic items a character has unlocked, with one list per category plus skins, and
 * saves that state as a hand-built JSON-style string. GetRandomItem draws an unobtained entry from
 * one category and, when asked, flags it and calls Save. Save writes only the block for the
 * current character type. In web save mode it posts that block with an access-token header, and on
 * success it passes the same string to Set. Set parses the string and marks entries obtained by
 * sprite name, then runs the caller's callback. The category lists are shared state that the
 * indexer, the draw, the writer and the reader all read.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using System.Linq;

namespace Personalization
{
public class FlatInventory : MonoBehaviour
{
    /// <summary>
    /// Static slot for a shared FlatInventory; nothing in this class assigns it, so it stays null
    /// until other code sets it.
    /// </summary>
    public static FlatInventory instance;
    
    /// <summary>
    /// Chooses which top-level key (boy, girl or robot) Save writes and Set reads; Set treats any
    /// value other than boy or girl as robot, while Save writes no block at all for a value outside
    /// those three.
    /// </summary>
    public Character.Type type;

    // editable variables
    public List<FlatLayout> skins;
    /// <summary>
    /// Item lists are addressed by position. The indexer and GetRandomItem return entries by index,
    /// and Save writes them in list order, while Set matches them by sprite name. The skins list
    /// takes no part in any of these; only Skins() reads it.
    /// </summary>
    public List<FlatHat> hats;
    public List<FlatHair> hairs;
    public List<FlatShirt> shirts;
    public List<FlatPant> pants;
    public List<FlatShoes> shoes;
    public List<FlatAccessorie> accessories;

    /// <summary>
    /// Returns the entry at index from the list for the given category; an index outside 0..Count-1
    /// makes the List indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public FlatItem this[Inventory.Type item, int index]
    {
        get
        {
            // Any category not named in a case, not only accessories, falls through to the
            // accessories list, so a new Inventory.Type value reads accessories unless a case is
            // added here.
            switch (item) {
                case Inventory.Type.hat: return hats[index];
                case Inventory.Type.hair: return hairs[index];
                case Inventory.Type.shirt: return shirts[index];
                case Inventory.Type.pant: return pants[index];
                case Inventory.Type.shoes: return shoes[index];
                default: return accessories[index];
            }
        }
    }

    /// <summary>
    /// Count accessors read each list as it stands; a list left null throws NullReferenceException
    /// here.
    /// </summary>
    public int Skins() {
        return skins.Count;
    }

    public int Hats() {
        return hats.Count;
    }

    public int Hairs() {
        return hairs.Count;
    }

    public int Shirts() {
        return shirts.Count;
    }

    public int Pants() {
        return pants.Count;
    }

    public int Shoes() {
        return shoes.Count;
    }

    public int Accessories() {
        return accessories.Count;
    }

    // get random item that is not obtained yet
    public FlatItem GetRandomItem(Inventory.Type item, bool save = false) {
        // Each case runs the same steps on its own list. It returns null for an empty or fully
        // obtained list, picks the lowest slot the draw may use, and draws until an unobtained
        // entry comes up. It then optionally flags that entry and saves. The returned object is
        // the live list element, so changes made to it show in the inventory.
        switch (item) {
            case Inventory.Type.hat: {
                // An empty list returns null before element 0 is touched, which would otherwise
                // throw.
                if (this.hats.Count > 0) {
                    // This check and the one on the drawn range below stop the retry loop from
                    // spinning forever. Because of it, at least one unobtained entry exists somewhere in the list.
                    if (this.hats.All(hat => hat.obtained) == true) {
                        return null;
                    }

                    // When the first entry's Pitem is null, slot 0 is left out of the draw and can
                    // never be returned, though it still counts in the all-obtained check above.
                    int index = 0;
                    if (this.hats[0].Pitem == null) {
                        index = 1;
                    }

                    // Needed on top of the first check: if slot 0 is the only unobtained entry and
                    // is excluded, this returns null. It also covers a one-entry list whose first
                    // Pitem is null. There Skip(1) leaves an empty sequence and All on an empty
                    // sequence is true, so the draw never runs on an empty range.
                    if (this.hats.Skip(index).All(hat => hat.obtained) == true) {
                        return null;
                    }

                    // The integer overload of Random.Range excludes its upper bound, so draws
                    // cover index..Count-1. For example, take four hats with slot 0 excluded and
                    // slots 1 and 2 obtained: draws come from 1, 2 and 3, and the loop repeats
                    // until it lands on 3.
                    int random = UnityEngine.Random.Range(index, this.hats.Count);
                    // Rejection sampling. The check above guarantees an unobtained entry within
                    // the drawn range, so this loop ends.
                    while (this.hats[random].obtained == true) {
                        // Each redraw is independent, so the number of draws grows as unobtained
                        // entries become scarce; with one unobtained slot among n drawable ones it
                        // averages n draws.
                        random = UnityEngine.Random.Range(index, this.hats.Count);
                    }

                    // With save set, the entry is flagged before Save runs, so the written string
                    // already includes it. Save is called without a callback, and the flag stays
                    // set whatever the outcome of any web request.
                    if (save) {
                        this.hats[random].obtained = true;
                        this.Save();
                    }

                    // Without save, the entry is returned unflagged, so a later call can return it
                    // again.
                    return this.hats[random];
                }

                return null;
            }
            // Same steps as the hat case, applied to hairs.
            case Inventory.Type.hair: {
                if (this.hairs.Count > 0) {
                    if (this.hairs.All(hair => hair.obtained) == true) {
                        return null;
                    }

                    int index = 0;
                    if (this.hairs[0].Pitem == null) {
                        index = 1;
                    }

                    if (this.hairs.Skip(index).All(hair => hair.obtained) == true) {
                        return null;
                    }

                    int random = UnityEngine.Random.Range(index, this.hairs.Count);
                    while (this.hairs[random].obtained == true) {
                        random = UnityEngine.Random.Range(index, this.hairs.Count);
                    }

                    if (save) {
                        this.hairs[random].obtained = true;
                        this.Save();
                    }

                    return this.hairs[random];
                }

                return null;
            }
            // Same steps as the hat case, applied to shirts.
            case Inventory.Type.shirt: {
                if (this.shirts.Count > 0) {
                    if (this.shirts.All(shirt => shirt.obtained) == true) {
                        return null;
                    }

                    int index = 0;
                    if (this.shirts[0].Pitem == null) {
                        index = 1;
                    }

                    if (this.shirts.Skip(index).All(shirt => shirt.obtained) == true) {
                        return null;
                    }

                    int random = UnityEngine.Random.Range(index, this.shirts.Count);
                    while (this.shirts[random].obtained == true) {
                        random = UnityEngine.Random.Range(index, this.shirts.Count);
                    }

                    if (save) {
                        this.shirts[random].obtained = true;
                        this.Save();
                    }

                    return this.shirts[random];
                }

                return null;
            }
            // Same steps as the hat case, applied to pants.
            case Inventory.Type.pant: {
                if (this.pants.Count > 0) {
                    if (this.pants.All(pant => pant.obtained) == true) {
                        return null;
                    }

                    int index = 0;
                    if (this.pants[0].Pitem == null) {
                        index = 1;
                    }

                    if (this.pants.Skip(index).All(pant => pant.obtained) == true) {
                        return null;
                    }

                    int random = UnityEngine.Random.Range(index, this.pants.Count);
                    while (this.pants[random].obtained == true) {
                        random = UnityEngine.Random.Range(index, this.pants.Count);
                    }

                    if (save) {
                        this.pants[random].obtained = true;
                        this.Save();
                    }

                    return this.pants[random];
                }

                return null;
            }
            // Same steps as the hat case, applied to shoes.
            case Inventory.Type.shoes: {
                if (this.shoes.Count > 0) {
                    if (this.shoes.All(shoes => shoes.obtained) == true) {
                        return null;
                    }

                    int index = 0;
                    if (this.shoes[0].Pitem == null) {
                        index = 1;
                    }

                    if (this.shoes.Skip(index).All(shoes => shoes.obtained) == true) {
                        return null;
                    }

                    int random = UnityEngine.Random.Range(index, this.shoes.Count);
                    while (this.shoes[random].obtained == true) {
                        random = UnityEngine.Random.Range(index, this.shoes.Count);
                    }

                    if (save) {
                        this.shoes[random].obtained = true;
                        this.Save();
                    }

                    return this.shoes[random];
                }

                return null;
            }
            // Reached for accessories and for any other category value, matching the indexer's
            // fallback.
            default: {
                if (this.accessories.Count > 0) {
                    if (this.accessories.All(accessory => accessory.obtained) == true) {
                        return null;
                    }
                    
                    int index = 0;
                    if (this.accessories[0].Pitem == null) {
                        index = 1;
                    }

                    if (this.accessories.Skip(index).All(accessory => accessory.obtained) == true) {
                        return null;
                    }

                    int random = UnityEngine.Random.Range(index, this.accessories.Count);
                    while (this.accessories[random].obtained == true) {
                        random = UnityEngine.Random.Range(index, this.accessories.Count);
                    }

                    if (save) {
                        this.accessories[random].obtained = true;
                        this.Save();
                    }

                    return this.accessories[random];
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Serializes the lists for the current type into one string. In web mode, the outcome of the
    /// request decides whether output runs through Set or directly.
    /// </summary>
    public void Save(Action output = null) {
        // The result has the shape
        // {"boy":{"hats":[{"name":"True"},...],"hairs":[...],...,"accessories":[...]}}, with the
        // six category arrays in a fixed order that Set reads back by key.
        string inventory = "";
        inventory += "{";
        // Only the block whose key matches type is written, so the string never holds more than
        // one character's data; the three blocks differ only in that key.
        if (type == Character.Type.boy) {
            inventory += "\"boy\":{";
            inventory += "\"hats\":[";
            // One object per list entry, in list order. A comma is added only while index is below
            // Count - 1, so the last element has none and an empty list yields [].
            for (int index = 0; index < this.hats.Count; index++) {
                if (this.hats[index]._sprite != null) {
                    // The key is the loaded sprite's name and the value is bool.ToString(), which
                    // gives "True" or "False"; an obtained entry whose sprite is named red_cap
                    // becomes {"red_cap":"True"}.
                    inventory += "{" + "\"" + this.hats[index]._sprite.name + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                } else {
                    // Entries whose sprite path is empty or fails to load still get an element
                    // under the fixed key "No Sprite". This keeps the array length equal to the
                    // list count, and Set skips that key.
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                }
            }
            // Every category array but the last is followed by a comma; the accessories array
            // closes the type object without one.
            inventory += "],";
            inventory += "\"hairs\":[";
            for (int index = 0; index < this.hairs.Count; index++) {
                if (this.hairs[index]._sprite != null) {
                    inventory += "{" + "\"" + this.hairs[index]._sprite.name + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shirts\":[";
            for (int index = 0; index < this.shirts.Count; index++) {
                if (this.shirts[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shirts[index]._sprite.name + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"pants\":[";
            for (int index = 0; index < this.pants.Count; index++) {
                if (this.pants[index]._sprite != null) {
                    inventory += "{" + "\"" + this.pants[index]._sprite.name + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shoes\":[";
            for (int index = 0; index < this.shoes.Count; index++) {
                if (this.shoes[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shoes[index]._sprite.name + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"accessories\":[";
            for (int index = 0; index < this.accessories.Count; index++) {
                if (this.accessories[index]._sprite != null) {
                    inventory += "{" + "\"" + this.accessories[index]._sprite.name + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                }
            }
            inventory += "]";
            // Closes the boy object; the outer brace is added once, after all three type checks.
            inventory += "}";
        }

        // Same layout as the boy block, under the key girl.
        if (type == Character.Type.girl) {
            inventory += "\"girl\":{";
            inventory += "\"hats\":[";
            for (int index = 0; index < this.hats.Count; index++) {
                if (this.hats[index]._sprite != null) {
                    inventory += "{" + "\"" + this.hats[index]._sprite.name + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"hairs\":[";
            for (int index = 0; index < this.hairs.Count; index++) {
                if (this.hairs[index]._sprite != null) {
                    inventory += "{" + "\"" + this.hairs[index]._sprite.name + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shirts\":[";
            for (int index = 0; index < this.shirts.Count; index++) {
                if (this.shirts[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shirts[index]._sprite.name + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"pants\":[";
            for (int index = 0; index < this.pants.Count; index++) {
                if (this.pants[index]._sprite != null) {
                    inventory += "{" + "\"" + this.pants[index]._sprite.name + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shoes\":[";
            for (int index = 0; index < this.shoes.Count; index++) {
                if (this.shoes[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shoes[index]._sprite.name + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"accessories\":[";
            for (int index = 0; index < this.accessories.Count; index++) {
                if (this.accessories[index]._sprite != null) {
                    inventory += "{" + "\"" + this.accessories[index]._sprite.name + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                }
            }
            inventory += "]";
            inventory += "}";
        }

        // Same layout as the boy block, under the key robot.
        if (type == Character.Type.robot) {
            inventory += "\"robot\":{";
            inventory += "\"hats\":[";
            for (int index = 0; index < this.hats.Count; index++) {
                if (this.hats[index]._sprite != null) {
                    inventory += "{" + "\"" + this.hats[index]._sprite.name + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hats[index].obtained.ToString() + "\"}" + (index < this.hats.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"hairs\":[";
            for (int index = 0; index < this.hairs.Count; index++) {
                if (this.hairs[index]._sprite != null) {
                    inventory += "{" + "\"" + this.hairs[index]._sprite.name + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.hairs[index].obtained.ToString() + "\"}" + (index < this.hairs.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shirts\":[";
            for (int index = 0; index < this.shirts.Count; index++) {
                if (this.shirts[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shirts[index]._sprite.name + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shirts[index].obtained.ToString() + "\"}" + (index < this.shirts.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"pants\":[";
            for (int index = 0; index < this.pants.Count; index++) {
                if (this.pants[index]._sprite != null) {
                    inventory += "{" + "\"" + this.pants[index]._sprite.name + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.pants[index].obtained.ToString() + "\"}" + (index < this.pants.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"shoes\":[";
            for (int index = 0; index < this.shoes.Count; index++) {
                if (this.shoes[index]._sprite != null) {
                    inventory += "{" + "\"" + this.shoes[index]._sprite.name + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.shoes[index].obtained.ToString() + "\"}" + (index < this.shoes.Count - 1 ? "," : "");
                }
            }
            inventory += "],";
            inventory += "\"accessories\":[";
            for (int index = 0; index < this.accessories.Count; index++) {
                if (this.accessories[index]._sprite != null) {
                    inventory += "{" + "\"" + this.accessories[index]._sprite.name + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                } else {
                    inventory += "{" + "\"" + "No Sprite" + "\":" + "\"" + this.accessories[index].obtained.ToString() + "\"}" + (index < this.accessories.Count - 1 ? "," : "");
                }
            }
            inventory += "]";
            inventory += "}";
        }

        // Closes the outer object; when type matches none of the three checks the whole result is
        // {}.
        inventory += "}";

        // Loaded from Resources on every Save call; its Psave value decides whether anything is
        // sent.
        Configuration configuration = Resources.Load<Configuration>("Configuration");
        
        // For any save mode other than web, nothing is sent and output is invoked straight away.
        if (configuration.Psave == Configuration.Save.web) {
            // The single header is added as a name:value string, carrying the token held by
            // LogConfiguration.instance.
            WebHeaderCollection headers = new WebHeaderCollection() {
                "access-token:" + LogConfiguration.instance.Ptoken
            };

            // Posts the string to PersonalizationInventory. On success the same string goes to
            // Set, which reapplies the obtained flags it describes and then runs output, so the
            // callback fires only after that pass.
            Rest._Instance.POST("PersonalizationInventory", inventory, obj => {
                Debug.Log("Save Personalization Inventory: 200");
                this.Set(inventory, output);
            }, obj => {
                // The error object is cast to string for the log, and output still runs. Since
                // output takes no arguments, it cannot tell this path from the success path.
                // In-memory flags are left as they were.
                Debug.Log("Save Personalization Inventory Error: " + (string) obj);
                if (output != null) {
                    output();
                }
            }, headers, 5, true);
        } else if (output != null) { output(); }
    }

    /// <summary>
    /// Reads a string in the layout Save writes and sets obtained to true on each entry whose
    /// sprite name it lists with "True". It only sets flags and never clears them, so entries saved
    /// as "False" keep their in-memory state. A missing type or category key makes the Dictionary
    /// indexer throw KeyNotFoundException, and output is then not reached.
    /// </summary>
    public void Set(string inventory, Action output = null) {
        // The outer object is keyed by character type; only the key matching this inventory's type
        // is read, so data for other types is ignored.
        Dictionary<string, string> data = Rest.ToDicitionary(inventory);

        if (this.type == Character.Type.boy) {
            // Each category value is then expanded with Rest.ToList into one string per saved
            // element.
            Dictionary<string, string> boys = Rest.ToDicitionary(data["boy"]);
            
            // hats
            List<string> hats = Rest.ToList(boys["hats"]);
            for (int index = 0; index < hats.Count; index++) {
                // Strips the first and last characters, drops every double quote and splits on
                // ':'. For example, {"red_cap":"True"} becomes "red_cap":"True", then
                // red_cap:True, then values ["red_cap", "True"].
                string[] values = hats[index].Substring(1, hats[index].Length - 2).Replace("\"", "").Split(':');
                // Entries keyed "No Sprite" or "Empty", and entries whose value is not exactly
                // "True", are skipped; the comparison is case-sensitive and matches the
                // capitalised output of bool.ToString.
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    // Matches by sprite name, not position, so saved data still applies after the
                    // list is reordered; entries without a loadable sprite are never matched.
                    for (int index_2 = 0; index_2 < this.hats.Count; index_2++) {
                        if (this.hats[index_2]._sprite != null && values[0] == this.hats[index_2]._sprite.name) {
                            this.hats[index_2].obtained = true;
                            // Stops at the first match, so of two entries sharing a sprite name
                            // only the earlier one can be flagged here.
                            break;
                        }
                    }
                }
            }

            // hairs
            List<string> hairs = Rest.ToList(boys["hairs"]);
            // Same parse and match as hats, against the hairs list.
            for (int index = 0; index < hairs.Count; index++) {
                string[] values = hairs[index].Substring(1, hairs[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.hairs.Count; index_2++) {
                        if (this.hairs[index_2]._sprite != null && values[0] == this.hairs[index_2]._sprite.name) {
                            this.hairs[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shirts
            List<string> shirts = Rest.ToList(boys["shirts"]);
            // Same parse and match as hats, against the shirts list.
            for (int index = 0; index < shirts.Count; index++) {
                string[] values = shirts[index].Substring(1, shirts[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shirts.Count; index_2++) {
                        if (this.shirts[index_2]._sprite != null && values[0] == this.shirts[index_2]._sprite.name) {
                            this.shirts[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // pants
            List<string> pants = Rest.ToList(boys["pants"]);
            // Same parse and match as hats, against the pants list.
            for (int index = 0; index < pants.Count; index++) {
                string[] values = pants[index].Substring(1, pants[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.pants.Count; index_2++) {
                        if (this.pants[index_2]._sprite != null && values[0] == this.pants[index_2]._sprite.name) {
                            this.pants[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shoes
            List<string> shoes = Rest.ToList(boys["shoes"]);
            // Same parse and match as hats, against the shoes list.
            for (int index = 0; index < shoes.Count; index++) {
                string[] values = shoes[index].Substring(1, shoes[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shoes.Count; index_2++) {
                        if (this.shoes[index_2]._sprite != null && values[0] == this.shoes[index_2]._sprite.name) {
                            this.shoes[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // accessories
            List<string> accessories = Rest.ToList(boys["accessories"]);
            // Same parse and match as hats, against the accessories list.
            for (int index = 0; index < accessories.Count; index++) {
                string[] values = accessories[index].Substring(1, accessories[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.accessories.Count; index_2++) {
                        if (this.accessories[index_2]._sprite != null && values[0] == this.accessories[index_2]._sprite.name) {
                            this.accessories[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }
        } else if (this.type == Character.Type.girl) {
            // Same per-category steps as the boy branch, reading the girl object.
            Dictionary<string, string> girls = Rest.ToDicitionary(data["girl"]);
            
            // hats
            List<string> hats = Rest.ToList(girls["hats"]);
            for (int index = 0; index < hats.Count; index++) {
                string[] values = hats[index].Substring(1, hats[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.hats.Count; index_2++) {
                        if (this.hats[index_2]._sprite != null && values[0] == this.hats[index_2]._sprite.name) {
                            this.hats[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // hairs
            List<string> hairs = Rest.ToList(girls["hairs"]);
            for (int index = 0; index < hairs.Count; index++) {
                string[] values = hairs[index].Substring(1, hairs[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.hairs.Count; index_2++) {
                        if (this.hairs[index_2]._sprite != null && values[0] == this.hairs[index_2]._sprite.name) {
                            this.hairs[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shirts
            List<string> shirts = Rest.ToList(girls["shirts"]);
            for (int index = 0; index < shirts.Count; index++) {
                string[] values = shirts[index].Substring(1, shirts[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shirts.Count; index_2++) {
                        if (this.shirts[index_2]._sprite != null && values[0] == this.shirts[index_2]._sprite.name) {
                            this.shirts[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // pants
            List<string> pants = Rest.ToList(girls["pants"]);
            for (int index = 0; index < pants.Count; index++) {
                string[] values = pants[index].Substring(1, pants[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.pants.Count; index_2++) {
                        if (this.pants[index_2]._sprite != null && values[0] == this.pants[index_2]._sprite.name) {
                            this.pants[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shoes
            List<string> shoes = Rest.ToList(girls["shoes"]);
            for (int index = 0; index < shoes.Count; index++) {
                string[] values = shoes[index].Substring(1, shoes[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shoes.Count; index_2++) {
                        if (this.shoes[index_2]._sprite != null && values[0] == this.shoes[index_2]._sprite.name) {
                            this.shoes[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // accessories
            List<string> accessories = Rest.ToList(girls["accessories"]);
            for (int index = 0; index < accessories.Count; index++) {
                string[] values = accessories[index].Substring(1, accessories[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.accessories.Count; index_2++) {
                        if (this.accessories[index_2]._sprite != null && values[0] == this.accessories[index_2]._sprite.name) {
                            this.accessories[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }
        } else {
            // Any type other than boy or girl reads the robot object with the same per-category
            // steps.
            Dictionary<string, string> robots = Rest.ToDicitionary(data["robot"]);
            
            // hats
            List<string> hats = Rest.ToList(robots["hats"]);
            for (int index = 0; index < hats.Count; index++) {
                string[] values = hats[index].Substring(1, hats[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.hats.Count; index_2++) {
                        if (this.hats[index_2]._sprite != null && values[0] == this.hats[index_2]._sprite.name) {
                            this.hats[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // hairs
            List<string> hairs = Rest.ToList(robots["hairs"]);
            for (int index = 0; index < hairs.Count; index++) {
                string[] values = hairs[index].Substring(1, hairs[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.hairs.Count; index_2++) {
                        if (this.hairs[index_2]._sprite != null && values[0] == this.hairs[index_2]._sprite.name) {
                            this.hairs[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shirts
            List<string> shirts = Rest.ToList(robots["shirts"]);
            for (int index = 0; index < shirts.Count; index++) {
                string[] values = shirts[index].Substring(1, shirts[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shirts.Count; index_2++) {
                        if (this.shirts[index_2]._sprite != null && values[0] == this.shirts[index_2]._sprite.name) {
                            this.shirts[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // pants
            List<string> pants = Rest.ToList(robots["pants"]);
            for (int index = 0; index < pants.Count; index++) {
                string[] values = pants[index].Substring(1, pants[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.pants.Count; index_2++) {
                        if (this.pants[index_2]._sprite != null && values[0] == this.pants[index_2]._sprite.name) {
                            this.pants[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // shoes
            List<string> shoes = Rest.ToList(robots["shoes"]);
            for (int index = 0; index < shoes.Count; index++) {
                string[] values = shoes[index].Substring(1, shoes[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.shoes.Count; index_2++) {
                        if (this.shoes[index_2]._sprite != null && values[0] == this.shoes[index_2]._sprite.name) {
                            this.shoes[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }

            // accessories
            List<string> accessories = Rest.ToList(robots["accessories"]);
            for (int index = 0; index < accessories.Count; index++) {
                string[] values = accessories[index].Substring(1, accessories[index].Length - 2).Replace("\"", "").Split(':');
                if (values[0] != "No Sprite" && values[0] != "Empty" && values[1] == "True") {
                    for (int index_2 = 0; index_2 < this.accessories.Count; index_2++) {
                        if (this.accessories[index_2]._sprite != null && values[0] == this.accessories[index_2]._sprite.name) {
                            this.accessories[index_2].obtained = true;
                            break;
                        }
                    }
                }
            }
        }

        // Runs last, after every category has been applied; an exception earlier in the method
        // skips it.
        if (output != null) {
            output();
        }
    }
}
}
