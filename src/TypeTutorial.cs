/// <summary>
/// Kind of tutorial pop-up that TutorialPopUpHandler fills.
/// </summary>
public enum TypeTutorial
{
    Mision,
    Minigames,
    Devourers,
    Chest,
    Translates,
    SavePoint
}
