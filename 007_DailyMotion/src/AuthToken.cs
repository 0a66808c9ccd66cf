namespace DailyMotion
{
    /// <summary>
    /// The tokens of a signed-in account, as kept in the profile data (access_token, refresh_token,
    /// expires_in).
    /// </summary>
    public class AuthToken
    {
        public string access_token;

        public string refresh_token;

        public int expires_in;

        /// <summary>
        /// The tokens of a token reply; a reply that carries an error (or none at all) throws an
        /// ApiException with the service's message.
        /// </summary>
        public static AuthToken FromJsonToken(AuthTokenJson json)
        {
            if (ApiBase.ResponseHelper.IsNullOrUnsuccessful(json))
                throw new ApiBase.ApiException(json.GetErrorMessageOrDefault("The token request failed."));

            return new AuthToken
            {
                access_token = json.access_token,
                refresh_token = json.refresh_token,
                expires_in = json.expires_in
            };
        }
    }
}
