using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Personalization;
using Photon.Pun;
using City;
using TMPro;
using Photon.Realtime;

public class PersonalizationManager : MonoBehaviour
{
    [Attributes.Title("Information")]
    [SerializeField] Character.Type character; //Which character is personalizing in this moment
    [SerializeField] Inventory.Type item; //Which item's set is being displayed in the options in this moment
    /// <summary>
    /// The Image whose parent also holds the points text. AddLightCoroutine tweens its color toward
    /// the lantern color.
    /// </summary>
    [SerializeField] Image pointsBackgorund;
    /// <summary>
    /// Its text is rebuilt in AddLightCoroutine as rich text, with the digits tinted in the current
    /// lantern color.
    /// </summary>
    [SerializeField] TextMeshProUGUI instructions;
    /// <summary>
    /// Built in Awake so character-specific code can reach the record for the current character.
    /// Click handlers assign through it, for example personalization[character].skin = index, which
    /// compiles only for reference types. So each entry is the same object as the boy, girl or
    /// robot field, and writes through the dictionary show up in those fields.
    /// </summary>
    Dictionary<Character.Type, Personalization.Personalization> personalization;
    /// <summary>
    /// The three records below hold one index per slot (skin, hat, hair, shirt, pant, shoes,
    /// accessorie). Show's click handlers write them and Set reads them back. The hair-restriction
    /// checks also read the stored hat index from them.
    /// </summary>
    [Space(order = 1)]
    [SerializeField] Personalization.Personalization boy;
    [SerializeField] Personalization.Personalization girl;
    [SerializeField] Personalization.Personalization robot;
    //Personalizations are the data of characters
    Personalization.Restrictions restrictions;
    Mesh lastBoyHair, lastGirlHair, lastRobotHair;
    /// <summary>
    /// Material that goes with the saved hair mesh. It is set and cleared together with the
    /// lastXHair field of the same character.
    /// </summary>
    Material lastBoyMaterial, lastGirlMaterial, lastRobotMaterial;
    /// <summary>
    /// The options RectTransform below holds the Option slots as children: child i shows item i of
    /// the current category. Show resizes its height and moves children by localPosition. Its
    /// grandparent carries the ScrollRect that Show scrolls back to the top.
    /// </summary>
    [Space(order = 3)]
    [SerializeField] RectTransform options;
    /// <summary>
    /// Invoked after every option click with the item field as it is at click time. Any listener
    /// can update a selection marker for that category.
    /// </summary>
    public System.Action<Personalization.Inventory.Type> setSelector;
    /// <summary>
    /// Each character group below holds the scene objects the preview writes to. The skin is a
    /// shared Material, so changing it changes every renderer that uses it. The hat and hair are
    /// MeshFilters whose mesh and MeshRenderer material are swapped. The group also has the
    /// Animator, lantern, glow sprite and Light used by the lantern methods.
    /// </summary>
    [Space(order = 4)]
    [Attributes.Title("Components", order = 5)]
    [Attributes.Subtitle("Boy", order = 6), Attributes.Indent(1, order = 7)]
    [SerializeField] Material boySkin;
    [Attributes.Indent(1, order = 8)][SerializeField] MeshFilter boyHat;
    [Attributes.Indent(1, order = 9)][SerializeField] MeshFilter boyHair;
    [Attributes.Indent(1, order = 9)][SerializeField] Animator boyAntr;
    [Attributes.Indent(1, order = 9)][SerializeField] GameObject boyLantern;
    [Attributes.Indent(1, order = 9)][SerializeField] SpriteRenderer boyGlow;
    [Attributes.Indent(1, order = 9)][SerializeField] Light boyLight;
    /// <summary>
    /// The CircleTransform references are only exposed through the read-only properties further
    /// down and are not used elsewhere in this class.
    /// </summary>
    [Attributes.Indent(1, order = 10)][SerializeField] CircleTransform boyCircleTransform;
    [Attributes.Indent(1, order = 11)][SerializeField] CircleTransform boyShadowCircleTransform;

    [Attributes.Subtitle("Girl", order = 12), Attributes.Indent(1, order = 13)]
    [SerializeField] Material girlSkin;
    [Attributes.Indent(1, order = 14)][SerializeField] MeshFilter girlHat;
    [Attributes.Indent(1, order = 15)][SerializeField] MeshFilter girlHair;
    [Attributes.Indent(1, order = 15)][SerializeField] Animator girlAntr;
    [Attributes.Indent(1, order = 15)][SerializeField] GameObject girlLantern;
    [Attributes.Indent(1, order = 15)][SerializeField] SpriteRenderer girlGlow;
    [Attributes.Indent(1, order = 15)][SerializeField] Light girlLight;
    [Attributes.Indent(1, order = 16)][SerializeField] CircleTransform girlCircleTransform;
    [Attributes.Indent(1, order = 17)][SerializeField] CircleTransform girlShadowCircleTransform;

    [Attributes.Subtitle("Robot", order = 18), Attributes.Indent(1, order = 19)]
    [SerializeField] Material robotSkin;
    [Attributes.Indent(1, order = 20)][SerializeField] MeshFilter robotHat;
    [Attributes.Indent(1, order = 21)][SerializeField] MeshFilter robotHair;
    [Attributes.Indent(1, order = 21)][SerializeField] Animator robotAntr;
    [Attributes.Indent(1, order = 21)][SerializeField] GameObject robotLantern;
    [Attributes.Indent(1, order = 21)][SerializeField] SpriteRenderer robotGlow;
    [Attributes.Indent(1, order = 21)][SerializeField] Light robotLight;
    [Attributes.Indent(1, order = 22)][SerializeField] CircleTransform robotCircleTransform;
    [Attributes.Indent(1, order = 23)][SerializeField] CircleTransform robotShadowCircleTransform;
    /// <summary>
    /// The chest is activated by ActiveChest. The to-city button below stays hidden until the
    /// chest's onOpen callback shows it.
    /// </summary>
    [Space(order = 24)]
    [Attributes.Subtitle("Chest", order = 25), Attributes.Indent(1, order = 26)]
    [SerializeField] GameObject chest;
    [Attributes.Indent(1, order = 28)][SerializeField] Button toCityeBtn;
    /// <summary>
    /// The per-character Inventory below is read directly by Set and OnApplicationQuit. Show and
    /// both Clean overloads declare a local FlatInventory with the same name, so inside them the
    /// bare name means the flat inventory and this.personalizationInventory means this field.
    /// </summary>
    [Space(order = 29)]
    [SerializeField] Inventory personalizationInventory;
    [SerializeField] Button continueButton;

    /// <summary>
    /// Setting the character does not refresh anything by itself. Show and Set read this field when
    /// they run, so set it before assigning Pitem or calling Set.
    /// </summary>
    public Character.Type Pcharacter
    {
        get => character;
        set => character = value;
    }

    /// <summary>
    /// Assigning the category rebuilds the whole option grid through Show at once, using whatever
    /// character is current at that moment.
    /// </summary>
    public Inventory.Type Pitem
    {
        get => item;
        set
        {
            item = value;
            Show();
        }
    }

