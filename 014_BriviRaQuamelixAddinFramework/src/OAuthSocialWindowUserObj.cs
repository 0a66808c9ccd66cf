namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// The user of a social account as the sign-in window reports it.
	/// </summary>
	[Serializable]
	public class OAuthSocialWindowUserObj
	{
		public string id = null;
		public string name = null;
		public string email = null;
		public string access_token = null;
	}
}
