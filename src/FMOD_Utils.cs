/*
 * Gathers FMOD path strings in one static class so callers refer to named constants instead of
 * literal paths. Five public bus paths use FMOD's bus:/ prefix and carry no attribute. Every other
 * public constant is an event path tagged with FMODUnity's EventRef attribute, and most are built
 * at compile time by joining a private folder prefix to an event name. The compiler cannot check
 * that a path exists in the FMOD project, so a wrong folder or name shows up only when a caller
 * hands it to FMOD. The BusOperation enum beside the class lists Mute, Pause and Volume and holds
 * no logic.
 */
using System;
using FMOD;
using FMODUnity;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Enum containing functions for FMOD buses
/// </summary>
public enum BusOperation { Mute, Pause, Volume }

/// <summary>
/// Static class containing relevant paths for FMOD 
/// </summary>
public static class FModPathInfo {
    /// <summary>
    /// These five bus paths are plain literals with the bus:/ prefix instead of event:/, and none
    /// of them uses a shared prefix constant.
    /// </summary>
    public const string MASTER_BUS = "bus:/MASTER";
    public const string MUSIC_BUS = "bus:/MUSIC";
    public const string SFX_BUS = "bus:/SFX";
    public const string AMBIENCE_BUS = "bus:/ObjetosCiudad";
    public const string VIDEOS_BUS = "bus:/VIDEOS";

#region Mini Games

    //TowerBlox
    private const string TOWER_BLOX_ENDPOINT = "event:/MiniGameBoxes/";

    /// <summary>
    /// Each constant is a const concatenation that the compiler folds into one literal, so
    /// TB_RELEASE_BLOCK becomes "event:/MiniGameBoxes/SoltarCaja". Editing TOWER_BLOX_ENDPOINT
    /// moves every TB_ path at once. Each full string must match the FMOD project's event path
    /// exactly as written.
    /// </summary>
    [EventRef]
    public const string TB_RELEASE_BLOCK = TOWER_BLOX_ENDPOINT + "SoltarCaja";

    [EventRef]
    public const string TB_BOX_MISS = TOWER_BLOX_ENDPOINT + "CajaMal";

    /// <summary>
    /// Combo1 through Combo5 are five separate constants, so a caller that picks one from a number
    /// has to map that number itself; a switch works because these are compile-time constants.
    /// </summary>
    [EventRef]
    public const string TB_COMBO1 = TOWER_BLOX_ENDPOINT + "Combo1";

    [EventRef]
    public const string TB_COMBO2 = TOWER_BLOX_ENDPOINT + "Combo2";

    [EventRef]
    public const string TB_COMBO3 = TOWER_BLOX_ENDPOINT + "Combo3";

    [EventRef]
    public const string TB_COMBO4 = TOWER_BLOX_ENDPOINT + "Combo4";

    [EventRef]
    public const string TB_COMBO5 = TOWER_BLOX_ENDPOINT + "Combo5";

    [EventRef]
    public const string TB_CLAW_LOOP = TOWER_BLOX_ENDPOINT + "LoopGancho";

    [EventRef]
    public const string TB_AMB_BLOX = TOWER_BLOX_ENDPOINT + "AmbBlox";


    //DevourerFight
    private const string DEVOURER_FIGHT_ENDPOINT = "event:/MiniGameDevo/";

    /// <summary>
    /// DF_ constants join DEVOURER_FIGHT_ENDPOINT, "event:/MiniGameDevo/", to each event name. For
    /// example, DF_ATTACK_DEVOURER resolves to "event:/MiniGameDevo/AttackDev".
    /// </summary>
    [EventRef]
    public const string DF_ATTACK_DEVOURER = DEVOURER_FIGHT_ENDPOINT + "AttackDev";

    [EventRef]
    public const string DF_DMG_DEVOURER = DEVOURER_FIGHT_ENDPOINT + "DanoDev";

    [EventRef]
    public const string DF_VOICE_DEVOURER = DEVOURER_FIGHT_ENDPOINT + "DanoDev";

