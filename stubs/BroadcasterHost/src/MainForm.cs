// Part of the broadcaster core's stand-in (see Program.cs): its window. It lists the plug-ins found
// and the saved outputs, and runs add output, go live and stop on them; results go to the log box.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace BroadcasterHost
{
    public class MainForm : Form
    {
        private readonly HostActions _actions;
        private readonly ListView lvwPlugins;
        private readonly ListBox lstOutputs;
        private readonly Button btnAddOutput;
        private readonly Button btnGoLive;
        private readonly Button btnStop;
        private readonly CheckBox chkNoPrestreamDialog;
        private readonly TextBox txtLog;

        public MainForm(HostActions actions)
        {
            _actions = actions;
            Text = "Broadcaster (host stand-in)";
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterScreen;

            var icons = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            lvwPlugins = new ListView { View = View.List, SmallImageList = icons, MultiSelect = false, HideSelection = false, Location = new Point(8, 24), Size = new Size(200, 250) };
            foreach (var plugin in actions.Catalog.Plugins)
            {
                int image = -1;
                if (plugin.ServiceIcon != null)
                {
                    icons.Images.Add(plugin.ServiceIcon);
                    image = icons.Images.Count - 1;
                }
                lvwPlugins.Items.Add(new ListViewItem(plugin.MenuName, image) { Tag = plugin });
            }
            lstOutputs = new ListBox { Location = new Point(216, 24), Size = new Size(300, 250) };
            btnAddOutput = new Button { Text = "Add output", Location = new Point(8, 280), Size = new Size(200, 24) };
            btnGoLive = new Button { Text = "Go live", Location = new Point(524, 24), Size = new Size(108, 24) };
            btnStop = new Button { Text = "Stop", Location = new Point(524, 54), Size = new Size(108, 24) };
            chkNoPrestreamDialog = new CheckBox { Text = "Don't show the pre-stream dialog", Location = new Point(216, 280), Size = new Size(300, 24) };
            txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(8, 312), Size = new Size(624, 100) };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Plug-ins", Location = new Point(8, 6), AutoSize = true },
                new Label { Text = "Outputs", Location = new Point(216, 6), AutoSize = true },
                lvwPlugins, lstOutputs, btnAddOutput, btnGoLive, btnStop, chkNoPrestreamDialog, txtLog,
            });

            btnAddOutput.Click += btnAddOutput_Click;
            btnGoLive.Click += btnGoLive_Click;
            btnStop.Click += btnStop_Click;
            chkNoPrestreamDialog.CheckedChanged += (s, e) => _actions.Host.SuppressPrestreamDialog = chkNoPrestreamDialog.Checked;

            _actions.Host.MainForm = this;
            _actions.Host.Interactive = true;
            foreach (var problem in actions.Catalog.Problems)
                Log("not loaded: " + problem);
            RefreshOutputs();
        }

        private void RefreshOutputs()
        {
            lstOutputs.Items.Clear();
            foreach (var channel in _actions.Host.Channels)
                lstOutputs.Items.Add(new OutputItem(channel, _actions.Host.IsStreaming(channel.Name)));
        }

        private void Log(string line)
        {
            txtLog.AppendText(line + Environment.NewLine);
        }

        private void btnAddOutput_Click(object sender, EventArgs e)
        {
            var plugin = lvwPlugins.SelectedItems.Count > 0 ? (PluginInfo)lvwPlugins.SelectedItems[0].Tag : null;
            if (plugin == null)
                return;
            try
            {
                var channel = _actions.AddOutput(plugin, this);
                Log(channel == null ? "add output: cancelled" : "added: " + channel.Name);
            }
            catch (Exception ex)
            {
                Log("add output failed: " + ex.Message);
            }
            RefreshOutputs();
        }

        private void btnGoLive_Click(object sender, EventArgs e)
        {
            var item = lstOutputs.SelectedItem as OutputItem;
            if (item == null)
                return;
            var result = _actions.GoLive(item.Channel);
            if (result.Success)
            {
                Log(string.Format("live: {0}  rtmp url: {1}  stream name: {2}", item.Channel.Name, result.RtmpUrl, result.StreamName));
                MessageBox.Show(this, string.Format("RTMP URL: {0}\nStream name: {1}", result.RtmpUrl, result.StreamName), item.Channel.Name);
            }
            else
            {
                var message = result.Exception != null ? result.Exception.Message : "the plug-in gave no RTMP URL";
                Log("go live failed: " + message);
                MessageBox.Show(this, message, item.Channel.Name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            RefreshOutputs();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            var item = lstOutputs.SelectedItem as OutputItem;
            if (item == null)
                return;
            try
            {
                _actions.Stop(item.Channel);
                Log("stopped: " + item.Channel.Name);
            }
            catch (Exception ex)
            {
                Log("stop failed: " + ex.Message);
            }
            RefreshOutputs();
        }

        private class OutputItem
        {
            public OutputItem(Channel channel, bool live)
            {
                Channel = channel;
                Live = live;
            }

            public Channel Channel { get; private set; }
            public bool Live { get; private set; }

            public override string ToString()
            {
                return string.Format("{0} ({1}){2}", Channel.Name, Channel.ServiceName, Live ? " - live" : "");
            }
        }
    }
}
