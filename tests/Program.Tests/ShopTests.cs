/*
 * Drives the shop, gifts, friends panel, notifications inbox and global chat against the test
 * server, and checks both what the UI shows and what the server account holds afterwards. Each
 * test signs in and builds the UI hierarchy it needs in code with Ui and the prefab builders.
 * Private fields are assigned through reflection or LoginScene.Set while the root is still
 * inactive, then the root is activated and the test waits with Until. Other accounts act through
 * Call and TokenOf, raw HTTP requests made with their own tokens, so friendships, requests and
 * gifts exist on the server before or during the UI steps.
 */
using System.Linq;
using System.Net.Http;
using Example;
using Shop;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Jobs H1–H5: the shop, gifts, the notifications inbox, friends and the global chat.
    /// </summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Looked up again on every access, so each assertion reads the account as the server holds
        /// it at that moment, not a snapshot taken before the call.
        /// </summary>
        GameServer.Account Me => Server.FindAccount("player@example.com");

        /// <summary>Signs in and loads what the city holds for the shop: coins, clothing, craft items and pets.</summary>
        void Play()
        {
            SignIn();
            // A fixed sex and a pet setup with only the dog owned give purchases a known start;
            // the pet hat purchase later expects the items list to grow from its single None
            // entry.
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { sex = 0 };
            LogConfiguration.instance._Pet = new Personalization.Pet.Personalization
            {
                pet = "dog", cat = "false", catItem = "None", dog = "true", dogItem = "None",
                bird = "false", birdItem = "None", octopus = "false", octopusItem = "None", items = new[] { "None" }
            };
            bool loaded = false;
            // The flat inventory is created before money loads, and the test blocks until the Load
            // callback sets the flag, so shop tests begin from the server's coin balance.
            Personalization.Inventory.GetInventory().CreateFlatInventory();
            Money.Pinstance.Load(() => loaded = true);
            Assert.True(Until(() => loaded));
        }

        /// <summary>
        /// Creates a named GameObject with a RectTransform under parent (a scene root when parent
        /// is null) and adds each listed component type in order; callers fetch added components
        /// back with GetComponent.
        /// </summary>
        static RectTransform Ui(string name, Transform parent, params System.Type[] components)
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
        /// The shop popup: every panel, list and button it binds, the four pet options (button with five parts)
        /// and the three character pages.
        /// </summary>
        static ShopPopUp Shop(Chat chat = null)
        {
            var root = Ui("Shop", null);
            // The root stays inactive while ShopPopUp is added and its fields are filled, because
            // Unity holds back Awake and OnEnable of components on an inactive object until it is
            // activated at the end.
            root.gameObject.SetActive(false);
            var shop = root.gameObject.AddComponent<ShopPopUp>();
            // Fills private instance fields by type. TMP_Text becomes TextMeshProUGUI because
            // TMP_Text itself is abstract. GameObject and RectTransform fields get a bare child
            // named after the field, and UnityEngine components and TextMeshProUGUI get a child
            // carrying that component. Fields of any other type keep their defaults.
            foreach (var field in typeof(ShopPopUp).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                var type = field.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : field.FieldType;
                if (type == typeof(GameObject) || type == typeof(RectTransform))
                {
                    var part = Ui(field.Name, root);
                    field.SetValue(shop, type == typeof(GameObject) ? part.gameObject : part);
                }
                else if (typeof(Component).IsAssignableFrom(type) && type.Namespace != null && type.Namespace.StartsWith("UnityEngine") || type == typeof(TextMeshProUGUI))
                {
                    field.SetValue(shop, Ui(field.Name, root, type).GetComponent(type));
                }
            }

            var personalization = Field<GameObject>(shop, "personalization");
            // The personalization panel gets one inactive child per character page, in the order
            // Boy, Girl, Robot.
            foreach (var page in new[] { "Boy", "Girl", "Robot" })
            {
                Ui(page, personalization.transform).gameObject.SetActive(false);
            }

            var options = Field<RectTransform>(shop, "options");
            // Pet options are added as cat, dog, bird, octopus, so child 0 is the cat option that
            // the shop test expects to turn non-interactable. Each option gets a second inactive
            // Owned child as its fifth part.
            foreach (var pet in new[] { "cat", "dog", "bird", "octopus" })
            {
                Item(pet, options, "1");
                Ui("Owned", options.GetChild(options.childCount - 1)).gameObject.SetActive(false);
            }

            // A null chat is accepted here; only the gift test passes a real chat panel.
            LoginScene.Set(shop, "chat", chat);
            root.gameObject.SetActive(true);
            StandIn.Frame();
            return shop;
        }

        /// <summary>A shop item button: image, label, price, owned mark, as the shop's lists hold them.</summary>
        static GameObject Item(string name, Transform parent, string price)
        {
            // Children come in the fixed order Image, Label, Price, Owned. The tests' coin
            // assertions follow these price texts: a price of "100" takes the balance from 500 to
            // 400.
            var button = Ui(name, parent, typeof(Button));
            Ui("Image", button, typeof(Image));
            Ui("Label", button, typeof(TextMeshProUGUI));
            Ui("Price", button, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = price;
            Ui("Owned", button).gameObject.SetActive(false);
            return button.gameObject;
        }

        static void Buy(ShopPopUp shop, GameObject item, PurchaseType type)
        {
            // The item is made the EventSystem selection before OpenPurchased and Purchase run,
            // the state a click on it leaves. The PurchaseType is passed as its int value.
            EventSystem.current.SetSelectedGameObject(item);
            shop.OpenPurchased((int)type);
            shop.Purchase();
        }

        [Fact]
        public void BuyingClothingCraftPetAndHatMarksOwnedSavesAndTakesCoins()
        {
            // Coins fall by each price in turn. The 100 cap leaves 400, so the balance started at
            // 500. The 50 scissors then leave 350, the 200 cat 150 and the 30 crown 120. The 500
            // jacket exceeds 120 and must leave the balance unchanged.
            Play();
            var shop = Shop();
            var list = Ui("Items", shop.transform);

            var hat = Item("Cap", list, "100");
            var clothing = hat.AddComponent<PersonalizationItem>();
            clothing.type = Personalization.Inventory.Type.hat;
            clothing.index = 1;
            // The sprite name is read before buying so the saved inventory JSON can be checked for
            // that exact key marked True.
            string sprite = Personalization.FlatInventory.instance.hats[1]._sprite.name;
            Buy(shop, hat, PurchaseType.standar);
            Assert.True(Until(() => Me.Coins == 400));
            Assert.True(Personalization.FlatInventory.instance.hats[1].obtained);
            Assert.Contains("{\"" + sprite + "\":\"True\"}", Me.PersonalizationInventory);

            var scissors = Item("Scissors", list, "50");
            scissors.AddComponent<CraftItem>().type = "scissors";
            Buy(shop, scissors, PurchaseType.standar);
            Assert.True(Until(() => Me.Coins == 350));
            Assert.Contains("scissors", Me.CraftInventory);

            // The cat option is built by hand rather than through Item, with Background, Image,
            // Label and Price children, so its price sits at index 3.
            var cat = Ui("Cat Option", list, typeof(Button)).gameObject;
            cat.AddComponent<PetItem>().pet = "cat";
            Ui("Background", cat.transform);
            Ui("Image", cat.transform, typeof(Image));
            Ui("Label", cat.transform);
            Ui("Price", cat.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "200";
            Buy(shop, cat, PurchaseType.pet);
            Assert.True(Until(() => Me.Coins == 150));
            Assert.Contains("\"cat\":\"true\"", Me.Pets);
            // Buying the cat must also disable the cat entry among the shop's pet options, which
            // is child 0.
            Assert.False(Field<RectTransform>(shop, "options").GetChild(0).GetComponent<Button>().interactable);

            var crown = Item("Crown Item", list, "30");
            // PetHatItem's name is set by reflection, and after the purchase the server's pet
            // items list must hold None followed by Crown.
            LoginScene.Set(crown.AddComponent<PetHatItem>(), "name", "Crown");
            Buy(shop, crown, PurchaseType.standar);
            Assert.True(Until(() => Me.Coins == 120));
            Assert.Contains("\"items\":[\"None\",\"Crown\"]", Me.Pets);

            var expensive = Item("Jacket", list, "500");
            expensive.AddComponent<PersonalizationItem>().type = Personalization.Inventory.Type.shirt;
            Buy(shop, expensive, PurchaseType.standar);
            // After the refusal banner appears, one more second runs before checking that the
            // balance is still 120.
            Assert.True(Until(() => BannerText() == "Aún te faltan algunas monedas para poder comprar este objeto."));
            StandIn.Run(1f);
            Assert.Equal(120, Me.Coins);
        }

        /// <summary>Calls the server as another client would (another account's device), returning the reply.</summary>
        string Call(string token, string method, string path, string body = null)
        {
            // Sends synchronously and returns the body text whatever the status code, since
            // nothing checks the response. A null token sends no access-token header and a null
            // body sends no content.
            using var client = new HttpClient();
            var request = new HttpRequestMessage(new HttpMethod(method), Server.BaseUrl + path);
            if (token != null)
            {
                request.Headers.Add("access-token", token);
            }

            if (body != null)
            {
                request.Content = new StringContent(body);
            }

            return client.Send(request).Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Logs in through the login endpoint and reads the token from body.Token of the JSON
        /// reply, so the tests can act as a second or third account.
        /// </summary>
        string TokenOf(string email, string password) =>
            Newtonsoft.Json.Linq.JObject.Parse(Call(null, "POST", "login", "{\"user\":\"" + email + "\",\"password\":\"" + password + "\"}"))["body"]["Token"].ToString();

        /// <summary>A chat message line prefab: user and body texts.</summary>
        static GameObject Line(string name)
        {
            // The line is built under an inactive root and then moved under an inactive Prefabs
            // parent with its own active flag left true. It therefore stays out of the active
            // scene, while copies made from it start active.
            var line = Ui(name, null);
            line.gameObject.SetActive(false);
            Ui("userTxt", line, typeof(TextMeshProUGUI));
            Ui("bodyTxt", line, typeof(TextMeshProUGUI));
            line.gameObject.SetActive(true);
            line.SetParent(Ui("Prefabs", null));
            line.parent.gameObject.SetActive(false);
            return line.gameObject;
        }

        /// <summary>The chat panel of the city canvas.</summary>
        static Chat ChatPanel()
        {
            // Every Chat field is assigned while the root is inactive, so the component has them
            // all when it first wakes on activation.
            var root = Ui("Chat", null);
            root.gameObject.SetActive(false);
            var chat = root.gameObject.AddComponent<Chat>();
            LoginScene.Set(chat, "myTextPrefab", Line("My Text"));
            LoginScene.Set(chat, "theirTextPrefab", Line("Their Text"));
            LoginScene.Set(chat, "inputMessage", Ui("Input", root, typeof(TMP_InputField)).GetComponent<TMP_InputField>());
            LoginScene.Set(chat, "sendMessageBtn", Ui("Send", root, typeof(Button)).GetComponent<Button>());
            LoginScene.Set(chat, "messagesContainer", Ui("Messages", root));
            LoginScene.Set(chat, "scroll", Ui("Scroll", root, typeof(ScrollRect)).GetComponent<ScrollRect>());
            LoginScene.Set(chat, "characterLimitTxt", Ui("Limit", root, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            root.gameObject.SetActive(true);
            return chat;
        }

        /// <summary>The friends panel: friends tab (list and filter) and finder tab (search, rows, invite).</summary>
        static (Friends friends, FriendFinder finder) FriendsPanel(Chat chat)
        {
            var root = Ui("Friends Panel", null);
            root.gameObject.SetActive(false);
            // The friend row prefab has Image, Name and Delete children. The friends test later
            // finds Delete by name before deleting.
            var row = Ui("Friend", null);
            row.gameObject.SetActive(false);
            var friend = row.gameObject.AddComponent<Friend>();
            LoginScene.Set(friend, "img", Ui("Image", row, typeof(Image)).GetComponent<Image>());
            LoginScene.Set(friend, "name", Ui("Name", row, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Ui("Delete", row, typeof(Button));
            row.gameObject.SetActive(true);
            row.SetParent(Ui("Prefabs", null));
            row.parent.gameObject.SetActive(false);
            // The finder's option prefab shares the inactive Prefabs parent, with Mark as child 0
            // and Name as child 1, the same layout the gift test builds for its own friend rows.
            var option = Ui("Friend Option", row.parent, typeof(FriendOption));
            Ui("Mark", option).gameObject.SetActive(false);
            Ui("Name", option, typeof(TextMeshProUGUI));

            var friends = root.gameObject.AddComponent<Friends>();
            LoginScene.Set(friends, "friend", row.gameObject);
            // The friends list is given an empty list instance rather than left null.
            LoginScene.Set(friends, "friends", new System.Collections.Generic.List<Friend>());
            LoginScene.Set(friends, "field", Ui("Filter", root, typeof(TMP_InputField)).GetComponent<TMP_InputField>());
            LoginScene.Set(friends, "content", Ui("Content", root));
            var finder = root.gameObject.AddComponent<FriendFinder>();
            LoginScene.Set(finder, "friends", Ui("Results", root));
            LoginScene.Set(finder, "friendOption", option.gameObject);
            LoginScene.Set(finder, "field", Ui("Search", root, typeof(TMP_InputField)).GetComponent<TMP_InputField>());
            // The finder's banner manager carries the single invitation-sent banner that the test
            // later waits for.
            LoginScene.Set(finder, "bannermanager", new Banners.BannerManager { name = "Invitation", banners = new System.Collections.Generic.List<Banners.BannerInformation> { new Banners.BannerInformation("¡Invitación enviada!", TypePose.happy) } });
            LoginScene.Set(finder, "loader", Ui("Loader", root));
            LoginScene.Set(finder, "inviteBtn", Ui("Invite", root, typeof(Button)).GetComponent<Button>());
            LoginScene.Set(finder, "chat", chat);
            root.gameObject.SetActive(true);
            return (friends, finder);
        }

        [Fact]
        public void FriendsAreListedFilteredDeletedFoundAndInvited()
        {
            SignIn();
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { name = "Player#1001", sex = 0 };
            var chat = ChatPanel();
            var (friends, finder) = FriendsPanel(chat);
            StandIn.Run(0.5f);

            // Typing Friend must return exactly one result row, named after account id 1002.
            // Pressing that row selects it for Invite.
            var search = Field<TMP_InputField>(finder, "field");
            var results = Field<RectTransform>(finder, "friends");
            search.text = "Friend";
            finder.OnValueChanged();
            Assert.True(Until(() => results.childCount == 1 && results.GetChild(0).name == "1002"));
            results.GetChild(0).GetComponent<FriendOption>().OnPointerDown(null);
            finder.Invite();
            Assert.True(Until(() => BannerText() == "¡Invitación enviada!"));
            StandIn.Run(1f);
            // The friend accepts the invitation sent above, the rival sends a request to 1001, and
            // this account accepts it with its own token, leaving two friendships.
            Call(TokenOf("friend@example.com", "secret456"), "PUT", "friends", "{\"id\":\"1001\",\"respuesta\":true}");
            string rival = TokenOf("rival@example.com", "secret789");
            Call(rival, "POST", "friends", "{\"id\":\"1001\"}");
            Call(LogConfiguration.instance.Ptoken, "PUT", "friends", "{\"id\":\"1003\",\"respuesta\":true}");

            bool listed = false;
            friends.GetFriends(() => listed = true);
            Assert.True(Until(() => listed));
            // Friends are expected in the order Friend, then Rival, and the Friends indexer gives
            // rows by position.
            Assert.Equal(new[] { "Friend#1002", "Rival#1003" }, Enumerable.Range(0, friends.Count).Select(i => friends[i]._Name));
            var filter = Field<TMP_InputField>(friends, "field");
            // The filter Ri must hide the Friend row and keep Rival's visible.
            filter.text = "Ri";
            friends.OnValueChanged();
            Assert.False(friends[0].gameObject.activeSelf);
            Assert.True(friends[1].gameObject.activeSelf);

            var rivalRow = friends[1];
            // DeleteFriend runs with the row's Delete button as the current selection, as a click
            // leaves it. Afterwards the server's myfriends reply must no longer mention 1003.
            EventSystem.current.SetSelectedGameObject(rivalRow.transform.Find("Delete").gameObject);
            rivalRow.DeleteFriend();
            Assert.True(Until(() => friends.Count == 1));
            Assert.DoesNotContain("1003", Call(LogConfiguration.instance.Ptoken, "GET", "myfriends"));
        }

        [Fact]
        public void ClearingTheSearchBeforeItsReplyLeavesNoRows()
        {
            SignIn();
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { name = "Player#1001", sex = 0 };
            var (_, finder) = FriendsPanel(ChatPanel());
            var search = Field<TMP_InputField>(finder, "field");
            // The search is cleared before its reply can arrive. After two seconds no result row
            // may be active and the loader must be hidden, so a late reply for the old text must
            // not bring rows back.
            search.text = "Friend";
            finder.OnValueChanged();
            search.text = "";
            finder.OnValueChanged();
            StandIn.Run(2f);
            var results = Field<RectTransform>(finder, "friends");
            Assert.DoesNotContain(results.Cast<Transform>(), row => row.gameObject.activeSelf);
            Assert.False(Field<RectTransform>(finder, "loader").gameObject.activeSelf);
        }

        /// <summary>A notification row prefab: text, accept, id text, decline; the component gets its parts.</summary>
        static GameObject Row<T>(string name) where T : Component
        {
            // Children are Text, Accept, Id and Decline at indexes 0 to 3, and the tests read
            // notification text from child 0. The inactive Prefabs parent keeps the component
            // added afterwards from waking on the template itself.
            var row = Ui(name, Ui("Prefabs", null));
            row.parent.gameObject.SetActive(false);
            var text = Ui("Text", row, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var accept = Ui("Accept", row, typeof(Button)).GetComponent<Button>();
            Ui("Id", row, typeof(TextMeshProUGUI));
            var decline = Ui("Decline", row, typeof(Button)).GetComponent<Button>();
            var component = row.gameObject.AddComponent<T>();
            // Only FriendInvitation and GiftInvitation get fields set by name here; other row
            // types, such as FriendResolution, keep theirs unset.
            if (component is FriendInvitation)
            {
                LoginScene.Set(component, "txt", text);
                LoginScene.Set(component, "accpetBtn", accept);
                LoginScene.Set(component, "decliveBtn", decline);
            }
            else if (component is GiftInvitation)
            {
                LoginScene.Set(component, "txt", text);
            }

            return row.gameObject;
        }

        [Fact]
        public void InboxShowsBadgeAndListAndAnswersInvitationsAndOpensGifts()
        {
            SignIn();
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { name = "Player#1001", sex = 0 };
            string me = LogConfiguration.instance.Ptoken, friend = TokenOf("friend@example.com", "secret456"), rival = TokenOf("rival@example.com", "secret789");
            // Three messages for 1001 are set up. This account requests 1003 and the rival
            // declines, which gives a resolution. The friend requests 1001, which gives an
            // invitation, and the friend also sends a scissors gift. The badge must therefore read
            // 3.
            Call(me, "POST", "friends", "{\"id\":\"1003\"}");
            Call(rival, "PUT", "friends", "{\"id\":\"1001\",\"respuesta\":false}");
            Call(friend, "POST", "friends", "{\"id\":\"1001\"}");
            Call(friend, "POST", "gifts", "{\"iduser\":\"1001\",\"message\":\"scissors\"}");

            var chat = ChatPanel();
            var (friends, _) = FriendsPanel(chat);
            CityTests.City();
            // The chest popup prefab sits under an inactive Prefabs parent. Its Chest child is
            // deactivated while the ChestMenu fields are set, then reactivated, and it stays
            // inactive in the hierarchy.
            var chestPopup = Ui("Chest Popup", Ui("Prefabs", null));
            chestPopup.parent.gameObject.SetActive(false);
            var chestUi = Ui("Chest", chestPopup);
            chestUi.gameObject.SetActive(false);
            var menu = chestUi.gameObject.AddComponent<City.ChestMenu>();
            LoginScene.Set(menu, "anim", chestUi.gameObject.AddComponent<Animator>());
            LoginScene.Set(menu, "clickableArea", chestUi);
            chestUi.gameObject.SetActive(true);
            var root = Ui("Notifications", null);
            root.gameObject.SetActive(false);
            var badge = Ui("Badge", root);
            Ui("Count", badge, typeof(TextMeshProUGUI));
            badge.gameObject.SetActive(false);
            var scroll = Ui("Scroll", root, typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.content = Ui("Content", scroll.transform);
            var inbox = root.gameObject.AddComponent<notifications.Notificator>();
            LoginScene.Set(inbox, "loader", Ui("Loader", root));
            LoginScene.Set(inbox, "friendInvitation", Row<FriendInvitation>("Invitation"));
            LoginScene.Set(inbox, "friendResolution", Row<FriendResolution>("Resolution"));
            LoginScene.Set(inbox, "gift", Row<GiftInvitation>("Gift"));
            LoginScene.Set(Field<GameObject>(inbox, "gift").GetComponent<GiftInvitation>(), "popupPrefab", chestPopup.gameObject);
            // how and how2 both point at the same badge, whose child 0 holds the count text.
            LoginScene.Set(inbox, "how", badge);
            LoginScene.Set(inbox, "how2", badge);
            LoginScene.Set(inbox, "scrollRect", scroll);
            LoginScene.Set(inbox, "chat", chat);
            root.gameObject.SetActive(true);
            Assert.True(Until(() => badge.gameObject.activeSelf));
            Assert.Equal("3", badge.GetChild(0).GetComponent<TMP_Text>().text);

            // Showing the inbox must add one row per message and hide the badge.
            inbox.Show();
            Assert.True(Until(() => scroll.content.childCount == 3));
            Assert.False(badge.gameObject.activeSelf);
            var resolution = scroll.content.GetComponentInChildren<FriendResolution>();
            Assert.Equal("Rival#1003 rechazo tu solicitud de amistad", resolution.transform.GetChild(0).GetComponent<TMP_Text>().text);
            var invitation = scroll.content.GetComponentInChildren<FriendInvitation>();
            Assert.Equal("Friend#1002", invitation._Name);
            var gift = scroll.content.GetComponentInChildren<GiftInvitation>();
            Assert.Equal("scissors", gift.gift);
            Assert.Equal("Friend#1002 te ha enviado un regalo", gift.transform.GetChild(0).GetComponent<TMP_Text>().text);

            // Each answer removes one message on the server. Accepting the invitation takes 3 to 2
            // and adds the friend, clicking the resolution takes 2 to 1, and opening the gift
            // takes 1 to 0.
            invitation.OnAccept();
            Assert.True(Until(() => friends.Count == 1 && Me.Messages.Count == 2));
            Assert.Equal("Friend#1002", friends[0]._Name);
            resolution.OnPointerDown(null);
            Assert.True(Until(() => Me.Messages.Count == 1));
            // Open runs with the gift's Accept button selected, and the chest menu created in the
            // popup container must carry the scissors gift.
            EventSystem.current.SetSelectedGameObject(gift.transform.Find("Accept").gameObject);
            gift.Open();
            Assert.True(Until(() => Me.Messages.Count == 0));
            Assert.True(Until(() => Object.FindObjectOfType<City.PopUpUI>().PPopUpContainer.GetComponentInChildren<City.ChestMenu>() != null));
            Assert.Equal("scissors", Object.FindObjectOfType<City.PopUpUI>().PPopUpContainer.GetComponentInChildren<City.ChestMenu>().gift);
        }

        [Fact]
        public void GiftToAFriendTakesCoinsOnlyOnceAFriendIsPickedPostsTheGiftAndNotifiesTheFriend()
        {
            Play();
            // This account requests 1002 and the friend accepts, making them friends. The friend's
            // messages are then cleared, so only the gift notification is left to check.
            Call(LogConfiguration.instance.Ptoken, "POST", "friends", "{\"id\":\"1002\"}");
            Call(TokenOf("friend@example.com", "secret456"), "PUT", "friends", "{\"id\":\"1001\",\"respuesta\":true}");
            var friend = Server.FindAccount("friend@example.com");
            friend.Messages.Clear();
            var shop = Shop(ChatPanel());
            // The shop's friend row prefab follows the finder layout, with Mark at 0 and Name at
            // 1.
            var row = Ui("Friend Row", Ui("Prefabs", null), typeof(FriendOption));
            row.parent.gameObject.SetActive(false);
            Ui("Mark", row).gameObject.SetActive(false);
            Ui("Name", row, typeof(TextMeshProUGUI));
            LoginScene.Set(shop, "friend", row.gameObject);

            // Opening the gift purchase with the chest selected must list the single friend in the
            // shop's friends container.
            var chest = Item("Chest", Ui("Gifts", shop.transform), "100");
            EventSystem.current.SetSelectedGameObject(chest);
            shop.OpenGiftPurchase((int)PurchaseType.chest);
            var friends = Field<RectTransform>(shop, "friends");
            Assert.True(Until(() => friends.childCount == 1));
            Assert.Equal("Friend#1002", friends.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text);
            // With no friend chosen, FriendPurchase shows the banner asking who the gift is for
            // and local money stays 500. Only after a friend row is pressed does the second call
            // send the gift and take 100 coins, from 500 to 400.
            shop.FriendPurchase();
            Assert.True(Until(() => BannerText() == "¿Para quién es el regalo?"));
            Assert.Equal(500, Money.Pinstance.Pmoney);
            friends.GetChild(0).GetComponent<FriendOption>().OnPointerDown(null);
            shop.FriendPurchase();
            Assert.True(Until(() => BannerText() == "¡Muy bien! Tu regalo se ha enviado exitosamente."));
            Assert.Equal("Player#1001 te ha enviado @Chest", friend.Messages.Single().Text);
            Assert.True(Until(() => Me.Coins == 400));
            Assert.False(Field<GameObject>(shop, "friendsPurchasePanel").activeSelf);
        }

        [Fact]
        public void ChatSubscribesToGeneralSendsShowsCappedMessagesAndCountsUnread()
        {
            SignIn();
            LogConfiguration.instance.Ppersonalization = new Personalization.Personalization { name = "Player#1001", sex = 0 };
            var chat = ChatPanel();
            chat.gameObject.AddComponent<CanvasGroup>();
            var hud = Ui("Canvas City", null);
            hud.gameObject.SetActive(false);
            var ui = hud.gameObject.AddComponent<City.UIManager>();
            // ChatUIModule is created without running its constructor, only to hold the serialized
            // fields; the real constructor then receives it as its data argument with the
            // UIManager.
            var data = (City.ChatUIModule)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(City.ChatUIModule));
            var count = Ui("Count", hud, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            LoginScene.Set(data, "chatPanel", (RectTransform)chat.transform);
            LoginScene.Set(data, "notificationCountTxt", count);
            LoginScene.Set(data, "notificationContainer", count.gameObject);
            // With the chat panel scaled to zero, the subscription message counts as unread, so
            // the count reads 1.
            chat.transform.localScale = Vector3.zero;
            var module = new City.ChatUIModule(null, ui, data);

            var input = Field<TMP_InputField>(chat, "inputMessage");
            var messages = Field<RectTransform>(chat, "messagesContainer");
            Assert.True(Until(() => input.interactable && messages.childCount == 1));
            Assert.Equal("Successfully suscribed to channel General", messages.GetChild(0).Find("bodyTxt").GetComponent<TMP_Text>().text);
            Assert.Equal("1", count.text);

            // The first toggle opens the panel and hides the count. Sending Hola adds a second
            // line under this player's name and empties the input, and the second toggle closes
            // the panel again.
            module.ToggleObject();
            Assert.False(count.gameObject.activeSelf);
            input.text = "Hola";
            Field<Button>(chat, "sendMessageBtn").StandInClick();
            Assert.True(Until(() => messages.childCount == 2));
            Assert.Equal("Player#1001", messages.GetChild(1).Find("userTxt").GetComponent<TMP_Text>().text);
            Assert.Equal("Hola", messages.GetChild(1).Find("bodyTxt").GetComponent<TMP_Text>().text);
            Assert.Equal("", input.text);
            module.ToggleObject();
            StandIn.Run(1f);

            // The 60 published lines plus the two already shown make 62, but the container must
            // hold 55, with Hola 59 last at index 54, so the oldest are dropped. While the panel
            // is closed, the unread count must read 5+ rather than 60.
            for (int i = 0; i < 60; i++)
            {
                Photon.Chat.StandInChatServer.PublishFrom("Friend#1002", "General", "Hola " + i);
                StandIn.Frame();
            }

            StandIn.Frame();
            Assert.Equal(55, messages.childCount);
            Assert.Equal("Hola 59", messages.GetChild(54).Find("bodyTxt").GetComponent<TMP_Text>().text);
            Assert.Equal("5+", count.text);
            Assert.True(count.gameObject.activeSelf);
        }
    }
}