    [EventRef]
    public const string DF_DRAW_FIGURES = DEVOURER_FIGHT_ENDPOINT + "Dibujo";

    [EventRef]
    public const string DF_SUCCESS_FIGURES = DEVOURER_FIGHT_ENDPOINT + "DibujoBueno";

    [EventRef]
    public const string DF_MISS_FIGURES = DEVOURER_FIGHT_ENDPOINT + "DibujoMalo";

    [EventRef]
    public const string DF_ATTACK_CHARACTER = DEVOURER_FIGHT_ENDPOINT + "DisparoLuz";

    [EventRef]
    public const string DF_DEATH_DEVOURER = DEVOURER_FIGHT_ENDPOINT + "MuerteDev";
    
    [EventRef]
    public const string DF_DEVOURER_SPAWN = DEVOURER_FIGHT_ENDPOINT + "Devorador";
    
    [EventRef]
        public const string DF_DEVOURER_DISOLVE = DEVOURER_FIGHT_ENDPOINT + "Disolve";
    //TaxyDriver
    private const string TAXI_DRIVER_ENDPOINT = "event:/MiniGameTaxy/";

    /// <summary>
    /// TD_ constants are built from TAXI_DRIVER_ENDPOINT in the same way, so TD_CRASH resolves to
    /// "event:/MiniGameTaxy/Choque".
    /// </summary>
    [EventRef]
    public const string TD_OIL_SLIP = TAXI_DRIVER_ENDPOINT + "Aceite";

    [EventRef]
    public const string TD_AMBIENT = TAXI_DRIVER_ENDPOINT + "Ambiente";

    [EventRef]
    public const string TD_CHANGE_LANE = TAXI_DRIVER_ENDPOINT + "CambioDirec";

    [EventRef]
    public const string TD_CRASH = TAXI_DRIVER_ENDPOINT + "Choque";

    [EventRef]
    public const string TD_COIN = TAXI_DRIVER_ENDPOINT + "Coin";

    [EventRef]
    public const string TD_COUNDOWN = TAXI_DRIVER_ENDPOINT + "Conteo";

    [EventRef]
    public const string TD_START_ENGINE = TAXI_DRIVER_ENDPOINT + "Start";

    [EventRef]
    public const string TD_ENGINE_LOOP = TAXI_DRIVER_ENDPOINT + "AutoLoop";

    [EventRef]
    public const string TD_ACELERATE = TAXI_DRIVER_ENDPOINT + "Acelerar";

    [EventRef]
    public const string TD_AFTER_CRASH = TAXI_DRIVER_ENDPOINT + "AfterCrash";

    //UrbanKeeper
    private const string URBAN_KEEPER_ENDPOINT = "event:/MiniGameUrban/";

    /// <summary>
    /// The event name contains a space, so the full path is "event:/MiniGameUrban/Aparece
    /// Devorador". The space must stay for the path to match the FMOD event.
    /// </summary>
    [EventRef]
    public const string UP_DEVOURER_APPEAR = URBAN_KEEPER_ENDPOINT + "Aparece Devorador";

    [EventRef]
    public const string UP_COUNTDOWN = URBAN_KEEPER_ENDPOINT + "Conteo";

    [EventRef]
    public const string UP_THROW = URBAN_KEEPER_ENDPOINT + "LanzarObjeto";

    [EventRef]
    public const string UP_PORTAL = URBAN_KEEPER_ENDPOINT + "Portal";

    [EventRef]
    public const string UP_BREAK_OBJECT = URBAN_KEEPER_ENDPOINT + "RomperObjeto";

    [EventRef]
    public const string UP_WINDOW = URBAN_KEEPER_ENDPOINT + "Ventana";

    /// <summary>
    /// AMB_URBAN uses URBAN_KEEPER_ENDPOINT like the UP_ constants above, although its own name
    /// lacks the UP_ prefix.
    /// </summary>
    [EventRef]
    public const string AMB_URBAN = URBAN_KEEPER_ENDPOINT + "AmbUrban";
#endregion

#region Music
    //Music
    private const string MUSIC_ENDPOINT = "event:/MUSICAS/";
    
