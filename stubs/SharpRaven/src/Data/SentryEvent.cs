// Part of the SharpRaven replacement (see RavenClient.cs): an event to report.
using System;

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
            Exception = exception;
        }

        public SentryEvent(SentryMessage message)
        {
            Message = message;
        }

        public Exception Exception { get; private set; }

        public SentryMessage Message { get; set; }
    }
}
