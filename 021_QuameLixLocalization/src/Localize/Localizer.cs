using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace QuameLix.Localization.Localize
{
    /// <summary>
    /// Looks texts up by key in a list of resource managers (the first that has the key wins) and
    /// applies them to forms: a control named N takes the text of key N, and its tooltip the text of
    /// key N_Tooltip when TooltipControl is set.
    /// Without a list of its own, the lookup uses ResourceManagers: the file-based resources named
    /// after Culture (e.g. en-US.resources) in LocalizationPath.
    /// </summary>
    public static class Localizer
    {
        private static string _culture;
        private static string _localizationPath;
        private static List<ResourceManager> _resourceManagers;

        /// <summary>
        /// Name of the language resources; the UI culture's name, "en-US" when that is invariant.
        /// </summary>
        public static string Culture
        {
            get
            {
                if (string.IsNullOrEmpty(_culture))
                {
                    var name = CultureInfo.CurrentUICulture.Name;
                    _culture = string.IsNullOrEmpty(name) ? "en-US" : name;
                }
                return _culture;
            }
            set
            {
                _culture = value;
                _resourceManagers = null;
            }
        }

        /// <summary>
        /// The culture's name as the web pages and services take it (e.g. "en-US").
        /// </summary>
        public static string CultureJS
        {
            get { return Culture; }
        }

        /// <summary>
        /// Folder that holds the language resources; the program's folder unless set.
        /// </summary>
        public static string LocalizationPath
        {
            get { return _localizationPath ?? Application.StartupPath; }
            set
            {
                _localizationPath = value;
                _resourceManagers = null;
            }
        }

        /// <summary>
        /// Tooltip that LocalizeControl(s) puts the N_Tooltip texts on; none when null.
        /// </summary>
        public static ToolTip TooltipControl { get; set; }

        /// <summary>
        /// The default resource managers.
        /// </summary>
        public static List<ResourceManager> ResourceManagers
        {
            get
            {
                if (_resourceManagers == null)
                {
                    var list = new List<ResourceManager>();
                    var path = LocalizationPath;
                    if (!string.IsNullOrEmpty(path) && File.Exists(Path.Combine(path, Culture + ".resources")))
                        list.Add(ResourceManager.CreateFileBasedResourceManager(Culture, path, null));
                    _resourceManagers = list;
                }
                return _resourceManagers;
            }
            set { _resourceManagers = value; }
        }

        /// <summary>
        /// Sets the calling thread's culture and UI culture to the named one (Culture when null or
        /// empty); an unknown name leaves the thread as it is.
        /// </summary>
        public static void SetCurrentThreadCulture(string culture)
        {
            try
            {
                var info = CultureInfo.GetCultureInfo(string.IsNullOrEmpty(culture) ? Culture : culture);
                System.Threading.Thread.CurrentThread.CurrentCulture = info;
                System.Threading.Thread.CurrentThread.CurrentUICulture = info;
            }
            catch (CultureNotFoundException)
            {
            }
        }

        public static string GetLocalizedText(string name)
        {
            return GetLocalizedText(name, null, ResourceManagers);
        }

        public static string GetLocalizedText(string name, string defaultText)
        {
            return GetLocalizedText(name, defaultText, ResourceManagers);
        }

        public static string GetLocalizedText(string name, List<ResourceManager> resMgrs)
        {
            return GetLocalizedText(name, null, resMgrs);
        }

        /// <summary>
        /// The text of key name from the first manager that has it; defaultText when none has it
        /// (a manager whose file is missing counts as not having it).
        /// </summary>
        public static string GetLocalizedText(string name, string defaultText, List<ResourceManager> resMgrs)
        {
            string text;
            return TryGetText(name, resMgrs, out text) ? text : defaultText;
        }

        private static bool TryGetText(string name, List<ResourceManager> resMgrs, out string text)
        {
            text = null;
            if (string.IsNullOrEmpty(name) || resMgrs == null)
                return false;
            foreach (var mgr in resMgrs)
            {
                if (mgr == null)
                    continue;
                try
                {
                    text = mgr.GetString(name);
                }
                catch (MissingManifestResourceException)
                {
                    text = null;
                }
                catch (InvalidOperationException)
                {
                    text = null;
                }
                if (text != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Localises the control itself (its text and tooltip) without its children.
        /// </summary>
        public static void LocalizeControl(Control control, List<ResourceManager> resMgrs)
        {
            if (control == null || string.IsNullOrEmpty(control.Name))
                return;
            string text;
            if (TryGetText(control.Name, resMgrs, out text))
                control.Text = text;
            if (TooltipControl != null && TryGetText(control.Name + "_Tooltip", resMgrs, out text))
                TooltipControl.SetToolTip(control, text);
        }

        /// <summary>
        /// Localises the control and everything under it.
        /// </summary>
        public static void LocalizeControls(Control control, List<ResourceManager> resMgrs)
        {
            if (control == null)
                return;
            LocalizeControl(control, resMgrs);
            LocalizeControls(control.Controls, resMgrs);
        }

        public static void LocalizeControls(Control.ControlCollection controls, List<ResourceManager> resMgrs)
        {
            if (controls == null)
                return;
            foreach (Control child in controls)
                LocalizeControls(child, resMgrs);
        }
    }
}
