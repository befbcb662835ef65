/*
 * Dresses a three-body avatar (boy, girl, robot) from a personalization record of integer indices.
 * Awake picks the record from a saved JSON file or from LogConfiguration, depending on the
 * Configuration resource, and shows only the chosen body. It then sets hat, hair, skin and
 * clothing from the Personalization.Inventory on that body's parent. When a scene material set is
 * enabled, it swaps the worn materials for same-named ones from that set. Dress repeats the
 * dressing steps for a record passed in at runtime. Both write the chosen body into the type field
 * read through Ptype, and both rely on the record's indices being in range for the inventory
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Attributes;
using Personalization;
using Utilities;

/// <summary>
/// Holds Inspector references to each body root and to its hat, hair and skin child objects. The
/// Title, Subtitle, Indent and Space arguments only lay these fields out in the Inspector and
/// change no behaviour.
/// </summary>
public class Character : MonoBehaviour
{
    [Title("Information", order = 0)]
    [SerializeField] private Type type;
    [Space(order = 1)]
    [Subtitle("Characters", 0, order = 2), Indent(1, order = 3), SerializeField] private GameObject boy;
    /// <summary>
    /// Hat and hair objects need a MeshFilter and a MeshRenderer, whose mesh and material are
    /// swapped. Skin objects need a SkinnedMeshRenderer, whose material is edited in place rather
    /// than replaced.
    /// </summary>
    [Indent(2, order = 4), SerializeField] private GameObject boyHat;
    [Indent(2, order = 5), SerializeField] private GameObject boyHair;
    [Indent(2, order = 6), SerializeField] private GameObject boySkin;
    [Indent(1, order = 7), SerializeField] private GameObject girl;
    [Indent(2, order = 8), SerializeField] private GameObject girlHat;
    [Indent(2, order = 9), SerializeField] private GameObject girlHair;
    [Indent(2, order = 10), SerializeField] private GameObject girlSkin;
    /// <summary>
    /// The robot has only hat and skin objects; no hair field exists for it, and the robot branches
    /// set only those two parts plus clothing.
    /// </summary>
    [Indent(1, order = 11), SerializeField] private GameObject robot;
    [Indent(2, order = 12), SerializeField] private GameObject robotHat;
    [Indent(2, order = 13), SerializeField] private GameObject robotSkin;
    /// <summary>
    /// When false, Awake still reads the record and sets type, but leaves bodies, meshes and
    /// clothing untouched; the material set swap and the Inventory removal at the end of Awake
    /// still run.
    /// </summary>
    [Subtitle("Configurations", 0, order = 13), Indent(1, order = 14), SerializeField] private bool loadOnAwake = true;
    /// <summary>
    /// When its Pset is true, Awake replaces each worn material with the entry of the same name in
    /// Pmaterials[Pconfiguration], using the list for the chosen body.
    /// </summary>
    [SerializeField] private Utilities.MaterialsConfigurations materialsConfigurations;
    private Dictionary<string, Material> materials;
    /// <summary>
    /// Values are cast straight from the record's sex integer: 0 boy, 1 girl, 2 robot, 3 none. The
    /// code also tests (int)type against 0 and 1, so reordering these members changes which
    /// branches run.
    /// </summary>
    public enum Type
    {
        boy,
        girl,
        robot,
        none
    }
    /// <summary>
    /// Read-only accessors for the body roots assigned in the Inspector; nothing in this class
    /// reassigns them.
    /// </summary>
    public GameObject Pboy
    {
        get
        {
            return boy;
        }
    }
    public GameObject Pgirl
    {
        get
        {
            return girl;
        }
    }
    public GameObject Probot
    {
        get
        {
            return robot;
        }
    }
    /// <summary>
    /// Returns the body chosen by the last Awake or Dress call, which after Awake is the record's
    /// value rather than the Inspector value.
    /// </summary>
    public Type Ptype
    {
        get
        {
            return type;
        }
    }
    /// <summary>
    /// Runs once when the object loads and does the whole pass in a fixed order: choose the record,
    /// pick the inventory, dress the body, apply the scene material set, then remove the Inventory
    /// outside the Personalization scene. The material swap matches on the materials the dressing
    /// step has just assigned, so it has to come after dressing.
    /// </summary>
    private void Awake()
    {
        // Starts with the boy's inventory; the switch below replaces it only for girl and robot,
        // so for any other type the boy's inventory stays in use.
        Personalization.Inventory inventory = boy.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
        Personalization.Personalization personalization = null;
        // Psave from the Configuration resource picks the source: 0 reads the saved JSON file in
        // Application.persistentDataPath, and any other value takes the record held by
        // LogConfiguration. The resource must exist, or reading Psave fails before anything is
        // dressed.
        if (Resources.Load<Configuration>("Configuration").Psave == 0)
        {
            // With no file yet, a default record is used, so a first run still dresses the avatar
            // from default indices.
            if (File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json"))
            {
                // The whole file is read and parsed on each Awake. A malformed file makes
                // DeserializeObject throw, and the exception leaves Awake before any dressing
                // takes place.
                personalization = JsonConvert.DeserializeObject<Personalization.Personalization>(File.ReadAllText(Application.persistentDataPath + "/Ulumina Personalization.json"));
            }
            else
            {
                personalization = new Personalization.Personalization();
            }
        }
        else
        {
            // Without a LogConfiguration instance, a default record is built here; it is not
            // stored anywhere, since there is no instance to hold it.
            if (LogConfiguration.instance == null)
            {
                personalization = new Personalization.Personalization();
            }
            else
            {
                // The record object held by LogConfiguration is read directly and may be null,
                // which the check below covers.
                personalization = LogConfiguration.instance.Ppersonalization;
            }
        }
        // The record can still be null here, for example when the JSON file holds only "null", or
        // when LogConfiguration holds no record. A fresh default is then used and, when
        // LogConfiguration.instance exists, stored on it, so later readers share the same object.
        if (personalization == null)
        {
            personalization = new Personalization.Personalization();
            if (LogConfiguration.instance != null)
            {
                LogConfiguration.instance.Ppersonalization = personalization;
            }
        }
        // sex is cast without a range check, so 2 gives robot. Values other than 0, 1 and 2 reach
        // only the default cases of the switches below.
        type = (Type)personalization.sex;
        // Each body has its own inventory on its parent object, and the record's indices refer to
        // that body's lists, not to a shared one.
        switch (type)
        {
            case Type.girl:
                inventory = girl.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
                break;
            case Type.robot:
                inventory = robot.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
                break;
            default:
                break;
        }
        // All dressing below is skipped when loadOnAwake is false; only the type and inventory
        // chosen above carry on to the material set step.
        if (loadOnAwake)
        {
            // Hides the two other bodies and leaves the chosen body's active state as it already
            // was in the scene.
            switch (type)
            {
                case Type.boy:
                    girl.SetActive(false);
                    robot.SetActive(false);
                    break;
                case Type.girl:
                    boy.SetActive(false);
                    robot.SetActive(false);
                    break;
                case Type.robot:
                    boy.SetActive(false);
                    girl.SetActive(false);
                    break;
                default:
                    break;
            }
            // Boy and girl have hat and hair objects; every other type value, robot included,
            // takes the else branch, which sets only a hat.
            if ((int)type == 0 || (int)type == 1)
            {
                // Hat index 0 means no hat. In Awake, the hat object's mesh and material are then
                // left as they were set in the scene.
                if (personalization.hat != 0)
                {
                    if ((int)type == 0)
                    {
                        // Hat and hair entries store a Mesh in Pitem, which goes onto the
                        // MeshFilter, and the entry's material goes onto the MeshRenderer. The
                        // cast throws if an entry holds some other object type.
                        boyHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.boy, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                        boyHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.boy, Personalization.Inventory.Type.hat, personalization.hat].material;
                    }         
                    else
                    {
                        // Same steps for the girl, reading the girl's hat list by the same index.
                        girlHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.girl, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                        girlHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.girl, Personalization.Inventory.Type.hat, personalization.hat].material;
                    }
                }
                if ((int)type == 0)
                {
                    // Hair has no none index: the entry at the record's hair index is always
                    // applied before the restriction check runs.
                    boyHair.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.boy, Personalization.Inventory.Type.hair, personalization.hair].Pitem;
                    boyHair.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.boy, Personalization.Inventory.Type.hair, personalization.hair].material;
                    // Each Restrictions entry names a body, a hair index and a targets list
                    // indexed by hat number. The first entry for this body and hair whose
                    // targets[hat] is true swaps the hair for its fakeHair mesh and material.
                    // Example: hair 2 with hat 3, and an entry for boy with item 2 and targets[3]
                    // true, shows the fake hair. targets is read even with hat 0, so it needs an
                    // element for index 0 and for every hat index used.
                    Restrictions restrictionsScript = Resources.Load<Restrictions>("Restrictions");
                    for (int cont = 0; cont < restrictionsScript.restrictions.hairs.Count; cont++)
                    {
                        if (restrictionsScript.restrictions.hairs[cont].character == Type.boy && personalization.hair == restrictionsScript.restrictions.hairs[cont].item)
                        {
                            if (restrictionsScript.restrictions.hairs[cont].targets[personalization.hat])
                            {
                                boyHair.GetComponent<MeshFilter>().sharedMesh = restrictionsScript.restrictions.hairs[cont].fakeHair;
                                boyHair.GetComponent<MeshRenderer>().sharedMaterial = restrictionsScript.restrictions.hairs[cont].material;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The girl's hair is set the same way from the girl's hair list.
                    girlHair.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.girl, Personalization.Inventory.Type.hair, personalization.hair].Pitem;
                    girlHair.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.girl, Personalization.Inventory.Type.hair, personalization.hair].material;
                    // Same restriction pass as for the boy, matching only entries whose character
                    // is girl.
                    Restrictions restrictionsScript = Resources.Load<Restrictions>("Restrictions");
                    for (int cont = 0; cont < restrictionsScript.restrictions.hairs.Count; cont++)
                    {
                        if (restrictionsScript.restrictions.hairs[cont].character == Type.girl && personalization.hair == restrictionsScript.restrictions.hairs[cont].item)
                        {
                            if (restrictionsScript.restrictions.hairs[cont].targets[personalization.hat])
                            {
                                girlHair.GetComponent<MeshFilter>().sharedMesh = restrictionsScript.restrictions.hairs[cont].fakeHair;
                                girlHair.GetComponent<MeshRenderer>().sharedMaterial = restrictionsScript.restrictions.hairs[cont].material;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // The robot gets only a hat, and hat 0 again leaves the hat object as set in the
                // scene.
                if (personalization.hat != 0)
                {
                    robotHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.robot, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                    robotHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.robot, Personalization.Inventory.Type.hat, personalization.hat].material;
                }
            }
            // Skin entries hold a texture and a tint. Writing into sharedMaterial changes the
            // material asset itself, so every renderer that uses that material shows the new skin.
            // The robot's skin gets the texture only, with no tint.
            switch (type)
            {
                case Type.boy:
                    boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.boySkins[personalization.skin].texture;
                    boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_ColorTint", inventory.boySkins[personalization.skin].color);
                    break;
                case Type.girl:
                    girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.girlSkins[personalization.skin].texture;
                    girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_ColorTint", inventory.girlSkins[personalization.skin].color);
                    break;
                case Type.robot:
                    robotSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.robotSkins[personalization.skin].texture;
                    break;
                default:
                    break;
            }
            // Every item of each clothing category is hidden first, skipping entries with no
            // object, so only the chosen item is visible afterwards. The counts come from Shirts,
            // Pants, Shoes and Accessories for this body.
            for (int cont = 0; cont < inventory.Shirts(type); cont++)
            {
                if (inventory[type, Personalization.Inventory.Type.shirt, cont].Pitem != null)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, cont].Pitem).SetActive(false);
                }
            }
            for (int cont = 0; cont < inventory.Pants(type); cont++)
            {
                if (inventory[type, Personalization.Inventory.Type.pant, cont].Pitem != null)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, cont].Pitem).SetActive(false);
                }
            }
            for (int cont = 0; cont < inventory.Shoes(type); cont++)
            {
                if (inventory[type, Personalization.Inventory.Type.shoes, cont].Pitem != null)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, cont].Pitem).SetActive(false);
                }
            }
            // Accessories are hidden the same way, so with accessory 0 in the record the body ends
            // up wearing none.
            for (int cont = 0; cont < inventory.Accessories(type); cont++)
            {
                if (inventory[type, Personalization.Inventory.Type.accessorie, cont].Pitem != null)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, cont].Pitem).SetActive(false);
                }
            }
            // Shirts have no none index: when the body has any shirts, the entry at the record's
            // shirt index is shown, index 0 included.
            if (inventory.Shirts(type) != 0)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).SetActive(true);
                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material;
                // A renderer with several material slots would otherwise keep its old materials
                // past the first slot. A new array as long as the slot count is built, and since
                // all its elements start null, every slot gets the item's material. Example: 3
                // slots give [m, m, m].
                if (((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                {
                    Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                    for (int cont = 0; cont < newMaterials.Length; cont++)
                    {
                        if (newMaterials[cont] == null)
                        {
                            newMaterials[cont] = inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material;
                        }
                    }
                    ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                }
            }
            if (inventory.Pants(type) != 0)
            {
                // Trousers index 0 means none only for the robot; for boy and girl, index 0 is a
                // real pair and is shown.
                if (type != Type.robot || personalization.pant != 0)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).SetActive(true);
                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material;
                    if (((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                    {
                        // Same slot fill as for shirts, using the trousers entry's material.
                        Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                        for (int cont = 0; cont < newMaterials.Length; cont++)
                        {
                            if (newMaterials[cont] == null)
                            {
                                newMaterials[cont] = inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material;
                            }
                        }
                        ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                    }
                }
            }
            // Shoes follow the shirt rule: the entry at the record's index is shown whenever the
            // body has any shoes.
            if (inventory.Shoes(type) != 0)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).SetActive(true);
                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material;
                if (((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                {
                    Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                    for (int cont = 0; cont < newMaterials.Length; cont++)
                    {
                        if (newMaterials[cont] == null)
                        {
                            newMaterials[cont] = inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material;
                        }
                    }
                    ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                }
            }
            // Accessory 0 means none for every body, so nothing is shown after the hiding loop
            // above.
            if (inventory.Accessories(type) != 0)
            {
                if (personalization.accessorie != 0)
                {
                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).SetActive(true);
                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material;
                    if (((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                    {
                        Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                        for (int cont = 0; cont < newMaterials.Length; cont++)
                        {
                            if (newMaterials[cont] == null)
                            {
                                newMaterials[cont] = inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material;
                            }
                        }
                        ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                    }
                }
            }                   
        }
        // The scene name is read here but used only at the end, to decide whether the Inventory
        // component is kept.
        string activeScene = SceneManager.GetActiveScene().name;
        // Each worn material is compared by name with the entries for this body in
        // Pmaterials[Pconfiguration], and the first entry with the same name replaces it. This
        // runs whether or not loadOnAwake dressed the avatar, so it otherwise works on whatever
        // materials the objects already hold.
        if (materialsConfigurations.Pset)
        {
            switch (type)
            {
                case Type.boy:
                    // Skin is matched by the renderer's current material name.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        if (boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                        {
                            boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                            // The replacement receives the texture and _ColorTint of the Skin
                            // material in Resources, the tint written into its _Color property, so
                            // it carries that resource material's look rather than its own.
                            boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load<Material>("Materials/Characters/Boy/Skin").GetTexture("_MainTex"));
                            boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_Color", Resources.Load<Material>("Materials/Characters/Boy/Skin").GetColor("_ColorTint"));
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        // With no hat chosen, the hat renderer can hold no material, so null is
                        // checked before its name is read.
                        if (boyHat.GetComponent<MeshRenderer>().sharedMaterial != null && boyHat.GetComponent<MeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                        {
                            boyHat.GetComponent<MeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        // Hair is matched by the renderer's current material, which is the fake
                        // hair material when a restriction applied, so a set entry with that name
                        // replaces it as well.
                        if (boyHair.GetComponent<MeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                        {
                            boyHair.GetComponent<MeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                            break;
                        }
                    }
                    // Clothing is matched by the inventory entry's material name, not by the
                    // renderer's, so a match relies on the dressing step having put that material
                    // on the renderer. The Shirts check sits inside the loop, so with no shirts
                    // each pass does nothing.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        if (inventory.Shirts(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                // For a renderer with several slots, every slot gets the matched
                                // set material, filled the same way as in the dressing step; only
                                // the boy branch does this.
                                if (((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                                {
                                    Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                                    for (int slot = 0; slot < newMaterials.Length; slot++)
                                    {
                                        if (newMaterials[slot] == null)
                                        {
                                            newMaterials[slot] = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                        }
                                    }
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                                }
                                break;
                            }
                        }
                    }
                    // Trousers are matched the same way, skipping the robot's index 0 as the
                    // dressing step does.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        if (inventory.Pants(type) != 0)
                        {
                            if(type != Type.robot || personalization.pant != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                    if (((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                                    {
                                        Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                                        for (int slot = 0; slot < newMaterials.Length; slot++)
                                        {
                                            if (newMaterials[slot] == null)
                                            {
                                                newMaterials[slot] = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                            }
                                        }
                                        ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    // Shoes are matched the same way as shirts, with the same multi-slot fill.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        if (inventory.Shoes(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                if (((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                                {
                                    Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                                    for (int slot = 0; slot < newMaterials.Length; slot++)
                                    {
                                        if (newMaterials[slot] == null)
                                        {
                                            newMaterials[slot] = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                        }
                                    }
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                                }
                                break;
                            }
                        }
                    }
                    // Accessory 0 is skipped here too, so a body wearing none gets no swap.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations.Count; cont++)
                    {
                        if (inventory.Accessories(type) != 0)
                        {
                            if (personalization.accessorie != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                    if (((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length > 1)
                                    {
                                        Material[] newMaterials = new Material[((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length];
                                        for (int slot = 0; slot < newMaterials.Length; slot++)
                                        {
                                            if (newMaterials[slot] == null)
                                            {
                                                newMaterials[slot] = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PboyConfigurations[cont];
                                            }
                                        }
                                        ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterials = newMaterials;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // The girl's materials are matched the same way as the boy's, but clothing is
                // assigned through the renderer's material property. Only the first slot changes,
                // so extra slots keep what the dressing step gave them.
                case Type.girl:
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                        {
                            girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                            // Texture and tint come from the girl's Skin material in Resources.
                            girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load<Material>("Materials/Characters/Girl/Skin").GetTexture("_MainTex"));
                            girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_Color", Resources.Load<Material>("Materials/Characters/Girl/Skin").GetColor("_ColorTint"));
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        // Same null guard for the hat as in the boy branch.
                        if (girlHat.GetComponent<MeshRenderer>().sharedMaterial != null && girlHat.GetComponent<MeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                        {
                            girlHat.GetComponent<MeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (girlHair.GetComponent<MeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                        {
                            girlHair.GetComponent<MeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                            break;
                        }
                    }
                    // Shirt, trousers, shoes and accessory follow the same pattern: match the
                    // inventory entry's material name, assign the set entry, stop at the first
                    // match.
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (inventory.Shirts(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                                break;
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (inventory.Pants(type) != 0)
                        {
                            if (type != Type.robot || personalization.pant != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                                    break;
                                }
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (inventory.Shoes(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                                break;
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations.Count; cont++)
                    {
                        if (inventory.Accessories(type) != 0)
                        {
                            if (personalization.accessorie != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].PgirlConfigurations[cont];
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // The robot branch has no hair. Its skin gets only the texture from the robot Skin
                // material in Resources, and clothing is swapped through the material property as
                // for the girl.
                case Type.robot:
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (robotSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                        {
                            robotSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                            robotSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load<Material>("Materials/Characters/Robot/Skin").GetTexture("_MainTex"));
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (robotHat.GetComponent<MeshRenderer>().sharedMaterial != null && robotHat.GetComponent<MeshRenderer>().sharedMaterial.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                        {
                            robotHat.GetComponent<MeshRenderer>().sharedMaterial = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                            break;
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (inventory.Shirts(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                                break;
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (inventory.Pants(type) != 0)
                        {
                            // For the robot, this test skips trousers index 0, which the dressing
                            // step left hidden.
                            if (type != Type.robot || personalization.pant != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                                    break;
                                }
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (inventory.Shoes(type) != 0)
                        {
                            if (inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                            {
                                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                                break;
                            }
                        }
                    }
                    for (int cont = 0; cont < materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations.Count; cont++)
                    {
                        if (inventory.Accessories(type) != 0)
                        {
                            if (personalization.accessorie != 0)
                            {
                                if (inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material.name == materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont].name)
                                {
                                    ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().material = materialsConfigurations.Pmaterials[materialsConfigurations.Pconfiguration].ProbotConfigurations[cont];
                                    break;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        // In any scene other than Personalization, the Inventory component on this object is
        // destroyed; Unity removes it at the end of the frame. All the inventory reads above
        // happen before this line.
        if (activeScene != "Personalization")
        {
            Destroy(gameObject.GetComponent<Personalization.Inventory>());
        }
    }
    /// <summary>
    /// Re-dresses the avatar from the given record at any time, for example while the player edits
    /// the look. Unlike Awake, it fills no extra material slots, applies no
    /// scene material set and ignores loadOnAwake. The same index rules apply: hat and accessory 0
    /// mean none, and robot trousers 0 mean none.
    /// </summary>
    public void Dress(Personalization.Personalization personalization, bool disableInventory = false)
    {
        // The inventory is chosen the same way as in Awake: the boy's unless the record selects
        // girl or robot.
        Personalization.Inventory inventory = boy.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
        type = (Type)personalization.sex;
        switch (type)
        {
            case Type.girl:
                inventory = girl.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
                break;
            case Type.robot:
                inventory = robot.transform.parent.gameObject.GetComponent<Personalization.Inventory>();
                break;
            default:
                break;
        }
        // Hides the two other bodies and leaves the chosen body's active state unchanged.
        switch (type)
        {
            case Type.boy:
                girl.SetActive(false);
                robot.SetActive(false);
                break;
            case Type.girl:
                boy.SetActive(false);
                robot.SetActive(false);
                break;
            case Type.robot:
                boy.SetActive(false);
                girl.SetActive(false);
                break;
            default:
                break;
        }
        // Boy and girl have hat and hair objects; any other type value goes to the robot-only
        // branch below.
        if ((int)type == 0 || (int)type == 1)
        {
            // With hat 0, the hat mesh and material are cleared, so going back to no hat removes
            // the previous hat.
            if (personalization.hat != 0)
            {
                if ((int)type == 0)
                {
                    boyHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.boy, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                    boyHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.boy, Personalization.Inventory.Type.hat, personalization.hat].material;
                }
                else
                {
                    girlHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.girl, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                    girlHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.girl, Personalization.Inventory.Type.hat, personalization.hat].material;
                }
            }
            else
            {
                // type is 0 or 1 in this branch, so this picks the boy's or the girl's hat object.
                GameObject hat = (int)type == 0 ? boyHat : girlHat;
                hat.GetComponent<MeshFilter>().sharedMesh = null;
                hat.GetComponent<MeshRenderer>().sharedMaterial = null;
            }
            if ((int)type == 0)
            {
                boyHair.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.boy, Personalization.Inventory.Type.hair, personalization.hair].Pitem;
                boyHair.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.boy, Personalization.Inventory.Type.hair, personalization.hair].material;
                // The restriction pass runs after the hat is chosen, so a fake hair can replace
                // the hair for that hat. targets needs an element for each hat index used, 0
                // included.
                Restrictions restrictionsScript = Resources.Load<Restrictions>("Restrictions");
                for (int cont = 0; cont < restrictionsScript.restrictions.hairs.Count; cont++)
                {
                    if (restrictionsScript.restrictions.hairs[cont].character == Type.boy && personalization.hair == restrictionsScript.restrictions.hairs[cont].item)
                    {
                        if (restrictionsScript.restrictions.hairs[cont].targets[personalization.hat])
                        {
                            boyHair.GetComponent<MeshFilter>().sharedMesh = restrictionsScript.restrictions.hairs[cont].fakeHair;
                            boyHair.GetComponent<MeshRenderer>().sharedMaterial = restrictionsScript.restrictions.hairs[cont].material;
                            break;
                        }
                    }
                }
            }
            else
            {
                girlHair.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.girl, Personalization.Inventory.Type.hair, personalization.hair].Pitem;
                girlHair.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.girl, Personalization.Inventory.Type.hair, personalization.hair].material;
                // Same restriction pass for the girl, matching only entries whose character is
                // girl.
                Restrictions restrictionsScript = Resources.Load<Restrictions>("Restrictions");
                for (int cont = 0; cont < restrictionsScript.restrictions.hairs.Count; cont++)
                {
                    if (restrictionsScript.restrictions.hairs[cont].character == Type.girl && personalization.hair == restrictionsScript.restrictions.hairs[cont].item)
                    {
                        if (restrictionsScript.restrictions.hairs[cont].targets[personalization.hat])
                        {
                            girlHair.GetComponent<MeshFilter>().sharedMesh = restrictionsScript.restrictions.hairs[cont].fakeHair;
                            girlHair.GetComponent<MeshRenderer>().sharedMaterial = restrictionsScript.restrictions.hairs[cont].material;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // The robot hat follows the same rule: a real index sets mesh and material, and 0
            // clears both.
            if (personalization.hat != 0)
            {
                robotHat.GetComponent<MeshFilter>().sharedMesh = (Mesh)inventory[Type.robot, Personalization.Inventory.Type.hat, personalization.hat].Pitem;
                robotHat.GetComponent<MeshRenderer>().sharedMaterial = inventory[Type.robot, Personalization.Inventory.Type.hat, personalization.hat].material;
            }
            else
            {
                robotHat.GetComponent<MeshFilter>().sharedMesh = null;
                robotHat.GetComponent<MeshRenderer>().sharedMaterial = null;
            }
        }
        switch (type)
        {
            case Type.boy:
                // The texture and tint both change here, as in Awake.
                boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.boySkins[personalization.skin].texture;
                boySkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_ColorTint", inventory.boySkins[personalization.skin].color);
                break;
            case Type.girl:
                // The girl's skin gets both texture and tint; the robot's below gets the texture
                // only.
                girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.girlSkins[personalization.skin].texture;
                girlSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetColor("_ColorTint", inventory.girlSkins[personalization.skin].color);
                break;
            case Type.robot:
                robotSkin.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = inventory.robotSkins[personalization.skin].texture;
                break;
            default:
                break;
        }
        // As in Awake, every item is hidden before the chosen one is shown; otherwise an item
        // picked in an earlier call would stay visible next to the new one.
        for (int cont = 0; cont < inventory.Shirts(type); cont++)
        {
            if (inventory[type, Personalization.Inventory.Type.shirt, cont].Pitem != null)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, cont].Pitem).SetActive(false);
            }
        }
        for (int cont = 0; cont < inventory.Pants(type); cont++)
        {
            if (inventory[type, Personalization.Inventory.Type.pant, cont].Pitem != null)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.pant, cont].Pitem).SetActive(false);
            }
        }
        for (int cont = 0; cont < inventory.Shoes(type); cont++)
        {
            if (inventory[type, Personalization.Inventory.Type.shoes, cont].Pitem != null)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, cont].Pitem).SetActive(false);
            }
        }
        for (int cont = 0; cont < inventory.Accessories(type); cont++)
        {
            if (inventory[type, Personalization.Inventory.Type.accessorie, cont].Pitem != null)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, cont].Pitem).SetActive(false);
            }
        }
        // The chosen shirt is shown and the entry's material is set on the renderer's first slot
        // only.
        if (inventory.Shirts(type) != 0)
        {
            ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).SetActive(true);
            ((GameObject)inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.shirt, personalization.shirt].material;
        }
        // Robot trousers 0 leave all trousers hidden; boy and girl show the entry at the record's
        // index.
        if (inventory.Pants(type) != 0)
        {
            if (type != Type.robot || personalization.pant != 0)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).SetActive(true);
                ((GameObject)inventory[type, Personalization.Inventory.Type.pant, personalization.pant].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.pant, personalization.pant].material;
            }
        }
        if (inventory.Shoes(type) != 0)
        {
            ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).SetActive(true);
            ((GameObject)inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.shoes, personalization.shoes].material;
        }
        // Accessory 0 leaves every accessory hidden after the loop above.
        if (inventory.Accessories(type) != 0)
        {
            if (personalization.accessorie != 0)
            {
                ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).SetActive(true);
                ((GameObject)inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].Pitem).GetComponent<SkinnedMeshRenderer>().sharedMaterial = inventory[type, Personalization.Inventory.Type.accessorie, personalization.accessorie].material;
            }
        }
        // Optionally disables the Inventory of the chosen body's parent. A disabled component gets
        // no Unity update callbacks, but it stays attached and its lists can still be read.
        if (disableInventory)
        {
            inventory.enabled = false;
        }
    }
}
