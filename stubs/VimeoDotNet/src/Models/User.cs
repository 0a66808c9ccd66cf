// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): a Vimeo user as the API describes it.
using Newtonsoft.Json;

namespace VimeoDotNet.Models
{
    public class User
    {
        /// <summary>"/users/ID".</summary>
        [JsonProperty("uri")]
        public string Uri { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>The last segment of Uri.</summary>
        [JsonIgnore]
        public long? Id
        {
            get
            {
                long id;
                return Uri != null && long.TryParse(Uri.Substring(Uri.LastIndexOf('/') + 1), out id) ? id : (long?)null;
            }
        }
    }
}
