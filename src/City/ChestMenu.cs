/*
 * Shows a reward chest that plays its reveal animation when enabled and, when opened by a tap or
 * by one of the public Get*Award calls, grants a single award. WaitAward makes one roll from 1 to
 * 100, and that roll picks a personalization item, a crafting item or coins. It applies the award
 * to the shared inventories or money, fills the title texts and the award image, and then starts
 * ShowCorotuine. ShowCorotuine waits a second and, when closing is requested, waits for a touch or
 * click before closing through onClose or the UIManager popup. While the chest is enabled, a no-op
 * entry sits on the ExitController stack, so Escape does nothing.
 */
using Banners;
using FMODUnity;
using Newtonsoft.Json;
using Personalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Attributes;

namespace City
{
    // SOLID: Single responsability
    public class ChestMenu : MonoBehaviour
    {
        // CONSTANTS
        private const float TIME_TO_SHOW_AWARD = 1f;


        // ATTRIBUTES
        private int currentChestState;
        private int lastState;
        /// <summary>
        /// Set to true on each enable and cleared on the first tap, so a tap can open the chest
        /// only once per enable; the public Get*Award methods ignore this flag.
        /// </summary>
        public bool clickable = false;


        // INSPECTOR
        [Title("Component")]
        [SerializeField] private Animator anim;
        /// <summary>
        /// Region whose touch-down opens the chest in Update, checked against the main camera.
        /// </summary>
        [SerializeField] private RectTransform clickableArea;

        /// <summary>
        /// A new award instance is created by every WaitAward run as a child of this object;
        /// awardImg is the Image on its second child and receives the award sprite.
        /// </summary>
        private RectTransform award;
        private Image awardImg;

        [Title("Award")]
        [SerializeField] private RectTransform awardPrefab;
        /// <summary>
        /// Children are used by index: 0 and 1 are swapped when the chest opens, 2 holds the hint
        /// line and 3 holds the award label.
        /// </summary>
        [SerializeField] private RectTransform titles;
        /// <summary>
        /// Null, empty or "Chest" means a random roll; any other value forces the crafting branch
        /// and must be the name of a Craft.Type member.
        /// </summary>
        [HideInInspector] public string gift = "";


        // ACTIONS
        public Action onOpen = null;
        public Action onClose = null;


        // SYSTEM
        private void Awake()
        {
            // Stores the first Canvas under this object's root in the static
            // TouchUtils.currentCanvas field, so the last chest to wake decides what that field
            // holds.
            TouchUtils.currentCanvas = transform.root.GetComponentInChildren<Canvas>();
        }

        private void OnEnable()
        {
            // Every enable replays the reveal and allows the next tap to open the chest.
            this.anim.SetTrigger("Reveal");
            this.clickable = true;
            FModHandler.Play("event:/UserInteface/ChestRev");
            // Pushes a no-op onto the ExitController stack so Escape runs nothing while the chest
            // is shown; OnDisable removes the newest such entry.
            ExitController.AddNone();
        }

        private void OnDisable()
        {
            ExitController.RemoveNone();
        }

