// Part of the SharpRaven replacement (see RavenClient.cs): the event's contexts.
namespace SharpRaven.Data
{
    public class Contexts
    {
        public Device Device { get; set; } = new Device();
    }
}