    /// <summary>
    /// Music events join MUSIC_ENDPOINT, "event:/MUSICAS/", to a track name. The three MUS_VID_
    /// entries at the end of this region use the same folder.
    /// </summary>
    [EventRef]
    public const string DEVOURER_FIGHT_MUSIC = MUSIC_ENDPOINT + "MusicaEncuentroDev";

    [EventRef]
    public const string LOG_IN_MUSIC = MUSIC_ENDPOINT + "MusicaLogIn";

    [EventRef]
    public const string OVERWORLD_MUSIC = MUSIC_ENDPOINT + "MusicaMundo";

    [EventRef]
    public const string TOWER_BLOX_MUSIC = MUSIC_ENDPOINT + "MusicaTowerBox";

    [EventRef]
    public const string URBAN_KEEPER_MUSIC = MUSIC_ENDPOINT + "MusicaUrbanK";
    
    [EventRef]
    public const string TAXI_DRIVER_MUSIC = MUSIC_ENDPOINT + "MusicaTaxy";
    
    [EventRef]
    public const string FLAPPY_DEV_MUSIC = MUSIC_ENDPOINT + "MusicaFlappy";

    [EventRef]
    public const string SEWERS_MUSIC = MUSIC_ENDPOINT + "MusicaSewers";

    [EventRef]
    public const string HIDE_AND_SEEK_MUSIC = MUSIC_ENDPOINT + "MusicaHideNSeek";
    
    [EventRef]
    public const string UNO_MUSIC = MUSIC_ENDPOINT + "MusicaUno";
    
    [EventRef]
    public const string PETS_MUSIC = MUSIC_ENDPOINT + "MusicaPets";

    [EventRef]
    public const string MUS_VID_INICIO = MUSIC_ENDPOINT + "MusicaCinematicaInicio";
    [EventRef]
    public const string MUS_VID_TRANS = MUSIC_ENDPOINT + "MusicaCinematicaTransporte";
    [EventRef]
    public const string MUS_VID_FARO = MUSIC_ENDPOINT + "MusicaCinematicaFaro";
    #endregion


#region Lighthouse

    /// <summary>
    /// LIGHTHOUSE_ENDPOINT sets the folder for the LG_ events in this region, except LG_MUSIC2,
    /// which is built from its own literal.
    /// </summary>
    private const string LIGHTHOUSE_ENDPOINT = "event:/Tower/";

    [EventRef]
    public const string LG_CLOSE_DOOR = LIGHTHOUSE_ENDPOINT + "PuertaClose";

    [EventRef]
    public const string LG_OPEN_DOOR = LIGHTHOUSE_ENDPOINT + "PuertaOpen";

    [EventRef]
    public const string LG_AMBIENT = LIGHTHOUSE_ENDPOINT + "TowerAmb";

    [EventRef]
    public const string LG_BUTTON = LIGHTHOUSE_ENDPOINT + "TowerBtn";

    [EventRef]
    public const string LG_HOLOGRAM = LIGHTHOUSE_ENDPOINT + "TowerHolog";

    [EventRef]
    public const string LG_MUSIC = LIGHTHOUSE_ENDPOINT + "TowerMusic";

    /// <summary>
    /// Built from a literal equal to MUSIC_ENDPOINT's value, so it resolves to
    /// "event:/MUSICAS/MusicaFaro" in the music folder, not under "event:/Tower/". Changing
    /// MUSIC_ENDPOINT does not move it.
    /// </summary>
    [EventRef]
    public const string LG_MUSIC2 = "event:/MUSICAS/" + "MusicaFaro";

    [EventRef]
    public const string LG_DOOR_BACK = LIGHTHOUSE_ENDPOINT + "DoorBack";

    [EventRef]
    public const string LG_DOOR_FRONT = LIGHTHOUSE_ENDPOINT + "DoorFront";

    [EventRef]
    public const string LG_CRAFT = LIGHTHOUSE_ENDPOINT + "TowerCraft";

