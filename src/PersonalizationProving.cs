/*
 * Checks avatar outfit choices against restriction tables and flashes the clashing garment when a
 * restricted option is clicked. Other code registers restriction pairs with AddRestrictedType,
 * building a map from a restricted item type to the types and option indices that restrict it.
 * SetCharacter and SetUp supply the character, the PersonalizationManager holding what is worn,
 * the Restrictions lists, and the shared hat and hair objects. Option.OnClickingRestricted invokes
 * CheckRestriction. For each restricting type it finds the worn index, and when both restriction
 * tables match it blinks that slot's object and shows a banner. A separate list of unavailable
 * option types decides _CanContinue.
 */
using Banners;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PersonalizationProving : MonoBehaviour
{
    #region Serialized Fields

    [Attributes.Foldout("Boy")]
    [SerializeField] private GameObject boyShirt;

    [Attributes.Foldout("Boy")]
    [SerializeField] private GameObject boyPant;

    [Attributes.Foldout("Boy")]
    [SerializeField] private GameObject boyShoes;

    [Attributes.Foldout("Boy")]
    [SerializeField] private GameObject boyAccesories;

    [Attributes.Foldout("Girl")]
    [SerializeField] private GameObject girlShirt;

    [Attributes.Foldout("Girl")]
    [SerializeField] private GameObject girlPant;

    [Attributes.Foldout("Girl")]
    [SerializeField] private GameObject girlShoes;

    [Attributes.Foldout("Girl")]
    [SerializeField] private GameObject girlAccesories;

    /// <summary>
    /// For the robot, CheckRestriction maps shirt to robotBag and pant to robotArmor; the robot has
    /// no shoes or hair slot there.
    /// </summary>
    [Attributes.Foldout("Robot")]
    [SerializeField] private GameObject robotArmor;
    [Attributes.Foldout("Robot")]
    [SerializeField] private GameObject robotBag;
    [Attributes.Foldout("Robot")]
    [SerializeField] private GameObject robotAccesories;

    #endregion

    //Variables
    #region Private Fields

    private GameObject hat;
    private GameObject hair;
    /// <summary>
    /// Option types that currently block progress. Skin is never added, and
    /// AddUnavailableOptionType adds each type at most once, so _CanContinue is true only when the
    /// list is empty.
    /// </summary>
    private List<Personalization.Inventory.Type> unavailableOptions;
    private Personalization.Inventory.Type lastOptionType;

    #endregion

    #region Public Fields

    public Personalization.Restrictions restrictions;
    public Personalization.Inventory.Type _LastOptionType { get; private set; }
    public bool _CanContinue { get { return unavailableOptions.Count == 0; } }

    #endregion

    #region Private Fields
    private Character.Type character;
    private PersonalizationManager manager;
    /// <summary>
    /// Maps a restricted item type to the (type, option index) pairs that restrict it.
    /// AddRestrictedType fills it, CheckRestriction reads it, and ClearRestrictions empties it.
    /// </summary>
    private Dictionary<Personalization.Inventory.Type, List<ProvingItem>> restrictingItemsOfKey;
    private bool wasFirstOptionSelected;
    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        wasFirstOptionSelected = false;
        lastOptionType = Personalization.Inventory.Type.skin;
        unavailableOptions = new List<Personalization.Inventory.Type>();
        restrictingItemsOfKey = new Dictionary<Personalization.Inventory.Type, List<ProvingItem>>();
        // Subscribes to a static event; OnDestroy unsubscribes so the event drops this component.
        Option.OnClickingRestricted += CheckRestriction;
    }

    private void OnDestroy()
    {
        Option.OnClickingRestricted -= CheckRestriction;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// CheckRestriction uses the last value set here to pick its placeholder branch and to filter
    /// the requested restriction entries.
    /// </summary>
    public void SetCharacter(Character.Type character)
    {
        this.character = character;
    }

    /// <summary>
    /// Must run before any CheckRestriction, which reads manager and restrictions. Placeholders are
    /// positional: index 0 becomes hat and index 1 hair. Extra entries are ignored, and an empty
    /// call keeps the previous hat and hair.
    /// </summary>
    public void SetUp(Personalization.Restrictions restrictions, PersonalizationManager manager, params GameObject[] characterPlaceHolders)
    {
        //Store data
        this.manager = manager;
        this.restrictions = restrictions;

        if (characterPlaceHolders.Length > 0)
        {
            hat = characterPlaceHolders[0];

            if (characterPlaceHolders.Length >= 2)
            {
                hair = characterPlaceHolders[1];
            }
        }

    }
    /// <summary>
    /// Skin never blocks continuing; any other type is added once, so repeated calls for the same
    /// type change nothing.
    /// </summary>
    public void AddUnavailableOptionType(Option option)
    {
        if (option.type == Personalization.Inventory.Type.skin)
        {
            return;
        }
        if (!unavailableOptions.Contains(option.type))
        {
            unavailableOptions.Add(option.type);
        }
    }
    /// <summary>
    /// This method removes a specific option type element from a unavailableOptions list.
    /// </summary>
    public void RemoveUnavailableOptionType(Option option)
    {
        // Every matching entry is removed; the i-- stops the next element, which shifts into slot
        // i, from being skipped.
        for (int i = 0; i < unavailableOptions.Count; i++)
        {
            if (unavailableOptions[i] == option.type)
            {
                unavailableOptions.RemoveAt(i);
                i--;
            }
        }
    }

    //Checkers

    /// <summary>
    /// This method checks the restrictions.
    /// </summary>
    public void CheckRestriction(Option option)
    {

        // The object to blink on a clash. It is reset for each restricting item, so a type with no
        // matching case below leaves it null.
        GameObject placeHolder;

        if (restrictingItemsOfKey.ContainsKey(option.type))
        {
            for (int i = 0; i < restrictingItemsOfKey[option.type].Count; i++)
            {
                placeHolder = null;
                // Stays 0 when the character has no slot of the restricting type.
                int wornItemIndex = 0;
                // Picks, for the current character, the scene object of the restricting type and
                // the index of the item of that type now worn according to manager. The hat and
                // hair objects come from SetUp and are shared by every character.
                switch (character)
                {
                    case Character.Type.boy:
                        switch (restrictingItemsOfKey[option.type][i]._Type)
                        {
                            case Personalization.Inventory.Type.accessorie:
                                placeHolder = boyAccesories;
                                wornItemIndex = manager.Pboy.accessorie;
                                break;
                            case Personalization.Inventory.Type.hair:
                                placeHolder = hair;
                                wornItemIndex = manager.Pboy.hair;
                                break;
                            case Personalization.Inventory.Type.hat:
                                placeHolder = hat;
                                wornItemIndex = manager.Pboy.hat;
                                break;
                            case Personalization.Inventory.Type.pant:
                                placeHolder = boyPant;
                                wornItemIndex = manager.Pboy.pant;
                                break;
                            case Personalization.Inventory.Type.shirt:
                                placeHolder = boyShirt;
                                wornItemIndex = manager.Pboy.shirt;
                                break;
                            case Personalization.Inventory.Type.shoes:
                                placeHolder = boyShoes;
                                wornItemIndex = manager.Pboy.shoes;
                                break;
                        }
                        break;
                    case Character.Type.girl:
                        switch (restrictingItemsOfKey[option.type][i]._Type)
                        {
                            case Personalization.Inventory.Type.accessorie:
                                placeHolder = girlAccesories;
                                wornItemIndex = manager.Pgirl.accessorie;
                                break;
                            case Personalization.Inventory.Type.hair:
                                placeHolder = hair;
                                wornItemIndex = manager.Pgirl.hair;
                                break;
                            case Personalization.Inventory.Type.hat:
                                placeHolder = hat;
                                wornItemIndex = manager.Pgirl.hat;
                                break;
                            case Personalization.Inventory.Type.pant:
                                placeHolder = girlPant;
                                wornItemIndex = manager.Pgirl.pant;
                                break;
                            case Personalization.Inventory.Type.shirt:
                                placeHolder = girlShirt;
                                wornItemIndex = manager.Pgirl.shirt;
                                break;
                            case Personalization.Inventory.Type.shoes:
                                placeHolder = girlShoes;
                                wornItemIndex = manager.Pgirl.shoes;
                                break;
                        }
                        break;
                    // The robot has no hair or shoes case, so those restricting types leave
                    // placeHolder null and the blink coroutine does nothing.
                    case Character.Type.robot:
                        switch (restrictingItemsOfKey[option.type][i]._Type)
                        {
                            case Personalization.Inventory.Type.accessorie:
                                placeHolder = robotAccesories;
                                wornItemIndex = manager.Probot.accessorie;
                                break;
                            case Personalization.Inventory.Type.hat:
                                placeHolder = hat;
                                wornItemIndex = manager.Probot.hat;
                                break;

                            case Personalization.Inventory.Type.shirt:
                                placeHolder = robotBag;
                                wornItemIndex = manager.Probot.shirt;
                                break;
                            case Personalization.Inventory.Type.pant:
                                placeHolder = robotArmor;
                                wornItemIndex = manager.Probot.pant;
                                break;
                        }
                        break;
                }

                //Prepare
                var requestedRestriction = (option.type == Personalization.Inventory.Type.accessorie) ? restrictions.accessories
                : (option.type == Personalization.Inventory.Type.hat) ? restrictions.hats
                                 : (option.type == Personalization.Inventory.Type.pant) ? restrictions.pants
                                 : (option.type == Personalization.Inventory.Type.shirt) ? restrictions.shirts
                                 : (option.type == Personalization.Inventory.Type.shoes) ? restrictions.shoes
                                 : null;

                // Both lists are chosen by type: requestedRestriction, just above, for the clicked
                // option's type, and restrictingOption for the restricting item's type. Hair and
                // skin have no list here and give null.
                var restrictingOption = (restrictingItemsOfKey[option.type][i]._Type == Personalization.Inventory.Type.accessorie) ? restrictions.accessories
                : (restrictingItemsOfKey[option.type][i]._Type == Personalization.Inventory.Type.hat) ? restrictions.hats
                                 : (restrictingItemsOfKey[option.type][i]._Type == Personalization.Inventory.Type.pant) ? restrictions.pants
                                 : (restrictingItemsOfKey[option.type][i]._Type == Personalization.Inventory.Type.shirt) ? restrictions.shirts
                                 : (restrictingItemsOfKey[option.type][i]._Type == Personalization.Inventory.Type.shoes) ? restrictions.shoes
                                 : null;


                // A clash needs two matches. Example: a boy wears hat 2 and clicks the shirt
                // option at sibling index 3. Some shirts entry for the boy must have targets[2]
                // true, and some hats entry with item 2 must have targets[3] true.
                for (int j = 0; j < requestedRestriction.Count; j++)
                {
                    if (requestedRestriction[j].character == character && requestedRestriction[j].targets[wornItemIndex])
                    {
                        for (int k = 0; k < restrictingOption.Count; k++)
                        {
                            // The clicked option is identified by its sibling index under its
                            // parent, so the order of option objects must match the targets
                            // arrays. Character is not compared on this side.
                            if (restrictingOption[k].item == wornItemIndex && restrictingOption[k].targets[option.transform.GetSiblingIndex()])
                            {
                                // Each matching pair of entries starts its own blink and banner,
                                // so several matches repeat the warning.
                                StartCoroutine(RestrictionWarningCoroutine(placeHolder));
                                BannerContainer._Instance.SetInfo("One Banner", 0, new BannerInformation($"Parece que alguna de tus prendas cuenta con restricciones.", TypePose.thinking, BannerType.Little, null, null, null, true), true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers that items of restrictingType at optionIndex restrict restrictedType. Skin as the
    /// restricted type is ignored, and a new key gets a one-element list.
    /// </summary>
    public void AddRestrictedType(Personalization.Inventory.Type restrictedType, Personalization.Inventory.Type restrictingType, int optionIndex)
    {
        if (restrictedType == Personalization.Inventory.Type.skin)
        {
            return;
        }

        if (restrictingItemsOfKey.ContainsKey(restrictedType))
        {
            if (restrictingItemsOfKey[restrictedType] != null)
            {
                // optionsCount counts the items that differ from the new pair in type or in index.
                // The add below therefore happens exactly when no identical (type, index) pair is
                // already listed, and the count test adds no other case.
                int count = 0;
                int optionsCount = 0;

                for (int i = 0; i < restrictingItemsOfKey[restrictedType].Count; i++)
                {
                    if (restrictingItemsOfKey[restrictedType][i]._Type != restrictingType)
                    {
                        count++;

                        if (restrictingItemsOfKey[restrictedType][i]._Index == optionIndex)
                        {
                            optionsCount++;
                        }

                    }

                    if (restrictingItemsOfKey[restrictedType][i]._Index != optionIndex)
                    {
                        optionsCount++;
                    }
                }

                // Example: with the list [(hat,1),(shoes,2)], adding (hat,2) gives count 1 and
                // optionsCount 2, so it is added. Adding (hat,1) gives count 1 and optionsCount 1,
                // so it is not. A key mapped to a null list receives nothing.
                if (count == restrictingItemsOfKey[restrictedType].Count || optionsCount == restrictingItemsOfKey[restrictedType].Count)
                {
                    restrictingItemsOfKey[restrictedType].Add(new ProvingItem(restrictingType, optionIndex));
                    return;
                }
            }

        }
        else
        {
            restrictingItemsOfKey.Add(restrictedType, new List<ProvingItem>() { new ProvingItem(restrictingType, optionIndex) });
        }
    }

    /// <summary>
    /// Empties only the restriction map; unavailable options, the character and the placeholders
    /// are kept.
    /// </summary>
    public void ClearRestrictions()
    {
        restrictingItemsOfKey.Clear();
    }

    /// <summary>
    /// Blinks the object off and on three times in 0.2 s steps, about one second in all. It always
    /// ends with the object active, even if it started inactive, and a null object does nothing.
    /// </summary>
    IEnumerator RestrictionWarningCoroutine(GameObject item)
    {
        if (item != null)
        {
            item.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            item.SetActive(true);
            yield return new WaitForSeconds(0.2f);

            item.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            item.SetActive(true);
            yield return new WaitForSeconds(0.2f);

            item.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            item.SetActive(true);
        }
    }
    #endregion
}

/// <summary>
/// One restricting entry: the item type and option index that restrict a key of
/// restrictingItemsOfKey. The private setters mean only the constructor assigns them.
/// </summary>
public struct ProvingItem
{
    public Personalization.Inventory.Type _Type { get; private set; }
    public int _Index { get; private set; }

    public ProvingItem(Personalization.Inventory.Type type, int index)
    {
        _Type = type;
        _Index = index;
    }
}
