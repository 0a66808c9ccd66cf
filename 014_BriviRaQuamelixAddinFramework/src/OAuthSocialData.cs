namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using Newtonsoft.Json;

	/// <summary>
	/// One social account that the backend holds for the user.
	/// </summary>
	[Serializable]
	public class OAuthSocialData
	{
		public string id = null;
		public string type = null;
		public string social_account_id = null;
		public int account_type = 0;
		public string access_token = null;
		public string refresh_token = null;
		public double expires_in = 0;
		public string scopes = null;
		/// <summary>
		/// The account's user details as JSON, read into <see cref="detailsObj"/>.
		/// </summary>
		public string details = null;

		[JsonIgnore]
		public OAuthSocialWindowUserObj detailsObj = null;

		/// <summary>
		/// Reads <see cref="details"/>; the token is taken into the user object too.
		/// </summary>
		public void GenerateDetailsObj()
		{
			if (detailsObj != null || string.IsNullOrEmpty(details)) return;
			try
			{
				detailsObj = Utils.FromJson<OAuthSocialWindowUserObj>(details);
				if (detailsObj != null && string.IsNullOrEmpty(detailsObj.access_token)) detailsObj.access_token = access_token;
			}
			catch (Exception ex)
			{
				Utils.WriteToDebugView(string.Format("Failed reading social account details: {0}", ex.Message));
			}
		}
	}
}
