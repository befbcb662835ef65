/*
 * Drives the pet personalization screen, the pet that follows the player in the world, the feed
 * and wash reminders and the pet tutorial through real components built from bare GameObjects.
 * Pets builds a four-model Inventory with a "Hat" accessory per model, PetScreen wires a
 * PersonalizationManager to a canvas by setting its serialized fields by name, and Profile gives
 * the pet configuration that each test places on LogConfiguration before building the screen. Feed
 * and wash times live in PlayerPrefs as text stamps that Stamp writes and HoursSince reads back.
 * Time passes only through StandIn frames, so each wait in a test is a count of simulated seconds.
 */
using System;
using System.Collections.Generic;
using Example;
using Personalization.Pet;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using PetProfile = Personalization.Pet.Personalization;
using PetManager = Personalization.Pet.PersonalizationManager;

namespace Program.Tests
{
    /// <summary>
    /// Jobs D1–D4: the pet screen, feeding and washing, the pet tutorial, the pet in the world.
    /// </summary>
    public class PetsTests : GameTest
    {
        /// <summary>
        /// The four pet models under one Inventory, each with an Animator and a "Hat" accessory; the items are
        /// "None" (no object) and "Hat".
        /// </summary>
        static Inventory Pets(Transform parent, Dictionary<string, GameObject> hats)
        {
            // The root stays inactive until every model and item list is set, so Inventory's Awake
            // and OnEnable only run at the SetActive(true) at the end with complete fields.
            var root = new GameObject("Pets");
            root.SetActive(false);
            root.transform.SetParent(parent);
            var inventory = root.AddComponent<Inventory>();
            foreach (var name in new[] { "cat", "dog", "bird", "octopus" })
            {
                // Models start inactive; the tests expect only the chosen pet's model to be active
                // once the inventory or the manager has applied the profile.
                var model = new GameObject(name, typeof(Animator));
                model.transform.SetParent(root.transform);
                model.SetActive(false);
                var hat = new GameObject("Hat");
                hat.transform.SetParent(model.transform);
                hat.SetActive(false);
                // The caller's dictionary gets each model's hat keyed by pet name, so tests can
                // check which accessory is showing.
                hats[name] = hat;
                // Each pet gets two items in the order of Profile's items array: "None" with no
                // object and "Hat" pointing at that model's hat.
                var none = new Item();
                LoginScene.Set(none, "name", "None");
                var item = new Item();
                LoginScene.Set(item, "name", "Hat");
                LoginScene.Set(item, "gameObject", hat);
                // The inventory's fields are found by name, so the model goes to the field named
                // after the pet and its list to that name plus "Items", such as "cat" and
                // "catItems".
                LoginScene.Set(inventory, name, model);
                LoginScene.Set(inventory, name + "Items", new List<Item> { none, item });
            }

            root.SetActive(true);
            return inventory;
        }

        /// <summary>
        /// Adds a RectTransform child under the parent with the given components; the object is
        /// left active.
        /// </summary>
        static RectTransform Ui(string name, Transform parent, params Type[] components)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            foreach (var component in components)
            {
                rect.gameObject.AddComponent(component);
            }

            return rect;
        }

        /// <summary>
        /// The pet scene's canvas and PersonalizationManager with the fields the scene sets.
        /// </summary>
        sealed class PetScreen
        {
            public PetManager Manager;
            public Inventory Inventory;
            public Dictionary<string, GameObject> Hats = new Dictionary<string, GameObject>();
            /// <summary>
            /// Three option slots exist but each pet has only two items, so the first test expects
            /// the third slot hidden.
            /// </summary>
            public ItemOption[] Options = new ItemOption[3];
            public GameObject PetBlock, Food, Blocker, HungerImg, WashImg, SpongePanel, None, PetsPanel;
            public RectTransform PetsPanelBtn, WashButton;
            public Canvas Canvas;

