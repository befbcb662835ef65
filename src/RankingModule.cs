/*
 * Runs the end-of-minigame panel. SetUp finds its buttons and anchors by name, wires them to
 * switch between the result, friends and world views, and builds a fixed score table for each
 * minigame type. Opening the friends or world view, or calling Execute, requests that ranking once
 * per SetUp. The reply is merged with the fixed table, sorted and ranked, and the top eleven rows
 * fill the slots with the player highlighted. Static events subscribed in SetUp are released in
 * OnExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Attributes;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RankingModule : MinigameUIModule
{
    [Header("Minigame Name"), Indent(1)] [SerializeField] MiniGameType minigameName;

    [Header("Panels"), Indent(1)]
    [SerializeField] protected RectTransform endPanel;
    [Indent(1)] [SerializeField] protected RectTransform resultPanel;
    [Indent(1)] [SerializeField] protected RectTransform friendsPanel;
    [Indent(1)] [SerializeField] protected RectTransform worldPanel;

    Button resultActiveBtn, friendsActiveBtn, worldActiveBtn, resultUnactiveBtn, friendsUnactiveBtn, worldUnactiveBtn, exitBtn, shareBtn;
    Transform exitPosResults, exitPosRanking, sharePosResults, sharePosRanking;
    RectTransform friendsContent, worldContent;
    private Dictionary<Enum, List<string[]>> minigamesScores;
    List<string[]> players;
    bool friendRankingSetted, worldRankingSetted;

    public RankingModule(string moduleName, RankingModule serializedData) : base(moduleName)
    {
        this.minigameName = serializedData.minigameName;
        this.endPanel = serializedData.endPanel;
        this.resultPanel = serializedData.resultPanel;
        this.friendsPanel = serializedData.friendsPanel;
        this.worldPanel = serializedData.worldPanel;
    }
    
    public override void SetUp(MinigameUIManager uiManager)
    {
        // Inactive buttons are included because ToggleBtns hides one button of each
        // active/unactive pair. Names are compared lowercased and exactly, and all eight buttons
        // must exist or the wiring below throws.
        Button[] btns = endPanel.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < btns.Length; i++)
        {
            switch(btns[i].name.ToLower())
            {
                case "result btn active":
                    resultActiveBtn = btns[i];
                    break;
                case "ranking friends btn active":
                    friendsActiveBtn = btns[i];
                    break;
                case "ranking world btn active":
                    worldActiveBtn = btns[i];
                    break;
                case "result btn unactive":
                    resultUnactiveBtn = btns[i];
                    break;
                case "ranking friends btn unactive":
                    friendsUnactiveBtn = btns[i];
                    break;
                case "ranking world btn unactive":
                    worldUnactiveBtn = btns[i];
                    break;
                case "exit btn":
                    exitBtn = btns[i];
                    break;
                case "share btn":
                    shareBtn = btns[i];
                    break;
            }
        }

        friendRankingSetted = false;
        worldRankingSetted = false;
        exitPosResults = endPanel.Q<Transform>("Exit Btn First Pos");
        sharePosResults = endPanel.Q<Transform>("Shate Btn First Pos");
        exitPosRanking = endPanel.Q<Transform>("Exit Btn Second Pos");
        sharePosRanking = endPanel.Q<Transform>("Share Btn Second Pos");
        friendsContent = friendsPanel.Q<RectTransform>("Content");
        worldContent = worldPanel.Q<RectTransform>("Content");

        // Both buttons of a pair open the same view, so a click works on whichever button is
        // visible.
        resultActiveBtn.onClick.AddListener(()=>ToggleBtns(true, false, false));
        friendsActiveBtn.onClick.AddListener(()=>ToggleBtns(false, true, false));
        worldActiveBtn.onClick.AddListener(()=>ToggleBtns(false, false, true));
        resultUnactiveBtn.onClick.AddListener(()=>ToggleBtns(true, false, false));
        friendsUnactiveBtn.onClick.AddListener(()=>ToggleBtns(false, true, false));
        worldUnactiveBtn.onClick.AddListener(()=>ToggleBtns(false, false, true));

        // The unactive friends and world buttons also start their ranking request, and the flags
        // limit that request to once per SetUp.
        friendsUnactiveBtn.onClick.AddListener(SetFriendsRanking);
        worldUnactiveBtn.onClick.AddListener(SetWorldRanking);

        exitBtn.onClick.AddListener(uiManager.OnExit);
        // These are static events, so OnExit must remove them; otherwise later raises still reach
        // this module's panels.
        MinigameUIManager.OnExitEvent += OnExit;
        TurnOffPanelsModule.OnExecuted += ToggleBtns;
        
        //TESTING GRID POINTS SYSTEM------------------------------------------------------------

        List<string> nameIDs = new List<string>(){"alpha#0000", "beta#0000", "gamma#0000", "delta#0000", "epsilon#0000", "theta#0000", "kappa#0000", "rho#0000", "phi#0000", "omega#0000"};

        // Ten fixed rows of name, score and third column per minigame type; SetSlots merges them
        // into every fetched ranking.
        minigamesScores = new Dictionary<Enum, List<string[]>>();
        minigamesScores.Add(MiniGameType.Conduction, new List<string[]>()
        {
            new string[] { nameIDs[0], "10000", "1" },
            new string[] { nameIDs[1], "8500", "2" },
            new string[] { nameIDs[2], "7000", "3" },
            new string[] { nameIDs[3], "5000", "4" },
            new string[] { nameIDs[4], "4500", "5" },
            new string[] { nameIDs[5], "4500", "6" },
            new string[] { nameIDs[6], "2000", "7" },
            new string[] { nameIDs[7], "1000", "8" },
            new string[] { nameIDs[8], "700", "9" },
            new string[] { nameIDs[9], "500", "10" }
        });
        
        minigamesScores.Add(MiniGameType.TowerBlox, new List<string[]>()
        {
            new string[] { nameIDs[0], "10000", "1" },
            new string[] { nameIDs[1], "8500", "2" },
            new string[] { nameIDs[2], "7000", "3" },
            new string[] { nameIDs[3], "5000", "4" },
            new string[] { nameIDs[4], "4500", "5" },
            new string[] { nameIDs[5], "4500", "6" },
            new string[] { nameIDs[6], "2000", "7" },
            new string[] { nameIDs[7], "1000", "8" },
            new string[] { nameIDs[8], "700", "9" },
            new string[] { nameIDs[9], "500", "10" }
        });
        
        minigamesScores.Add(MiniGameType.UrbanKeeper, new List<string[]>()
        {
            new string[] { nameIDs[0], "10000", "1" },
            new string[] { nameIDs[1], "8500", "2" },
            new string[] { nameIDs[2], "7000", "3" },
            new string[] { nameIDs[3], "5000", "4" },
            new string[] { nameIDs[4], "4500", "5" },
            new string[] { nameIDs[5], "4500", "6" },
            new string[] { nameIDs[6], "2000", "7" },
            new string[] { nameIDs[7], "1000", "8" },
            new string[] { nameIDs[8], "700", "9" },
            new string[] { nameIDs[9], "500", "10" }
        });
        // FlappyBird gets the UrbanKeeper list object itself, so an in-place edit to one shows in
        // both.
        minigamesScores.Add(MiniGameType.FlappyBird, minigamesScores[MiniGameType.UrbanKeeper]);
        
        //---------------------------------------------------------------------------------------
    }

    // Activaciones de panel falsas para resetear
    public override void Execute()
    {
        SetFriendsRanking();
        SetWorldRanking();
    }
    
    public override void Execute(string specialID)
    {
        if(specialID == true.ToString())
        {
            endPanel.gameObject.SetActive(true);
        }

        if(specialID == false.ToString())
        {
            endPanel.gameObject.SetActive(false);
        }
    }

    void OnExit()
    {
        TurnOffPanelsModule.OnExecuted -= ToggleBtns;
        MinigameUIManager.OnExitEvent -= OnExit;
    }

    /// <summary>
    /// Handler for TurnOffPanelsModule.OnExecuted, returning to the result view whenever the panels
    /// are turned off.
    /// </summary>
    void ToggleBtns()
    {
        ToggleBtns(true, false, false);
    }
    
    /// <summary>
    /// Exactly one flag is true in every call. The chosen panel and its active button show, while
    /// the other two panels hide and show their unactive buttons. The exit and share buttons jump
    /// to their result or ranking anchors.
    /// </summary>
    void ToggleBtns(bool rp, bool fp, bool wp)
    {
        resultPanel.gameObject.SetActive(rp);
        friendsPanel.gameObject.SetActive(fp);
        worldPanel.gameObject.SetActive(wp);
        resultActiveBtn.gameObject.SetActive(rp);
        friendsActiveBtn.gameObject.SetActive(fp);
        worldActiveBtn.gameObject.SetActive(wp);
        resultUnactiveBtn.gameObject.SetActive(!rp);
        friendsUnactiveBtn.gameObject.SetActive(!fp);
        worldUnactiveBtn.gameObject.SetActive(!wp);
        exitBtn.transform.position = rp ? exitPosResults.position : exitPosRanking.position;
        shareBtn.transform.position = rp ? sharePosResults.position : sharePosRanking.position;
    }

    void SetFriendsRanking()
    {
        // The flag is set before the request, so repeated clicks do not send it again; it resets
        // only in SetUp.
        if(!friendRankingSetted)
        {
            friendRankingSetted = true;
            ServerRequestMinigames.GetFriends(minigameName, players => SetSlots(players, friendsContent));
        }
    }

    void SetWorldRanking()
    {
        if(!worldRankingSetted)
        {
            worldRankingSetted = true;
            ServerRequestMinigames.GetGlobal(minigameName, players => SetSlots(players, worldContent));
        }
    }

    /// <summary>
    /// Each row holds a name, a score and a third column. The fetched list itself is extended, then
    /// replaced by a sorted copy.
    /// </summary>
    void SetSlots(List<string[]> players, RectTransform content)
    {
        string playerName = ServerRequestMinigames.PlayerName;
        // Without a row matching PlayerName, a local row with score 0 and third column "1" is
        // appended, so the player is always present.
        string[] player = players.FirstOrDefault(x => x[0] == playerName);
        if(player == null)
        {
            player = new string[] { "Local Save", "0", "1" };
            players.Add(player);
        }
        // The player's third column before ranking is the base that the count below is added to.
        int balancePoints = int.Parse(player[2]);
        // The fixed rows go after the fetched ones, so with ten fixed rows there are always at
        // least eleven rows for the slots.
        players.AddRange(minigamesScores[minigameName]);

        // OrderByDescending is stable, so on equal scores the fetched rows, the player included,
        // stay ahead of the fixed rows.
        players = players.OrderByDescending(x => int.Parse(x[1])).ToList();
        int playerPosition = players.IndexOf(player);
        int maxPointsToAdd = 0;

        // Ranks are dense: a row whose score string equals the row above copies its rank,
        // otherwise it takes the next rank. Scores 10000, 8500, 4500, 4500, 2000 get ranks 1, 2,
        // 3, 3, 4. This also rewrites the shared fixed arrays.
        players[0][2] = "1";
        for(int i = 1; i < players.Count; i++)
        {
            int currentPosition = int.Parse(players[i-1][2]);
            if(players[i][1] == players[i-1][1])
            {
                players[i][2] = currentPosition.ToString();
            }
            else
            {
                players[i][2] = (currentPosition+1).ToString();
                // Counts the fixed rows above the player that start a new rank, so of tied fixed
                // rows only the first counts.
                if(i < playerPosition && minigamesScores[minigameName].Contains(players[i]))
                {
                    maxPointsToAdd++;
                }
            }
        }

        // The loop starts at 1, so the top row is checked here. A player scoring 4800 with no
        // other fetched rows sits at index 4, behind 10000, 8500, 7000 and 5000, which gives a
        // count of 4.
        if(0 < playerPosition && minigamesScores[minigameName].Contains(players[0]))
        {
            maxPointsToAdd++;
        }
        
        // The player's third column now holds base plus count, and the slot shows that in place of
        // a rank: base 1 plus 4 gives 5.
        player[2] = (balancePoints + maxPointsToAdd).ToString();

        // A player below the eleventh row is moved to index 10, so the last slot shows them.
        if(playerPosition > 10)
        {
            players.RemoveAt(playerPosition);
            players.Insert(10, player);
            playerPosition = 10;
        }

        // Fills the first eleven children of content, which must hold that many RankingSlot
        // children; the flag marks the player's row.
        for(int i = 0; i < 10+1; i++)
        {
            content.GetChild(i).GetComponent<RankingSlot>().SetSlot(players[i][2], players[i][0], players[i][1], i == playerPosition);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }
}
