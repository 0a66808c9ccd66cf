namespace Kick
{
    /// <summary>
    /// Kick API response class
    /// </summary>
    public class Response : ApiBase.IResponse
    {
        public string message;

        private const string DefaultErrorMessage = "Unexpected error occured";

        /// <summary>
        /// Checks <see cref="message"/> for the value "OK"
        /// </summary>
        public virtual bool IsSuccessful { get { return string.IsNullOrEmpty(message) || message.Equals("OK", System.StringComparison.InvariantCultureIgnoreCase); } }
        public virtual string ErrorMessage
        {
            get
            {
                if (IsSuccessful) return null;
                // When message holds something other than "OK", it is used as the error text.
                if (!string.IsNullOrEmpty(message)) return message;
                return DefaultErrorMessage;
            }
        }

    }

    /// <summary>
    /// Common Kick API response class that contains a result
    /// </summary>
    public class Response<TResult> : Response
    {
        /// <summary>
        /// The result
        /// </summary>
        public TResult result;

        /// <summary>
        /// Checks that <see cref="IsSuccessful">base.IsSuccessful</see> is true and <see cref="result"/> is not null.
        /// </summary>
        public override bool IsSuccessful { get { return base.IsSuccessful && (object)result != null; } }
    }
}
