// Replacement for the Google.Apis.Plus.v1 client library, which no registry serves (and whose service is gone):
// only the members that GoogleServicesAPI calls, over the served Google.Apis core. People.Get asks the account's
// OAuth2 userinfo endpoint (www.googleapis.com/oauth2/v2/userinfo) and gives its answer as a Person;
// Moments.Insert posts to plus/v1/people/{userId}/moments/{collection} as the old service took it.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Discovery;
using Google.Apis.Plus.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Plus.v1
{
    public class PlusService : BaseClientService
    {
        public PlusService(Initializer initializer) : base(initializer)
        {
            People = new PeopleResource(this);
            Moments = new MomentsResource(this);
        }

        public override IList<string> Features => new string[0];

        public override string Name => "plus";

        public override string BaseUri => BaseUriOverride ?? "https://www.googleapis.com/";

        public override string BasePath => "";

        public override string BatchUri => "https://www.googleapis.com/batch";

        public override string BatchPath => "batch";

        public virtual PeopleResource People { get; }

        public virtual MomentsResource Moments { get; }
    }

    /// <summary>A request of this service: adds each [RequestParameter] property to RequestParameters.</summary>
    public abstract class PlusBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        /// <summary>
        /// Unlike the library's base request, this one declares none of the common query parameters
        /// (fields, key, quotaUser and the like), so none of them can be set on a request.
        /// </summary>
        protected PlusBaseServiceRequest(IClientService service) : base(service)
        {
        }

        protected void AddParameter(string name, string type, bool required)
        {
            RequestParameters.Add(name, new Parameter { Name = name, ParameterType = type, IsRequired = required });
        }
    }

    public class PeopleResource
    {
        private readonly IClientService service;

        public PeopleResource(IClientService service)
        {
            this.service = service;
        }

        public virtual GetRequest Get(string userId)
        {
            return new GetRequest(service, userId);
        }

        /// <summary>The profile of "me": the signed-in account's userinfo, as a Person.</summary>
        public class GetRequest
        {
            private readonly UserInfoRequest request;

            public GetRequest(IClientService service, string userId)
            {
                UserId = userId;
                request = new UserInfoRequest(service);
            }

            /// <summary>
            /// UserId is kept but never sent: the answer is always the signed-in account's own
            /// userinfo, whereas the library's request fetched people/{userId}.
            /// </summary>
            public virtual string UserId { get; private set; }

            public Person Execute()
            {
                return ToPerson(request.Execute());
            }

            public Task<Person> ExecuteAsync()
            {
                return ExecuteAsync(CancellationToken.None);
            }

            public async Task<Person> ExecuteAsync(CancellationToken cancellationToken)
            {
                return ToPerson(await request.ExecuteAsync(cancellationToken).ConfigureAwait(false));
            }

            private static Person ToPerson(UserInfo info)
            {
                if (info == null)
                {
                    return null;
                }
                var person = new Person
                {
                    Id = info.Id,
                    DisplayName = info.Name,
                    Name = new Person.NameData { GivenName = info.GivenName, FamilyName = info.FamilyName },
                    Image = info.Picture == null ? null : new Person.ImageData { Url = info.Picture },
                    Language = info.Locale,
                    Verified = info.VerifiedEmail,
                    Emails = new List<Person.EmailsData>()
                };
                if (!string.IsNullOrEmpty(info.Email))
                {
                    person.Emails.Add(new Person.EmailsData { Value = info.Email, Type = "account" });
                }
                return person;
            }
        }

        private class UserInfoRequest : PlusBaseServiceRequest<UserInfo>
        {
            public UserInfoRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            public override string MethodName => "get";

            public override string HttpMethod => "GET";

            public override string RestPath => "oauth2/v2/userinfo";
        }

        private class UserInfo
        {
            [JsonProperty("id")] public string Id { get; set; }
            [JsonProperty("email")] public string Email { get; set; }
            [JsonProperty("verified_email")] public bool? VerifiedEmail { get; set; }
            [JsonProperty("name")] public string Name { get; set; }
            [JsonProperty("given_name")] public string GivenName { get; set; }
            [JsonProperty("family_name")] public string FamilyName { get; set; }
            [JsonProperty("picture")] public string Picture { get; set; }
            [JsonProperty("locale")] public string Locale { get; set; }
        }
    }

    public class MomentsResource
    {
        private readonly IClientService service;

        public MomentsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual InsertRequest Insert(Moment body, string userId, InsertRequest.CollectionEnum collection)
        {
            return new InsertRequest(service, body, userId, collection);
        }

        public class InsertRequest : PlusBaseServiceRequest<Moment>
        {
            private readonly Moment body;

            public InsertRequest(IClientService service, Moment body, string userId, CollectionEnum collection) : base(service)
            {
                this.body = body;
                UserId = userId;
                Collection = collection;
                InitParameters();
            }

            public enum CollectionEnum
            {
                [StringValue("vault")] Vault
            }

            [RequestParameter("userId", RequestParameterType.Path)]
            public virtual string UserId { get; private set; }

            [RequestParameter("collection", RequestParameterType.Path)]
            public virtual CollectionEnum Collection { get; private set; }

            public override string MethodName => "insert";

            public override string HttpMethod => "POST";

            public override string RestPath => "plus/v1/people/{userId}/moments/{collection}";

            protected override object GetBody() => body;

            protected override void InitParameters()
            {
                base.InitParameters();
                AddParameter("userId", "path", true);
                AddParameter("collection", "path", true);
            }
        }
    }
}