    #endregion

//User Interface
#region User Interface

    private const string UI_ENDPOINT = "event:/UserInteface/";

    /// <summary>
    /// UI_ constants join UI_ENDPOINT to each name, so UI_CLICK resolves to
    /// "event:/UserInteface/Click". The prefix must match the FMOD folder character for character.
    /// </summary>
    [EventRef]
    public const string UI_CHEST_IDLE = UI_ENDPOINT + "ChestId";

    [EventRef]
    public const string UI_CHEST_OPEN = UI_ENDPOINT + "ChestOpen";

    [EventRef]
    public const string UI_CHEST_REVEAL = UI_ENDPOINT + "ChestRev";

    [EventRef]
    public const string UI_CLICK = UI_ENDPOINT + "Click";

    [EventRef]
    public const string UI_ARROW1 = UI_ENDPOINT + "Flecha1";

    [EventRef]
    public const string UI_ARROW2 = UI_ENDPOINT + "Flecha2";

    [EventRef]
    public const string UI_POINT_OF_INTEREST = UI_ENDPOINT + "InterestPoint";

    [EventRef]
    public const string UI_POINTER_OVER = UI_ENDPOINT + "Over";

    [EventRef]
    public const string UI_POINTER_OVER2 = UI_ENDPOINT + "Over2";

    [EventRef]
    public const string UI_PAUSE = UI_ENDPOINT + "Pause";

    [EventRef]
    public const string UI_ROBOT_TIP = UI_ENDPOINT + "TipRobot";

    [EventRef]
    public const string UI_TRANSITION = UI_ENDPOINT + "Trans";
    
    [EventRef]
    public const string UI_ALARM = UI_ENDPOINT + "BoundaryAlarm"; 


    [EventRef]
    public const string UI_EXCLA = UI_ENDPOINT + "Exclamation";
    
    [EventRef]
    public const string UI_CLAIM = UI_ENDPOINT + "Reclamar";
    
    [EventRef]
    public const string UI_CLAIM_GOAL = UI_ENDPOINT + "ReclamarLogro";

    [EventRef]
    public const string UI_FOCUS = UI_ENDPOINT + "Focus";

    [EventRef] 
    public const string UI_CHAT_RECEIVE_NOTI = UI_ENDPOINT + "ChatNotification";
    
    [EventRef]
    public const string UI_CHAT_RECEIVE_MSG = UI_ENDPOINT + "ReceiveMessage";
    
    [EventRef]
    public const string UI_CHAT_SEND = UI_ENDPOINT + "SendMessage";
    
    [EventRef]
    public const string UI_CHAT_ERROR = UI_ENDPOINT + "ChatError";

    [EventRef]
    public const string UI_PICK_BOY = UI_ENDPOINT + "PickBoy";
    
    [EventRef]
    public const string UI_PICK_GIRL = UI_ENDPOINT + "PickGirl";
    
    [EventRef]
    public const string UI_PICK_ROBOT = UI_ENDPOINT + "PickRobot";
    
    [EventRef]
    public const string UI_DRAG = UI_ENDPOINT + "Drag";
    
    [EventRef]
    public const string UI_DROP = UI_ENDPOINT + "Drop";
    
    [EventRef]
    public const string UI_CONT_TICK = UI_ENDPOINT + "ContTick";
    
    [EventRef]
    public const string UI_CONT_END = UI_ENDPOINT + "ContEnd";
    
    [EventRef]
    public const string UI_FLASH = UI_ENDPOINT + "Flash";
    
    [EventRef]
    public const string UI_FILL_BAR = UI_ENDPOINT + "FillBar";

    [EventRef]
    public const string UI_SWEEP = UI_ENDPOINT + "Sweep";

    [EventRef]
    public const string UI_GATELOOP = UI_ENDPOINT + "GatesTut";

    [EventRef]
    public const string UI_GATEOPEN = UI_ENDPOINT + "GatesOpen";

    [EventRef]
    public const string UI_EMPTYBAR = UI_ENDPOINT + "EmptyBar";

