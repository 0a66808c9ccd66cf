/*
 * Converts objects to bytes and back with BinaryFormatter, and loads and saves a list of output
 * channels as XML. BinarySerializer<T> hands every read to typeconvertor, which looks each type
 * name up in this framework's own assembly, and Clone is Serialize followed by Deserialize over
 * one memory stream. ChannelList.FromXml reads a document rooted at a channels element. It first
 * takes the list-wide default codec, frame rate, preset list and quality, then builds or merges
 * one Channel per channel element, filling gaps from those defaults. ToXml2 writes that root back
 * around each Channel's own XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// used to simplify serializing and deserializing an object instance of type T to a byte array and vice versa
    /// </summary>
    /// <typeparam name="T">type of the object/instance that should be (de)serialized</typeparam>
    public static class BinarySerializer<T> where T : class, new()
    {
        /// <summary>
        /// deserializes a byte array into an object instance of type T, which then is returned by the method
        /// </summary>
        /// <param name="data">byte array representing the binary data of the serialized object instance</param>
        /// <returns>deserialized object instance of type T</returns>
        public static T Deserialize(byte[] data)
        {
            // A null array is treated like empty data and yields a fresh default instance instead
            // of an exception.
            if (data == null)
                return new T();

            // Delegates to the stream overload, so byte input gets the same binder and the same
            // fallback on unreadable data.
            return Deserialize(new MemoryStream(data));
        }

        /// <summary>
        /// deserializes a byte array into an object instance of type T, which then is returned by the method
        /// </summary>
        /// <param name="data">stream representing the binary data of the serialized object instance</param>
        /// <returns>deserialized object instance of type T</returns>
        public static T Deserialize(Stream data)
        {
            if (data == null)
            {
                return new T();
            }

            var formatter = new BinaryFormatter();
            // typeconvertor only overrides BindToType, so it acts when reading: each type name in
            // the payload is resolved against this assembly instead of the assembly recorded in
            // the data.
            formatter.Binder = new typeconvertor();

            object result = null;
            try
            {
                // Reads one object graph from the stream's current position; the stream is not
                // rewound here, so callers must position it first, as Clone does.
                result = formatter.Deserialize(data);
            }
            catch (SerializationException)
            {
                // Only SerializationException is turned into an empty instance; other exceptions,
                // such as I/O errors from the stream, reach the caller.
                result = new T();
            }

            // If the payload's root object is not a T, this cast throws InvalidCastException
            // rather than returning a default.
            return (T)result;
        }

        /// <summary>
        /// creates a clone of object instance of type T 
        /// </summary>
        /// <param name="item">the object instance to be cloned</param>
        /// <returns>the clone of the given object instance</returns>
        public static T Clone(T item)
        {
            var stream = new MemoryStream();
            Serialize(stream, item);
            // Serialize leaves the position at the end of the bytes just written. Rewinding lets
            // Deserialize read that same graph back, which gives a copy of everything the
            // formatter reaches from item.
            stream.Seek(0, SeekOrigin.Begin);
            return Deserialize(stream);
        }

        /// <summary>
        /// serializes a given object instance of type T into a byte array
        /// </summary>
        /// <param name="item">the object instance to be (de)serialized</param>
        /// <returns>byte array representing the binary data of the serialized object instance</returns>
        public static byte[] Serialize(T item)
        {
            var stream = new MemoryStream();
            Serialize(stream, item);
            // ToArray copies the whole buffer regardless of the current position, so no rewind is
            // needed here, unlike in Clone.
            return stream.ToArray();
        }

        /// <summary>
        /// serializes a given object instance of type T into a stream
        /// </summary>
        /// <param name="stream">the stream into which the serialized data should be written to</param>
        /// <param name="item">the object instance to be (de)serialized</param>
        public static void Serialize(Stream stream, T item)
        {
            var formatter = new BinaryFormatter();
            formatter.Binder = new typeconvertor();
            // Writes at the stream's current position and leaves the stream open. The item's type
            // and every type it reaches must be serializable, or the formatter throws.
            formatter.Serialize(stream, item);
        }
    }

    /// <summary>
    /// Binder used by BinarySerializer&lt;T&gt;; it pins type resolution to the assembly that
    /// contains this class.
    /// </summary>
    sealed class typeconvertor : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = null;

            // The assemblyName recorded in the data is ignored and typeName is qualified with this
            // assembly's full name instead, so data written for a type of the same full name
            // elsewhere binds to this assembly's type. Type.GetType returns null when the name
            // does not resolve there.
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, Assembly.GetExecutingAssembly().FullName));
            return typeToDeserialize;
        }

    }

    /// <summary>
    /// A List&lt;Channel&gt; that also carries list-wide codec and frame-rate defaults, used when a
    /// channel element leaves those values out.
    /// </summary>
    public class ChannelList : List<Channel>
    {
        /// <summary>
        /// Static, so one value is shared by every ChannelList; the XML methods here neither read
        /// nor write it.
        /// </summary>
        public static string UserMail { get; set; }

        /// <summary>
        /// Codec strings are a bare codec name optionally followed by &amp;-separated options.
        /// FromXml strips everything from the first &amp; to get the bare name, so this default
        /// yields libx264ext.
        /// </summary>
        private string _defaultCodec = "libx264ext&ex:preset:veryfast";
        public string DefaultCodec
        {
            get { return _defaultCodec; }
            set { _defaultCodec = value; }
        }

        /// <summary>
        /// Kept as a string and overwritten by the defaultFrameRate value when FromXml reads a
        /// channels root.
        /// </summary>
        private string _defaultFramerate = "15";
        public string DefaultFramerate
        {
            get { return _defaultFramerate; }
            set { _defaultFramerate = value; }
        }

        /// <summary>
        /// Same as FromXml(xml, false, false, true): channels without a service name or name are
        /// skipped, and only one LocalRecording channel is kept.
        /// </summary>
        public void FromXml(string xml)
        {
            FromXml(xml, false);
        }

        public void FromXml(string xml, bool ignoreEmptyName)
        {
            FromXml(xml, ignoreEmptyName, false, true);
        }

        /// <summary>
        /// Merges the channels in xml into this list rather than replacing it. Elements matching an
        /// existing channel update that channel in place, and new ones are appended in document
        /// order. ignoreEmptyName keeps elements whose service name or name is empty,
        /// allowMultipleLR lets several LocalRecording channels coexist, and checkNvencParams set
        /// to false reads the encoder-specific video fields for any codec.
        /// </summary>
        public void FromXml(string xml, bool ignoreEmptyName, bool allowMultipleLR, bool checkNvencParams=true)
        {
            bool allowMultipleLR2 = allowMultipleLR;
            var doc = new XmlDocument();
            // Everything below sits in one try whose catch is empty. Malformed XML or any failed
            // parse, for example a non-numeric width, silently ends loading, and channels already
            // added or updated before the failure stay as they are.
            try
            {
                doc.LoadXml(xml);
                #region Global settings

                // The document root must be a channels element; otherwise nothing, not even the
                // defaults, is changed.
                var channelsNode = doc.SelectSingleNode("channels");
                if (channelsNode == null)
                {
                    return;
                }
                // The current defaults are passed as fallbacks, so a document without these values
                // leaves them unchanged.
                _defaultCodec = Utils.GetXmlValueDef(channelsNode, "defaultCodec", _defaultCodec);
                _defaultFramerate = Utils.GetXmlValueDef(channelsNode, "defaultFrameRate", _defaultFramerate);

                // Bare default codec name, used when a channel's own codec string is empty; for
                // example "libx264ext&ex:preset:veryfast" becomes "libx264ext".
                string defaultVCodecNoProfile = Regex.Replace(_defaultCodec, @"&.+", "", RegexOptions.IgnoreCase);

                // Collects every &pre: option of the default codec into an &-joined list:
                // "x&pre:fast&pre:film" builds "&fast&film", and removing the leading & afterwards
                // leaves "fast&film".
                MatchCollection matPre = Regex.Matches(_defaultCodec, @"&pre:([^&]+)", RegexOptions.IgnoreCase);
                StringBuilder sbPresets = new StringBuilder();
                for (int i2 = 0; i2 < matPre.Count; i2++)
                {
                    string groupVal = matPre[i2].Groups[1].Value;
                    if (!(groupVal.Length > 0))
                    {
                        continue;
                    }
                    // A streaming preset is kept only if its preset file exists under ffpresets in
                    // the application's startup folder. Otherwise it is replaced by DEFAULT when
                    // the bare default codec contains libh264nvext (case-sensitive), and by
                    // veryfast for any other codec.
                    if (groupVal.Equals("streaming", StringComparison.OrdinalIgnoreCase))
                    {
                        String streamingPresetFile = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, String.Format("ffpresets\\libx264ext-{0}.ffpreset", groupVal));
                        bool streamingPresetFileFound = System.IO.File.Exists(streamingPresetFile);
                        if (!streamingPresetFileFound)
                            groupVal = (System.Text.RegularExpressions.Regex.IsMatch(defaultVCodecNoProfile, "libh264nvext") ? "DEFAULT" : "veryfast");
                    }
                    sbPresets.Append(@"&" + groupVal);
                }
                if (sbPresets.Length > 0)
                {
                    // Drops the leading & left by the first append; the list stays empty when the
                    // default codec has no &pre: option.
                    sbPresets.Remove(0, 1);
                }

                // Default quality from the first &crf: option, for example "libx264ext&crf:23"
                // gives "23"; it is an empty string when there is no such option.
                string defaultqual = Regex.Match(_defaultCodec, @"&crf:([^&]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                var channels = channelsNode.SelectNodes("channel");
                if (channels == null)
                    return;
                foreach (XmlNode node in channels)
                {
                    var ch = new Channel();
                    ch.ServiceName = Utils.GetXmlValueDef(node, "serviceName", "");
                    // Unless ignoreEmptyName is set, an element with no service name is skipped
                    // before it can touch any existing entry.
                    if (!ignoreEmptyName && String.IsNullOrEmpty(ch.ServiceName))
                        continue;

                    // The name is trimmed, so " A " and "A" count as the same channel in the match
                    // below.
                    ch.Name = Utils.GetXmlValueDef(node, "name", "").Trim();
                    // Picks the first existing entry that this element should update. That is one
                    // with the same name (ordinal, case-sensitive), or any LocalRecording entry
                    // when this one is LocalRecording and allowMultipleLR is false, or any
                    // LocalStreaming entry when this one is LocalStreaming. So two elements named
                    // A yield one channel holding the second element's values, and at most one
                    // LocalStreaming channel results.
                    var existing = Find(x => (x.Name == ch.Name) ||
                                             (!allowMultipleLR2 && x.ServiceName == "LocalRecording" && ch.ServiceName == "LocalRecording")
                                              ||
                                              (x.ServiceName == "LocalStreaming" &&
                                              ch.ServiceName ==
                                              "LocalStreaming"));
                    bool removeIt = false;
                    // A matched entry takes this element's name and service name and is then
                    // filled in place. removeIt records that it is already in the list, so it is
                    // not added a second time at the end.
                    if (existing != null)
                    {
                        existing.ServiceName = ch.ServiceName;
                        existing.Name = ch.Name;
                        ch = existing;
                        removeIt = true;
                    }

                    // The display name defaults to the trimmed name when absent.
                    ch.DisplayName = Utils.GetXmlValueDef(node, "displayName", ch.Name).Trim();
                    // Unless ignoreEmptyName is set, an element with an empty name is skipped
                    // here; a matched entry keeps the name and service name just assigned to it.
                    if (!ignoreEmptyName && String.IsNullOrEmpty(ch.Name))
                        continue;

                    ch.PluginVersion = Utils.GetXmlValueDef(node, "pluginVersion", "");
                    ch.Description = Utils.GetXmlValueDef(node, "description", "");
                    ch.RtmpUrl = Utils.GetXmlValueDef(node, "rtmpUrl", "");
                    ch.ServiceType = Utils.GetXmlValueDef(node, "serviceType", "");
                    ch.ServerUrl = Utils.GetXmlValueDef(node, "serverUrl", "");
                    ch.PreferredRtmpUrl = Utils.GetXmlValueDef(node, "preferredRtmpUrl", "");
                    ch.StreamName = Utils.GetXmlValueDef(node, "streamName", "");
                    ch.Link = Utils.GetXmlValueDef(node, "link", "");
                    ch.Username = Utils.GetXmlValueDef(node, "username", "");
                    ch.Password = Utils.GetXmlValueDef(node, "password", "");
                    ch.StreamChannel = Utils.GetXmlValueDef(node, "channel", "").Trim();
                    ch.SetExtraConfig(Utils.GetXmlValueDef(node, "extraConfig", ""));
                    ch.Directory = Utils.GetXmlValueDef(node, "directory", "");

                    #region Configuration node
                    var configNode = node.SelectSingleNode("configuration");
                    // A configuration child selects the full form, with video and audio children
                    // and further channel settings. Without it, only an element carrying a
                    // description value is read, in the flat form below.
                    if (configNode != null)
                    {
                        XmlNodeList videoNodes = configNode.SelectNodes("video");
                        // Only the first video element fills the channel's main video fields; any
                        // further ones become Videos entries below.
                        XmlNode videoNode = videoNodes.Item(0);
                        if (videoNode != null)
                        {
                            string vCodec = Utils.GetXmlValueDef(videoNode, "codec", "");

                            // Same &pre: collection as for the default codec, but over this
                            // channel's codec string; the streaming fallback here tests this full
                            // codec string for libh264nvext.
                            MatchCollection matProfile = Regex.Matches(vCodec, @"&pre:([^&]+)", RegexOptions.IgnoreCase);

                            StringBuilder sbProfile = new StringBuilder();
                            for (int i = 0; i < matProfile.Count; i++)
                            {
                                string groupVal = matProfile[i].Groups[1].Value;
                                if (!(groupVal.Length > 0))
                                {
                                    continue;
                                }
                                if (groupVal.Equals("streaming", StringComparison.OrdinalIgnoreCase))
                                {
                                    String streamingProfileFile = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, String.Format("ffpresets\\libx264ext-{0}.ffpreset", groupVal));
                                    bool streamingProfileFileFound = System.IO.File.Exists(streamingProfileFile);
                                    if (!streamingProfileFileFound)
                                        groupVal = (System.Text.RegularExpressions.Regex.IsMatch(vCodec, "libh264nvext") ? "DEFAULT" : "veryfast");
                                }
                                sbProfile.Append(@"&" + groupVal);
                            }
                            if (sbProfile.Length > 0)
                            {
                                sbProfile.Remove(0, 1);
                            }

                            // Preset lists may be separated by + or &, and empty pieces are
                            // dropped: "fast+film" gives two entries, and an empty value gives an
                            // empty array.
                            ch.X264Presets = Utils.GetXmlValueDef(videoNode, "x264Presets", "").Split(new char[] { '+', '&' }, StringSplitOptions.RemoveEmptyEntries);
                            ch.NVENCPresets = Utils.GetXmlValueDef(videoNode, "nvencPresets", "").Split(new char[] { '+', '&' }, StringSplitOptions.RemoveEmptyEntries);
                            // The channel's own &pre: list wins. The list-wide preset list applies
                            // only when the own list is empty and both preset arrays are empty. If
                            // the own list is empty but either array has entries, Preset becomes
                            // an empty string.
                            ch.Preset = string.IsNullOrEmpty(sbProfile.ToString()) && (ch.X264Presets.Length == 0 && ch.NVENCPresets.Length == 0) ? sbPresets.ToString() : sbProfile.ToString();
                            ch.CodecCommands = Utils.GetXmlValueDef(videoNode, "codecCommands", "");
                            ch.CodecCommandsCustom = Utils.GetXmlValueDef(videoNode, "codecCommandsCustom", "");

                            //SAVE addin specific parameters to allow removal later in case multiple encoders later.
                            //&ex:name:NVIDIA NVENC H.264 Encoder
                            Regex r = new Regex(@"(&ex:name:[^&]+)", RegexOptions.IgnoreCase);
                            // Any &ex:name: option of the codec is appended to CodecCommands with
                            // its leading &, for example "&ex:name:X".
                            String xname = r.Match(vCodec).Groups[1].Value;
                            if (!String.IsNullOrEmpty(xname))
                                ch.CodecCommands += xname;
                            //&ex:ADAPTERID:1
                            Regex r2 = new Regex(@"(&ex:ADAPTERID:[^&]+)", RegexOptions.IgnoreCase);
                            // The &ex:ADAPTERID: option is appended only when the codec has one
                            // and it differs from the first one already in CodecCommands, compared
                            // as whole case-sensitive tokens such as "&ex:ADAPTERID:1".
                            string xid1 = r2.Match(vCodec).Groups[1].Value;
                            string xid2 = r2.Match(ch.CodecCommands).Groups[1].Value;
                            if (!String.IsNullOrEmpty(xid1) && !xid1.Equals(xid2))
                                ch.CodecCommands += xid1;

                            //check if quality is configured.  if not then fetch crf
                            string vQuality = Utils.GetXmlValueDef(videoNode, "quality", "");
                            // When the quality attribute exists, its value is used even if empty.
                            // Only when the attribute is missing is quality taken from a crf
                            // option of the codec, in either "&crf:20" or "&ex:crf=20" form, both
                            // giving "20".
                            if (videoNode.Attributes["quality"] == null)
                            {
                                vQuality = Regex.Match(vCodec, @"&(ex:)?crf[:=]([^&]+)", RegexOptions.IgnoreCase).Groups[2].Value;
                            }
                            // An empty result falls back to the list-wide crf value, which may
                            // itself be empty.
                            ch.Quality = String.IsNullOrEmpty(vQuality) ? defaultqual : vQuality;

                            string mBitrate = Utils.GetXmlValueDef(videoNode, "maxBitrate", "");
                            // The bitrate cap and buffer size follow the same rule as quality,
                            // reading maxrate or ex:vbv-maxrate and bufsize or ex:vbv-bufsize, but
                            // an empty result stays empty instead of taking a default.
                            if (videoNode.Attributes["maxBitrate"] == null)
                            {
                                mBitrate = Regex.Match(vCodec, @"&(ex:vbv-)?maxrate[:=]([^&]+)", RegexOptions.IgnoreCase).Groups[2].Value;
                            }
                            ch.MaxBitrate = String.IsNullOrEmpty(mBitrate) ? "" : mBitrate;

                            string buffSize = Utils.GetXmlValueDef(videoNode, "bufferSize", "");
                            if (videoNode.Attributes["bufferSize"] == null)
                            {
                                buffSize = Regex.Match(vCodec, @"&(ex:vbv-)?bufsize[:=]([^&]+)", RegexOptions.IgnoreCase).Groups[2].Value;
                            }
                            ch.BufferSize = String.IsNullOrEmpty(buffSize) ? "" : buffSize;

                            ch.BufferTime = Utils.GetXmlValueDef(videoNode, "bufferTime", "");

                            // From here on vCodec holds only the bare codec name; every option
                            // after the first & is removed.
                            vCodec = Regex.Replace(vCodec, @"&.+", "", RegexOptions.IgnoreCase);

                            // An element whose codec is missing, or holds only options, gets the
                            // list-wide bare codec.
                            ch.VCodec = String.IsNullOrEmpty(vCodec) ? defaultVCodecNoProfile : vCodec;

                            // Int32.Parse throws on a non-numeric value, which ends the whole load
                            // through the outer catch; any nonzero number turns the flag on. The
                            // width, height and resizeex reads below behave the same.
                            ch.DontUseDefaultMixerFPS = Int32.Parse(Utils.GetXmlValueDef(videoNode, "dontUseDefaultMixerFPS", "0")) != 0;
                            ch.Framerate = Utils.GetXmlValueDef(videoNode, "framerate", "");

                            ch.DontUseDefaultMixerResolution = Int32.Parse(Utils.GetXmlValueDef(videoNode, "dontUseDefaultMixerResolution", "0")) != 0;
                            ch.VideoWidth = Int32.Parse(Utils.GetXmlValueDef(videoNode, "width", "0"));
                            ch.VideoHeight = Int32.Parse(Utils.GetXmlValueDef(videoNode, "height", "0"));
                            ch.ResizeEx = Int32.Parse(Utils.GetXmlValueDef(videoNode, "resizeex", "0"));
                            ch.AspectMode = Utils.GetXmlValueDef(videoNode, "aspectmode", "");

                            // CBR keeps the raw string, while AdaptiveBR is true only for the
                            // exact value "1".
                            ch.CBR = Utils.GetXmlValueDef(videoNode, "cbr", "0");
                            ch.AdaptiveBR = Utils.GetXmlValueDef(videoNode, "adaptivebr", "0").Equals("1");

                            // These encoder settings are read only when checkNvencParams is false
                            // or the bare codec contains one of the three listed names
                            // (case-sensitive); otherwise the channel keeps what it already held.
                            // When read, the defaults are two B-frames, two-pass and look-ahead
                            // off, and both AQ modes on.
                            if (!checkNvencParams || (ch.VCodec.Contains("libh264nvext") || ch.VCodec.Contains("libav1vce2ext") || ch.VCodec.Contains("libhevcnvext")))
                            {
                                // Decimal.Parse follows the current culture, and a value it cannot
                                // parse aborts the load like the Int32.Parse calls.
                                ch.BFrames = Decimal.Parse(Utils.GetXmlValueDef(videoNode, "bFrames", "2"));
                                ch.TwoPass = Utils.GetXmlValueDef(videoNode, "twoPass", "0").Equals("1");
                                ch.LookAhead = Utils.GetXmlValueDef(videoNode, "lookAhead", "0").Equals("1");
                                ch.SpatialAQ = Utils.GetXmlValueDef(videoNode, "spatialAQ", "1").Equals("1");
                                ch.TemporalAQ = Utils.GetXmlValueDef(videoNode, "temporalAQ", "1").Equals("1");
                            }

                            ch.KeyInt = Utils.GetXmlValueDef(videoNode, "keyint", "");

                            // These two pass null as the fallback rather than an empty string.
                            ch.Frametime = Utils.GetXmlValueDef(videoNode, "frametime", null);
                            ch.FrametimeMode = Utils.GetXmlValueDef(videoNode, "frametimemode", null);

                        }

                        // Video elements after the first each become a Channel.Video. With one or
                        // no video element, Videos is not assigned, so a merged channel keeps its
                        // previous list.
                        if (videoNodes.Count > 1)
                        {
                            var vs = new List<Channel.Video>();
                            for (int i = 1; i < videoNodes.Count; i++)
                            {
                                vs.Add(Channel.Video.FromXmlNode(videoNodes.Item(i)));
                            }
                            ch.Videos = vs;
                        }

                        var audioNode = configNode.SelectSingleNode("audio");
                        if (audioNode != null)
                        {
                            ch.ABitRate = Utils.GetXmlValueDef(audioNode, "bitrate", "");
                            // Removes bitrate options with no value, "&b:" followed by & or at the
                            // end, so "libw7aac&b:" becomes "libw7aac" before the bitrate is
                            // looked for.
                            Regex r = new Regex(@"&b:(?=[&])|&b:$");
                            string aCodecStr = r.Replace(Utils.GetXmlValueDef(audioNode, "codec", "libw7aac"), "");
                            // A bitrate inside the codec string, "&b:128" or "&ex:b=128" (both
                            // giving "128"), overrides the separate bitrate value.
                            string strb = Regex.Match(aCodecStr, @"&(ex:)?b[:=]([^&]+)", RegexOptions.IgnoreCase).Groups[2].Value;
                            // Any codec string containing libspeexext, in any case, is reduced to
                            // that bare name; other codec strings keep their options minus the
                            // bitrate option.
                            if (System.Text.RegularExpressions.Regex.IsMatch(aCodecStr, "libspeexext", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                                ch.ACodec = "libspeexext";
                            else
                                ch.ACodec = Regex.Replace(aCodecStr, @"&(ex:)?b[:=]([^&]+)", "");
                            if (!String.IsNullOrEmpty(strb))
                                ch.ABitRate = strb;
                            ch.AudioFormat = Utils.GetXmlValueDef(audioNode, "format", "");
                            ch.AudioFormat2 = Utils.GetXmlValueDef(audioNode, "format2", "");
                            string multiTrack = Utils.GetXmlValueDef(audioNode, "multitrack", "");
                            // Multitrack changes only when a value is given: "1" or "2" turns it
                            // on and anything else turns it off, while an absent value leaves the
                            // current setting.
                            if (!String.IsNullOrEmpty(multiTrack))
                                ch.Multitrack = (multiTrack == "1" || multiTrack == "2");

                            ch.AddAudioTracks = Utils.GetXmlValueDef(audioNode, "addTracks", "");
                        }

                        // These settings are read from the channel element itself, not from
                        // configuration, yet only in the full form.
                        ch.RecordStream = Int32.Parse(Utils.GetXmlValueDef(node, "recordBroadcast", "0")) != 0;
                        // Recordings default to the flv file type.
                        ch.RecordingFileType = Utils.GetXmlValueDef(node, "filetype", "flv");

                        ch.RebroadcastChannels = Utils.GetXmlValueDef(node, "rebroadcastChannels", "");

                        ch.Token = Utils.GetXmlValueDef(node, "token", "");

                        int delayVal = 0;
                        // TryParse leaves delayVal at 0 for a non-numeric value, so, unlike the
                        // Parse calls above, a bad delay does not end the load.
                        bool success = Int32.TryParse(Utils.GetXmlValueDef(node, "delay", "0"), out delayVal);
                        ch.Delay = delayVal;

                        try
                        {
                            var extraNode = node.SelectSingleNode("extra");
                            // The extra element is kept whole, including its own tag, while for
                            // hotkey only the inner XML is stored. Errors in either are ignored on
                            // their own, so they do not stop the load.
                            if (extraNode != null)
                                ch.ExtraPropsXml = extraNode.OuterXml;
                        }
                        catch { }

                        try
                        {
                            var hotkeyNode = node.SelectSingleNode("hotkey");
                            if (hotkeyNode != null)
                                ch.HotkeyXml = hotkeyNode.InnerXml;
                        }
                        catch { }

                    }
                    #endregion Configuration node
                    else if (node.Attributes["description"] != null)
                    {
                        // Flat form: all values sit on the channel element. Missing preset,
                        // quality and codec fall back to the list-wide values, and the codec is
                        // kept as written, options included.
                        ch.ServiceName = Utils.GetXmlValueDef(node, "serviceName", "");
                        ch.Name = Utils.GetXmlValueDef(node, "name", "").Trim();
                        ch.RtmpUrl = Utils.GetXmlValueDef(node, "rtmpUrl", "");
                        ch.StreamName = Utils.GetXmlValueDef(node, "streamName", "");
                        ch.Link = Utils.GetXmlValueDef(node, "link", "");
                        ch.Username = Utils.GetXmlValueDef(node, "username", "");
                        ch.Password = Utils.GetXmlValueDef(node, "password", "");
                        ch.StreamChannel = Utils.GetXmlValueDef(node, "channel", "").Trim();
                        ch.Preset = Utils.GetXmlValueDef(node, "preset", "");
                        if (String.IsNullOrEmpty(ch.Preset))
                            ch.Preset = sbPresets.ToString();
                        ch.Framerate = Utils.GetXmlValueDef(node, "framerate", "");
                        ch.ABitRate = Utils.GetXmlValueDef(node, "abitrate", "");
                        ch.Quality = Utils.GetXmlValueDef(node, "quality", "");
                        if (String.IsNullOrEmpty(ch.Quality))
                            ch.Quality = defaultqual;
                        ch.VCodec = Utils.GetXmlValueDef(node, "vcodec", "");
                        if (String.IsNullOrEmpty(ch.VCodec))
                            ch.VCodec = defaultVCodecNoProfile;
                    }
                    // Only new channels are appended; merged entries are already in the list.
                    if (!removeIt)
                        Add(ch);
                }
                #endregion Global settings           
            }
            catch { }
         }

        /// <summary>
        /// Concatenates each channel's own XML in list order with no enclosing element; ToXml2
        /// wraps it in the channels root that FromXml requires.
        /// </summary>
        public string ToXml()
        {
            StringBuilder result = new StringBuilder();

            foreach (var item in this)
            {
                 result.Append(item.ToXml());
            }

            return result.ToString();
        }

        /// <summary>
        /// gets all settings xml as one xml string including the channels node
        /// </summary>
        /// <returns></returns>
        public string ToXml2()
        {
            // The attribute names match those FromXml reads, so the defaults round-trip. The codec
            // is XML-encoded because it contains & separators, while the frame rate is inserted as
            // is.
            return string.Format("<channels defaultCodec=\"{1}\" defaultFrameRate=\"{2}\">{0}</channels>", ToXml(), Utils.XmlEncode(DefaultCodec), DefaultFramerate);
        }

        /// <summary>
        /// checks whether a channel has duplicate entries (channel name, service name) with other channels in the list
        /// 
        /// If oldChannel is specified, It checks whether a specific oldChannel would cause  a duplicate entry if it is to be renamed
        /// to the name specified in newChannel. It ignores oldChannel in duplicate channel name checking.
        /// </summary>
        /// <param name="newChannel"></param>
        /// <param name="oldChannel">optional. Default is null. If set, it checks whether a specific oldChannel would cause  a duplicate entry if it is to be renamed
        /// to the name specified in newChannel. It ignores oldChannel in duplicate channel name checking.</param>
        /// <returns></returns>
        public bool IsDuplicate(Channel newChannel, Channel oldChannel)
        {
            // A channel is a duplicate if another entry has the same name (ordinal,
            // case-sensitive), or if newChannel's service is LocalStreaming in any case and an
            // entry has exactly the same service name; LocalRecording is not checked here. With
            // oldChannel, entries at oldChannel's index are ignored, so renaming the entry at
            // index 2 to "A" is a duplicate only if "A" exists at another index. An oldChannel not
            // in the list has index -1 and excludes nothing. newChannel.ServiceName is
            // dereferenced for each entry whose name differs, so it must not be null.
            return oldChannel != null ? Exists(channel => IndexOf(channel) != IndexOf(oldChannel) && (channel.Name == newChannel.Name || (newChannel.ServiceName.Equals("LocalStreaming", StringComparison.InvariantCultureIgnoreCase) && newChannel.ServiceName == channel.ServiceName)))
                : Exists(channel => channel.Name == newChannel.Name || (newChannel.ServiceName.Equals("LocalStreaming", StringComparison.InvariantCultureIgnoreCase) && newChannel.ServiceName == channel.ServiceName));
        }

        /// <summary>
        /// returns channel count with given servicename
        /// </summary>
        /// <param name="servicename"></param>
        /// <returns></returns>
        public int GetChannelCountOnService(string servicename)
        {
            // Case-insensitive count through LINQ's Count. A null servicename matches nothing and
            // returns 0, but an entry with a null ServiceName throws.
            return this.Count(c => c.ServiceName.Equals(servicename, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
