using SharpRaven.Data;

namespace QuameLix.CommonUtils.Exception
{
    /// <summary>
    /// Gives the error reports the user they are sent for, identified by UserID alone.
    /// </summary>
    public class SentryUserFactory : ISentryUserFactory
    {
        public string UserID { get; set; }

        public SentryUserFactory(string userId)
        {
            UserID = userId;
        }

        public SentryUser Create()
        {
            return new SentryUser { Id = UserID };
        }
    }
}
