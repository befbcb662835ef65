/*
 * Holds the personalization item catalogue for the boy, girl and robot characters (skins, hats,
 * hairs, shirts, pants, shoes, accessories) and tracks which items are obtained. GetInventory
 * builds a persistent singleton from the prefab in Resources, keeping only items whose show flag
 * is set. GetRandomItem draws an unobtained item and can mark it and persist it through Save,
 * which writes one character's flags as hand-built JSON, either locally or through Rest. Load and
 * Save both pass that JSON to Set, which merges the obtained flags and then calls
 * CreateFlatInventory. That call turns the configured character's lists into path strings on a new
 * FlatInventory and destroys the singleton's GameObject.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Personalization
{
    /// <summary>
    /// Scene component that carries the item lists as public serialized fields. The working object
    /// is a generated copy made by GetInventory. The prefab's own component is only the source that
    /// CopyInventoryInInstance reads and filters. The copy ends its life in CreateFlatInventory,
    /// which destroys its GameObject after handing the data to FlatInventory.
    /// </summary>
    public class Inventory : MonoBehaviour
    {
        /// <summary>
        /// Shared singleton. GetInventory assigns it before any copying, and both the static
        /// CopyInventoryInInstance and CreateFlatInventory reach the working object through it.
        /// After CreateFlatInventory destroys the GameObject, Unity's overloaded == makes this
        /// compare equal to null, so the next GetInventory call builds a new copy from the prefab.
        /// </summary>
        public static Inventory instance;

        /// <summary>
        /// Copied from the source component by CopyInventoryInInstance.
        /// </summary>
        public bool editor;

        /// <summary>
        /// Boy catalogue. Skins are shared by reference with the prefab's list and are never
        /// filtered, while the six item lists are filtered copies. List positions matter: the
        /// indexer and GetRandomItem work by position, and GetRandomItem treats slot 0 specially
        /// when its Pitem is null.
        /// </summary>
        public List<Layout> boySkins;
        /// <summary>
        /// Elements are reference objects. GetRandomItem and Set assign obtained through the list
        /// indexer, which only compiles for class elements, so a flag set on an element is seen
        /// through every list that holds that same element.
        /// </summary>
        public List<Hat> boyHats;
        public List<Hair> boyHairs;
        public List<Shirt> boyShirts;
        public List<Pant> boyPants;
        public List<Shoes> boyShoes;
        public List<Accessorie> boyAccessories;

        /// <summary>
        /// Girl catalogue, with the same layout and rules as the boy fields.
        /// </summary>
        public List<Layout> girlSkins;
        public List<Hat> girlHats;
        public List<Hair> girlHairs;
        public List<Shirt> girlShirts;
        public List<Pant> girlPants;
        public List<Shoes> girlShoes;
        public List<Accessorie> girlAccessories;

        /// <summary>
        /// Robot catalogue. The robot value lands here, and so do the default branches of the
        /// indexer, the count methods and GetRandomItem, so any character value other than boy and
        /// girl reads these lists.
        /// </summary>
        public List<Layout> robotSkins;
        public List<Hat> robotHats;
        public List<Hair> robotHairs;
        public List<Shirt> robotShirts;
        public List<Pant> robotPants;
        public List<Shoes> robotShoes;
        public List<Accessorie> robotAccessories;


        /// <summary>
        /// Returns the item at index from the list chosen by character and item type. Positions
        /// count within the filtered lists, not within the prefab. There is no bounds check of its
        /// own, so an index outside 0..Count-1 throws ArgumentOutOfRangeException from List. Skins
        /// cannot be read here: Type.skin has no case and falls into the accessories branch
        /// together with accessorie.
        /// </summary>
        public Item this[Character.Type character, Type item, int index]
        {
            get
            {
                switch (character)
                {
                    case Character.Type.boy:
                        // Inner switch on the item type. The same five cases plus a default repeat
                        // for each character.
                        switch (item)
                        {
                            case Type.hat:
                                return boyHats[index];

                            case Type.hair:
                                return boyHairs[index];

                            case Type.shirt:
                                return boyShirts[index];

                            case Type.pant:
                                return boyPants[index];

                            case Type.shoes:
                                return boyShoes[index];

                            default:
                                // Reached for accessorie and also for skin. For example, this[boy,
                                // Type.skin, 0] returns boyAccessories[0], not a skin.
                                return boyAccessories[index];
                        }

                    case Character.Type.girl:
                        switch (item)
                        {
                            case Type.hat:
                                return girlHats[index];

                            case Type.hair:
                                return girlHairs[index];

                            case Type.shirt:
                                return girlShirts[index];

                            case Type.pant:
                                return girlPants[index];

                            case Type.shoes:
                                return girlShoes[index];

                            default:
                                return girlAccessories[index];
                        }

                    // Robot, and any other character value.
                    default:
                        switch (item)
                        {
                            case Type.hat:
                                return robotHats[index];

                            case Type.hair:
                                return robotHairs[index];

                            case Type.shirt:
                                return robotShirts[index];

                            case Type.pant:
                                return robotPants[index];

                            case Type.shoes:
                                return robotShoes[index];

                            default:
                                return robotAccessories[index];
                        }
                }
            }
        }

        /// <summary>
        /// Number of skins for the character. Skin lists are not filtered by show, so this equals
        /// the prefab's skin count, while the counts below are taken after hidden items were
        /// removed.
        /// </summary>
        public int Skins(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boySkins.Count;

                case Character.Type.girl:
                    return girlSkins.Count;

                default:
                    return robotSkins.Count;
            }
        }
        /// <summary>
        /// Number of hats after filtering. For example, a prefab with five boy hats of which two
        /// have show false gives Hats(boy) == 3, and valid indexer positions are then 0 to 2.
        /// </summary>
        public int Hats(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyHats.Count;

                case Character.Type.girl:
                    return girlHats.Count;

                default:
                    return robotHats.Count;
            }
        }
        /// <summary>
        /// Hair count, the exclusive upper bound for indexer positions. A count of 0 means the
        /// indexer throws for any position and GetRandomItem returns null for hairs.
        /// </summary>
        public int Hairs(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyHairs.Count;

                case Character.Type.girl:
                    return girlHairs.Count;

                default:
                    return robotHairs.Count;
            }
        }
        /// <summary>
        /// Shirt count. Like the other counts it reads the current list: on the generated singleton
        /// that is the filtered copy, and on the prefab component itself it is the unfiltered list.
        /// </summary>
        public int Shirts(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyShirts.Count;

                case Character.Type.girl:
                    return girlShirts.Count;

                default:
                    return robotShirts.Count;
            }
        }
        /// <summary>
        /// Pant count, with robot as the fallback for any character value other than boy or girl.
        /// </summary>
        public int Pants(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyPants.Count;

                case Character.Type.girl:
                    return girlPants.Count;

                default:
                    return robotPants.Count;
            }
        }
        /// <summary>
        /// Shoe count for the character. An empty list gives 0 rather than throwing, since only
        /// Count is read.
        /// </summary>
        public int Shoes(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyShoes.Count;

                case Character.Type.girl:
                    return girlShoes.Count;

                default:
                    return robotShoes.Count;
            }
        }
        /// <summary>
        /// Accessory count. Because Type.skin also maps to the accessories lists in the indexer,
        /// this count bounds both accessorie and skin lookups made through the indexer.
        /// </summary>
        public int Accessories(Character.Type character)
        {
            switch (character)
            {
                case Character.Type.boy:
                    return boyAccessories.Count;

                case Character.Type.girl:
                    return girlAccessories.Count;

                default:
                    return robotAccessories.Count;
            }
        }

        /// <summary>
        /// Returns the singleton, building it on first use. Creation runs in a fixed order: make a
        /// GameObject with an Inventory component, store it in instance, copy and filter the
        /// prefab's lists into it, then mark it DontDestroyOnLoad so it survives scene changes.
        /// Later calls return the same component until CreateFlatInventory destroys it.
        /// </summary>
        public static Inventory GetInventory(bool debug = false, bool requeireByEditor = false)
        {
            // Unity's == also treats a destroyed component as null, so this test rebuilds the
            // inventory after CreateFlatInventory has run.
            if (instance == null)
            {
                // instance has to be assigned here, before the copy, because
                // CopyInventoryInInstance writes only into instance.
                instance = new GameObject("Personalization Inventory [Generated]", typeof(Inventory)).GetComponent<Inventory>();
                // Loads the prefab from Resources on each rebuild. If no asset exists at that
                // path, Resources.Load returns null and the GetComponent call on it throws.
                // instance is then left pointing at the generated but empty component.
                CopyInventoryInInstance(Resources.Load<GameObject>("Prefabs/Personalization Inventory").GetComponent<Inventory>());
                // Keeps the generated object across scene loads. The only removal in this class is
                // the DestroyImmediate in CreateFlatInventory.
                DontDestroyOnLoad(instance.gameObject);
                return instance;
            }
            else
            {
                return instance;
            }
        }

        /// <summary>
        /// Fills instance from the given component, so the caller must have set instance first.
        /// Skin lists are assigned by reference. Each item list is copied into a new List and then
        /// trimmed of entries whose show is false, keeping the order of the rest. The kept entries
        /// are the same objects as in the source. A null source list makes ToArray throw.
        /// </summary>
        public static void CopyInventoryInInstance(Inventory inventory)
        {
            // Plain value copy. The remaining lines fill instance's lists one character at a time:
            // boy, then girl, then robot.
            instance.editor = inventory.editor;

            // Shared list: adding or removing a boy skin on either component changes both.
            instance.boySkins = inventory.boySkins;

            // ToArray takes a snapshot, so the RemoveAt calls below shrink only the new list and
            // leave the prefab's list intact.
            List<Hat> hats = new List<Hat>(inventory.boyHats.ToArray());

            // The list shrinks as entries are removed, and the loop condition rereads Count on
            // each pass.
            for (int a = 0; a < hats.Count; a++)
            {
                if (hats[a].show == false)
                {
                    hats.RemoveAt(a);
                    // Steps back so the entry that slid into slot a is tested as well. Example:
                    // [shown, hidden, hidden, shown] removes slot 1, rechecks slot 1 (now the
                    // second hidden entry), removes it too, and ends with [shown, shown].
                    a--;
                }
            }

            // Replaces instance's list as a whole. Any list instance held before is dropped, not
            // merged.
            instance.boyHats = hats;

            // Same filter for hairs. If every hair is hidden the result is an empty list, so
            // Hairs(boy) returns 0 and GetRandomItem returns null for boy hairs.
            List<Hair> hairs = new List<Hair>(inventory.boyHairs.ToArray());

            for (int a = 0; a < hairs.Count; a++)
            {
                if (hairs[a].show == false)
                {
                    hairs.RemoveAt(a);
                    a--;
                }
            }

            instance.boyHairs = hairs;

            // Filtering can change which entry sits at slot 0. If the prefab's first shirt is
            // hidden, the next shown shirt moves to slot 0, and GetRandomItem's Pitem test then
            // applies to that shirt instead.
            List<Shirt> shirts = new List<Shirt>(inventory.boyShirts.ToArray());

            for (int a = 0; a < shirts.Count; a++)
            {
                if (shirts[a].show == false)
                {
                    shirts.RemoveAt(a);
                    a--;
                }
            }

            instance.boyShirts = shirts;

            // Pants use the same filter. The RemoveAt and a-- pair must stay together, or the
            // second of two hidden entries in a row would be kept.
            List<Pant> pants = new List<Pant>(inventory.boyPants.ToArray());

            for (int a = 0; a < pants.Count; a++)
            {
                if (pants[a].show == false)
                {
                    pants.RemoveAt(a);
                    a--;
                }
            }

            instance.boyPants = pants;

            // Shoes use the same steps. When the last entry is hidden and removed, a ends up equal
            // to the new Count and the loop simply stops.
            List<Shoes> shoes = new List<Shoes>(inventory.boyShoes.ToArray());

            for (int a = 0; a < shoes.Count; a++)
            {
                if (shoes[a].show == false)
                {
                    shoes.RemoveAt(a);
                    a--;
                }
            }

            instance.boyShoes = shoes;

            // Accessories filter. The filtered accessories list also serves indexer lookups made
            // with Type.skin.
            List<Accessorie> accessories = new List<Accessorie>(inventory.boyAccessories.ToArray());

            for (int a = 0; a < accessories.Count; a++)
            {
                if (accessories[a].show == false)
                {
                    accessories.RemoveAt(a);
                    a--;
                }
            }

            // Last boy assignment. The method then repeats the same steps for girl and robot.
            instance.boyAccessories = accessories;

            // Girl skins are shared by reference like the boy skins and are not filtered.
            instance.girlSkins = inventory.girlSkins;

            // Locals named like fields, such as girlHats, are plain locals. The method is static,
            // so the fields are reached only through instance.
            List<Hat> girlHats = new List<Hat>(inventory.girlHats.ToArray());

            for (int a = 0; a < girlHats.Count; a++)
            {
                if (girlHats[a].show == false)
                {
                    girlHats.RemoveAt(a);
                    a--;
                }
            }

            // Order is preserved, so the first shown girl hat in the prefab becomes slot 0 here.
            instance.girlHats = girlHats;

            List<Hair> girlHairs = new List<Hair>(inventory.girlHairs.ToArray());

            for (int a = 0; a < girlHairs.Count; a++)
            {
                if (girlHairs[a].show == false)
                {
                    girlHairs.RemoveAt(a);
                    a--;
                }
            }

            instance.girlHairs = girlHairs;

            List<Shirt> girlShirts = new List<Shirt>(inventory.girlShirts.ToArray());

            for (int a = 0; a < girlShirts.Count; a++)
            {
                if (girlShirts[a].show == false)
                {
                    girlShirts.RemoveAt(a);
                    a--;
                }
            }

            instance.girlShirts = girlShirts;

            List<Pant> girlPants = new List<Pant>(inventory.girlPants.ToArray());

            for (int a = 0; a < girlPants.Count; a++)
            {
                if (girlPants[a].show == false)
                {
                    girlPants.RemoveAt(a);
                    a--;
                }
            }

            instance.girlPants = girlPants;

            List<Shoes> girlShoes = new List<Shoes>(inventory.girlShoes.ToArray());

            for (int a = 0; a < girlShoes.Count; a++)
            {
                if (girlShoes[a].show == false)
                {
                    girlShoes.RemoveAt(a);
                    a--;
                }
            }

            // Girl shoes filtered. An all-hidden list gives Shoes(girl) == 0.
            instance.girlShoes = girlShoes;

            List<Accessorie> girlAccessories = new List<Accessorie>(inventory.girlAccessories.ToArray());

            for (int a = 0; a < girlAccessories.Count; a++)
            {
                if (girlAccessories[a].show == false)
                {
                    girlAccessories.RemoveAt(a);
                    a--;
                }
            }

            instance.girlAccessories = girlAccessories;

            // Robot skins are shared by reference too.
            instance.robotSkins = inventory.robotSkins;

            // Robot hats become a filtered copy like the others. Because the robot lists also
            // serve every unmatched character value in the switches, their contents matter beyond
            // the robot character.
            List<Hat> robotHats = new List<Hat>(inventory.robotHats.ToArray());

            for (int a = 0; a < robotHats.Count; a++)
            {
                if (robotHats[a].show == false)
                {
                    robotHats.RemoveAt(a);
                    a--;
                }
            }
            instance.robotHats = robotHats;

            List<Hair> robotHairs = new List<Hair>(inventory.robotHairs.ToArray());

            for (int a = 0; a < robotHairs.Count; a++)
            {
                if (robotHairs[a].show == false)
                {
                    robotHairs.RemoveAt(a);
                    a--;
                }
            }

            instance.robotHairs = robotHairs;

            List<Shirt> robotShirts = new List<Shirt>(inventory.robotShirts.ToArray());

            for (int a = 0; a < robotShirts.Count; a++)
            {
                if (robotShirts[a].show == false)
                {
                    robotShirts.RemoveAt(a);
                    a--;
                }
            }

            // Robot shirts are filtered the same way. Indexer and GetRandomItem positions in this
            // list count only the kept shirts.
            instance.robotShirts = robotShirts;

            List<Pant> robotPants = new List<Pant>(inventory.robotPants.ToArray());

            for (int a = 0; a < robotPants.Count; a++)
            {
                if (robotPants[a].show == false)
                {
                    robotPants.RemoveAt(a);
                    a--;
                }
            }

            instance.robotPants = robotPants;

            List<Shoes> robotShoes = new List<Shoes>(inventory.robotShoes.ToArray());

            for (int a = 0; a < robotShoes.Count; a++)
            {
                if (robotShoes[a].show == false)
                {
                    robotShoes.RemoveAt(a);
                    a--;
                }
            }

            instance.robotShoes = robotShoes;

            List<Accessorie> robotAccessories = new List<Accessorie>(inventory.robotAccessories.ToArray());

            for (int a = 0; a < robotAccessories.Count; a++)
            {
                if (robotAccessories[a].show == false)
                {
                    robotAccessories.RemoveAt(a);
                    a--;
                }
            }

            // After this line every list on instance is set, which GetInventory relies on before
            // returning instance.
            instance.robotAccessories = robotAccessories;
        }

        /// <summary>
        /// Picks a random unobtained item of the given type for the character. It returns null when
        /// the list is empty or has no unobtained entry in the drawable range. Slot 0 is left out
        /// of both the check and the draw when its Pitem is null. With save true the pick is marked
        /// obtained and Save persists the character's flags. With save false the item is returned
        /// unmarked, so a later call can return it again.
        /// </summary>
        public Item GetRandomItem(Character.Type character, Type item, bool save = false)
        {
            switch (character)
            {
                case Character.Type.boy:
                    switch (item)
                    {
                        case Type.hat:
                            // An empty list returns null through the else branch, before slot 0 is
                            // ever read.
                            if (boyHats.Count > 0)
                            {
                                // Guard for the draw loop below. It tests the same range the loop
                                // draws from and returns null when nothing in it is unobtained,
                                // since otherwise the loop would never end. Skip(1) on a
                                // one-element list yields an empty sequence, for which All returns
                                // true. So a list holding only a slot 0 with null Pitem also
                                // returns null.
                                if (boyHats.Skip(boyHats[0].Pitem == null ? 1 : 0).All(hat => hat.obtained) == true) { return null; }

                                int from = 0;
                                // Same test as in the guard, repeated here to set the lower bound
                                // of the draw.
                                if (boyHats[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                // UnityEngine.Random.Range with int arguments excludes its upper
                                // bound, so index falls in from..Count-1. Example: Count 5 with
                                // from 1 draws 1, 2, 3 or 4.
                                int index = UnityEngine.Random.Range(from, boyHats.Count);

                                // Rejection sampling: it redraws until an unobtained entry comes
                                // up, so each unobtained entry in range is equally likely. The
                                // guard above ensures at least one exists. With 1 unobtained entry
                                // out of 4 in range, it takes 4 draws on average.
                                while (boyHats[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyHats.Count);
                                }

                                // Only a saving call changes state. The flag is set before Save so
                                // the written data includes this item.
                                if (save == true)
                                {
                                    boyHats[index].obtained = true;
                                    // Save writes only this character's section. In local mode it
                                    // runs Set and CreateFlatInventory before returning, so by the
                                    // next line the singleton's GameObject is already destroyed.
                                    // The return still reads a plain list field, which Unity does
                                    // not clear on destroy.
                                    Save(character);
                                }

                                return boyHats[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.hair:
                            if (boyHairs.Count > 0)
                            {
                                // Hairs use the same guard. Example: boyHairs = [slot 0 with null
                                // Pitem, obtained, unobtained] gives from 1, the guard sees one
                                // unobtained entry, and the loop settles on index 2.
                                if (boyHairs.Skip(boyHairs[0].Pitem == null ? 1 : 0).All(hair => hair.obtained) == true) { return null; }

                                int from = 0;
                                if (boyHairs[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, boyHairs.Count);

                                while (boyHairs[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyHairs.Count);
                                }

                                if (save == true)
                                {
                                    boyHairs[index].obtained = true;
                                    Save(character);
                                }

                                return boyHairs[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.shirt:
                            if (boyShirts.Count > 0)
                            {
                                if (boyShirts.Skip(boyShirts[0].Pitem == null ? 1 : 0).All(shirt => shirt.obtained) == true) { return null; }

                                int from = 0;
                                if (boyShirts[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, boyShirts.Count);

                                while (boyShirts[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyShirts.Count);
                                }

                                if (save == true)
                                {
                                    boyShirts[index].obtained = true;
                                    Save(character);
                                }

                                return boyShirts[index];
                            }
                            else
                            {
                                return null;
                            }

                        // Pants branch, identical in structure. Both the guard and the draw read
                        // boyPants[0].Pitem, so a non-null Pitem at slot 0 makes slot 0 itself
                        // drawable.
                        case Type.pant:
                            if (boyPants.Count > 0)
                            {
                                if (boyPants.Skip(boyPants[0].Pitem == null ? 1 : 0).All(pant => pant.obtained) == true) { return null; }

                                int from = 0;
                                if (boyPants[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, boyPants.Count);

                                while (boyPants[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyPants.Count);
                                }

                                if (save == true)
                                {
                                    boyPants[index].obtained = true;
                                    Save(character);
                                }

                                return boyPants[index];
                            }
                            else
                            {
                                return null;
                            }

                        // Shoes branch. When save is true, Save rewrites the whole boy section,
                        // not only the shoes.
                        case Type.shoes:
                            if (boyShoes.Count > 0)
                            {
                                if (boyShoes.Skip(boyShoes[0].Pitem == null ? 1 : 0).All(shoes => shoes.obtained) == true) { return null; }

                                int from = 0;
                                if (boyShoes[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, boyShoes.Count);

                                while (boyShoes[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyShoes.Count);
                                }

                                if (save == true)
                                {
                                    boyShoes[index].obtained = true;
                                    Save(character);
                                }

                                return boyShoes[index];
                            }
                            else
                            {
                                return null;
                            }

                        // The default covers accessorie and also skin, so a skin request draws
                        // from the accessories list rather than the skins list.
                        default:
                            if (boyAccessories.Count > 0)
                            {
                                if (boyAccessories.Skip(boyAccessories[0].Pitem == null ? 1 : 0).All(accessory => accessory.obtained) == true) { return null; }

                                int from = 0;
                                if (boyAccessories[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, boyAccessories.Count);

                                while (boyAccessories[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, boyAccessories.Count);
                                }

                                if (save == true)
                                {
                                    boyAccessories[index].obtained = true;
                                    Save(character);
                                }

                                return boyAccessories[index];
                            }
                            else
                            {
                                return null;
                            }
                    }

                // Girl branch: the same steps over the girl lists, with Save(character) writing
                // the girl section.
                case Character.Type.girl:
                    switch (item)
                    {
                        case Type.hat:
                            if (girlHats.Count > 0)
                            {
                                // Example with slot 0 Pitem set: girlHats = [a, b, c] where b and
                                // c are obtained gives from 0. The guard finds a unobtained, and
                                // the loop keeps drawing until index 0 comes up, about three draws
                                // on average.
                                if (girlHats.Skip(girlHats[0].Pitem == null ? 1 : 0).All(hat => hat.obtained) == true) { return null; }

                                int from = 0;
                                if (girlHats[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlHats.Count);

                                while (girlHats[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlHats.Count);
                                }

                                if (save == true)
                                {
                                    girlHats[index].obtained = true;
                                    Save(character);
                                }

                                return girlHats[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.hair:
                            if (girlHairs.Count > 0)
                            {
                                if (girlHairs.Skip(girlHairs[0].Pitem == null ? 1 : 0).All(hair => hair.obtained) == true) { return null; }

                                int from = 0;
                                if (girlHairs[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlHairs.Count);

                                while (girlHairs[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlHairs.Count);
                                }

                                if (save == true)
                                {
                                    girlHairs[index].obtained = true;
                                    Save(character);
                                }

                                return girlHairs[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.shirt:
                            if (girlShirts.Count > 0)
                            {
                                if (girlShirts.Skip(girlShirts[0].Pitem == null ? 1 : 0).All(shirt => shirt.obtained) == true) { return null; }
                                // from starts at 0, so slot 0 joins the draw unless its Pitem is
                                // null.
                                int from = 0;

                                if (girlShirts[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlShirts.Count);

                                while (girlShirts[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlShirts.Count);
                                }

                                if (save == true)
                                {
                                    girlShirts[index].obtained = true;
                                    Save(character);
                                }

                                return girlShirts[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.pant:
                            if (girlPants.Count > 0)
                            {
                                if (girlPants.Skip(girlPants[0].Pitem == null ? 1 : 0).All(pant => pant.obtained) == true) { return null; }

                                int from = 0;
                                if (girlPants[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlPants.Count);

                                while (girlPants[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlPants.Count);
                                }

                                if (save == true)
                                {
                                    girlPants[index].obtained = true;
                                    Save(character);
                                }

                                return girlPants[index];
                            }
                            else
                            {
                                return null;
                            }

                        // Shoes for girls. A one-entry list whose Pitem is non-null and which is
                        // unobtained always yields index 0.
                        case Type.shoes:
                            if (girlShoes.Count > 0)
                            {
                                if (girlShoes.Skip(girlShoes[0].Pitem == null ? 1 : 0).All(shoes => shoes.obtained) == true) { return null; }

                                int from = 0;
                                if (girlShoes[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlShoes.Count);

                                while (girlShoes[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlShoes.Count);
                                }

                                if (save == true)
                                {
                                    girlShoes[index].obtained = true;
                                    Save(character);
                                }

                                return girlShoes[index];
                            }
                            else
                            {
                                return null;
                            }

                        // Accessories default for girls, also reached by Type.skin.
                        default:
                            if (girlAccessories.Count > 0)
                            {
                                if (girlAccessories.Skip(girlAccessories[0].Pitem == null ? 1 : 0).All(accessory => accessory.obtained) == true) { return null; }
                                int from = 0;
                                if (girlAccessories[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, girlAccessories.Count);

                                while (girlAccessories[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, girlAccessories.Count);
                                }

                                if (save == true)
                                {
                                    girlAccessories[index].obtained = true;
                                    Save(character);
                                }

                                return girlAccessories[index];
                            }
                            else
                            {
                                return null;
                            }
                    }

                // Robot branch, also taken for any character value that is neither boy nor girl.
                default:
                    switch (item)
                    {
                        case Type.hat:
                            if (robotHats.Count > 0)
                            {
                                // Example: robotHats holds only slot 0, with a null Pitem. Skip(1)
                                // leaves nothing, All returns true, and the method returns null
                                // without drawing.
                                if (robotHats.Skip(robotHats[0].Pitem == null ? 1 : 0).All(hat => hat.obtained) == true) { return null; }

                                int from = 0;
                                if (robotHats[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotHats.Count);

                                while (robotHats[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotHats.Count);
                                }

                                if (save == true)
                                {
                                    robotHats[index].obtained = true;
                                    Save(character);
                                }

                                return robotHats[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.hair:
                            if (robotHairs.Count > 0)
                            {
                                // Robot hairs use the same guard-then-draw order. The guard must
                                // stay before the loop, since the loop has no exit other than
                                // finding an unobtained entry.
                                if (robotHairs.Skip(robotHairs[0].Pitem == null ? 1 : 0).All(hair => hair.obtained) == true) { return null; }
                                int from = 0;
                                if (robotHairs[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotHairs.Count);

                                while (robotHairs[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotHairs.Count);
                                }

                                if (save == true)
                                {
                                    robotHairs[index].obtained = true;
                                    Save(character);
                                }

                                return robotHairs[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.shirt:
                            if (robotShirts.Count > 0)
                            {
                                if (robotShirts.Skip(robotShirts[0].Pitem == null ? 1 : 0).All(shirt => shirt.obtained) == true) { return null; }

                                int from = 0;
                                if (robotShirts[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotShirts.Count);

                                while (robotShirts[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotShirts.Count);
                                }

                                // Marking only happens on a saving call. Save gets the same
                                // character value that selected this branch.
                                if (save == true)
                                {
                                    robotShirts[index].obtained = true;
                                    Save(character);
                                }

                                return robotShirts[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.pant:
                            if (robotPants.Count > 0)
                            {
                                if (robotPants.Skip(robotPants[0].Pitem == null ? 1 : 0).All(pant => pant.obtained) == true) { return null; }

                                int from = 0;
                                if (robotPants[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotPants.Count);

                                while (robotPants[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotPants.Count);
                                }

                                if (save == true)
                                {
                                    robotPants[index].obtained = true;
                                    Save(character);
                                }

                                return robotPants[index];
                            }
                            else
                            {
                                return null;
                            }

                        case Type.shoes:
                            if (robotShoes.Count > 0)
                            {
                                if (robotShoes.Skip(robotShoes[0].Pitem == null ? 1 : 0).All(shoes => shoes.obtained) == true) { return null; }

                                int from = 0;
                                if (robotShoes[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotShoes.Count);

                                while (robotShoes[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotShoes.Count);
                                }

                                if (save == true)
                                {
                                    robotShoes[index].obtained = true;
                                    Save(character);
                                }

                                return robotShoes[index];
                            }
                            else
                            {
                                return null;
                            }

                        // Robot accessories, the default inside the default: any unmatched
                        // character with any unmatched item type draws here.
                        default:
                            if (robotAccessories.Count > 0)
                            {
                                if (robotAccessories.Skip(robotAccessories[0].Pitem == null ? 1 : 0).All(accessory => accessory.obtained) == true) { return null; }

                                int from = 0;
                                if (robotAccessories[0].Pitem == null)
                                {
                                    from = 1;
                                }

                                int index = UnityEngine.Random.Range(from, robotAccessories.Count);

                                while (robotAccessories[index].obtained == true)
                                {
                                    index = UnityEngine.Random.Range(from, robotAccessories.Count);
                                }

                                if (save == true)
                                {
                                    robotAccessories[index].obtained = true;
                                    Save(character);
                                }

                                return robotAccessories[index];
                            }
                            else
                            {
                                return null;
                            }
                    }
            }
        }

        /// <summary>
        /// Serializes one character's obtained flags into a JSON-shaped string, persists it, then
        /// applies it again through Set. Shape: {"boy":{"hats":[{"Cap":"True"},{"No
        /// Sprite":"False"}],"hairs":[],...,"accessories":[...]}}, with one single-pair object per
        /// item in list order, keyed by sprite name. Only the matching character's section is
        /// written, so the string holds at most one character. output runs at the end of Set or on
        /// a remote error.
        /// </summary>
        public void Save(Character.Type character, Action output = null)
        {
            //SAVE\\
            string inventory = "";

            // The string is built by concatenation. The outer braces wrap at most one section,
            // because the three ifs below match at most one value.
            inventory += '{';

            if (character == Character.Type.boy)
            {
                // The section key matches the one Set looks for: boy, girl or robot.
                inventory += "\"boy\":{";

                inventory += "\"hats\":[";

                // Each entry ends in a comma except the last. An empty list writes [], and three
                // entries write three objects separated by two commas.
                for (int a = 0; a < boyHats.Count; a++)
                {
                    if (boyHats[a].sprite != null)
                    {
                        // obtained is a bool, so concatenation writes True or False, and Set tests
                        // for exactly True. The sprite name is the key Set uses to find the item
                        // again.
                        inventory += "{\"" + boyHats[a].sprite.name + "\":\"" + boyHats[a].obtained + "\"}" +
                            (a < boyHats.Count - 1 ? "," : "");
                    }
                    else
                    {
                        // Items without a sprite get the key No Sprite. Set skips that key, so
                        // their flags are written but never read back.
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyHats[a].obtained + "\"}" +
                            (a < boyHats.Count - 1 ? "," : "");
                    }
                }

                // Arrays end with ], except accessories, the last one, which ends with ] before
                // the section's closing brace.
                inventory += "],";

                inventory += "\"hairs\":[";

                for (int a = 0; a < boyHairs.Count; a++)
                {
                    if (boyHairs[a].sprite != null)
                    {
                        inventory += "{\"" + boyHairs[a].sprite.name + "\":\"" + boyHairs[a].obtained + "\"}" +
                            (a < boyHairs.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyHairs[a].obtained + "\"}" +
                            (a < boyHairs.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"shirts\":[";

                for (int a = 0; a < boyShirts.Count; a++)
                {
                    if (boyShirts[a].sprite != null)
                    {
                        inventory += "{\"" + boyShirts[a].sprite.name + "\":\"" + boyShirts[a].obtained + "\"}" +
                            (a < boyShirts.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyShirts[a].obtained + "\"}" +
                            (a < boyShirts.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"pants\":[";

                for (int a = 0; a < boyPants.Count; a++)
                {
                    if (boyPants[a].sprite != null)
                    {
                        inventory += "{\"" + boyPants[a].sprite.name + "\":\"" + boyPants[a].obtained + "\"}" +
                            (a < boyPants.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyPants[a].obtained + "\"}" +
                            (a < boyPants.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"shoes\":[";

                for (int a = 0; a < boyShoes.Count; a++)
                {
                    if (boyShoes[a].sprite != null)
                    {
                        inventory += "{\"" + boyShoes[a].sprite.name + "\":\"" + boyShoes[a].obtained + "\"}" +
                            (a < boyShoes.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyShoes[a].obtained + "\"}" +
                            (a < boyShoes.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"accessories\":[";

                for (int a = 0; a < boyAccessories.Count; a++)
                {
                    if (boyAccessories[a].sprite != null)
                    {
                        inventory += "{\"" + boyAccessories[a].sprite.name + "\":\"" + boyAccessories[a].obtained + "\"}" +
                            (a < boyAccessories.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + boyAccessories[a].obtained + "\"}" +
                            (a < boyAccessories.Count - 1 ? "," : "");
                    }
                }

                // No comma after the final array, so the section object closes cleanly.
                inventory += "]";

                inventory += "}";
            }

            // These are separate ifs rather than else-if, but the conditions exclude each other,
            // so only one section is appended.
            if (character == Character.Type.girl)
            {
                // Girl section, with the same shape as the boy section, keyed girl.
                inventory += "\"girl\":{";

                inventory += "\"hats\":[";

                for (int a = 0; a < girlHats.Count; a++)
                {
                    if (girlHats[a].sprite != null)
                    {
                        // Example: an obtained girl hat whose sprite is named Bow becomes
                        // {"Bow":"True"}.
                        inventory += "{\"" + girlHats[a].sprite.name + "\":\"" + girlHats[a].obtained + "\"}" +
                            (a < girlHats.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlHats[a].obtained + "\"}" +
                            (a < girlHats.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"hairs\":[";

                for (int a = 0; a < girlHairs.Count; a++)
                {
                    if (girlHairs[a].sprite != null)
                    {
                        inventory += "{\"" + girlHairs[a].sprite.name + "\":\"" + girlHairs[a].obtained + "\"}" +
                            (a < girlHairs.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlHairs[a].obtained + "\"}" +
                            (a < girlHairs.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"shirts\":[";

                for (int a = 0; a < girlShirts.Count; a++)
                {
                    if (girlShirts[a].sprite != null)
                    {
                        inventory += "{\"" + girlShirts[a].sprite.name + "\":\"" + girlShirts[a].obtained + "\"}" +
                            (a < girlShirts.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlShirts[a].obtained + "\"}" +
                            (a < girlShirts.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"pants\":[";

                for (int a = 0; a < girlPants.Count; a++)
                {
                    if (girlPants[a].sprite != null)
                    {
                        inventory += "{\"" + girlPants[a].sprite.name + "\":\"" + girlPants[a].obtained + "\"}" +
                            (a < girlPants.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlPants[a].obtained + "\"}" +
                            (a < girlPants.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"shoes\":[";

                for (int a = 0; a < girlShoes.Count; a++)
                {
                    if (girlShoes[a].sprite != null)
                    {
                        inventory += "{\"" + girlShoes[a].sprite.name + "\":\"" + girlShoes[a].obtained + "\"}" +
                            (a < girlShoes.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlShoes[a].obtained + "\"}" +
                            (a < girlShoes.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"accessories\":[";

                for (int a = 0; a < girlAccessories.Count; a++)
                {
                    if (girlAccessories[a].sprite != null)
                    {
                        inventory += "{\"" + girlAccessories[a].sprite.name + "\":\"" + girlAccessories[a].obtained + "\"}" +
                            (a < girlAccessories.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + girlAccessories[a].obtained + "\"}" +
                            (a < girlAccessories.Count - 1 ? "," : "");
                    }
                }

                inventory += "]";

                inventory += "}";
            }

            // Robot section. A character value other than the three named ones matches none of the
            // ifs and yields the string {}.
            if (character == Character.Type.robot)
            {
                inventory += "\"robot\":{";

                inventory += "\"hats\":[";

                for (int a = 0; a < robotHats.Count; a++)
                {
                    if (robotHats[a].sprite != null)
                    {
                        // Robot entries are written the same way, keyed by the sprite's name
                        // property as it stands.
                        inventory += "{\"" + robotHats[a].sprite.name + "\":\"" + robotHats[a].obtained + "\"}" +
                            (a < robotHats.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotHats[a].obtained + "\"}" +
                            (a < robotHats.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"hairs\":[";

                for (int a = 0; a < robotHairs.Count; a++)
                {
                    if (robotHairs[a].sprite != null)
                    {
                        inventory += "{\"" + robotHairs[a].sprite.name + "\":\"" + robotHairs[a].obtained + "\"}" +
                            (a < robotHairs.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotHairs[a].obtained + "\"}" +
                            (a < robotHairs.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";
                inventory += "\"shirts\":[";

                for (int a = 0; a < robotShirts.Count; a++)
                {
                    if (robotShirts[a].sprite != null)
                    {
                        inventory += "{\"" + robotShirts[a].sprite.name + "\":\"" + robotShirts[a].obtained + "\"}" +
                            (a < robotShirts.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotShirts[a].obtained + "\"}" +
                            (a < robotShirts.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";
                inventory += "\"pants\":[";

                for (int a = 0; a < robotPants.Count; a++)
                {
                    if (robotPants[a].sprite != null)
                    {
                        inventory += "{\"" + robotPants[a].sprite.name + "\":\"" + robotPants[a].obtained + "\"}" +
                            (a < robotPants.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotPants[a].obtained + "\"}" +
                            (a < robotPants.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"shoes\":[";

                for (int a = 0; a < robotShoes.Count; a++)
                {
                    if (robotShoes[a].sprite != null)
                    {
                        inventory += "{\"" + robotShoes[a].sprite.name + "\":\"" + robotShoes[a].obtained + "\"}" +
                            (a < robotShoes.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotShoes[a].obtained + "\"}" +
                            (a < robotShoes.Count - 1 ? "," : "");
                    }
                }

                inventory += "],";

                inventory += "\"accessories\":[";

                for (int a = 0; a < robotAccessories.Count; a++)
                {
                    if (robotAccessories[a].sprite != null)
                    {
                        inventory += "{\"" + robotAccessories[a].sprite.name + "\":\"" + robotAccessories[a].obtained + "\"}" +
                            (a < robotAccessories.Count - 1 ? "," : "");
                    }
                    else
                    {
                        inventory += "{\"" + "No Sprite" + "\":\"" + robotAccessories[a].obtained + "\"}" +
                            (a < robotAccessories.Count - 1 ? "," : "");
                    }
                }

                inventory += "]";

                inventory += "}";
            }

            // Closes the outer object. The string is complete before either persistence path
            // starts.
            inventory += '}';

            // The save target is read from the Configuration asset in Resources on each call. The
            // local setting writes a file, and anything else goes through Rest.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                // File.WriteAllText replaces the whole file, so saving one character drops any
                // other character's section stored there earlier.
                File.WriteAllText(Application.persistentDataPath + "/Belvivex Personalization Inventory.json", inventory);  //LOCAL_SAVE\\

                // Re-parses the string just written. Set marks flags that are already true on
                // these items, then builds a new FlatInventory and destroys the singleton's
                // GameObject.
                Set(inventory, output);
            }
            else
            {
                // The header is passed as one name:value string, which WebHeaderCollection.Add
                // splits at the colon. The value comes from LogConfiguration.instance.Ptoken.
                WebHeaderCollection header = new WebHeaderCollection
            {
                { "access-token:" + LogConfiguration.instance.Ptoken }
            };

                //REST_API
                Rest._Instance.POST("PersonalizationInventory", inventory,
                    Responce =>
                    {
                        // Success callback. The response is not inspected, and Set runs on the
                        // locally built string rather than on the server's reply.
                        Debug.Log("Save Personalization Inventory: 200");

                        Set(inventory, output);
                    },
                    Error =>
                    {
                        // On error the string is not applied, no FlatInventory is built and the
                        // singleton stays alive. output still runs so the caller gets its
                        // callback.
                        Debug.Log("Save Personalization Inventory Error: " + (String)Error);

                        if (output != null) { output(); }
                    }, header, 5, true);
            }
        }

        /// <summary>
        /// Reads stored flags from the local file or through a Rest GET, chosen by the same
        /// Configuration setting as Save, and hands them to Set. Loading only ever sets obtained to
        /// true and never clears a flag already set in memory. output runs after Set, or directly
        /// when nothing is loaded.
        /// </summary>
        public void Load(Action output = null)
        {
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
            {
                //LOCAL_SAVE\\
                if (File.Exists(Application.persistentDataPath + "/Belvivex Personalization Inventory.json"))
                {
                    // The file holds at most one character section: the one Save wrote last.
                    Set(File.ReadAllText(Application.persistentDataPath + "/Belvivex Personalization Inventory.json"), output);
                }
                else
                {
                    // With no file yet, output runs without Set, so no FlatInventory is created
                    // and the singleton keeps living.
                    if (output != null) { output(); }
                }
            }
            else
            {
                // Same header format as in Save.
                WebHeaderCollection header = new WebHeaderCollection
                {
                    { "access-token:"+LogConfiguration.instance.Ptoken }
                };
                //REST_API
                Rest._Instance.GET("PersonalizationInventory",
                    Responce =>
                    {
                        // The reply is turned into a dictionary, and its body entry is passed on
                        // as the inventory string. A reply without a body key throws
                        // KeyNotFoundException inside this callback, before Set or output run.
                        Dictionary<string, string> dicitionary = Rest.ToDicitionary((String)Responce);

                        Set(dicitionary["body"], output);
                    },
                    Error =>
                    {
                        // The error path mirrors Save: log, then call output without Set.
                        Debug.Log("Load PersonalizationInventory Error: " + (String)Error);

                        if (output != null) { output(); }
                    }, header, 5, null, true);
            }
        }

        /// <summary>
        /// Parses a string in Save's format and marks matching items obtained. Only the first of
        /// boy, girl and robot found in the top-level object is read, in that order. Entries never
        /// clear a flag, and items missing from the string keep their current state.
        /// CreateFlatInventory always runs afterwards, then output.
        /// </summary>
        public void Set(string inventory, Action output = null)
        {
            // Top-level keys are the character section names written by Save.
            Dictionary<String, string> dictionary = Rest.ToDicitionary(inventory);

            // else-if chain: a string holding a boy section is read as boy, even if other sections
            // are present.
            if (dictionary.ContainsKey("boy"))
            {
                // The section body becomes a dictionary from category name to array text. A
                // missing category key, such as hats, throws KeyNotFoundException.
                Dictionary<String, string> setBody = Rest.ToDicitionary(dictionary["boy"]);

                List<String> hats = Rest.ToList(setBody["hats"]);
                // Each list element is expected to still carry its braces, as in {"Cap":"True"}.
                for (int a = 0; a < hats.Count; a++)
                {
                    // Example: {"Cap":"True"} loses its first and last characters to give
                    // "Cap":"True". Removing the quotes gives Cap:True, and Split(':') gives
                    // ["Cap", "True"].
                    String[] hat = hats[a].Substring(1, hats[a].Length - 2).Replace("\"", "").Split(':');
                    // Skips the No Sprite placeholder written by Save and entries named Empty. The
                    // value must be exactly True, which is how Save writes a set bool, so False
                    // entries change nothing.
                    if ((hat[0] != "No Sprite") && (hat[0] != "Empty") && (hat[1] == "True"))
                    {
                        // Linear search by sprite name. Items without a sprite never match.
                        for (int b = 0; b < boyHats.Count; b++)
                        {
                            if ((boyHats[b].sprite != null) && (hat[0] == boyHats[b].sprite.name))
                            {
                                // Sets the flag on the shared element object. Because of the
                                // break, when two items share a sprite name only the first in list
                                // order is marked.
                                boyHats[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> hairs = Rest.ToList(setBody["hairs"]);
                for (int a = 0; a < hairs.Count; a++)
                {
                    // Hairs use the same parse. For instance, {"Long":"False"} yields [Long,
                    // False] and fails the test below.
                    String[] hair = hairs[a].Substring(1, hairs[a].Length - 2).Replace("\"", "").Split(':');
                    if ((hair[0] != "No Sprite") && (hair[0] != "Empty") && (hair[1] == "True"))
                    {
                        for (int b = 0; b < boyHairs.Count; b++)
                        {
                            if ((boyHairs[b].sprite != null) && (hair[0] == boyHairs[b].sprite.name))
                            {
                                boyHairs[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shirts = Rest.ToList(setBody["shirts"]);
                for (int a = 0; a < shirts.Count; a++)
                {
                    String[] shirt = shirts[a].Substring(1, shirts[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shirt[0] != "No Sprite") && (shirt[0] != "Empty") && (shirt[1] == "True"))
                    {
                        for (int b = 0; b < boyShirts.Count; b++)
                        {
                            if ((boyShirts[b].sprite != null) && (shirt[0] == boyShirts[b].sprite.name))
                            {
                                boyShirts[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> pants = Rest.ToList(setBody["pants"]);
                for (int a = 0; a < pants.Count; a++)
                {
                    String[] pant = pants[a].Substring(1, pants[a].Length - 2).Replace("\"", "").Split(':');
                    if ((pant[0] != "No Sprite") && (pant[0] != "Empty") && (pant[1] == "True"))
                    {
                        for (int b = 0; b < boyPants.Count; b++)
                        {
                            if ((boyPants[b].sprite != null) && (pant[0] == boyPants[b].sprite.name))
                            {
                                boyPants[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shoes = Rest.ToList(setBody["shoes"]);
                for (int a = 0; a < shoes.Count; a++)
                {
                    String[] shoe = shoes[a].Substring(1, shoes[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shoe[0] != "No Sprite") && (shoe[0] != "Empty") && (shoe[1] == "True"))
                    {
                        for (int b = 0; b < boyShoes.Count; b++)
                        {
                            if ((boyShoes[b].sprite != null) && (shoe[0] == boyShoes[b].sprite.name))
                            {
                                boyShoes[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                // The accessories array is the last one in a section written by Save, and it is
                // read like the others.
                List<String> accseoreis = Rest.ToList(setBody["accessories"]);
                for (int a = 0; a < accseoreis.Count; a++)
                {
                    String[] accserie = accseoreis[a].Substring(1, accseoreis[a].Length - 2).Replace("\"", "").Split(':');
                    if ((accserie[0] != "No Sprite") && (accserie[0] != "Empty") && (accserie[1] == "True"))
                    {
                        for (int b = 0; b < boyAccessories.Count; b++)
                        {
                            if ((boyAccessories[b].sprite != null) && (accserie[0] == boyAccessories[b].sprite.name))
                            {
                                boyAccessories[b].obtained = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            if (dictionary.ContainsKey("girl"))
            {
                // Girl section, read only when no boy key is present.
                Dictionary<String, string> setBody = Rest.ToDicitionary(dictionary["girl"]);

                List<String> hats = Rest.ToList(setBody["hats"]);
                for (int a = 0; a < hats.Count; a++)
                {
                    // Same parse as the boy entries. The Substring only removes the first and last
                    // characters, so it relies on Save's exact format, with no spaces inside the
                    // braces or around the colon.
                    String[] hat = hats[a].Substring(1, hats[a].Length - 2).Replace("\"", "").Split(':');
                    if ((hat[0] != "No Sprite") && (hat[0] != "Empty") && (hat[1] == "True"))
                    {
                        for (int b = 0; b < girlHats.Count; b++)
                        {
                            if ((girlHats[b].sprite != null) && (hat[0] == girlHats[b].sprite.name))
                            {
                                girlHats[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> hairs = Rest.ToList(setBody["hairs"]);
                for (int a = 0; a < hairs.Count; a++)
                {
                    String[] hair = hairs[a].Substring(1, hairs[a].Length - 2).Replace("\"", "").Split(':');
                    if ((hair[0] != "No Sprite") && (hair[0] != "Empty") && (hair[1] == "True"))
                    {
                        for (int b = 0; b < girlHairs.Count; b++)
                        {
                            // Girl hair matches compare only against girlHairs sprite names, so a
                            // name that exists only in another character's list is ignored.
                            if ((girlHairs[b].sprite != null) && (hair[0] == girlHairs[b].sprite.name))
                            {
                                girlHairs[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shirts = Rest.ToList(setBody["shirts"]);
                for (int a = 0; a < shirts.Count; a++)
                {
                    String[] shirt = shirts[a].Substring(1, shirts[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shirt[0] != "No Sprite") && (shirt[0] != "Empty") && (shirt[1] == "True"))
                    {
                        for (int b = 0; b < girlShirts.Count; b++)
                        {
                            if ((girlShirts[b].sprite != null) && (shirt[0] == girlShirts[b].sprite.name))
                            {
                                girlShirts[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> pants = Rest.ToList(setBody["pants"]);
                for (int a = 0; a < pants.Count; a++)
                {
                    String[] pant = pants[a].Substring(1, pants[a].Length - 2).Replace("\"", "").Split(':');
                    if ((pant[0] != "No Sprite") && (pant[0] != "Empty") && (pant[1] == "True"))
                    {
                        for (int b = 0; b < girlPants.Count; b++)
                        {
                            if ((girlPants[b].sprite != null) && (pant[0] == girlPants[b].sprite.name))
                            {
                                girlPants[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shoes = Rest.ToList(setBody["shoes"]);
                for (int a = 0; a < shoes.Count; a++)
                {
                    String[] shoe = shoes[a].Substring(1, shoes[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shoe[0] != "No Sprite") && (shoe[0] != "Empty") && (shoe[1] == "True"))
                    {
                        for (int b = 0; b < girlShoes.Count; b++)
                        {
                            if ((girlShoes[b].sprite != null) && (shoe[0] == girlShoes[b].sprite.name))
                            {
                                girlShoes[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> accseories = Rest.ToList(setBody["accessories"]);
                for (int a = 0; a < accseories.Count; a++)
                {
                    String[] accessorie = accseories[a].Substring(1, accseories[a].Length - 2).Replace("\"", "").Split(':');
                    if ((accessorie[0] != "No Sprite") && (accessorie[0] != "Empty") && (accessorie[1] == "True"))
                    {
                        for (int b = 0; b < girlAccessories.Count; b++)
                        {
                            if ((girlAccessories[b].sprite != null) && (accessorie[0] == girlAccessories[b].sprite.name))
                            {
                                girlAccessories[b].obtained = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached when neither boy nor girl is present. It reads the robot key directly,
                // so a string with none of the three keys, such as {}, throws KeyNotFoundException
                // here.
                Dictionary<String, string> setBody = Rest.ToDicitionary(dictionary["robot"]);

                List<String> hats = Rest.ToList(setBody["hats"]);
                for (int a = 0; a < hats.Count; a++)
                {
                    // Robot entries are parsed like the others. After this method the robot flags
                    // combine what was in memory with what the string marks True.
                    String[] hat = hats[a].Substring(1, hats[a].Length - 2).Replace("\"", "").Split(':');
                    if ((hat[0] != "No Sprite") && (hat[0] != "Empty") && (hat[1] == "True"))
                    {
                        for (int b = 0; b < robotHats.Count; b++)
                        {
                            if ((robotHats[b].sprite != null) && (hat[0] == robotHats[b].sprite.name))
                            {
                                robotHats[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> hairs = Rest.ToList(setBody["hairs"]);
                for (int a = 0; a < hairs.Count; a++)
                {
                    String[] hair = hairs[a].Substring(1, hairs[a].Length - 2).Replace("\"", "").Split(':');
                    if ((hair[0] != "No Sprite") && (hair[0] != "Empty") && (hair[1] == "True"))
                    {
                        for (int b = 0; b < robotHairs.Count; b++)
                        {
                            if ((robotHairs[b].sprite != null) && (hair[0] == robotHairs[b].sprite.name))
                            {
                                robotHairs[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shirts = Rest.ToList(setBody["shirts"]);
                for (int a = 0; a < shirts.Count; a++)
                {
                    String[] shirt = shirts[a].Substring(1, shirts[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shirt[0] != "No Sprite") && (shirt[0] != "Empty") && (shirt[1] == "True"))
                    {
                        for (int b = 0; b < robotShirts.Count; b++)
                        {
                            if ((robotShirts[b].sprite != null) && (shirt[0] == robotShirts[b].sprite.name))
                            {
                                robotShirts[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> pants = Rest.ToList(setBody["pants"]);
                for (int a = 0; a < pants.Count; a++)
                {
                    String[] pant = pants[a].Substring(1, pants[a].Length - 2).Replace("\"", "").Split(':');
                    if ((pant[0] != "No Sprite") && (pant[0] != "Empty") && (pant[1] == "True"))
                    {
                        for (int b = 0; b < robotPants.Count; b++)
                        {
                            if ((robotPants[b].sprite != null) && (pant[0] == robotPants[b].sprite.name))
                            {
                                robotPants[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> shoes = Rest.ToList(setBody["shoes"]);
                for (int a = 0; a < shoes.Count; a++)
                {
                    String[] shoe = shoes[a].Substring(1, shoes[a].Length - 2).Replace("\"", "").Split(':');
                    if ((shoe[0] != "No Sprite") && (shoe[0] != "Empty") && (shoe[1] == "True"))
                    {
                        for (int b = 0; b < robotShoes.Count; b++)
                        {
                            if ((robotShoes[b].sprite != null) && (shoe[0] == robotShoes[b].sprite.name))
                            {
                                robotShoes[b].obtained = true;
                                break;
                            }
                        }
                    }
                }

                List<String> accseoreis = Rest.ToList(setBody["accessories"]);
                for (int a = 0; a < accseoreis.Count; a++)
                {
                    String[] accserie = accseoreis[a].Substring(1, accseoreis[a].Length - 2).Replace("\"", "").Split(':');
                    if ((accserie[0] != "No Sprite") && (accserie[0] != "Empty") && (accserie[1] == "True"))
                    {
                        for (int b = 0; b < robotAccessories.Count; b++)
                        {
                            if ((robotAccessories[b].sprite != null) && (accserie[0] == robotAccessories[b].sprite.name))
                            {
                                robotAccessories[b].obtained = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Always runs after a section is applied. It builds the flat copy for the character
            // chosen by LogConfiguration, not necessarily the one just read. For example, loading
            // a boy section while that setting is girl builds girl lists.
            CreateFlatInventory();

            // Called last, after the flat inventory exists and the singleton's GameObject is gone.
            if (output != null) { output(); }
        }

        /// <summary>
        /// Converts the configured character's lists into a FlatInventory that refers to assets by
        /// Resources path strings instead of object references, then destroys the singleton's
        /// GameObject. Each call creates a new FlatInventory GameObject and points
        /// FlatInventory.instance at it. Skins carry a color and a texture path. Items carry
        /// obtained, a sprite path, a material path and item. A null asset becomes an empty path
        /// string.
        /// </summary>
        public FlatInventory CreateFlatInventory()
        {
            // Created before any list is read. The switch below fills the new object's lists.
            FlatInventory.instance = new GameObject("Personalization Flat Inventory [Generated]", typeof(FlatInventory)).GetComponent<FlatInventory>();

            // The character comes from the logged personalization setting, with sex cast to
            // Character.Type. A value matching none of the three cases leaves the list fields
            // unassigned.
            FlatInventory.instance.type = (Character.Type)LogConfiguration.instance.Ppersonalization.sex;
            switch (FlatInventory.instance.type)
            {
                case Character.Type.boy:
                    FlatInventory.instance.skins = new List<FlatLayout>();
                    for (int a = 0; a < boySkins.Count; a++)
                    {
                        // Example: a boy skin whose texture is named Tan gives texture
                        // "Textures/Personalization/Boy/Skins/Tan". A skin with no texture gives
                        // "".
                        FlatInventory.instance.skins.Add(new FlatLayout
                        {
                            color = boySkins[a].color,
                            texture = (boySkins[a].texture == null ? "" : "Textures/Personalization/Boy/Skins/" + boySkins[a].texture.name),
                        });
                    }

                    FlatInventory.instance.hats = new List<FlatHat>();
                    for (int a = 0; a < boyHats.Count; a++)
                    {
                        // Sprite path rules: no sprite gives "". A sprite named Empty gives
                        // "Sprites/Personalization/Items/Empty", with no character folder. Any
                        // other sprite, say Cap, gives
                        // "Sprites/Personalization/Items/Boy/Hats/Cap". Material names go under
                        // "Materials/Characters/Boy/".
                        FlatInventory.instance.hats.Add(new FlatHat
                        {
                            obtained = boyHats[a].obtained,
                            sprite = (boyHats[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyHats[a].sprite.name == "Empty" ? boyHats[a].sprite.name : "Boy/Hats/" + boyHats[a].sprite.name)),
                            material = (boyHats[a].material == null ? "" : "Materials/Characters/Boy/" + boyHats[a].material.name),
                            item = boyHats[a].item
                        });
                    }
                    // Hairs use the Boy/Hairs folder. The loops keep list order, so flat positions
                    // match the filtered list positions.
                    FlatInventory.instance.hairs = new List<FlatHair>();
                    for (int a = 0; a < boyHairs.Count; a++)
                    {
                        FlatInventory.instance.hairs.Add(new FlatHair
                        {
                            obtained = boyHairs[a].obtained,
                            sprite = (boyHairs[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyHairs[a].sprite.name == "Empty" ? boyHairs[a].sprite.name : "Boy/Hairs/" + boyHairs[a].sprite.name)),
                            material = (boyHairs[a].material == null ? "" : "Materials/Characters/Boy/" + boyHairs[a].material.name),
                            item = boyHairs[a].item
                        });
                    }
                    // Shirts use the Boy/Shirts folder. obtained is a bool copied at this moment,
                    // so later changes to the item objects do not reach the flat copy.
                    FlatInventory.instance.shirts = new List<FlatShirt>();
                    for (int a = 0; a < boyShirts.Count; a++)
                    {
                        FlatInventory.instance.shirts.Add(new FlatShirt
                        {
                            obtained = boyShirts[a].obtained,
                            sprite = (boyShirts[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyShirts[a].sprite.name == "Empty" ? boyShirts[a].sprite.name : "Boy/Shirts/" + boyShirts[a].sprite.name)),
                            material = (boyShirts[a].material == null ? "" : "Materials/Characters/Boy/" + boyShirts[a].material.name),
                            item = boyShirts[a].item
                        });
                    }
                    // Pants go under Boy/Pants.
                    FlatInventory.instance.pants = new List<FlatPant>();
                    for (int a = 0; a < boyPants.Count; a++)
                    {
                        FlatInventory.instance.pants.Add(new FlatPant
                        {
                            obtained = boyPants[a].obtained,
                            sprite = (boyPants[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyPants[a].sprite.name == "Empty" ? boyPants[a].sprite.name : "Boy/Pants/" + boyPants[a].sprite.name)),
                            material = (boyPants[a].material == null ? "" : "Materials/Characters/Boy/" + boyPants[a].material.name),
                            item = boyPants[a].item
                        });
                    }
                    // Shoes go under Boy/Shoes, with the same null and Empty rules.
                    FlatInventory.instance.shoes = new List<FlatShoes>();
                    for (int a = 0; a < boyShoes.Count; a++)
                    {
                        FlatInventory.instance.shoes.Add(new FlatShoes
                        {
                            obtained = boyShoes[a].obtained,
                            sprite = (boyShoes[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyShoes[a].sprite.name == "Empty" ? boyShoes[a].sprite.name : "Boy/Shoes/" + boyShoes[a].sprite.name)),
                            material = (boyShoes[a].material == null ? "" : "Materials/Characters/Boy/" + boyShoes[a].material.name),
                            item = boyShoes[a].item
                        });
                    }
                    // Accessories go under Boy/Accessories. This is the last boy list, and the
                    // switch then exits.
                    FlatInventory.instance.accessories = new List<FlatAccessorie>();
                    for (int a = 0; a < boyAccessories.Count; a++)
                    {
                        FlatInventory.instance.accessories.Add(new FlatAccessorie
                        {
                            obtained = boyAccessories[a].obtained,
                            sprite = (boyAccessories[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (boyAccessories[a].sprite.name == "Empty" ? boyAccessories[a].sprite.name : "Boy/Accessories/" + boyAccessories[a].sprite.name)),
                            material = (boyAccessories[a].material == null ? "" : "Materials/Characters/Boy/" + boyAccessories[a].material.name),
                            item = boyAccessories[a].item
                        });
                    }
                    break;

                // Girl case: the same shapes, with Girl folders for skins, sprites and materials.
                case Character.Type.girl:
                    FlatInventory.instance.skins = new List<FlatLayout>();
                    for (int a = 0; a < girlSkins.Count; a++)
                    {
                        FlatInventory.instance.skins.Add(new FlatLayout
                        {
                            color = girlSkins[a].color,
                            texture = (girlSkins[a].texture == null ? "" : "Textures/Personalization/Girl/Skins/" + girlSkins[a].texture.name),
                        });
                    }

                    FlatInventory.instance.hats = new List<FlatHat>();
                    for (int a = 0; a < girlHats.Count; a++)
                    {
                        // Example: a girl hat sprite named Bow gives
                        // "Sprites/Personalization/Items/Girl/Hats/Bow", and its material path
                        // starts with "Materials/Characters/Girl/".
                        FlatInventory.instance.hats.Add(new FlatHat
                        {
                            obtained = girlHats[a].obtained,
                            sprite = (girlHats[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlHats[a].sprite.name == "Empty" ? girlHats[a].sprite.name : "Girl/Hats/" + girlHats[a].sprite.name)),
                            material = (girlHats[a].material == null ? "" : "Materials/Characters/Girl/" + girlHats[a].material.name),
                            item = girlHats[a].item
                        });
                    }
                    FlatInventory.instance.hairs = new List<FlatHair>();
                    for (int a = 0; a < girlHairs.Count; a++)
                    {
                        FlatInventory.instance.hairs.Add(new FlatHair
                        {
                            obtained = girlHairs[a].obtained,
                            sprite = (girlHairs[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlHairs[a].sprite.name == "Empty" ? girlHairs[a].sprite.name : "Girl/Hairs/" + girlHairs[a].sprite.name)),
                            material = (girlHairs[a].material == null ? "" : "Materials/Characters/Girl/" + girlHairs[a].material.name),
                            item = girlHairs[a].item
                        });
                    }
                    FlatInventory.instance.shirts = new List<FlatShirt>();
                    for (int a = 0; a < girlShirts.Count; a++)
                    {
                        FlatInventory.instance.shirts.Add(new FlatShirt
                        {
                            obtained = girlShirts[a].obtained,
                            sprite = (girlShirts[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlShirts[a].sprite.name == "Empty" ? girlShirts[a].sprite.name : "Girl/Shirts/" + girlShirts[a].sprite.name)),
                            material = (girlShirts[a].material == null ? "" : "Materials/Characters/Girl/" + girlShirts[a].material.name),
                            item = girlShirts[a].item
                        });
                    }
                    FlatInventory.instance.pants = new List<FlatPant>();
                    for (int a = 0; a < girlPants.Count; a++)
                    {
                        FlatInventory.instance.pants.Add(new FlatPant
                        {
                            obtained = girlPants[a].obtained,
                            sprite = (girlPants[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlPants[a].sprite.name == "Empty" ? girlPants[a].sprite.name : "Girl/Pants/" + girlPants[a].sprite.name)),
                            material = (girlPants[a].material == null ? "" : "Materials/Characters/Girl/" + girlPants[a].material.name),
                            item = girlPants[a].item
                        });
                    }
                    FlatInventory.instance.shoes = new List<FlatShoes>();
                    for (int a = 0; a < girlShoes.Count; a++)
                    {
                        FlatInventory.instance.shoes.Add(new FlatShoes
                        {
                            obtained = girlShoes[a].obtained,
                            sprite = (girlShoes[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlShoes[a].sprite.name == "Empty" ? girlShoes[a].sprite.name : "Girl/Shoes/" + girlShoes[a].sprite.name)),
                            material = (girlShoes[a].material == null ? "" : "Materials/Characters/Girl/" + girlShoes[a].material.name),
                            item = girlShoes[a].item
                        });
                    }
                    FlatInventory.instance.accessories = new List<FlatAccessorie>();
                    for (int a = 0; a < girlAccessories.Count; a++)
                    {
                        FlatInventory.instance.accessories.Add(new FlatAccessorie
                        {
                            obtained = girlAccessories[a].obtained,
                            sprite = (girlAccessories[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (girlAccessories[a].sprite.name == "Empty" ? girlAccessories[a].sprite.name : "Girl/Accessories/" + girlAccessories[a].sprite.name)),
                            material = (girlAccessories[a].material == null ? "" : "Materials/Characters/Girl/" + girlAccessories[a].material.name),
                            item = girlAccessories[a].item
                        });
                    }
                    break;

                // Robot case. Textures and materials use the Robot folders.
                case Character.Type.robot:
                    FlatInventory.instance.skins = new List<FlatLayout>();
                    for (int a = 0; a < robotSkins.Count; a++)
                    {
                        FlatInventory.instance.skins.Add(new FlatLayout
                        {
                            color = robotSkins[a].color,
                            texture = (robotSkins[a].texture == null ? "" : "Textures/Personalization/Robot/Skins/" + robotSkins[a].texture.name),
                        });
                    }

                    FlatInventory.instance.hats = new List<FlatHat>();
                    for (int a = 0; a < robotHats.Count; a++)
                    {
                        // For robots every category's sprite path uses the Robot/Accessories
                        // folder, hats included. A robot hat sprite named Antenna gives
                        // "Sprites/Personalization/Items/Robot/Accessories/Antenna".
                        FlatInventory.instance.hats.Add(new FlatHat
                        {
                            obtained = robotHats[a].obtained,
                            sprite = (robotHats[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotHats[a].sprite.name == "Empty" ? robotHats[a].sprite.name : "Robot/Accessories/" + robotHats[a].sprite.name)),
                            material = (robotHats[a].material == null ? "" : "Materials/Characters/Robot/" + robotHats[a].material.name),
                            item = robotHats[a].item
                        });
                    }
                    FlatInventory.instance.hairs = new List<FlatHair>();
                    for (int a = 0; a < robotHairs.Count; a++)
                    {
                        FlatInventory.instance.hairs.Add(new FlatHair
                        {
                            obtained = robotHairs[a].obtained,
                            sprite = (robotHairs[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotHairs[a].sprite.name == "Empty" ? robotHairs[a].sprite.name : "Robot/Accessories/" + robotHairs[a].sprite.name)),
                            material = (robotHairs[a].material == null ? "" : "Materials/Characters/Robot/" + robotHairs[a].material.name),
                            item = robotHairs[a].item
                        });
                    }
                    FlatInventory.instance.shirts = new List<FlatShirt>();
                    for (int a = 0; a < robotShirts.Count; a++)
                    {
                        FlatInventory.instance.shirts.Add(new FlatShirt
                        {
                            obtained = robotShirts[a].obtained,
                            sprite = (robotShirts[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotShirts[a].sprite.name == "Empty" ? robotShirts[a].sprite.name : "Robot/Accessories/" + robotShirts[a].sprite.name)),
                            material = (robotShirts[a].material == null ? "" : "Materials/Characters/Robot/" + robotShirts[a].material.name),
                            item = robotShirts[a].item
                        });
                    }
                    FlatInventory.instance.pants = new List<FlatPant>();
                    for (int a = 0; a < robotPants.Count; a++)
                    {
                        FlatInventory.instance.pants.Add(new FlatPant
                        {
                            obtained = robotPants[a].obtained,
                            sprite = (robotPants[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotPants[a].sprite.name == "Empty" ? robotPants[a].sprite.name : "Robot/Accessories/" + robotPants[a].sprite.name)),
                            material = (robotPants[a].material == null ? "" : "Materials/Characters/Robot/" + robotPants[a].material.name),
                            item = robotPants[a].item
                        });
                    }
                    FlatInventory.instance.shoes = new List<FlatShoes>();
                    for (int a = 0; a < robotShoes.Count; a++)
                    {
                        FlatInventory.instance.shoes.Add(new FlatShoes
                        {
                            obtained = robotShoes[a].obtained,
                            sprite = (robotShoes[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotShoes[a].sprite.name == "Empty" ? robotShoes[a].sprite.name : "Robot/Accessories/" + robotShoes[a].sprite.name)),
                            material = (robotShoes[a].material == null ? "" : "Materials/Characters/Robot/" + robotShoes[a].material.name),
                            item = robotShoes[a].item
                        });
                    }
                    FlatInventory.instance.accessories = new List<FlatAccessorie>();
                    for (int a = 0; a < robotAccessories.Count; a++)
                    {
                        FlatInventory.instance.accessories.Add(new FlatAccessorie
                        {
                            obtained = robotAccessories[a].obtained,
                            sprite = (robotAccessories[a].sprite == null ? "" : "Sprites/Personalization/Items/" +
                                (robotAccessories[a].sprite.name == "Empty" ? robotAccessories[a].sprite.name : "Robot/Accessories/" + robotAccessories[a].sprite.name)),
                            material = (robotAccessories[a].material == null ? "" : "Materials/Characters/Robot/" + robotAccessories[a].material.name),
                            item = robotAccessories[a].item
                        });
                    }
                    break;
            }

            // Keeps the flat inventory across scene loads, like the singleton it replaces.
            DontDestroyOnLoad(FlatInventory.instance.gameObject);

            // Destroys the singleton's GameObject immediately, after all the reads above. This is
            // also what makes GetInventory rebuild from the prefab on its next call.
            DestroyImmediate(instance.gameObject);

            // Returns the same object stored in FlatInventory.instance.
            return FlatInventory.instance;
        }

        /// <summary>
        /// Item category used by the indexer and GetRandomItem. Values follow the C# defaults, from
        /// skin = 0 to accessorie = 6. Neither switch has a skin case, so skin takes the default
        /// path to the accessories lists.
        /// </summary>
        public enum Type
        {
            skin,
            hat,
            hair,
            shirt,
            pant,
            shoes,
            accessorie
        }
    }
}
