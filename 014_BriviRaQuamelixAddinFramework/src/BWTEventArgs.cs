/*
 * Mutable event data: a connection poll interval in milliseconds and a connected flag.
 */
namespace BriviRa.Quamelix.AddinFramework
{
    public class BWTEventArgs
    {
        public int ConnectionPollMs { get; set; }
        public bool Connected { get; set; }

        public BWTEventArgs()
        {
        }
    }
}
