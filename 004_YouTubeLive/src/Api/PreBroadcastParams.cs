using System.Collections.Generic;

namespace Api
{
    /// <summary>
    /// What the pre-stream dialog's page is shown with (serialized to JSON for show-prestream-dialog): the
    /// service, whether the output has a stream delay, the broadcasts to choose from and the categories.
    /// </summary>
    public class PreBroadcastParams
    {
        public string service;
        public bool hasDelay;
        public List<LiveEvent> liveEvents;
        public List<Category> categories;
    }
}
