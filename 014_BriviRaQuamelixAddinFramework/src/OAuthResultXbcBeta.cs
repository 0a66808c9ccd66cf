namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// What the sign-in callback hands back to a plug-in: the authorization code, or the error.
	/// </summary>
	[Serializable]
	public class OAuthResultXbcBeta
	{
		public string code;
		public string state;
		public string error;
		public string error_description;
	}
}
