/*
 * Drives a pet customisation screen. It reads the chosen pet and worn items from the shared
 * LogConfiguration record, shows the matching pet model and item strip, and writes the user's
 * choices back into that record. Feeding and washing are timed through PlayerPrefs stamps:
 * CheckNecessity compares them with the clock and starts NecessityCoroutine, a looping reminder
 * that pulses the necessity bubble, while the feed and wash actions stop that loop, stamp the time
 * and call CheckNecessity again. The pets panel opens and closes by animating its button's
 * rotation between 90 and 270 degrees, and that angle is also read as the open state. Save posts
 * the record to a web endpoint and changes scene, and the two static actions fire once and are
 * then cleared.
 */
using Attributes;
using Banners;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.UI;

namespace Personalization.Pet
{
    /// <summary>
    /// Per-scene behaviour whose only state shared beyond the scene is the LogConfiguration record
    /// and the two PlayerPrefs time stamps.
    /// </summary>
    public class PersonalizationManager : MonoBehaviour
    {
        /// <summary>
        /// Currently displayed pet. Awake, PetSelect, Right and Left all overwrite it, and
        /// PetSelect also copies its name into LogConfiguration.instance._Pet.pet.
        /// </summary>
        [Foldout("Information")]
        [SerializeField]
        private Inventory.Pet pet;
        /// <summary>
        /// Hidden in Awake whenever one of the four pet cases matches, and left as set in the scene
        /// for any other value.
        /// </summary>
        [Foldout("Information")]
        [SerializeField]
        private GameObject none;
        [Foldout("Inventory")]
        [SerializeField]
        private Inventory inventory;
        /// <summary>
        /// When true, Awake marks every item name listed in the shared record as obtained for all
        /// four pets, not only for the current one.
        /// </summary>
        [Foldout("Inventory")]
        [SerializeField]
        private bool loadInventoryFromWeb;

        [Foldout("Information/Stats")]
        [SerializeField]
        private bool acting;
        /// <summary>
        /// Bubble that NecessityCoroutine and FoodCoroutine scale between its resting size and one.
        /// Its parent is moved to the top of the sibling order while food plays.
        /// </summary>
        [Foldout("Information/Stats")]
        [SerializeField]
        private RectTransform necessity;
        /// <summary>
        /// Easing for the grow half of each reminder cycle only, sampled with a 0 to 1 argument;
        /// the shrink half is linear.
        /// </summary>
        [Foldout("Information/Stats")]
        [SerializeField]
        private AnimationCurve necessityCurve;
        /// <summary>
        /// Handle of the running NecessityCoroutine, or null when none runs. Null is the signal
        /// Feed, Wash, CheckNecessity and FoodCoroutine use to decide whether to start or restart
        /// the loop.
        /// </summary>
        private Coroutine necessityCoroutine;
        /// <summary>
        /// Set by CheckNecessity when the last meal stamp is six or more hours old, and cleared
        /// only when a food animation finishes.
        /// </summary>
        private bool hunger;
        [Foldout("Information/Stats/hunger")]
        [SerializeField]
        private GameObject hungerBtn;
        [Foldout("Information/Stats/hunger")]
        [SerializeField]
        private GameObject hungerImg;
        [Foldout("Information/Stats/hunger")]
        [SerializeField]
        private GameObject food;
        [Foldout("Information/Stats/hunger/Food")]
        [SerializeField]
        private Sprite[] burgerAnimation;
        [Foldout("Information/Stats/hunger/Food")]
        [SerializeField]
        private Sprite[] meatAnimation;
        [Foldout("Information/Stats/hunger/Food")]
        [SerializeField]
        private Sprite[] appleAnimation;
        [Foldout("Information/Stats/hunger/Food")]
        [SerializeField]
        private Sprite[] iceCreamAnimation;

        /// <summary>
        /// Set by CheckNecessity when the wash stamp is twelve or more hours old, and cleared by
        /// SaveWash.
        /// </summary>
        private bool wash;
        /// <summary>
        /// Seconds of washing left. Wash sets it to 9 directly, and writing zero or less through
        /// _WashTime stamps the wash.
        /// </summary>
        private float washTime;
        [Foldout("Information/Stats/Wash")]
        [SerializeField]
        private GameObject washBtn;
        [Foldout("Information/Stats/Wash")]
        [SerializeField]
        private GameObject washImg;
        [Foldout("Information/Stats/Wash")]
        [SerializeField]
        private GameObject spongePanel;

        /// <summary>
        /// Shows the food animation frames during FoodCoroutine and is hidden otherwise.
        /// </summary>
        [Foldout("Information/Stats")]
        [SerializeField]
        private Image anorherImg;

        [Foldout("Pets Selector")]
        [SerializeField]
        private Camera camera;
        [Foldout("Pets Selector")]
        [SerializeField]
        private Button petsPanelBtn;
        [Foldout("Pets Selector")]
        [SerializeField]
        private GameObject petsPanel;
        [Foldout("Pets Selector")]
        [SerializeField]
        private RectTransform items;
        [Foldout("Pets Selector")]
        [SerializeField]
        private GameObject petBlock;

        /// <summary>
        /// Covers the screen to stop input while a food animation plays.
        /// </summary>
        [Foldout("Information")]
        [SerializeField]
        private GameObject blocker;
        [Foldout("Information/Buttons")]
        [SerializeField]
        private GameObject continueBtn;
        [Foldout("Information/Buttons")]
        [SerializeField]
        private Image petsBtn;
        /// <summary>
        /// Target colours for petsBtn: openColor when the panel opens, and closeColor when it
        /// closes and at start.
        /// </summary>
        [Foldout("Information/Buttons")]
        [SerializeField]
        private Color openColor, closeColor;
        [Foldout("Information/Buttons")]
        [SerializeField]
        private GameObject exitBtn;

