using System.Net;

namespace QuameLix.CommonUtils
{
    /// <summary>
    /// A WebException that also carries the url of the request that failed.
    /// </summary>
    public class WebExceptionEx : WebException
    {
        public string Url { get; private set; }

        public WebExceptionEx(WebException innerException, string url)
            : base(innerException.Message, innerException, innerException.Status, innerException.Response)
        {
            Url = url;
        }
    }
}
