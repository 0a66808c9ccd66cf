/*
 * Success flag and error text required of each parsed reply type.
 */
namespace DailyMotion.ApiBase
{
    public interface IResponse
    {
        bool IsSuccessful { get; }

        string ErrorMessage { get; }
    }
}