            public static PetScreen Build()
            {
                var s = new PetScreen();
                // The canvas carries a GraphicRaycaster because the wash test hands it to the
                // sponge.
                s.Canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).GetComponent<Canvas>();
                var camera = new GameObject("Pet Camera", typeof(Camera));
                s.Inventory = Pets(null, s.Hats);
                var holder = new GameObject("Pet Manager");
                // The manager's object stays inactive until all fields below are set and the panel
                // button is wired, so its Awake sees a complete screen.
                holder.SetActive(false);
                holder.transform.SetParent(s.Canvas.transform);
                s.Manager = holder.AddComponent<PetManager>();
                var m = s.Manager;
                // Assigned as the manager's "none" object; the first test expects it hidden when
                // the chosen pet is owned.
                s.None = new GameObject("None");
                var items = Ui("Items", s.Canvas.transform, typeof(HorizontalLayoutGroup));
                for (int i = 0; i < 3; i++)
                {
                    var option = Ui("Item " + i, items, typeof(Image), typeof(Button));
                    option.sizeDelta = new Vector2(200f, 200f);
                    s.Options[i] = option.gameObject.AddComponent<ItemOption>();
                    LoginScene.Set(s.Options[i], "selected", option.GetComponent<Image>());
                    LoginScene.Set(s.Options[i], "image", Ui("Image", option, typeof(Image)).GetComponent<Image>());
                    LoginScene.Set(s.Options[i], "unsaturedImage", Ui("Unsatured", option, typeof(Image)).GetComponent<Image>());
                    LoginScene.Set(s.Options[i], "block", Ui("Block", option).gameObject);
                }

                var bubble = Ui("Bubble", s.Canvas.transform);
                s.PetsPanelBtn = Ui("Pets Panel Button", s.Canvas.transform, typeof(Image), typeof(Button));
                s.PetsPanelBtn.localEulerAngles = new Vector3(0f, 0f, 90f);
                s.WashButton = Ui("Wash Button", s.Canvas.transform, typeof(Image), typeof(Button));
                // The wash test moves the pointer around (500, 500), which is this button's
                // position, while scrubbing with the sponge.
                s.WashButton.position = new Vector3(500f, 500f, 0f);
                s.WashButton.sizeDelta = new Vector2(200f, 200f);
                s.PetBlock = Ui("Pet Block", s.Canvas.transform).gameObject;
                s.Food = Ui("Food", s.Canvas.transform).gameObject;
                // Food, sponge panel, blocker and both reminder bubbles start hidden; the tests
                // check when the manager turns each on.
                s.Food.SetActive(false);
                s.SpongePanel = Ui("Sponge Panel", s.Canvas.transform).gameObject;
                s.SpongePanel.SetActive(false);
                s.PetsPanel = Ui("Pets Panel", s.Canvas.transform).gameObject;
                s.Blocker = Ui("Blocker", s.Canvas.transform).gameObject;
                s.Blocker.SetActive(false);
                s.HungerImg = Ui("Hunger", bubble).gameObject;
                s.HungerImg.SetActive(false);
                s.WashImg = Ui("Wash", bubble).gameObject;
                s.WashImg.SetActive(false);
                var necessity = Ui("Necessity", bubble);
                necessity.localScale = Vector3.zero;
                var other = Ui("Food Animation", s.Canvas.transform, typeof(Image));
                other.gameObject.SetActive(false);
                // The same two-frame array serves all four food animations.
                var frames = new[] { new Sprite(), new Sprite() };
                // Each key must match the manager's serialized field name exactly, because
                // LoginScene.Set sets the field of that name.
                var fields = new Dictionary<string, object>
                {
                    ["none"] = s.None, ["inventory"] = s.Inventory, ["loadInventoryFromWeb"] = true,
                    ["necessity"] = necessity, ["necessityCurve"] = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f),
                    ["hungerBtn"] = Ui("Hunger Button", s.Canvas.transform, typeof(Image), typeof(Button)).gameObject,
                    ["hungerImg"] = s.HungerImg, ["food"] = s.Food, ["burgerAnimation"] = frames, ["meatAnimation"] = frames,
                    ["appleAnimation"] = frames, ["iceCreamAnimation"] = frames, ["washBtn"] = s.WashButton.gameObject,
                    ["washImg"] = s.WashImg, ["spongePanel"] = s.SpongePanel, ["anorherImg"] = other.GetComponent<Image>(),
                    ["camera"] = camera.GetComponent<Camera>(), ["petsPanelBtn"] = s.PetsPanelBtn.GetComponent<Button>(),
                    ["petsPanel"] = s.PetsPanel, ["items"] = items, ["petBlock"] = s.PetBlock,
                    ["blocker"] = s.Blocker, ["continueBtn"] = Ui("Continue", s.Canvas.transform).gameObject,
                    ["petsBtn"] = s.PetsPanelBtn.GetComponent<Image>(), ["openColor"] = Color.white, ["closeColor"] = Color.black,
                    ["exitBtn"] = Ui("Exit", s.Canvas.transform).gameObject,
                };
                foreach (var field in fields)
                {
                    LoginScene.Set(m, field.Key, field.Value);
                }

