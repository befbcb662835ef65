/*
 * Holds the player's saved progress as one shared instance behind Current, and maps it to JSON
 * keys with Json.NET attributes on its private fields. In web save mode, Load fetches and parses
 * that JSON from the backend; in any other mode it starts from constructor defaults. Save posts
 * the current instance back. Reading Current while it is null starts a Load. Two static flags
 * coordinate these asynchronous calls: loading stops repeat requests while a reply is pending, and
 * loadFailed stops Save from overwriting the backend with defaults. The loader components read the
 * chest, devourer and question dictionaries to switch scene objects on and off.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

[SerializeField]
public class GameData
{
    #region Static

    /// <summary>
    /// The shared instance. It stays null until a Load reply or a non-web Load sets it, and becomes
    /// null again after Unload.
    /// </summary>
    private static GameData current;

    #endregion

    #region SerializeFields

    [JsonProperty("position")]
    [SerializeField]
    Vector3 position;

    [JsonProperty("tutorial position")]
    [SerializeField]
    Vector3 tutorialPosition;

    [JsonProperty("light_amount")]
    [SerializeField]
    float lightAmount;

    [JsonProperty("data_lighthouses")]
    [SerializeField]
    private LighthouseData[] dataCompletedLighthouses;

    [JsonProperty("ligthHouse_unlocked")]
    [SerializeField]
    int lighthousesData;

    [JsonProperty("faro_tutorial")]
    [SerializeField]
    bool faroTutorial;

    [JsonProperty("crafting_tutorial")]
    [SerializeField]
    bool craftingTutorial;

    [JsonProperty("first_time_lighthouse_top")]
    [SerializeField]
    bool firstTimeLighthouseTop;

    /// <summary>
    /// Keys are GameObjectIndexer ids, and the bool is the active state that MemoryParser
    /// subclasses give each matching object. The alive_devourers and unanswered_questions maps
    /// below follow the same rule.
    /// </summary>
    [JsonProperty("chests")]
    [SerializeField]
    Dictionary<string, bool> chests;

    [JsonProperty("alive_devourers")]
    [SerializeField]
    Dictionary<string, bool> aliveDevourers;

    [JsonProperty("defeated_devourers")]
    [SerializeField]
    int defeatedDevourers;

    [JsonProperty("unanswered_questions")]
    [SerializeField]
    Dictionary<string, bool> unansweredQuestions;

    [JsonProperty("answererd_questions")]
    [SerializeField]
    private int answeredQuestions;

    [JsonProperty("tutorial")]
    [SerializeField]
    bool tutorial;

    [JsonProperty("tutorial_index")]
    [SerializeField]
    int tutorialIndex;

    [JsonProperty("conduction_times_played")]
    [SerializeField]
    int conductionTimesPlayed;

    [JsonProperty("total_conduction_kilometers")]
    [SerializeField]
    int totalConductionKilometers;

    [JsonProperty("max_conduction_kilometers")]
    [SerializeField]
    int maxConductionKilometers;

    [JsonProperty("tower_blox_times_played")]
    [SerializeField]
    int towerBloxTimesPlayed;

    [JsonProperty("total_boxes_stacked")]
    [SerializeField]
    int totalBoxexStacked;

    [JsonProperty("max_boxes_stacked")]
    [SerializeField]
    int maxBoxexStacked;

    [JsonProperty("urban_keeper_times_played")]
    [SerializeField]
    int urbanKeeperTimesPlayed;

    [JsonProperty("total_buildings_passed")]
    [SerializeField]
    int totalBuildingsPassed;

    [JsonProperty("max_buildings_passed")]
    [SerializeField]
    int maxBuildingsPassed;

    [JsonProperty("flappy_bird_times_played")]
    [SerializeField]
    int flappyBirdTimesPlayed;

    [JsonProperty("total_boxes_passed")]
    [SerializeField]
    int totalBoxesPassed;

    [JsonProperty("max_boxes_passed")]
    [SerializeField]
    int maxBoxesPassed;

    [JsonProperty("tubbing_times_played")]
    [SerializeField]
    int tubbingTimesPlayed;

    [JsonProperty("tubing_levels_passed")]
    [SerializeField]
    int tubingLevelsPassed;

    [JsonProperty("max_tubing_levels_passed")]
    [SerializeField]
    int maxTubingLevelsPassed;

    [JsonProperty("travel_times")]
    [SerializeField]
    int travelTimes;

    [JsonProperty("personalized_player")]
    [SerializeField]
    bool personalizedPlayer;

    [JsonProperty("crafting_used")]
    [SerializeField]
    bool craftingUsed;

    [JsonProperty("pet_visited")]
    [SerializeField]
    bool petVisited;

    #endregion

    bool interrupted;

    #region Properties

    /// <summary>
    /// JsonIgnore keeps Json.NET from writing this value a second time under the property name; the
    /// "position" field carries it.
    /// </summary>
    [JsonIgnore]
    public Vector3 _Position
    {
        get { return position; }
        set { position = value; }
    }

    [JsonIgnore]
    public Vector3 _TutorialPosition
    {
        get { return tutorialPosition; }
        set { tutorialPosition = value; }
    }

    /// <summary>
    /// Backed by lightAmount, which is saved as "light_amount".
    /// </summary>
    public float _LightAmount
    {
        get { return lightAmount; } set { lightAmount = value; }
    }

    /// <summary>
    /// When nothing is stored, the getter returns an empty array rather than null. Otherwise it
    /// returns the stored array itself, so changing its elements changes the saved data.
    /// </summary>
    public LighthouseData[] _DataCompletedLighthouses
    {
        get 
        {
            LighthouseData[] toReturn = dataCompletedLighthouses??new LighthouseData[0];
            for(int s =0; s < toReturn.Length; s++)
            {
            }
            return toReturn;
        }
        set
        { dataCompletedLighthouses = value; }
    }

    /// <summary>
    /// With no JsonIgnore, Json.NET's default opt-out rules also write this public property under
    /// its own name beside the field's key, and reading the JSON back sets the same field from
    /// both.
    /// </summary>
    public int _LighthousesData
    {
        get
        { return lighthousesData; }
        set
        { lighthousesData = value; }
    }

    public bool _FaroTutorial
    {
        get
        { return faroTutorial; }
        set
        { faroTutorial = value; }
    }

    public bool _CraftingTutorial
    {
        get
        { return craftingTutorial; }
        set
        { craftingTutorial = value; }
    }

    public bool _FirstTimeLighthouseTop
    {
        get
        { return firstTimeLighthouseTop; }
        set
        { firstTimeLighthouseTop = value; }
    }

    /// <summary>
    /// The setter is private, so outside code edits this dictionary in place rather than replacing
    /// it. The "chests" field is the only JSON key for it.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, bool> _Chests
    {
        get 
        { return chests; }
        private set
        { chests = value; }
    }

    public int _DefeatedDevourers
    {
        get
        { return defeatedDevourers; }
        set
        { defeatedDevourers = value; }
    }

    [JsonIgnore]
    public Dictionary<string, bool> _AliveDevourers
    {
        get
        { return aliveDevourers; }
        private set
        { aliveDevourers = value; }
    }

    /// <summary>
    /// This auto-property is saved directly under its own key, unlike the field-backed values
    /// around it.
    /// </summary>
    [JsonProperty("devourer_tutorial_seen")]
    public bool devourerTutorialSeen { get; set; }

    [JsonIgnore]
    public Dictionary<string, bool> _UnansweredQuestions
    {
        get
        { return unansweredQuestions; }
        private set
        { unansweredQuestions = value; }
    }

    public int _AnsweredQuestions
    {
        get
        { return answeredQuestions; }
        set
        { answeredQuestions = value; }
    }

    public bool _Tutorial
    {
        get
        { return tutorial; }
        set
        { tutorial = value; }
    }

    public int _TutorialIndex
    {
        get
        { return tutorialIndex; }
        set
        { tutorialIndex = value; }
    }

    public int _ConductionTimesPlayed
    {
        get
        { return conductionTimesPlayed; }
        set
        { conductionTimesPlayed = value; }
    }

    public int _TotalConductionKilometers
    {
        get
        { return totalConductionKilometers; }
        set
        { totalConductionKilometers = value; }
    }

    public int _MaxConductionKilometers
    {
        get
        { return maxConductionKilometers; }
        // The setter keeps the larger value, so the record never goes down. With 12 stored,
        // setting 9 leaves 12 and setting 15 stores 15.
        set
        { maxConductionKilometers = value > maxConductionKilometers ? value : maxConductionKilometers; }
    }

    public int _TowerBloxTimesPlayed
    {
        get
        { return towerBloxTimesPlayed; }
        set
        { towerBloxTimesPlayed = value; }
    }

    public int _TotalBoxexStacked
    {
        get
        { return totalBoxexStacked; }
        set
        { totalBoxexStacked = value; }
    }

    public int _MaxBoxesStacked
    {
        get
        { return maxBoxexStacked; }
        // Same keep-the-larger rule as _MaxConductionKilometers.
        set
        { maxBoxexStacked = value > maxBoxexStacked ? value : maxBoxexStacked; }
    }

    public int _UrbanKeeperTimesPlayed
    {
        get
        { return urbanKeeperTimesPlayed; }
        set
        { urbanKeeperTimesPlayed = value; }
    }

    public int _TotalBuildingsPassed
    {
        get
        { return totalBuildingsPassed; }
        set
        { totalBuildingsPassed = value; }
    }

    public int _MaxBuildingsPassed
    {
        get
        { return maxBuildingsPassed; }
        set
        { maxBuildingsPassed = value > maxBuildingsPassed ? value : maxBuildingsPassed; }
    }

    public int _FlappyBirdTimesPlayed
    {
        get
        { return flappyBirdTimesPlayed; }
        set
        { flappyBirdTimesPlayed = value; }
    }

    public int _TotalBoxesPassed
    {
        get
        { return totalBoxesPassed; }
        set
        { totalBoxesPassed = value; }
    }

    public int _MaxBoxesPassed
    {
        get
        { return maxBoxesPassed; }
        set
        { maxBoxesPassed = value > maxBoxesPassed ? value : maxBoxesPassed; }
    }

    public int _TubbingTimesPlayed
    {
        get
        { return tubbingTimesPlayed; }
        set
        { tubbingTimesPlayed = value; }
    }

    public int _TubingLevelsPassed
    {
        get
        { return tubingLevelsPassed; }
        set
        { tubingLevelsPassed = value; }
    }

    public int _MaxTubingLevelsPassed
    {
        get
        { return maxTubingLevelsPassed; }
        set
        { maxTubingLevelsPassed = value > maxTubingLevelsPassed ? value : maxTubingLevelsPassed; }
    }

    public int _TravelTimes
    {
        get
        { return travelTimes; }
        set
        { travelTimes = value; }
    }

    public bool _PersonalizedPlayer
    {
        get
        { return personalizedPlayer; }
        set
        { personalizedPlayer = value; }
    }

    public bool _CraftingUsed
    {
        get
        { return craftingUsed; }
        set
        { craftingUsed = value; }
    }

    public bool _PetVisited
    {
        get
        { return petVisited; }
        set
        { petVisited = value; }
    }

    /// <summary>
    /// Exposes the achievements list, which is saved through the "achievements" field, not under
    /// this name.
    /// </summary>
    [JsonIgnore]
    public List<GoalContainerStruct> _Achivements { get { return achivements; } set => achivements = value; }
    #endregion

    #region Constants
    const int TOTAL_DEVOURERS = 0;
    public const int TOTAL_QUESTIONS = 0;
    public const int TOTAL_LIGHTHOUSES = 0;
    #endregion

    #region Variables
    /// <summary>
    /// Public fields with no attributes are still written by Json.NET under their own names,
    /// because it serializes public members by default.
    /// </summary>
    public bool firstTime;
    public int initialQuestions;
    #endregion

    #region RGB

    public float r, g, b;

    #endregion

    #region Constructors

    /// <summary>
    /// This method is for initialize all lists and starting values
    /// </summary>
    public GameData()
    {
        // When deserializing, Json.NET runs this constructor first and then overwrites the fields
        // present in the JSON, so any missing key keeps the default set here. PlayerLoader uses
        // this same literal position.
        position = new Vector3(-205.056f, 0.01f, -28.191f);

        lightAmount = 0;
        // The dictionaries start empty rather than null. MemoryParser treats an empty map like a
        // missing one and reports a failed load.
        chests = new Dictionary<string, bool>();
        aliveDevourers = new Dictionary<string, bool>();
        devourerTutorialSeen = false;
        unansweredQuestions = new Dictionary<string, bool>();
        tutorial = false;
    }

    #endregion

    [JsonProperty("achievements")]
    [SerializeField]
    List<GoalContainerStruct> achivements = new List<GoalContainerStruct>();

    public bool personalizationEnded;

    /// <summary>
    /// The offset counts slices, not items: offset 2 with size 5 starts at item 10.
    /// </summary>
    int sliceOffset = -1; //-1 -> not set yet
    int sliceSize = 5;
    List<GoalContainerStruct> slice = new List<GoalContainerStruct>();

    public int sexElection = -1;

    /// <summary>
    /// A web load is waiting for its reply.
    /// </summary>
    static bool loading;
    /// <summary>
    /// The last web load failed, so current holds defaults that must not replace the saved data.
    /// </summary>
    static bool loadFailed;

    /// <summary>
    /// In web mode the request is asynchronous, so the read that starts it still returns null, as
    /// the logged message warns. In other modes Load sets current at once, and the fresh instance
    /// is returned.
    /// </summary>
    static public GameData Current 
    { 
        get 
        {
            // Reads while that request is waiting start no other one.
            if(current == null && !loading)
            {
                Load(() =>
                {
                    Debug.LogError("Loaded Game data from accessor, this will cause a null reference exception");
                });
            }
            return current; 
        } 
        private set
        { current = value; } 
    }

    #region Methods
    public void SendSlice()
    {
    }

    /// <summary>
    /// Copies one page of sliceSize goals into slicedlist, which is cleared first. It returns false
    /// for an empty input or for an offset that starts past the end.
    /// </summary>
    bool GetSliceUsingOffsetAndSize(List<GoalContainerStruct> inlistgoal, List<GoalContainerStruct> slicedlist)
    {
        slicedlist.Clear();

        if (inlistgoal.Count <= 0)
        {
            return false;
        }
        // With 7 items and size 5, offset 2 would start at index 10, which is past index 6, so the
        // method returns false.
        if (inlistgoal.Count - 1 < (sliceSize * sliceOffset))
        {
            return false;
        }
        // The last slice may be short. Offset 1 on 7 items adds indexes 5 and 6, then index 7
        // throws and the loop stops, giving true with two items. With the initial offset of -1 the
        // first index is -5, which throws at once, so the result is true with an empty list.
        for (int s = sliceOffset * sliceSize; s < (sliceOffset + 1) * sliceSize; s++)
        {
            try { slicedlist.Add(inlistgoal[s]); }
            catch (ArgumentOutOfRangeException) { break; }
        }
        return true;
    }

    void Log()
    {
        Debug.Log("Can not make the slice");
    }

    /// <summary>
    /// Only the web save mode talks to the backend; any other mode starts from fresh defaults and
    /// reports success at once.
    /// </summary>
    public static void Load(System.Action onSuccess = null)
    {
        // The Configuration asset is loaded from Resources on every call, so its save mode is
        // checked again for each Load and Save.
        if(Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            WebHeaderCollection webHeaderCollection = new WebHeaderCollection();
            // WebHeaderCollection.Add takes a single "name:value" string, so the token is appended
            // after the colon.
            webHeaderCollection.Add($"access-token:" + LogConfiguration.instance.Ptoken);
            // Set before the request goes out, so Current's getter starts no second request while
            // this reply is pending.
            loading = true;
            Rest._Instance.GET("game", obj =>
            {
                loading = false;
                // loadFailed is cleared before parsing, so the Save in the catch block below and
                // any later saves can reach the backend.
                loadFailed = false;
                try
                {
                    // The reply text is turned into a dictionary, and its "body" entry holds the
                    // JSON of the whole object.
                    string result = Rest.ToDicitionary((string)obj)["body"];
                    current = JsonConvert.DeserializeObject<GameData>(result);
                }
                catch
                {
                    // On a parse failure fresh defaults replace the data and are posted so the
                    // backend holds a readable object; the caller is still told of success.
                    Debug.LogError("The Game data object could not be parsed");
                    current = new GameData();
                    Save(null, null);
                }
                onSuccess?.Invoke();
            },
            obj =>
            {
                // On a request failure current becomes fresh defaults, so Current stops being
                // null, but onSuccess is never called and Save keeps them off the backend.
                loading = false;
                loadFailed = true;
                Debug.Log("Error While loading game data: " + (String)obj);
                ErrorReceiver.ViewError((String)obj);
                current = new GameData();
            }, webHeaderCollection);
        }
        else
        { current = new GameData(); onSuccess?.Invoke(); }
    }

    /// <summary>
    /// The next read of Current starts a fresh Load. loadFailed is left as it is, so after a failed
    /// load Save keeps refusing until a later load succeeds.
    /// </summary>
    public static void Unload()
    {
        current = null;
    }

    /// <summary>
    /// Posts the whole current object as JSON, and the callbacks run when the reply arrives. A
    /// failed post is always logged; showError only decides whether it is also shown on screen.
    /// </summary>
    public static void Save(System.Action onSuccess = null, System.Action onError = null, bool showError = false)
    {
        if(Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
        {
            // Defaults that stand in for a failed load are never posted.
            if(loadFailed)
            {
                // In this case onError runs at once and no request is made.
                onError?.Invoke();
                return;
            }
            WebHeaderCollection webHeaderCollection = new WebHeaderCollection();
            webHeaderCollection.Add($"access-token:" + LogConfiguration.instance.Ptoken);
            Rest._Instance.POST("game", JsonConvert.SerializeObject(current), obj =>
            {
                onSuccess?.Invoke();
            },
            obj =>
            {
                onError?.Invoke();
                Debug.Log("Save Game Error: " + (String)obj);
                if (showError)
                {
                    ErrorReceiver.ViewError((String)obj); 
                }
            }, webHeaderCollection);
        }
        else
        {
            // Outside web mode nothing is stored here, and success is reported at once.
            onSuccess?.Invoke();
        }
    }

    void OnSliceSent(object response)
    {
        SendSlice();
    }

    void OnSliceError(object msj)
    {
        Debug.LogError(msj);
        ErrorReceiver.ViewError((String)msj);
        interrupted = true;
    }
    #endregion
}