        private void Update()
        {
            if (clickable)
            {
                if (clickableArea.GetUsableTouchatDown(Camera.main))
                {
                    this.clickable = false;
                    this.anim.SetTrigger("Open");
                    FModHandler.Play("event:/UserInteface/ChestOpen");
                    // Outside the two Ulumina scenes a tap only plays the opening animation, so
                    // the award must come from GetAward, GetPersonalizationAward or GetCoinsAward.
                    // In those scenes the 15 percent threshold and close=true apply, so the
                    // closing input also ends the chest.
                    if(SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2")
                    { 
                        StartCoroutine(WaitAward(15));
                    }
                }
            }
        }


        // METHODS
        public void GetAward()
        {
            // A threshold of 10 gives rolls 1–10 a personalization item, 11–35 a crafting item and
            // 36–100 coins. close=false, so ShowCorotuine only waits and never closes.
            this.anim.SetTrigger("Open");
            StartCoroutine(WaitAward(10, false));
        }

        public void GetPersonalizationAward()
        {
            this.anim.SetTrigger("Open");
            FModHandler.Play("event:/UserInteface/ChestOpen");
            // With a threshold of 100, every roll from 1 to 100 lands in the personalization
            // branch, which still falls back to coins when no item can be found.
            StartCoroutine(WaitAward(100, false));
        }

        public void GetCoinsAward()
        {
            this.anim.SetTrigger("Open");
            FModHandler.Play("event:/UserInteface/ChestOpen");
            // coins=true skips both item branches so the coin branch runs, unless a gift other
            // than "Chest" resets coins to false.
            StartCoroutine(WaitAward(0, false, true));
        }



        // COROUTINE
        private IEnumerator WaitAward(float personalizationItemPercentage = 15, bool close = true, bool coins = false)
        {
            // Switches to the opened title before any award branch runs.
            titles.GetChild(0).gameObject.SetActive(false);
            titles.GetChild(1).gameObject.SetActive(true);

            // Hides and clears the chest held in the static ChestPopupHandler.chest field before
            // the award is shown.
            if(ChestPopupHandler.chest != null)
            {
                ChestPopupHandler.chest.SetActive(false);
                ChestPopupHandler.chest = null;
            }

            UIManager uiManager = null;

            // uiManager stays null outside the Ulumina scenes; this skips the shop refresh below,
            // and the null is passed as is to ShowCorotuine.
            if (SceneManager.GetActiveScene().name == "Ulumina 1" || SceneManager.GetActiveScene().name == "Ulumina 2")
            {
                uiManager = FindObjectOfType<UIManager>();
            }

            // Creamos la recompensa que se agregará a la tienda
            this.award = Instantiate(this.awardPrefab, this.gameObject.GetComponent<RectTransform>()).GetComponent<RectTransform>();
            // The prefab's second child holds the Image; preserveAspect keeps both item and coin
            // sprites unstretched.
            this.awardImg = this.award.GetChild(1).gameObject.GetComponent<Image>();
            this.awardImg.preserveAspect = true;

            // Se escoje un ítem del tipo personalización con cierta probabilidad
            int randomNmber = UnityEngine.Random.Range(1, 101);
            if (gift != null && gift != "")
            {
                // A named gift forces a roll of 80 against a threshold of 75. Since 80 is above 75
                // but at most 75 + 25 = 100, the crafting branch always runs for such a gift, even
                // after GetCoinsAward.
                if (gift != "Chest")
                {
                    randomNmber = 80;
                    personalizationItemPercentage = 75;
                    coins = false;
                }
            }
            // The ranges are cumulative: rolls up to the threshold give personalization, the next
            // 25 give crafting and the rest give coins. A threshold of 75 or more leaves no coin
            // range.
            if (randomNmber <= personalizationItemPercentage && !coins)
            {
                // Se deserealiza la configuración de la personalización
                Personalization.Personalization personalization = null;
                // Personalization is read from the JSON file only in local mode; a
                // missing file falls back to a new default object.
                if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
                {
                    if (File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json"))
                    {
                        personalization = JsonConvert.DeserializeObject<Personalization.Personalization>(File.ReadAllText(Application.persistentDataPath + "/Ulumina Personalization.json"));
                    }
                    else
                    {
                        personalization = new Personalization.Personalization();
                    }
                }
                else
                {
                    personalization = LogConfiguration.instance.Ppersonalization;
                }

                // Candidate categories. After each failed draw, one matching entry is removed and
                // another is drawn, until an item is found or the list runs out.
                List<Inventory.Type> obtainableItems = new List<Inventory.Type>();
                obtainableItems.Add(Inventory.Type.hat);
                obtainableItems.Add(Inventory.Type.hair);
                obtainableItems.Add(Inventory.Type.shirt);
                obtainableItems.Add(Inventory.Type.pant);
                obtainableItems.Add(Inventory.Type.shoes);
                obtainableItems.Add(Inventory.Type.shoes);

                // Se busca entre todos los ítems
                Inventory.Type randomAward = obtainableItems[UnityEngine.Random.Range(0, obtainableItems.Count)];
                obtainableItems.Remove(randomAward);
                // A null result means this category yields nothing, and the loop below draws
                // again.
                FlatItem personalizationItem = FlatInventory.instance.GetRandomItem(randomAward, true);

                while (personalizationItem == null && obtainableItems.Count > 0)
                {
                    randomAward = obtainableItems[UnityEngine.Random.Range(0, obtainableItems.Count)];
                    obtainableItems.Remove(randomAward);
                    personalizationItem = FlatInventory.instance.GetRandomItem(randomAward, true);
                }

                // Si ya tiene todo entonces va a entregar un regalo genérico relacionado con las monedas
                if (personalizationItem == null)
                {
                    // Fallback when no category yields an item: 100 to 254 coins, added to
                    // Money.Pinstance.Pmoney.
                    int coinsAmount = UnityEngine.Random.Range(100, 255);
                    Money.Pinstance.Pmoney += coinsAmount;
                    this.awardImg.sprite = Resources.Load<Sprite>("Sprites/coin_big");
                    titles.GetChild(2).gameObject.GetComponent<TextMeshProUGUI>().text = "Úsalos en los paraderos y la tienda";
                    titles.GetChild(2).gameObject.SetActive(true);
                    TextMeshProUGUI textToRender = titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>();
                    textToRender.text = "Monedas x" + coinsAmount.ToString();
                    textToRender.gameObject.SetActive(true);
                    // Runs the delay and the wait for the closing input alongside this coroutine;
                    // WaitAward continues without waiting for it.
                    StartCoroutine(ShowCorotuine(uiManager, close));

                }
                else
                {
                    // Se actualiza el sprite y el texto
                    titles.GetChild(2).gameObject.SetActive(true);
                    this.awardImg.sprite = personalizationItem._sprite;
                    // Adicional a lo anterior, se impide que cambie el motivo si el género es el Robot Shine
                    if (personalization.sex == 0 || personalization.sex == 1)
                    {
                        switch (randomAward)
                        {
                            case Inventory.Type.hat:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Sombrero x1";
                                break;

                            case Inventory.Type.hair:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Pelo x1";
                                break;

                            case Inventory.Type.shirt:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Camisa x1";
                                break;

                            case Inventory.Type.pant:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Pantalon x1";
                                break;

                            case Inventory.Type.shoes:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Zapatos x1";
                                break;

                            case Inventory.Type.accessorie:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Accesorio x1";
                                break;
                        }
                    }
                    else
                    {
                        switch (randomAward)
                        {
                            case Inventory.Type.hat:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Sombrero x1";
                                break;

                            case Inventory.Type.shirt:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Maleta x1";
                                break;

                            case Inventory.Type.pant:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Armadura x1";
                                break;

                            case Inventory.Type.accessorie:
                                titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Accesorio x1";
                                break;
                        }
                    }
                    // The label child is switched on after the switch, whichever case matched.
                    titles.GetChild(3).gameObject.SetActive(true);
                    StartCoroutine(ShowCorotuine(uiManager, close));

                    // The shop is refreshed only in the Ulumina scenes, where uiManager was found,
                    // so that it reflects the newly granted item.
                    if (uiManager != null)
                    {
                        uiManager.UpdateShop();
                    }
                }
            }
            else if (randomNmber <= personalizationItemPercentage + 25 && !coins)
            {
                // Entrega un ítem de crafteo
                Craft.Item craftItem = null;

                // Si es un regalo de la caja especial, se elige el ítem de forma específica
                if (gift != null && gift != "" && gift != "Chest")
                {
                    // Adds the gift's crafting item directly; Enum.Parse throws ArgumentException
                    // if gift is not the name of a Craft.Type member.
                    craftItem = Craft.Inventory.GetInventory(false).AddAndReturn((Craft.Type)Enum.Parse(typeof(Craft.Type), gift), true);
                }
                // Si no, se elige un ítem aleatoriamente
                else
                {
                    // Draws a random crafting item. Personalization is then loaded the same way as
                    // in the branch above, only to check sex.
                    craftItem = Craft.Inventory.GetInventory(false).GetRandomItem();

                    Personalization.Personalization personalization = null;
                    if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.local)
                    {
                        if (File.Exists(Application.persistentDataPath + "/Ulumina Personalization.json"))
                        {
                            personalization = JsonConvert.DeserializeObject<Personalization.Personalization>(File.ReadAllText(Application.persistentDataPath + "/Ulumina Personalization.json"));
                        }
                        else
                        {
                            personalization = new Personalization.Personalization();
                        }
                    }
                    else
                    {
                        personalization = LogConfiguration.instance.Ppersonalization;
                    }
                    
                    // When sex is 2, the draw repeats until the item is neither hairToken nor
                    // shoesToken.
                    while (personalization.sex == 2 && (craftItem.Pname == "hairToken" || craftItem.Pname == "shoesToken"))
                    {
                        craftItem = Craft.Inventory.GetInventory(false).GetRandomItem();
                    }
                }
                // Manda a actualizar el json del crafting con lo obtenido
                Craft.Inventory.GetInventory(false).Save();

                titles.GetChild(2).gameObject.GetComponent<TextMeshProUGUI>().text = "úsalo en el crafting";
                titles.GetChild(2).gameObject.SetActive(true);
                this.awardImg.sprite = craftItem.Psprt;
                // Named tools get their own label; every other crafting item reads Token x1.
                switch (craftItem.Pname)
                {
                    case "scissors":
                        titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Tijeras x1";
                        break;

                    case "tape":
                        titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Cinta x1";
                        break;

                    case "tinctureTube":
                        titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Tubo de tintura x1";
                        break;

                    default:
                        titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>().text = "Token x1";
                        break;
                }
                titles.GetChild(3).gameObject.SetActive(true);
                StartCoroutine(ShowCorotuine(uiManager, close));
            }
            else
            {
                // Entrega una recompensa genérica de monedas
                int coinsAmount = UnityEngine.Random.Range(100, 255);
                Money.Pinstance.Pmoney += coinsAmount;
                this.awardImg.sprite = Resources.Load<Sprite>("Sprites/coin_big");
                titles.GetChild(2).gameObject.GetComponent<TextMeshProUGUI>().text = "úsalos en los paraderos y la tienda";
                titles.GetChild(2).gameObject.SetActive(true);
                TextMeshProUGUI textToRender = titles.GetChild(3).gameObject.GetComponent<TextMeshProUGUI>();
                textToRender.text = "Monedas x" + coinsAmount.ToString();
                textToRender.gameObject.SetActive(true);
                StartCoroutine(ShowCorotuine(uiManager, close, true));
            }

            // Fires as soon as the award is applied, before ShowCorotuine's delay ends.
            onOpen?.Invoke();

            yield return null;
        }

        /// <summary>
        /// Every branch of WaitAward starts this coroutine; with close false it only waits out the
        /// delay and ends.
        /// </summary>
        private IEnumerator ShowCorotuine(UIManager uiManager, bool close, bool coins = false)
        {
            // Espera antes de mostrar la recompensa
            float waitTime = Time.time + ChestMenu.TIME_TO_SHOW_AWARD;
            // Polled each frame against scaled Time.time, so the wait stretches while timeScale is
            // low and does not end while it is 0.
            while (Time.time <= waitTime)
            {
                yield return null;
            }
            // Detecta la entrada de la pantalla
            if (close)
            {
                // On Android and iOS any active touch ends the wait, including one still held from
                // opening the chest; elsewhere, a left-button press in the current frame ends it.
                while ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) ? Input.touchCount == 0 : !Input.GetMouseButtonDown(0))
                {
                    yield return null;
                }

                // Cierra el menú de select
                if (onClose == null)
                {
                    uiManager.HidePopUp();
                }
                else
                {
                    Destroy(gameObject);
                }

                onClose?.Invoke();
            }
        }
    }
}
