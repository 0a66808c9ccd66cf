namespace Kick.ApiBase
{
    /// <summary>
    /// Result of an API call; ErrorMessage is meant to be read when IsSuccessful is false.
    /// </summary>
    public interface IResponse
    {
        bool IsSuccessful { get; }

        string ErrorMessage { get; }
    }
}