        /// <summary>
        /// One-shot callbacks. Each is invoked at most once and then set to null, so a listener
        /// must subscribe again before every feed or panel close.
        /// </summary>
        public static Action OnFeedFinished;
        public static Action OnClosePets;

        public Inventory.Pet _Pet { get { return this.pet; } }
        public Inventory _Inventory { get { return this.inventory; } }
        public bool _Acting { get { return this.acting; } set { this.acting = value; } }
        /// <summary>
        /// Setting a value of zero or less stamps the wash through SaveWash. For example, stepping
        /// down from 0.3 by 0.5 lands at -0.2 and saves. Assigning the field directly skips this.
        /// </summary>
        public float _WashTime { get { return this.washTime; } set { this.washTime = value; if (this.washTime <= 0) this.SaveWash(); } }

        private void Awake()
        {
            #region Log Configuration
            // With no shared record yet, a default one is built. The cat is chosen and owned, the
            // other pets are not, and every worn item and the single item-list entry are "None".
            if (LogConfiguration.instance == null)
            {
                LogConfiguration.instance = new GameObject("Log Configuration [Generated]", typeof(LogConfiguration)).GetComponent<LogConfiguration>();
                LogConfiguration.instance._Pet = new Personalization
                {
                    pet = "cat",
                    cat = "true",
                    catItem = "None",
                    dog = "false",
                    dogItem = "None",
                    bird = "false",
                    birdItem = "None",
                    octopus = "false",
                    octopusItem = "None",
                    items = new string[1]
                };
                LogConfiguration.instance._Pet.items[0] = "None";
            }
            #endregion
            // Enum.Parse throws if the stored name matches no Inventory.Pet member, so the
            // record's pet string must be a member name, such as "none" or "cat".
            this.pet = (Inventory.Pet)Enum.Parse(typeof(Inventory.Pet), LogConfiguration.instance._Pet.pet);
            switch (this.pet)
            {
                case Inventory.Pet.cat:
                    none.SetActive(false);
                    this.inventory._Cat.SetActive(true);
                    // The indexer looks the item up by pet and name. A null result, or an item
                    // without a scene object, simply leaves nothing worn.
                    Item catItem = this.inventory[Inventory.Pet.cat, LogConfiguration.instance._Pet.catItem];
                    if (catItem != null && catItem._GameObject != null)
                        catItem._GameObject.SetActive(true);
                    break;
                case Inventory.Pet.dog:
                    none.SetActive(false);
                    this.inventory._Dog.SetActive(true);
                    Item dogItem = this.inventory[Inventory.Pet.dog, LogConfiguration.instance._Pet.dogItem];
                    if (dogItem != null && dogItem._GameObject != null)
                        dogItem._GameObject.SetActive(true);
                    break;
                case Inventory.Pet.bird:
                    none.SetActive(false);
                    this.inventory._Bird.SetActive(true);
                    Item birdItem = this.inventory[Inventory.Pet.bird, LogConfiguration.instance._Pet.birdItem];
                    if (birdItem != null && birdItem._GameObject != null)
                        birdItem._GameObject.SetActive(true);
                    break;
                case Inventory.Pet.octopus:
                    none.SetActive(false);
                    this.inventory._Octopus.SetActive(true);
                    Item octopusItem = this.inventory[Inventory.Pet.octopus, LogConfiguration.instance._Pet.octopusItem];
                    if (octopusItem != null && octopusItem._GameObject != null)
                        octopusItem._GameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            // Each listed name is looked up in all four pets' inventories and flagged obtained,
            // which requires every name to resolve for every pet.
            if (this.loadInventoryFromWeb)
            {
                for (int i = 0; i < LogConfiguration.instance._Pet.items.Length; i++)
                    this.inventory[Inventory.Pet.cat, LogConfiguration.instance._Pet.items[i]]._Obtained = true;
                for (int i = 0; i < LogConfiguration.instance._Pet.items.Length; i++)
                    this.inventory[Inventory.Pet.dog, LogConfiguration.instance._Pet.items[i]]._Obtained = true;
                for (int i = 0; i < LogConfiguration.instance._Pet.items.Length; i++)
                    this.inventory[Inventory.Pet.bird, LogConfiguration.instance._Pet.items[i]]._Obtained = true;
                for (int i = 0; i < LogConfiguration.instance._Pet.items.Length; i++)
                    this.inventory[Inventory.Pet.octopus, LogConfiguration.instance._Pet.items[i]]._Obtained = true;
            }
            // PetSelect repeats the model toggling for the parsed pet and builds the item strip.
            // For "none" it leaves the camera and models as they are.
            this.PetSelect(this.pet.ToString());
            // With no pet, the care and panel buttons are hidden, only the exit button remains,
            // and the need timers are never checked.
            if (LogConfiguration.instance._Pet.pet == "none")
            {
                this.petsPanelBtn.gameObject.SetActive(false);
                this.hungerBtn.gameObject.SetActive(false);
                this.washBtn.gameObject.SetActive(false);
                this.continueBtn.SetActive(false);
                this.exitBtn.SetActive(true);
            }
            else
            {
                this.CheckNecessity();
            }
            // The panel starts closed, so its button gets the closed colour.
            this.petsBtn.color = this.closeColor;
        }

        /// <summary>
        /// Reads the meal and wash stamps from PlayerPrefs and compares them with the local clock.
        /// A meal six or more hours old sets hunger, a wash twelve or more hours old sets wash, and
        /// either one starts the reminder loop. A missing stamp is written as the current time, so
        /// a first run starts the clock rather than reporting a need. Stamps have the shape
        /// year/month/day-hour:minute:second with unpadded fields, as SaveFeed and SaveWash write
        /// them.
        /// </summary>
        public void CheckNecessity()
        {
            #region Hunger
            if (PlayerPrefs.HasKey("petEatTime"))
            {
                // Splitting on '-', then on '/' and ':', yields the six integer parts. A stamp in
                // any other shape makes the index or int.Parse throw.
                string[] line = PlayerPrefs.GetString("petEatTime").Split('-');
                string[] sFecha = line[0].Split('/');
                string[] sTime = line[1].Split(':');
                DateTime dFecha = new DateTime(int.Parse(sFecha[0]), int.Parse(sFecha[1]), int.Parse(sFecha[2]), int.Parse(sTime[0]), int.Parse(sTime[1]), int.Parse(sTime[2]));
                // TotalHours is fractional: a stamp 6 hours 30 minutes old gives 6.5, which passes
                // the six-hour test.
                double diference = (DateTime.Now - dFecha).TotalHours;
                Debug.Log("Pet eat time:" + diference.ToString());
                if (diference >= 6)
                {
                    this.hunger = true;
                    // Started without checking for a running loop. The wash branch below does
                    // check, so when both needs are due only one loop runs.
                    this.necessityCoroutine = StartCoroutine(NecessityCoroutine());
                }
            }
            else
            {
                PlayerPrefs.SetString("petEatTime", string.Format(
                    "{0}/{1}/{2}-{3}:{4}:{5}",
                    DateTime.Now.Year,
                    DateTime.Now.Month,
                    DateTime.Now.Day,
                    DateTime.Now.Hour,
                    DateTime.Now.Minute,
                    DateTime.Now.Second
                ));
            }
            #endregion
            #region Wash
            if (PlayerPrefs.HasKey("petWashTime"))
            {
                string[] line = PlayerPrefs.GetString("petWashTime").Split('-');
                string[] sFecha = line[0].Split('/');
                string[] sTime = line[1].Split(':');
                DateTime dFecha = new DateTime(int.Parse(sFecha[0]), int.Parse(sFecha[1]), int.Parse(sFecha[2]), int.Parse(sTime[0]), int.Parse(sTime[1]), int.Parse(sTime[2]));
                double diference = (DateTime.Now - dFecha).TotalHours;
                Debug.Log("Pet wash time:" + diference.ToString());
                if (diference >= 12)
                {
                    this.wash = true;
                    // Reuses the loop already started for hunger, since one loop shows both needs.
                    if (this.necessityCoroutine == null)
                        this.necessityCoroutine = StartCoroutine(NecessityCoroutine());
                }
            }
            else
            {
                PlayerPrefs.SetString("petWashTime", string.Format(
                    "{0}/{1}/{2}-{3}:{4}:{5}",
                    DateTime.Now.Year,
                    DateTime.Now.Month,
                    DateTime.Now.Day,
                    DateTime.Now.Hour,
                    DateTime.Now.Minute,
                    DateTime.Now.Second
                ));
            }
            #endregion
        }

        /// <summary>
        /// Endless reminder cycle of about 15 seconds. It grows the bubble to full size over 0.5 s
        /// along necessityCurve, shows the hunger or wash icon, waits 7 s, hides both icons,
        /// shrinks back linearly over 0.5 s, then waits another 7 s. It runs until Wash or
        /// FoodCoroutine stops it with StopCoroutine.
        /// </summary>
        private IEnumerator NecessityCoroutine()
        {
            while (true)
            {
                // The starting scale is captured each cycle. Because the shrink ends at that same
                // value, every cycle returns to where it began.
                Vector2 initialLocalScale = this.necessity.localScale;
                Vector2 finalLocalScale = Vector2.one;
                float time = Time.time;
                while (Time.time < time + 0.5f)
                {
                    this.necessity.localScale = initialLocalScale +
                        (finalLocalScale - initialLocalScale) * this.necessityCurve.Evaluate((Time.time - time) / 0.5f);
                    yield return null;
                }
                // Snaps to the exact target because the last frame of the timed loop usually stops
                // short of a fraction of 1.
                this.necessity.localScale = finalLocalScale;

                // The flags are read every cycle, so a need cleared while the loop runs loses its
                // icon from the next cycle on.
                if (this.hunger || this.wash)
                {
                    if (this.hunger && !this.wash)
                        this.hungerImg.SetActive(true);
                    else if (!this.hunger && this.wash)
                        this.washImg.SetActive(true);
                    else
                    {
                        // With both needs due, Random.Range(0, 2) returns 0 or 1 with equal
                        // chance, so one of the two icons is picked at random each cycle.
                        if (UnityEngine.Random.Range(0, 2) == 0)
                            this.hungerImg.SetActive(true);
                        else
                            this.washImg.SetActive(true);
                    }
                }

                // The icon stays visible for this wait. Both icons are hidden afterwards,
                // whichever one was shown.
                yield return new WaitForSeconds(7f);

                if (this.hungerImg.activeSelf)
                    this.hungerImg.SetActive(false);

                if (this.washImg.activeSelf)
                    this.washImg.SetActive(false);

                time = Time.time;
                while (Time.time < time + 0.5f)
                {
                    this.necessity.localScale = finalLocalScale +
                        (initialLocalScale - finalLocalScale) * ((Time.time - time) / 0.5f);
                    yield return null;
                }
                this.necessity.localScale = initialLocalScale;

                yield return new WaitForSeconds(7f);
            }
        }

        /// <summary>
        /// Toggles the food panel and closes the sponge panel. If the pets panel is open (its
        /// button at 270 degrees), it closes that panel while leaving the sub-panels as they are.
        /// If no reminder is running, it re-checks the stamps, which may start one.
        /// </summary>
        public void Feed(RectTransform petPanelBtn)
        {
            this.food.SetActive(!this.food.activeSelf);
            if (this.spongePanel.activeSelf)
                this.spongePanel.SetActive(false);
            if (petPanelBtn.localEulerAngles.z == -90f || petPanelBtn.localEulerAngles.z == 270f)
                StartCoroutine(this.PetPanelCoroutine(this.petsPanelBtn.gameObject.GetComponent<RectTransform>(), false));
            if (this.necessityCoroutine == null)
                this.CheckNecessity();
        }

        /// <summary>
        /// Stamps the current local time as the last meal, in the format CheckNecessity parses. A
        /// fresh stamp keeps hunger off until six hours pass.
        /// </summary>
        private void SaveFeed()
        {
            PlayerPrefs.SetString("petEatTime", string.Format(
                "{0}/{1}/{2}-{3}:{4}:{5}",
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second
            ));
        }

        /// <summary>
        /// Toggles the sponge panel. Opening it closes the food and pets panels, grants 9 seconds
        /// of wash time, and stops the reminder loop, resetting the bubble and hiding both icons.
        /// Closing it calls CheckNecessity, which restarts the loop if a need is still due.
        /// </summary>
        public void Wash(RectTransform petPanelBtn)
        {
            this.spongePanel.SetActive(!this.spongePanel.activeSelf);
            if (this.spongePanel.activeSelf)
            {
                if (this.food.activeSelf)
                    this.food.SetActive(false);
                if (petPanelBtn.localEulerAngles.z == -90f || petPanelBtn.localEulerAngles.z == 270f)
                    StartCoroutine(this.PetPanelCoroutine(this.petsPanelBtn.gameObject.GetComponent<RectTransform>(), false));
                // Assigned to the field rather than to _WashTime, so the setter's save does not
                // run here.
                this.washTime = 9f;
                if (this.necessityCoroutine != null)
                {
                    StopCoroutine(this.necessityCoroutine);
                    this.necessityCoroutine = null;
                    // Zero scale hides the bubble fully until a new loop grows it again.
                    this.necessity.localScale = Vector2.zero;
                    this.hungerImg.SetActive(false);
                    this.washImg.SetActive(false);
                }
            }
            else
                this.CheckNecessity();
        }

        /// <summary>
        /// Clears the wash need and stamps the current time. It is reached through _WashTime
        /// dropping to zero or below.
        /// </summary>
        public void SaveWash()
        {
            this.wash = false;
            PlayerPrefs.SetString("petWashTime", string.Format(
                "{0}/{1}/{2}-{3}:{4}:{5}",
                DateTime.Now.Year,
                DateTime.Now.Month,
                DateTime.Now.Day,
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second
            ));
        }

        /// <summary>
        /// Button entry point that toggles the pets panel and also closes the food and sponge
        /// panels.
        /// </summary>
        public void PetPanel()
        {
            StartCoroutine(this.PetPanelCoroutine(this.petsPanelBtn.gameObject.GetComponent<RectTransform>()));
        }

        /// <summary>
        /// Toggles the pets panel by animating its button over 0.15 s, with the button's z rotation
        /// serving as the panel state. At 90 the panel is closed, and the button animates to 270 at
        /// y -576 with openColor. At any other angle it animates to 90 at y -750 with closeColor.
        /// Passing false for desactive leaves the food and sponge panels untouched, which Feed and
        /// Wash rely on.
        /// </summary>
        private IEnumerator PetPanelCoroutine(RectTransform petPanelBtn, bool desactive = true)
        {
            #region Sub Panels
            if (desactive)
            {
                if (this.food.activeSelf)
                    this.food.SetActive(false);

                if (this.spongePanel.activeSelf)
                    this.spongePanel.SetActive(false);
            }
            #endregion
            #region Inventory
            // When closing, the pet list hides at once, and a pet model that has been turned is
            // rotated back to face front.
            if (petPanelBtn.localEulerAngles.z == -90f || petPanelBtn.localEulerAngles.z == 270f)
            {
                this.petsPanel.SetActive(false);
                Transform pets = this.inventory.gameObject.GetComponent<Transform>();
                if (pets.localEulerAngles.y != 0f)
                    StartCoroutine(this.RepositionCoroutine(pets));
            }
            #endregion
            #region Initial
            Vector3 initialAnchoredPosition = petPanelBtn.anchoredPosition;
            // Every target is chosen from the angle before the animation starts, so one call
            // always flips the state.
            Vector3 finalAnchoredPosition = petPanelBtn.localEulerAngles.z == 90f ? new Vector3(0f, -576f, 0f) : new Vector3(0f, -750f, 0f);
            Vector3 initialEulerAngles = petPanelBtn.eulerAngles;
            Vector3 finalEulerAngles = petPanelBtn.eulerAngles.z == 90f ? new Vector3(0f, 0f, 270f) : new Vector3(0f, 0f, 90f);
            Color initialColor = this.petsBtn.color;
            Color finalColor = petPanelBtn.eulerAngles.z == 90f ? this.openColor : this.closeColor;
            #endregion
            float time = Time.time;
            while (Time.time < time + 0.15f)
            {
                petPanelBtn.anchoredPosition = initialAnchoredPosition + (finalAnchoredPosition - initialAnchoredPosition) * ((Time.time - time) / 0.15f);
                petPanelBtn.eulerAngles = initialEulerAngles + (finalEulerAngles - initialEulerAngles) * ((Time.time - time) / 0.15f);
                this.petsBtn.color = Color.Lerp(initialColor, finalColor, (Time.time - time) / 0.25f);
                yield return null;
            }
            petPanelBtn.anchoredPosition = finalAnchoredPosition;
            petPanelBtn.eulerAngles = finalEulerAngles;
            // Ending at 90 means the panel has just closed, so the one-shot close callback fires
            // here.
            if (petPanelBtn.eulerAngles.z == 90f && OnClosePets != null)
            {
                OnClosePets();
                OnClosePets = null;
            }
            #region Inventory
            // Rebuilds the camera, model and item strip for the record's pet after each toggle.
            this.PetSelect(LogConfiguration.instance._Pet.pet);
            // Opening ends at 270, so the pet list is shown only then.
            if (petPanelBtn.localEulerAngles.z == 270f)
                this.petsPanel.SetActive(true);
            #endregion
        }

        /// <summary>
        /// Turns the pet model back to front over 0.25 s. Angles of 180 degrees or more head for
        /// 360 rather than 0, so the turn takes the short way: from 300 it moves 60 degrees up to
        /// 360, and from 90 it moves 90 degrees down to 0. The final snap to zero is the same
        /// rotation as 360.
        /// </summary>
        private IEnumerator RepositionCoroutine(Transform pets)
        {
            Vector3 initialLocalEulerAngles = pets.localEulerAngles;
            Vector3 finalLocalEulerAngles = Vector3.zero;
            if (pets.localEulerAngles.y >= 180f)
                finalLocalEulerAngles = new Vector3(0f, 360f, 0f);
            float time = Time.time;
            while (Time.time <= time + 0.25f)
            {
                pets.localEulerAngles = initialLocalEulerAngles + (finalLocalEulerAngles - initialLocalEulerAngles) * ((Time.time - time) / 0.25f);
                yield return null;
            }
            pets.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// Steps to the next pet by numeric enum value and wraps 5 back to 1, so only values 1 to 4
        /// are reached here. PetSelect applies the choice, and the block overlay shows whenever
        /// that pet's ownership string is anything but "true".
        /// </summary>
        public void Right()
        {
            int pet = (int)this.pet + 1;

            if (pet > 4)
                pet = 1;

            this.pet = (Inventory.Pet)pet;
            this.PetSelect(this.pet.ToString());

            switch (this.pet)
            {
                case Inventory.Pet.cat:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.cat != "true");
                    break;
                case Inventory.Pet.dog:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.dog != "true");
                    break;
                case Inventory.Pet.bird:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.bird != "true");
                    break;
                case Inventory.Pet.octopus:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.octopus != "true");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirror of Right. It steps down and wraps anything below 1 to 4.
        /// </summary>
        public void Left()
        {
            int pet = (int)this.pet - 1;

            if (pet < 1)
                pet = 4;

            this.pet = (Inventory.Pet)pet;
            this.PetSelect(this.pet.ToString());

            switch (this.pet)
            {
                case Inventory.Pet.cat:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.cat != "true");
                    break;
                case Inventory.Pet.dog:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.dog != "true");
                    break;
                case Inventory.Pet.bird:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.bird != "true");
                    break;
                case Inventory.Pet.octopus:
                    this.petBlock.SetActive(LogConfiguration.instance._Pet.octopus != "true");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses the name and writes it back into the shared record, so Save sends it. It then
        /// places the camera and field of view for that pet, leaves only that pet's model active,
        /// and rebuilds the item strip. A name outside the four pets changes neither the camera nor
        /// the models.
        /// </summary>
        public void PetSelect(string pet)
        {
            this.pet = (Inventory.Pet)Enum.Parse(typeof(Inventory.Pet), pet);
            LogConfiguration.instance._Pet.pet = this.pet.ToString();
            switch (this.pet)
            {
                case Inventory.Pet.cat:
                    this.camera.gameObject.GetComponent<Transform>().localPosition = new Vector3(0f, -9.7f, -0.7f);
                    this.camera.fieldOfView = 64f;
                    if (!this.inventory._Cat.activeSelf)
                        this.inventory._Cat.SetActive(true);
                    if (this.inventory._Dog.activeSelf)
                        this.inventory._Dog.SetActive(false);
                    if (this.inventory._Bird.activeSelf)
                        this.inventory._Bird.SetActive(false);
                    if (this.inventory._Octopus.activeSelf)
                        this.inventory._Octopus.SetActive(false);
                    break;
                case Inventory.Pet.dog:
                    this.camera.gameObject.GetComponent<Transform>().localPosition = new Vector3(0f, -9.7f, -0.7f);
                    this.camera.fieldOfView = 84f;
                    if (this.inventory._Cat.activeSelf)
                        this.inventory._Cat.SetActive(false);
                    if (!this.inventory._Dog.activeSelf)
                        this.inventory._Dog.SetActive(true);
                    if (this.inventory._Bird.activeSelf)
                        this.inventory._Bird.SetActive(false);
                    if (this.inventory._Octopus.activeSelf)
                        this.inventory._Octopus.SetActive(false);
                    break;
                case Inventory.Pet.bird:
                    this.camera.gameObject.GetComponent<Transform>().localPosition = new Vector3(0f, -9.59f, -0.78f);
                    this.camera.fieldOfView = 64f;
                    if (this.inventory._Cat.activeSelf)
                        this.inventory._Cat.SetActive(false);
                    if (this.inventory._Dog.activeSelf)
                        this.inventory._Dog.SetActive(false);
                    if (!this.inventory._Bird.activeSelf)
                        this.inventory._Bird.SetActive(true);
                    if (this.inventory._Octopus.activeSelf)
                        this.inventory._Octopus.SetActive(false);
                    break;
                case Inventory.Pet.octopus:
                    this.camera.gameObject.GetComponent<Transform>().localPosition = new Vector3(0f, -9.7f, -0.6f);
                    this.camera.fieldOfView = 84f;
                    if (this.inventory._Cat.activeSelf)
                        this.inventory._Cat.SetActive(false);
                    if (this.inventory._Dog.activeSelf)
                        this.inventory._Dog.SetActive(false);
                    if (this.inventory._Bird.activeSelf)
                        this.inventory._Bird.SetActive(false);
                    if (!this.inventory._Octopus.activeSelf)
                        this.inventory._Octopus.SetActive(true);
                    break;
                default:
                    break;
            }
            this.SetItems(this.pet);
        }

