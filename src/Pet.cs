/*
 * Shows the player's chosen pet and its item, using the pet personalization stored on
 * LogConfiguration.instance. When loadOnAwake is set, Awake runs LoadOnAwake. If no instance
 * exists, LoadOnAwake first creates one with default values, all pets off. It then parses the pet
 * string into Inventory.Pet, activates that pet's object, sets the Pet parameter of the
 * PetSelector event through FModHandler, and activates the item looked up in the inventory.
 */
using Personalization.Pet;
using System;
using Attributes;
using UnityEngine;

public class Pet : MonoBehaviour
{
    [Foldout("Information")] [SerializeField] private bool loadOnAwake;

    [Foldout("Components")] [SerializeField] private Inventory inventory;

    private void Awake()
    {
        if (loadOnAwake)
        {
            LoadOnAwake();
        }
    }

    /// <summary>
    /// This method activates the selected pet and its item, creating a default configuration when none exists.
    /// </summary>
    public void LoadOnAwake()
    {
        if (LogConfiguration.instance == null)
        {
            // With no instance present, a new GameObject carrying the component is created and
            // filled with defaults: pet "none", every pet flag "false", and every item "None".
            LogConfiguration.instance = new GameObject("Log Configuration [Generated]", typeof(LogConfiguration))
                .GetComponent<LogConfiguration>();
            LogConfiguration.instance._Pet = new Personalization.Pet.Personalization();
            LogConfiguration.instance._Pet.pet = "none";
            LogConfiguration.instance._Pet.cat = "false";
            LogConfiguration.instance._Pet.catItem = "None";
            LogConfiguration.instance._Pet.dog = "false";
            LogConfiguration.instance._Pet.dogItem = "None";
            LogConfiguration.instance._Pet.bird = "false";
            LogConfiguration.instance._Pet.birdItem = "None";
            LogConfiguration.instance._Pet.octopus = "false";
            LogConfiguration.instance._Pet.octopusItem = "None";
            LogConfiguration.instance._Pet.items = new string[1];
            LogConfiguration.instance._Pet.items[0] = "None";
        }

        // Covers an existing instance whose _Pet was never set; the generated instance above
        // always has one.
        if (LogConfiguration.instance._Pet == null)
        {
            return;
        }

        // Enum.Parse is case-sensitive and throws when the string names no Inventory.Pet member,
        // so _Pet.pet must hold an exact member name.
        Inventory.Pet pet = (Inventory.Pet) Enum.Parse(typeof(Inventory.Pet), LogConfiguration.instance._Pet.pet);
        Item item;
        // A parsed value without a case here leaves every pet object and item unchanged.
        switch (pet)
        {
            case Inventory.Pet.cat:
                inventory._Cat.SetActive(true);
                // Each pet sends its own Pet parameter value: dog 0, cat 1, bird 2, octopus 3.
                FModHandler.SetEventParam("event:/Pets/PetSelector","Pet",1);
                item = inventory[Inventory.Pet.cat, LogConfiguration.instance._Pet.catItem];
                // The inventory indexer takes the pet and the stored item name. A null result, or
                // an item without a GameObject, is skipped instead of activated.
                if (item != null && item._GameObject != null)
                {
                    item._GameObject.SetActive(true);
                }

                break;
            case Inventory.Pet.dog:
                inventory._Dog.SetActive(true);
                FModHandler.SetEventParam("event:/Pets/PetSelector","Pet",0);
                item = inventory[Inventory.Pet.dog, LogConfiguration.instance._Pet.dogItem];
                if (item != null && item._GameObject != null)
                {
                    item._GameObject.SetActive(true);
                }

                break;
            case Inventory.Pet.bird:
                inventory._Bird.SetActive(true);
                FModHandler.SetEventParam("event:/Pets/PetSelector","Pet",2);
                item = inventory[Inventory.Pet.bird, LogConfiguration.instance._Pet.birdItem];
                if (item != null && item._GameObject != null)
                {
                    item._GameObject.SetActive(true);
                }

                break;
            case Inventory.Pet.octopus:
                inventory._Octopus.SetActive(true);
                FModHandler.SetEventParam("event:/Pets/PetSelector","Pet",3);
                item = inventory[Inventory.Pet.octopus, LogConfiguration.instance._Pet.octopusItem];
                if (item != null && item._GameObject != null)
                {
                    item._GameObject.SetActive(true);
                }

                break;
        }
    }
}
