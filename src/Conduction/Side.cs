namespace Conduction
{
    /// <summary>
    /// Lane of the older taxi runner's character.
    /// </summary>
    public enum Side
    {
        Left,
        Midle,
        Rigth
    }
}
