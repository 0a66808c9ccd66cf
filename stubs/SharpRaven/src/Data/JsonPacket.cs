// Part of the SharpRaven replacement (see RavenClient.cs): what is sent for one event.
using System;

namespace SharpRaven.Data
{
    public class JsonPacket
    {
        public JsonPacket(SentryEvent @event)
        {
            Exception = @event?.Exception;
            Message = @event?.Message?.ToString();
        }

        public Exception Exception { get; private set; }

        public string Message { get; set; }

        public string ServerName { get; set; }

        public string Environment { get; set; }

        public string Release { get; set; }

        public SentryUser User { get; set; }

        public Contexts Contexts { get; set; } = new Contexts();
    }
}