    [EventRef]
    public const string UI_DEV = UI_ENDPOINT + "DevTension";

    /// <summary>
    /// This constant and the next bypass UI_ENDPOINT and spell out full paths under
    /// "event:/Objetos/", the same folder ACTION_POINTS holds. The space in "Grieta 2" is part of
    /// the event name.
    /// </summary>
    [EventRef]
    public const string UI_DEV_AMB = "event:/Objetos/Grieta 2";

    [EventRef]
    public const string UI_LIGHTNING_DEV = "event:/Objetos/LightningDev";

    [EventRef]
    public const string UI_GOAL_REWARD = UI_ENDPOINT + "GoalReward";
#endregion
    
// Others
#region Player
    
    private const string STEPS_ENDPOINT = "event:/Pasos/";
    
    /// <summary>
    /// STEPS_ENDPOINT prefixes three separate step events, so a caller choosing among them must
    /// pick one of these constants itself.
    /// </summary>
    [EventRef]
    public const string BOY_STEPS = STEPS_ENDPOINT + "PasosBoy";
    
    [EventRef]
    public const string GIRL_STEPS = STEPS_ENDPOINT + "PasosGirl";
    
    [EventRef]
    public const string ROBOT_STEPS = STEPS_ENDPOINT + "PasosRobot";

#endregion

#region FlappyBird
    /// <summary>
    /// FLAPPY_ENDPOINT ends with a slash, so FP_TAP resolves to "event:/MiniGameFlappy/Tap".
    /// </summary>
    private const string FLAPPY_ENDPOINT = "event:/MiniGameFlappy/";
    
    [EventRef]
    public const string FP_AMB = FLAPPY_ENDPOINT + "AmbFlappy";

    [EventRef]
    public const string FP_FAIL = FLAPPY_ENDPOINT + "Fail";

    [EventRef]
    public const string FP_COUNTER = FLAPPY_ENDPOINT + "Counter";

    [EventRef]
    public const string FP_TAP = FLAPPY_ENDPOINT + "Tap";

#endregion

#region UNO

    /// <summary>
    /// UNO_ENDPOINT prefixes every constant in this region, including SELECT_DROP_CARD, whose name
    /// lacks the UNO_ prefix.
    /// </summary>
    private const string UNO_ENDPOINT = "event:/MiniGameUno/";
    
    [EventRef]
    public const string UNO_GOOD_CARD = UNO_ENDPOINT + "GoodCard";
    
    [EventRef]
    public const string UNO_BAD_CARD = UNO_ENDPOINT + "BadCard";
    
    [EventRef]
    public const string UNO_GRAB_CARD = UNO_ENDPOINT + "GrabCard";

    [EventRef]
    public const string UNO_DROP_CARD = UNO_ENDPOINT + "DropCard";

    [EventRef]
    public const string SELECT_DROP_CARD = UNO_ENDPOINT + "SelectCard";

    [EventRef]
    public const string UNO_CHANGE_TURN = UNO_ENDPOINT + "ChangeTurn";
    
    [EventRef]
    public const string UNO_OWN_TURN= UNO_ENDPOINT + "OwnTurn";
    
    [EventRef]
    public const string UNO_MAS2_CARD = UNO_ENDPOINT + "Mas2";
    
    [EventRef]
    public const string UNO_MAS4_CARD = UNO_ENDPOINT + "Mas4";
    
    [EventRef]
    public const string UNO_CALL_UNO = UNO_ENDPOINT + "CallUno";
    
    [EventRef]
    public const string UNO_CONTINUE = UNO_ENDPOINT + "Continue";
    
    [EventRef]
    public const string UNO_DEAL = UNO_ENDPOINT + "Deal";
    
    [EventRef]
    public const string UNO_PLAY_CARD = UNO_ENDPOINT + "PlayCard";

#endregion


#region Sewers
    /// <summary>
    /// Unlike the other folder prefixes, SW_ENDPOINT has no trailing slash, so each SW_ suffix
    /// begins with one. SW_WATER therefore resolves to "event:/MiniGameSewers/Water". Adding a
    /// slash here while the suffixes keep theirs would produce a double slash.
    /// </summary>
    private const string SW_ENDPOINT = "event:/MiniGameSewers";

