/*
 * JSON shapes for API replies. Response fails whenever an error object is present, and
 * Response<TResult> also fails when result is null. ListObject holds one page of a list call.
 */
namespace DailyMotion {
    using System.Collections.Generic;

    public class DMError
    {
        public System.Nullable<ErrorCode> code;

        public string message;

        public string type;
    }

    public class Response : DailyMotion.ApiBase.IResponse
    {
        private static readonly IDictionary<ErrorCode, string> ErrorMessageMap = new Dictionary<ErrorCode, string>
        {
            {ErrorCode.ParameterMissingOrInvalid, "A parameter is missing or invalid."},
            {ErrorCode.AccessTokenExpired, "The access token has expired."},
            {ErrorCode.TokenHasInsufficientRights, "Your token doesn’t have sufficient rights to perform this action."},
            {ErrorCode.ResourceNotFound, "The specified resource could not be found."},
            {ErrorCode.ApplicationError, "An internal server error occurred."},
            {ErrorCode.MethodDoesNotExist, "The specified method does not exist."},
            {ErrorCode.Unknown, "An unknown error occurred."},
        };

        public DMError error;

        public virtual bool IsSuccessful { get { return this.error == null; } }

        /// <summary>
        /// The server's error.message comes first, then the fixed sentence mapped from error.code,
        /// then a generic text. For example, code ResourceNotFound with an empty message gives "The
        /// specified resource could not be found."
        /// </summary>
        public string ErrorMessage { get { return this.IsSuccessful ? null : (this.error != null ? (!string.IsNullOrEmpty(this.error.message) ? this.error.message : (this.error.code != null ? ErrorMessageMap[(ErrorCode)this.error.code] : "An unknown error occurred.")) : "An unknown error occurred."); } }
    }

    public class Response<TResult> : Response
    {
        public TResult result;

        /// <summary>
        /// For a value-type TResult the null check never fails, so only the error field decides.
        /// </summary>
        public override bool IsSuccessful { get { return base.IsSuccessful && this.result != null; } }
    }

    public class ListObject<TResult>
    {
        public System.Nullable<int> page;

        public System.Nullable<int> limit;

        public System.Nullable<int> total;

        public bool has_more;

        public List<TResult> list;
    }
}
