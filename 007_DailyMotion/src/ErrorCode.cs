namespace DailyMotion
{
    /// <summary>
    /// The API's error codes, which are the HTTP status of the error (TryHandleWebException casts
    /// the status to it).
    /// </summary>
    public enum ErrorCode
    {
        Unknown = 0,
        ParameterMissingOrInvalid = 400,
        AccessTokenExpired = 401,
        TokenHasInsufficientRights = 403,
        ResourceNotFound = 404,
        MethodDoesNotExist = 405,
        ApplicationError = 500,
    }
}
