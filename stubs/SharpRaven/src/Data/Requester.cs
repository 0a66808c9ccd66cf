// Part of the SharpRaven replacement (see RavenClient.cs): one request to send, as BeforeSend sees it.
namespace SharpRaven.Data
{
    public class Requester
    {
        public Requester(JsonPacket packet)
        {
            Packet = packet;
        }

        public JsonPacket Packet { get; set; }
    }
}
