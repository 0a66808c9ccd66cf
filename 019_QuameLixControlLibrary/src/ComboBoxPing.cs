using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// An ingest list that pings its servers: it takes a dictionary (label to ingest URL) as its
    /// DataSource, shows the labels and gives the URL as SelectedValue. While its list is open, each
    /// entry whose value is an absolute URL is pinged (a TCP connect to its host and port, every
    /// PingInterval ms, giving up after PingTimeout ms, up to PingMaxSamples samples kept in a
    /// DisplayStore) and drawn with its average ping; entries are separated by a line
    /// (SeparatorColor, SeparatorStyle, SeparatorWidth, with SeparatorMargin on each side). The
    /// pings go on after the list closes until killHiddenPings stops them.
    /// </summary>
    public class ComboBoxPing : ComboBox
    {
        private readonly object _sync = new object();
        private System.Threading.Timer _pingTimer;
        private DisplayStore _store;
        private List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        public ComboBoxPing()
        {
            PingInterval = 500;
            PingTimeout = 1000;
            PingMaxSamples = 300;
            SeparatorColor = Color.Black;
            SeparatorStyle = DashStyle.Solid;
            SeparatorWidth = 1;
            SeparatorMargin = 1;
        }

        /// <summary>Measures each entry from the font (else the list's ItemHeight).</summary>
        [DefaultValue(false)]
        public bool AutoAdjustItemHeight { get; set; }

        public ushort PingInterval { get; set; }

        public ushort PingTimeout { get; set; }

        public ushort PingMaxSamples { get; set; }

        public Color SeparatorColor { get; set; }

        public DashStyle SeparatorStyle { get; set; }

        public int SeparatorWidth { get; set; }

        public int SeparatorMargin { get; set; }

        /// <summary>
        /// A dictionary of label to URL (shown by Key, valued by Value), or any list a ComboBox takes.
        /// </summary>
        [AttributeProvider(typeof(IListSource))]
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                killHiddenPings();
                var dictionary = value as IDictionary<string, string>;
                if (dictionary == null)
                {
                    _items = new List<KeyValuePair<string, string>>();
                    base.DataSource = value;
                    return;
                }
                _items = dictionary.ToList();
                base.DataSource = null;
                DisplayMember = "Key";
                ValueMember = "Value";
                base.DataSource = new BindingSource { DataSource = _items };
            }
        }

        /// <summary>The average ping of the entry (ms), or -1 when it has none yet.</summary>
        public int GetAveragePing(int index)
        {
            var store = _store;
            return store == null ? -1 : store.GetAverage(index);
        }

        /// <summary>Stops the pings that run on behind the closed list.</summary>
        public void killHiddenPings()
        {
            lock (_sync)
            {
                if (_pingTimer != null)
                {
                    _pingTimer.Dispose();
                    _pingTimer = null;
                }
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            startPings();
        }

        private void startPings()
        {
            lock (_sync)
            {
                if (_pingTimer != null || _items.Count == 0)
                    return;
                _store = new DisplayStore(_items.Count, PingMaxSamples, PingTimeout);
                var targets = _items.Select(kv => kv.Value).ToArray();
                var store = _store;
                _pingTimer = new System.Threading.Timer(state => pingAll(targets, store), null, 0, Math.Max((int)PingInterval, 1));
            }
        }

        private void pingAll(string[] targets, DisplayStore store)
        {
            for (int row = 0; row < targets.Length; row++)
            {
                Uri uri;
                if (!Uri.TryCreate(targets[row], UriKind.Absolute, out uri) || string.IsNullOrEmpty(uri.Host))
                    continue;
                int port = uri.Port > 0 ? uri.Port : uri.Scheme == "rtmps" ? 443 : 1935;
                var watch = Stopwatch.StartNew();
                try
                {
                    using (var client = new TcpClient())
                    {
                        var connect = client.BeginConnect(uri.Host, port, null, null);
                        if (connect.AsyncWaitHandle.WaitOne(PingTimeout) && client.Connected)
                            store.AddSample(row, (int)watch.ElapsedMilliseconds);
                        else
                            store.AddTimeout(row);
                    }
                }
                catch (SocketException)
                {
                    store.AddTimeout(row);
                }
            }
            if (IsHandleCreated && !IsDisposed && DroppedDown)
            {
                try { BeginInvoke(new Action(Invalidate)); } catch (InvalidOperationException) { }
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            if (AutoAdjustItemHeight)
                e.ItemHeight = Font.Height + 2 * SeparatorMargin + SeparatorWidth;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                string text = GetItemText(Items[e.Index]);
                int ping = GetAveragePing(e.Index);
                bool inList = (e.State & DrawItemState.ComboBoxEdit) == 0;
                if (inList && ping >= 0)
                    text += string.Format(" ({0} ms)", ping);
                TextRenderer.DrawText(e.Graphics, text, e.Font ?? Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                if (inList && e.Index < Items.Count - 1 && SeparatorWidth > 0)
                {
                    using (var pen = new Pen(SeparatorColor, SeparatorWidth) { DashStyle = SeparatorStyle })
                    {
                        int y = e.Bounds.Bottom - SeparatorWidth;
                        e.Graphics.DrawLine(pen, e.Bounds.Left + SeparatorMargin, y, e.Bounds.Right - SeparatorMargin, y);
                    }
                }
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                killHiddenPings();
            base.Dispose(disposing);
        }
    }
}
