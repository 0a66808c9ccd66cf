// Replacement for the SharpRaven error-report client, which no registry serves: only the members that
// QuameLix.CommonUtils.Exception calls. Each event is built into a JsonPacket, passed through BeforeSend
// and handed on to the served Sentry package, which sends it to the DSN's endpoint.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private readonly string dsn;
        private readonly ISentryUserFactory sentryUserFactory;
        private readonly object clientLock = new object();
        private Sentry.SentryClient client;

        /// <summary>
        /// jsonPacketFactory and sentryRequestFactory are not used: callers hand in null, for the defaults.
        /// </summary>
        public RavenClient(string dsn, object jsonPacketFactory, object sentryRequestFactory, ISentryUserFactory sentryUserFactory)
        {
            this.dsn = dsn;
            this.sentryUserFactory = sentryUserFactory;
        }

        public string Environment { get; set; }

        public string Release { get; set; }

        /// <summary>
        /// Called with each request before it is sent; the request it returns is sent (none if null).
        /// </summary>
        public Func<Requester, Requester> BeforeSend { get; set; }

        /// <summary>
        /// Sends the event in the background; the task gives the event's id, or null if it was not sent.
        /// </summary>
        public Task<string> CaptureAsync(SentryEvent @event)
        {
            string machineName = System.Environment.MachineName;
            JsonPacket packet = new JsonPacket(@event)
            {
                Environment = Environment,
                Release = Release,
                ServerName = machineName,
                User = sentryUserFactory?.Create() ?? new SentryUser(),
            };
            packet.Contexts.Device.Name = machineName;

            Requester request = new Requester(packet);
            if (BeforeSend != null)
                request = BeforeSend(request);
            if (request?.Packet == null)
                return Task.FromResult<string>(null);

            return Task.Run(() => Send(request.Packet));
        }

        private string Send(JsonPacket packet)
        {
            try
            {
                Sentry.SentryEvent ev = packet.Exception != null ? new Sentry.SentryEvent(packet.Exception) : new Sentry.SentryEvent();
                if (packet.Message != null)
                    ev.Message = packet.Message;
                ev.Level = Sentry.SentryLevel.Error;
                ev.ServerName = packet.ServerName;
                ev.Release = packet.Release;
                ev.Environment = packet.Environment;
                ev.Contexts.Device.Name = packet.Contexts.Device.Name;
                ev.User = new Sentry.SentryUser { Id = packet.User?.Id };

                Sentry.SentryClient sentry = GetClient(packet);
                Sentry.SentryId id = sentry.CaptureEvent(ev, null, null);
                sentry.FlushAsync(TimeSpan.FromSeconds(10)).Wait();
                return id.ToString();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("RavenClient: the event could not be sent: " + ex.Message);
                return null;
            }
        }

        private Sentry.SentryClient GetClient(JsonPacket packet)
        {
            lock (clientLock)
            {
                if (client == null)
                {
                    client = new Sentry.SentryClient(new Sentry.SentryOptions
                    {
                        Dsn = dsn,
                        Release = packet.Release,
                        Environment = packet.Environment,
                        SendDefaultPii = false,
                        AutoSessionTracking = false,
                    });
                }
                return client;
            }
        }
    }
}
