/*
 * Holds per-category allow lists and answers, through two indexers, whether an entry applies to
 * the character's current choice. Each entry names a character, an item index and a targets list
 * of flags; it matches when its character equals the one asked, its targets flag at the given
 * index is true, and its item equals the matching field on PpersonalizationManager's Pboy, Pgirl
 * or Probot. The hair indexer returns the first matching HairRestriction, the other returns
 * whether any hat, shirt, pant, shoes or accessory entry matches for a given target.
 * PpersonalizationManager must be set before either indexer is read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Personalization
{
    /// <summary>
    /// Allowed hats, hairs, shirts, pants, shoes and accessories for each character.
    /// </summary>
    [System.Serializable]
    public class Restrictions
    {
        /// <summary>
        /// Searched by the bool indexer in list order: hats, shirts, pants, shoes, then
        /// accessories; hairs is only read by the hair indexer.
        /// </summary>
        public List<Restriction> hats;
        public List<HairRestriction> hairs;
        public List<Restriction> shirts;
        public List<Restriction> pants;
        public List<Restriction> shoes;
        public List<Restriction> accessories;

        /// <summary>
        /// Read by both indexers whenever an entry passes the character and flag checks.
        /// </summary>
        public PersonalizationManager PpersonalizationManager { get; set; }

        /// <summary>
        /// Obtains the fake hair.
        /// </summary>
        public HairRestriction this[Character.Type character, int index] {
            get {
                // Entries are scanned in list order and the first match is returned; for example,
                // with Pboy.hair == 2 and hairs[1] being a boy entry with item 2 and targets[5]
                // true, this[boy, 5] returns hairs[1] unless hairs[0] also matches.
                for (int i = 0; i < hairs.Count; i++) {
                    // The && short-circuits, so targets is only indexed for entries of the
                    // requested character; those entries need more than index flags.
                    if (hairs[i].character == character && hairs[i].targets[index]) {
                        // Character.Type values other than boy and girl all compare against
                        // Probot.
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.hair == hairs[i].item) {
                                    return hairs[i];
                                }
                                // break leaves only the switch, so a mismatched item keeps the
                                // loop going to later entries.
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.hair == hairs[i].item) {
                                    return hairs[i];
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.hair == hairs[i].item) {
                                    return hairs[i];
                                }
                                break;
                        }
                    }
                }
                // No entry matched the character, flag and current hair selection.
                return null;
            }
        }

        /// <summary>
        /// Verifies if a sprite is allowed for a target.
        /// </summary>
        public bool this[Character.Type character, Inventory.Type target, int index] { 
            get {
                // Each block compares a different field of the character's selection: hat, shirt,
                // pant, shoes and accessorie in turn; the first match in any list returns true at
                // once.
                for (int i = 0; i < hats.Count; i++) {
                    // Unlike the hair indexer, the entry's target must also equal the requested
                    // target.
                    if (hats[i].character == character && hats[i].target == target && hats[i].targets[index]) {
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.hat == hats[i].item) {
                                    return true;
                                }
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.hat == hats[i].item) {
                                    return true;
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.hat == hats[i].item) {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                // Example: for girl, target T and index 3, an entry with girl, T, item 1 and
                // targets[3] true returns true when Pgirl.shirt is 1, even if no hat entry
                // matched.
                for (int i = 0; i < shirts.Count; i++) {
                    if (shirts[i].character == character && shirts[i].target == target && shirts[i].targets[index]) {
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.shirt == shirts[i].item) {
                                    return true;
                                }
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.shirt == shirts[i].item) {
                                    return true;
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.shirt == shirts[i].item) {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                // Pants, shoes and accessories follow the same pattern below; an empty list is
                // simply skipped.
                for (int i = 0; i < pants.Count; i++) {
                    if (pants[i].character == character && pants[i].target == target && pants[i].targets[index]) {
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.pant == pants[i].item) {
                                    return true;
                                }
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.pant == pants[i].item) {
                                    return true;
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.pant == pants[i].item) {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                for (int i = 0; i < shoes.Count; i++) {
                    if (shoes[i].character == character && shoes[i].target == target && shoes[i].targets[index]) {
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.shoes == shoes[i].item) {
                                    return true;
                                }
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.shoes == shoes[i].item) {
                                    return true;
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.shoes == shoes[i].item) {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                for (int i = 0; i < accessories.Count; i++) {
                    if (accessories[i].character == character && accessories[i].target == target && accessories[i].targets[index]) {
                        switch (character) {
                            case Character.Type.boy:
                                if (PpersonalizationManager.Pboy.accessorie == accessories[i].item) {
                                    return true;
                                }
                                break;
                            case Character.Type.girl:
                                if (PpersonalizationManager.Pgirl.accessorie == accessories[i].item) {
                                    return true;
                                }
                                break;
                            default:
                                if (PpersonalizationManager.Probot.accessorie == accessories[i].item) {
                                    return true;
                                }
                                break;
                        }
                    }
                }

                // False when no list holds an entry matching the character, target, flag and
                // current selection; hair choices never count here.
                return false;
            }
        }
    }
}
