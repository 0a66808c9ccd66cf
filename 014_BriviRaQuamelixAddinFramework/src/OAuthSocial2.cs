namespace BriviRa.Quamelix.AddinFramework
{
	using System;

	/// <summary>
	/// The backend's answer for one social account: the account and its token.
	/// </summary>
	[Serializable]
	public class OAuthSocial2 : OAuthSocialBase
	{
		/// <summary>
		/// Data payload
		/// </summary>
		public OAuthSocialData data = null;

		/// <summary>
		/// True when the account holds a token and its details name the user.
		/// </summary>
		public bool IsValidUserObj
		{
			get
			{
				if (data == null || string.IsNullOrEmpty(data.access_token)) return false;
				data.GenerateDetailsObj();
				return data.detailsObj != null && !string.IsNullOrEmpty(data.detailsObj.name);
			}
		}
	}
}
