/*
 * Known string values for LiveBroadcastProperties.Projection. The identifier _360 holds "360".
 */
namespace GoogleServicesAPI.YouTube
{
    public static class Projections
    {
        public const string Rectangular = "rectangular";

        public const string _360 = "360";
    }
}
