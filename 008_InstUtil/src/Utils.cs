/*
 * Resolves and creates the per-user and all-users folders that hold plugins, extensions, cultures
 * and application data, copies plugin folders between them, and wraps string encryption. Most
 * folder properties build their path from LocalApplicationData or CommonApplicationData once and
 * cache it in a static field. The per-user paths also use the Email and
 * StaticClass.ProductNameShort values, so Email must be set before the first read of any of them.
 * ImportBroadcastPluginsFromOldLocation drives the copy helpers: it fills the user's
 * BroadcastPlugins folder from preinstalled folders, older versioned folders and the repository
 * folder, deciding per plugin through version checks and the optional channel list. XMLEncrypt and
 * XMLDecrypt decide whether a string is plaintext by whether it parses as XML, and delegate the
 * actual cipher work to Cryptography.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using System.IO;
using System.IO.Compression;
using BriviRa.Quamelix.AddinFramework;
using System.Xml.Serialization;
using System.Diagnostics;
using BriviRa.Quamelix.AddinFramework.Classes;
using QuameLix.Localization.Localize;

namespace InstUtil
{
    public static class Utils
    {
        /// <summary>
        /// Cache for CoreAssemblyFileVersion; null or empty means not yet resolved.
        /// </summary>
        private static string _coreAssemblyFileVersion = null;

        public static string CoreAssemblyFileVersion
        {
            get
            {
                // An empty result is never cached, so a missing version is looked up again on the
                // next read.
                if (String.IsNullOrEmpty(_coreAssemblyFileVersion))
                {
                    // A non-empty StaticClass.RunAsVersion takes precedence over the file version
                    // of the entry assembly.
                    if (!String.IsNullOrEmpty(StaticClass.RunAsVersion))
                        _coreAssemblyFileVersion = StaticClass.RunAsVersion;
                    else
                        _coreAssemblyFileVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location).FileVersion;
                }
                return _coreAssemblyFileVersion;
            }
        }

        internal const string PluginRepositoryBaseFolderName = "repos";

        private static string _pluginRepositoryPath;

        /// <summary>
        /// Shared repository folder under CommonApplicationData, created on first read; a failure
        /// to create it is not caught here and propagates to the caller.
        /// </summary>
        internal static string PluginRepositoryPath
        {
            get
            {
                if (String.IsNullOrEmpty(_pluginRepositoryPath))
                {
                    _pluginRepositoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuameLix\" + StaticClass.ProductNameShort + @"\" + PluginRepositoryBaseFolderName);
                    var di = new DirectoryInfo(_pluginRepositoryPath);
                    if (!di.Exists)
                        di.Create();
                }
                return _pluginRepositoryPath;
            }
        }

        /// <summary>
        /// Same layout as PluginRepositoryPath but ending in the PlgPlugins folder name; it is
        /// cached in _plgRepositoryPath and created if missing.
        /// </summary>
        internal static string PlgRepositoryPath
        {
            get
            {
                if (String.IsNullOrEmpty(_plgRepositoryPath))
                {
                    _plgRepositoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuameLix\" + StaticClass.ProductNameShort + @"\" + PlgPluginsBaseFolderName);
                    var di = new DirectoryInfo(_plgRepositoryPath);
                    if (!di.Exists)
                        di.Create();
                }
                return _plgRepositoryPath;
            }
        }

        /// <summary>
        /// Same layout as PluginRepositoryPath but ending in the Extensions folder name; it is
        /// cached in _extRepositoryPath and created if missing.
        /// </summary>
        internal static string ExtRepositoryPath
        {
            get
            {
                if (String.IsNullOrEmpty(_extRepositoryPath))
                {
                    _extRepositoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuameLix\" + StaticClass.ProductNameShort + @"\" + ExtensionsBaseFolderName);
                    var di = new DirectoryInfo(_extRepositoryPath);
                    if (!di.Exists)
                        di.Create();
                }
                return _extRepositoryPath;
            }
        }

        /// <summary>
        /// Set only by PluginVerSuffix, which first holds the full core version here and then
        /// replaces it with MAJOR.0; CopyPreinstalledPluginsOld reads it after calling
        /// PluginVerSuffix.
        /// </summary>
        private static Version _coreVer = null;

        /// <summary>
        /// Extracts the version part from the string and converts it to string. Suffix version is generated as MAJOR.0. For example, string 2.16.1292.1012 will generate 2.0
        /// </summary>
        /// <returns>generated suffix</returns>
        internal static string PluginVerSuffix
        {
            get
            {
                // CoreAssemblyFileVersion must be a string Version can parse, or this line throws.
                if (_coreVer == null)
                    _coreVer = new Version(CoreAssemblyFileVersion);
                // After the first read _coreVer already holds MAJOR.0, so later reads produce the
                // same result.
                _coreVer = new Version(_coreVer.Major, 0);
                return _coreVer.ToString(_coreVer < new Version(1, 1) ? 0 : 2);
            }
        }

        /// <summary>
        /// Each copy method compares these values with ==, so SkipNewer (3) is treated as its own
        /// mode. CopyFolder overwrites only on Overwrite; CopyPlugin gives SkipNewer a version
        /// check.
        /// </summary>
        public enum CopyFolderOptions
        {
            Normal = 0x0,
            Overwrite = 0x1,
            SkipExisting = 0x2,
            SkipNewer = 0x3
        }

        /// <summary>
        /// Copies the whole tree with no file-name filter.
        /// </summary>
        public static void CopyFolder(string oldDir, string newDir, CopyFolderOptions options)
        {
            CopyFolder(oldDir, newDir, options, null);
        }

        /// <summary>
        /// Recursively copies files and subfolders from oldDir into newDir. Existing target files
        /// are replaced only when options is Overwrite. When allowedBaseNames is not null, only
        /// files whose base name is listed are copied.
        /// </summary>
        public static void CopyFolder(string oldDir, string newDir, CopyFolderOptions options, List<string> allowedBaseNames)
        {
            DirectoryInfo newWorkingDir = new DirectoryInfo(newDir);
            if (!newWorkingDir.Exists)
            {
                // A freshly created target holds no files, so the mode is reset to Normal and
                // passed on to every subfolder, which will also be new.
                options = CopyFolderOptions.Normal;
                newWorkingDir.Create();
            }

            DirectoryInfo wd = new DirectoryInfo(oldDir);
            foreach (FileInfo file in wd.GetFiles())
            {
                string fileName = file.Name;
                // For "Foo.Bar.dll" the base name is "Foo.Bar", which passes for an allowed entry
                // "Foo.Bar" exactly or "Foo" through the "Foo." prefix test.
                var fnwoe = Path.GetFileNameWithoutExtension(fileName);
                var targetPath = Path.Combine(newDir, fileName);

                var f = new FileInfo(targetPath);
                // The existence check runs before the name filter; a file that is skipped as
                // already present is never matched against allowedBaseNames.
                if (f.Exists && options != CopyFolderOptions.Overwrite)
                    continue;

                if (allowedBaseNames != null && !allowedBaseNames.Exists(n => 
                    fnwoe.Equals(n, StringComparison.InvariantCultureIgnoreCase) || fnwoe.StartsWith(n + ".", StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                try
                {
                    // The overwrite flag is needed because Overwrite mode reaches this line for
                    // files that already exist.
                    file.CopyTo(f.FullName, true);//overwrite
                }
                catch (Exception e)
                {
                    // The failure is logged and rethrown, so one failed file aborts the rest of
                    // the copy, and files already copied stay in place.
                    Utils.WriteToDebugView(e.ToString());
                    throw;
                }
            }

            // Subfolders inherit the same options and filter; the target subfolder is created by
            // the recursive call when it is missing.
            foreach (DirectoryInfo subdir in wd.GetDirectories())
            {
                string subdirName = subdir.Name;
                string dstSubdir = Path.Combine(newDir, subdirName);
                CopyFolder(subdir.FullName, dstSubdir, options, allowedBaseNames);
            }
        }

        /// <summary>
        /// Copies one plugin folder, identified by a main DLL named after the folder. It returns
        /// silently when the source has no such DLL or CoreAddinManager rejects it as incompatible.
        /// It also returns without copying under SkipNewer when the destination's DLL is not older.
        /// </summary>
        public static void CopyPlugin(string oldDir, string newDir, CopyFolderOptions options)
        {
            DirectoryInfo srcRootDir = new DirectoryInfo(oldDir);
            if (!srcRootDir.Exists)
                return;

            // A source folder "Foo" must contain "Foo.dll"; any other layout is not treated as a
            // plugin.
            FileInfo[] files = srcRootDir.GetFiles(srcRootDir.Name + ".dll");
            if (files.Length == 0)
                return;

            FileInfo srcRootFile = new FileInfo(Path.Combine(oldDir, files[0].Name));
            if (!srcRootFile.Exists)
                return;

            string coreVersion = null;
            // The out value coreVersion is later parsed as the source version for the SkipNewer
            // comparison.
            if (!CoreAddinManager.IsVersionCompatible(srcRootFile.FullName, out coreVersion))
                return;

            DirectoryInfo dstRootDir = new DirectoryInfo(newDir);
            // Files are replaced only for Overwrite, a newly created destination, or SkipNewer
            // after its version check passes.
            bool flOverwrite = options == CopyFolderOptions.Overwrite;
            if (!dstRootDir.Exists)
            {
                flOverwrite = true;
                dstRootDir.Create();
            }

            // SkipNewer copies over existing files only when the source is strictly newer. With
            // source 2.1 and destination 2.1 the method returns, while with source 2.2 over 2.1
            // every file is overwritten.
            if(options == CopyFolderOptions.SkipNewer)
            {
                flOverwrite = true;
                FileInfo dstRootFile = new FileInfo(Path.Combine(newDir, files[0].Name));
                if (dstRootFile.Exists)
                {
                    try
                    {
                        // Either version string failing to parse is caught below and ends the
                        // copy, so an unreadable destination version is never overwritten.
                        Version dstVer = new Version(FileVersionInfo.GetVersionInfo(dstRootFile.FullName).FileVersion);
                        Version srcVer = new Version(coreVersion);
                        if (srcVer <= dstVer)
                            return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            // Only top-level files are handled here; subfolders are copied after the loop through
            // CopyFolder.
            FileInfo[] childs = srcRootDir.GetFiles();
            foreach (FileInfo child in childs)
            {
                FileInfo dstChild = new FileInfo(Path.Combine(newDir, child.Name));
                // Without flOverwrite, files already present in the destination are kept and only
                // missing ones are added.
                if (!dstChild.Exists || flOverwrite)
                {
                    try
                    {
                        child.CopyTo(dstChild.FullName, true);
                    }
                    catch (Exception e)
                    {
                        // As in CopyFolder, the error is logged and rethrown, which stops the
                        // whole plugin copy.
                        Utils.WriteToDebugView(e.ToString());
                        throw;
                    }
                }
            }

            string[] dirs = Directory.GetDirectories(oldDir);
            foreach (string subdir in dirs)
            {
                string srcSubDir = Path.GetFileName(subdir);
                string dstSubDir = Path.Combine(newDir, srcSubDir);
                // Subfolders follow the same overwrite decision as the root files.
                CopyFolder(subdir, dstSubDir, flOverwrite ? CopyFolderOptions.Overwrite : options);
            }
        }

        #region Repository & BroadcastPlugins
        /// <summary>
        /// Cultures folder next to the running executable; it does not depend on Email or the
        /// version.
        /// </summary>
        internal static string CulturePath
        {
            get
            {
                if (String.IsNullOrEmpty(_culturePath))
                    _culturePath = Path.Combine(Application.StartupPath, CulturesFolderName);
                return _culturePath;
            }
        }
        /// <summary>
        /// String.Format with "{0}" returns the literal unchanged, so this is always "SwfPlugins".
        /// </summary>
        internal static string SwfPluginsBaseFolderName
        {
            get
            {
                return String.Format(@"{0}", "SwfPlugins");
            }
        }
        internal static string SwfPluginsPath
        {
            get
            {
                // The version suffix is appended directly, for example "SwfPlugins2.0" for core
                // 2.x, or plain "SwfPlugins" below 1.1.
                if (String.IsNullOrEmpty(_swfPluginsPath))
                    _swfPluginsPath = Path.Combine(UserBasePath, SwfPluginsBaseFolderName + PluginVerSuffix);
                return _swfPluginsPath;
            }
        }

        internal const string BroadcastPluginsBaseFolderName = @"BroadcastPlugins";
        /// <summary>
        /// Produces the same text as BroadcastPluginsBaseFolderName; the import code uses it as the
        /// base name for the versioned old folders.
        /// </summary>
        internal static string BroadcastPluginsBaseFolderNameOld
        {
            get
            {
                return String.Format(@"{0}", BroadcastPluginsBaseFolderName);
            }
        }
        /// <summary>
        /// Per-user BroadcastPlugins folder, cached and not created here.
        /// </summary>
        internal static string BroadcastPluginsPath
        {
            get
            {
                if (String.IsNullOrEmpty(_broadcastPluginsPath))
                    _broadcastPluginsPath = Path.Combine(UserBasePath, BroadcastPluginsBaseFolderName);
                return _broadcastPluginsPath;
            }
        }

        internal const string PlgPluginsBaseFolderName = @"PlgPlugins";
        /// <summary>
        /// Produces the same text as PlgPluginsBaseFolderName.
        /// </summary>
        internal static string PlgPluginsBaseFolderNameOld
        {
            get
            {
                return String.Format(@"{0}", PlgPluginsBaseFolderName);
            }
        }
        /// <summary>
        /// Per-user PlgPlugins folder, cached and not created here.
        /// </summary>
        internal static string PlgPluginsPath
        {
            get
            {
                if (String.IsNullOrEmpty(_plgPluginsPath))
                    _plgPluginsPath = Path.Combine(UserBasePath, PlgPluginsBaseFolderName);
                return _plgPluginsPath;
            }
        }

        internal const string ExtensionsBaseFolderName = "Extensions";
        /// <summary>
        /// Produces the same text as ExtensionsBaseFolderName.
        /// </summary>
        internal static string ExtensionsBaseFolderNameOld
        {
            get
            {
                return String.Format(@"{0}", ExtensionsBaseFolderName);
            }
        }
        /// <summary>
        /// Per-user Extensions folder, cached and not created here.
        /// </summary>
        internal static string ExtensionsPath
        {
            get
            {
                if (String.IsNullOrEmpty(_extensionsPath))
                    _extensionsPath = Path.Combine(UserBasePath, ExtensionsBaseFolderName);
                return _extensionsPath;
            }
        }

        /// <summary>
        /// Bit flags combined into the int that the import method returns: 3 means the folder was
        /// created and plugins were also imported from an old location.
        /// </summary>
        public enum ImportBroadcastPluginsResult
        {
            UserBasePathWasMissing = 0x1,
            ImportedFromOldLocation = 0x2
        }

        /// <summary>
        /// Brings the user's BroadcastPlugins folder up to date. It seeds a newly created folder
        /// from preinstalled copies and falls back to older versioned folders when it has no
        /// plugins. For each installed plugin it refreshes the plugin from the repository or the
        /// old folder, makes sure a LocalRecording plugin is present, and adds repository plugins
        /// that the channel list enables. Errors are logged rather than thrown.
        /// </summary>
        internal static int ImportBroadcastPluginsFromOldLocation(string channelsXmlFile, string email, bool console)
        {
            int flResult = 0;
            string currPluginsDirName = BroadcastPluginsBaseFolderName;
            string oldPluginsDirName = BroadcastPluginsBaseFolderNameOld;
            // These statics must be set before any per-user path is read, because UserBasePath and
            // related paths are cached on first use.
            Utils.Email = email;
            Utils.Console = console;

            // null means no channel list; the per-plugin checks then count every plugin as
            // enabled, but the final update step adds nothing.
            ChannelList channels = null;
            if (!string.IsNullOrEmpty(channelsXmlFile))
            {
                try
                {
                    var fi = new FileInfo(channelsXmlFile);
                    if (fi.Exists)
                    {
                        // The channel file is consumed: once read it is deleted, so a second call
                        // with the same path finds no file and leaves channels null.
                        using (var reader = fi.OpenText())
                        {
                            var text = reader.ReadToEnd();
                            channels = new ChannelList();
                            channels.FromXml(text);
                            reader.Close();
                        }
                        try
                        {
                            // A failed delete is ignored so the loaded channels are still used.
                            fi.Delete();
                        }
                        catch { };
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported to the debug view, and also to the console when
                    // running in console mode.
                    Utils.WriteToDebugView("Failed loading channels. Import by channels will be skipped.\r\n" + ex);
                    if (console)
                        System.Console.WriteLine("Failed loading channels. Import by channels will be skipped.\r\n" + ex);
                }
            }

            bool newPluginsPath = false;
            try
            {
                // Path.Combine is used directly here instead of BroadcastPluginsPath, giving the
                // same folder without touching that cache.
                var userBaseDir = new DirectoryInfo(Path.Combine(Utils.UserBasePath, currPluginsDirName));
                if (!userBaseDir.Exists)
                {
                    userBaseDir.Create();
                    newPluginsPath = true;
                }

                // This list is taken before seeding, so a newly created folder still yields an
                // empty array here, which sends control into the old-location search below.
                DirectoryInfo[] dstDirs = userBaseDir.GetDirectories("*");
                // Only a newly created folder is seeded. CopyPreinstalledPlugins returns false
                // when the current all-users source folder is absent, which triggers the versioned
                // old-location copy.
                if (newPluginsPath)
                {
                    // NOTE: Copy from all user (PTR)
                    if (!CopyPreinstalledPlugins(currPluginsDirName))
                        CopyPreinstalledPluginsOld(oldPluginsDirName);
                    flResult |= (int)ImportBroadcastPluginsResult.UserBasePathWasMissing;
                }

                // An empty array means any failure to read the repository disables all repository
                // steps without aborting the import.
                DirectoryInfo[] repDirs = new DirectoryInfo[0];
                try
                {
                    var di = new DirectoryInfo(Utils.PluginRepositoryPath);
                    if (!di.Exists)
                        di.Create();
                    repDirs = di.GetDirectories("*");
                }
                catch
                {
                }
                // Set once a LocalRecording plugin with its main DLL is confirmed in the user
                // folder; when it stays false, the later step installs one.
                bool includeLocalRecording = false;

                // Shared between the three old-location searches, so once found it is reused; the
                // subfolder list is likewise read only once.
                DirectoryInfo oldUsrBaseDir = null;
                DirectoryInfo[] oldUserBaseSubdirs = new DirectoryInfo[0];
                if (dstDirs.Length == 0)
                {
                    // Try to import from the old location
                    decimal oldVer;
                    // The suffix "2.0" parses to 2.0; an empty suffix fails to parse and leaves
                    // oldVer at 0.
                    decimal.TryParse(Utils.PluginVerSuffix, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out oldVer);
                    if (oldUsrBaseDir == null || !oldUsrBaseDir.Exists)
                    {
                        // Starting from 2.0 this tries "BroadcastPlugins1.9" down to
                        // "BroadcastPlugins1.1", then the unsuffixed "BroadcastPlugins" once
                        // oldVer reaches 1.0. It stops at the first folder that exists. From 0
                        // only the unsuffixed name is tried.
                        do
                        {
                            oldVer = oldVer - (decimal)0.1;
                            oldUsrBaseDir = new DirectoryInfo(Path.Combine(Utils.UserBasePathOld,
                                (oldPluginsDirName + (oldVer < 1.1M ? "" : oldVer.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)))));
                            if (oldUsrBaseDir.Exists) break;
                            oldUsrBaseDir = null;
                        } while (!(oldVer < 1.1M) && oldVer >= 1.1M);

                        if (oldUsrBaseDir != null)
                        {
                            // CopyFolder treats SkipNewer as not Overwrite, so this copies the old
                            // tree without replacing anything already in the user folder.
                            Utils.CopyFolder(oldUsrBaseDir.FullName, userBaseDir.FullName, Utils.CopyFolderOptions.SkipNewer, null);
                            // The list is re-read so the per-plugin loops below see the imported
                            // plugins.
                            dstDirs = userBaseDir.GetDirectories("*");
                            if (dstDirs.Length != 0)
                                flResult |= (int)ImportBroadcastPluginsResult.ImportedFromOldLocation;

                        }
                    }

                }

                // NOTE: Import from repos
                foreach (var installedDir in dstDirs)
                {
                    // Stays false if no repository folder matches or a matching one fails its DLL
                    // checks, which sends this plugin to the old-location path.
                    bool foundMatch = false;
                    foreach (var repoDir in repDirs)
                    {
                        // Folder names are matched case-insensitively.
                        if (repoDir.Name.Equals(installedDir.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // while certificates are not signed
                            // defend from malicious installation
                            try
                            {
                                // continue moves on to the next repository folder, so a repository
                                // copy without a compatible main DLL counts as no match.
                                var fi = repoDir.GetFiles(repoDir.Name + ".dll");
                                if (fi.Length == 0) continue;
                                if (!CoreAddinManager.IsVersionCompatible(new FileInfo(fi[0].FullName).FullName)) continue;
                            }
                            catch
                            {
                                continue;
                            }

                            // s_dstExists means the installed folder has its main DLL;
                            // dstIsCompatible defaults to true.
                            bool s_dstExists = false, dstIsCompatible = true;
                            var dstPluginDir = new DirectoryInfo(Path.Combine(userBaseDir.FullName, repoDir.Name));
                            if (dstPluginDir.Exists)
                            {
                                var dstFi = dstPluginDir.GetFiles(dstPluginDir.Name + ".dll");
                                s_dstExists = dstFi.Length != 0;
                                // Without a main DLL in the destination, dstIsCompatible stays true.
                                dstIsCompatible = s_dstExists ? CoreAddinManager.IsVersionCompatible(dstFi[0].FullName) : true;
                            }

                            // A plugin counts as enabled when no channel list was loaded or some
                            // channel's ServiceName matches the folder name.
                            bool enabledPlugin =
                                channels == null
                                || channels.Exists(ch => CoreAddinManager.IsServiceNameMatch(dstPluginDir.Name, ch.ServiceName));

                            // An installed folder without its main DLL is left untouched here, yet
                            // it still counts as matched.
                            if (s_dstExists)
                            {
                                // CopyPlugin with SkipNewer replaces the installed copy only when
                                // the repository version is strictly newer.
                                if (!enabledPlugin || !dstIsCompatible)
                                    Utils.CopyPlugin(repoDir.FullName, dstPluginDir.FullName, Utils.CopyFolderOptions.SkipNewer);

                                // Only an installed LocalRecording plugin that has its DLL counts;
                                // an empty folder will not stop the later install step.
                                includeLocalRecording = includeLocalRecording || repoDir.Name.EndsWith(@"LocalRecording", StringComparison.InvariantCultureIgnoreCase);
                            }
                            foundMatch = true;
                            break;
                        }
                    }

                    if (!foundMatch)
                    {
                        // no match in repos, so we can investigate only whether was enabled
                        // if it was copy it from the old location

                        if (oldUsrBaseDir == null)
                        {
                            // Try to import from the old location
                            decimal oldVer;
                            // Repeats the old-location search for the case where the earlier
                            // search was skipped because the user folder already had plugins, or
                            // found nothing.
                            decimal.TryParse(Utils.PluginVerSuffix, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out oldVer);
                            if (oldUsrBaseDir == null || !oldUsrBaseDir.Exists)
                            {
                                do
                                {
                                    oldVer = oldVer - (decimal)0.1;
                                    oldUsrBaseDir = new DirectoryInfo(Path.Combine(Utils.UserBasePathOld,
                                        (oldPluginsDirName + (oldVer < 1.1M ? "" : oldVer.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)))));
                                    if (oldUsrBaseDir.Exists) break;
                                    oldUsrBaseDir = null;
                                } while (!(oldVer < 1.1M) && oldVer >= 1.1M);
                            }
                        }


                        // Without an old folder, a plugin missing from the repository is left as
                        // is.
                        if (oldUsrBaseDir != null)
                        {
                            // The subfolder list is read once and reused for all remaining
                            // plugins.
                            if (oldUserBaseSubdirs.Length == 0)
                                oldUserBaseSubdirs = oldUsrBaseDir.GetDirectories("*", SearchOption.TopDirectoryOnly);

                            foreach (var srcPluginOldDir in oldUserBaseSubdirs)
                            {
                                // Matching and DLL checks mirror the repository branch, but the
                                // source is the older versioned folder.
                                if (srcPluginOldDir.Name.Equals(installedDir.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // while certificates are not signed
                                    // defend from malicious installation
                                    try
                                    {
                                        var fi = srcPluginOldDir.GetFiles(srcPluginOldDir.Name + ".dll");
                                        if (fi.Length == 0) continue;
                                        if (!CoreAddinManager.IsVersionCompatible(new FileInfo(fi[0].FullName).FullName)) continue;
                                    }
                                    catch
                                    {
                                        continue;
                                    }

                                    bool s_dstExists = false, dstIsCompatible = true;
                                    var dstPluginDir = new DirectoryInfo(Path.Combine(userBaseDir.FullName, srcPluginOldDir.Name));
                                    if (dstPluginDir.Exists)
                                    {
                                        var dstFi = dstPluginDir.GetFiles(dstPluginDir.Name + ".dll");
                                        s_dstExists = dstFi.Length != 0;
                                        dstIsCompatible = s_dstExists ? CoreAddinManager.IsVersionCompatible(dstFi[0].FullName) : true;
                                    }

                                    bool enabledPlugin =
                                        channels == null
                                        || channels.Exists(ch => CoreAddinManager.IsServiceNameMatch(dstPluginDir.Name, ch.ServiceName));

                                    // Here a missing main DLL in the user copy stops processing of
                                    // this plugin entirely; nothing is copied to restore it.
                                    if (!s_dstExists) break;

                                    // The same SkipNewer refresh as in the repository branch: an
                                    // older or equal version is not copied over.
                                    if (!enabledPlugin || !dstIsCompatible)
                                        Utils.CopyPlugin(srcPluginOldDir.FullName, dstPluginDir.FullName, Utils.CopyFolderOptions.SkipNewer);
                                    includeLocalRecording = includeLocalRecording || srcPluginOldDir.Name.EndsWith(@"LocalRecording", StringComparison.InvariantCultureIgnoreCase);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Installs a LocalRecording plugin when none with a main DLL was confirmed above,
                // trying the repository first and then the old location.
                if (!includeLocalRecording)
                {
                    // not found in installation dir
                    // try to find in repos
                    bool foundMatch = false;
                    // Only the first repository folder whose name ends in LocalRecording and
                    // passes the DLL checks is used.
                    foreach (var repoDir in repDirs)
                    {
                        // The suffix test is case-insensitive, so names such as
                        // "FooLocalRecording" also qualify.
                        if (repoDir.Name.EndsWith(@"LocalRecording", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // while certificates are not signed
                            // defend from malicious installation
                            try
                            {
                                var fi = repoDir.GetFiles(repoDir.Name + ".dll");
                                if (fi.Length == 0) continue;
                                if (!CoreAddinManager.IsVersionCompatible(new FileInfo(fi[0].FullName).FullName)) continue;
                            }
                            catch
                            {
                                continue;
                            }
                            bool s_dstExists = false;
                            var dstPluginDir = new DirectoryInfo(Path.Combine(userBaseDir.FullName, repoDir.Name));
                            if (dstPluginDir.Exists)
                            {
                                var dstFi = dstPluginDir.GetFiles(dstPluginDir.Name + ".dll");
                                s_dstExists = dstFi.Length != 0;
                            }
                            bool enabledPlugin =
                                channels == null
                                || channels.Exists(ch => CoreAddinManager.IsServiceNameMatch(dstPluginDir.Name, ch.ServiceName));
                            // Unlike the earlier branches, a missing DLL triggers a copy here; a
                            // disabled plugin is also refreshed if the source is newer.
                            if (!enabledPlugin || !s_dstExists)
                                Utils.CopyPlugin(repoDir.FullName, dstPluginDir.FullName, Utils.CopyFolderOptions.SkipNewer);

                            // foundMatch is set only after the DLL checks pass, so a failing
                            // repository copy falls back to the old location.
                            foundMatch = true;
                            break;
                        }
                    }

                    // The old-location fallback mirrors the repository step above and reuses any
                    // folder and subfolder list found earlier.
                    if (!foundMatch)
                    {
                        // no match in repos, so we can investigate only whether was enabled
                        // if it was copy it from the old location

                        if (oldUsrBaseDir == null)
                        {
                            // Try to import from the old location
                            decimal oldVer;
                            // Same descending search as above, from the current suffix down to the
                            // unsuffixed folder.
                            decimal.TryParse(Utils.PluginVerSuffix, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out oldVer);
                            if (oldUsrBaseDir == null || !oldUsrBaseDir.Exists)
                            {
                                do
                                {
                                    oldVer = oldVer - (decimal)0.1;
                                    oldUsrBaseDir = new DirectoryInfo(Path.Combine(Utils.UserBasePathOld,
                                        (oldPluginsDirName + (oldVer < 1.1M ? "" : oldVer.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)))));
                                    if (oldUsrBaseDir.Exists) break;
                                    oldUsrBaseDir = null;
                                } while (!(oldVer < 1.1M) && oldVer >= 1.1M);
                            }
                        }
                        // With no old folder found, no LocalRecording plugin is installed.
                        if (oldUsrBaseDir != null)
                        {
                            if (oldUserBaseSubdirs.Length == 0)
                                oldUserBaseSubdirs = oldUsrBaseDir.GetDirectories("*", SearchOption.TopDirectoryOnly);

                            // As with the repository, only the first qualifying LocalRecording
                            // folder is considered.
                            foreach (var srcPluginOldDir in oldUserBaseSubdirs)
                            {
                                if (srcPluginOldDir.Name.EndsWith(@"LocalRecording", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // while certificates are not signed
                                    // defend from malicious installation
                                    try
                                    {
                                        var fi = srcPluginOldDir.GetFiles(srcPluginOldDir.Name + ".dll");
                                        if (fi.Length == 0) continue;
                                        if (!CoreAddinManager.IsVersionCompatible(new FileInfo(fi[0].FullName).FullName)) continue;
                                    }
                                    catch
                                    {
                                        continue;
                                    }

                                    bool s_dstExists = false;
                                    var dstPluginDir = new DirectoryInfo(Path.Combine(userBaseDir.FullName, srcPluginOldDir.Name));
                                    if (dstPluginDir.Exists)
                                    {
                                        var dstFi = dstPluginDir.GetFiles(dstPluginDir.Name + ".dll");
                                        s_dstExists = dstFi.Length != 0;
                                    }

                                    bool enabledPlugin =
                                        channels == null
                                        || channels.Exists(ch => CoreAddinManager.IsServiceNameMatch(dstPluginDir.Name, ch.ServiceName));
                                    // Copies when the user copy lacks its DLL or the plugin is not
                                    // enabled; SkipNewer still blocks an older or equal source.
                                    if (!enabledPlugin || !s_dstExists)
                                        Utils.CopyPlugin(srcPluginOldDir.FullName, dstPluginDir.FullName, Utils.CopyFolderOptions.SkipNewer);
                                    break;

                                }
                            }
                        }
                    }

                }


                // NOTE: Update from repos
                foreach (var reposDir in repDirs)
                {
                    // dstDirs is the list read before the per-plugin steps, so a plugin added by
                    // the LocalRecording step is caught by the DLL check below instead.
                    bool foundMatch = false;
                    foreach (var dstDir in dstDirs)
                    {
                        // Case-insensitive name comparison, as in the import loop.
                        foundMatch = reposDir.Name.Equals(dstDir.Name, StringComparison.InvariantCultureIgnoreCase);
                        if (foundMatch)
                            break;
                    }

                    if (!foundMatch)
                    {
                        // Requires a loaded channel list: without channels no new plugin is added
                        // from the repository.
                        bool enabledPlugin =
                            channels != null 
                            && channels.Exists(ch => CoreAddinManager.IsServiceNameMatch(reposDir.Name, ch.ServiceName));

                        // Only repository plugins referenced by a channel and not yet installed
                        // reach the copy.
                        if (enabledPlugin)
                        {
                            var dstPluginDir = new DirectoryInfo(Path.Combine(userBaseDir.FullName, reposDir.Name));
                            bool s_dstExists = false;
                            if (dstPluginDir.Exists)
                                s_dstExists = dstPluginDir.GetFiles(dstPluginDir.Name + ".dll").Length != 0;

                            //Enabled but not in use
                            if (!s_dstExists)
                                Utils.CopyPlugin(reposDir.FullName, dstPluginDir.FullName, Utils.CopyFolderOptions.SkipNewer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends the import; flags already set are still
                // returned.
                Utils.WriteToDebugView("Failed importing plugins\r\n" + ex);
                if (console)
                    System.Console.WriteLine("Failed importing plugins\r\n" + ex);
            }

            // 0 means the user folder already existed and nothing was imported from an old
            // location.
            return flResult;
        }
        #endregion

        #region Path info
        /// <summary>
        /// Cache fields for the path properties below. None is ever cleared, so a path keeps the
        /// Email and product values in effect at its first read.
        /// </summary>
        private static string _userBasePathNonPTR;
        private static string _userBasePath;
        private static string _userBasePathOld;
        private static string _allUsersBasePathOld;
        private static string _allUsersBasePath;
        private static string _allUsersBasePathNonPTR;
        private static string _culturePath;
        private static string _swfPluginsPath;
        private static string _broadcastPluginsPath;
        private static string _plgPluginsPath;
        private static string _plgRepositoryPath;
        private static string _extensionsPath;
        private static string _extRepositoryPath;
        private static string _appDataSmlPathOld;
        private static string _appDataSmlPath;
        private static string _appDataPathOld;
        private static string _appDataPathNonPTR;
        private static string _appDataPath;

        /// <summary>
        /// Chooses between console output and message boxes for folder-creation errors;
        /// ImportBroadcastPluginsFromOldLocation sets it.
        /// </summary>
        internal static bool Console;

        /// <summary>
        /// AppDataPathNonPTR joined with Email; Path.Combine throws if Email is null.
        /// </summary>
        internal static string UserBasePathNonPTR
        {
            get
            {
                if (String.IsNullOrEmpty(_userBasePathNonPTR))
                    _userBasePathNonPTR = Path.Combine(AppDataPathNonPTR, Email);
                return _userBasePathNonPTR;
            }
        }

        /// <summary>
        /// C:\Users\Username\Local Settings\Application Data\QuameLix\ProductNameShort\Email\
        /// </summary>
        internal static string UserBasePath
        {
            get
            {
                // Cached on first read, so a later change to Email does not change this path.
                if (String.IsNullOrEmpty(_userBasePath))
                    _userBasePath = Path.Combine(AppDataPath, Email);
                return _userBasePath;
            }
        }

        /// <summary>
        /// C:\Users\Username\Local Settings\Application Data\CompanyName\QuameLix\Email\
        /// </summary>
        internal static string UserBasePathOld
        {
            get
            {
                // Built on AppDataPathOld, which the import code searches for versioned plugin
                // folders.
                if (String.IsNullOrEmpty(_userBasePathOld))
                    _userBasePathOld = Path.Combine(AppDataPathOld, Email);
                return _userBasePathOld;
            }
        }

        internal static string AllUsersBasePathOld
        {
            get
            {
                // Uses Application.CompanyName, so this path depends on the entry assembly's
                // company attribute.
                if (String.IsNullOrEmpty(_allUsersBasePathOld))
                    _allUsersBasePathOld = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.CompanyName + @"\" + "QuameLix");
                return _allUsersBasePathOld;
            }
        }

        internal static string AllUsersBasePath
        {
            get
            {
                // The source root for CopyPreinstalledPlugins.
                if (String.IsNullOrEmpty(_allUsersBasePath))
                    _allUsersBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuameLix\" + StaticClass.ProductNameShort);
                return _allUsersBasePath;
            }
        }
        internal static string AllUsersBasePathNonPTR
        {
            get
            {
                // Fixed folder name under CommonApplicationData, independent of ProductNameShort.
                if (String.IsNullOrEmpty(_allUsersBasePathNonPTR))
                    _allUsersBasePathNonPTR = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"QuameLix\" + @"Broadcaster");
                return _allUsersBasePathNonPTR;
            }
        }

        private static string email;

        /// <summary>
        /// Get the email set in AppDomain
        /// </summary>
        internal static string Email
        {
            get
            {
                // Falls back to the AppDomain data slot "Email" while no non-empty value is set; a
                // null result is not cached and is read again next time.
                if (String.IsNullOrEmpty(email))
                    email = AppDomain.CurrentDomain.GetData("Email") as string;
                return email;
            }
            // Setting Email does not reset path caches that have already been filled.
            set { email = value; }
        }

        internal static string AppDataRoot
        {
            get
            {
                // Not cached; it is resolved on every read.
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }
        internal static string AppDataSmlPathOld
        {
            get
            {
                // Built on Application.CompanyName, unlike AppDataSmlPath, which uses a fixed
                // folder name.
                if (String.IsNullOrEmpty(_appDataSmlPathOld))
                    _appDataSmlPathOld = Path.Combine(AppDataRoot, Application.CompanyName);
                return _appDataSmlPathOld;
            }
        }
        internal static string AppDataSmlPath
        {
            get
            {
                if (String.IsNullOrEmpty(_appDataSmlPath))
                {
                    // The path is cached before creation is attempted, so a failed create is
                    // reported only once and the path is still returned.
                    _appDataSmlPath = Path.Combine(AppDataRoot, @"QuameLix");
                    DirectoryInfo smlDataDir = new DirectoryInfo(_appDataSmlPath);
                    if (!smlDataDir.Exists)
                    {
                        try
                        {
                            // Errors are reported and swallowed; later file operations under this
                            // path may then fail.
                            smlDataDir.Create();
                        }
                        catch (Exception ex)
                        {
                            // The localized text is used as a format string with the path and
                            // error message as arguments, on both the console and the message box.
                            if (Utils.Console)
                                System.Console.WriteLine(Localizer.GetLocalizedText("FailureCreatingNonExistingFolder"), _appDataSmlPath, ex.Message);
                            else
                                MessageBox.Show(String.Format(Localizer.GetLocalizedText("FailureCreatingNonExistingFolder"), _appDataSmlPath, ex.Message), Localizer.GetLocalizedText("msgLoginTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                // May return a folder that does not exist if creation failed.
                return _appDataSmlPath;
            }
        }
        internal static string AppDataPathOld
        {
            get
            {
                // Built on AppDataSmlPathOld, which does not create anything.
                if (String.IsNullOrEmpty(_appDataPathOld))
                    _appDataPathOld = Path.Combine(AppDataSmlPathOld, "QuameLix");
                return _appDataPathOld;
            }
        }
        internal static string AppDataPathNonPTR
        {
            get
            {
                // Child of AppDataSmlPath, so reading it may create the parent folder, but this
                // folder itself is not created.
                if (String.IsNullOrEmpty(_appDataPathNonPTR))
                    _appDataPathNonPTR = Path.Combine(AppDataSmlPath, "Broadcaster");
                return _appDataPathNonPTR;
            }
        }
        internal static string AppDataPath
        {
            get
            {
                if (String.IsNullOrEmpty(_appDataPath))
                {
                    // Per-product folder that UserBasePath builds on; created here with the same
                    // report-and-continue handling as AppDataSmlPath.
                    _appDataPath = Path.Combine(AppDataSmlPath, StaticClass.ProductNameShort);
                    DirectoryInfo appDataDir = new DirectoryInfo(_appDataPath);
                    if (!appDataDir.Exists)
                    {
                        try
                        {
                            appDataDir.Create();
                        }
                        catch (Exception ex)
                        {
                            // Same report path as AppDataSmlPath: console output in console mode,
                            // otherwise a warning dialog.
                            if (Utils.Console)
                                System.Console.WriteLine(Localizer.GetLocalizedText("FailureCreatingNonExistingFolder"), _appDataPath, ex.Message);
                            else
                                MessageBox.Show(String.Format(Localizer.GetLocalizedText("FailureCreatingNonExistingFolder"), _appDataPath, ex.Message), Localizer.GetLocalizedText("msgLoginTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                }
                return _appDataPath;
            }
        }

        /// <summary>
        /// Copies the preinstalled plugins from the newest versioned all-users folder into a
        /// versioned user folder.
        /// </summary>
        private static void CopyPreinstalledPluginsOld(string dirName)
        {
            // Nothing to copy when the old all-users root is absent.
            if (!Directory.Exists(Utils.AllUsersBasePathOld))
                return;

            // Reading PluginVerSuffix here also sets _coreVer, which the next check relies on.
            DirectoryInfo dstPluginsDir = new DirectoryInfo(Path.Combine(Utils.UserBasePath, dirName + Utils.PluginVerSuffix));
            if (dstPluginsDir.Exists)
            {
                // When the versioned destination already exists and the suffix is empty or the
                // core version is at most 1.1, the method stops without copying.
                if (String.IsNullOrEmpty(Utils.PluginVerSuffix) || _coreVer <= new Version(1, 1))
                    return;// It's ok while core version is lesser than version when plugin system can load plugins from different directories
            }

            decimal srcVer;
            // An empty suffix (core below 1.1) fails to parse, so nothing is copied in that case.
            if (!decimal.TryParse(Utils.PluginVerSuffix, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out srcVer))
                return;

            DirectoryInfo srcPluginsDir;
            do
            {// for reqards with suffix .1 goes .0, e.g. 2.10 for 2.1
                // Unlike the import search, this tries the current version first: for "2.0" it
                // checks "…2.0", then "…1.9", down to "…1.1".
                srcPluginsDir = new DirectoryInfo(Path.Combine(Utils.AllUsersBasePathOld, (dirName + (srcVer < 1.1M ? "" : srcVer.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)))));
                // The decrement happens after building the path, so the loop condition sees the
                // next version to try.
                srcVer = srcVer - (decimal)0.1;
                if (srcPluginsDir.Exists)
                {
                    // Only the first folder found is copied; CopyFolder keeps files already in the
                    // destination.
                    Utils.CopyFolder(srcPluginsDir.FullName, dstPluginsDir.FullName, Utils.CopyFolderOptions.SkipNewer);
                    return;
                }
            } while (srcVer >= 1.1M);
        }
        /// <summary>
        /// Copies the unversioned all-users plugin folder into the user's folder and returns
        /// whether that source existed, which tells the caller whether to fall back to the old
        /// layout.
        /// </summary>
        private static bool CopyPreinstalledPlugins(string dirName)
        {
            bool exists_src = false;
            if (!Directory.Exists(Utils.AllUsersBasePath))
                return exists_src;

            DirectoryInfo dstPluginsDir = new DirectoryInfo(Path.Combine(Utils.UserBasePath, dirName));

            DirectoryInfo srcPluginsDir = new DirectoryInfo(Path.Combine(Utils.AllUsersBasePath, dirName));
            // The assignment records whether the source exists, and that value is returned even
            // after the copy runs.
            if (exists_src = srcPluginsDir.Exists)
            {
                Utils.CopyFolder(srcPluginsDir.FullName, dstPluginsDir.FullName, Utils.CopyFolderOptions.SkipNewer);
            }
            // false when either the all-users root or the plugin folder under it is missing.
            return exists_src;
        }

        #endregion

        /// <summary>
        /// Clears the read-only flag by setting the attributes to Normal, which also drops any
        /// other attributes; errors, including a missing file, are ignored.
        /// </summary>
        public static void SetFilePropertiesToNormal(string path)
        {
            try
            {
                if (File.Exists(path))
                    if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        File.SetAttributes(path, FileAttributes.Normal);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Encrypts only strings that parse as XML; anything else, or an encryption failure, comes
        /// back unchanged.
        /// </summary>
        internal static string XMLEncrypt(string strxml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // The parse only checks the input; the original string, not a serialized form of
                // doc, is what gets encrypted.
                doc.LoadXml(strxml);
                return Encrypt(strxml, GetSymAlg());
            }
            catch
            {
            }
            // Returned both for non-XML input and when encryption throws.
            return strxml;
        }

        /// <summary>
        /// Inverse of XMLEncrypt: input that already parses as XML is treated as plaintext and
        /// returned as is; otherwise decryption is tried.
        /// </summary>
        internal static string XMLDecrypt(string strencxml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Parsing successfully means the text was never encrypted, so decryption is
                // skipped.
                doc.LoadXml(strencxml);
                return strencxml;
            }
            catch
            {
            }
            try
            {
                // Uses the same algorithm source as XMLEncrypt, so the two form a round trip.
                return Decrypt(strencxml, GetSymAlg());
            }
            catch
            {
            }
            // On decryption failure the ciphertext itself is returned, so callers cannot tell
            // failure from success by the return type.
            return strencxml;
        }

        /// <summary>
        /// Delegates to Cryptography.Encrypt with the given algorithm.
        /// </summary>
        public static string Encrypt(string plainText, SymmetricAlgorithm key)
        {
            return Cryptography.Encrypt(plainText, key);
        }

        /// <summary>
        /// Uses the default algorithm from GetSymAlg, matching the one-argument Decrypt.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            return Encrypt(plainText, Utils.GetSymAlg());
        }

        /// <summary>
        /// id is passed through to Cryptography.Decrypt unchanged; null is the default.
        /// </summary>
        internal static string Decrypt(string cipherText, SymmetricAlgorithm key, string id = null)
        {
            return Cryptography.Decrypt(cipherText, key, id);
        }

        internal static string Decrypt(string cipherText, string id = null)
        {
            return Decrypt(cipherText, GetSymAlg(), id);
        }

        /// <summary>
        /// Single source of the default algorithm for every encrypt and decrypt overload here.
        /// </summary>
        internal static SymmetricAlgorithm GetSymAlg()
        {
            return Cryptography.GetSymAlg();
        }

        /// <summary>
        /// Forwards to the framework's WriteToDebugView; the copy and import code logs through
        /// this.
        /// </summary>
        internal static void WriteToDebugView(string message)
        {
            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message);
        }

        /// <summary>
        /// Folder name that CulturePath appends to the startup path.
        /// </summary>
        internal const string CulturesFolderName = "Cultures";
    }
}