    [EventRef]
    public const string SW_DRAG_PIECE = SW_ENDPOINT + "/DragPiece";
    
    [EventRef]
    public const string SW_DROP_WRONG = SW_ENDPOINT + "/DropPieceWrong";

    [EventRef]
    public const string SW_DROP_GOOD = SW_ENDPOINT + "/DropPieceGood";

    [EventRef]
    public const string SW_WATER = SW_ENDPOINT + "/Water";

    [EventRef]
    public const string SW_AMB_SW = SW_ENDPOINT + "/AmbSewers";

    [EventRef]
    public const string SW_CORRECT_PATH = SW_ENDPOINT + "/CorrectPath";
    
    [EventRef]
    public const string SW_OPEN_WATER = SW_ENDPOINT + "/OpenWater";
    
    [EventRef]
    public const string SW_PRESS_TUBE = SW_ENDPOINT + "/OnPressTube";
#endregion

#region HideNSeek
    /// <summary>
    /// HS_ENDPOINT prefixes four events, so HS_AMB resolves to
    /// "event:/MiniGameHideNSeek/AmbHidenSeek".
    /// </summary>
    private const string HS_ENDPOINT = "event:/MiniGameHideNSeek/";

    [EventRef]
    public const string HS_SEEK = HS_ENDPOINT + "Seek";
    
    [EventRef]
    public const string HS_FREE = HS_ENDPOINT + "Free";
    
    [EventRef]
    public const string HS_COINS = HS_ENDPOINT + "Coins";
    
    [EventRef]
    public const string HS_AMB = HS_ENDPOINT + "AmbHidenSeek";

#endregion

#region Pets
    /// <summary>
    /// PETS_ENDPOINT prefixes a base event and a matching Fail event for each of Dog, Cat, Oct and
    /// Owl, plus selector, wash and feed events.
    /// </summary>
    private const string PETS_ENDPOINT = "event:/Pets/";

    [EventRef]
    public const string PET_DOG = PETS_ENDPOINT + "Dog";

    [EventRef]
    public const string PET_SELECTOR = PETS_ENDPOINT + "PetSelector";

    [EventRef]
    public const string PET_CAT = PETS_ENDPOINT + "Cat";

    [EventRef]
    public const string PET_OCT = PETS_ENDPOINT + "Oct";

    [EventRef]
    public const string PET_OWL = PETS_ENDPOINT + "Owl";

    [EventRef]
    public const string PET_DOG_FAIL = PETS_ENDPOINT + "DogFail";

    [EventRef]
    public const string PET_CAT_FAIL = PETS_ENDPOINT + "CatFail";

    [EventRef]
    public const string PET_OCT_FAIL = PETS_ENDPOINT + "OctFail";

    [EventRef]
    public const string PET_OWL_FAIL = PETS_ENDPOINT + "OwlFail";

    [EventRef]
    public const string PET_WASH = PETS_ENDPOINT + "Wash";

    [EventRef]
    public const string PET_FEED = PETS_ENDPOINT + "Feed";

#endregion
#region Action Points
    /// <summary>
    /// ACTION_POINTS holds the "event:/Objetos/" folder, the same folder that UI_DEV_AMB and
    /// UI_LIGHTNING_DEV write out literally.
    /// </summary>
    private const string ACTION_POINTS = "event:/Objetos/";
    /// <summary>
    /// MINIGAME_POINT resolves to "event:/Objetos/MiniGamePonits", and the suffix must stay exactly
    /// as written to match the FMOD event.
    /// </summary>
    [EventRef]
    public const string MINIGAME_POINT = ACTION_POINTS + "MiniGamePonits";
    [EventRef]
    public const string SAVE_POINT = ACTION_POINTS + "SavePoints";
    [EventRef]
    public const string QUESTION_POINT = ACTION_POINTS + "ActionPoints";
#endregion
    

    
}
