// Stand-in for the calls into the broadcaster's script DLL (a part of the host program, which
// isn't here): the window methods are carried out on this process's own forms; other methods
// have nothing to call and answer null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary.Classes
{
    public class ScriptPluginDllHelper
    {
        private static readonly ScriptPluginDllHelper instance = new ScriptPluginDllHelper();

        public static ScriptPluginDllHelper Instance
        {
            get { return instance; }
        }

        private ScriptPluginDllHelper()
        {
        }

        /// <summary>
        /// Calls a method of the script DLL by name with its arguments as strings.
        /// "QuameLix.Window.SetState" restores and "QuameLix.Window.SetForegroundWindow" activates
        /// the window whose handle is the first argument.
        /// </summary>
        public string CallXjsDllMethod(string methodName, List<string> args)
        {
            Form form = null;
            long handle;
            if (args != null && args.Count > 0 && long.TryParse(args[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out handle))
                form = Control.FromHandle(new IntPtr(handle)) as Form;
            if (form == null)
                return null;

            switch (methodName)
            {
                case "QuameLix.Window.SetState":
                    form.BeginInvoke(new Action(() =>
                    {
                        if (form.WindowState == FormWindowState.Minimized)
                            form.WindowState = FormWindowState.Normal;
                    }));
                    return "1";
                case "QuameLix.Window.SetForegroundWindow":
                    form.BeginInvoke(new Action(form.Activate));
                    return "1";
            }
            return null;
        }
    }
}