    /// <summary>
    /// Looked up on every read. It climbs to the parent of the points background and returns the
    /// first TextMeshProUGUI that GetComponentInChildren finds on that parent or below it.
    /// </summary>
    public TextMeshProUGUI _PointsText { get => pointsBackgorund.transform.parent.GetComponentInChildren<TextMeshProUGUI>(); }
    /// <summary>
    /// The setters replace only the field. The dictionary built in Awake still points at the old
    /// record objects.
    /// </summary>
    public Personalization.Personalization Pboy { get => boy; set => boy = value; }
    public Personalization.Personalization Pgirl { get => girl; set => girl = value; }
    public Personalization.Personalization Probot { get => robot; set => robot = value; }
    public RectTransform Poptions { get => options; }
    public Material PboySkin { get => boySkin; }
    public CircleTransform PboyCircleTransform { get => boyCircleTransform; }
    public CircleTransform PboyShadowCircleTransform { get => boyShadowCircleTransform; }

    public Material PgirlSkin { get => girlSkin; }
    public CircleTransform PgirlCircleTransform { get => girlCircleTransform; }
    public CircleTransform PgirlShadowCircleTransform { get => girlShadowCircleTransform; }

    public Material ProbotSkin { get => robotSkin; }
    public CircleTransform ProbotCircleTransform { get => robotCircleTransform; }
    public CircleTransform ProbotShadowCircleTransform { get => robotShadowCircleTransform; }


    /// <summary>
    /// Prepares the shared state that Show, Set and the click handlers depend on. Show must not run
    /// before it, because it indexes the dictionary and the restrictions built here.
    /// </summary>
    void Awake()
    {
        // Maps each Character.Type to the same serialized record object, so
        // personalization[character] and the matching field always point at one object.
        personalization = new Dictionary<Character.Type, Personalization.Personalization>()
        {
            { Character.Type.boy, boy},
            { Character.Type.girl, girl },
            { Character.Type.robot, robot}
        };

        // Loads the Restrictions asset named "Restrictions" from a Resources folder and keeps its
        // inner restrictions object. This gives both the hat-to-hair lookup and the per-item
        // restricted flag used in Show.
        restrictions = Resources.Load<Restrictions>("Restrictions").restrictions;
        // Gives the restrictions object a back reference to this manager.
        restrictions.PpersonalizationManager = this;

        // Turns the layout group off because Show places each option itself by setting
        // localPosition. An active GridLayoutGroup would reposition the children and undo that
        // ordering. The component stays in place, and Show still reads its padding and cellSize.
        options.gameObject.GetComponent<GridLayoutGroup>().enabled = false;

        // WaitForSeconds in AddLightCoroutine counts scaled time, so a time scale left at 0 by an
        // earlier scene would stall the attack delay.
        if (Time.timeScale != 1f) Time.timeScale = 1f;

        // Lantern materials are shared and keep their color between uses, so all three start from
        // white here. OnApplicationQuit resets them the same way.
        boyLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
        girlLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
        robotLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);

