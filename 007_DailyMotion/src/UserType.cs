namespace DailyMotion
{
    /// <summary>
    /// Unknown comes first, so it is the value of default(UserType).
    /// </summary>
    public enum UserType
    {
        Unknown,
        UGC,
        MotionMaker,
        Official,
    }
}
