namespace DailyReward
{
    /// <summary>
    /// What a daily reward gives: coins or a chest.
    /// </summary>
    public enum ETypeReward
    {
        coins,
        chest
    }
}
