// Part of the SharpRaven replacement (see RavenClient.cs): the user an event is reported for.
namespace SharpRaven.Data
{
    public class SentryUser
    {
        public string Id { get; set; }
    }
}
