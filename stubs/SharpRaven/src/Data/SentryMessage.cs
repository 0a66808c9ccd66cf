// Part of the SharpRaven replacement (see RavenClient.cs): the text of an event.
namespace SharpRaven.Data
{
    public class SentryMessage
    {
        private readonly string message;

        public SentryMessage(string message)
        {
            this.message = message;
        }

        public static implicit operator SentryMessage(string message)
        {
            return message == null ? null : new SentryMessage(message);
        }

        public override string ToString()
        {
            return message;
        }
    }
}
