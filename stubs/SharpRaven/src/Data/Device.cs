// Part of the SharpRaven replacement (see RavenClient.cs): the device context.
namespace SharpRaven.Data
{
    public class Device
    {
        public string Name { get; set; }
    }
}
