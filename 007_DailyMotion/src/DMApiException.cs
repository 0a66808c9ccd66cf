/*
 * Raised when a call reply reports failure. It keeps that Response and builds Message from the
 * reply's error text, falling back to the base message when there is none.
 */
namespace DailyMotion
{
    public class DMApiException : ApiBase.ApiException
    {
        #region Instantiation

        public DMApiException(Response response) : this(response, null) { }

        public DMApiException(Response response, string message) : base(message) { this.ErrorResponse = response; }

        #endregion Instantiation


        #region Properties: ErrorResponse

        public Response ErrorResponse { get; private set; }

        #endregion Properties: ErrorResponse

        #region Properties: Message

        public override string Message { get { return this.ErrorResponse.GetErrorMessageOrDefault(base.Message); } }

        #endregion Properties: Message
    }
}
