namespace DailyMotion
{
    /// <summary>
    /// Unknown comes first, so it is the value of default(UserStatus).
    /// </summary>
    public enum UserStatus
    {
        Unknown,
        Active,
        Disabled,
        PendingActivation,
    }
}
