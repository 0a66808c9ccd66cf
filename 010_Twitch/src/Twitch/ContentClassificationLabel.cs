/*
 * Plain data types for content classification labels: a label with id, name and description, a
 * list of labels under data, and a patch entry of an id and an enabled flag.
 */
using System.Collections.Generic;

namespace Twitch
{
   public class ContentClassificationLabel
    {

        public string id { get; set; }
        public string description { get; set; }
            public string name { get; set; }
    }

    public class ContentClassificationLabels
    {


        public IEnumerable<ContentClassificationLabel> data;

    }
    public class ContentClassificationLabelPatch
    {
       
        public string id { get; set; }
        public bool is_enabled { get; set; }
    }
}
