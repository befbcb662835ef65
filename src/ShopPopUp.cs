/*
 * Runs the shop popup: tab buttons switch between the personalization, pets, crafting and gifts
 * panels, and each item button shows whether it is owned or still for sale. Start works out the
 * player's character type, shows the matching personalization page, and marks owned clothing from
 * FlatInventory and owned pets and pet items from LogConfiguration. Clicking an item calls
 * OpenPurchased or OpenGiftPurchase. These store the clicked UI object in the button field and
 * copy its image and price into a panel, so an Open call must come before Purchase or
 * FriendPurchase, which read that field and that price text. Purchases only run when the loaded
 * Configuration uses web saving. ExitController holds each panel's close method while the panel is
 * open, and the static friendName keeps the chosen gift recipient between openings until
 * ClosePurchase or Close clears it.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using Attributes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using Newtonsoft.Json;

using City;
using Banners;
using Personalization;
using Shop;
using PetBehaviours;
using UIManager = City.UIManager;

/// <summary>
/// Item kinds reach OpenPurchased and OpenGiftPurchase as plain ints from UI click events, and the
/// cast depends on declaration order: standar is 0, pet 1 and chest 2. Reordering the members
/// changes what every wired button means.
/// </summary>
public enum PurchaseType
{
    /// <summary>
    /// Regular item button: child 0 holds the item sprite and child 2 the price text.
    /// </summary>
    standar,
    /// <summary>
    /// Pet button, laid out with the sprite at child 1 and the price at child 3. OpenGiftPurchase
    /// has no case for this value.
    /// </summary>
    pet,
    /// <summary>
    /// Chest button: the panel shows the fixed chestSprite, and the price comes from child 2 of the
    /// button.
    /// </summary>
    chest
}

/// <summary>
/// Attach to the shop popup root. Every Inspector reference below must be assigned, because the
/// methods use them without null checks and rely on fixed child orders inside each referenced
/// hierarchy.
/// </summary>
public class ShopPopUp : MonoBehaviour
{

    /// <summary>
    /// Highlight moved under whichever tab button is selected. The tab methods reparent it and copy
    /// that button's width into it.
    /// </summary>
    [Foldout("Components")]
    [SerializeField] private RectTransform selector = default;

    [Foldout("Components/Main")]
    [SerializeField] private Button mainBtn = default;
    [Foldout("Components/Main")]
    [SerializeField] private GameObject main = default;

    [Foldout("Components/Personalization")]
    [SerializeField] private Button personalizationBtn = default;
    [Foldout("Components/Personalization")]
    [SerializeField] private GameObject personalization = default;
    /// <summary>
    /// Each of these containers holds item buttons. Child 0 of a button holds the Image whose
    /// sprite name is matched against inventory entries, and children 1 to 3 are toggled to show
    /// the owned state.
    /// </summary>
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyHairs = default;
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyHats = default;
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyShirts = default;
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyPants = default;
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyShoes = default;
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private RectTransform boyAccessories = default;
    /// <summary>
    /// Scrollbars that ForceTheSlider pins to 1 for the page of the player's character type.
    /// robotlSlider is the one used for the robot page.
    /// </summary>
    [Foldout("Components/Personalization/Boy")]
    [SerializeField] private Scrollbar boySlider = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlHairs = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlHats = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlShirts = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlPants = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlShoes = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private RectTransform girlAccessories = default;
    [Foldout("Components/Personalization/Girl")]
    [SerializeField] private Scrollbar girlSlider = default;
    /// <summary>
    /// Robot pages reuse inventory categories: SetPersonalizationItems looks up hats among hats,
    /// bags among shirt entries, armor among pant entries and accessories among accessories.
    /// </summary>
    [Foldout("Components/Personalization/Robot")]
    [SerializeField] private RectTransform robotHats = default;
    [Foldout("Components/Personalization/Robot")]
    [SerializeField] private RectTransform robotBags = default;
    [Foldout("Components/Personalization/Robot")]
    [SerializeField] private RectTransform robotArmor = default;
    [Foldout("Components/Personalization/Robot")]
    [SerializeField] private RectTransform robotAccessories = default;
    [Foldout("Components/Personalization/Robot")]
    [SerializeField] private Scrollbar robotlSlider = default;

    [Foldout("Components/Pets")]
    [SerializeField] private Button petsBtn = default;
    [Foldout("Components/Pets")]
    [SerializeField] private GameObject pets = default;
    /// <summary>
    /// Pet option buttons in the fixed order cat, dog, bird, octopus. SetPets addresses them by
    /// child index 0 to 3 and toggles their children 2 to 4.
    /// </summary>
    [Foldout("Components/Pets")]
    [SerializeField] private RectTransform options = default;
    /// <summary>
    /// Pet item buttons, matched by the sprite name on their child 0 against the saved pet items
    /// list.
    /// </summary>
    [Foldout("Components/Pets")]
    [SerializeField] private RectTransform petsItems = default;

    [Foldout("Components/Crafting")]
    [SerializeField] private Button craftingBtn = default;
    [Foldout("Components/Crafting")]
    [SerializeField] private GameObject crafting = default;
    /// <summary>
    /// Set to 1 on every frame of ForceTheSlider, whatever the character type.
    /// </summary>
    [Foldout("Components/Crafting")]
    [SerializeField] private Scrollbar craftSlider = default;

    [Foldout("Components/Gifts")]
    [SerializeField] private Button giftsBtn = default;
    [Foldout("Components/Gifts")]
    [SerializeField] private GameObject gifts = default;

    /// <summary>
    /// Panel for buying an item for oneself. While it is open, additionalBackground is inserted
    /// just below it in the same parent.
    /// </summary>
    [Foldout("Components/Purchase")]
    [SerializeField] private GameObject purchasePanel = default;
    [Foldout("Components/Purchase")]
    [SerializeField] private Image itemImg = default;
    [Foldout("Components/Purchase")]
    [SerializeField] private TMP_Text currentTxt = default;
    /// <summary>
    /// Holds the price text copied from the clicked item. Purchase parses it with int.Parse again
    /// inside its callbacks, so it must contain only an integer and must not change while a request
    /// is pending.
    /// </summary>
    [Foldout("Components/Purchase")]
    [SerializeField] private TMP_Text valuetTxt = default;
    [Foldout("Components/Purchase")]
    [SerializeField] private TMP_Text totalTxt = default;
    [Foldout("Components/Purchase")]
    [SerializeField] private Button purchaseBtn = default;
    /// <summary>
    /// Image shown for chest purchases, because chest buttons carry no item image at a fixed child.
    /// </summary>
    [Foldout("Components/Purchase")]
    [SerializeField] private Sprite chestSprite = default;

    [Foldout("Components/Close")]
    [SerializeField] private Button closeBtn = default;
    [Foldout("Components/ Money information")]
    [SerializeField] private TMP_Text moneyTxt = default;

    /// <summary>
    /// Static, so it is shared by every ShopPopUp instance. A friend entry's onSelect handler sets
    /// it, GetFriends uses it to reselect that entry after a rebuild, and ClosePurchase and Close
    /// reset it to empty; CloseFriendPurchase does not.
    /// </summary>
    public static string friendName = "";
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private GameObject friendsPurchasePanel = default;
    /// <summary>
    /// Container of instantiated friend entries. Each entry's GameObject name is the friend's id,
    /// child 0 is its selection marker, and child 1 is its name text.
    /// </summary>
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private RectTransform friends = default;
    /// <summary>
    /// Template cloned once per accepted friend. It must carry a FriendOption component and the
    /// child layout described for the container above.
    /// </summary>
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private GameObject friend = default;
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private Image friendItemImg = default;
    /// <summary>
    /// Price text for the gift panel, parsed by FriendPurchase with int.Parse.
    /// </summary>
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private TMP_Text friendValuetTxt = default;
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private Button friendPurchaseBtn = default;
    [Foldout("Components/Friend Purchase")]
    [SerializeField] private Button friendcloseBtn = default;
    /// <summary>
    /// Used after a gift request succeeds, to notify the receiving friend by display name.
    /// </summary>
    [Foldout("Components/Sender")]
    [SerializeField] private Chat chat;

    /// <summary>
    /// The UI object that was selected when a purchase panel opened. Purchase and FriendPurchase
    /// read its item components, so it stays null until OpenPurchased or OpenGiftPurchase runs.
    /// </summary>
    private GameObject button;

    /// <summary>
    /// Scene pet. When the first pet is bought, the Follow component on its child 4 is set and the
    /// pet is reloaded.
    /// </summary>
    [Foldout("Pet")]
    [SerializeField] private Pet pet;

    /// <summary>
    /// Backdrop lent to the purchase panel: OpenPurchased moves it next to the panel, and
    /// ClosePurchase puts it back inside the panel, hidden.
    /// </summary>
    [Foldout("ToBuild")]
    [SerializeField] private RectTransform additionalBackground;
    [Foldout("ToBuild")]
    [SerializeField] private Scrollbar boyScrollBar;
    [Foldout("ToBuild")]
    [SerializeField] private Scrollbar girlScrollBar;
    [Foldout("ToBuild")]
    [SerializeField] private Scrollbar robotScrollBar;

    /// <summary>
    /// Shows the current coin balance, chooses the personalization page for the player's character
    /// type, then marks owned items and pets.
    /// </summary>
    private void Start()
    {
        moneyTxt.text = Money.Pinstance.Pmoney.ToString();

        // Boy is the default. The player's character is looked up only in the two scenes checked
        // by name, so in any other scene the boy page is shown.
        Character.Type type = Character.Type.boy;
        if (SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2")
        {
            // FindObjectsOfType returns only active objects across the loaded scenes. The first
            // one named Main Player decides the type, and one whose type is boy leaves the default
            // as it is.
            Character[] characters = FindObjectsOfType<Character>();
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i].gameObject.name == "Main Player")
                {
                    if (characters[i].Ptype != Character.Type.boy)
                    {
                        type = characters[i].Ptype;
                    }

                    break;
                }
            }
        }

        // The pages under personalization are ordered boy, girl, robot as children 0, 1 and 2.
        // Only the matching page is switched on here; the others keep whatever active state they
        // have in the scene.
        switch (type)
        {
            case Character.Type.boy:
                personalization.GetComponent<RectTransform>().GetChild(0).gameObject.SetActive(true);
                break;
            case Character.Type.girl:
                personalization.GetComponent<RectTransform>().GetChild(1).gameObject.SetActive(true);
                break;
            case Character.Type.robot:
                personalization.GetComponent<RectTransform>().GetChild(2).gameObject.SetActive(true);
                break;
            default:
                break;
        }

        // SetPets also creates LogConfiguration.instance when it is missing. Purchase and
        // GetFriends read that instance later.
        SetPersonalizationItems(type);
        SetPets();
    }

    /// <summary>
    /// Marks already owned clothing on the page for the given type. For each item button it scans
    /// one inventory category by index for an entry whose sprite name equals the name of the sprite
    /// on the button's child 0. At the first match it stops; if that entry is obtained, it disables
    /// the button, hides children 1 and 2 and shows child 3. Buttons are never switched back, so
    /// calling it again after a purchase only adds new owned marks. Work grows as buttons times
    /// entries in each category.
    /// </summary>
    public void SetPersonalizationItems(Character.Type type)
    {
        switch (type)
        {
            case Character.Type.boy:
                for (int i = 0; i < boyHairs.childCount; i++)
                {
                    // A button whose child 0 has no sprite throws when its name is read. A button
                    // with no entry of the same sprite name keeps its for-sale state.
                    RectTransform hair = boyHairs.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Hairs(); j++)
                    {
                        // Example: if a button's sprite has the same name as entry 3 of the hair
                        // list, the button is marked owned only when entry 3 is obtained, and
                        // entries after 3 are never checked.
                        if (hair.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.hair, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.hair, j].obtained)
                            {
                                hair.gameObject.GetComponent<Button>().interactable = false;
                                hair.GetChild(1).gameObject.SetActive(false);
                                hair.GetChild(2).gameObject.SetActive(false);
                                hair.GetChild(3).gameObject.SetActive(true);
                            }

                            // The search stops at the first name match even when that entry is not
                            // owned, so a later entry with the same sprite name is never
                            // consulted.
                            break;
                        }
                    }
                }

                // Same matching as for hairs, using the hat category and its count.
                for (int i = 0; i < boyHats.childCount; i++)
                {
                    RectTransform hat = boyHats.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Hats(); j++)
                    {
                        if (hat.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.hat, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.hat, j].obtained)
                            {
                                hat.gameObject.GetComponent<Button>().interactable = false;
                                hat.GetChild(1).gameObject.SetActive(false);
                                hat.GetChild(2).gameObject.SetActive(false);
                                hat.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Shirts are matched against the shirt category.
                for (int i = 0; i < boyShirts.childCount; i++)
                {
                    RectTransform shirt = boyShirts.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Shirts(); j++)
                    {
                        if (shirt.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j].obtained)
                            {
                                shirt.gameObject.GetComponent<Button>().interactable = false;
                                shirt.GetChild(1).gameObject.SetActive(false);
                                shirt.GetChild(2).gameObject.SetActive(false);
                                shirt.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Pants are matched against the pant category.
                for (int i = 0; i < boyPants.childCount; i++)
                {
                    RectTransform pant = boyPants.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Pants(); j++)
                    {
                        if (pant.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.pant, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.pant, j].obtained)
                            {
                                pant.gameObject.GetComponent<Button>().interactable = false;
                                pant.GetChild(1).gameObject.SetActive(false);
                                pant.GetChild(2).gameObject.SetActive(false);
                                pant.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Shoes are matched against the shoes category.
                for (int i = 0; i < boyShoes.childCount; i++)
                {
                    RectTransform shoes = boyShoes.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Shoes(); j++)
                    {
                        if (shoes.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.shoes, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.shoes, j].obtained)
                            {
                                shoes.gameObject.GetComponent<Button>().interactable = false;
                                shoes.GetChild(1).gameObject.SetActive(false);
                                shoes.GetChild(2).gameObject.SetActive(false);
                                shoes.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Accessories are matched against the accessorie category.
                for (int i = 0; i < boyAccessories.childCount; i++)
                {
                    RectTransform accessory = boyAccessories.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Accessories(); j++)
                    {
                        if (accessory.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j].obtained)
                            {
                                accessory.gameObject.GetComponent<Button>().interactable = false;
                                accessory.GetChild(1).gameObject.SetActive(false);
                                accessory.GetChild(2).gameObject.SetActive(false);
                                accessory.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                break;
            // Same six categories and rules as the boy branch, applied to the girl containers.
            case Character.Type.girl:
                for (int i = 0; i < girlHairs.childCount; i++)
                {
                    RectTransform hair = girlHairs.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Hairs(); j++)
                    {
                        if (hair.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.hair, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.hair, j].obtained)
                            {
                                hair.gameObject.GetComponent<Button>().interactable = false;
                                hair.GetChild(1).gameObject.SetActive(false);
                                hair.GetChild(2).gameObject.SetActive(false);
                                hair.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                for (int i = 0; i < girlHats.childCount; i++)
                {
                    RectTransform hat = girlHats.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Hats(); j++)
                    {
                        if (hat.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.hat, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.hat, j].obtained)
                            {
                                hat.gameObject.GetComponent<Button>().interactable = false;
                                hat.GetChild(1).gameObject.SetActive(false);
                                hat.GetChild(2).gameObject.SetActive(false);
                                hat.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                for (int i = 0; i < girlShirts.childCount; i++)
                {
                    RectTransform shirt = girlShirts.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Shirts(); j++)
                    {
                        if (shirt.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j].obtained)
                            {
                                shirt.gameObject.GetComponent<Button>().interactable = false;
                                shirt.GetChild(1).gameObject.SetActive(false);
                                shirt.GetChild(2).gameObject.SetActive(false);
                                shirt.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                for (int i = 0; i < girlPants.childCount; i++)
                {
                    RectTransform pant = girlPants.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Pants(); j++)
                    {
                        if (pant.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.pant, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.pant, j].obtained)
                            {
                                pant.gameObject.GetComponent<Button>().interactable = false;
                                pant.GetChild(1).gameObject.SetActive(false);
                                pant.GetChild(2).gameObject.SetActive(false);
                                pant.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                for (int i = 0; i < girlShoes.childCount; i++)
                {
                    RectTransform shoes = girlShoes.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Shoes(); j++)
                    {
                        if (shoes.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.shoes, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.shoes, j].obtained)
                            {
                                shoes.gameObject.GetComponent<Button>().interactable = false;
                                shoes.GetChild(1).gameObject.SetActive(false);
                                shoes.GetChild(2).gameObject.SetActive(false);
                                shoes.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                for (int i = 0; i < girlAccessories.childCount; i++)
                {
                    RectTransform accessory = girlAccessories.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Accessories(); j++)
                    {
                        if (accessory.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j].obtained)
                            {
                                accessory.gameObject.GetComponent<Button>().interactable = false;
                                accessory.GetChild(1).gameObject.SetActive(false);
                                accessory.GetChild(2).gameObject.SetActive(false);
                                accessory.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                break;
            // The default branch covers robot and any other type value, so any type that is
            // neither boy nor girl gets the robot page marks.
            default:
                for (int i = 0; i < robotHats.childCount; i++)
                {
                    RectTransform hat = robotHats.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Hats(); j++)
                    {
                        if (hat.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.hat, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.hat, j].obtained)
                            {
                                hat.gameObject.GetComponent<Button>().interactable = false;
                                hat.GetChild(1).gameObject.SetActive(false);
                                hat.GetChild(2).gameObject.SetActive(false);
                                hat.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Robot bags are looked up in the shirt category, so a bag's sprite must share its
                // name with a shirt entry to be marked.
                for (int i = 0; i < robotBags.childCount; i++)
                {
                    RectTransform bag = robotBags.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Shirts(); j++)
                    {
                        if (bag.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.shirt, j].obtained)
                            {
                                bag.gameObject.GetComponent<Button>().interactable = false;
                                bag.GetChild(1).gameObject.SetActive(false);
                                bag.GetChild(2).gameObject.SetActive(false);
                                bag.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Robot armor is looked up in the pant category under the same name rule.
                for (int i = 0; i < robotArmor.childCount; i++)
                {
                    RectTransform armor = robotArmor.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Pants(); j++)
                    {
                        if (armor.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.pant, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.pant, j].obtained)
                            {
                                armor.gameObject.GetComponent<Button>().interactable = false;
                                armor.GetChild(1).gameObject.SetActive(false);
                                armor.GetChild(2).gameObject.SetActive(false);
                                armor.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                // Robot accessories use the accessorie category, like the other pages.
                for (int i = 0; i < robotAccessories.childCount; i++)
                {
                    RectTransform accessory = robotAccessories.GetChild(i).gameObject.GetComponent<RectTransform>();
                    for (int j = 0; j < FlatInventory.instance.Accessories(); j++)
                    {
                        if (accessory.GetChild(0).gameObject.GetComponent<Image>().sprite.name == FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j]._sprite.name)
                        {
                            if (FlatInventory.instance[global::Personalization.Inventory.Type.accessorie, j].obtained)
                            {
                                accessory.gameObject.GetComponent<Button>().interactable = false;
                                accessory.GetChild(1).gameObject.SetActive(false);
                                accessory.GetChild(2).gameObject.SetActive(false);
                                accessory.GetChild(3).gameObject.SetActive(true);
                            }

                            break;
                        }
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Marks owned pets and pet items using LogConfiguration.instance._Pet, creating a
    /// LogConfiguration object first if none exists. Ownership flags are strings, and only the
    /// exact text "true" counts; any other value leaves that option as it is. Like
    /// SetPersonalizationItems, it only ever marks items as owned and never reverses a mark.
    /// </summary>
    public void SetPets()
    {
        // On first use, creates a holder with no active pet, every pet flag set to "false" and an
        // items list holding only "None". The checks below then find no owned pets.
        if (LogConfiguration.instance == null)
        {
            LogConfiguration.instance = new GameObject("Log Configuration", typeof(LogConfiguration)).GetComponent<LogConfiguration>();
            LogConfiguration.instance._Pet = new Personalization.Pet.Personalization
            {
                pet = "none",

                cat = "false",
                catItem = "None",

                dog = "false",
                dogItem = "None",

                bird = "false",
                birdItem = "None",

                octopus = "false",
                octopusItem = "None",

                items = new string[] { "None" }
            };
        }

        // An existing instance may still have no _Pet record; in that case nothing is marked.
        if (LogConfiguration.instance._Pet != null)
        {
            // For an owned pet, the option button stops responding, its children 2 and 3 are
            // hidden and child 4 is shown. The same pattern repeats for indexes 1 to 3.
            if (LogConfiguration.instance._Pet.cat == "true")
            {
                options.GetChild(0).gameObject.GetComponent<Button>().interactable = false;

                options.GetChild(0).GetChild(2).gameObject.SetActive(false);
                options.GetChild(0).GetChild(3).gameObject.SetActive(false);
                options.GetChild(0).GetChild(4).gameObject.SetActive(true);
            }

            if (LogConfiguration.instance._Pet.dog == "true")
            {
                options.GetChild(1).gameObject.GetComponent<Button>().interactable = false;

                options.GetChild(1).GetChild(2).gameObject.SetActive(false);
                options.GetChild(1).GetChild(3).gameObject.SetActive(false);
                options.GetChild(1).GetChild(4).gameObject.SetActive(true);
            }

            if (LogConfiguration.instance._Pet.bird == "true")
            {
                options.GetChild(2).gameObject.GetComponent<Button>().interactable = false;

                options.GetChild(2).GetChild(2).gameObject.SetActive(false);
                options.GetChild(2).GetChild(3).gameObject.SetActive(false);
                options.GetChild(2).GetChild(4).gameObject.SetActive(true);
            }

            if (LogConfiguration.instance._Pet.octopus == "true")
            {
                options.GetChild(3).GetComponent<Button>().interactable = false;

                options.GetChild(3).GetChild(2).gameObject.SetActive(false);
                options.GetChild(3).GetChild(3).gameObject.SetActive(false);
                options.GetChild(3).GetChild(4).gameObject.SetActive(true);
            }

            // Each pet item button is compared by its child 0 sprite name against every string in
            // items, and the first match marks it owned. Purchase appends the buying object's name
            // to items, so that name must equal the sprite name for the mark to appear.
            for (int i = 0; i < petsItems.childCount; i++)
            {
                RectTransform hat = petsItems.GetChild(i).gameObject.GetComponent<RectTransform>();
                for (int j = 0; j < LogConfiguration.instance._Pet.items.Length; j++)
                {
                    if (hat.GetChild(0).gameObject.GetComponent<Image>().sprite.name == LogConfiguration.instance._Pet.items[j])
                    {
                        hat.gameObject.GetComponent<Button>().interactable = false;
                        hat.GetChild(1).gameObject.SetActive(false);
                        hat.GetChild(2).gameObject.SetActive(false);
                        hat.GetChild(3).gameObject.SetActive(true);

                        break;
                    }
                }
            }
        }
    }

    public void Main()
    {
    }

    /// <summary>
    /// Selects the personalization tab. A non-interactable tab button marks the open tab, so each
    /// tab method disables its own button, re-enables any other disabled tab and hides that tab's
    /// panel, then shows its own panel.
    /// </summary>
    public void Personalization()
    {
        // SetParent keeps the world position by default, so the anchoredPosition assigned next is
        // what places the selector at (195, 140) relative to the new button.
        selector.SetParent(personalizationBtn.gameObject.GetComponent<RectTransform>());
        selector.anchoredPosition = new Vector2(195, 140);
        // The selector takes the button's width and keeps its own height. Example: a button 300
        // wide makes the selector 300 wide.
        selector.sizeDelta = new Vector2(personalizationBtn.gameObject.GetComponent<RectTransform>().sizeDelta.x, selector.sizeDelta.y);
        personalizationBtn.interactable = false;
        if (!petsBtn.interactable)
        {
            petsBtn.interactable = true;
            pets.SetActive(false);
        }
        if (!craftingBtn.interactable)
        {
            craftingBtn.interactable = true;
            crafting.SetActive(false);
        }
        if (!giftsBtn.interactable)
        {
            giftsBtn.interactable = true;
            gifts.SetActive(false);
        }
        personalization.SetActive(true);
    }

    /// <summary>
    /// Coroutine that repeats the character-type lookup from Start. Then, for a quarter of a
    /// second, it pins that page's scrollbar and the crafting scrollbar to 1 on every frame. It
    /// must be started with StartCoroutine to run.
    /// </summary>
    public IEnumerator ForceTheSlider()
    {
        Character.Type type = Character.Type.boy;
        if (SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2")
        {
            Character[] characters = FindObjectsOfType<Character>();
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i].gameObject.name == "Main Player")
                {
                    if (characters[i].Ptype != Character.Type.boy)
                    {
                        type = characters[i].Ptype;
                    }

                    break;
                }
            }
        }

        // Unscaled time keeps the window at 0.25 real seconds even when Time.timeScale is 0 or
        // changed. Example: started at 10.0, it loops frame by frame until time passes 10.25.
        float ellapsed = Time.unscaledTime;
        while (Time.unscaledTime <= ellapsed + 0.25f)
        {
            // The value is written on every frame rather than once, so it stays at 1 for the whole
            // window even if the scroll view changes it during those frames. No case handles other
            // type values, so for them only craftSlider is set.
            switch (type)
            {
                case Character.Type.boy:
                    boySlider.value = 1;
                    break;
                case Character.Type.girl:
                    girlSlider.value = 1;
                    break;
                case Character.Type.robot:
                    robotlSlider.value = 1;
                    break;
            }

            craftSlider.value = 1;

            // Waits one frame before the time check runs again.
            yield return null;
        }
    }

    /// <summary>
    /// Same switching pattern as Personalization, opening the pets panel.
    /// </summary>
    public void Pets()
    {
        selector.SetParent(petsBtn.gameObject.GetComponent<RectTransform>());
        selector.anchoredPosition = new Vector2(195, 140);
        selector.sizeDelta = new Vector2(petsBtn.gameObject.GetComponent<RectTransform>().sizeDelta.x, selector.sizeDelta.y);
        petsBtn.interactable = false;
        if (!personalizationBtn.interactable)
        {
            personalizationBtn.interactable = true;
            personalization.SetActive(false);
        }
        if (!craftingBtn.interactable)
        {
            craftingBtn.interactable = true;
            crafting.SetActive(false);
        }
        if (!giftsBtn.interactable)
        {
            giftsBtn.interactable = true;
            gifts.SetActive(false);
        }
        pets.SetActive(true);
    }

    /// <summary>
    /// Same switching pattern, opening the crafting panel.
    /// </summary>
    public void Crafting()
    {
        selector.SetParent(craftingBtn.gameObject.GetComponent<RectTransform>());
        selector.anchoredPosition = new Vector2(195, 140);
        selector.sizeDelta = new Vector2(craftingBtn.gameObject.GetComponent<RectTransform>().sizeDelta.x, selector.sizeDelta.y);
        craftingBtn.interactable = false;
        if (!personalizationBtn.interactable)
        {
            personalizationBtn.interactable = true;
            personalization.SetActive(false);
        }
        if (!petsBtn.interactable)
        {
            petsBtn.interactable = true;
            pets.SetActive(false);
        }
        if (!giftsBtn.interactable)
        {
            giftsBtn.interactable = true;
            gifts.SetActive(false);
        }
        crafting.SetActive(true);
    }

    /// <summary>
    /// Same switching pattern, opening the gifts panel.
    /// </summary>
    public void Gifts()
    {
        selector.SetParent(giftsBtn.gameObject.GetComponent<RectTransform>());
        selector.anchoredPosition = new Vector2(195, 140);
        selector.sizeDelta = new Vector2(giftsBtn.gameObject.GetComponent<RectTransform>().sizeDelta.x, selector.sizeDelta.y);
        giftsBtn.interactable = false;
        if (!personalizationBtn.interactable)
        {
            personalizationBtn.interactable = true;
            personalization.SetActive(false);
        }
        if (!petsBtn.interactable)
        {
            petsBtn.interactable = true;
            pets.SetActive(false);
        }
        if (!craftingBtn.interactable)
        {
            craftingBtn.interactable = true;
            crafting.SetActive(false);
        }
        gifts.SetActive(true);
    }

    /// <summary>
    /// Fills and opens the own-purchase panel from the UI object the EventSystem has selected,
    /// which is the clicked item button when this is called from its onClick. The EventSystem must
    /// have a selected object when this runs.
    /// </summary>
    public void OpenPurchased(int type)
    {
        // Moving the background under the panel's parent and giving it the panel's sibling index
        // pushes the panel one place later, so the background draws just behind it. Example: with
        // the panel at index 4, the background takes index 4 and the panel moves to 5.
        additionalBackground.SetParent(purchasePanel.GetComponent<RectTransform>().parent);
        additionalBackground.SetSiblingIndex(purchasePanel.GetComponent<RectTransform>().GetSiblingIndex());
        additionalBackground.gameObject.SetActive(true);

        // Stored for Purchase, which works out the item kind from the components on this object.
        button = EventSystem.current.currentSelectedGameObject;
        RectTransform buttonParent = button.GetComponent<RectTransform>();

        switch ((PurchaseType)type)
        {
            case PurchaseType.standar:
                itemImg.sprite = buttonParent.GetChild(0).gameObject.GetComponent<Image>().sprite;
                valuetTxt.text = buttonParent.GetChild(2).gameObject.GetComponent<TMP_Text>().text;
                // The price text is parsed as an int, so non-digit text throws FormatException.
                // The price shows red when the balance minus the price is below zero: a balance of
                // 40 and a price of 50 give -10, red; 50 and 50 give 0, white.
                if (Money.Pinstance.Pmoney - int.Parse(valuetTxt.text) >= 0) valuetTxt.color = Color.white;
                else valuetTxt.color = Color.red;
                break;
            case PurchaseType.pet:
                itemImg.sprite = buttonParent.GetChild(1).gameObject.GetComponent<Image>().sprite;
                valuetTxt.text = buttonParent.GetChild(3).gameObject.GetComponent<TMP_Text>().text;
                if (Money.Pinstance.Pmoney - int.Parse(valuetTxt.text) >= 0) valuetTxt.color = Color.white;
                else valuetTxt.color = Color.red;
                break;
            case PurchaseType.chest:
                itemImg.sprite = chestSprite;
                valuetTxt.text = buttonParent.GetChild(2).gameObject.GetComponent<TMP_Text>().text;
                if (Money.Pinstance.Pmoney - int.Parse(valuetTxt.text) >= 0) valuetTxt.color = Color.white;
                else valuetTxt.color = Color.red;
                break;
        }

        purchasePanel.SetActive(true);

        // Registers ClosePurchase with ExitController. ClosePurchase removes it again, so the two
        // calls must stay paired.
        ExitController.AddAction(ClosePurchase);
    }

    /// <summary>
    /// Fills the gift panel from the selected item button the same way OpenPurchased does, but
    /// leaves the additional background where it is.
    /// </summary>
    public void OpenGiftPurchase(int type)
    {
        button = EventSystem.current.currentSelectedGameObject;
        RectTransform buttonParent = button.GetComponent<RectTransform>();

        // Only standar and chest are handled here. Any other value leaves the image and price from
        // the previous opening.
        switch ((PurchaseType)type)
        {
            case PurchaseType.standar:
                friendItemImg.sprite = buttonParent.GetChild(0).gameObject.GetComponent<Image>().sprite;
                friendValuetTxt.text = buttonParent.GetChild(2).gameObject.GetComponent<TMP_Text>().text;
                if (Money.Pinstance.Pmoney - int.Parse(friendValuetTxt.text) >= 0) friendValuetTxt.color = Color.white;
                else friendValuetTxt.color = Color.red;
                break;
            case PurchaseType.chest:
                friendItemImg.sprite = chestSprite;
                friendValuetTxt.text = buttonParent.GetChild(2).gameObject.GetComponent<TMP_Text>().text;
                if (Money.Pinstance.Pmoney - int.Parse(friendValuetTxt.text) >= 0) friendValuetTxt.color = Color.white;
                else friendValuetTxt.color = Color.red;
                break;
        }

        // Configuration is loaded from Resources on each call. Only in web save mode is the friend
        // list rebuilt; otherwise the panel opens with whatever entries it already holds.
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            GetFriends();

        friendsPurchasePanel.SetActive(true);

        // Paired with the RemoveAction call in CloseFriendPurchase.
        ExitController.AddAction(CloseFriendPurchase);
    }

    /// <summary>
    /// Rebuilds the friend list from the server. It destroys the old entries, sends a GET for
    /// myfriends with the access token header, and in the success callback creates one entry per
    /// accepted friend, then reselects the entry whose name equals friendName. Failures are only
    /// logged.
    /// </summary>
    public void GetFriends()
    {
        // Children are collected into an array first, then destroyed. Destroy takes effect at the
        // end of the frame, so the old entries remain children until then.
        GameObject[] friendsToDelete = new GameObject[friends.childCount];

        for (int i = 0; i < friends.childCount; i++)
            friendsToDelete[i] = friends.GetChild(i).gameObject;

        for (int i = 0; i < friendsToDelete.Length; i++)
            Destroy(friendsToDelete[i]);

        // The collection initializer calls Add with a single "name:value" string, which gives an
        // access-token header. The token comes from LogConfiguration.instance, which must already
        // exist.
        WebHeaderCollection headerCollection = new WebHeaderCollection
        {
            "access-token:" + LogConfiguration.instance.Ptoken
        };

        Rest._Instance.GET("myfriends", (object obj) =>
        {
            Dictionary<string, string> data = Rest.ToDicitionary((string)obj);
            // A body of two characters or fewer, such as "[]", is treated as no friends, and no
            // entries are built.
            if (data["body"].Length > 2)
            {
                List<string> friendsList = Rest.ToList(data["body"]);

                for (int i = 0; i < friendsList.Count; i++)
                {
                    // Only entries whose accepted field is not the text "false" are shown. An
                    // entry without an accepted key makes the dictionary lookup throw
                    // KeyNotFoundException.
                    if (Rest.ToDicitionary(friendsList[i])["accepted"] != "false")
                    {
                        // The friend's own record is the first element of the list stored under
                        // id. Its _id becomes the entry's GameObject name, which FriendPurchase
                        // later sends as iduser.
                        Dictionary<string, string> friendData = Rest.ToDicitionary(Rest.ToList(Rest.ToDicitionary(friendsList[i])["id"])[0]);
                        GameObject friend = Instantiate(this.friend, friends);
                        friend.gameObject.name = friendData["_id"];

                        Dictionary<string, string> personalizationData = Rest.ToDicitionary(friendData["personalization"]);

                        // The name shown on child 1 comes from the name field of the friend's
                        // personalization record, and it is also the key that onSelect and
                        // friendName compare.
                        friend.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = personalizationData["name"];
                        // When this entry is chosen, the first other entry with an active marker
                        // and a different name has its marker switched off, and friendName takes
                        // this entry's name.
                        friend.GetComponent<FriendOption>().onSelect = () =>
                        {
                            for (int j = 0; j < friends.childCount; j++)
                            {
                                if (friends.GetChild(j).GetChild(0).gameObject.activeSelf && friends.GetChild(j).GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text != friend.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text)
                                {
                                    friends.GetChild(j).GetChild(0).gameObject.SetActive(false);
                                    break;
                                }
                            }

                            friendName = friend.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text;
                        };

                        // The container height is the entry height times the number of listed
                        // friends. Example: 3 listed friends with rows 80 high give 240.
                        friends.sizeDelta = new Vector2(friends.sizeDelta.x, friend.GetComponent<RectTransform>().sizeDelta.y * friendsList.Count);
                    }
                }
            }

            // Passing null event data simulates a press, so the stored choice is selected again
            // after the list is rebuilt.
            if (friendName != null && friendName != "")
            {
                for (int i = 0; i < friends.childCount; i++)
                {
                    if (friends.GetChild(i).GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text == friendName)
                    {
                        friends.GetChild(i).GetComponent<FriendOption>().OnPointerDown(null);
                        break;
                    }
                }
            }

        }, (object obj) =>
        {
            Debug.Log("Get friend error: " + (string)obj);
        }, headerCollection, 100);
    }

    /// <summary>
    /// Buys the item behind the stored button for the player, only in web save mode. The item kind
    /// is chosen by the component found on that object, checked in the order personalization,
    /// craft, pet, pet item; the first match handles the purchase and returns. Coins are deducted
    /// only inside the save or request callback, and that callback also restores the buttons and
    /// closes the panel.
    /// </summary>
    public void Purchase()
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            // The remainder must be strictly positive: a balance of 100 with a price of 100 leaves
            // 0 and gets the not-enough-coins banner, while 101 is accepted.
            if (Money.Pinstance.Pmoney - int.Parse(valuetTxt.text) > 0)
            {
                // Both buttons stay disabled until a callback re-enables them, so the panel cannot
                // be closed or confirmed again while a save is pending.
                purchaseBtn.interactable = false;
                closeBtn.interactable = false;

                PersonalizationItem personalizationObject = button.gameObject.GetComponent<PersonalizationItem>();
                if (personalizationObject != null)
                {
                    FlatInventory element = FlatInventory.instance;
                    // Ownership is set in memory before saving, and the page is refreshed at once
                    // for the item's sex. The Save callback reads valuetTxt again to deduct the
                    // coins.
                    element[personalizationObject.type, personalizationObject.index].obtained = true;

                    SetPersonalizationItems(personalizationObject.sex);

                    element.Save(() =>
                    {
                        Debug.Log("Save Personalization: 200");
                        Money.Pinstance.Pmoney -= int.Parse(valuetTxt.text);
                        // The money labels are updated only when a UIManager exists in the scene;
                        // the balance itself is reduced either way.
                        UIManager UI = FindObjectOfType<UIManager>();
                        if (UI != null)
                        {
                            UI.UpdateMoneyWithoutAnimation();
                            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
                        }

                        purchaseBtn.interactable = true;
                        closeBtn.interactable = true;

                        // ClosePurchase also clears friendName and removes itself from
                        // ExitController.
                        ClosePurchase();

                        BannerContainer._Instance.SetInfo("One Banner", 0, "¡Muy bien! Has conseguido una nueva prenda, la puedes encontrar en el apartado de personalización.", TypePose.happy, BannerType.Little);
                        BannerContainer._Instance.StartSequence("One Banner");
                    });

                    return;
                }

                CraftItem craftItemObject = button.gameObject.GetComponent<CraftItem>();
                if (craftItemObject != null)
                {
                    Craft.Inventory craftElement = Craft.Inventory.GetInventory(false);
                    // The craft item's type string must equal a Craft.Type member name; otherwise
                    // Enum.Parse throws ArgumentException.
                    craftElement.Add((Craft.Type)System.Enum.Parse(typeof(Craft.Type), craftItemObject.type), false);
                    craftElement.Save(() =>
                    {
                        Debug.Log("Save Craft: 200");
                        Money.Pinstance.Pmoney -= int.Parse(valuetTxt.text);
                        UIManager UI = FindObjectOfType<UIManager>();
                        if (UI != null)
                        {
                            UI.UpdateMoneyWithoutAnimation();
                            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
                        }

                        purchaseBtn.interactable = true;
                        closeBtn.interactable = true;

                        ClosePurchase();

                        BannerContainer._Instance.SetInfo("One Banner", 0, "Comprado exitosamente, úsalos en los faros para obtener elementos de la personalización.", TypePose.happy, BannerType.Little);
                        BannerContainer._Instance.StartSequence("One Banner");
                    });

                    return;
                }

                PetItem PetItemObject = button.gameObject.GetComponent<PetItem>();
                if (PetItemObject != null)
                {
                    // Marks the pet as owned. If no pet is active yet ("none"), the bought pet
                    // becomes the active one, the Follow component on child 4 of the scene pet is
                    // set and the pet reloads. An unknown pet name changes nothing here, but the
                    // request and the charge below still happen.
                    switch (PetItemObject.pet)
                    {
                        case "cat":
                            LogConfiguration.instance._Pet.cat = "true";
                            if (LogConfiguration.instance._Pet.pet == "none")
                            {
                                LogConfiguration.instance._Pet.pet = "cat";
                                pet.gameObject.GetComponent<Transform>().GetChild(4).gameObject.GetComponent<Follow>().Set();
                                pet.LoadOnAwake();
                            }
                            break;
                        case "dog":
                            LogConfiguration.instance._Pet.dog = "true";
                            if (LogConfiguration.instance._Pet.pet == "none")
                            {
                                LogConfiguration.instance._Pet.pet = "dog";
                                pet.gameObject.GetComponent<Transform>().GetChild(4).gameObject.GetComponent<Follow>().Set();
                                pet.LoadOnAwake();
                            }
                            break;
                        case "bird":
                            LogConfiguration.instance._Pet.bird = "true";
                            if (LogConfiguration.instance._Pet.pet == "none")
                            {
                                LogConfiguration.instance._Pet.pet = "bird";
                                pet.gameObject.GetComponent<Transform>().GetChild(4).gameObject.GetComponent<Follow>().Set();
                                pet.LoadOnAwake();
                            }
                            break;
                        case "octopus":
                            LogConfiguration.instance._Pet.octopus = "true";
                            if (LogConfiguration.instance._Pet.pet == "none")
                            {
                                LogConfiguration.instance._Pet.pet = "octopus";
                                pet.gameObject.GetComponent<Transform>().GetChild(4).gameObject.GetComponent<Follow>().Set();
                                pet.LoadOnAwake();
                            }
                            break;
                        default:
                            break;
                    }

                    // The pet options are refreshed before the request, so the owned mark appears
                    // while the save is pending.
                    SetPets();

                    WebHeaderCollection headerCollection = new WebHeaderCollection
                    {
                        "access-token:" + LogConfiguration.instance.Ptoken
                    };

                    // The whole pet record is serialized with Json.NET and posted to
                    // PetsInventory. Coins are taken only in the success callback, and the failure
                    // callback only logs.
                    Rest._Instance.POST("PetsInventory", JsonConvert.SerializeObject(LogConfiguration.instance._Pet), (object objet5) =>
                    {
                        Debug.Log("Save Pet: 200");
                        Money.Pinstance.Pmoney -= int.Parse(valuetTxt.text);
                        UIManager UI = FindObjectOfType<UIManager>();
                        if (UI != null)
                        {
                            UI.UpdateMoneyWithoutAnimation();
                            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
                        }

                        purchaseBtn.interactable = true;
                        closeBtn.interactable = true;

                        BannerContainer._Instance.SetInfo("One Banner", 0, "¡Gradioso! Ahora tienes un nuevo compañero, puedes seleccionarlo desde el menú en el área de las mascotas.", TypePose.happy, BannerType.Little);
                        BannerContainer._Instance.StartSequence("One Banner");

                        ClosePurchase();
                    }, (object objet5) =>
                    {
                        Debug.Log("Save Pet fail: " + (string)objet5);
                    }, headerCollection, 100);

                    return;
                }

                PetHatItem PetHatItemObject = button.gameObject.GetComponent<PetHatItem>();
                // A UnityEngine.Object converts to false when it is null or destroyed, so this
                // reads the same as a null check.
                if (PetHatItemObject)
                {
                    // Arrays have a fixed size, so the list is copied into one that is longer by
                    // one: {"None"} becomes {"None", name}. The appended value is the item's
                    // GameObject name, which SetPets compares with sprite names.
                    string[] items = LogConfiguration.instance._Pet.items;
                    string[] newItems = new string[items.Length + 1];

                    for (int i = 0; i < items.Length; i++)
                    {
                        newItems[i] = items[i];
                    }

                    newItems[newItems.Length - 1] = PetHatItemObject.name;

                    LogConfiguration.instance._Pet.items = newItems;

                    SetPets();

                    WebHeaderCollection headerCollection = new WebHeaderCollection
                    {
                        "access-token:" + LogConfiguration.instance.Ptoken
                    };

                    // Same request and callback pattern as the pet purchase above, with a
                    // different success banner.
                    Rest._Instance.POST("PetsInventory", JsonConvert.SerializeObject(LogConfiguration.instance._Pet), (object obj14) =>
                    {
                        Debug.Log("Save Pet: 200");
                        Money.Pinstance.Pmoney -= int.Parse(valuetTxt.text);
                        UIManager UI = FindObjectOfType<UIManager>();
                        if (UI != null)
                        {
                            UI.UpdateMoneyWithoutAnimation();
                            moneyTxt.text = Money.Pinstance.Pmoney.ToString();
                        }

                        purchaseBtn.interactable = true;
                        closeBtn.interactable = true;

                        BannerContainer._Instance.SetInfo("One Banner", 0, "¡Excelente! Ya tienes un nuevo ítem para tu mascota, seguro que le gustará mucho.", TypePose.happy, BannerType.Little);
                        BannerContainer._Instance.StartSequence("One Banner");

                        ClosePurchase();
                    }, (object obj14) =>
                    {
                        Debug.Log("Save Pet fail: " + (string)obj14);
                    }, headerCollection, 100);

                    return;
                }
            }
            else
            {
                // Buttons are re-enabled and a banner reports the missing coins; nothing is saved.
                purchaseBtn.interactable = true;
                closeBtn.interactable = true;

                BannerContainer._Instance.SetInfo("One Banner", 0, "Aún te faltan algunas monedas para poder comprar este objeto.", TypePose.sad, BannerType.Little);
                BannerContainer._Instance.StartSequence("One Banner");
            }
        }
    }

    /// <summary>
    /// Sends the item behind the stored button as a gift to the selected friend, only in web save
    /// mode. A craft item posts its type as the message; anything else posts Chest. On success the
    /// friend is notified through chat and the panel closes; on failure only the buttons come back.
    /// </summary>
    public void FriendPurchase()
    {
        if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            // Same strict rule as Purchase, using the gift panel's price text.
            if (Money.Pinstance.Pmoney - int.Parse(friendValuetTxt.text) > 0)
            {
                RectTransform friend = null;
                // The recipient is the first entry whose child 0 marker is active. If none is
                // selected, a banner asks who the gift is for, and nothing is charged.
                for (int i = 0; i < friends.childCount; i++)
                {
                    if (friends.GetChild(i).GetChild(0).gameObject.activeSelf)
                    {
                        friend = friends.GetChild(i).gameObject.GetComponent<RectTransform>();
                        break;
                    }
                }

                if (friend)
                {
                    // Coins are taken here, before the gift request is sent, unlike Purchase,
                    // which waits for its save callback.
                    Money.Pinstance.Pmoney -= int.Parse(friendValuetTxt.text);
                    UIManager UI = FindObjectOfType<UIManager>();

                    if (UI != null)
                    {
                        UI.UpdateMoneyWithoutAnimation();
                        moneyTxt.text = Money.Pinstance.Pmoney.ToString();
                    }

                    // Both gift buttons stay disabled until one of the request callbacks runs.
                    friendPurchaseBtn.interactable = false;
                    friendcloseBtn.interactable = false;

                    // A craft item sends its type as the message; otherwise execution falls
                    // through to the chest request below.
                    CraftItem object2 = button.gameObject.GetComponent<CraftItem>();
                    if (object2 != null)
                    {
                        WebHeaderCollection headerCollection = new WebHeaderCollection
                        {
                            "access-token:" + LogConfiguration.instance.Ptoken
                        };

                        Debug.Log("{\"iduser\":\"" + friend.gameObject.name + "\",\"message\":\"" + object2.type + "\"}");

                        // The JSON body is built by string concatenation: iduser is the entry's
                        // GameObject name, which is the friend id set in GetFriends.
                        Rest._Instance.POST("gifts", "{\"iduser\":\"" + friend.gameObject.name + "\",\"message\":\"" + object2.type + "\"}", (object none) =>
                        {
                            friendPurchaseBtn.interactable = true;
                            friendcloseBtn.interactable = true;

                            CloseFriendPurchase();

                            // The notification is addressed by the entry's display name on child
                            // 1, not by its id.
                            chat.SendNotifiactionTo(friend.gameObject.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text, true);

                            BannerContainer._Instance.SetInfo("One Banner", 0, "¡Muy bien! Tu regalo se ha enviado exitosamente.", TypePose.happy, BannerType.Little);
                            BannerContainer._Instance.StartSequence("One Banner");

                            Debug.Log("Gift Message Sended");
                        }, (object none) =>
                        {
                            friendPurchaseBtn.interactable = true;
                            friendcloseBtn.interactable = true;

                            Debug.Log("Gift Message error: " + (string)none);
                        }, headerCollection, 100);

                        return;
                    }

                    WebHeaderCollection headerCollection2 = new WebHeaderCollection
                    {
                        "access-token:" + LogConfiguration.instance.Ptoken
                    };

                    // Chest gift: same request with the message fixed to Chest.
                    Debug.Log("{\"iduser\":\"" + friend.gameObject.name + "\",\"message\":\"Chest\"}");

                    Rest._Instance.POST("gifts", "{\"iduser\":\"" + friend.gameObject.name + "\",\"message\":\"Chest\"}", (object none) =>
                    {
                        friendPurchaseBtn.interactable = true;
                        friendcloseBtn.interactable = true;

                        CloseFriendPurchase();

                        chat.SendNotifiactionTo(friend.gameObject.GetComponent<RectTransform>().GetChild(1).gameObject.GetComponent<TMP_Text>().text, true);

                        BannerContainer._Instance.SetInfo("One Banner", 0, "¡Muy bien! Tu regalo se ha enviado exitosamente.", TypePose.happy, BannerType.Little);
                        BannerContainer._Instance.StartSequence("One Banner");

                        Debug.Log("Gift Message Sended");
                    }, (object none) =>
                    {
                        // On failure only the buttons are restored, and the panel stays open.
                        friendPurchaseBtn.interactable = true;
                        friendcloseBtn.interactable = true;

                        Debug.Log("Gift Message error: " + (string)none);
                    }, headerCollection2, 100);

                    return;
                }

                // Reached only when no friend entry is selected.
                BannerContainer._Instance.SetInfo("One Banner", 0, "¿Para quién es el regalo?", TypePose.thinking, BannerType.Little);
                BannerContainer._Instance.StartSequence("One Banner");
            }
            else
            {
                BannerContainer._Instance.SetInfo("One Banner", 0, "Aún te faltan algunas monedas para poder comprar este objeto.", TypePose.sad, BannerType.Little);
                BannerContainer._Instance.StartSequence("One Banner");
            }
        }
    }

    /// <summary>
    /// Undoes OpenPurchased: puts the background back inside the purchase panel, hidden, clears the
    /// chosen friend, hides the panel and unregisters itself from ExitController.
    /// </summary>
    public void ClosePurchase()
    {
        additionalBackground.SetParent(purchasePanel.GetComponent<RectTransform>());
        additionalBackground.gameObject.SetActive(false);

        friendName = "";
        purchasePanel.SetActive(false);

        ExitController.RemoveAction(ClosePurchase);
    }

    /// <summary>
    /// Hides the gift panel and unregisters itself. friendName is kept, so GetFriends can reselect
    /// the same friend the next time the panel opens.
    /// </summary>
    public void CloseFriendPurchase()
    {
        friendsPurchasePanel.SetActive(false);

        ExitController.RemoveAction(CloseFriendPurchase);
    }

    /// <summary>
    /// Clears the chosen friend and hides the whole popup. Open purchase panels are not
    /// unregistered from ExitController here.
    /// </summary>
    public void Close()
    {
        friendName = "";
        gameObject.SetActive(false);
    }
}
