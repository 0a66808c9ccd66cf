/*
 * Plain JSON data shapes for a response listing ingest entries, each carrying name, priority,
 * availability and two URL templates.
 */
using System.Collections.Generic;

namespace JalroFen
{
    public class FindIngestResponseBody
    {
        public List<Ingest> ingests;
    }

    public class Ingest
    {
        public string _id;
        public float availability;
        /// <summary>
        /// The JSON key is default, a reserved C# word, so this attribute binds it to _default.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("default")]
        public bool _default;
        public string name;
        public int priority;
        public string url_template;
        public string url_template_secure;
    }
}
