namespace DailyMotion.ApiBase {
    public static class ResponseHelper {
       /// <summary>
       /// Treats a null response the same as an unsuccessful one.
       /// </summary>
       public static bool IsNullOrUnsuccessful(this IResponse response) {
            return response == null || !response.IsSuccessful;
        }
    }
}
