/*
 * Catches exceptions that escape the WinForms UI thread or the AppDomain and turns each one into a
 * text report. The report holds system information, the chain of inner exceptions and a formatted
 * stack trace. Each report goes to the Windows event log and is appended to a text file next to
 * the application; then at most one registered callback runs, and an error dialog is shown. A
 * lazily created shared instance holds the dialog settings and callbacks, and AddHandler must be
 * called before any of this happens. AddSentryHandler points the callbacks at a Sentry client.
 * Public helpers let callers log or show the same kind of report for exceptions they catch
 * themselves.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Net;
using SharpRaven;
using SharpRaven.Data;


namespace QuameLix.CommonUtils.Exception
{
    public class UnhandledException
    {
        /// <summary>
        /// Backing field for Instance. The constructor is public, so other instances can exist, but
        /// AddSentryHandler always sets its callbacks on this shared one.
        /// </summary>
        private static UnhandledException instance;
        public static UnhandledException Instance
        {
            get
            {
                // Created on the first read and reused after that.
                if (instance == null)
                {
                    instance = new UnhandledException();
                }
                return instance;
            }
        }

        /// <summary>
        /// Built from the base directory, the friendly name and a fixed suffix. For example, base
        /// "C:\App\" and friendly name "Tool.exe" give "C:\App\Tool.exe.UnhandledExceptionLog.txt".
        /// </summary>
        public string LogFileName { get; private set; }
        public System.Drawing.Icon DialogIcon { get; set; }
        public string AppName { get; set; }
        public string ContactInfo { get; set; }
        /// <summary>
        /// Only the first non-null of OnUnhandledExceptionCB2, OnUnhandledExceptionCB and
        /// OnUnhandledExceptionStringCB is called, in that order, for each unhandled exception.
        /// </summary>
        public Action<System.Exception> OnUnhandledExceptionCB;
        public Action<System.Exception, string> OnUnhandledExceptionCB2;
        public Action<string> OnUnhandledExceptionStringCB;

        private Assembly parentAssembly;
        private string parentExePath;

        /// <summary>
        /// Reading ParentExePath here fills its cache early. Any exception from that lookup is
        /// swallowed, so construction does not fail because of it.
        /// </summary>
        public UnhandledException()
        {
            //This is here because this is a .dll so we can't use Application.StartupPath
            LogFileName = string.Format("{0}{1}{2}", AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName, ".UnhandledExceptionLog.txt");

            //Available here while we're in the constructor... 
            try { var x = ParentExePath; }
            catch (System.Exception) { }
        }


        #region "Handler methods"

        /// <summary>
        /// Each call adds another subscription to both events, so calling it twice makes every
        /// exception get handled, logged and shown twice.
        /// </summary>
        public void AddHandler()
        {
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. When it is not, the cast yields null and
            // GenericExceptionHandler returns without doing anything.
            GenericExceptionHandler(e.ExceptionObject as System.Exception);
        }

        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            GenericExceptionHandler(e.Exception);
        }

        /// <summary>
        /// Runs in a fixed order: build the report, write it to the event log, append it to the
        /// file, call one callback, then show the dialog. The file is written before any callback
        /// runs.
        /// </summary>
        private void GenericExceptionHandler(System.Exception ex)
        {
            //We try not to have exceptions here so as to not interrupt the continuity of the original exception...
            if (ex == null)
            {
                return;
            }

            string strEx;
            string exTypeFn;
            bool loggedToEventLog;
            try
            {
                // If building the report throws, strEx becomes a one-line message instead, so the
                // logging and dialog steps still have text to use.
                strEx = ExceptionToString(ex);
                exTypeFn = ex.GetType().FullName;
            }
            catch (System.Exception errex)
            {
                //Hmmm...This is very Bad
                strEx = "Error '" + errex.Message + "' while generating exception string";
            }

            loggedToEventLog = false;
            // Each sink is guarded on its own, so a failure in one does not stop the other. The
            // event-log result is later shown to the user as a bullet line.
            try { loggedToEventLog = ExceptionToEventLog(strEx); } catch { }
            try { ExceptionToFile(strEx); } catch { }

            // This callback should come after logging to file
            // Now continue with some UI
            if (OnUnhandledExceptionCB2 != null)
            {
                OnUnhandledExceptionCB2(ex, strEx);
            }
            else if (OnUnhandledExceptionCB != null)
            {
                OnUnhandledExceptionCB(ex);
            }
            else if (OnUnhandledExceptionStringCB != null)
            {
                OnUnhandledExceptionStringCB(strEx);
            }

            // Default UI
            ExceptionToUI(loggedToEventLog, strEx);
        }

        private void ExceptionToUI(bool loggedToEventList, string ex)
        {
            var what = string.Format("There was an unexpected error in {0}. This may be due to a programming bug.", AppName);
            var scope = "The action you requested was not performed.";
            // Placeholder {0} is a newline, {1} is AppName and {2} is ContactInfo.
            var action = string.Format("Restart {1}, and try repeating your last action. Try alternative methods of performing the same action.{0}{0}If you need immediate assistance, post a report including this crash log to {2}.", System.Environment.NewLine, AppName, ContactInfo);
            ShowDialog(what, scope, action, FormatExceptionForUser(loggedToEventList, ex), MessageBoxButtons.OK, MessageBoxIcon.Stop, ExceptionDialog.UserErrorDefaultButton.Default, null);
        }

        /// <summary>
        /// Builds the dialog's detail text: a heading, one bullet about the event log, then the
        /// full report.
        /// </summary>
        private string FormatExceptionForUser(bool loggedToEventList, string ex)
        {
            var sb = new StringBuilder();
            const string bullet = "•";

            sb.Append("The following information about the error was automatically captured: ").Append(System.Environment.NewLine).Append(System.Environment.NewLine);

            sb.Append(" ").Append(bullet).Append(" ");
            if (loggedToEventList == true)
            {
                sb.Append("an event was written to the application log");
            }
            else
            {
                sb.Append("an event could NOT be written to the application log");
            }
            sb.Append(System.Environment.NewLine);

            sb.Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append("Detailed error information follows:").Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append(ex);

            return sb.ToString();
        }

        /// <summary>
        /// Turns the exception into the same "Detailed technical information" text that ShowDialog
        /// uses, then appends it to the log file.
        /// </summary>
        public void LogException(string strWhatHappened, string strHowUserAffected, string strWhatUserCanDo, System.Exception ex, bool addSysInfo)
        {
            LogException(strWhatHappened, strHowUserAffected, strWhatUserCanDo, ExceptionToMoreDetails(ex), addSysInfo);
        }

        public void LogException(string strWhatHappened, string strHowUserAffected, string strWhatUserCanDo, string strMoreDetails, bool addSysInfo)
        {
            // Writes nothing when there is no log file name.
            if (string.IsNullOrEmpty(LogFileName))
                return;

            StringBuilder sb = new StringBuilder();
            // Lays out four titled sections (what happened, effect on the user, what the user can
            // do, more information). System information goes before the details when addSysInfo is
            // true.
            sb.Append("What happened:").Append(System.Environment.NewLine).Append(strWhatHappened).Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append("How this will affect the user:").Append(System.Environment.NewLine).Append(strHowUserAffected).Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append("What the user can do about it:").Append(System.Environment.NewLine).Append(strWhatUserCanDo).Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append("More information:").Append(System.Environment.NewLine);
            if (addSysInfo == true)
            {
                sb.Append(SysInfoToString(false));
            }

            sb.Append(strMoreDetails).Append(System.Environment.NewLine).Append(System.Environment.NewLine);

            try
            {
                // Opened in append mode, so the file is created if it is missing and existing
                // reports are kept. Any write failure is swallowed.
                using (StreamWriter sw = new StreamWriter(LogFileName, true))
                {
                    sw.Write(sb.ToString());
                    sw.WriteLine();
                }
            }
            catch
            {
            }
        }

        public DialogResult ShowDialog(string strWhatHappened, string strHowUserAffected, string strWhatUserCanDo, System.Exception ex, MessageBoxButtons buttons, MessageBoxIcon icon, ExceptionDialog.UserErrorDefaultButton defaultButton, IWin32Window owner)
        {
            return ShowDialog(strWhatHappened, strHowUserAffected, strWhatUserCanDo, ExceptionToMoreDetails(ex), buttons, icon, defaultButton, owner);
        }
        /// <summary>
        /// The dialog's title is used as a format string with AppName as {0}, so a title with no
        /// placeholder is left unchanged. With a null owner the dialog is shown unowned. The
        /// returned DialogResult is whatever the dialog's ShowDialog returns.
        /// </summary>
        public DialogResult ShowDialog(string strWhatHappened, string strHowUserAffected, string strWhatUserCanDo, string strMoreDetails, MessageBoxButtons buttons, MessageBoxIcon icon, ExceptionDialog.UserErrorDefaultButton defaultButton, IWin32Window owner)
        {
            DialogResult rt = DialogResult.None;

            using (ExceptionDialog dl = new ExceptionDialog())
            {
                if (!string.IsNullOrEmpty(AppName))
                {
                    dl.Text = string.Format(dl.Text, AppName);
                }
                if (DialogIcon != null) dl.Icon = DialogIcon;

                dl.ErrorBox.Text = strWhatHappened;
                dl.ScopeBox.Text = strHowUserAffected;
                dl.ActionBox.Text = strWhatUserCanDo;
                dl.txtMore.Text = strMoreDetails;
                dl.DialogButtons = buttons;
                dl.DialogIcon = icon;
                dl.DialogDefaultButton = defaultButton;
                if (owner == null)
                {
                    rt = dl.ShowDialog();
                }
                else
                {
                    rt = dl.ShowDialog(owner);
                }
            }
            return rt;
        }
        #endregion

        #region "Exception-reporting methods"

        public string ExceptionToMoreDetails(System.Exception ex)
        {
            var sb = new StringBuilder();
            // Adds a fixed header and a separator line before the full report from
            // ExceptionToString.
            sb.Append("Detailed technical information follows: " + System.Environment.NewLine).Append("---" + System.Environment.NewLine).Append(ExceptionToString(ex));

            return sb.ToString();
        }

        /// <summary>
        /// Every level starts with its own system-information block, then recurses into
        /// InnerException before writing its own fields. For example, A wrapping B wrapping C
        /// gives: sysinfo, Inner[sysinfo, Inner[sysinfo, C], Outer B], Outer A. The innermost
        /// exception therefore comes first. A null exception yields only the system information.
        /// </summary>
        public string ExceptionToString(System.Exception ex)
        {
            var sb = new StringBuilder();
            sb.Append(SysInfoToString(false));

            if (ex != null)
            {
                //Nested / Aggregate exceptions
                if (ex.InnerException != null)
                {
                    sb.Append("(Inner Exception)").Append(System.Environment.NewLine).Append(ExceptionToString(ex.InnerException)).Append(System.Environment.NewLine).Append("(Outer Exception)").Append(System.Environment.NewLine);
                }

                sb.Append("Exception Source:      ");
                // Property getters such as Source can throw. appendWithExceptionHandling writes
                // the thrown message in their place, so the report keeps going.
                appendWithExceptionHandling(sb, () => ex.Source, true);

                sb.Append(System.Environment.NewLine).Append("Exception Type:        ");
                appendWithExceptionHandling(sb, () => ex.GetType().FullName, true);

                sb.Append(System.Environment.NewLine);

                try
                {
                    var extEx = ex as System.Runtime.InteropServices.ExternalException;
                    if (extEx != null)
                    {
                        // The code is written in decimal and in hex; for example 255 is written as
                        // "255 / FF".
                        sb.Append("Exception ErrorCode:   ").AppendFormat("{0} / {1}", extEx.ErrorCode, extEx.ErrorCode.ToString("X")).Append(System.Environment.NewLine);
                    }

                    // Adds Url and Status lines for WebExceptionEx. A failure anywhere in this
                    // block is swallowed, and a line that was partly written is left as it is.
                    var extWex = ex as WebExceptionEx;
                    if (extWex != null)
                    {
                        sb.Append("Url:                   ").Append(extWex.Url).Append(System.Environment.NewLine).Append("Status:                ").Append(((WebException)extWex).Status).Append(System.Environment.NewLine);
                    }
                }
                catch
                {
                }

                sb.Append("Exception Message:     ");
                appendWithExceptionHandling(sb, () => ex.Message, true);

                sb.Append(System.Environment.NewLine).Append("Exception Target Site: ");
                // TargetSite can be null, for example for some dynamic methods. The
                // null-conditional then appends nothing after the label.
                appendWithExceptionHandling(sb, () => ex.TargetSite?.Name, true);

                sb.Append(System.Environment.NewLine);

                appendWithExceptionHandling(sb, () => EnhancedStackTrace(ex), true);
                sb.Append(System.Environment.NewLine);
            }

            return sb.ToString();
        }

        public bool ExceptionToEventLog(System.Exception ex)
        {
            return ExceptionToEventLog(ExceptionToString(ex));
        }

        /// <summary>
        /// Uses the AppDomain friendly name as the event source and writes the text after a leading
        /// newline. Any failure, such as being unable to use that source, makes it return false
        /// instead of throwing.
        /// </summary>
        public bool ExceptionToEventLog(string ex)
        {
            try
            {
                EventLog.WriteEntry(AppDomain.CurrentDomain.FriendlyName, (System.Environment.NewLine + ex), EventLogEntryType.Error);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ExceptionToFile(System.Exception ex)
        {
            return ExceptionToFile(ExceptionToString(ex));
        }

        /// <summary>
        /// Appends the text and a blank line to LogFileName. It returns false rather than throwing
        /// when the file cannot be written.
        /// </summary>
        public bool ExceptionToFile(string ex)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(LogFileName, true))
                {
                    sw.Write(ex);
                    sw.WriteLine();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region "Private stuff"

        /// <summary>
        /// Looks up the parent process id and that process's executable path through Process
        /// helpers, and caches the result once it is non-null. A lookup that throws leaves the
        /// cache empty, so the next read tries again.
        /// </summary>
        private string ParentExePath
        {
            get
            {
                if (parentExePath == null)
                {
                    parentExePath = Process.GetProcessExePath(Process.GetParentProcessId((uint)System.Diagnostics.Process.GetCurrentProcess().Id, true, false, true, 3000d, true), false, true, 3000d, true);
                }
                return parentExePath;
            }
        }

        private string UserIdentity()
        {
            string strRes = null;
            try
            {
                strRes = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(strRes))
            {
                try
                {
                    strRes = Environment.UserDomainName + "\\" + Environment.UserName;
                }
                catch
                {
                }
            }

            return strRes ?? "";
        }

        /// <summary>
        /// Reads AppDomain data slots. Anonymized output uses only "Id"; otherwise it uses
        /// "UserName" and, optionally, "Email". A missing slot gives null, and the ToString on it
        /// throws inside the try. The caller then gets whatever was appended so far, for example a
        /// user name without an email.
        /// </summary>
        private string GetQuameLixUser(bool includeEmail, bool anonymize = true)
        {
            var sb = new StringBuilder();
            try
            {
                if (!anonymize) { 
                    sb.Append(AppDomain.CurrentDomain.GetData("UserName").ToString());

                    if (includeEmail)
                    {
                        sb.AppendFormat(" ({0})", AppDomain.CurrentDomain.GetData("Email").ToString());
                    }
                }
                else
                {
                    sb.Append(AppDomain.CurrentDomain.GetData("Id").ToString());
                }
            }
            catch
            {
            }

            return sb.ToString();
        }


        /// <summary>
        /// Uses the entry assembly, or the calling assembly when there is none. The choice is
        /// cached after the first read.
        /// </summary>
        private Assembly ParentAssembly
        {
            get
            {
                if (parentAssembly == null)
                {
                    if (Assembly.GetEntryAssembly() == null)
                    {
                        //This may apply to component libraries
                        parentAssembly = Assembly.GetCallingAssembly();
                    }
                    else
                    {
                        parentAssembly = Assembly.GetEntryAssembly();
                    }
                }

                return parentAssembly;
            }
        }

        /// <summary>
        /// Appends the result of content. If content throws, the exception's message is appended in
        /// its place, so one failing field does not stop the report.
        /// </summary>
        private void appendWithExceptionHandling(StringBuilder sb, Func<string> content, bool log)
        {
            try
            {
                sb.Append(content());
            }
            catch (System.Exception ex)
            {
                sb.Append(ex.Message);
            }
        }

        /// <summary>
        /// Every call in this class uses the default anonymize value of true. Machine name and
        /// current user are therefore left out, and paths are cut down as below.
        /// </summary>
        private string SysInfoToString(bool includeStackTrace, bool anonymize = true)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Date and Time:         ").Append(DateTimeOffset.Now).Append(Environment.NewLine);

            if (!anonymize) { 
                sb.Append("Machine Name:          ");
                appendWithExceptionHandling(sb, () => Environment.MachineName, true);

                sb.Append(Environment.NewLine).Append("Current User:          ").Append(UserIdentity()).Append(Environment.NewLine);
            }

            // In this report the user line comes from the "Id" data slot.
            sb.Append("QuameLix User:           ").Append(GetQuameLixUser(false, anonymize)).Append(Environment.NewLine).Append(Environment.NewLine).Append("Application Domain:    ");
            appendWithExceptionHandling(sb, () => AppDomain.CurrentDomain.FriendlyName, true);

            sb.Append(Environment.NewLine).Append("   Command Line:       ");
            if (anonymize)
            {
                // Cuts the command line to start at the friendly name and adds back a leading
                // quote. For example, "\"C:\Apps\Tool.exe\" -x" with name "Tool.exe" becomes
                // "\"Tool.exe\" -x". If the name is not found, IndexOf gives -1, Substring throws,
                // and the exception message is written instead.
                appendWithExceptionHandling(sb, () => { var cline = Environment.CommandLine; return "\"" + cline.Substring(cline.IndexOf(AppDomain.CurrentDomain.FriendlyName)); }, true);
            }
            else
            {
                appendWithExceptionHandling(sb, () => Environment.CommandLine, true);
            }

            sb.Append(Environment.NewLine).Append("   Parent Process:     ");
            if (anonymize)
            {
                // Keeps only the text after the last directory separator. With no separator, -1 +
                // 1 gives 0 and the whole path is kept. A null path throws, and the message is
                // written.
                appendWithExceptionHandling(sb, () => { var parentExe = ParentExePath; return parentExe.Substring(parentExe.LastIndexOf(Path.DirectorySeparatorChar) + 1); }, true);
            }
            else
            {
                appendWithExceptionHandling(sb, () => ParentExePath, true);
            }

            sb.Append(Environment.NewLine).Append("Assembly Codebase:     ");
            if (anonymize)
            {
                appendWithExceptionHandling(sb, () => { var assemblyCodeBase = ParentAssembly.CodeBase; return assemblyCodeBase.Substring(assemblyCodeBase.IndexOf(AppDomain.CurrentDomain.FriendlyName)); }, true);
            }
            else
            {
                appendWithExceptionHandling(sb, () => ParentAssembly.CodeBase, true);
            }

            sb.Append(Environment.NewLine).Append("Assembly Full Name:    ");
            appendWithExceptionHandling(sb, () => ParentAssembly.FullName, true);

            sb.Append(Environment.NewLine).Append("Assembly Version:      ");
            appendWithExceptionHandling(sb, () => ParentAssembly.GetName().Version.ToString(), true);

            sb.Append(Environment.NewLine).Append("Assembly Build Date:   ");
            // The "build date" is the last write time of the assembly file on disk.
            appendWithExceptionHandling(sb, () => new DateTimeOffset(File.GetLastWriteTime(ParentAssembly.Location)).ToString(), true);

            sb.Append(Environment.NewLine).Append(Environment.NewLine);

            if (includeStackTrace)
            {
                sb.Append(EnhancedStackTrace(null));
            }

            return sb.ToString();
        }

        /// <summary>
        /// With no exception, traces the current call stack and skips frames whose declaring type
        /// name contains "ExceptionManager". With an exception, it formats that exception's frames.
        /// When those frames are empty, it falls back to the exception's own StackTrace text.
        /// </summary>
        private string EnhancedStackTrace(System.Exception ex)
        {
            //If no exception was passed in, generate a stack trace based on the current application state
            if (ex == null)
            {
                var st = new StackTrace(true);
                return EnhancedStackTrace(st, "ExceptionManager");
            }
            else
            {
                var st = new StackTrace(ex, true);
                if (st.FrameCount > 0)
                {
                    return EnhancedStackTrace(st, "");
                }
                else
                {
                    //Sometimes, the Exception thrown for a load error for a WinControl does not contain a StackTrace
                    //In that case, we are just outputting the one in the exception. -- info from web
                    return new StringBuilder(System.Environment.NewLine).Append("---- Stack Trace ----").Append(System.Environment.NewLine).Append(ex.StackTrace).Append(System.Environment.NewLine).ToString();
                }
            }
        }

        /// <summary>
        /// Frames are listed from the most recent call outward. An empty skip name keeps every
        /// frame. In ExceptionToString this runs inside appendWithExceptionHandling, so a frame
        /// that throws while being formatted is replaced by the exception's message.
        /// </summary>
        private string EnhancedStackTrace(StackTrace st, string strSkipClassName)
        {

            var sb = new StringBuilder();

            sb.Append(Environment.NewLine).Append("---- Stack Trace ----").Append(Environment.NewLine);

            //We want to skip the classes of ExceptionManager itself...

            for (int i = 0; i < st.FrameCount; i++)
            {
                var sf = st.GetFrame(i);
                System.Reflection.MemberInfo thisMethod = sf.GetMethod();
                if (string.IsNullOrEmpty(strSkipClassName) || (thisMethod.DeclaringType.Name.IndexOf(strSkipClassName) == -1))
                {
                    sb.Append(StackFrameToString(sf));
                }
            }

            sb.Append(Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// Writes two lines per frame: "   Namespace.Type.Method(Int32 a, String b)", then a
        /// location line.
        /// </summary>
        private string StackFrameToString(StackFrame sf)
        {
            var sb = new StringBuilder();

            //Where-Exactly our Original Exception occured -- Method
            System.Reflection.MemberInfo method = sf.GetMethod();

            //Where-Exactly our Original Exception occured -- Line, Column
            sb.Append("   ").Append(method.DeclaringType.Namespace).Append(".").Append(method.DeclaringType.Name).Append(".").Append(method.Name).Append("(");

            var li = 0;
            foreach (var pInfo in sf.GetMethod().GetParameters())
            {
                // li counts parameters so that ", " goes before each parameter except the first.
                li++;
                if (li > 1)
                {
                    sb.Append(", ");
                }

                sb.Append(pInfo.ParameterType.Name).Append(" ").Append(pInfo.Name);
            }

            sb.Append(")").Append(Environment.NewLine).Append("       ");

            // File information exists only when symbols are available. Without them, the assembly
            // file name and native offset are used, padded to five digits, for example 42 becomes
            // "00042".
            if (string.IsNullOrEmpty(sf.GetFileName()) || sf.GetFileName().Length == 0)
            {
                sb.Append(Path.GetFileName(ParentAssembly.CodeBase)).Append(": N ").Append(string.Format("{0:#00000}", sf.GetNativeOffset()));
            }
            else
            {
                sb.Append(Path.GetFileName(sf.GetFileName())).Append(": line ").Append(string.Format("{0:#0000}", sf.GetFileLineNumber())).Append(", col ").Append(string.Format("{0:#00}", sf.GetFileColumnNumber()));

                // The IL offset part is omitted when the frame reports -1.
                if (sf.GetILOffset() != -1)
                {
                    sb.Append(", IL ").Append(string.Format("{0:#0000}", sf.GetILOffset()));
                }
            }

            sb.Append(Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Returns the string unchanged unless it is null or whitespace. In that case it returns a
        /// canned message with ContactInfo and system information, including the current stack
        /// trace.
        /// </summary>
        private string GetDefaultMoreDetailsVal(string moreDetailsStr)
        {
            if (string.IsNullOrWhiteSpace(moreDetailsStr))
            {
                var sb = new StringBuilder();
                sb.AppendFormat("No further information is available. If the problem persists, post a report including this crash log to {0}.", ContactInfo).Append(System.Environment.NewLine).Append(System.Environment.NewLine).Append("Basic technical information follows: " + System.Environment.NewLine).Append("---" + System.Environment.NewLine).Append(SysInfoToString(true));
                return sb.ToString();
            }
            else
            {
                return moreDetailsStr;
            }
        }
        #endregion
        #region "Sentry"

        /// <summary>
        /// Set by AddSentryHandler. The callbacks it installs read this static property when they
        /// run.
        /// </summary>
        public static RavenClient RavenClientInstance { get; internal set; }

        public void AddSentryHandler(string dsn = null, string environment = null, string release = null)
        {
            // A built-in DSN is used when none is passed.
            if(string.IsNullOrEmpty(dsn)) {
                dsn = "https://YOUR_SENTRY_KEY@sentry.io/YOUR_PROJECT_ID";
            }

            // The user factory is seeded with the anonymized "Id" slot value.
            SentryUserFactory sentryUserFactory = new SentryUserFactory(GetQuameLixUser(false, true));
            RavenClientInstance = new RavenClient(dsn, null, null, sentryUserFactory);

            if(string.IsNullOrEmpty(environment)) {
                // The default environment is the entry assembly's file name without its extension.
                environment = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().CodeBase);
            }
            RavenClientInstance.Environment = environment;
            
            if(string.IsNullOrEmpty(release)) {
                // Format "{1} {0}" puts the environment first; for example, environment "Tool" and
                // version "1.2.0" give "Tool 1.2.0".
                release = string.Format("{1} {0}", VersionUtil.GetAssemblyInformationalVersion(Assembly.GetEntryAssembly()), environment);
            }
            RavenClientInstance.Release = release;

            // Runs before each send. It clears the server and device names. When the packet has no
            // user id, it reads the "Id" slot again, so an id stored after setup is still
            // attached.
            RavenClientInstance.BeforeSend = (req) =>
            {
                JsonPacket packet = req.Packet;
                packet.ServerName = null;
                packet.Contexts.Device.Name = null;

                if(string.IsNullOrEmpty(packet.User.Id)) {
                    sentryUserFactory.UserID = GetQuameLixUser(false, true);
                    packet.User = sentryUserFactory.Create();
                }

                return req;
            };

            // Because CB2 is now set and is checked first, GenericExceptionHandler calls it and
            // not the string callback, unless CB2 is cleared later. The capture task is not
            // awaited, so the default dialog appears without waiting for the send.
            Instance.OnUnhandledExceptionCB2 = (ex, message) =>
            {
                RavenClientInstance.CaptureAsync(new SentryEvent(ex) { Message = message });
            };
            Instance.OnUnhandledExceptionStringCB = (ex) =>
            {
                RavenClientInstance.CaptureAsync(new SentryEvent(new SentryMessage(ex)));
            };
        }

        #endregion
    }
}
