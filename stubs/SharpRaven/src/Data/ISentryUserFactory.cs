// Part of the SharpRaven replacement (see RavenClient.cs): gives the user of each event.
namespace SharpRaven.Data
{
    public interface ISentryUserFactory
    {
        SentryUser Create();
    }
}
