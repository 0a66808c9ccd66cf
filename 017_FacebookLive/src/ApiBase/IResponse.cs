namespace FacebookLive.ApiBase
{
	/// <summary>
	/// A parsed Graph API reply; ErrorMessage is meant to be read when IsSuccessful is false.
	/// </summary>
	public interface IResponse
	{
		bool IsSuccessful { get; }

		string ErrorMessage { get; }
	}
}
