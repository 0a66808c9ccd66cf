/*
 * Holds an add-in's descriptive and behavioural settings as an XML document with a config root.
 * LoadConfig picks its source in order: an XML string if one is given, else an .xml file beside
 * the base file, else a legacy .plg file for names ending in plg.xml, else a default config that
 * it writes to disk at once. SaveConfig serializes the object and drops several capability
 * elements before writing, swallowing any error. A few read-only views parse stored strings on
 * demand and cache the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using QuameLix.ControlLibrary;
using BriviRa.Quamelix.AddinFramework.Classes;

namespace BriviRa.Quamelix.AddinFramework
{
    /// <summary>
    /// Serialized as a config root element; the public properties below become its child elements
    /// unless they are marked XmlIgnore.
    /// </summary>
    [Serializable]
    [XmlRoot("config")]
    public class SourceConfig
    {
        // reference config fields to CoreAddinManager.GetDescribedAddInCatalog code
        public struct Param
        {
            /// <summary>
            /// Each Param is written as an element that carries its name and value as attributes
            /// rather than as child elements.
            /// </summary>
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlAttribute("value")]
            public string Value { get; set; }
        }

        private Image _icon;
        /// <summary>
        /// Loads the image from IconFile, if that file exists.
        /// </summary>
        [XmlIgnore]
        public Image Icon
        {
            get
            {
                // Loads the image once and caches it; while IconFile is empty or names no existing
                // file, the property returns null and tries again on the next read.
                if (_icon == null && !String.IsNullOrEmpty(IconFile) && File.Exists(IconFile))
                    _icon = Image.FromFile(IconFile);
                return _icon;
            }
        }
        [XmlIgnore]
        protected string IconFile { get; set; }

        /// <summary>
        /// BaseFileName and CfgFilename are XmlIgnore, so they never appear in the XML; LoadConfig
        /// fills them from the paths it used.
        /// </summary>
        [XmlIgnore]
        protected internal string BaseFileName { get; set; }

        [XmlIgnore]
        protected internal string CfgFilename { get; set; }

        /// <summary>
        /// Starts true for every new instance, including the default config that LoadConfig builds.
        /// </summary>
        private bool _showModalConfig = true;

        private bool _useWrapper = true;

        public SourceConfig()
        {
        }

        /// <summary>
        /// Tag names searched for in a legacy .plg file; LoadPlgConfig extracts only the third one,
        /// plugin_xml, so its position in this array matters.
        /// </summary>
        public static string[] PluginSections = { "plugin", "plugin_config", "plugin_xml", "customMarkups" };

        public static SourceConfig LoadConfig(string baseFile)
        {
            return LoadConfig(baseFile, null);
        }

        /// <summary>
        /// A non-empty xml takes precedence over any file beside baseFile; the result is null when
        /// the chosen XML cannot be deserialized or the legacy .plg yields nothing.
        /// </summary>
        public static SourceConfig LoadConfig(string baseFile, string xml)
        {

            var config = new SourceConfig();

            // For baseFile C:\Addins\Clock.dll the config file is C:\Addins\Clock.xml; with no
            // baseFile there is no file name.
            var filename = String.IsNullOrEmpty(baseFile) ? null : Path.ChangeExtension(baseFile, ".xml");

            // A config built from a string keeps BaseFileName and CfgFilename unset, so the
            // parameterless SaveConfig has no target for it.
            if (!String.IsNullOrEmpty(xml))
            {
                config = LoadConfigXml(xml);
                if (config != null)
                {
                    // Name falls back to the base file's name without extension, and ProperName
                    // falls back to Name; with a null baseFile, as when LoadPlgConfig calls in,
                    // Name stays null.
                    if (String.IsNullOrEmpty(config.Name)) config.Name = System.IO.Path.GetFileNameWithoutExtension(baseFile);
                    if (String.IsNullOrEmpty(config.ProperName)) config.ProperName = config.Name;
                }
            }
            else
                if (File.Exists(filename))
                {
                    xml = File.ReadAllText(filename);
                    config = LoadConfigXml(xml);
                    if (config != null)
                    {
                        // Only this branch and the default branch record where the config came
                        // from, which the parameterless SaveConfig relies on.
                        config.BaseFileName = baseFile;
                        config.CfgFilename = filename;
                        if (String.IsNullOrEmpty(config.Name)) config.Name = System.IO.Path.GetFileNameWithoutExtension(baseFile);
                        if (String.IsNullOrEmpty(config.ProperName)) config.ProperName = config.Name;
                    }
                }
                else
                    if (filename.EndsWith("plg.xml"))
                    {
                        /* This is necessary to add legacy plugins in old centrals, where the version in ControlLibrary is not updated */
                        config = LoadPlgConfig(filename);
                    }
                    else // create something
                    {
                        config.ProperName = config.Name = System.IO.Path.GetFileNameWithoutExtension(baseFile);
                        config.CanPause = false;
                        config.CanPlay = false;
                        config.CanPlayAudio = true;
                        config.CanSetResolution = true;
                        config.CanStepBackward = false;
                        config.CanStepForward = false;
                        config.CanStop = false;
                        config.Description = "";
                        config.HelpLink = "";
                        config.ShowConfigOnAdd = false;
                        config.ShowModalConfig = true;
                        config.BaseFileName = baseFile;
                        config.CfgFilename = filename;
                        config.Version = "1.0.0.0";

                        // Writes the defaults to CfgFilename at once, so after a successful write
                        // the next LoadConfig for the same base file takes the file branch; a
                        // failed write is swallowed inside SaveConfig.
                        config.SaveConfig();
                    }
            return config;
        }

        /// <summary>
        /// Reads the .plg file at the given path with its extension changed, so Clock.plg.xml
        /// becomes Clock.plg.plg, and builds a config from the XML inside its plugin_xml section.
        /// </summary>
        private static SourceConfig LoadPlgConfig(string file)
        {
            SourceConfig result = null;

            if (!string.IsNullOrEmpty(file))
            {
                try
                {
                    var filename = Path.ChangeExtension(file, ".plg");
                    if (File.Exists(filename))
                    {
                        var raw = new StringBuilder(File.ReadAllText(filename, Encoding.UTF8));
                        // Content that does not start with '<' goes through DecryptUIResource
                        // before the search; an empty file makes this index throw, and the catch
                        // below logs it and returns null.
                        if (raw[0] != '<')
                            raw = new StringBuilder(QuameLix.ControlLibrary.Utils.DecryptUIResource(filename, raw.ToString()));

                        var sections = PluginSections;
                        var contents = new string[sections.Length];
                        var lastIndex = new string[sections.Length];

                        // Only the plugin_xml section at index 2 is ever stored; the first two
                        // iterations run their matches but keep nothing.
                        for (var i = 0; i < sections.Length; i++)
                        {
                            var start = System.Text.RegularExpressions.Regex.Match(
                                raw.ToString(),
                                String.Format(@"<{0}([^>]*)>", sections[i]),
                                RegexOptions.IgnoreCase
                                );
                            var startIndex = start.Index;
                            var end = System.Text.RegularExpressions.Regex.Match(
                                raw.ToString(),
                                String.Format(@"</{0}>", sections[i]),
                                RegexOptions.IgnoreCase
                                );
                            var endIndex = startIndex > -1 ? end.Index : -1;

                            lastIndex[i] = null;

                            if (startIndex > -1 && endIndex > -1)
                            {
                                // Skips the whole opening tag, attributes included, so the
                                // substring starts at the first character of the section's
                                // content.
                                startIndex += start.Length;
                                if (i == 2) // plugin_xml
                                {
                                    contents[i] = raw.ToString().Substring(startIndex, endIndex - startIndex);
                                    break;
                                }
                            }
                            // Whether or not the section was found, iteration stops at index 2, so
                            // customMarkups is never examined.
                            if (i == 2 && String.IsNullOrEmpty(contents[i])) // no options
                                break;
                        }

                        // The extracted text goes through the string branch of LoadConfig with no
                        // base file, so the result carries no file paths and may have a null Name.
                        if (!String.IsNullOrEmpty(contents[2]))
                            result = LoadConfig(null, contents[2]);
                    }
                }
                catch (Exception e)
                {
                    // Any read, decode or parse failure is logged and leaves the result null.
                    Utils.LogException(e);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for any deserialization failure instead of throwing, so every caller has to
        /// check for null.
        /// </summary>
        public static SourceConfig LoadConfigXml(string xml)
        {
            SourceConfig config = null;

            try
            {
                config = Serializer.DeserializeObject<SourceConfig>(xml);
            }
            catch
            {
            }

            return config;
        }

        public void SaveConfig(string filename)
        {
            try
            {
                // Serializes the object, reloads the text as a DOM, removes selected elements from
                // the config root, then writes the trimmed XML; an exception at any step is
                // swallowed and nothing is reported.
                var xml = Serializer.SerializeObject(this);
                // reference config fields to CoreAddinManager.GetDescribedAddInCatalog code
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                var node = doc.SelectSingleNode("config");
                if (node != null)
                {
                    // The five playback capability flags are always left out of the saved file,
                    // whatever their values on the object.
                    var nodesToRemove = new List<String>
                    {
                        "CanPlay", "CanPause", "CanStop", "CanStepForward", "CanStepBackward"
                    };
                    // For C:\Addins\Clock.xml this checks C:\Addins\Clock.swf, and CanCustomizeCSS
                    // is dropped only if that file exists.
                    if (File.Exists(Path.ChangeExtension(filename, ".swf")))
                        nodesToRemove.Add("CanCustomizeCSS");
                    // CanSetVolume is dropped whenever a CanPlayAudio element is present.
                    if (node.SelectSingleNode("CanPlayAudio") != null)
                        nodesToRemove.Add("CanSetVolume");
                    foreach (var nodeName in nodesToRemove)
                    {
                        var n = node.SelectSingleNode(nodeName);
                        if (n != null)
                            node.RemoveChild(n);
                    }
                    // The trimmed document replaces the serializer output only when a config root
                    // was found; otherwise the raw text is written unchanged.
                    xml = doc.OuterXml;
                }

                File.WriteAllText(filename, xml);
            }
            catch { }
        }

        public void SaveConfig()
        {
            // CfgFilename is set only by LoadConfig's file branch and default branch; when it is
            // null the write fails inside SaveConfig and the failure is ignored.
            SaveConfig(CfgFilename);
        }

        public String ProperName { get; set; }

        public String Name { get; set; }


        private bool _showConfigOnAdd = false;
        public bool ShowConfigOnAdd
        {
            get { return _showConfigOnAdd; }
            set { _showConfigOnAdd = value; }
        }

        public bool ShowModalConfig
        {
            get { return _showModalConfig; }
            set { _showModalConfig = value; }
        }

        public String Description { get; set; }

        public String HelpLink { get; set; }

        public string HelpText { get; set; }

        public bool CanPlay { get; set; }

        public bool CanPause { get; set; }

        public bool CanStop { get; set; }

        public bool CanStepForward { get; set; }

        public bool CanStepBackward { get; set; }

        public bool CanSetVolume { get; set; }

        public bool CanPlayAudio { get; set; }


        /// <summary>
        /// Because XmlElement is applied to the list, each entry is a repeated param element
        /// directly under the root, with no wrapping element.
        /// </summary>
        [XmlElement("param")]
        public List<Param> ParamList { get; set; }

        public String Version { get; set; }

        public String MinFxVersion { get; set; }

        public String MaxFxVersion { get; set; }

        public String Category { get; set; }

        public String MenuLabelInCategory { get; set; }

        public bool RefreshOnSceneLoad { get; set; }

        public bool CanCustomizeCSS { get; set; }

        public bool CanSetResolution { get; set; }

        public String ScriptDLL { get; set; }

        public String ScriptParams { get; set; }

        /// <summary>
        /// ShowOnMenu starts true for every new instance.
        /// </summary>
        private bool showOnMenu = true;
        public bool ShowOnMenu
        {
            get { return showOnMenu; }
            set { showOnMenu = value; }
        }

        private string insertBeforeMenuName;

        /// <summary>
        /// (Optional) option name, e.g. resolution, audiodevices, usages, settings, helpandfeedback, SocialLogIn, PerformanceLimit, PerformanceReporting, GetSoundFX, tools, ControlDesk, licensePanel ...
        /// NOTE: Set InsertBeforeMenuName to AddIn to insert before all the addins.
        /// NOTE: Separate multiple entries by {COMMA}.
        /// </summary>
        public string InsertBeforeMenuName
        {
            get { return insertBeforeMenuName; }
            set
            {
                // Reparses only when the text changes, so setting the same string again leaves
                // InsertBeforeMenuNames untouched, even if that array was assigned directly.
                if (insertBeforeMenuName != value)
                {
                    insertBeforeMenuName = value;
                    if (String.IsNullOrEmpty(value))
                        InsertBeforeMenuNames = new string[0];
                    else
                    {
                        // remove empty and duplicate entries
                        var ss = value.Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries);
                        // Splits on commas, trims each entry and keeps only the first of any
                        // exact, case-sensitive duplicate, preserving order: "tools,
                        // ControlDesk,tools" becomes tools and ControlDesk.
                        var list = new List<string>();
                        foreach (var s in ss)
                        {
                            var s2 = s.Trim();
                            if (list.Contains(s2))
                                continue;
                            list.Add(s2);
                        }
                        InsertBeforeMenuNames = list.ToArray();
                    }
                }
            }
        }

        private string[] insertBeforeMenuNames;

        /// <summary>
        /// This is a parsed internal list of string from the InsertBeforeMenuName property
        /// </summary>
        [XmlIgnore]
        public string[] InsertBeforeMenuNames
        {
            // Never returns null, because an unset array is replaced by an empty one on first
            // read; assigning this property does not change InsertBeforeMenuName.
            get { return insertBeforeMenuNames ?? (insertBeforeMenuNames = new string[0]); }
            set { insertBeforeMenuNames = value; }
        }


        /// <summary>
        /// Cache for InitClientSize, filled on the first read and not refreshed if
        /// InitClientSizeString changes later.
        /// </summary>
        Size? initClientSize;
        [XmlElement("InitClientSize")]
        public string InitClientSizeString { get; set; }

        [XmlIgnore]
        public Size InitClientSize
        {
            get
            {
                // Parses "W,H" with the invariant culture, and a part that does not parse becomes
                // 0: "800,600" gives 800 by 600, "800" gives 800 by 0, "x,600" gives 0 by 600, and
                // an empty string gives Size.Empty.
                if (!initClientSize.HasValue)
                {
                    initClientSize = Size.Empty;
                    if (!String.IsNullOrEmpty(this.InitClientSizeString))
                    {
                        // W,H
                        var ss = InitClientSizeString.Split(',');
                        if (ss.Length >= 1)
                        {
                            var w = 0;
                            var h = 0;
                            int.TryParse(ss[0], System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out  w);
                            if (ss.Length >= 2)
                                int.TryParse(ss[1], System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out  h);
                            initClientSize = new Size(w, h);
                        }
                    }
                }
                return initClientSize.Value;
            }
        }

        /// <summary>
        /// If your plugin manipulates DLL files, use this to request permission from the user and possibly elevate privileges if user wants it to.
        /// </summary>
        public bool RequiresDllPermission { get; set; }

        /// <summary>
        /// Set to true to run at application start.
        /// </summary>
        public bool RunOnAppStart { get; set; }
        /// <summary>
        /// If your plugin is just a plain executable, set this to true, to avoid having the configuration GUI created unnecessarily and wasting resources.
        /// Useful only for things like RunOnAppStart.
        /// </summary>
        public bool NoUI { get; set; }
        /// <summary>
        /// If set to true, the main GUI is set to have Modal = true to avoid mistakes by the user.
        /// Only effective if NoUI = false.
        /// </summary>
        public bool ShowModal { get; set; }
        /// <summary>
        /// Define Application.Exit, Application.Restart, PlainRelaunch to create behaviour when the main GUI is closed.
        /// Options: { "Application.Exit", "Application.Restart", "PlainRelaunch" }
        /// </summary>
        public string CloseAction { get; set; }
        /// <summary>
        /// Set WindowState Normal to cause the Window to always maintain normal size. Set Minimized instead to maintain minimized size.
        /// Window location and sizes are automatically saved, so set WindowState Normal if you like to load normal.
        /// Leave this undefined for normal behaviour.
        /// Options: { "Normal", "Minified" }
        /// For Minified, you cannot reduce font size below 9, or background image can be annoyingly clipped.
        /// </summary>
        public string TrackWindowState { get; set; }
    }
}
