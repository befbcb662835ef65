/// <summary>
/// Robot pose shown by the banner; the value is the index into Banner's robot pose sprites.
/// </summary>
public enum TypePose
{
    sad,
    happy,
    thinking,
    instruction1,
    instruction2,
    planta,
    devoradores,
    moneda,
    towerBox,
    personalization
}
