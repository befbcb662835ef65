/*
 * Drives the crafting panel. It fills a grid of option slots from the inventory and enables the
 * combine button only when one drop space holds a token and the other a tool. On combine it grants
 * one not-yet-obtained item of the token's category, drawn from the index group that the tool
 * selects. Combine picks the item and marks it obtained; CombineCoroutine then plays the portal,
 * sparks and smoke effects, shows the crafted sprite, removes inventory entries whose slots are
 * inactive, saves and raises OnCombine. OnEnable, Close and the end of each combine rebuild the
 * grid through GetInventory. Every banner message is shown only when Banner._Instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Attributes;
using Personalization;
using City;

namespace Craft
{
    /// <summary>
    /// Singleton class that manages the crafting user interface
    /// </summary>
    public class CraftUIManager : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// leftSpace and rightSpace are read only through their first child. CombineValidator and
        /// Combine parse that child's GameObject name as a Type value, and CombineCoroutine and
        /// Close call Restart on its Option component.
        /// </summary>
        [Title("Information", order = 0)]

        [SerializeField] RectTransform leftSpace;
        /// <summary>
        /// Only OnApplicationQuit touches the arrow, setting two float properties on its material.
        /// </summary>
        [SerializeField] Image arrow;
        [SerializeField] RectTransform rightSpace;
        /// <summary>
        /// Shows the crafted item's sprite. A non-null sprite is how CombineCoroutine and Close
        /// tell that a previous result is still on screen, and CleanCoroutine sets it back to null.
        /// </summary>
        [SerializeField] Image combineImg;
        /// <summary>
        /// Whatever is assigned in the Inspector is replaced in Awake by a lookup under the object
        /// tagged Canvas City.
        /// </summary>
        [SerializeField] Transform parentToBanner;
        /// <summary>
        /// Both label objects are switched on again after each combine and are handed out through
        /// the _RightTxt and _LeftTxt properties.
        /// </summary>
        [SerializeField] GameObject rightTxt;
        [SerializeField] GameObject leftTxt;

        ///<summary>
        /// Singleton instance
        ///</summary>
        public static CraftUIManager instance;

        /// <summary>
        /// Combine action
        /// </summary>
        public static event Action OnCombine;

        [Subtitle("Particles", 0, order = 1)]
        [Indent(1, order = 2)]
        [SerializeField] ParticleSystem portalParticles;
        /// <summary>
        /// Copy of portalParticles.main taken in Awake. MainModule is a struct, but its setters
        /// write through to the owning particle system, so changing simulationSpeed on this cached
        /// copy still changes portalParticles.
        /// </summary>
        ParticleSystem.MainModule portailMain;
        /// <summary>
        /// Sampled with the 0 to 1 progress of the portal shrink. A curve value of 0 leaves the
        /// portal at its starting scale and 1 brings it to zero; values outside that range
        /// overshoot, since the blend is not clamped.
        /// </summary>
        [Indent(2, order = 3)]
        [SerializeField] AnimationCurve portalCurve;
        [Indent(1, order = 4)]
        [SerializeField] ParticleSystem sparksParticles;
        /// <summary>
        /// Its GameObject is switched on with the Show trigger when the crafted item appears, and
        /// switched off again at the end of CleanCoroutine.
        /// </summary>
        [Indent(2, order = 4)]
        [SerializeField] Animator sparksAntr;
        /// <summary>
        /// Its main module's duration is the wait time in CleanCoroutine. CombineCoroutine also
        /// waits that long when it clears an old result before a new combine.
        /// </summary>
        [Indent(1, order = 5)]
        [SerializeField] ParticleSystem smokeParticles;

        /// <summary>
        /// Only Ptype is read. In the shirt and pant cases, character types other than boy and girl
        /// get the bag and armor wordings.
        /// </summary>
        [Subtitle("Player", 0, order = 6)]
        [Indent(1, order = 7)]
        [SerializeField] Character character;

        /// <summary>
        /// Grid container whose children are the option slots; each slot's first child is the icon
        /// that GetInventory names and paints. Its GridLayoutGroup is turned off in Awake, but
        /// ResizeContent still reads the group's padding and cell size.
        /// </summary>
        [Title("Components", order = 8)]
        [SerializeField] RectTransform options;
        /// <summary>
        /// Enabled by CombineValidator for a valid token and tool pair. Combine's failure paths set
        /// it back to interactable, and the save callback after a successful combine turns it off.
        /// </summary>
        [SerializeField] Button combineBtn;
        /// <summary>
        /// Shown in Awake only in the web save mode after crafting has been used, and shown after
        /// each combine. SetAction fires its click listeners.
        /// </summary>
        [SerializeField] GameObject exitBtn;
        /// <summary>
        /// Turned on for the whole combine animation; it is turned off at the end of the animation
        /// and again by the save callback.
        /// </summary>
        [SerializeField] GameObject blockPanel;
        /// <summary>
        /// The drag and drop particle systems are only exposed through properties; nothing in this
        /// class plays them.
        /// </summary>
        [SerializeField] ParticleSystem dragParticles;
        [SerializeField] ParticleSystem dropParticles;

        /// <summary>
        /// RightTxt simple encapsulation to use in OptionArea script
        /// </summary>
        public GameObject _RightTxt
        {
            get { return rightTxt; }
        }

        /// <summary>
        /// LeftTxt simple encapsulation to use in OptionArea script
        /// </summary>
        public GameObject _LeftTxt
        {
            get { return leftTxt; }
        }

        public ParticleSystem _DragParticles
        {
            get { return dragParticles; }
        }

        public ParticleSystem _DropParticles
        {
            get { return dropParticles; }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Assign instance. Cache particles.
        /// </summary>
        void Awake()
        {
            // The last Awake to run takes the static instance. The cached main module is what
            // CombineCoroutine uses to change the portal speed.
            instance = this;
            portailMain = portalParticles.main;
            // With the grid layout off it no longer arranges the slots itself, but ResizeContent
            // still reads its padding and cell size to size the content rectangle.
            options.gameObject.GetComponent<GridLayoutGroup>().enabled = false;

            // Requires an object tagged Canvas City to exist when this Awake runs, because the
            // result of FindGameObjectWithTag is dereferenced directly.
            parentToBanner = TransformUtils.Q<Transform>(GameObject.FindGameObjectWithTag("Canvas City").transform, "PopupContainer");

            // The Configuration asset is loaded from Resources on every Awake. In the web save
            // mode the exit button is shown only once crafting has been used; in every other mode
            // it starts hidden.
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                if (GameData.Current._CraftingUsed)
                    exitBtn.SetActive(true);
                else
                    exitBtn.SetActive(false);
            }
            else
            {
                exitBtn.SetActive(false);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Fills the grid once and then hides the panel, so it stays closed until something enables
        /// it. On the first activation OnEnable runs before Start, so the grid is filled twice at
        /// startup.
        /// </summary>
        void Start()
        {
            //Get Contents in Options (Window on left)
            GetInventory();

            gameObject.SetActive(false);
        }
        /// <summary>
        /// Each enable registers or removes SetAction with ExitController, depending on whether
        /// crafting has been used, and then rebuilds the grid from the current inventory.
        /// </summary>
        void OnEnable()
        {
            if (GameData.Current._CraftingUsed)
            {
                ExitController.AddAction(SetAction);
            }
            else
            {
                ExitController.RemoveAction(SetAction);
            }

            GetInventory();
        }

        /// <summary>
        /// Deactivating the panel, including through Close, always removes the exit action.
        /// </summary>
        void OnDisable()
        {
            ExitController.RemoveAction(SetAction);
        }

        /// <summary>
        /// Get all item in the inventory to show icons with them
        /// </summary>
        public void GetInventory()
        {
            // Slot i shows inventory entry i: its icon child takes the entry's Pname as its
            // GameObject name and Psprt as its sprite. options must have at least inventory.Count
            // children, because GetChild throws for an index past the end.
            Inventory inventory = Inventory.GetInventory(false);

            //Apply the sprites from the actual inventory
            for (int i = 0; i < inventory.Count; i++)
            {
                RectTransform itemRect = options.GetChild(i).GetChild(0).gameObject.GetComponent<RectTransform>();
                // If this icon is the object that ends up in leftSpace or rightSpace, this name is
                // what Enum.Parse reads there, so Pname would need to match a Type member name.
                itemRect.gameObject.name = inventory[i].Pname;
                Image itemImage = itemRect.gameObject.GetComponent<Image>();
                itemImage.sprite = inventory[i].Psprt;
                itemImage.preserveAspect = true;
                // Activating the slot, the icon's parent, also restores any slot hidden by an
                // earlier pass.
                itemRect.parent.gameObject.SetActive(true);
            }
            //Deactivate extra buttons.
            for (int i = inventory.Count; i < options.childCount; i++)
            {
                // Slots past the inventory count are hidden, so a shorter inventory after a
                // combine leaves no stale icons visible.
                if (options.GetChild(i).gameObject.activeSelf)
                    options.GetChild(i).gameObject.SetActive(false);
            }

            ResizeContent(inventory);
        }

        /// <summary>
        /// Sets the content height to one row plus 425 units for every further row of three, using
        /// integer division. For example, 7 entries give (7 - 1) / 3 = 2 extra rows and 3 entries
        /// give 0. An empty inventory gives (0 - 1) / 3 = 0 because C# truncates toward zero, so at
        /// least one row is always reserved.
        /// </summary>
        void ResizeContent(Inventory inventory)
        {
            GridLayoutGroup grid = options.gameObject.GetComponent<GridLayoutGroup>();
            options.sizeDelta = new Vector2(options.sizeDelta.x, grid.padding.top + grid.cellSize.y + 425f * ((inventory.Count - 1) / 3));
            // Scrolls the ScrollRect found two levels above options back to the top after every
            // rebuild.
            options.parent.parent.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        }

        /// <summary>
        /// Validate content in left and right spaces for allow combine items or not.
        /// </summary>
        public void CombineValidator()
        {
            // The button is enabled only when both drop spaces are filled and exactly one side's
            // Type value is at most 5. Combine treats that side as the token and the other side as
            // the tool.
            if (leftSpace.childCount > 0 && rightSpace.childCount > 0)
            {
                // Enum.Parse throws ArgumentException when the child's name is not a Type member
                // name, so any object placed in a drop space must be named after one.
                Type leftType = (Type)System.Enum.Parse(typeof(Type), leftSpace.GetChild(0).gameObject.name);
                Type rightType = (Type)System.Enum.Parse(typeof(Type), rightSpace.GetChild(0).gameObject.name);

                // && binds tighter than ||, so this reads as (left at most 5 and right above 5) or
                // (right at most 5 and left above 5). Two values on the same side of 5 fail both
                // halves.
                if ((int)leftType <= 5 && (int)rightType > 5 || (int)rightType <= 5 && (int)leftType > 5)
                {
                    combineBtn.interactable = true;
                }
                else
                {
                    // A full pair of the wrong kinds disables the button and, when a Banner
                    // exists, shows a message about the allowed pairing.
                    combineBtn.interactable = false;
                    if (Banner._Instance != null)
                        Banner._Instance.ShowMessage("Solo puedes combinar un tipo especial de moneda con las tijeras, la cinta o el tubo de pintura.", TypePose.thinking, BannerType.Little, true, true, true);
                }
            }
            else
            {
                // An empty drop space only disables the button, without a message.
                combineBtn.interactable = false;
            }
        }

        /// <summary>
        /// Combine two items and getting a new item randomly
        /// </summary>
        public void Combine()
        {
            // The used flag is set before any check, so it stays true even when the combine ends
            // up failing.
            GameData.Current._CraftingUsed = true;
            // Assumes both drop spaces are filled, as CombineValidator requires before enabling
            // the button, because GetChild(0) throws on an empty space.
            Type leftType = (Type)System.Enum.Parse(typeof(Type), leftSpace.GetChild(0).gameObject.name);
            Type rightType = (Type)System.Enum.Parse(typeof(Type), rightSpace.GetChild(0).gameObject.name);
            // item stays null unless a case finds an unobtained item; the check after the switch
            // sends a null item down the failure path.
            FlatInventory flatInventory = FlatInventory.instance;
            FlatItem item = null;

            //primero se toma la moneda
            Type mytype = (int)leftType <= 5 ? leftType : rightType;

            // Each case follows the same steps for its category. It bails out if the category is
            // empty or fully obtained, builds the index group the tool selects, and draws indices
            // from it at random until an unobtained item turns up. It also bails out with a
            // message if none does. Every bail-out re-enables the button and returns.
            switch (mytype)
            {
                case Type.hatToken:
                    #region Hat crafting

                    // An empty hat list and a hat list that is fully obtained both end with the
                    // allHats message.
                    if (flatInventory.Hats() > 0)
                    {
                        if (flatInventory.hats.All(hatItem => hatItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allHats, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        // a is the first index of the group. It starts at 1 when hat slot 0 has no
                        // Pitem, so slot 0 is skipped. Each side then adds 0 for scissors, 1 for
                        // tape or 2 for tinctureTube.
                        int a = 0;
                        if (flatInventory[Personalization.Inventory.Type.hat, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        // Both sides go through the same switch; a side that is none of the three
                        // tools leaves a unchanged.
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        // Candidates are every third index from a up to Hats() - 1. With 10 hats
                        // and slot 0 filled, scissors gives 0, 3, 6, 9; tape gives 1, 4, 7;
                        // tinctureTube gives 2, 5, 8. With slot 0 empty, tape starts at 2 and
                        // gives 2, 5, 8.
                        List<int> add = new List<int>();
                        for (int i = a; i < flatInventory.Hats(); i += 3)
                        {
                            add.Add(i);
                        }
                        // When add is empty, which happens when a is greater than or equal to
                        // Hats(), rand is -1 and no item is read. Example: with 3 hats, an empty
                        // slot 0 and tinctureTube, a is 3 and no index is added.
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        // Removing the drawn index keeps it from being drawn again; when rand is
                        // -1 there is nothing to remove.
                        add.Remove(rand);


                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.hat, rand];
                        // add.Count > 0 is tested first, so when rand is -1 the loop is skipped
                        // and item.obtained is never read on a null item. Each pass draws one of
                        // the remaining indices without replacement.
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.hat, rand];
                            // The last candidate is obtained as well. The tool side is found with
                            // the opposite test to the token pick, and it chooses which message to
                            // show. The method then returns without crafting.
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    switch (mytype)
                                    {
                                        case Type.scissors:
                                            Banner._Instance.ShowMessage(allHatsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tape:
                                            Banner._Instance.ShowMessage(allHatsWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tinctureTube:
                                            Banner._Instance.ShowMessage(allHatsWitsPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                    }
                                }

                                return;
                            }
                        }
                        // Catches what the loop leaves behind: an empty candidate list (item
                        // null), or a single candidate that was already obtained, in which case
                        // the loop never runs. Example: with 4 hats and scissors the candidates
                        // are 0 and 3. If 0 is drawn and obtained, 3 is drawn in the loop, and if
                        // 3 is obtained too the tool message is shown there instead of here.
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allHats, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }
                    }
                    else
                    {
                        // Having no hats at all gives the same message as owning them all.
                        combineBtn.interactable = true;
                        if (Banner._Instance != null)
                            Banner._Instance.ShowMessage(allHats, TypePose.happy, BannerType.Little, true, true, true);

                        return;
                    }
                    #endregion
                    // This break is reached only with an unobtained hat in item.
                    break;

                case Type.hairToken:
                    #region Hair crafting

                    // Same steps as the hat case, over the hair list and with the hair messages.
                    if (flatInventory.Hairs() > 0)
                    {
                        if (flatInventory.hairs.All(hairItem => hairItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allHairs, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        int a = 0;
                        // The hair list's own slot 0 decides the starting offset, independently of
                        // the other categories.
                        if (flatInventory[Personalization.Inventory.Type.hair, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        List<int> add = new List<int>();
                        for (int i = a; i < flatInventory.Hairs(); i += 3)
                        {
                            add.Add(i);
                        }
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        add.Remove(rand);

                        // As with hats, a -1 draw leaves item null, and the loop condition below
                        // keeps it from being read.
                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.hair, rand];
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.hair, rand];
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    switch (mytype)
                                    {
                                        case Type.scissors:
                                            Banner._Instance.ShowMessage(allhairsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tape:
                                            Banner._Instance.ShowMessage(allHairswithTape, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tinctureTube:
                                            Banner._Instance.ShowMessage(allHairsWithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                    }
                                }

                                return;
                            }
                        }
                        // An empty candidate list or a single obtained candidate ends here with
                        // the generic hair message.
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allHairs, TypePose.happy, BannerType.Little, true, true, true);


                            return;
                        }
                    }
                    else
                    {
                        combineBtn.interactable = true;
                        if (Banner._Instance != null)
                            Banner._Instance.ShowMessage(allHairs, TypePose.happy, BannerType.Little, true, true, true);

                        return;
                    }

                    #endregion
                    break;

                case Type.shirtToken:
                    #region Shirt crafting

                    // Same steps again for shirts. The later messages depend on the character: boy
                    // and girl get the shirt wording and any other type gets the bag wording.
                    if (flatInventory.Shirts() > 0)
                    {
                        // This all-obtained check shows allShirts for every character type; only
                        // the messages further down test the character.
                        if (flatInventory.shirts.All(shirtItem => shirtItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allShirts, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        int a = 0;
                        if (flatInventory[Personalization.Inventory.Type.shirt, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        List<int> add = new List<int>();
                        for (int i = a; i < flatInventory.Shirts(); i += 3)
                        {
                            add.Add(i);
                        }
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        add.Remove(rand);

                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.shirt, rand];
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.shirt, rand];
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    // The character is read only inside the Banner check, so it is
                                    // consulted only when a message is actually shown.
                                    if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                                    {
                                        switch (mytype)
                                        {
                                            case Type.scissors:
                                                Banner._Instance.ShowMessage(allShirtsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tape:
                                                Banner._Instance.ShowMessage(allShirtsWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                                break;

                                            case Type.tinctureTube:
                                                Banner._Instance.ShowMessage(allShirtsWithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (mytype)
                                        {
                                            case Type.scissors:
                                                Banner._Instance.ShowMessage(allBagsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tape:
                                                Banner._Instance.ShowMessage(allBagsWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tinctureTube:
                                                Banner._Instance.ShowMessage(allBagsWithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                        }
                                    }
                                }

                                return;
                            }
                        }
                        // The final check and the empty-list branch both repeat the character test
                        // to choose between allShirts and allBags.
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                            {
                                if (Banner._Instance != null)
                                    Banner._Instance.ShowMessage(allShirts, TypePose.happy, BannerType.Little, true, true, true);
                            }
                            else
                            {
                                if (Banner._Instance != null)
                                    Banner._Instance.ShowMessage(allBags, TypePose.happy, BannerType.Little, true, true, true);
                            }


                            return;
                        }
                    }
                    else
                    {
                        combineBtn.interactable = true;
                        if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                        {
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allShirts, TypePose.happy, BannerType.Little, true, true, true);
                        }
                        else
                        {
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allBags, TypePose.happy, BannerType.Little, true, true, true);
                        }


                        return;
                    }

                    #endregion
                    break;

                case Type.pantToken:
                    #region Pant crafting

                    // Same steps for pants. For character types other than boy and girl the later
                    // messages switch to the armor wording, chosen as in the shirt case; the
                    // all-obtained check shows allPants for every type.
                    if (flatInventory.Pants() > 0)
                    {
                        if (flatInventory.pants.All(pantItem => pantItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allPants, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        int a = 0;
                        if (flatInventory[Personalization.Inventory.Type.pant, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        List<int> add = new List<int>();
                        for (int i = a; i < flatInventory.Pants(); i += 3)
                        {
                            add.Add(i);
                        }
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        add.Remove(rand);

                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.pant, rand];
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.pant, rand];
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    // Boy and girl get the pant texts; every other character type
                                    // gets the armor texts for the same tool.
                                    if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                                    {
                                        switch (mytype)
                                        {
                                            case Type.scissors:
                                                Banner._Instance.ShowMessage(allPantsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tape:
                                                Banner._Instance.ShowMessage(allPantsWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tinctureTube:
                                                Banner._Instance.ShowMessage(allPantsithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (mytype)
                                        {
                                            case Type.scissors:
                                                Banner._Instance.ShowMessage(allArmorsWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tape:
                                                Banner._Instance.ShowMessage(allArmorsWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                            case Type.tinctureTube:
                                                Banner._Instance.ShowMessage(allArmorsithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                                break;
                                        }
                                    }
                                }

                                return;
                            }
                        }
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            // As with shirts, the generic fallback picks allPants or allArmors by
                            // character type.
                            if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                            {
                                if (Banner._Instance != null)
                                    Banner._Instance.ShowMessage(allPants, TypePose.happy, BannerType.Little, true, true, true);
                            }
                            else
                            {
                                if (Banner._Instance != null)
                                    Banner._Instance.ShowMessage(allArmors, TypePose.happy, BannerType.Little, true, true, true);
                            }


                            return;
                        }
                    }
                    else
                    {
                        combineBtn.interactable = true;
                        if (character.Ptype == Character.Type.boy || character.Ptype == Character.Type.girl)
                        {
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allPants, TypePose.happy, BannerType.Little, true, true, true);
                        }
                        else
                        {
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allArmors, TypePose.happy, BannerType.Little, true, true, true);
                        }
                        return;
                    }

                    #endregion
                    break;

                case Type.shoesToken:
                    #region Shoes crafting

                    // Same steps for shoes, with no character-dependent wording.
                    if (flatInventory.Shoes() > 0)
                    {
                        if (flatInventory.shoes.All(shoesItem => shoesItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allShoes, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        int a = 0;
                        if (flatInventory[Personalization.Inventory.Type.shoes, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        List<int> add = new List<int>();
                        // Candidates run up to Shoes() - 1, with the same three-step spacing from
                        // a.
                        for (int i = a; i < flatInventory.Shoes(); i += 3)
                        {
                            add.Add(i);
                        }
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        add.Remove(rand);


                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.shoes, rand];
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.shoes, rand];
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    switch (mytype)
                                    {
                                        case Type.scissors:
                                            Banner._Instance.ShowMessage(allShoesWithSissors, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tape:
                                            Banner._Instance.ShowMessage(allShoesWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tinctureTube:
                                            Banner._Instance.ShowMessage(allShoesWithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                    }
                                }

                                return;
                            }
                        }
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allShoes, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }
                    }
                    else
                    {
                        combineBtn.interactable = true;
                        if (Banner._Instance != null)
                            Banner._Instance.ShowMessage(allShoes, TypePose.happy, BannerType.Little, true, true, true);

                        return;
                    }
                    #endregion
                    break;

                case Type.accessoryToken:
                    #region Accesorie crafting

                    // Same steps for the accessorie inventory type, using the accessory messages
                    // and no character check.
                    if (flatInventory.Accessories() > 0)
                    {
                        if (flatInventory.accessories.All(accessoryItem => accessoryItem.obtained))
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allAccesories, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }

                        int a = 0;
                        if (flatInventory[Personalization.Inventory.Type.accessorie, 0].Pitem == null)
                        {
                            a = 1;
                        }
                        switch (leftType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }
                        switch (rightType)
                        {
                            case Type.scissors:
                                break;
                            case Type.tape:
                                a += 1;
                                break;
                            case Type.tinctureTube:
                                a += 2;
                                break;
                        }


                        List<int> add = new List<int>();
                        for (int i = a; i < flatInventory.Accessories(); i += 3)
                        {
                            add.Add(i);
                        }
                        // A -1 draw when no candidate exists makes the check after the loop show
                        // allAccesories.
                        int rand = add.Count > 0 ? add[UnityEngine.Random.Range(0, add.Count)] : -1;
                        add.Remove(rand);


                        item = rand < 0 ? null : flatInventory[Personalization.Inventory.Type.accessorie, rand];
                        while (add.Count > 0 && item.obtained)
                        {
                            rand = add[UnityEngine.Random.Range(0, add.Count)];
                            add.Remove(rand);
                            item = flatInventory[Personalization.Inventory.Type.accessorie, rand];
                            if (add.Count == 0 && item.obtained)
                            {
                                item = null;
                                combineBtn.interactable = true;
                                if (Banner._Instance != null)
                                {
                                    mytype = (int)leftType > 5 ? leftType : rightType;
                                    switch (mytype)
                                    {
                                        case Type.scissors:
                                            Banner._Instance.ShowMessage(allAccesoriesWithSissores, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tape:
                                            Banner._Instance.ShowMessage(allAccesoriesWithTape, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                        case Type.tinctureTube:
                                            Banner._Instance.ShowMessage(allAccesoriesWithPaintTube, TypePose.happy, BannerType.Little, true, true, true);
                                            break;
                                    }
                                }

                                return;
                            }
                        }
                        if (item == null || item.obtained)
                        {
                            combineBtn.interactable = true;
                            if (Banner._Instance != null)
                                Banner._Instance.ShowMessage(allAccesories, TypePose.happy, BannerType.Little, true, true, true);

                            return;
                        }
                    }
                    else
                    {
                        combineBtn.interactable = true;
                        if (Banner._Instance != null)
                            Banner._Instance.ShowMessage(allAccesories, TypePose.happy, BannerType.Little, true, true, true);

                        return;
                    }

                    #endregion
                    break;
            }

            // Each case returns before this point whenever it leaves item null. So this branch is
            // reached only when the chosen token type matches none of the six cases, for example
            // when neither side is at most 5 and mytype falls back to the right side. The button
            // is left as it was.
            if (item == null)
            {
                Debug.Log("Not exist item");
                if (Banner._Instance != null)
                    Banner._Instance.ShowMessage("No es posible esta combinación con tu personaje.", TypePose.sad, BannerType.Little, true, true, true);


                // FModHandler.Play is given an event path; this failure sound plays whether or not
                // a Banner exists.
                FModHandler.Play("event:/UserInteface/BoundaryAlarm");
                return;
            }

            // The item is flagged obtained before the animation starts.
            // FlatInventory.instance.Save is called only near the end of CombineCoroutine, and
            // deactivating the panel stops that coroutine, so closing mid-animation skips the
            // call.
            item.obtained = true;
            StartCoroutine(CombineCoroutine(item));
            FModHandler.Play("event:/Tower/TowerCraft");
        }

        /// <summary>
        /// Coroutine for combine animation
        /// </summary>
        /// <param name="item">Crafted item to show</param>
        IEnumerator CombineCoroutine(FlatItem item)
        {
            // blockPanel stays on for the whole sequence. When an earlier result is still shown,
            // CleanCoroutine(false) clears it and plays smoke, and this coroutine waits the same
            // smoke duration in real time before starting the portal.
            blockPanel.SetActive(true);

            if (combineImg.sprite != null)
            {
                StartCoroutine(CleanCoroutine(false));
                yield return new WaitForSecondsRealtime(smokeParticles.main.duration);
            }

            // The speed is zeroed before Play and set to 1 in the same frame; the loop then ramps
            // it up. The t and timetoEnd values set here are overwritten below before being read.
            portailMain.simulationSpeed = 0;
            portalParticles.Play();
            float t = Time.time;
            float timetoEnd = 1;
            portailMain.simulationSpeed = 1;
            Vector3 initialPortalLocalScale = portalParticles.gameObject.transform.localScale;
            Vector3 finalPortalLocalScale = Vector3.zero;
            t = Time.time;
            timetoEnd = 0.35f;

            // Over 0.35 seconds of scaled time the portal speeds up from 1 toward 2 and shrinks
            // along portalCurve. Example: 0.175 s in, progress is 0.5, speed is 1.5 and the scale
            // is initial + (zero - initial) * portalCurve.Evaluate(0.5). The loop advances with
            // Time.time, so it needs a nonzero time scale to finish, unlike the real-time waits.
            while (Time.time <= t + timetoEnd)
            {
                portailMain.simulationSpeed = 1 + (Time.time - t) / timetoEnd;
                portalParticles.gameObject.transform.localScale = initialPortalLocalScale + (finalPortalLocalScale - initialPortalLocalScale) * portalCurve.Evaluate((Time.time - t) / timetoEnd);
                yield return null;
            }
            // After snapping to zero and stopping, the scale is put back so the next combine
            // starts from the original size.
            portalParticles.gameObject.transform.localScale = finalPortalLocalScale;
            portalParticles.Stop();
            portalParticles.gameObject.transform.localScale = initialPortalLocalScale;
            sparksParticles.Play();
            sparksAntr.gameObject.SetActive(true);
            sparksAntr.SetTrigger("Show");


            // Putting the crafted sprite on combineImg also marks a result as shown, for the next
            // combine and for Close.
            combineImg.sprite = item._sprite;
            combineImg.preserveAspect = true;
            combineImg.gameObject.SetActive(true);
            // Restart(false) is called on the Option objects still in both drop spaces, and then
            // both labels are shown again.
            leftSpace.GetChild(0).gameObject.GetComponent<Option>().Restart(false);
            leftTxt.SetActive(true);
            rightSpace.GetChild(0).gameObject.GetComponent<Option>().Restart(false);
            rightTxt.SetActive(true);

            //erase the actual item (already combine) in options space
            Inventory inventory = Inventory.GetInventory(false);

            // Walks the slots by index, with aux counting removals, so slot i maps to inventory
            // index i - aux and the bound aux + inventory.Count stays at the starting count.
            // Example: with 5 entries and slots 1 and 3 inactive, slot 1 removes index 1 (aux
            // becomes 1) and slot 3 removes index 3 - 1 = 2 (aux becomes 2), leaving 3 entries.
            int aux = 0;
            {
                aux = 0;
                for (int i = 0; i < aux + inventory.Count; i++)
                {
                    if (!options.GetChild(i).gameObject.activeSelf)
                    {
                        inventory.RemoveAt(i - aux, false);
                        aux++;
                    }
                }
            }


            // Rebuilds the grid from the shortened inventory, which also hides the slots past the
            // new count.
            GetInventory();

            // The sparks run for their full main duration in real time before they are stopped.
            yield return new WaitForSecondsRealtime(sparksParticles.main.duration);

            sparksParticles.Stop();
            //Save flat inventory
            FlatInventory.instance.Save(() =>
            {
                // This callback disables the button and the block panel; when it runs depends on
                // FlatInventory.Save.
                combineBtn.interactable = false;
                blockPanel.SetActive(false);
            });

            // Cleanup is started rather than awaited. It waits 1.58 seconds before clearing the
            // image and playing smoke, while the lines below run at once.
            StartCoroutine(CleanCoroutine(true));

            // Subscribers are notified before the cleanup has finished and possibly before the
            // save callback has run.
            OnCombine?.Invoke();

            exitBtn.SetActive(true);
            // Registers SetAction now that crafting has been used, matching what OnEnable does on
            // later enables.
            ExitController.AddAction(SetAction);
            // blockPanel is turned off here without waiting for the save callback.
            blockPanel.SetActive(false);
        }

        /// <summary>
        /// Registered with ExitController. It invokes the exit button's onClick listeners as if the
        /// button were clicked, so both routes run the same handlers.
        /// </summary>
        private void SetAction()
        {
            exitBtn.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Clean image after combine
        /// </summary>
        /// <param name="wait">wait to end animation</param>
        IEnumerator CleanCoroutine(bool wait = false)
        {
            // With wait true it first waits 1.58 seconds of real time; with false it clears at
            // once, which is how CombineCoroutine clears an old result.
            if (wait)
            {
                yield return new WaitForSecondsRealtime(1.58f);
            }
            // Setting the sprite to null is what the later checks in CombineCoroutine and Close
            // look for.
            combineImg.sprite = null;
            combineImg.gameObject.SetActive(false);
            if (!smokeParticles.gameObject.activeSelf)
                smokeParticles.gameObject.SetActive(true);

            // Stop before Play restarts the smoke's emission even if it was already playing.
            smokeParticles.Stop();
            smokeParticles.Play();
            // After one smoke duration the sparks object is hidden, Inventory.instance.Save is
            // called with no callback, and the smoke is stopped.
            yield return new WaitForSecondsRealtime(smokeParticles.main.duration);
            sparksAntr.gameObject.SetActive(false);
            Inventory.instance.Save(null);
            smokeParticles.Stop();
        }

        /// <summary>
        /// Close panel and cancel button
        /// </summary>
        public void Close()
        {
            // Clears any shown result and hides the panel, which runs OnDisable and stops any
            // running combine coroutine on this object. It then sends any options still in the
            // drop spaces back with Restart(true) and rebuilds the grid.
            if (combineImg.sprite != null)
            {
                combineImg.sprite = null;
                combineImg.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);

            // Each drop space is checked before GetChild(0), so Close also works with one or both
            // spaces empty.
            if (leftSpace.childCount > 0)
                leftSpace.GetChild(0).gameObject.GetComponent<Option>().Restart(true);
            if (rightSpace.childCount > 0)
                rightSpace.GetChild(0).gameObject.GetComponent<Option>().Restart(true);
            GetInventory();
        }

        /// <summary>
        /// Writes _Fade = 1 and _Saturation = 0 on the arrow's material. Graphic.material returns
        /// the assigned material itself rather than a per-object copy, so if that material is an
        /// asset these values stay in it after play ends in the Editor.
        /// </summary>
        void OnApplicationQuit()
        {
            arrow.material.SetFloat("_Fade", 1);
            arrow.material.SetFloat("_Saturation", 0);
        }


        /// <summary>
        /// Banner texts used by Combine. The plain category text is shown when a category is empty,
        /// fully obtained, or left with no unobtained candidate outside the loop. The With variants
        /// are shown when the loop runs out of candidates, and the tool picks which one.
        /// </summary>
        string allHats = "Tal parece que ya tienes todos los sombreros disponibles.";
        string allHatsWithSissors = "Tal parece que ya tienes todos los sombreros que se pueden hacer con las tijeras disponible.";
        string allHatsWithTape = "Tal parece que ya tienes todos los sombreros que se pueden hacer con la cinta disponible.";
        string allHatsWitsPaintTube = "Tal parece que ya tienes todos los sombreros que se pueden hacer con el tubo de tintura disponible.";
        string allHairs = "Tal parece que ya tienes todos los pelos disponibles.";
        string allhairsWithSissors = "Tal parece que ya tienes todos los pelos que se pueden hacer con las tijeras disponible.";
        string allHairswithTape = "Tal parece que ya tienes todos los pelos que se pueden hacer con la cinta disponible.";
        string allHairsWithPaintTube = "Tal parece que ya tienes todos los pelos que se pueden hacer con el tubo de tintura disponible.";
        string allShirts = "Tal parece que ya tienes todas las camisas disponibles.";
        string allShirtsWithSissors = "Tal parece que ya tienes todas las camisas que se pueden hacer con las tijeras disponible.";
        string allShirtsWithTape = "Tal parece que ya tienes todas las camisas que se pueden hacer con la cinta disponible.";
        string allShirtsWithPaintTube = "Tal parece que ya tienes todas las camisas que se pueden hacer con el tubo de tintura disponible.";
        /// <summary>
        /// The bag texts replace the shirt ones, and the armor texts replace the pant ones, for
        /// character types other than boy and girl.
        /// </summary>
        string allBags = "Tal parece que ya tienes todas las mochilas disponibles.";
        string allBagsWithSissors = "Tal parece que ya tienes todas las mochilas que se pueden hacer con las tijeras disponible.";
        string allBagsWithTape = "Tal parece que ya tienes todas las mochilas que se pueden hacer con la cinta disponible.";
        string allBagsWithPaintTube = "Tal parece que ya tienes todas las mochilas que se pueden hacer con el tubo de tintura disponible.";
        string allPants = "Tal parece que ya tienes todos los pantalones disponibles.";
        string allPantsWithSissors = "Tal parece que ya tienes todos los pantalones que se pueden hacer con las tijeras disponible.";
        string allPantsWithTape = "Tal parece que ya tienes todos los pantalones que se pueden hacer con la cinta disponible.";
        string allPantsithPaintTube = "Tal parece que ya tienes todos los pantalones que se pueden hacer con el tubo de tintura disponible.";
        string allArmors = "Tal parece que ya tienes todas las armaduras disponibles.";
        string allArmorsWithSissors = "Tal parece que ya tienes todas las armaduras que se pueden hacer con las tijeras disponible.";
        string allArmorsWithTape = "Tal parece que ya tienes todas las armaduras que se pueden hacer con la cinta disponible.";
        string allArmorsithPaintTube = "Tal parece que ya tienes todas las armaduras que se pueden hacer con el tubo de tintura disponible.";
        /// <summary>
        /// The shoe and accessory texts are used the same way as the hat and hair ones, without a
        /// character check.
        /// </summary>
        string allShoes = "Tal parece que ya tienes todos los zapatos disponibles.";
        string allShoesWithSissors = "Tal parece que ya tienes todos los zapatos que se pueden hacer con las tijeras disponible.";
        string allShoesWithTape = "Tal parece que ya tienes todos los zapatos que se pueden hacer con la cinta disponible.";
        string allShoesWithPaintTube = "Tal parece que ya tienes todos los zapatos que se pueden hacer con el tubo de tintura disponible.";
        string allAccesories = "Tal parece que ya tienes todos los accesorios disponibles.";
        string allAccesoriesWithSissores = "Tal parece que ya tienes todos los accesorios que se pueden hacer con las tijeras disponible.";
        string allAccesoriesWithTape = "Tal parece que ya tienes todos los accesorios que se pueden hacer con la cinta disponible.";
        string allAccesoriesWithPaintTube = "Tal parece que ya tienes todos los accesorios que se pueden hacer con el tubo de tintura disponible.";
        #endregion
    }
}