                // The tutorial test clicks this button to open and close the pets panel, so it
                // must call PetPanel like the scene's button does.
                s.PetsPanelBtn.GetComponent<Button>().onClick.AddListener(m.PetPanel);
                holder.SetActive(true);
                return s;
            }
        }

        /// <summary>
        /// The owned list is matched with Contains, so "cat bird" marks cat and bird "true" and dog
        /// and octopus "false"; birdItem is always "Hat", which lets the first test see the bird's
        /// hat when browsing to it.
        /// </summary>
        static PetProfile Profile(string pet, string owned, string catItem = "None") => new PetProfile
        {
            pet = pet, cat = owned.Contains("cat") ? "true" : "false", catItem = catItem,
            dog = owned.Contains("dog") ? "true" : "false", dogItem = "None",
            bird = owned.Contains("bird") ? "true" : "false", birdItem = "Hat",
            octopus = owned.Contains("octopus") ? "true" : "false", octopusItem = "None",
            items = new[] { "None", "Hat" },
        };

        /// <summary>
        /// Writes year/month/day-hour:minute:second with no zero padding, the text form the manager
        /// is expected to read back.
        /// </summary>
        static string Stamp(DateTime t) => $"{t.Year}/{t.Month}/{t.Day}-{t.Hour}:{t.Minute}:{t.Second}";

        /// <summary>
        /// Splits a stamp on '-', '/' and ':' into six numbers in Stamp's order and rebuilds a
        /// local time; a result near zero means the manager has just rewritten the stamp.
        /// </summary>
        static double HoursSince(string key)
        {
            var parts = PlayerPrefs.GetString(key).Split('-', '/', ':');
            var t = new DateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]), int.Parse(parts[4]), int.Parse(parts[5]));
            return (DateTime.Now - t).TotalHours;
        }

        /// <summary>
        /// Owned pets are cat and bird with cat selected; browsing passes the unowned dog, where
        /// saving must be refused, then returns to the cat to change its accessory and save.
        /// </summary>
        [Fact]
        public void PetScreenBrowsesPicksAccessoryAndSavesOwnedPetOnly()
        {
            SignIn();
            LogConfiguration.instance._Pet = Profile("cat", "cat bird");
            var s = PetScreen.Build();
            Assert.True(s.Inventory._Cat.activeSelf);
            Assert.False(s.None.activeSelf);
            Assert.False(s.Options[2].gameObject.activeSelf);

            // Right moves from cat to dog, which the profile does not own, so the block overlay
            // shows over it.
            s.Manager.Right();
            Assert.Equal(Inventory.Pet.dog, s.Manager._Pet);
            Assert.True(s.Inventory._Dog.activeSelf && !s.Inventory._Cat.activeSelf);
            Assert.True(s.PetBlock.activeSelf);
            // Saving an unowned pet shows the banner and sends nothing, so the account's Pets
            // stays null.
            s.Manager.Save();
            Assert.True(Until(() => BannerText() == "Parece que aun no has comprado a esa mascota."));
            Assert.Null(Server.FindAccount("player@example.com").Pets);

            // A second Right reaches the bird, which is owned, so the block hides and its saved
            // "Hat" accessory shows.
            s.Manager.Right();
            Assert.False(s.PetBlock.activeSelf);
            Assert.True(s.Hats["bird"].activeSelf);
            s.Manager.Left();
            s.Manager.Left();
            Assert.Equal(Inventory.Pet.cat, s.Manager._Pet);
            Assert.False(s.PetBlock.activeSelf);
            // With catItem "None" the first option, the "None" item, starts selected.
            Assert.True(s.Options[0].Selected);
            // Picking the second option selects "Hat", shows the cat's hat and writes the choice
            // into the profile.
            s.Options[1].OnClick();
            Assert.True(s.Options[1].Selected && !s.Options[0].Selected);
            Assert.True(s.Hats["cat"].activeSelf);
            Assert.Equal("Hat", LogConfiguration.instance._Pet.catItem);

            s.Manager.Save();
            // A successful save leaves for the "Ulumina 1" scene; waiting until loading ends too
            // ensures the upload has gone to the server.
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Ulumina 1" && !Loading.isPlaying, 15f));
            var saved = Server.FindAccount("player@example.com").Pets;
            Assert.Contains("\"pet\":\"cat\"", saved);
            Assert.Contains("\"catItem\":\"Hat\"", saved);
        }
            [Fact]
        public void ChosenPetShowsWithItsItemAndFollowsThePlayer()
        {
            // This test does not sign in, so it creates its own LogConfiguration instance for the
            // pet to read.
            LogConfiguration.instance = new GameObject("Log Configuration", typeof(LogConfiguration)).GetComponent<LogConfiguration>();
            LogConfiguration.instance._Pet = Profile("dog", "dog");
            LogConfiguration.instance._Pet.dogItem = "Hat";
            var hats = new Dictionary<string, GameObject>();
            var player = new GameObject("Player").transform;
            player.position = new Vector3(2f, 0f, 3f);
            var holder = new GameObject("Pet");
            holder.SetActive(false);
            var inventory = Pets(holder.transform, hats);
            var pet = holder.AddComponent<Pet>();
            // With loadOnAwake set, Pet applies the profile when the holder activates below,
            // showing only the dog with its hat.
            LoginScene.Set(pet, "loadOnAwake", true);
            LoginScene.Set(pet, "inventory", inventory);
            var dog = inventory._Dog.transform;
            var move = inventory._Dog.AddComponent<PetBehaviours.Move>();
            LoginScene.Set(move, "player", player);
            LoginScene.Set(move, "curve", AnimationCurve.EaseInOut(0f, 0.1f, 1f, 1f));
            var follower = new GameObject("Pet Target");
            follower.SetActive(false);
            var follow = follower.AddComponent<PetBehaviours.Follow>();
            // Follow's fields are named after the pets as that class declares them, each pointing
            // at one model.
            foreach (var (field, model) in new[] { ("cat", inventory._Cat), ("dog", inventory._Dog), ("bird", inventory._Bird), ("ocotopues", inventory._Octopus) })
            {
                LoginScene.Set(follow, field, model.transform);
            }

            LoginScene.Set(follow, "player", player);
            // The holder activates before the follower, so the pet is placed when Follow starts.
            holder.SetActive(true);
            follower.SetActive(true);
            Assert.True(inventory._Dog.activeSelf && hats["dog"].activeSelf);
            Assert.False(inventory._Cat.activeSelf || inventory._Bird.activeSelf || inventory._Octopus.activeSelf);
            Assert.Equal(player.position, dog.position);

            // Moving the player 8 units along x makes the dog walk: its "move" flag is set within
            // half a second and cleared once it arrives past x 8.
            player.position = new Vector3(10f, 0f, 3f);
            StandIn.Run(0.5f);
            Assert.True(dog.GetComponent<Animator>().GetBool("move"));
            Assert.True(Until(() => !dog.GetComponent<Animator>().GetBool("move") && dog.position.x > 8f, 10f));
            // The comparison is made on the ground plane, x and z only, with the dog's position
            // offset by the fixed values shown.
            Assert.InRange(Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(dog.position.x - 0.64069f, dog.position.z - 0.62788f)), 0f, 1.6f);
            // The follower object copies the dog's position, not the player's.
            Assert.Equal(dog.position, follower.transform.position);
        }
            [Fact]
        public void FeedingAndWashingStampTheirTimesAndRemindersComeDue()
        {
            // Eating was 7 hours ago and washing 11 hours ago; the test expects the hunger
            // reminder due at that age and the wash reminder not yet.
            PlayerPrefs.SetString("petEatTime", Stamp(DateTime.Now.AddHours(-7)));
            PlayerPrefs.SetString("petWashTime", Stamp(DateTime.Now.AddHours(-11)));
            var s = PetScreen.Build();
            StandIn.Run(1f);
            Assert.True(s.HungerImg.activeSelf);
            Assert.False(s.WashImg.activeSelf);

            bool fed = false;
            // The static feed callback is replaced with a flag, so the test can wait for the
            // feeding animation to end.
            PetManager.OnFeedFinished = () => fed = true;
            s.Manager.Feed(s.PetsPanelBtn);
            Assert.True(s.Food.activeSelf);
            // Choosing the burger hides the food panel and the hunger bubble and raises the
            // blocker for one frame; when feeding ends the food panel returns, the blocker drops
            // and the eat stamp is rewritten to now.
            s.Manager.Burger();
            StandIn.Frame();
            Assert.True(s.Blocker.activeSelf && !s.Food.activeSelf && !s.HungerImg.activeSelf);
            Assert.True(Until(() => fed, 5f));
            Assert.True(s.Food.activeSelf && !s.Blocker.activeSelf);
            Assert.InRange(HoursSince("petEatTime"), 0d, 0.01d);
            StandIn.Run(1f);
            Assert.False(s.HungerImg.activeSelf);

            // The sponge sits under the sponge panel and stays inactive until its particle system,
            // manager, raycaster and event system are set.
            var sponge = Ui("Sponge", s.SpongePanel.transform, typeof(Image));
            sponge.gameObject.SetActive(false);
            var spongeScript = sponge.gameObject.AddComponent<Sponge>();
            LoginScene.Set(spongeScript, "bubles", sponge.gameObject.AddComponent<ParticleSystem>());
            LoginScene.Set(spongeScript, "personalizationManager", s.Manager);
            LoginScene.Set(spongeScript, "raycaster", s.Canvas.GetComponent<GraphicRaycaster>());
            LoginScene.Set(spongeScript, "eventSystem", new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>());
            sponge.gameObject.SetActive(true);
            bool washed = false;
            Sponge.OnWashEnd = () => washed = true;
            s.Manager.Wash(s.PetsPanelBtn);
            Assert.True(s.SpongePanel.activeSelf);
            // Pointer events are sent with null data, so the sponge must start and stop scrubbing
            // without reading the event.
            spongeScript.OnPointerDown(null);
            // For 600 frames the pointer alternates between x 500 and 510 over the wash button, so
            // the sponge keeps moving over it until the manager's wash time runs down to zero.
            for (int frame = 0; frame < 600; frame++)
            {
                StandIn.SetMouse(new Vector3(500f + frame % 2 * 10f, 500f, 0f));
                StandIn.Frame();
            }

            Assert.True(s.Manager._WashTime <= 0f);
            Assert.InRange(HoursSince("petWashTime"), 0d, 0.01d);
            // Releasing the sponge fires OnWashEnd and returns it to anchored position zero.
            spongeScript.OnPointerUp(null);
            Assert.True(washed);
            Assert.Equal(Vector2.zero, sponge.anchoredPosition);

            // Ageing the wash stamp to 13 hours makes the wash reminder due again; with the
            // 11-hour case above, the wash threshold lies above 11 and at most 13 hours.
            PlayerPrefs.SetString("petWashTime", Stamp(DateTime.Now.AddHours(-13)));
            s.Manager.Wash(s.PetsPanelBtn);
            StandIn.Run(1f);
            Assert.True(s.WashImg.activeSelf);
        }
            [Fact]
        public void PetTutorialWalksItsBannersOnceThenIsSkipped()
        {
            // Sign-in and game data are loaded because the tutorial records its visit in
            // GameData.Current and shows banners from the tutorial banner sequence.
            SignIn();
            LoadGameData();
            LogConfiguration.instance._Pet = Profile("cat", "cat");
            var screen = PetScreen.Build();
            var names = new[] { "feedBtn", "foodPanel", "washBtn", "spongePanel", "scrollBtn", "saveBtn" };
            var parts = new Dictionary<string, GameObject>();
            // Each build makes six new part objects, so after a rebuild Shown reads the new
            // objects' state.
            PersonalizationTutorial Build()
            {
                var holder = new GameObject("Tutorial");
                holder.SetActive(false);
                var tutorial = holder.AddComponent<PersonalizationTutorial>();
                foreach (var name in names)
                {
                    parts[name] = new GameObject(name);
                    LoginScene.Set(tutorial, name, parts[name]);
                }

                holder.SetActive(true);
                return tutorial;
            }

            // Lists the active parts in the order of names, joined by commas, so an empty string
            // means every part is hidden.
            string Shown() => string.Join(",", Array.FindAll(names, n => parts[n].activeSelf));
            // Waits a second, closes the banner and waits again so the tutorial's next step can
            // run.
            void Close()
            {
                StandIn.Run(1f);
                Banner._Instance.CloseBanner();
                StandIn.Run(1f);
            }

            Build();
            StandIn.Run(1f);
            Assert.True(GameData.Current._PetVisited);
            Assert.Equal(Message("Tutorial Pets", 0), BannerText());
            Assert.Equal("", Shown());
            Close();
            Assert.Equal(Message("Tutorial Pets", 1), BannerText());
            Close();
            Assert.Equal("feedBtn", Shown());
            // The feed callback is called directly instead of feeding through the screen; it must
            // be assigned by this point or the call throws.
            PetManager.OnFeedFinished();
            StandIn.Run(1f);
            Assert.Equal(Message("Tutorial Pets", 2), BannerText());
            Close();
            Assert.Equal("washBtn", Shown());
            Sponge.OnWashEnd();
            StandIn.Run(1f);
            Assert.Equal(Message("Tutorial Pets", 3), BannerText());
            Close();
            Assert.Equal("scrollBtn", Shown());
            // Opening the pets panel shows no banner; the last banner appears only once the panel
            // is closed again.
            screen.PetsPanelBtn.GetComponent<Button>().StandInClick();
            StandIn.Run(1f);
            Assert.True(screen.PetsPanel.activeSelf);
            Assert.Null(BannerText());
            screen.PetsPanelBtn.GetComponent<Button>().StandInClick();
            StandIn.Run(1f);
            Assert.False(screen.PetsPanel.activeSelf);
            Assert.Equal(Message("Tutorial Pets", 4), BannerText());
            Close();
            // After the last banner, the food and sponge panels stay hidden while the other four
            // parts show.
            Assert.Equal("feedBtn,washBtn,scrollBtn,saveBtn", Shown());
            Assert.Null(BannerText());

            // The visited flag is now set, so a new tutorial shows no banner and leaves all six
            // new parts active.
            Build();
            StandIn.Run(1f);
            Assert.Null(BannerText());
            Assert.Equal("feedBtn,foodPanel,washBtn,spongePanel,scrollBtn,saveBtn", Shown());
        }
    }
}
