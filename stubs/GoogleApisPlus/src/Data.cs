// Replacement for the Google.Apis.Plus.v1 client library (see PlusService.cs): the data classes that are used.
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.Plus.v1.Data
{
    public class Person : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
        [JsonProperty("emails")] public virtual IList<EmailsData> Emails { get; set; }
        [JsonProperty("image")] public virtual ImageData Image { get; set; }
        [JsonProperty("name")] public virtual NameData Name { get; set; }
        [JsonProperty("language")] public virtual string Language { get; set; }
        [JsonProperty("verified")] public virtual bool? Verified { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }

        public class EmailsData
        {
            [JsonProperty("type")] public virtual string Type { get; set; }
            [JsonProperty("value")] public virtual string Value { get; set; }
        }

        public class ImageData
        {
            [JsonProperty("url")] public virtual string Url { get; set; }
        }

        public class NameData
        {
            [JsonProperty("familyName")] public virtual string FamilyName { get; set; }
            [JsonProperty("givenName")] public virtual string GivenName { get; set; }
        }
    }

    public class ItemScope
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("name")] public virtual string Name { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("image")] public virtual string Image { get; set; }
        [JsonProperty("type")] public virtual string Type { get; set; }
    }

    public class Moment : IDirectResponseSchema
    {
        [JsonProperty("id")] public virtual string Id { get; set; }
        [JsonProperty("target")] public virtual ItemScope Target { get; set; }
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("etag")] public virtual string ETag { get; set; }
    }
}
