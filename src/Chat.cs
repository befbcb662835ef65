/*
 * Runs an in-game Photon Chat client. It connects with the player's profile name or a generated
 * guest name, joins the "General" channel once connected, and turns incoming public, private and
 * status messages into bubble prefabs in a scrolling list. Update pumps the client every frame,
 * and that is what delivers the listener callbacks below. The input field and send button stay
 * disabled until OnConnected. A disconnect starts a fresh Connect without re-adding UI listeners.
 * Two fixed private-message texts act as signals to refresh friends or notify, and are never shown
 * as chat.
 */
using ExitGames.Client.Photon;
using Photon.Chat;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Chat : MonoBehaviour, IChatClientListener, IConsistencyDependant
{
    [Header("Information")]
    [SerializeField] private string chatAppId;
    [SerializeField] private string chatAppVersion;

    [Header("UI")]
    [SerializeField] private GameObject myTextPrefab;
    [SerializeField] private GameObject theirTextPrefab;
    [SerializeField] private TMP_InputField inputMessage;
    [SerializeField] private Button sendMessageBtn;
    [SerializeField] private RectTransform messagesContainer;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private TextMeshProUGUI characterLimitTxt;

    private ChatClient client;

    private bool connected;

    private string username;

    private const string SELF_ALIAS = "Yo";
    private const string GUEST_ALIAS = "Invitado";

    /// <summary>
    /// Upper bound on bubbles kept in messagesContainer; the bubble that pushes the child count
    /// past it causes the oldest one to be removed.
    /// </summary>
    private const int MAX_MESSAGE_COUNT = 55;
    private const float COOLDOWN = 2f;

    /// <summary>
    /// Custom accessors keep each handler subscribed at most once: adding a delegate already in the
    /// invocation list does nothing, and so does removing one that is absent.
    /// </summary>
    public event Action OnMessageReceived
    {
        add
        {
            if (onMessageReceived == null || !onMessageReceived.GetInvocationList().Contains(value))
            {
                onMessageReceived += value;
            };
        }

        remove
        {
            if (onMessageReceived != null && onMessageReceived.GetInvocationList().Contains(value))
            {
                onMessageReceived -= value;
            };
        }
    }

    private Action onMessageReceived;

    /// <summary>
    /// Raised from OnPrivateMessage when the visible-notification signal arrives from anyone other
    /// than the local profile name.
    /// </summary>
    public Action notification;

    void ResetCooldown()
    {
        canSend = true;
    }

    void Awake()
    {
        Connect(true);
    }

    /// <summary>
    /// Builds a new ChatClient on every call, so a reconnect from OnDisconnected replaces the
    /// previous instance. Pass registerEvents only on the first call; the UI listeners added here
    /// are not removed between calls and would otherwise fire twice.
    /// </summary>
    void Connect(bool registerEvents)
    {
        client = new ChatClient(this);
        client.ChatRegion = "US";

        if (LogConfiguration.instance != null && LogConfiguration.instance.Ppersonalization != null && !string.IsNullOrEmpty(LogConfiguration.instance.Ppersonalization.name))
        {
            username = LogConfiguration.instance.Ppersonalization.name;
        }
        else
        {
            // The suffix is the absolute hash of a new Guid, integer-divided by 100000, so it
            // falls between 0 and 21474. For example, hash -1234567890 gives "Invitado#12345". A
            // guest gets a new suffix on every reconnect.
            username = string.Format("{0}#{1}", GUEST_ALIAS, (Math.Abs(Guid.NewGuid().GetHashCode()) / 100000));
        }

        client.Connect(chatAppId, chatAppVersion, new AuthenticationValues(username));

        if (registerEvents)
        {
            inputMessage.onSubmit.AddListener(SendMessage);
            sendMessageBtn.onClick.AddListener(() =>
            {
                if (string.IsNullOrEmpty(inputMessage.text)) return;

                SendMessage(inputMessage.text);
            });

            // Both controls start disabled and are enabled only in OnConnected, so nothing can be
            // published before a connection exists.
            sendMessageBtn.interactable = false;
            inputMessage.interactable = false;

            inputMessage.onValueChanged.AddListener((msg) =>
            {
                SetLimitText(msg.Length);
            });
        }
    }

    void SetLimitText(int chars)
    {
        // Shows the current length against a fixed 250, e.g. "12 / 250"; the input field's own
        // limit is not read here.
        characterLimitTxt.text = $"{chars} / {250}";
    }

    void OnDestroy()
    {
        client.Disconnect();

        inputMessage.onSubmit.RemoveAllListeners();
        sendMessageBtn.onClick.RemoveAllListeners();
    }

    void Update()
    {
        // ChatClient processes traffic and invokes this object's callbacks only inside Service, so
        // every OnXxx method below runs from this call on the main thread.
        client.Service();
    }

    public void SendMessage(string message)
    {
        // Messages are dropped while canSend is false.
        if (!canSend)
        {
            Debug.Log("Cant send");
            return;
        }

        // Null, empty and whitespace-only text is ignored, so submitting a blank field does
        // nothing.
        if(string.IsNullOrEmpty(message) || string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        // The own message is not added to the list here; it appears when it comes back from the
        // channel through OnGetMessages.
        client.PublishMessage("General", message);
        SetLimitText(0);
        // Reselects the input field so typing can continue after the button has taken focus.
        EventSystem.current.SetSelectedGameObject(inputMessage.gameObject);
        inputMessage.text = "";
        canSend = true;
    }

    //Envía la notificación si el amigo selecciona la casilla de notific (visto o no visto)
    public void SendNotifiactionTo(string how, bool shown = true)
    {
        // Sends one of two fixed texts to the named user. OnPrivateMessage matches them by exact
        // comparison, so the strings must stay identical in both places.
        if (shown)
        {
            client.SendPrivateMessage(how, "Secret message: Wink Wink.");
        }
        else
        {
            client.SendPrivateMessage(how, "Secret message: Wink Wink, but it can not showed.");
        }
    }

    void AddMessageToBuffer(string sender, string message, string channel)
    {
        bool shouldScroll = false;

        Debug.Log(scroll.normalizedPosition);

        // The scroll position is read before the new bubble is added. A y of 0.1 or less means the
        // view was at or near the bottom, and only in that case is it snapped to the new bottom
        // afterwards.
        if (scroll.normalizedPosition.y <= 0.1f)
        {
            shouldScroll = true;
        }

        // Picks myTextPrefab when the sender equals username and theirTextPrefab for everyone
        // else, including the "System" notices.
        GameObject finalTxtPrefab = itsMe(sender) ? Instantiate(myTextPrefab, messagesContainer) : Instantiate(theirTextPrefab, messagesContainer);

        TextMeshProUGUI bodyTxt = finalTxtPrefab.transform.Q<TextMeshProUGUI>("bodyTxt");
        finalTxtPrefab.transform.Q<TextMeshProUGUI>("userTxt").text = sender;

        // Checked after instantiating, so with 55 bubbles present the 56th addition destroys the
        // first, oldest child. Destroy takes effect at end of frame.
        if (messagesContainer.childCount > MAX_MESSAGE_COUNT)
        {
            Destroy(messagesContainer.GetChild(0).gameObject);
        }

        if (bodyTxt == null)
        {
            return;
        }

        bodyTxt.text = message;
        // Forces a layout pass so the content height includes the new bubble before
        // normalizedPosition is set; without it the snap would use the old height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer);

        if (shouldScroll)
        {
            scroll.normalizedPosition = new Vector2(scroll.normalizedPosition.x, 0);
        }

        EventSystem.current.SetSelectedGameObject(inputMessage.gameObject);

        // The sound and onMessageReceived fire only for messages from others.
        if (!itsMe(sender))
        {
            FModHandler.Play("event:/UserInteface/ReceiveMessage");
            onMessageReceived?.Invoke();
        }
    }

    bool itsMe(string sender)
    {
        return sender == username;
    }

    /// <summary>
    /// Forwards Photon's log output to Unity: OFF and ERROR become errors, WARNING becomes a
    /// warning, and INFO and ALL become plain logs. Any other level is dropped.
    /// </summary>
    public void DebugReturn(DebugLevel level, string message)
    {
        switch (level)
        {
            default:
                return;
            case DebugLevel.OFF:
            case DebugLevel.ERROR:
                Debug.LogError(message);
                return;
            case DebugLevel.WARNING:
                Debug.LogWarning(message);
                break;
            case DebugLevel.ALL:
            case DebugLevel.INFO:
                Debug.Log(message);
                break;
        }
    }

    public void OnChatStateChange(ChatState state)
    {
        Debug.Log($"Chat state changed to: {state}");
    }

    public void OnConnected()
    {
        Debug.Log("Chat connected!");

        client.Subscribe(new[] { "General" });

        inputMessage.interactable = true;
        sendMessageBtn.interactable = true;
    }

    public void OnDisconnected()
    {
        Debug.Log("Chat Disconected!");
        Connect(false);
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // senders and messages are parallel arrays; entry i of each forms one message.
        for (int i = 0; i < senders.Length; i++)
        {
            AddMessageToBuffer(senders[i], messages[i].ToString(), channelName);
        }
    }

    //Comunicación con el cliente-cliente
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        // Exact match against the two control texts sent by SendNotifiactionTo; any other text is
        // shown as a normal chat line.
        if((string)message == "Secret message: Wink Wink.")
        {

            //Que actualice la información del amiguis
            if (Friends.instance != null)
            {
                // Refreshes the friend list first and notifies in its completion callback. The
                // notification is skipped when the sender is the local profile name.
                Friends.instance.GetFriends(() =>
                {
                    if (LogConfiguration.instance.Ppersonalization.name != sender)
                        notification?.Invoke();
                });
            }
            else
            {
                if (LogConfiguration.instance.Ppersonalization.name != sender)
                    notification?.Invoke();
            }
        }
        else if((string)message == "Secret message: Wink Wink, but it can not showed.")
        {
            // The hidden variant only refreshes friends and never raises notification.
            if (Friends.instance != null)
            {
                Friends.instance.GetFriends();
            }
        }
        else
        {
            AddMessageToBuffer(sender, message.ToString(), channelName);
        }
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        if(gotMessage)
        {
            // A status change is shown only when it carries a message, listed under the user's
            // name as sender.
            AddMessageToBuffer(user, $"{user} updated status: {message}", "");
        }
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        // results[i] reports whether channels[i] was joined.
        for (int i = 0; i < channels.Length; i++)
        {
            if (results[i])
            {
                AddMessageToBuffer("System", "Successfully suscribed to channel " + channels[i], channels[i]);
            }
            else
            {
                AddMessageToBuffer("System", "Failed to suscribe to channel: " + channels[i], channels[i]);
            }
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        foreach (string channel in channels)
        {
            AddMessageToBuffer("System", "Unsuscribed from channel: " + channel, channel);
        }
    }

    public void OnUserSubscribed(string channel, string user)
    {
        AddMessageToBuffer("System", "Successfully suscribed \"" + user + "\" to channel " + channel, channel);
    }

    public void OnUserUnsubscribed(string channel, string user)
    {
        AddMessageToBuffer("System", "Unsuscribed \"" + user + "\" from channel: " + channel, channel);
    }

    private bool canSend = true;

    [RuntimeInitializeOnLoadMethod]
    public void ConsistencyCheck()
    {
        
    }
}
