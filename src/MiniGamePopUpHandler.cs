/*
 * Popup handler for a minigame entry. InitCallback fills the instantiated popup with the display
 * name and a title image chosen from Resources by minigame type, and hooks up its play button.
 * Pressing play sets the city objects bus volume, sends the player to that minigame's scene and
 * increments its times-played goal counter.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MiniGamePopUpHandler : PopupHandler
{
    #region ATTRIBUTES
    #region SERIALIZED PRIVATE ATTRIBUTES

    [SerializeField]
    [Tooltip("Display Name")]
    private string minigameName;
    [SerializeField]
    private MiniGameType miniGame;
    #endregion
    #endregion

    #region PUBLIC METHODS

    public override void InitCallback(GameObject instance)
    {
        //Setting info for the minigame

        Transform parentTransform = instance.transform;

        TextMeshProUGUI miniGameText = parentTransform.Q<TextMeshProUGUI>("Message txt");
        Image minigameImage = parentTransform.Q<Image>("Image MiniGame");

        miniGameText.text = minigameName;

        //Setting up play btn

        Button playBtn = parentTransform.Q<Button>("PlayBtn");

        // A listener is added each time InitCallback runs, and any listeners already on the button
        // remain.
        playBtn.onClick.AddListener(GoToGame);

        ChangeImageMinigame(minigameImage);

    }

    private void ChangeImageMinigame(Image imageMiniGame)
    {
        // Types not listed here leave the image's current sprite unchanged.
        switch (miniGame)
        {
            case MiniGameType.UrbanKeeper:
                imageMiniGame.sprite = Resources.Load<Sprite>("Minigames Images/titulo_ventanas");
                break;

            case MiniGameType.Conduction:
                imageMiniGame.sprite = Resources.Load<Sprite>("Minigames Images/titulo_taxi");
                break;

            case MiniGameType.TowerBlox:
                imageMiniGame.sprite = Resources.Load<Sprite>("Minigames Images/titulo_cajas");
                break;
        }
    }

    /// <summary>
    /// Go to the minigame scene and starts a minigame
    /// </summary>
    private void GoToGame()
    {
        // Sets the city objects bus to full volume before leaving the scene.
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1);

        // This needs a SceneRedirector asset named "Scene Redirector" in a Resources folder.
        SceneRedirector scene = Resources.Load<SceneRedirector>("Scene Redirector");

        // The scene change is requested before the goal counter is incremented; unlisted types do
        // neither.
        switch (miniGame)
        {
            case MiniGameType.UrbanKeeper:
                scene.ToUrbanKeeper();
                GoalsController.ModifieGoalsValues("_UrbanKeeperTimesPlayed", 1);
                break;

            case MiniGameType.Conduction:
                scene.ToConduction();
                GoalsController.ModifieGoalsValues("_ConductionTimesPlayed", 1);
                break;

            case MiniGameType.TowerBlox:
                scene.ToTowerBlox();
                GoalsController.ModifieGoalsValues("_TowerBloxTimesPlayed", 1);
                break;

        }
    }
    #endregion
}
