/*
 * Defines the JSON shapes returned by the service and how success is judged. A response is
 * successful when its error field is empty. Response<TResult> additionally requires a deserialized
 * result. PagedResponse wraps a data list with paging metadata. The helper classes format error
 * messages and usernames for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace Vimeo
{
    public class Response : ApiBase.IResponse
    {
        private const string DefaultErrorMessage = "Unexpected error occured";
        public string error;
        public string link;
        public string developer_message;
        public int error_code;
        public List<InvalidParameter> invalid_parameters;
        public virtual bool IsSuccessful { get { return string.IsNullOrEmpty(error); } }
        /// <summary>
        /// Composes the error, the developer message when error is empty, the error code, and the
        /// invalid field names. For example, error "Bad", code 2204 and field "title" give "Bad
        /// 2204 (title)".
        /// </summary>
        public virtual string ErrorMessage
        {
            get
            {
                if (IsSuccessful)
                {
                    return null;
                }
                return string.Format("{0}{1}{2}{3}", 
                    error,
                    string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(developer_message) ? developer_message : "",
                    error_code == 0 ? "" : " " + error_code,
                    invalid_parameters == null || invalid_parameters.Count == 0 ? "" : string.Format(" ({0})", string.Join(", ", invalid_parameters.Select(x => x.field))));
            }
        }
    }

    public class PagedResponse<T> : Response, IHasPaging<T>
    {
        public int total { get; set; }
        public int page { get; set; }
        public int per_page { get; set; }
        public Paging paging { get; set; }
        public List<T> data { get; set; }
    }

    public class Response<TResult> : Response
    {
        public TResult result;
        private string response;

        public Response()
        {
        }

        /// <summary>
        /// Keeps the raw reply and deserializes the result from it directly.
        /// </summary>
        public Response(string response)
        {
            this.response = response;
            this.result = BriviRa.Quamelix.AddinFramework.Utils.FromJson<TResult>(response);
        }

        public override bool IsSuccessful
        {
            get
            {
                // Even without an error field, a reply that deserialized to a null result counts
                // as failed.
                return base.IsSuccessful && result != null;
            }
        }
    }

    public class InvalidParameter
    {
        public string field;
        public int error_code;
        public string error;
        public string developer_message;
    }

    public static class ResponseHelper
    {
        /// <summary>
        /// Returns the default when obj is null or has no error message. Otherwise the message is
        /// prefixed with the service's menu name.
        /// </summary>
        public static string GetErrorMessageOrDefault(this ApiBase.IResponse obj, string defaultMessage)
        {
            if (obj != null && !string.IsNullOrEmpty(obj.ErrorMessage))
            {
                return string.Format("The {0} server returned an error: {1}", Props.MenuName, obj.ErrorMessage);
            }
            return defaultMessage;
        }

    }

    public class Paging : IPaging
    {
        public string next { get; set; }
        public string previous { get; set; }
        public string first { get; set; }
        public string last { get; set; }
    }

    public static class Extensions
    {
        public static string GetUsername(this VimeoDotNet.Models.User user)
        {
            return string.Format("{0} ({1})", user.Name, user.Id);
        }
    }
}