        // Sets the music bus volume to 1 and the "Pause" parameter of the world music event to 0
        // through the project's FMOD wrapper.
        FModHandler.SetBusVolume("bus:/MUSIC", 1);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0);

        // The added handler ignores its argument. Its only effect is that OnProving has at least
        // one subscriber from here on.
        Option.OnProving += option => { };
    }

    //BEGIN PERSONALIZATION METHODS

    //PUBLIC

    /// <summary>
    /// It will show the options sorted by its type, select character first
    /// </summary>
    public void Show()
    {
        //Get the data of the items
        FlatInventory personalizationInventory = FlatInventory.instance;
        // Builds a flat inventory from Inventory.GetInventory() when no FlatInventory.instance
        // exists yet. The local shadows the serialized field of the same name for the rest of this
        // method.
        if (personalizationInventory == null) personalizationInventory = Inventory.GetInventory().CreateFlatInventory();

        // Stays 0 for a category without a case below. The fill loop then does nothing, every
        // child is hidden, and the container shrinks to one row.
        int option_count = 0;

        //Get the number of items by item
        switch (item)
        {
            // Each call returns how many entries the flat inventory holds for the category. The
            // loop then uses the first that many children of options as slots, so options needs at
            // least that many children.
            case Inventory.Type.skin: option_count = personalizationInventory.Skins(); break;
            case Inventory.Type.hat: option_count = personalizationInventory.Hats(); break;
            case Inventory.Type.hair: option_count = personalizationInventory.Hairs(); break;
            case Inventory.Type.shirt: option_count = personalizationInventory.Shirts(); break;
            case Inventory.Type.pant: option_count = personalizationInventory.Pants(); break;
            case Inventory.Type.shoes: option_count = personalizationInventory.Shoes(); break;
            case Inventory.Type.accessorie: option_count = personalizationInventory.Accessories(); break;
            default: break;
        }

        //Iterate throw the items by its type
        for (int i = 0; i < option_count; i++)
        {
            //Coger la opción para modificar
            int index = i;
            // index was copied from i above. All iterations share one loop variable i, so the
            // click lambdas capture this per-iteration copy to keep their own slot number. If they
            // captured i, every handler would see option_count. Child order therefore matches item
            // order before the reordering below.
            Option option = options.transform.GetChild(index).gameObject.GetComponent<Option>();
            option.type = item;

            //Ya no ser limitado previamente por otra opción
            option.Unrestrict();

            //Case by case preview of the character in game
            if (item == Inventory.Type.skin)
            {
                // Skins show only a color swatch, so each case tints the slot with the skin color.
                // Its click handler writes the texture and tint into that character's shared skin
                // material.
                switch (character)
                {
                    case Character.Type.boy:

                        option.gameObject.GetComponent<Image>().color = personalizationInventory.skins[index].color;

                        // The handler reads character and item when the click happens. The
                        // material it writes to was fixed when Show ran.
                        option.onClick = () =>
                        {
                            boySkin.mainTexture = personalizationInventory.skins[index]._texture;
                            boySkin.SetColor("_ColorTint",personalizationInventory.skins[index].color);

                            // Stores the skin index in the current character's record. Set later
                            // reads it back from the per-character Inventory.
                            personalization[character].skin = index;
                            setSelector?.Invoke(item);
                        };
                        break;

                    case Character.Type.girl:

                        option.gameObject.GetComponent<Image>().color = personalizationInventory.skins[index].color;

                        option.onClick = () =>
                        {
                            girlSkin.mainTexture = personalizationInventory.skins[index]._texture;
                            girlSkin.SetColor("_ColorTint",personalizationInventory.skins[index].color);

                            personalization[character].skin = index;
                            setSelector?.Invoke(item);
                        };
                        break;

                    case Character.Type.robot:

                        option.gameObject.GetComponent<Image>().color = personalizationInventory.skins[index].color;

                        option.onClick = () =>
                        {
                            robotSkin.mainTexture = personalizationInventory.skins[index]._texture;
                            robotSkin.SetColor("_ColorTint",personalizationInventory.skins[index].color);

                            personalization[character].skin = index;
                            setSelector?.Invoke(item);
                        };
                        break;

                    default:
                        break;
                }

                // Skin slots are always enabled and unlocked, whether obtained or restricted, and
                // they hide their sprite child because the Image color is the preview.
                option.Enable();
                if(option.locked.activeSelf) option.locked.SetActive(false);
                option.sprt.gameObject.SetActive(false);
            }
            else
            {
                // Every non-skin slot gets the same fixed background color. The item sprite is
                // shown on top of it, with its aspect ratio kept.
                option.gameObject.GetComponent<Image>().color = new Color(0, 0.54509807f, 0.5686275f);

                option.sprt.sprite = personalizationInventory[item, index]._sprite;
                option.sprt.preserveAspect = true;

                // One handler covers every non-skin category. The outer switch sends hat and hair
                // to MeshFilter swaps and everything else to toggling skinned GameObjects.
                option.onClick = () =>
                {
                    // Hides every object of the current category before one is shown, so only one
                    // shirt, pant, shoe or accessory stays active. Clean has no hat or hair case
                    // and does nothing for them.
                    Clean();

                    switch (item)
                    {
                        case Inventory.Type.skin:
                        case Inventory.Type.hat:
                        case Inventory.Type.hair:
                            switch (character)
                            {
                                case Character.Type.boy:
                                    switch (item)
                                    {
                                        case Inventory.Type.hat:
                                            // The two-argument restrictions indexer returns the
                                            // hair rule for this character and hat index, or null
                                            // when the hat allows any hair.
                                            HairRestriction boyHatRestriction = restrictions[character, index];

                                            if (boyHatRestriction != null)
                                            {
                                                if (boyHair.sharedMesh != boyHatRestriction.fakeHair)
                                                {
                                                    lastBoyHair = boyHair.sharedMesh;
                                                    boyHair.sharedMesh = boyHatRestriction.fakeHair;

                                                    lastBoyMaterial = boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                                                    boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = boyHatRestriction.material;
                                                }
                                            }
                                            else if (lastBoyHair != null)
                                            {
                                                // A hat without a rule puts back the hair that was
                                                // hidden under the last restricting hat, then clears
                                                // the saved values so the next restricting hat saves
                                                // afresh.
                                                boyHair.sharedMesh = lastBoyHair;
                                                lastBoyHair = null;

                                                boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastBoyMaterial;
                                                lastBoyMaterial = null;
                                            }

                                            // The hat mesh comes from the flat entry's Pitem, cast
                                            // to Mesh, together with the entry's _material. It is
                                            // set after the hair step, whichever path that step
                                            // took.
                                            boyHat.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                            boyHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            break;

                                        //Cambiar el cabello cuando el sombrero tenga una restricción
                                        case Inventory.Type.hair:

                                            if (boyHat.sharedMesh != null)
                                            {
                                                bool existRestriction = false;

                                                for (int j = 0; j < restrictions.hairs.Count; j++)
                                                {
                                                    if (restrictions.hairs[j].character == Character.Type.boy && index == restrictions.hairs[j].item && restrictions.hairs[j].targets[boy.hat])
                                                    {
                                                        // The chosen hair is saved as the real hair instead
                                                        // of being shown. A later unrestricting hat can then
                                                        // restore the hair the user actually picked.
                                                        lastBoyHair = (Mesh) personalizationInventory[item, index].Pitem;
                                                        boyHair.sharedMesh = restrictions.hairs[j].fakeHair;

                                                        lastBoyMaterial = personalizationInventory[item, index]._material;
                                                        boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[j].material;

                                                        existRestriction = true;
                                                        break;
                                                    }
                                                }

                                                // With no matching rule the chosen hair is shown
                                                // directly. Any saved hair is dropped, since the new
                                                // choice replaces it.
                                                if (!existRestriction)
                                                {
                                                    boyHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                    boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;

                                                    if (lastBoyHair != null)
                                                    {
                                                        lastBoyHair = null;
                                                        lastBoyMaterial = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without a hat the chosen hair is applied directly,
                                                // and lastBoyHair keeps whatever it held.
                                                boyHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            }
                                            break;

                                        default: break;
                                    }
                                    break;

                                // Same hat and hair handling as the boy case, with the girl's
                                // MeshFilters, saved fields and stored girl.hat.
                                case Character.Type.girl:
                                    switch (item)
                                    {
                                        case Inventory.Type.hat:
                                            HairRestriction girlHatRestriction = restrictions[character, index];

                                            if (girlHatRestriction != null)
                                            {
                                                if (girlHair.sharedMesh != girlHatRestriction.fakeHair)
                                                {
                                                    lastGirlHair = girlHair.sharedMesh;
                                                    girlHair.sharedMesh = girlHatRestriction.fakeHair;

                                                    lastGirlMaterial = girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                                                    girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = girlHatRestriction.material;
                                                }
                                            }
                                            else if (lastGirlHair != null)
                                            {
                                                girlHair.sharedMesh = lastGirlHair;
                                                lastGirlHair = null;

                                                girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastGirlMaterial;
                                                lastGirlMaterial = null;
                                            }

                                            girlHat.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                            girlHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            break;

                                        case Inventory.Type.hair:

                                            if (girlHat.sharedMesh != null)
                                            {
                                                bool existRestriction = false;

                                                for (int j = 0; j < restrictions.hairs.Count; j++)
                                                {
                                                    if (restrictions.hairs[j].character == Character.Type.girl && index == restrictions.hairs[j].item && restrictions.hairs[j].targets[girl.hat])
                                                    {
                                                        lastGirlHair = (Mesh) personalizationInventory[item, index].Pitem;
                                                        girlHair.sharedMesh = restrictions.hairs[j].fakeHair;

                                                        lastGirlMaterial = personalizationInventory[item, index]._material;
                                                        girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[j].material;

                                                        existRestriction = true;
                                                        break;
                                                    }
                                                }

                                                if (!existRestriction)
                                                {
                                                    girlHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                    girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;

                                                    if (lastGirlHair != null)
                                                    {
                                                        lastGirlHair = null;
                                                        lastGirlMaterial = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                girlHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            }
                                            break;

                                        default: break;
                                    }
                                    break;

                                // Same hat and hair handling as the boy case, with the robot's
                                // MeshFilters, saved fields and stored robot.hat.
                                case Character.Type.robot:
                                    switch (item)
                                    {
                                        case Inventory.Type.hat:
                                            HairRestriction robotHatRestriction = restrictions[character, index];

                                            if (robotHatRestriction != null)
                                            {
                                                if (robotHair.sharedMesh != robotHatRestriction.fakeHair)
                                                {
                                                    lastRobotHair = robotHair.sharedMesh;
                                                    robotHair.sharedMesh = robotHatRestriction.fakeHair;

                                                    lastRobotMaterial = robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                                                    robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = robotHatRestriction.material;
                                                }
                                            }
                                            else if (lastRobotHair != null)
                                            {
                                                robotHair.sharedMesh = lastRobotHair;
                                                lastRobotHair = null;

                                                robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastRobotMaterial;
                                                lastRobotMaterial = null;
                                            }

                                            robotHat.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                            robotHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            break;

                                        case Inventory.Type.hair:

                                            if (robotHat.sharedMesh != null)
                                            {
                                                bool existRestriction = false;

                                                for (int j = 0; j < restrictions.hairs.Count; j++)
                                                {
                                                    if (restrictions.hairs[j].character == Character.Type.robot && index == restrictions.hairs[j].item && restrictions.hairs[j].targets[robot.hat])
                                                    {
                                                        lastRobotHair = (Mesh) personalizationInventory[item, index].Pitem;
                                                        robotHair.sharedMesh = restrictions.hairs[j].fakeHair;

                                                        lastRobotMaterial = personalizationInventory[item, index]._material;
                                                        robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[j].material;

                                                        existRestriction = true;
                                                        break;
                                                    }
                                                }

                                                if (!existRestriction)
                                                {
                                                    robotHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                    robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;

                                                    if (lastRobotHair != null)
                                                    {
                                                        lastRobotHair = null;
                                                        lastRobotMaterial = null;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                robotHair.sharedMesh = (Mesh) personalizationInventory[item, index].Pitem;
                                                robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;
                                            }
                                            break;

                                        default: break;
                                    }
                                    break;

                                default: break;
                            }

                            // Records the index only after the preview has been updated. The hair
                            // rules above read the previous hat index from the record, so a hat's
                            // own index is stored only once its hair handling is done.
                            switch (item)
                            {
                                case Inventory.Type.hat: personalization[character].hat = index; break;
                                case Inventory.Type.hair: personalization[character].hair = index; break;
                                default: break;
                            }
                            break;

                        default:
                            // The flat entry's Pitem is only a presence check. The object that is
                            // actually shown comes from the per-character Inventory field through
                            // this.personalizationInventory[character, item, index].
                            if (personalizationInventory[item, index].Pitem!=null)
                            {
                                GameObject itemObject = (GameObject) this.personalizationInventory[character, item, index].Pitem;

                                // Sets the primary material slot first. A renderer with several
                                // slots then has all of its slots replaced below.
                                itemObject.GetComponent<SkinnedMeshRenderer>().sharedMaterial = personalizationInventory[item, index]._material;

                                if (itemObject.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                                {
                                    // A new Material array starts with every entry null, so the
                                    // loop puts the item material in every slot. Example: a
                                    // renderer with 3 slots ends with [m, m, m], all the same
                                    // material.
                                    Material[] mergeTemplate = new Material[itemObject.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];

                                    for (int j = 0; j < mergeTemplate.Length; j++)
                                    {
                                        if (mergeTemplate[j] == null)
                                        {
                                            mergeTemplate[j] = personalizationInventory[item, index]._material;
                                        }
                                    }

                                    itemObject.GetComponent<SkinnedMeshRenderer>().sharedMaterials = mergeTemplate;
                                }

                                // Clean already hid the other objects of this category, so this
                                // object is the only one active among them.
                                itemObject.SetActive(true);
                            }

                            // Stores the index in the field that matches the category. A category
                            // not listed here changes the preview but is not saved.
                            switch (item)
                            {
                                case Inventory.Type.shirt: personalization[character].shirt = index; break;
                                case Inventory.Type.pant: personalization[character].pant = index; break;
                                case Inventory.Type.shoes: personalization[character].shoes = index; break;
                                case Inventory.Type.accessorie: personalization[character].accessorie = index; break;
                                default: break;
                            }
                            break;
                    }

                    // Runs once per click for every non-skin path, after the preview and record
                    // have been updated.
                    setSelector?.Invoke(item);
                };

                // Non-skin slots show their item sprite. A slot reused from an earlier skin
                // listing would otherwise keep the sprite child hidden.
                option.sprt.gameObject.SetActive(true);

                //Deshabilitar opción cuando no está disponible
                if (!personalizationInventory[item, index].obtained || restrictions[character, item, index])
                {
                    // An option is disabled if it is not obtained or if the three-argument
                    // restrictions indexer flags it for this character. The lock overlay shows
                    // only for the not-obtained case. The reordering below uses that overlay to
                    // tell the two kinds of unavailable option apart.
                    option.Disable();

                    if(!personalizationInventory[item, index].obtained) option.locked.SetActive(true);
                    else if (option.locked.activeSelf) option.locked.SetActive(false);

                    // A flagged option also gets Restrict(). Unrestrict() at the top of the loop
                    // clears this marking when the slot is refilled.
                    if (restrictions[character, item, index])
                    {
                        option.Restrict();
                    }
                }
                //Habilitar la opción cuando está disponible
                else
                {
                    // An available option is enabled and any lock overlay left from an earlier
                    // listing is hidden.
                    option.Enable();
                    if (option.locked.activeSelf) option.locked.SetActive(false);
                }
            }

            // Activated last, after its content and state are set.
            option.gameObject.SetActive(true);
        }

        //Deshabilitar espacios para opciones ya disponibles
        for (int i = option_count; i < options.childCount; i++)
        {
            // Children past option_count belong to no item in this category and are hidden. Their
            // old handlers and sprites stay attached until a later Show reuses them.
            options.GetChild(i).gameObject.SetActive(false);
        }

        //Rajustar tamaño de container de las opciones
        GridLayoutGroup grid = options.gameObject.GetComponent<GridLayoutGroup>();
        // The height fits the rows of three with 425 units per extra row. Example: 7 options give
        // (7-1)/3 = 2, so the height is top padding + cellSize.y + 850. For 0 options, integer
        // division gives -1/3 = 0, so one row's height remains.
        options.sizeDelta = new Vector2(
            options.sizeDelta.x,
            grid.padding.top + grid.cellSize.y + 425*((option_count-1)/3)
        );

        // Sets the grandparent ScrollRect's verticalNormalizedPosition to 1, which is the top, so
        // each new listing starts at its first row.
        options.parent.parent.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        //Reubicar opciones en orden lógico
        //01. Metter opciones habilitadas en el principio
        List<int> mergableAvailableOptions = new List<int>();
        // Ordering pass 1: collects the indices of interactable options in child order.
        for (int i = 0; i < option_count; i++)
        {
            if (options.GetChild(i).gameObject.GetComponent<Button>().interactable)
            {
                mergableAvailableOptions.Add(i);
            }
        }

        for (int i = 0; i < mergableAvailableOptions.Count; i++)
        {
            // Moves the k-th available option onto the home position stored on slot k's Option.
            // Example: if only children 1 and 3 are interactable, child 1 takes slot 0's position
            // and child 3 takes slot 1's. Positions are read from Option.localPosition, not the
            // current RectTransform, so earlier moves do not throw the result off.
            options.GetChild(mergableAvailableOptions[i]).gameObject.GetComponent<RectTransform>().localPosition = options.GetChild(i).gameObject.GetComponent<Option>().localPosition;
        }

        //02. Metter opciones restringibles, al menos estando habilitadas
        List<int> mergableLockedOptions = new List<int>();
        // Ordering pass 2: collects options that are not interactable and have no lock overlay,
        // which means obtained but restricted.
        for (int i = 0; i < option_count; i++)
        {
            if (!options.GetChild(i).gameObject.GetComponent<Button>().interactable
                && !options.GetChild(i).gameObject.GetComponent<Option>().locked.activeSelf)
            {
                mergableLockedOptions.Add(i);
            }
        }

        for (int i = mergableAvailableOptions.Count; i < mergableAvailableOptions.Count + mergableLockedOptions.Count; i++)
        {
            // Restricted options take the slots right after the available ones. The loop runs over
            // slot numbers and subtracts the first group's size to index this list.
            options.GetChild(mergableLockedOptions[i-mergableAvailableOptions.Count]).gameObject.GetComponent<RectTransform>().localPosition = options.GetChild(i).gameObject.GetComponent<Option>().localPosition;
        }
        
        //03. Colocar obtenibles pero restringidos al final
        List<int> mergableMissedAvailableOptions = new List<int>();
        // Ordering pass 3: collects options with the lock overlay showing, which means not
        // obtained.
        for (int i = 0; i < option_count; i++)
        {
            if (options.GetChild(i).gameObject.GetComponent<Option>().locked.activeSelf)
            {
                mergableMissedAvailableOptions.Add(i);
            }
        }

        // Locked options fill the remaining slots up to option_count. This indexes the third list
        // by offset, so it expects the three groups together to number option_count.
        for (int i = mergableAvailableOptions.Count+mergableLockedOptions.Count; i < option_count; i++)
        {
            options.GetChild(mergableMissedAvailableOptions[i - (mergableAvailableOptions.Count + mergableLockedOptions.Count)]).gameObject.GetComponent<RectTransform>().localPosition = options.GetChild(i).gameObject.GetComponent<Option>().localPosition;
        }
        

        //Ordenar cabello para que el último sea el último disponible
        if (item == Inventory.Type.hair)
        {
            // Walks back to the last active option. Every slot below option_count was activated
            // above, so for a non-empty listing this is child option_count-1.
            for (int i = option_count-1; i >= 0; i--)
            {
                if (options.GetChild(i).gameObject.activeSelf)
                {
                    RectTransform lastHair = options.GetChild(i).gameObject.GetComponent<RectTransform>();
                    Vector3 originalLastHairPosition = lastHair.localPosition;
                    // Position of child 0 after the reordering above, not necessarily slot 0's
                    // home position. The last hair option is moved onto it at the end.
                    Vector3 firstHairPosition = options.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition;
                    //Encontrar orden lógico
                    List<RectTransform> hairs = new List<RectTransform>();

                    // Rebuilds a list with interactable options first and the rest after, each
                    // group in child order, to match the order set by the passes above.
                    for (int j = 0; j < option_count; j++)
                    {
                        if (options.GetChild(j).gameObject.GetComponent<Button>().interactable)
                        {
                            hairs.Add(options.GetChild(j).gameObject.GetComponent<RectTransform>());
                        }
                    }

                    for (int j = 0; j < option_count; j++)
                    {
                        if (!options.GetChild(j).gameObject.GetComponent<Button>().interactable)
                        {
                            hairs.Add(options.GetChild(j).gameObject.GetComponent<RectTransform>());
                        }
                    }
                    //Subir pelos para colocar el último al final
                    for (int j = 0; j < hairs.Count-1; j++)
                    {
                        // Shifts each available hair one place toward the end by giving it its
                        // successor's position. Example with four available hairs at p0..p3:
                        // c0→p1, c1→p2, c2→p3. The last hair then goes to p0, so the final hair
                        // rotates to the front.
                        if (hairs[j + 1].gameObject.GetComponent<Button>().interactable)
                        {
                            hairs[j].localPosition = hairs[j + 1].localPosition;
                        }
                        else
                        {
                            // The first entry whose successor is unavailable takes the last hair's
                            // original position, and the shift stops there. Unavailable options
                            // keep their places.
                            hairs[j].localPosition = originalLastHairPosition;
                            break;
                        }
                    }

                    //Colocar el último pelo
                    lastHair.localPosition = firstHairPosition;

                    // Only the last active option is rotated. The break ends the backward search.
                    break;
                }
            }
        }
    }
    //Set predata
    /// <summary>
    /// Set saved personalization data
    /// </summary>
    public void Set()
    {
        // Applies the current character's saved record to the preview. The click handlers do the
        // same work one slot at a time. Here the per-character Inventory field supplies the data,
        // and its entries' texture and material are used.
        switch (character)
        {
            case Character.Type.boy:
                //Cleaning
                Clean(Inventory.Type.skin);

                // The saved skin index selects both the texture and the _ColorTint of the shared
                // skin material. The skins list must contain that index.
                boySkin.mainTexture = personalizationInventory.boySkins[boy.skin].texture;
                boySkin.SetColor("_ColorTint", personalizationInventory.boySkins[boy.skin].color);

                // Hat handling runs before hair on purpose. The hair step reads boyHat.sharedMesh
                // to decide whether a hat rule can apply, so it must see the restored hat.
                if (personalizationInventory.boyHats.Count > 0)
                {
                    // Looks up the hair rule for the saved hat. Its swap and restore logic matches
                    // the click handler, so saved and clicked choices give the same preview.
                    HairRestriction hairRestriction = restrictions[character, boy.hat];

                    if (hairRestriction != null)
                    {
                        if (boyHair.sharedMesh != hairRestriction.fakeHair)
                        {
                            lastBoyHair = boyHair.sharedMesh;
                            boyHair.sharedMesh = hairRestriction.fakeHair;

                            lastBoyMaterial = boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                            boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = hairRestriction.material;
                        }
                    }
                    else if (lastBoyHair != null)
                    {
                        boyHair.sharedMesh = lastBoyHair;
                        lastBoyHair = null;

                        boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastBoyMaterial;
                        lastBoyMaterial = null;
                    }

                    boyHat.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hat, boy.hat].Pitem;
                    boyHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hat, boy.hat].material;
                }

                // Matches rules against the saved hair and hat indices. A match keeps the real
                // hair in lastBoyHair so a later unrestricting hat can restore it.
                if (personalizationInventory.boyHairs.Count > 0)
                {
                    if (boyHat.sharedMesh != null)
                    {
                        bool existsRestriction = false;

                        for (int i = 0; i < restrictions.hairs.Count; i++)
                        {
                            if (restrictions.hairs[i].character == Character.Type.boy && boy.hair == restrictions.hairs[i].item && restrictions.hairs[i].targets[boy.hat])
                            {
                                lastBoyHair = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, boy.hair].Pitem;
                                boyHair.sharedMesh = restrictions.hairs[i].fakeHair;

                                lastBoyMaterial = personalizationInventory[character, Inventory.Type.hair, boy.hair].material;
                                boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[i].material;

                                existsRestriction = true;
                                break;
                            }
                        }

                        if (!existsRestriction)
                        {
                            boyHair.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, boy.hair].Pitem;
                            boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, boy.hair].material;

                            if (lastBoyHair != null)
                            {
                                lastBoyHair = null;
                                lastBoyMaterial = null;
                            }
                        }
                    }
                    else
                    {
                        boyHair.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, boy.hair].Pitem;
                        boyHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, boy.hair].material;
                    }
                }
                
                //Setting
                Clean(Inventory.Type.shirt);

                // Each clothing category is first hidden through Clean(type) and then shown only
                // if that list is non-empty and the saved entry has an object.
                if (personalizationInventory.boyShirts.Count > 0 && this.personalizationInventory[character, Inventory.Type.shirt, boy.shirt].Pitem!=null)
                {
                    GameObject shirt = (GameObject) this.personalizationInventory[character, Inventory.Type.shirt, boy.shirt].Pitem;

                    shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shirt, boy.shirt].material;

                    // Gives every material slot of the saved shirt the same material, as in the
                    // click handler's multi-slot case.
                    if (shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                    {
                        Material[] mergeTemplate = new Material[shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];

                        for (int i = 0; i < mergeTemplate.Length; i++)
                        {
                            if (mergeTemplate[i] == null)
                            {
                                mergeTemplate[i] = this.personalizationInventory[character, Inventory.Type.shirt, boy.shirt].material;
                            }
                        }

                        shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterials = mergeTemplate;
                    }

                    shirt.SetActive(true);
                }

                Clean(Inventory.Type.pant);

                if (personalizationInventory.boyPants.Count > 0 && this.personalizationInventory[character, Inventory.Type.pant, boy.pant].Pitem!=null)
                {
                    GameObject pant = (GameObject) this.personalizationInventory[character, Inventory.Type.pant, boy.pant].Pitem;

                    pant.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.pant, boy.pant].material;

                    pant.SetActive(true);
                }

                Clean(Inventory.Type.shoes);

                if (personalizationInventory.boyShoes.Count > 0 && this.personalizationInventory[character, Inventory.Type.shoes, boy.shoes].Pitem!=null)
                {
                    GameObject shoe = (GameObject) this.personalizationInventory[character, Inventory.Type.shoes, boy.shoes].Pitem;

                    shoe.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shoes, boy.shoes].material;

                    shoe.SetActive(true);
                }

                Clean(Inventory.Type.accessorie);

                if (personalizationInventory.boyAccessories.Count > 0 && this.personalizationInventory[character, Inventory.Type.accessorie, boy.accessorie].Pitem!=null)
                {
                    GameObject accessorie = (GameObject) this.personalizationInventory[character, Inventory.Type.accessorie, boy.accessorie].Pitem;

                    accessorie.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.accessorie, boy.accessorie].material;

                    accessorie.SetActive(true);
                }

                break;

            // Same sequence as the boy case, using the girl's record and lists.
            case Character.Type.girl:
                //Cleaning
                Clean(Inventory.Type.skin);

                girlSkin.mainTexture = personalizationInventory.girlSkins[girl.skin].texture;
                girlSkin.SetColor("_ColorTint", personalizationInventory.girlSkins[girl.skin].color);

                if (personalizationInventory.girlHats.Count > 0)
                {
                    HairRestriction hairRestriction = restrictions[character, girl.hat];

                    if (hairRestriction != null)
                    {
                        if (girlHair.sharedMesh != hairRestriction.fakeHair)
                        {
                            lastGirlHair = girlHair.sharedMesh;
                            girlHair.sharedMesh = hairRestriction.fakeHair;

                            lastGirlMaterial = girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                            girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = hairRestriction.material;
                        }
                    }
                    else if (lastGirlHair != null)
                    {
                        girlHair.sharedMesh = lastGirlHair;
                        lastGirlHair = null;

                        girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastGirlMaterial;
                        lastGirlMaterial = null;
                    }

                    girlHat.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hat, girl.hat].Pitem;
                    girlHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hat, girl.hat].material;
                }

                if (personalizationInventory.girlHairs.Count > 0)
                {
                    if (girlHat.sharedMesh != null)
                    {
                        bool existsRestriction = false;

                        for (int i = 0; i < restrictions.hairs.Count; i++)
                        {
                            if (restrictions.hairs[i].character == Character.Type.girl && girl.hair == restrictions.hairs[i].item && restrictions.hairs[i].targets[girl.hat])
                            {
                                lastGirlHair = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, girl.hair].Pitem;
                                girlHair.sharedMesh = restrictions.hairs[i].fakeHair;

                                lastGirlMaterial = personalizationInventory[character, Inventory.Type.hair, girl.hair].material;
                                girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[i].material;

                                existsRestriction = true;
                                break;
                            }
                        }

                        if (!existsRestriction)
                        {
                            girlHair.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, girl.hair].Pitem;
                            girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, girl.hair].material;

                            if (lastGirlHair != null)
                            {
                                lastGirlHair = null;
                                lastGirlMaterial = null;
                            }
                        }
                    }
                    else
                    {
                        girlHair.sharedMesh = (Mesh) this.personalizationInventory[character, Inventory.Type.hair, girl.hair].Pitem;
                        girlHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, girl.hair].material;
                    }
                }

                //Setting
                Clean(Inventory.Type.shirt);

                if (personalizationInventory.girlShirts.Count > 0 && this.personalizationInventory[character, Inventory.Type.shirt, girl.shirt].Pitem!=null)
                {
                    GameObject shirt = (GameObject) this.personalizationInventory[character, Inventory.Type.shirt, girl.shirt].Pitem;

                    shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shirt, girl.shirt].material;

                    shirt.SetActive(true);
                }

                Clean(Inventory.Type.pant);

                if (personalizationInventory.girlPants.Count > 0 && this.personalizationInventory[character, Inventory.Type.pant, girl.pant].Pitem!=null)
                {
                    GameObject pant = (GameObject) this.personalizationInventory[character, Inventory.Type.pant, girl.pant].Pitem;

                    pant.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.pant, girl.pant].material;

                    pant.SetActive(true);
                }

                Clean(Inventory.Type.shoes);

                if (personalizationInventory.girlShoes.Count > 0 && this.personalizationInventory[character, Inventory.Type.shoes, girl.shoes].Pitem!=null)
                {
                    GameObject shoe = (GameObject) this.personalizationInventory[character, Inventory.Type.shoes, girl.shoes].Pitem ;

                    shoe.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shoes, girl.shoes].material;

                    shoe.SetActive(true);
                }

                Clean(Inventory.Type.accessorie);

                if (personalizationInventory.girlAccessories.Count > 0 && this.personalizationInventory[character, Inventory.Type.accessorie, girl.accessorie].Pitem!=null)
                {
                    GameObject accessorie = (GameObject) this.personalizationInventory[character, Inventory.Type.accessorie, girl.accessorie].Pitem;

                    accessorie.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.accessorie, girl.accessorie].material;

                    accessorie.SetActive(true);
                }
                
                break;

            // Same sequence as the boy case, using the robot's record and lists.
            case Character.Type.robot:
                //Cleaning
                Clean(Inventory.Type.skin);

                robotSkin.mainTexture = personalizationInventory.robotSkins[robot.skin].texture;
                robotSkin.SetColor("_ColorTint", personalizationInventory.robotSkins[robot.skin].color);

                if (personalizationInventory.robotHats.Count > 0)
                {
                    HairRestriction hairRestriction = restrictions[character, robot.hat];

                    if (hairRestriction != null)
                    {
                        if (robotHair.sharedMesh != hairRestriction.fakeHair)
                        {
                            lastRobotHair = robotHair.sharedMesh;
                            robotHair.sharedMesh = hairRestriction.fakeHair;

                            lastRobotMaterial = robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial;
                            robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = hairRestriction.material;
                        }
                    }
                    else if (lastRobotHair != null)
                    {
                        robotHair.sharedMesh = lastRobotHair;
                        lastRobotHair = null;

                        robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = lastRobotMaterial;
                        lastRobotMaterial = null;
                    }

                    robotHat.sharedMesh = (Mesh) personalizationInventory[character, Inventory.Type.hat, robot.hat].Pitem;
                    robotHat.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hat, robot.hat].material;
                }

                if (personalizationInventory.robotHairs.Count > 0)
                {
                    if (robotHat.sharedMesh != null)
                    {
                        bool existsRestriction = false;

                        for (int i = 0; i < restrictions.hairs.Count; i++)
                        {
                            if (restrictions.hairs[i].character == Character.Type.robot && robot.hair == restrictions.hairs[i].item && restrictions.hairs[i].targets[robot.hat])
                            {
                                lastRobotHair = (Mesh) personalizationInventory[character, Inventory.Type.hair, robot.hair].Pitem;
                                robotHair.sharedMesh = restrictions.hairs[i].fakeHair;

                                lastRobotMaterial = personalizationInventory[character, Inventory.Type.hair, robot.hair].material;
                                robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = restrictions.hairs[i].material;

                                existsRestriction = true;
                                break;
                            }
                        }

                        if (!existsRestriction)
                        {
                            robotHair.sharedMesh = (Mesh) personalizationInventory[character, Inventory.Type.hair, robot.hair].Pitem;
                            robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, robot.hair].material;

                            if (lastRobotHair != null)
                            {
                                lastRobotHair = null;
                                lastRobotMaterial = null;
                            }
                        }
                    }
                    else
                    {
                        robotHair.sharedMesh = (Mesh) personalizationInventory[character, Inventory.Type.hair, robot.hair].Pitem;
                        robotHair.gameObject.GetComponent<MeshRenderer>().sharedMaterial = personalizationInventory[character, Inventory.Type.hair, robot.hair].material;
                    }
                }

                //Setting
                Clean(Inventory.Type.shirt);

                if (personalizationInventory.robotShirts.Count > 0 && this.personalizationInventory[character, Inventory.Type.shirt, robot.shirt].Pitem!=null)
                {
                    GameObject shirt = (GameObject) this.personalizationInventory[character, Inventory.Type.shirt, robot.shirt].Pitem;

                    shirt.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shirt, robot.shirt].material;

                    shirt.SetActive(true);
                }

                Clean(Inventory.Type.pant);

                if (personalizationInventory.robotPants.Count > 0 && this.personalizationInventory[character, Inventory.Type.pant, robot.pant].Pitem!=null)
                {
                    GameObject pant = (GameObject) this.personalizationInventory[character, Inventory.Type.pant, robot.pant].Pitem;

                    pant.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.pant, robot.pant].material;

                    pant.SetActive(true);
                }

                Clean(Inventory.Type.shoes);

                if (personalizationInventory.robotShoes.Count > 0 && this.personalizationInventory[character, Inventory.Type.shoes, robot.shoes].Pitem!=null)
                {
                    GameObject shoe = (GameObject) this.personalizationInventory[character, Inventory.Type.shoes, robot.shoes].Pitem;

                    shoe.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.shoes, robot.shoes].material;

                    shoe.SetActive(true);
                }

                Clean(Inventory.Type.accessorie);

                if (personalizationInventory.robotAccessories.Count > 0 && this.personalizationInventory[character, Inventory.Type.accessorie, robot.accessorie].Pitem!=null)
                {
                    GameObject accessorie = (GameObject) this.personalizationInventory[character, Inventory.Type.accessorie, robot.accessorie].Pitem;

                    accessorie.GetComponent<SkinnedMeshRenderer>().sharedMaterial = this.personalizationInventory[character, Inventory.Type.accessorie, robot.accessorie].material;

                    accessorie.SetActive(true);
                }

                break;

            default: break;
        }
    }

    /// <summary>
    /// Sets the current character's "Show" Animator bool to true and activates its lantern.
    /// ChangeToIdleMode reverses both.
    /// </summary>
    public void ChangeToLanternMode()
    {
        switch (character)
        {
            case Character.Type.boy:
                boyAntr.SetBool("Show", true);
                boyLantern.SetActive(true);
                break;

            case Character.Type.girl:
                girlAntr.SetBool("Show", true);
                girlLantern.SetActive(true);
                break;

            case Character.Type.robot:
                robotAntr.SetBool("Show", true);
                robotLantern.SetActive(true);
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Sets "Show" back to false and hides the lantern of the current character only. A character
    /// changed in between is not reset.
    /// </summary>
    public void ChangeToIdleMode()
    {
        switch (character)
        {
            case Character.Type.boy:
                boyAntr.SetBool("Show", false);
                boyLantern.SetActive(false);
                break;

            case Character.Type.girl:
                girlAntr.SetBool("Show", false);
                girlLantern.SetActive(false);
                break;

            case Character.Type.robot:
                robotAntr.SetBool("Show", false);
                robotLantern.SetActive(false);
                break;

            default:
                break;
        }
    }

    //Add effect to the character lantern
    public void AddLight(Color color, bool attack = true)
    {
        // Runs as a coroutine so the attack animation can play before the lantern color changes.
        StartCoroutine(AddLightCoroutine(color, attack));
    }

    /// <summary>
    /// With attack true, it fires the "attack" trigger and waits a per-character delay first. It
    /// then updates the points display and instructions and colors the current character's lantern,
    /// glow and light.
    /// </summary>
    IEnumerator AddLightCoroutine(Color color, bool attack = true)
    {
        Color traduce = new Color();

        // The default case handles the robot and any other character value, so every call with
        // attack true waits before the color change.
        if (attack)
            switch (character)
            {
                case Character.Type.boy:
                    boyAntr.SetTrigger("attack");
                    // These waits use scaled time. With a time scale of 0 they would never finish,
                    // which is why Awake resets it.
                    yield return new WaitForSeconds(1f);
                    break;

                case Character.Type.girl:
                    girlAntr.SetTrigger("attack");
                    yield return new WaitForSeconds(1.03f);
                    break;

                default:
                    robotAntr.SetTrigger("attack");
                    yield return new WaitForSeconds(1.05f);
                    break;
            }

        // Puts a fixed "10" in the points text found through _PointsText, then tweens the
        // background to the lantern color at full alpha over 0.25 seconds.
        _PointsText.text = "10";
        LeanTween.color(pointsBackgorund.transform as RectTransform, new Color(color.r,color.g,color.b,1f), 0.25f);
        // ToHtmlStringRGB returns six hex digits without a leading '#', so the template adds '#'.
        // Example: pure red gives "FF0000" and the tag <color=#FF0000>.
        string done = ColorUtility.ToHtmlStringRGB(color);
        instructions.text = $"Selecciona <b><color=#{done}>4</color></b>con el que más afinidad tengas y <b><color=#{done}>1</color></b>el que menos";


        // Each case writes the color into the lantern's shared material and reads it back. The
        // glow sprite and point light then use that value, and the light intensity is set to 1.3.
        switch (character)
        {
            case Character.Type.boy:
                {
                    MeshRenderer _lantern = boyLantern.GetComponent<MeshRenderer>();
                    // This is the shared material, so every renderer using it changes color. Awake
                    // and OnApplicationQuit reset it to white.
                    _lantern.sharedMaterial.SetColor("_Color", color);
                    traduce = _lantern.sharedMaterial.GetColor("_Color");

                    boyGlow.color = traduce;
                    boyLight.color = traduce;
                    boyLight.intensity = 1.3f;
                }
                break;

            case Character.Type.girl:
                {
                    MeshRenderer _lantern = girlLantern.GetComponent<MeshRenderer>();

                    _lantern.sharedMaterial.SetColor("_Color", color);
                    traduce = _lantern.sharedMaterial.GetColor("_Color");

                    girlGlow.color = traduce;
                    girlLight.color = traduce;
                    girlLight.intensity = 1.3f;
                }
                break;

            // The default case colors the robot's lantern for any character other than boy and
            // girl, matching the attack switch above.
            default:
                {
                    MeshRenderer _lantern = robotLantern.GetComponent<MeshRenderer>();
                    _lantern.sharedMaterial.SetColor("_Color", color);
                    traduce = _lantern.sharedMaterial.GetColor("_Color");

                    robotGlow.color = traduce;
                    robotLight.color = traduce;
                    robotLight.intensity = 1.3f;
                }
                break;
        }
    }

    /// <summary>
    /// Activates the chest and makes it non-clickable. It also sets the callback that shows the
    /// to-city button when the chest opens.
    /// </summary>
    public void ActiveChest()
    {
        chest.SetActive(true);
        ChestMenu chestMenu = chest.gameObject.GetComponent<ChestMenu>();

        chestMenu.clickable = false;

        // Assigns the callback rather than adding to it, so any earlier onOpen handler on this
        // chest is replaced.
        chestMenu.onOpen = () =>
        {
            toCityeBtn.gameObject.SetActive(true);
        };
    }
    //END PERSONALIZATION METHODS

    //BEGIN CLEANER METHODS

    //PRIVATE

    /// <summary>
    /// Clean all the items are enabled and disable them
    /// </summary>
    private void Clean()
    {
        //Get the number of objectst by item type

        FlatInventory personalizationInventory = FlatInventory.instance;

        // Number of entries in the current category. Hat and hair fall to 0, so Clean hides
        // nothing for them.
        int lenght = 0;

        switch (item)
        {
            case Inventory.Type.skin: lenght = personalizationInventory.Skins(); break;
            case Inventory.Type.shirt: lenght = personalizationInventory.Shirts(); break;
            case Inventory.Type.pant: lenght = personalizationInventory.Pants(); break;
            case Inventory.Type.shoes: lenght = personalizationInventory.Shoes(); break;
            case Inventory.Type.accessorie: lenght = personalizationInventory.Accessories(); break;
            default: lenght = 0; break;
        }

        //Iterate throw every item and disable them
        for (int i = 0; i < lenght; i++)
        {
            // Checks the flat inventory's Pitem but deactivates the object taken from the
            // per-character Inventory field. The two must list the same items at the same indices
            // for the cast and deactivation to reach the right object.
            if(personalizationInventory[item, i].Pitem != null) ((GameObject) this.personalizationInventory[character, item, i].Pitem).SetActive(false);
        }
    }

    //Overloads
    /// <summary>
    /// Clean all the items are enabled and disable them
    /// </summary>
    ///<param name="item">Which type of item will be cleaned</param>
    private void Clean(Inventory.Type item)
    {
        //Get the number of objectst by item type
        FlatInventory personalizationInventory = FlatInventory.instance;

        // Same as Clean() but for the category passed in, which shadows the item field. Set uses
        // it to clear each category before showing the saved piece.
        int lenght = 0;

        switch (item)
        {
            case Inventory.Type.skin: lenght = personalizationInventory.Skins(); break;
            case Inventory.Type.shirt: lenght = personalizationInventory.Shirts(); break;
            case Inventory.Type.pant: lenght = personalizationInventory.Pants(); break;
            case Inventory.Type.shoes: lenght = personalizationInventory.Shoes(); break;
            case Inventory.Type.accessorie: lenght = personalizationInventory.Accessories(); break;
            default: lenght = 0; break;
        }

        //Iterate throw every item and disable them
        for (int i = 0; i < lenght; i++)
        {
            // Deactivates every object of that category for the current character. Afterward at
            // most the single piece activated by the caller is visible.
            if (personalizationInventory[item, i].Pitem != null) ((GameObject) this.personalizationInventory[character, item, i].Pitem).SetActive(false);
        }
    }
    //END CLEANER METHOD


    //RETURN THE PLAYER DATA TO THE DEFAULT VALUE
    void OnApplicationQuit()
    {
        // Skin materials are shared assets, so each one is put back to its first skin entry. Each
        // skins list needs at least one entry for this to work.
        boySkin.mainTexture = personalizationInventory.boySkins[0].texture;
        boySkin.SetColor("_ColorTint", personalizationInventory.boySkins[0].color);

        girlSkin.mainTexture = personalizationInventory.girlSkins[0].texture;
        girlSkin.SetColor("_ColorTint", personalizationInventory.girlSkins[0].color);

        robotSkin.mainTexture = personalizationInventory.robotSkins[0].texture;
        robotSkin.SetColor("_ColorTint", personalizationInventory.robotSkins[0].color);

        // Returns the three shared lantern materials to white, the state Awake also starts from.
        boyLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
        girlLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
        robotLantern.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_Color", Color.white);
    }
}
