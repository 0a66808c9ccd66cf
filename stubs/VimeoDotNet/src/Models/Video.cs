// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): a Vimeo video as the API describes it.
using Newtonsoft.Json;

namespace VimeoDotNet.Models
{
    public class Video
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>The video's page.</summary>
        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