        /// <summary>
        /// Binds the first Count(pet) children of items to that pet's inventory entries, hides the
        /// rest, and resizes the strip. Each slot shows the item sprite, is blocked when not
        /// obtained, and starts deselected. The slot matching the record's saved item name is then
        /// selected and its scene object shown. The four cases differ only in the pet and in the
        /// record field used.
        /// </summary>
        public void SetItems(Inventory.Pet pet)
        {
            switch (pet)
            {
                case Inventory.Pet.cat:
                    this.inventory.Clear(Inventory.Pet.cat);
                    for (int i = 0; i < this.inventory.Count(Inventory.Pet.cat); i++)
                    {
                        // Copied on each iteration so each click handler keeps its own slot index;
                        // the for variable itself is shared by every closure.
                        int index = i;
                        ItemOption item = this.items.GetChild(i).gameObject.GetComponent<ItemOption>();
                        item._Image = this.inventory[Inventory.Pet.cat, i]._Sprite;
                        // A click deselects every slot, selects this one, shows its object and
                        // records its name as the worn item, so at most one slot stays selected.
                        item._OnClick = delegate
                        {
                            this.inventory.Clear(Inventory.Pet.cat);
                            for (int j = 0; j < this.inventory.Count(Inventory.Pet.cat); j++)
                            {
                                ItemOption itemOption = this.items.GetChild(j).gameObject.GetComponent<ItemOption>();
                                if (itemOption.Selected)
                                    itemOption.OnSelect(false);
                            }
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.cat, index]._GameObject != null)
                                this.inventory[Inventory.Pet.cat, index]._GameObject.SetActive(true);
                            LogConfiguration.instance._Pet.catItem = this.inventory[Inventory.Pet.cat, index]._Name;
                        };
                        item.OnSelect(false);
                        item.Block(!this.inventory[Inventory.Pet.cat, i]._Obtained);
                        // An empty saved name matches no slot, which leaves every slot deselected.
                        if (LogConfiguration.instance._Pet.catItem != "" && this.inventory[Inventory.Pet.cat, i]._Name == LogConfiguration.instance._Pet.catItem)
                        {
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.cat, i]._GameObject != null)
                                this.inventory[Inventory.Pet.cat, i]._GameObject.SetActive(true);
                        }
                        item.gameObject.SetActive(true);
                    }
                    // Slots beyond this pet's item count are hidden, so a pet with fewer items
                    // shows no leftover slots from the previous pet.
                    for (int j = this.inventory.Count(Inventory.Pet.cat); j < this.items.childCount; j++)
                        this.items.GetChild(j).gameObject.SetActive(false);
                    HorizontalLayoutGroup itemsCat = this.items.gameObject.GetComponent<HorizontalLayoutGroup>();
                    // The first child's width is used for every slot, so the slots are treated as
                    // equal width. The strip needs at least one child.
                    float sizeItemCat = this.items.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta.x;
                    this.items.offsetMin = new Vector2(0f, this.items.offsetMin.y);
                    // Pulls the right edge in so the strip matches its content, measured against
                    // 2048. Example: padding.left 40, spacing 20, slot width 200 and 3 items give
                    // 2048 - 20 - 660 = 1368, so offsetMax.x is -1368.
                    this.items.offsetMax = new Vector2(-(2048f - (itemsCat.padding.left - itemsCat.spacing) - (itemsCat.spacing + sizeItemCat) * this.inventory.Count(Inventory.Pet.cat)), this.items.offsetMax.y);
                    break;
                case Inventory.Pet.dog:
                    this.inventory.Clear(Inventory.Pet.dog);
                    for (int i = 0; i < this.inventory.Count(Inventory.Pet.dog); i++)
                    {
                        int index = i;
                        ItemOption item = this.items.GetChild(i).gameObject.GetComponent<ItemOption>();
                        item._Image = this.inventory[Inventory.Pet.dog, i]._Sprite;
                        item._OnClick = delegate
                        {
                            this.inventory.Clear(Inventory.Pet.dog);
                            for (int j = 0; j < this.inventory.Count(Inventory.Pet.dog); j++)
                            {
                                ItemOption itemOption = this.items.GetChild(j).gameObject.GetComponent<ItemOption>();
                                if (itemOption.Selected)
                                    itemOption.OnSelect(false);
                            }
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.dog, index]._GameObject != null)
                                this.inventory[Inventory.Pet.dog, index]._GameObject.SetActive(true);
                            LogConfiguration.instance._Pet.dogItem = this.inventory[Inventory.Pet.dog, index]._Name;
                        };
                        item.OnSelect(false);
                        item.Block(!this.inventory[Inventory.Pet.dog, i]._Obtained);
                        if (LogConfiguration.instance._Pet.dogItem != "" && this.inventory[Inventory.Pet.dog, i]._Name == LogConfiguration.instance._Pet.dogItem)
                        {
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.dog, i]._GameObject != null)
                                this.inventory[Inventory.Pet.dog, i]._GameObject.SetActive(true);
                        }
                        item.gameObject.SetActive(true);
                    }
                    for (int j = this.inventory.Count(Inventory.Pet.dog); j < this.items.childCount; j++)
                        this.items.GetChild(j).gameObject.SetActive(false);
                    HorizontalLayoutGroup itemsDog = this.items.gameObject.GetComponent<HorizontalLayoutGroup>();
                    float sizeItemDog = this.items.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta.x;
                    this.items.offsetMin = new Vector2(0f, this.items.offsetMin.y);
                    this.items.offsetMax = new Vector2(-(2048f - (itemsDog.padding.left - itemsDog.spacing) - (itemsDog.spacing + sizeItemDog) * this.inventory.Count(Inventory.Pet.dog)), this.items.offsetMax.y);
                    break;
                case Inventory.Pet.bird:
                    this.inventory.Clear(Inventory.Pet.bird);
                    for (int i = 0; i < this.inventory.Count(Inventory.Pet.bird); i++)
                    {
                        int index = i;
                        ItemOption item = this.items.GetChild(i).gameObject.GetComponent<ItemOption>();
                        item._Image = this.inventory[Inventory.Pet.bird, i]._Sprite;
                        item._OnClick = delegate
                        {
                            this.inventory.Clear(Inventory.Pet.bird);
                            for (int j = 0; j < this.inventory.Count(Inventory.Pet.bird); j++)
                            {
                                ItemOption itemOption = this.items.GetChild(j).gameObject.GetComponent<ItemOption>();
                                if (itemOption.Selected)
                                    itemOption.OnSelect(false);
                            }
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.bird, index]._GameObject != null)
                                this.inventory[Inventory.Pet.bird, index]._GameObject.SetActive(true);
                            LogConfiguration.instance._Pet.birdItem = this.inventory[Inventory.Pet.bird, index]._Name;
                        };
                        item.OnSelect(false);
                        item.Block(!this.inventory[Inventory.Pet.bird, i]._Obtained);
                        if (LogConfiguration.instance._Pet.birdItem != "" && this.inventory[Inventory.Pet.bird, i]._Name == LogConfiguration.instance._Pet.birdItem)
                        {
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.bird, i]._GameObject != null)
                                this.inventory[Inventory.Pet.bird, i]._GameObject.SetActive(true);
                        }
                        item.gameObject.SetActive(true);
                    }
                    for (int j = this.inventory.Count(Inventory.Pet.bird); j < this.items.childCount; j++)
                        this.items.GetChild(j).gameObject.SetActive(false);
                    HorizontalLayoutGroup itemsBird = this.items.gameObject.GetComponent<HorizontalLayoutGroup>();
                    float sizeItemBird = this.items.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta.x;
                    this.items.offsetMin = new Vector2(0f, this.items.offsetMin.y);
                    this.items.offsetMax = new Vector2(-(2048f - (itemsBird.padding.left - itemsBird.spacing) - (itemsBird.spacing + sizeItemBird) * this.inventory.Count(Inventory.Pet.bird)), this.items.offsetMax.y);
                    break;
                case Inventory.Pet.octopus:
                    this.inventory.Clear(Inventory.Pet.octopus);
                    for (int i = 0; i < this.inventory.Count(Inventory.Pet.octopus); i++)
                    {
                        int index = i;
                        ItemOption item = this.items.GetChild(i).gameObject.GetComponent<ItemOption>();
                        item._Image = this.inventory[Inventory.Pet.octopus, i]._Sprite;
                        item._OnClick = delegate
                        {
                            this.inventory.Clear(Inventory.Pet.octopus);
                            for (int j = 0; j < this.inventory.Count(Inventory.Pet.octopus); j++)
                            {
                                ItemOption itemOption = this.items.GetChild(j).gameObject.GetComponent<ItemOption>();
                                if (itemOption.Selected)
                                    itemOption.OnSelect(false);
                            }
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.octopus, index]._GameObject != null)
                                this.inventory[Inventory.Pet.octopus, index]._GameObject.SetActive(true);
                            LogConfiguration.instance._Pet.octopusItem = this.inventory[Inventory.Pet.octopus, index]._Name;
                        };
                        item.OnSelect(false);
                        item.Block(!this.inventory[Inventory.Pet.octopus, i]._Obtained);
                        if (LogConfiguration.instance._Pet.octopusItem != "" && this.inventory[Inventory.Pet.octopus, i]._Name == LogConfiguration.instance._Pet.octopusItem)
                        {
                            item.OnSelect(true);
                            if (this.inventory[Inventory.Pet.octopus, i]._GameObject != null)
                                this.inventory[Inventory.Pet.octopus, i]._GameObject.SetActive(true);
                        }
                        item.gameObject.SetActive(true);
                    }
                    for (int j = this.inventory.Count(Inventory.Pet.octopus); j < this.items.childCount; j++)
                        this.items.GetChild(j).gameObject.SetActive(false);
                    HorizontalLayoutGroup itemsOctopus = this.items.gameObject.GetComponent<HorizontalLayoutGroup>();
                    float sizeItemOctopus = this.items.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta.x;
                    this.items.offsetMin = new Vector2(0f, this.items.offsetMin.y);
                    this.items.offsetMax = new Vector2(-(2048f - (itemsOctopus.padding.left - itemsOctopus.spacing) - (itemsOctopus.spacing + sizeItemOctopus) * this.inventory.Count(Inventory.Pet.octopus)), this.items.offsetMax.y);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each food button hides the food panel and plays its own frame set at 0.5 s per frame.
        /// FoodCoroutine shows the panel again when it is done.
        /// </summary>
        public void Burger()
        {
            this.food.SetActive(false);
            StartCoroutine(this.FoodCoroutine(this.burgerAnimation, 0.5f));
        }

        public void Meat()
        {
            this.food.SetActive(false);
            StartCoroutine(this.FoodCoroutine(this.meatAnimation, 0.5f));
        }

        public void Apple()
        {
            this.food.SetActive(false);
            StartCoroutine(this.FoodCoroutine(this.appleAnimation, 0.5f));
        }

        public void IceCream()
        {
            this.food.SetActive(false);
            StartCoroutine(this.FoodCoroutine(this.iceCreamAnimation, 0.5f));
        }

        /// <summary>
        /// Plays one feeding. It blocks input, pauses the reminder loop, and draws the bubble on
        /// top at full size while the frames play. It then shrinks the bubble to zero over 0.3 s,
        /// clears hunger and stamps the meal. Afterwards it restores the bubble's order, re-enables
        /// the feed button, and restarts the checks if the loop had been running. Finally it shows
        /// the food panel, fires the pet's trick trigger and, 1.5 s later, calls OnFeedFinished
        /// once. For example, eight frames at 0.5 s take 4 s before the shrink starts.
        /// </summary>
        private IEnumerator FoodCoroutine(Sprite[] animation, float timeBetweenFrames, Action output = null)
        {
            this.blocker.SetActive(true);
            // Remembered so the reminder loop is restarted only if it was running before the meal.
            bool neccesityCoroutine = this.necessityCoroutine != null;
            if (neccesityCoroutine)
            {
                StopCoroutine(this.necessityCoroutine);
                this.necessityCoroutine = null;
                this.hungerImg.SetActive(false);
                this.washImg.SetActive(false);
            }
            this.hungerBtn.gameObject.GetComponent<Button>().interactable = false;
            // Moving the bubble's parent to the last sibling draws it above its siblings. The old
            // index is restored after the shrink.
            int siblingIndex = this.necessity.parent.gameObject.GetComponent<RectTransform>().GetSiblingIndex();
            this.necessity.parent.gameObject.GetComponent<RectTransform>().SetSiblingIndex(this.necessity.parent.parent.childCount - 1);
            this.necessity.localScale = Vector2.one;
            this.anorherImg.gameObject.SetActive(true);
            for (int i = 0; i < animation.Length; i++)
            {
                this.anorherImg.sprite = animation[i];
                this.anorherImg.preserveAspect = true;
                yield return new WaitForSeconds(timeBetweenFrames);
            }
            this.anorherImg.gameObject.SetActive(false);
            this.hunger = false;
            Vector2 initialLocalScale = Vector2.one;
            Vector2 finalLocalScale = Vector2.zero;
            float time = Time.time;
            while (Time.time < time + 0.3f)
            {
                this.necessity.localScale = initialLocalScale + (finalLocalScale - initialLocalScale) * (Time.time - time) / 0.3f;
                yield return null;
            }
            this.necessity.localScale = finalLocalScale;
            this.SaveFeed();
            this.necessity.parent.gameObject.GetComponent<RectTransform>().SetSiblingIndex(siblingIndex);
            this.hungerBtn.gameObject.GetComponent<Button>().interactable = true;
            // The fresh meal stamp keeps hunger off, so a restarted loop can show only a due wash.
            if (neccesityCoroutine)
                this.CheckNecessity();
            this.food.gameObject.SetActive(true);
            this.blocker.SetActive(false);
            // Any pet not matched above, octopus included, uses the octopus model's Animator.
            switch (this.pet)
            {
                case Inventory.Pet.cat:
                    this.inventory._Cat.GetComponent<Animator>().SetTrigger("pirueta");
                    break;
                case Inventory.Pet.dog:
                    this.inventory._Dog.GetComponent<Animator>().SetTrigger("pirueta");
                    break;
                case Inventory.Pet.bird:
                    this.inventory._Bird.GetComponent<Animator>().SetTrigger("pirueta");
                    break;
                default:
                    this.inventory._Octopus.GetComponent<Animator>().SetTrigger("pirueta");
                    break;
            }
            yield return new WaitForSeconds(1.5f);
            if (OnFeedFinished != null)
            {
                OnFeedFinished();
                OnFeedFinished = null;
            }
        }

        /// <summary>
        /// Queues a single small banner under the key "One Banner" and starts that sequence.
        /// </summary>
        private void ShowErrorMsg()
        {
            BannerContainer._Instance.SetInfo("One Banner", 0, "Parece que aun no has comprado a esa mascota.", TypePose.thinking, BannerType.Little);
            BannerContainer._Instance.StartSequence("One Banner");
        }

        /// <summary>
        /// Acts only when the Configuration asset's save mode is web. A pet whose ownership string
        /// is exactly "false" gets the error banner instead. Otherwise the whole record is
        /// serialized to JSON and posted with the access-token header. Success moves on through the
        /// Scene Redirector asset, and failure shows the response through ErrorReceiver.
        /// </summary>
        public void Save()
        {
            if (Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
            {
                switch (this.pet)
                {
                    case Inventory.Pet.cat:
                        if (LogConfiguration.instance._Pet.cat == "false")
                        {
                            this.ShowErrorMsg();
                            return;
                        }
                        break;
                    case Inventory.Pet.dog:
                        if (LogConfiguration.instance._Pet.dog == "false")
                        {
                            this.ShowErrorMsg();
                            return;
                        }
                        break;
                    case Inventory.Pet.bird:
                        if (LogConfiguration.instance._Pet.bird == "false")
                        {
                            this.ShowErrorMsg();
                            return;
                        }
                        break;
                    case Inventory.Pet.octopus:
                        if (LogConfiguration.instance._Pet.octopus == "false")
                        {
                            this.ShowErrorMsg();
                            return;
                        }
                        break;
                    default:
                        break;
                }
                // The collection initializer calls Add with a "name:value" string, which
                // WebHeaderCollection splits into the header name and value.
                WebHeaderCollection headers = new WebHeaderCollection()
                {
                    "access-token:" + LogConfiguration.instance.Ptoken
                };
                Rest._Instance.POST("PetsInventory", JsonConvert.SerializeObject(LogConfiguration.instance._Pet),
            r =>
            {
                Debug.Log("Save Pet 200: " + (string)r);
                Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
            },
            r =>
            {
                Debug.Log("Save Pet fail: " + (string)r);
                ErrorReceiver.ViewError((string)r);
            },
            headers);
            }
        }

        /// <summary>
        /// Leaves the screen through the same redirect as a successful save, without sending
        /// anything.
        /// </summary>
        public void Exit()
        {
            Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
        }
    }
}
