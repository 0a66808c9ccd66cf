/*
 * Installs, uninstalls and hash-checks add-ins and .plg source plugins from the command line,
 * writing progress to the parent console or, when any argument is "ui", showing message boxes.
 * Main removes the debug-log switches and reads the -email, -name, -url, -md5 and -plugintype
 * options. It then dispatches on the first argument to install, uninstall, installswf,
 * uninstallswf, getfilehash, setpermissions or import. The install paths first try a local
 * repository copy through CheckRepos, and otherwise download through WebClientWrapper, whose
 * completion handlers run the zip installers that extract, hash-check, replace and copy files.
 * Failures are recorded in the shared static _exitCode, and a changed add-in sets _hasUpdates;
 * Main turns these into the process exit code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using QuameLix.CommonUtils;

using BriviRa.Quamelix.AddinFramework;
using BriviRa.Quamelix.AddinFramework.Classes;
using Process = System.Diagnostics.Process;

namespace InstUtil
{
    /// <summary>
    /// All state is static and lasts for one run, so Main must parse the options before any
    /// installer reads _useNewSourcePluginLocation, _pluginType or _console.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// When true, each source plugin lives in its own subfolder, named after it, under the
        /// plugin and repository folders. "-usenewsrcplgloc:0" switches to a flat layout where the
        /// .plg files sit directly in those folders.
        /// </summary>
        private static bool _useNewSourcePluginLocation = true;
        /// <summary>
        /// InstUtil process is running either in console or user interface mode
        /// </summary>
        private static bool _console = true;
        internal static bool IsMaintenanceMode = false;
        /// <summary>
        /// These hold the values of the -email:, -url:, -name: and -md5: options, and each stays
        /// null when its option is absent.
        /// </summary>
        private static string _email;
        private static string _url;
        private static string _name;
        private static string _md5;
        /// <summary>
        /// Set by the devdebug argument and passed on to CoreAddinManager and the control library
        /// while the options are parsed.
        /// </summary>
        internal static bool _devDebug;
        /// <summary>
        /// Used by installswf with explicit paths and by uninstallswf to choose between the normal
        /// plugin folders and the extension folders.
        /// </summary>
        private static PluginTypes _pluginType = PluginTypes.Normal;
        /// <summary>
        /// Main returns this code. The specific code set just before an exception is kept, and the
        /// catch in Main only replaces NoError with Unknown.
        /// </summary>
        private static ExitCodes _exitCode = ExitCodes.NoError;
        /// <summary>
        /// The add-in installer sets this when an existing add-in's file version or hash differs
        /// from the newly copied one. Main then returns 2 instead of _exitCode.
        /// </summary>
        private static bool _hasUpdates;
        #region inner
        /// <summary>
        /// Passing -1 to AttachConsole attaches to the parent process's console, so output from
        /// this Windows Forms executable reaches the shell that launched it.
        /// </summary>
        private const int ATTACH_PARENT_PROCESS = -1;
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AttachConsole", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// Detaches from that console; Main calls it in its finally block.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FreeConsole", SetLastError = true)]
        static extern bool FreeConsole();
        #endregion

        /// <summary>
        /// A single-threaded apartment is required for the Clipboard call in getfilehash and for
        /// the message boxes.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Check if host argument is set
            _console = !Array.Exists(args, s => s.Equals("ui", StringComparison.OrdinalIgnoreCase));

            // In console mode output goes to the parent's console. In ui mode no console is
            // attached and messages use MessageBox instead.
            if (_console)
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
            }

            // Store login parameters before passing it to AddInManager
            StaticClass.LoginParams = args;

            {
                // LoginParams above receives the untouched array, while the rest of Main works on
                // a copy without the debug-log switches. Each switch matches alone or followed by
                // a colon and a value, ignoring case: "WriteToDebugViewFile" and
                // "debuglogfilefullpath:C:\log.txt" are removed, but "writetodebugviewfilex" is
                // not. The array is replaced only when something was removed, and the positional
                // indexes below then count the remaining arguments.
                var removeArgs = new List<string> {"writetodebugviewfile", "debuglogfilefullpath"};
                var lArgs = new List<string>(args);
                if (0 < lArgs.RemoveAll(delegate(string i){ return removeArgs.FindIndex(s=>Regex.IsMatch(i, $"^{s}((:.+)|$)", RegexOptions.IgnoreCase))>-1;}))
                    args = lArgs.ToArray();
            }

            // Options are recognised anywhere in the list but are not removed, so args.Length and
            // the positional checks below count them too. In console mode each argument is echoed.
            foreach (string s in args)
            {
                if (_console)
                {
                    Console.WriteLine(s);
                }

                if (s.StartsWith("-email:", StringComparison.OrdinalIgnoreCase))
                {
                    _email = s.Split(':')[1];
                }
                else if (s.StartsWith("-name:", StringComparison.OrdinalIgnoreCase))
                {
                    _name = s.Split(':')[1];
                }
                else if (Regex.IsMatch(s, @"^(-url:)?(https?|ftp):.+?\.zip$", RegexOptions.IgnoreCase))
                {
                    _url = Regex.Replace(s, @"^-url:", "", RegexOptions.IgnoreCase);
                }
                else if (s.StartsWith("-md5:", StringComparison.OrdinalIgnoreCase))
                {
                    _md5 = s.Split(':')[1];
                }
                else if (s.Equals("devdebug", StringComparison.InvariantCultureIgnoreCase))
                {
                    _devDebug = true;
                    // Both flags are set as soon as devdebug is seen, so they are in effect before
                    // any command runs.
                    CoreAddinManager.devDebug = _devDebug;
                    QuameLix.ControlLibrary.Utils.SetDevDebug(_devDebug);
                }
                else if (s.StartsWith("-usenewsrcplgloc:", StringComparison.OrdinalIgnoreCase))
                {
                    // Any value except exactly "0" keeps the subfolder layout, so
                    // "-usenewsrcplgloc:1" and "-usenewsrcplgloc:no" both mean true.
                    _useNewSourcePluginLocation = s.Split(':')[1] != "0";
                }
                else if (s.StartsWith("-plugintype:", StringComparison.OrdinalIgnoreCase))
                {
                    // The parse ignores case. An unrecognised name makes TryParse set _pluginType
                    // to the enum's default value rather than leave it unchanged.
                    Enum.TryParse(s.Split(':')[1], true, out _pluginType);
                }
            }

            try
            {
                // Throw exception if no arguments
                if (args.Length == 0)
                {
                    _exitCode = ExitCodes.ArgumentError;
                    throw new ArgumentException("No arguments specified");
                }

                // Throw exception if argument less than 2
                if (args.Length < 2)
                {
                    // Every command reads args[1], so at least two arguments are required; option
                    // arguments count toward this.
                    _exitCode = ExitCodes.ArgumentError;
                    throw new ArgumentException("Unexpected argument count.");
                }

                // Throw exception if -email is not specified
                if (string.IsNullOrEmpty(_email))
                {
                    // The e-mail lookup is skipped for getfilehash without a URL, for
                    // setpermissions, and for any call whose second argument is "appdata".
                    // Otherwise a missing -email option falls back to GetEmail.Get on the app-data
                    // folder, and the run fails only if that also yields nothing.
                    if (!args[0].Equals("getfilehash", StringComparison.OrdinalIgnoreCase) || !string.IsNullOrEmpty(_url))
                    {
                        if (!args[0].Equals("setpermissions", StringComparison.OrdinalIgnoreCase) && !args[1].Equals("appdata", StringComparison.OrdinalIgnoreCase))
                        {
                            _email = GetEmail.Get(Utils.AppDataPath);
                            if (string.IsNullOrEmpty(_email))
                            {
                                _exitCode = ExitCodes.ArgumentError;
                                throw new ArgumentException("\"-email:<email>\" argument is required.");
                            }
                        }
                    }
                }

                // Shared with Utils so its routines know the user and whether to write to the
                // console.
                Utils.Email = _email;
                Utils.Console = _console;

                if (args[0].Equals("install", StringComparison.OrdinalIgnoreCase))
                {
                    // Installing broadcast plugin from URL
                    if (_url != null && Regex.IsMatch(_url, @"https?://", RegexOptions.IgnoreCase))
                    {
                        // An http or https URL requires the -name option, and the add-in is then
                        // installed from that download. If _email is empty, which the check above
                        // allows only when args[1] is "appdata", this branch does nothing. An ftp
                        // URL does not take this branch and falls through to the positional forms
                        // below.
                        if (!string.IsNullOrEmpty(_email))
                        {
                            if (string.IsNullOrEmpty(_name))
                            {
                                _exitCode = ExitCodes.ArgumentError;
                                throw new ArgumentException("\"-name:<plugin name>\" argument is required.");
                            }
                            else
                            {
                                InstallAddinFromUrl(_name, _url, _md5);
                            }
                        }
                    }
                    else if (args.Length >= 2 && args[1].EndsWith("xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Handles the form "install <list>.xml", where the file holds an
                        // AddinLibraryList and each entry is installed from the repository or
                        // downloaded in turn.
                        InstallAddin(args[1]);
                    }
                    else if (args.Length >= 4)
                    {
                        // Handles the positional form "install <name> <zip> <md5>".
                        InstallAddin(args[1], args[2], args[3]);
                    }
                    else
                    {
                        _exitCode = ExitCodes.ArgumentError;
                        throw new ArgumentException("Unexpected argument count.");
                    }
                }
                else if (args[0].Equals("uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    // The named add-in's files are renamed rather than deleted; see
                    // UninstallAddin.
                    UninstallAddin(args[1]);
                }
                else if (args[0].Equals("installswf", StringComparison.OrdinalIgnoreCase))
                {
                    // serialized xml installer
                    if (args.Length >= 4 && args[1].EndsWith("xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Needs at least four arguments even though only args[1] is read, for
                        // example "installswf list.xml -email:x -name:y". With fewer arguments the
                        // command ends in an argument error.
                        InstallSwfPlugin(args[1]);
                    }
                    else if (args.Length >= 5)
                    {
                        // With five or more arguments, args[1] to args[3] are the name, zip path
                        // and hash, and the type comes from -plugintype. The repository copy is
                        // not skipped.
                        InstallSwfPlugin(args[1], args[2], args[3], false, _pluginType);
                    }
                    else
                    {
                        _exitCode = ExitCodes.ArgumentError;
                        throw new ArgumentException("Unexpected argument count.");
                    }
                }
                else if (args[0].Equals("uninstallswf", StringComparison.OrdinalIgnoreCase))
                {
                    // Removes the installed .plg for the type given by -plugintype, which is
                    // Normal when the option is absent.
                    UninstallSwfPlugin(args[1], _pluginType);
                }
                else if (args[0].Equals("getfilehash", StringComparison.OrdinalIgnoreCase))
                {
                    // A missing file is reported through the active channel and then thrown as
                    // FileNotFoundException. Main reports it again and keeps InstallFileNotFound
                    // as the exit code.
                    if (!File.Exists(args[1]))
                    {
                        if (_console)
                        {
                            Console.WriteLine("{0} does not exist.", args[1]);
                        }
                        else
                        {
                            MessageBox.Show(string.Format("{0} does not exist.", args[1]),
                                "File does not exist", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        _exitCode = ExitCodes.InstallFileNotFound;
                        throw new FileNotFoundException(null, args[1]);
                    }
                    else
                    {
                        string hashValue = GetFileHash(args[1]);
                        Utils.WriteToDebugView("Hash value for " + args[1] + ": " + hashValue);
                        // The hash is also put on the clipboard and kept there after exit (second
                        // argument true), with up to 3 attempts 200 ms apart if the clipboard is
                        // busy.
                        Clipboard.SetDataObject(hashValue, true, 3, 200);

                        if (_console)
                        {
                            Console.WriteLine("Hash value for "+args[1]+": "+hashValue);
                        }
                        else
                        {
                            MessageBox.Show(hashValue, "Hash value for " + args[1]);
                        }
                    }
                }
                else if (args[0].Equals("setpermissions", StringComparison.OrdinalIgnoreCase))
                {
                    // setpermissions:{appdata|appdataroot}
                    string[] aArgs = args[1].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    // args[1] is a '|'-separated list such as "appdata|broadcastplugin|D:\Data".
                    // Empty entries are dropped, so "||" does nothing.
                    if (aArgs.Length > 0)
                    {
                        string userName = null;
                        // The current Windows account name also gets an explicit grant. If the
                        // name cannot be read, that grant is left out and the other commands still
                        // run.
                        try
                        {
                            using (var windowsIdentity = WindowsIdentity.GetCurrent())
                            {
                                if(windowsIdentity!=null)
                                    userName = windowsIdentity.Name;
                            }
                        }
                        catch {}
                        
                        foreach (string s in aArgs)
                        {
                            string sPath = s;
                            // Keywords map to known folders; "appdatatemp" is the Temp folder
                            // under AppDataRoot. Any other entry is used as a literal path only
                            // when that directory exists; otherwise it becomes empty and is only
                            // logged.
                            if (sPath.Equals("appdatasml", StringComparison.OrdinalIgnoreCase))
                            {
                                sPath = Utils.AppDataSmlPath;
                            }
                            else if (sPath.Equals("appdata", StringComparison.OrdinalIgnoreCase))
                            {
                                sPath = Utils.AppDataPath;
                            }
                            else if (sPath.Equals("appdatatemp", StringComparison.OrdinalIgnoreCase))
                            {
                                sPath = Path.Combine(Utils.AppDataRoot, "Temp");
                            }
                            else if (sPath.Equals("broadcastplugin", StringComparison.OrdinalIgnoreCase))
                            {
                                sPath = Utils.BroadcastPluginsPath;
                            }
                            else if (!new DirectoryInfo(sPath).Exists)
                            {
                                sPath = "";
                            }

                            if (string.IsNullOrEmpty(sPath))
                            {
                                Utils.WriteToDebugView("No folder to set permission to");
                            }
                            else
                            {
                                Utils.WriteToDebugView("Setting permissions to "+sPath+ " tree.");
                                StringBuilder aParamsTree = new StringBuilder();
                                // The commands are joined with cmd's '&', so each runs even if the
                                // previous one fails. In order they take ownership recursively,
                                // answering yes to prompts; reset the ACLs across the tree (/t),
                                // continuing on errors (/c); grant Users full control inherited by
                                // files and subfolders; optionally grant the current user; and
                                // finally make Users the owner.
                                aParamsTree.AppendFormat("takeown /f \"{0}\" /r /d y", sPath);
                                aParamsTree.AppendFormat(" &icacls \"{0}\" /t /c /reset", sPath);
                                aParamsTree.AppendFormat(" &icacls \"{0}\" /t /c /grant Users:(OI)(CI)F", sPath);
                                if (userName != null)
                                {
                                    // Quotes are stripped from the account name so it cannot end
                                    // the quoted argument early. In this format string {1} is the
                                    // path and {0} is the user.
                                    aParamsTree.AppendFormat(" &icacls \"{1}\" /t /c /grant \"{0}:(OI)(CI)F\"",
                                        userName.Replace("\"", ""), sPath);
                                }

                                aParamsTree.AppendFormat(" &icacls \"{0}\" /t /c /setowner Users", sPath);

                                // Specify start up info
                                Process aProcess = new Process();
                                // Output and error lines are only logged. The cmd exit code is not
                                // examined, so a failed icacls does not change _exitCode.
                                void onErrorDataReceived(object sender, DataReceivedEventArgs e)
                                {
                                    var p = sender as Process;
                                    var n = p == null ? null : p.ProcessName;
                                    Utils.WriteToDebugView($"{n} error: {e.Data}");
                                }
                                void onOutputDataReceived(object sender, DataReceivedEventArgs e)
                                {
                                    var p = sender as Process;
                                    var n = p == null ? null : p.ProcessName;
                                    Utils.WriteToDebugView($"{n} output: {e.Data}");
                                }
                                aProcess.ErrorDataReceived += onErrorDataReceived;
                                aProcess.OutputDataReceived += onOutputDataReceived;
                                try
                                {
                                    aProcess.StartInfo = new ProcessStartInfo
                                    {
                                        FileName = "cmd",
                                        Arguments = "/c " + aParamsTree,
                                        UseShellExecute = false,
                                        RedirectStandardError = true,
                                        RedirectStandardOutput = true,
                                        CreateNoWindow = true,
                                    };
                                    aProcess.Start();

                                    // The asynchronous reads must start after Start, and they are
                                    // what raise the two handlers. If the redirected streams were
                                    // left unread, the child process could block on a full pipe.
                                    aProcess.BeginOutputReadLine();
                                    aProcess.BeginErrorReadLine();
                                    // Waiting here makes one folder's commands finish before the
                                    // next folder's commands start.
                                    if (!aProcess.HasExited)
                                        aProcess.WaitForExit();
                                }
                                catch (Exception ex)
                                {
                                    // A failure to start or run cmd is only logged, and the loop
                                    // moves on to the next folder.
                                    Utils.WriteToDebugView(ex.ToString());
                                }
                                finally
                                {
                                    // The handlers are detached before the process object is
                                    // released. The Done line is logged even after a failure.
                                    aProcess.ErrorDataReceived -= onErrorDataReceived;
                                    aProcess.OutputDataReceived -= onOutputDataReceived;
                                    aProcess.Close();
                                    aProcess.Dispose();
                                    Utils.WriteToDebugView("Setting permissions to "+sPath+ " tree. Done.");
                                }
                            }
                        }
                    }
                }

                // Import from old broadcast plugin folder
                else if (args[0].Equals("import", StringComparison.OrdinalIgnoreCase) && args.Length >= 2)
                {
                    // The import copies plugins from the folder in args[1] through Utils and
                    // returns a combination of ImportBroadcastPluginsResult bit flags.
                    int aImportResult = Utils.ImportBroadcastPluginsFromOldLocation(args[1], _email, _console);
                    // ShouldInstallMissingPlugins is set only when the ImportedFromOldLocation bit
                    // is set and the UserBasePathWasMissing bit is clear. Any other combination
                    // leaves NoError.
                    if ((aImportResult & (int)Utils.ImportBroadcastPluginsResult.ImportedFromOldLocation) == (int)Utils.ImportBroadcastPluginsResult.ImportedFromOldLocation &&
                        (aImportResult & (int)Utils.ImportBroadcastPluginsResult.UserBasePathWasMissing) == 0)
                    {
                        _exitCode = ExitCodes.ShouldInstallMissingPlugins;
                    }
                }
                else
                {
                    // Any unrecognised command ends here as an argument error.
                    _exitCode = ExitCodes.ArgumentError;
                    throw new ArgumentException("Unexpected argument");
                }
            }
            catch (Exception ex)
            {
                // Every exception from the commands lands here, including those thrown
                // deliberately above after setting a specific code. The message includes the full
                // exception text.
                if (_console)
                {
                    Console.WriteLine("{0} failed: {1}", Application.ProductName, ex);
                }
                else
                {
                    MessageBox.Show(string.Format("{0} failed: {1}", Application.ProductName, ex), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                Utils.WriteToDebugView(string.Format("{0} failed: {1}", Application.ProductName, ex));
                // This keeps the more specific code that was set before the throw.
                if (_exitCode == ExitCodes.NoError)
                {
                    _exitCode = ExitCodes.Unknown;
                }
            }
            finally
            {
                // Runs whether or not a console was attached.
                FreeConsole();
            }

            // A detected add-in update takes precedence over _exitCode, even when a later step
            // failed.
            if (_hasUpdates)
            {
                return 2;
            }

            return (int)_exitCode;
        }

        private static void InstallAddinFromUrl(string name, string url, string md5Hash)
        {
            var al = new AddinLibrary { DownloadUrl = url, Name = name, MD5Hash = md5Hash };
            if (CheckRepos(al)) return;

            var wcw = new WebClientWrapper();
            wcw.DownloadCompleted += wcw_DownloadCompleted;
            wcw.DownloadError += wcw_DownloadError;
            Utils.WriteToDebugView(string.Format("Downloading {0}", al.DownloadUrl));
            if (_console)
            {
                Console.WriteLine(@"Downloading {0}", al.DownloadUrl);
            }
            wcw.Download(al.DownloadUrl, Path.Combine(Path.GetTempPath(), Path.GetFileName(al.DownloadUrl)), al);
            wcw.Dispose();
        }

        /// <summary>
        /// Installs a source plugin. The hash is checked against the zip file itself, unlike the
        /// add-in installer, which hashes the extracted dll, and a mismatching zip is deleted
        /// before the exception. The zip is then extracted beside itself, the old plugin is
        /// removed, and only &lt;name&gt;.plg is copied into the plugin folder and, unless
        /// skipCopyToRepository is set, into the repository folder.
        /// </summary>
        private static void InstallSwfPlugin(string name, string zipFilePath, string md5Hash,
            bool skipCopyToRepository = false, PluginTypes pluginType = PluginTypes.Normal)
        {
            var zFi = new FileInfo(zipFilePath);

            // Throw exception if source doesn't exist
            if (!zFi.Exists)
            {
                _exitCode = ExitCodes.InstallFileNotFound;
                throw new FileNotFoundException(zipFilePath + " does not exist.");
            }

            // Perform hash checking
            if (!HashMatched(zipFilePath, md5Hash))
            {
                zFi.Delete();
                _exitCode = ExitCodes.InstallHashCheckFailed;
                throw new Exception(zipFilePath + " failed hash check. File may have been altered.");
            }

            Utils.WriteToDebugView("Installing " + name + "...");
            if (_console)
            {
                Console.WriteLine("Installing " + name + "...");
            }

            // Extraction comes before uninstalling, so a zip that fails to extract throws while
            // the old plugin is still in place.
            string zipExtractPath = ExtractZip(name, zipFilePath);

            // The existing plugin is removed before copying. If copying then fails, it is removed
            // again, which leaves no plugin installed.
            UninstallSwfPlugin(name, pluginType);

            string pluginDir;
            try
            {
                // Reads the version only for the log. A missing or unreadable .plg is ignored here
                // and handled by the copy loop, which skips absent files.
                var plgFile = Path.Combine(zipExtractPath, name + ".plg");
                var plgConfig = SourceConfig.LoadConfig(plgFile);
                Utils.WriteToDebugView("Installing " + name + " " + plgConfig.Version + "...");
            }
            catch {}

            var reposPath = (string)null;
            var foundFiles = Directory.GetFiles(zipExtractPath, name + ".*", SearchOption.TopDirectoryOnly);
            // For example, with name "Foo", Normal type and the subfolder layout the target is
            // PlgPluginsPath\Foo\Foo.plg; with the flat layout it is PlgPluginsPath\Foo.plg. Any
            // type other than Normal uses the extension folders.
            pluginDir = pluginType == PluginTypes.Normal ? Utils.PlgPluginsPath : Utils.ExtensionsPath;
            if (_useNewSourcePluginLocation)
            {
                pluginDir = Path.Combine(pluginDir, name);
            }

            // Only the .plg file is installed; other extracted files are discarded along with the
            // extraction folder.
            var installFiles = new[] { name + ".plg" };

            try
            {
                Utils.WriteToDebugView("Copying files...");
                if (_console)
                {
                    Console.WriteLine("Copying files...");
                }

                if (!skipCopyToRepository)
                {
                    // The repository folder follows the same type and layout rules as pluginDir.
                    var reposDir = pluginType == PluginTypes.Normal ? Utils.PlgRepositoryPath : Utils.ExtRepositoryPath;
                    reposPath = _useNewSourcePluginLocation ? Path.Combine(reposDir, name) : reposDir;
                }

                for (int i = 0, _ = installFiles.Length; i < _; i++)
                {
                    var installFile = installFiles[i];
                    var extractedFile = new FileInfo(Path.Combine(zipExtractPath, installFile));
                    var destFile = Path.Combine(pluginDir, installFile);
                    // A missing extracted file is skipped without error, so a zip without
                    // <name>.plg installs nothing yet still reports Done.
                    if (extractedFile.Exists)
                    {
                        CreateDirectory(Path.GetDirectoryName(destFile));
                        extractedFile.CopyTo(destFile, true);

                        if (!skipCopyToRepository)
                        {
                            // Repository copy failures are swallowed so they never fail the
                            // install itself.
                            try
                            {
                                var reposFile = Path.Combine(reposPath, _useNewSourcePluginLocation ? extractedFile.Name : null);
                                CreateDirectory(Path.GetDirectoryName(reposFile));
                                extractedFile.CopyTo(reposFile, true);
                            }
                            catch {}
                        }
                    }
                }

                Utils.WriteToDebugView("Copying files... Done.");
                if (_console)
                {
                    Console.WriteLine("Copying files... Done.");
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: the code becomes InstallFailed, the partial install is
                // removed, and the method still logs Done.
                _exitCode = ExitCodes.InstallFailed;
                Utils.WriteToDebugView(ex.ToString());
                if (_console)
                {
                    Console.WriteLine(ex.ToString());
                }

                // If something goes wrong, delete the folder
                UninstallSwfPlugin(name, pluginType);
            }
            finally
            {
                try
                {
                    // The temporary extraction folder is removed whether or not installation
                    // succeeded, while the zip file itself is left in place.
                    Directory.Delete(zipExtractPath, true);
                }
                catch {}
            }

            Utils.WriteToDebugView("Installing " + name + "... Done.");
            if (_console)
            {
                Console.WriteLine("Installing " + name + "... Done.");
            }
        }

        /// <summary>
        /// Reads a serialized List&lt;Plugin&gt; and downloads the zip of each entry that could not
        /// be installed from the repository into the temp folder. wcw_SwfDownloadCompleted installs
        /// each one with the entry's own plugin type rather than -plugintype, and a single wrapper
        /// serves all entries and is disposed after the loop.
        /// </summary>
        private static void InstallSwfPlugin(string xmlFile)
        {
            var pluginList = Serializer.DeserializeObject<List<Plugin>>(File.ReadAllText(xmlFile));

            var wcw = new WebClientWrapper();
            wcw.DownloadCompleted += wcw_SwfDownloadCompleted;
            wcw.DownloadError += wcw_DownloadError;

            for (int i = 0, _ = pluginList.Count; i < _; i++)
            {
                var plg = pluginList[i];
                if (CheckRepos(plg)) continue;

                Utils.WriteToDebugView(string.Format("Downloading {0}", plg.DownloadUrl));
                if (_console)
                {
                    Console.WriteLine(@"Downloading {0}", plg.DownloadUrl);
                }
                wcw.Download(plg.DownloadUrl, Path.Combine(Path.GetTempPath(), Path.GetFileName(plg.DownloadUrl)), plg);
            }

            wcw.Dispose();
        }

        /// <summary>
        /// Creates the folder, including any missing parents, only when it is absent.
        /// </summary>
        private static void CreateDirectory(string directoryName)
        {
            var directory = new DirectoryInfo(directoryName);
            if (!directory.Exists) directory.Create();
        }

        /// <summary>
        /// Removes an installed source plugin from the folder for its type. A type other than
        /// Normal or Extension matches no folder, so nothing is removed, and missing files or
        /// folders are not errors.
        /// </summary>
        private static void UninstallSwfPlugin(string name, PluginTypes pluginType)
        {
            Utils.WriteToDebugView("Uninstalling " + name + "...");
            if (_console)
            {
                Console.WriteLine("Uninstalling " + name + "...");
            }

            var directoryPaths = new Dictionary<string, string>();
            if (pluginType == PluginTypes.Normal)
                directoryPaths[Utils.PlgPluginsPath] = "plg";
            else if (pluginType == PluginTypes.Extension)
            {
                directoryPaths[Utils.ExtensionsPath] = "plg";
            }

            foreach (var d in directoryPaths)
            {
                var dirUninstallPaths = d.Key;
                if (_useNewSourcePluginLocation)
                {
                    dirUninstallPaths = Path.Combine(dirUninstallPaths, name);
                    // In the subfolder layout the whole <folder>\<name> tree is deleted
                    // recursively.
                    if (Directory.Exists(dirUninstallPaths)) Directory.Delete(dirUninstallPaths, true);
                }
                else
                {
                    var filesToUninstall = new[] { name + ".plg" };
                    foreach (var fileName in filesToUninstall)
                    {
                        var filepath = Path.Combine(dirUninstallPaths, fileName);
                        var fi = new FileInfo(filepath);
                        if (fi.Exists) fi.Delete();
                        var dirname = Path.GetDirectoryName(filepath);
                        // In the flat layout the file's folder equals the plugin folder unless
                        // name contains a path separator. For "sub\Foo" the file is
                        // <folder>\sub\Foo.plg and the emptied sub folder is removed. A non-empty
                        // folder is left because the delete is non-recursive and its failure is
                        // ignored.
                        if (!dirname.Equals(dirUninstallPaths, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                Directory.Delete(dirname);
                            }
                            catch { }
                        }
                    }
                }
            }

            Utils.WriteToDebugView("Uninstalling " + name + "... Done.");
            if (_console)
            {
                Console.WriteLine("Uninstalling " + name + "... Done.");
            }
        }

        /// <summary>
        /// Every hash check in this class goes through this method, which delegates to the
        /// framework's GetFileHash; HashMatched compares its result with the expected string.
        /// </summary>
        public static string GetFileHash(string filePath)
        {
            return BriviRa.Quamelix.AddinFramework.Utils.GetFileHash(filePath);
        }

        /// <summary>
        /// Get MD5 Hash value of a file encoded in Base64String format
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetFileHashAsBase64String(string filePath)
        {
            // Returns null for a missing file instead of throwing. Otherwise it returns the MD5
            // digest as Base64, which is 24 characters for the 16-byte digest.
            if (!File.Exists(filePath))
                return null;

            string hashAsBase64String;
            var md5 = new MD5CryptoServiceProvider();
            using (var fs = File.OpenRead(filePath))
            {
                byte[] hashValue = md5.ComputeHash(fs);
                fs.Close();
                hashAsBase64String = Convert.ToBase64String(hashValue);
            }

            return hashAsBase64String;
        }

        /// <summary>
        /// Renames every file under &lt;BroadcastPluginsPath&gt;\&lt;name&gt;, including
        /// subfolders, by appending ".uninstalled-" and a yyyy-MM-dd_HHmmssfff timestamp; folders
        /// stay and no file is deleted. A missing BroadcastPluginsPath throws
        /// DirectoryNotFoundException, which InstallAddin and InstallFromRepos catch and ignore. A
        /// missing add-in folder is not an error.
        /// </summary>
        private static void UninstallAddin(string addinName)
        {
            Utils.WriteToDebugView("Uninstalling " + addinName + "...");
            if (_console)
            {
                Console.WriteLine("Uninstalling " + addinName + "...");
            }

            string broadcastPluginsPath = Utils.BroadcastPluginsPath;
            var broadcastPlugins = new DirectoryInfo(broadcastPluginsPath);

            // Throw exception if source doesn't exist
            if (!broadcastPlugins.Exists)
            {
                _exitCode = ExitCodes.UninstallFailed;
                throw new DirectoryNotFoundException(broadcastPluginsPath + " does not exist.");
            }

            broadcastPlugins = new DirectoryInfo(Path.Combine(broadcastPluginsPath, addinName));
            if (broadcastPlugins.Exists)
            {
                foreach (FileInfo fi in broadcastPlugins.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    if (_console)
                    {
                        Console.WriteLine(fi);
                    }
                    // The extension of "Foo.dll.uninstalled-<stamp>" is ".uninstalled-<stamp>", so
                    // files renamed on an earlier run are skipped instead of gaining a second
                    // suffix.
                    if (!fi.Extension.StartsWith(".uninstalled", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            fi.MoveTo(fi.FullName + ".uninstalled-" +
                                      DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff", CultureInfo.InvariantCulture));
                        }
                        catch
                        {
                            // A rename failure, such as a locked dll, logs the file and aborts the
                            // whole uninstall; files already renamed stay renamed.
                            Utils.WriteToDebugView(fi.Name);
                            if (_console)
                            {
                                Console.WriteLine(fi.Name);
                            }
                            throw;
                        }
                    }
                }
            }

            Utils.WriteToDebugView("Uninstalling " + addinName + "... Done.");
            if (_console)
            {
                Console.WriteLine("Uninstalling " + addinName + "... Done.");
            }
        }

        /// <summary>
        /// Follows the same flow as the installswf list, but for add-ins: entries come from an
        /// AddinLibraryList and downloads complete through wcw_DownloadCompleted.
        /// </summary>
        private static void InstallAddin(string xmlFile)
        {
            var addinLibraryList =
                Serializer.DeserializeObject<AddinLibraryList>(File.ReadAllText(xmlFile));

            var wcw = new WebClientWrapper();
            wcw.DownloadCompleted += wcw_DownloadCompleted;
            wcw.DownloadError += wcw_DownloadError;

            for (int i = 0, _ = addinLibraryList.Count; i < _; i++)
            {
                var al = addinLibraryList[i];
                if (CheckRepos(al)) continue;
                
                Utils.WriteToDebugView(string.Format("Downloading {0}", al.DownloadUrl));
                if (_console)
                {
                    Console.WriteLine(@"Downloading {0}", al.DownloadUrl);
                }
                wcw.Download(al.DownloadUrl, Path.Combine(Path.GetTempPath(), Path.GetFileName(al.DownloadUrl)), al);
            }

            wcw.Dispose();
        }

        /// <summary>
        /// A failed download marks the run InstallFailed but does not stop the remaining downloads
        /// in a list.
        /// </summary>
        private static void wcw_DownloadError(object sender, AsyncCompletedEventArgs e)
        {
            _exitCode = ExitCodes.InstallFailed;
            BriviRa.Quamelix.AddinFramework.Utils.LogException(e.Error);
            Utils.WriteToDebugView(string.Format("Download failed.\r{0}", e.Error));
            if (_console)
            {
                Console.WriteLine("Download failed.\r{0}", e.Error);
            }
        }

        private static void wcw_DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // UserState is the AddinLibrary passed as the third argument to Download, and FilePath
            // is the local temp file it was saved to.
            var al = (AddinLibrary)e.UserState;
            var filename = ((WebClientWrapper)sender).FilePath;
            InstallAddin(al.Name, filename, al.MD5Hash);
        }

        private static void wcw_SwfDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var plg = (Plugin)e.UserState;
            var filename = ((WebClientWrapper)sender).FilePath;

            // Uses the entry's own plugin type. skipCopyToRepository stays false, so a downloaded
            // plugin is also stored in the repository.
            InstallSwfPlugin(plg.Name, filename, plg.MD5Hash, pluginType: plg.PluginType);

        }

        private static bool CheckRepos(AddinLibrary al)
        {
            // Starts true so that, once _reposDirs is cached, later calls go straight to the
            // search; only the first call can return early for an empty repository.
            bool reposContainsAddin = true;
            if (_reposDirs == null)
            {
                try
                {
                    var repDir = new DirectoryInfo(Utils.PluginRepositoryPath);
                    if (!repDir.Exists) repDir.Create();
                    _reposDirs = repDir.GetDirectories("*");
                    reposContainsAddin = _reposDirs.Length != 0;
                }
                catch
                {
                    reposContainsAddin = false;
                }
            }

            if (!reposContainsAddin) return false;

            reposContainsAddin = false;
            Utils.WriteToDebugView("Checking repository for " + al.Name + "...");
            if (_console)
            {
                Console.WriteLine("Checking repository for " + al.Name + "...");
            }
            foreach (var di in _reposDirs)
            {
                if (CoreAddinManager.IsServiceNameMatch(di.Name, Path.GetFileNameWithoutExtension(al.DownloadUrl)))
                {
                    string fii;
                    try
                    {
                        var fis = di.GetFiles(di.Name + ".dll");
                        fii = fis.Length == 0 ? null : fis[0].FullName;
                        reposContainsAddin = !string.IsNullOrEmpty(fii);
                    }
                    catch
                    {
                        reposContainsAddin = false;
                        break;
                    }

                    // Only the first matching folder is considered. A wrong hash or a failed file
                    // lookup returns false instead of trying other folders.
                    reposContainsAddin = reposContainsAddin && HashMatched(fii, al.MD5Hash);
                    if (!reposContainsAddin) break;

                    reposContainsAddin = InstallFromRepos(al.Name, di);
                    break;
                }
            }

            return reposContainsAddin;
        }

        /// <summary>
        /// Replaces the installed add-in with a repository folder. UninstallAddin renames the old
        /// files first, and a missing plugins root is only logged. The folder is then copied to
        /// &lt;UserBasePath&gt;\BroadcastPlugins\&lt;repository folder name&gt; with SkipNewer.
        /// Returns false only if the copy throws.
        /// </summary>
        internal static bool InstallFromRepos(string name, DirectoryInfo reposDir)
        {
            bool res = true;
            try
            {
                UninstallAddin(name);
            }
            catch (DirectoryNotFoundException e)
            {
                Utils.WriteToDebugView("Failed uninstalling " + name + "; continuing anyway\n" + e);
                if (_console)
                {
                    Console.WriteLine("Uninstalling " + name + "; continuing anyway\n" + e);
                }
            }

            try
            {
                var broadcastPluginsPath = Utils.UserBasePath;
                var broadcastPlugins = new DirectoryInfo(
                            Path.Combine(broadcastPluginsPath, "BroadcastPlugins\\"+reposDir.Name));

                Utils.WriteToDebugView("Installing " + name + " from repository...");
                if (_console) Console.WriteLine("Installing " + name + " from repository...");
                Utils.CopyPlugin(reposDir.FullName, broadcastPlugins.FullName, Utils.CopyFolderOptions.SkipNewer);
            }
            catch (Exception e)
            {
                res = false;
                Utils.WriteToDebugView("Failed installing " + name + " from repository: " + e);
                if (_console)
                {
                    Console.WriteLine("Failed installing " + name + " from repository: " + e);
                }
            }

            return res;
        }
        /// <summary>
        /// These repository listings are cached for the whole run, each filled by the first call of
        /// its CheckRepos overload.
        /// </summary>
        private static DirectoryInfo[] _reposDirs = null;
        private static FileInfo[] _reposFiles = null;

        /// <summary>
        /// Source-plugin counterpart of the add-in check; useNewLoc defaults to the
        /// -usenewsrcplgloc setting. The file list is built on the first call only and cached in
        /// _reposFiles, so it reflects the repository chosen by that call's plugin type. Later
        /// calls reuse it whatever their type.
        /// </summary>
        internal static bool CheckRepos(Plugin al, bool? useNewLoc = null, bool compareVersion = true)
        {
            if (!useNewLoc.HasValue) useNewLoc = _useNewSourcePluginLocation;
            bool reposContainsAddin = true;
            if (_reposFiles == null)
            {
                try
                {
                    var reposPaths = new List<string>();
                    var reposExts = new List<string>();
                    // Files are gathered only when the plugin name ends in "plg", for example
                    // "Weather.plg". If the first name does not, the cached list stays empty and
                    // every later check returns false.
                    if (al.Name.EndsWith("plg", StringComparison.OrdinalIgnoreCase))
                    {
                        reposPaths.Add(al.PluginType == PluginTypes.Normal ? Utils.PlgRepositoryPath : Utils.ExtRepositoryPath);
                        reposExts.Add("plg");
                    }
                    var fis = new List<FileInfo>();
                    for (int i = 0, _ = reposPaths.Count; i < _; i++)
                    {
                        var repDir = new DirectoryInfo(reposPaths[i]);
                        if (!repDir.Exists)
                            repDir.Create();
                        else if (useNewLoc.Value)
                        {
                            // The subfolder layout collects every file of every subfolder, not
                            // just .plg files, while the flat layout collects only *.plg in the
                            // repository root.
                            foreach (var di in repDir.GetDirectories())
                                fis.AddRange(di.GetFiles())
                                ;
                        }
                        else
                            fis = new List<FileInfo>(repDir.GetFiles($"*.{reposExts[i]}"));
                    }
                    _reposFiles = fis.ToArray();
                    reposContainsAddin = _reposFiles.Length != 0;
                }
                catch
                {
                    reposContainsAddin = false;
                }
            }

            if (!reposContainsAddin) return false;

            reposContainsAddin = false;
            Utils.WriteToDebugView("Checking repository for " + al.Name + "...");
            if (_console)
            {
                Console.WriteLine("Checking repository for " + al.Name + "...");
            }
            foreach (var fi in _reposFiles)
            {
                // The repository file matches by full name or by name without extension, ignoring
                // case: "Weather.plg" in the repository matches Name "Weather.plg" or "Weather".
                // Only the first match is tried, because the loop breaks after it whatever the
                // outcome.
                if (fi.Name.Equals(al.Name, StringComparison.InvariantCultureIgnoreCase) ||
                    Path.GetFileNameWithoutExtension(fi.Name).Equals(al.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    reposContainsAddin = true;
                    try
                    {
                        var smp = al.PluginType == PluginTypes.Normal ? Utils.PlgPluginsPath : Utils.ExtensionsPath;
                        // The target folder mirrors the repository layout; in the subfolder layout
                        // it takes the name of the folder that holds the repository file.
                        var dirSrcPlg = new DirectoryInfo(useNewLoc.Value ? Path.Combine(smp, fi.Directory.Name) : smp);
                        if (!dirSrcPlg.Exists)
                            dirSrcPlg.Create();
                        SourceConfig srcCfg=null;
                        // An empty requested version turns off the version test, so any matching
                        // repository file is copied.
                        if(!compareVersion || string.IsNullOrEmpty(al.Version))
                            compareVersion = false;
                        if (compareVersion)
                        {
                            var fis = dirSrcPlg.GetFiles(fi.Name);
                            if (0 < fis.Length)
                            {
                                // Versions are compared with culture-sensitive string.Compare, for
                                // equality only. A copy happens only when the repository file's
                                // version equals the requested one, even if the installed copy
                                // already matches. For example, requested "1.2" against repository
                                // "1.1" returns false and the caller downloads.
                                if (string.Compare(SourceConfig.LoadConfig(fis[0].FullName).Version, al.Version) == 0)
                                {
                                    reposContainsAddin = true;
                                }
                                // query what we get from repos
                                else
                                {
                                    reposContainsAddin = false;
                                    srcCfg = SourceConfig.LoadConfig(fi.FullName);
                                    if (string.Compare(srcCfg.Version, al.Version) == 0)
                                        reposContainsAddin = true;
                                    else
                                        reposContainsAddin = false;
                                }
                            }
                        }
                        if (!reposContainsAddin) break;
                        if(srcCfg==null)
                        {
                            srcCfg = SourceConfig.LoadConfig(fi.FullName);
                            if (compareVersion)
                            {
                                if (string.Compare(srcCfg.Version, al.Version) == 0)
                                    reposContainsAddin = true;
                                else
                                    reposContainsAddin = false;
                            }
                        }
                        if (!reposContainsAddin) break;

                        Utils.WriteToDebugView("Installing " + al.Name + " from repository...");
                        if (_console) Console.WriteLine("Installing " + al.Name + " from repository...");
                        // Overwrites any installed copy; returning true afterwards makes the
                        // caller skip the download.
                        fi.CopyTo(Path.Combine(dirSrcPlg.FullName, fi.Name), true);
                        Utils.WriteToDebugView($"{al.Name} {srcCfg.Version} installed.");
                        if (_console) Console.WriteLine($"{al.Name} {srcCfg.Version} installed.");
                    }
                    catch (Exception e)
                    {
                        // A config that cannot be loaded or a copy error returns false, which
                        // sends the caller to download instead.
                        reposContainsAddin = false;
                        Utils.WriteToDebugView("Failed installing " + al.Name + " from repository: " + e);
                        if (_console)
                        {
                            Console.WriteLine("Failed installing " + al.Name + " from repository: " + e);
                        }
                    }
                    break;
                }
            }

            return reposContainsAddin;
        }

        /// <summary>
        /// Installs a zipped add-in. The extracted &lt;name&gt;.dll must match md5Hash, and the old
        /// version and hash are read before UninstallAddin renames the old dll. The extracted tree
        /// is then copied to &lt;BroadcastPluginsPath&gt;\&lt;name&gt;, and the repository copy is
        /// refreshed in every case.
        /// </summary>
        private static void InstallAddin(string addinName, string zipFilePath, string md5Hash)
        {
            // Throw exception if source doesn't exist
            if (!File.Exists(zipFilePath))
            {
                _exitCode = ExitCodes.InstallFileNotFound;
                throw new FileNotFoundException(zipFilePath + " does not exist.");
            }

            Utils.WriteToDebugView("Installing " + addinName + "...");
            if (_console)
            {
                Console.WriteLine("Installing " + addinName + "...");
            }

            string zipExtractPath = ExtractZip(addinName, zipFilePath);

            // Perform hash checking
            string assemblyPath = Path.Combine(zipExtractPath, addinName + ".dll");
            // The hash is taken from the extracted dll, not the zip. On a mismatch the extraction
            // folder is deleted and InstallHashCheckFailed is set before the throw.
            if (!HashMatched(assemblyPath, md5Hash))
            {
                Directory.Delete(zipExtractPath, true);
                _exitCode = ExitCodes.InstallHashCheckFailed;
                throw new Exception(assemblyPath + " failed hash check. File may have been altered.");
            }

            string newVersion = FileVersionInfo.GetVersionInfo(assemblyPath).FileVersion;
            Utils.WriteToDebugView("Installing " + addinName + " " + newVersion + "...");
            string newHash = GetFileHash(assemblyPath);

            string broadcastPluginsPath = Utils.BroadcastPluginsPath;
            // The folder name is the dll name without its extension, which for a plain name equals
            // addinName: "Foo" gives <BroadcastPluginsPath>\Foo.
            string pluginDir = Path.Combine(broadcastPluginsPath, Path.GetFileNameWithoutExtension(assemblyPath));

            string oldAssemblyPath = Path.Combine(pluginDir, addinName + ".dll");
            // This must run before UninstallAddin, which renames the old dll and would make it
            // look absent.
            bool foundOldAssembly = File.Exists(oldAssemblyPath);
            string oldVersion = foundOldAssembly
                ? FileVersionInfo.GetVersionInfo(oldAssemblyPath).FileVersion
                : null;
            string oldHash = foundOldAssembly
                ? GetFileHash(oldAssemblyPath)
                : null;

            // Delete old folder
            try
            {
                UninstallAddin(addinName);
            }
            catch (DirectoryNotFoundException e)
            {
                Utils.WriteToDebugView("Failed uninstalling " + addinName + "; continuing anyway\n" + e);
                if (_console)
                {
                    Console.WriteLine("Uninstalling " + addinName + "; continuing anyway\n" + e);
                }
            }

            try
            {
                Utils.WriteToDebugView("Copying files...");
                if (_console)
                {
                    Console.WriteLine("Copying files...");
                }

                // CopyFolder ignores individual file failures, so a locked file leaves its older
                // copy in place without raising.
                CopyFolder(zipExtractPath, pluginDir);

                Utils.WriteToDebugView("Copying files... Done.");
                if (_console)
                {
                    Console.WriteLine("Copying files... Done.");
                }

                // Updates are flagged only when an old dll existed with a non-empty version and
                // either its version or its hash differs. Old 1.0 against new 1.1, or the same
                // version with a different hash, both set _hasUpdates; a first install does not.
                if (!string.IsNullOrEmpty(oldVersion))
                {
                    if (!string.Equals(oldVersion, newVersion) || !string.Equals(oldHash, newHash))
                    {
                        _hasUpdates = true;
                        Utils.WriteToDebugView("hasUpdates");
                        if (_console)
                        {
                            Console.WriteLine("hasUpdates");
                        }
                    }
                }
            }
            catch
            {
                // A copy failure sets InstallFailed and deletes the whole plugin folder, including
                // the renamed old files, so the add-in is left uninstalled.
                _exitCode = ExitCodes.InstallFailed;
                try
                {
                    Directory.Delete(pluginDir, true);
                }
                catch {}
            }
            finally
            {
                try
                {
                    // Runs even when copying to the plugin folder failed. The extracted files go
                    // to <PluginRepositoryPath>\<name> with SkipNewer, which is where
                    // CheckRepos(AddinLibrary) later looks, and failures here are only logged.
                    pluginDir = Path.Combine(Utils.PluginRepositoryPath, Path.GetFileNameWithoutExtension(assemblyPath));
                    Utils.CopyPlugin(zipExtractPath, pluginDir, Utils.CopyFolderOptions.SkipNewer);
                }
                catch
                {
                    Utils.WriteToDebugView(@"Failed updating repository.");
                    if (_console)
                    {
                        Console.WriteLine(@"Failed updating repository.");
                    }
                }
                try
                {
                    // The extraction folder is deleted last, after both copies.
                    Directory.Delete(zipExtractPath, true);
                }
                catch {}
            }

            Utils.WriteToDebugView("Installing " + addinName + "... Done.");
            if (_console)
            {
                Console.WriteLine("Installing " + addinName + "... Done.");
            }
        }

        /// <summary>
        /// Extracts into a folder named after the plugin beside the zip and returns that path;
        /// &lt;temp&gt;\Foo.zip with name "Foo" gives &lt;temp&gt;\Foo.
        /// </summary>
        private static string ExtractZip(string name, string zipFilePath)
        {
            var zipExtractPath = Path.Combine(Path.GetDirectoryName(zipFilePath), name);

            // Clean previously extracted folder
            Utils.WriteToDebugView("Cleaning extraction target " + zipExtractPath + "...");
            if (_console)
            {
                Console.WriteLine("Cleaning extraction target " + zipExtractPath + "...");
            }
            try
            {
                // A leftover folder or a plain file at that path is removed first, ignoring
                // failures, so extraction starts from an empty target.
                Directory.Delete(zipExtractPath, true);
            }
            catch {}
            try
            {
                File.Delete(zipExtractPath);
            }
            catch {}
            Utils.WriteToDebugView("Cleaning extraction target " + zipExtractPath + "... Done.");
            if (_console)
            {
                Console.WriteLine("Cleaning extraction target " + zipExtractPath + "... Done.");
            }

            Utils.WriteToDebugView("Extracting...");
            if (_console) Console.WriteLine("Extracting...");

            // The extractor receives a folder under the application startup directory together
            // with the zip, and is disposed right after unzipping.
            using (var z=new XjsExZip(Path.Combine(Application.StartupPath, "Scriptdlls\\BriviRa"), zipFilePath))
                z.Unzip(zipExtractPath);

            Utils.WriteToDebugView("Extracting... Done.");
            if (_console)
            {
                Console.WriteLine("Extracting... Done.");
            }
            return zipExtractPath;
        }

        /// <summary>
        /// This two-argument form passes false explicitly, which selects the four-parameter
        /// overload without extraction.
        /// </summary>
        internal static bool HashMatched(string filePath, string hashValue)
        {
            return HashMatched(filePath, hashValue, false);
        }

        /// <summary>
        /// With extractZip set, the file is treated as a zip: it is extracted through ExtractZip
        /// and the &lt;addinName&gt;.dll inside is hashed, leaving the extraction folder in place.
        /// Otherwise filePath itself is hashed.
        /// </summary>
        internal static bool HashMatched(string filePath, string hashValue, bool extractZip = false, string addinName = null)
        {
            string zipExtractPath=null;
            string assemblyPath;
            if (extractZip)
            {
                if (string.IsNullOrEmpty(addinName))
                    throw new ArgumentException("addinName must be specified if extractZip is true", nameof(addinName));

                // Perform hash checking
                zipExtractPath = ExtractZip(addinName, filePath);
                assemblyPath = Path.Combine(zipExtractPath, addinName + ".dll");
            }
            else
                assemblyPath = filePath;

            Utils.WriteToDebugView("Performing hash check...");
            if (_console)
            {
                Console.WriteLine("Performing hash check...");
            }
            // The comparison is exact and case-sensitive, so a null expected hash, or one with
            // different letter case, does not match.
            bool res = GetFileHash(assemblyPath).Equals(hashValue);
            Utils.WriteToDebugView("Performing hash check... Done.");
            if (_console)
            {
                Console.WriteLine("Performing hash check... Done.");
            }
            return res;
        }

        /// <summary>
        /// Copies recursively: it creates destFolder, overwrites existing files, skips without
        /// reporting any file that cannot be copied, and recurses into each subfolder. Files in
        /// destFolder with no source counterpart are left alone.
        /// </summary>
        private static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                try
                {
                    File.Copy(file, dest, true);
                }
                catch {}
            }

            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }
    }
}
