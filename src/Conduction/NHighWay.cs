namespace Conduction
{
    /// <summary>
    /// Lane of the taxi on the highway.
    /// </summary>
    public enum NHighWay
    {
        left,
        middle,
        right
    }
}
