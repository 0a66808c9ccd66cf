/*
 * Contract for an API call result: success flag plus error text.
 */
namespace Vimeo.ApiBase
{
    public interface IResponse
    {
        bool IsSuccessful { get; }
        string ErrorMessage { get; }
    }
}
