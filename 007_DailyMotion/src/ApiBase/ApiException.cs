/*
 * Exception for failed API calls. Its Message prefers the inner exception's non-empty message over
 * the empty or null text passed to the constructor.
 */
namespace DailyMotion.ApiBase
{
    using System;

    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }

        public ApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public override string Message
        {
            get { return this.InnerException != null && !string.IsNullOrEmpty(this.InnerException.Message) ? this.InnerException.Message : base.Message; }
        }
    }
}
