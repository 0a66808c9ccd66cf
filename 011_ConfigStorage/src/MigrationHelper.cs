/*
 * Copies per-user registry keys and application data folders to new locations, keeping three logs:
 * a main log mirrored to Trace and the console, a secondary log of each folder created and file
 * copied, and a tertiary log of those that failed. Before each registry move or group of folder
 * copies, CheckDiskSpace compares free space on the drive with a required byte count and may
 * prompt the user; the answer, kept in DRDiskSpace and read through CanContinue, stops later steps
 * after Abort or Ignore. InitializeLogging opens the log files, ReportRunSummary replays the
 * secondary and tertiary texts and may set a failure exit code, and CloseLogs releases the files.
 * ProcessPendingUndoLog reads a line-based undo file back and reverses its entries: values and
 * files at once, then registry keys and directories in reverse order, removing only those left
 * empty.
 */
namespace ConfigStorage
{
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Security.Principal;
    using System.Linq;
    using System.Management;
    using System.Security.Cryptography;
    using QuameLix.CommonUtils;
    using Process = System.Diagnostics.Process;

    internal class MigrationHelper
    {
        public const string QuameLixKeyName = "QuameLix";
        public const string BroadcasterKeyName = "Broadcaster";

        /// <summary>
        /// Main log file; while it is null, WriteLog still reaches Trace and the console.
        /// </summary>
        static StreamWriter mainLogWriter;
        /// <summary>
        /// Optional file copies of the secondary and tertiary logs; null until InitializeLogging
        /// opens them and again after CloseLogs.
        /// </summary>
        static StreamWriter secondaryLogWriter;
        static StreamWriter tertiaryLogWriter;
        /// <summary>
        /// In-memory copies of every line sent to the secondary and tertiary logs, kept even when
        /// no file is open so ReportRunSummary can replay them; each is created on first write and
        /// never cleared here.
        /// </summary>
        static StringBuilder secondaryLogText;
        static StringBuilder tertiaryLogText;
        /// <summary>
        /// Key and directory undo entries held back during the first pass of ProcessPendingUndoLog
        /// and replayed in reverse afterwards; nothing here empties these lists between calls.
        /// </summary>
        static List<String> deferredKeyEntries;
        static List<String> deferredDirectoryEntries;

        /// <summary>
        /// Answer from the last low-space prompt. CheckDiskSpace resets it to None on every call,
        /// so it reflects only the most recent check.
        /// </summary>
        public static DialogResult DRDiskSpace { get; private set; }

        /// <summary>
        /// True unless the last disk check ended with Abort or Ignore. None (no prompt needed or
        /// shown) and Retry both count as able to continue.
        /// </summary>
        static bool CanContinue
        {
            get
            {
                if (DRDiskSpace != DialogResult.Abort)
                {
                    return !(DRDiskSpace == DialogResult.Ignore);
                }
                return false;
            }
        }

        /// <summary>
        /// Opens the three log files in the folder that holds logPath, after checking that the
        /// drive has the required space.
        /// </summary>
        public static void InitializeLogging(String logPath, String processId, String requiredSpace)
        {
            if (string.IsNullOrEmpty(logPath))
            {
                // With no path the message can only reach Trace and the console, since no writer
                // is open yet.
                WriteLog(CompressedStringPool.ReadString(1));
                return;
            }
            // A user who answers Abort or Ignore here leaves all writers null; later logging then
            // goes to Trace, the console and the in-memory texts only.
            CheckDiskSpace(logPath, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            // Only the folder part of logPath is used; the three files are created beside it under
            // pooled names and truncated (append false) on each run.
            logPath = Path.GetDirectoryName(logPath);
            if (Directory.Exists(logPath))
            {
                string filePath = Path.Combine(logPath, CompressedStringPool.ReadString(66));
                mainLogWriter = new StreamWriter(filePath, false);
                // AutoFlush pushes each line to disk at once, so the log holds everything written
                // even if the process ends before CloseLogs.
                mainLogWriter.AutoFlush = true;
                WriteLog(CompressedStringPool.ReadString(101) + filePath + CompressedStringPool.ReadString(168));
                filePath = Path.Combine(logPath, CompressedStringPool.ReadString(171));
                secondaryLogWriter = new StreamWriter(filePath, false);
                secondaryLogWriter.AutoFlush = true;
                filePath = Path.Combine(logPath, CompressedStringPool.ReadString(218));
                tertiaryLogWriter = new StreamWriter(filePath, false);
                tertiaryLogWriter.AutoFlush = true;
            }
            else
            {
                // The folder is not created here; with no writers open, file logging is skipped
                // for the rest of the run.
                WriteLog(CompressedStringPool.ReadString(265) + logPath + CompressedStringPool.ReadString(322));
            }
        }

        /// <summary>
        /// Writes both in-memory log texts to the main log, then decides whether to warn the user
        /// or set a failure exit code based on the disk-space state, the failure code and whether
        /// anything failed.
        /// </summary>
        public static void ReportRunSummary(String processId, String failureCode, String requiredSpace)
        {
            // Each in-memory text is framed by the same pooled line before and after it, even when
            // the text is null and only the two frame lines are written.
            WriteLog(CompressedStringPool.ReadString(355));
            if (secondaryLogText != null)
            {
                WriteLog(secondaryLogText.ToString());
            }
            WriteLog(CompressedStringPool.ReadString(355));
            WriteLog(CompressedStringPool.ReadString(416));
            if (tertiaryLogText != null)
            {
                WriteLog(tertiaryLogText.ToString());
            }
            WriteLog(CompressedStringPool.ReadString(416));
            if (CanContinue)
            {
                // A required space value takes precedence: when present and not equal to the
                // pooled comparison string, only a disk re-check runs and the failure prompt below
                // is skipped.
                if (!string.IsNullOrEmpty(requiredSpace) && !CompressedStringPool.ReadString(477).Equals(requiredSpace))
                {
                    // This re-check can change DRDiskSpace, which the second CanContinue test
                    // below reads; an Abort answer here therefore leads straight to the failure
                    // exit code.
                    CheckDiskSpace(Environment.SystemDirectory, requiredSpace, processId);
                }
                else if (!string.IsNullOrEmpty(failureCode) && !CompressedStringPool.ReadString(477).Equals(failureCode) || tertiaryLogText != null && tertiaryLogText.Length > 0)
                {
                    String ownerProcessId = processId;
                    Boolean waitForWindow = true;
                    QuameLix.CommonUtils.Utils.DoActionWithNativeWindowFromProcessId(ownerProcessId, waitForWindow, (window) =>
                    {
                        // If the callback runs, the Yes/No dialog is shown with the window it
                        // receives as owner.
                        DialogResult answer = MessageBox.Show(window, String.Format(CompressedStringPool.ReadString(2950), CompressedStringPool.ReadString(2975), Environment.NewLine, CompressedStringPool.ReadString(3113)), String.Format(CompressedStringPool.ReadString(3158), CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603)), MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
                        if (answer == DialogResult.No)
                        {
                            // Answering No turns the run into a failure by setting a nonzero,
                            // negative process exit code; Yes leaves the exit code as it was.
                            Environment.ExitCode = unchecked((int)0x80004005);
                        }
                    });
                }
            }
            // Tested again rather than using else, so an Abort from the re-check above is handled
            // too; an Ignore answer leaves the exit code untouched.
            if (!CanContinue)
            {
                if (DRDiskSpace == DialogResult.Abort)
                {
                    Environment.ExitCode = unchecked((int)0x80004005);
                }
            }
        }

        /// <summary>
        /// Flushes and releases the secondary log file and nulls the field, so later secondary
        /// writes only reach the in-memory text.
        /// </summary>
        static void CloseSecondaryLog()
        {
            if (secondaryLogWriter != null)
            {
                secondaryLogWriter.Flush();
                secondaryLogWriter.Close();
                secondaryLogWriter.Dispose();
                secondaryLogWriter = null;
            }
        }

        /// <summary>
        /// Releases all three log files; each field is nulled, so a second call does nothing and
        /// later WriteLog calls fall back to Trace and the console.
        /// </summary>
        public static void CloseLogs()
        {
            if (mainLogWriter != null)
            {
                mainLogWriter.Flush();
                mainLogWriter.Close();
                mainLogWriter.Dispose();
                mainLogWriter = null;
            }
            CloseSecondaryLog();
            if (tertiaryLogWriter != null)
            {
                tertiaryLogWriter.Flush();
                tertiaryLogWriter.Close();
                tertiaryLogWriter.Dispose();
                tertiaryLogWriter = null;
            }
        }

        /// <summary>
        /// Every message goes to Trace and the console; the main file gets it only while
        /// InitializeLogging or GetUndoLogPath has left a writer open.
        /// </summary>
        public static void WriteLog(String message)
        {
            Trace.WriteLine(message);
            Console.WriteLine(message);
            if (mainLogWriter != null)
            {
                mainLogWriter.WriteLine(message);
            }
        }

        /// <summary>
        /// Records created folders and copied files; the text is also kept in memory so
        /// ReportRunSummary can replay it whether or not the file is open.
        /// </summary>
        public static void WriteToSecondaryLog(String message)
        {
            if (secondaryLogWriter != null)
            {
                secondaryLogWriter.WriteLine(message);
            }
            if (secondaryLogText == null)
            {
                secondaryLogText = new StringBuilder();
            }
            secondaryLogText.AppendLine(message);
        }

        /// <summary>
        /// Records operations that failed; a non-empty tertiary text makes ReportRunSummary show
        /// the failure prompt.
        /// </summary>
        public static void WriteToTertiaryLog(String message)
        {
            if (tertiaryLogWriter != null)
            {
                tertiaryLogWriter.WriteLine(message);
            }
            if (tertiaryLogText == null)
            {
                tertiaryLogText = new StringBuilder();
            }
            tertiaryLogText.AppendLine(message);
        }

        /// <summary>
        /// Moves up to two registry keys under HKEY_USERS for the given user SID to a pooled target
        /// path, logging for each key whether it was both found and moved.
        /// </summary>
        public static void RemoveUserRegistryEntries(String argument1, String argument2, String userSid, String versionSuffix, String processId, String requiredSpace, String account)
        {
            // The space check uses the drive of the system folder; after Abort or Ignore nothing
            // is moved.
            CheckDiskSpace(Environment.SystemDirectory, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            bool keyFound = false;
            bool keyMoved = false;
            String keyPath = null;
            // The account may be a SID string or an account name; sid is null when neither
            // resolves.
            SecurityIdentifier sid = ParseSidOrAccount<SecurityIdentifier>(account);
            if (!string.IsNullOrEmpty(userSid))
            {
                // Without a userSid no move runs, keyFound stays false and the not-moved message
                // is logged with nothing after it, since concatenating a null keyPath adds
                // nothing.
                keyPath = String.Format(CompressedStringPool.ReadString(480), userSid);
                RegistryKeyMover.MoveKey(Registry.Users, keyPath, Registry.Users, String.Format(CompressedStringPool.ReadString(549), userSid, CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603)), null, null, true, sid, out keyFound, out keyMoved);
            }
            if (keyFound && keyMoved != false)
            {
                WriteLog(CompressedStringPool.ReadString(626) + keyPath);
            }
            else
            {
                WriteLog(CompressedStringPool.ReadString(679) + keyPath);
            }
            // Both result flags are cleared so the second key is judged only by its own move; the
            // first result is kept in firstKeyMoved.
            keyPath = null;
            bool firstKeyMoved = keyMoved;
            keyFound = keyMoved = false;
            if (!string.IsNullOrEmpty(userSid))
            {
                if (!string.IsNullOrEmpty(versionSuffix))
                {
                    keyPath = String.Format(CompressedStringPool.ReadString(740), userSid, versionSuffix);
                    // The flag passed to MoveKey is true for the first key but becomes false here
                    // once the first key has already moved.
                    RegistryKeyMover.MoveKey(Registry.Users, keyPath, Registry.Users, String.Format(CompressedStringPool.ReadString(549), userSid, CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603)), null, null, !firstKeyMoved, sid, out keyFound, out keyMoved);
                }
                else
                {
                    // With no version suffix, two pooled suffixes are tried in order and the loop
                    // stops at the first key that exists, even if its move failed; the logged path
                    // is the last one tried.
                    foreach (string suffix in (new List<String> { CompressedStringPool.ReadString(837), CompressedStringPool.ReadString(844) }))
                    {
                        keyPath = String.Format(CompressedStringPool.ReadString(740), userSid, suffix);
                        RegistryKeyMover.MoveKey(Registry.Users, keyPath, Registry.Users, String.Format(CompressedStringPool.ReadString(549), userSid, CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603)), null, null, !firstKeyMoved, sid, out keyFound, out keyMoved);
                        if (keyFound)
                        {
                            break;
                        }
                    }
                }
            }
            if (keyFound)
            {
                if (keyMoved)
                {
                    WriteLog(CompressedStringPool.ReadString(626) + keyPath);
                    return;
                }
            }
            WriteLog(CompressedStringPool.ReadString(679) + keyPath);
        }

        /// <summary>
        /// Copies several application data folders from common, roaming and local application data
        /// to pooled target names, checking disk space before each copy and stopping once the user
        /// aborts or ignores.
        /// </summary>
        public static void CleanApplicationFolders(String versionSuffix, String processId, String requiredSpace, String account)
        {
            String commonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            String targetFolderName = CompressedStringPool.ReadString(603);
            String roamingDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String localDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The string form of the resolved SID is passed down so created target folders can be
            // granted access; it is null when the account does not resolve, and then no access is
            // granted.
            String userSid = ParseSidOrAccount<String>(account);
            CheckDiskSpace(commonDataPath, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            bool sourceExists, targetExisted;
            // These four copies use the overload without a version suffix and create the target
            // even when the source is missing.
            CopyFolder(Path.Combine(commonDataPath, CompressedStringPool.ReadString(851)), Path.Combine(commonDataPath, String.Format(CompressedStringPool.ReadString(926), CompressedStringPool.ReadString(590), targetFolderName)), true, userSid, out sourceExists, out targetExisted);
            CheckDiskSpace(commonDataPath, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            CopyFolder(Path.Combine(commonDataPath, CompressedStringPool.ReadString(967)), Path.Combine(commonDataPath, String.Format(CompressedStringPool.ReadString(1016), CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603))), true, userSid, out sourceExists, out targetExisted);
            CheckDiskSpace(commonDataPath, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            CopyFolder(Path.Combine(commonDataPath, String.Format(CompressedStringPool.ReadString(1037), CompressedStringPool.ReadString(1098))), Path.Combine(commonDataPath, String.Format(CompressedStringPool.ReadString(1105), CompressedStringPool.ReadString(590), targetFolderName)), true, userSid, out sourceExists, out targetExisted);
            CheckDiskSpace(roamingDataPath, requiredSpace, processId);
            if (!CanContinue)
            {
                return;
            }
            CopyFolder(Path.Combine(roamingDataPath, String.Format(CompressedStringPool.ReadString(1130), CompressedStringPool.ReadString(1185))), Path.Combine(roamingDataPath, String.Format(CompressedStringPool.ReadString(1222), CompressedStringPool.ReadString(590), targetFolderName)), true, userSid, out sourceExists, out targetExisted);
            // Each subfolder of this local product folder gets three copies, with the subfolder
            // name placed into both source and target paths.
            string localProductPath = Path.Combine(localDataPath, String.Format(CompressedStringPool.ReadString(1255)));
            if (Directory.Exists(localProductPath))
            {
                foreach (String directory in Directory.GetDirectories(localProductPath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    String folderName = directoryInfo.Name;
                    CheckDiskSpace(localDataPath, requiredSpace, processId);
                    if (!CanContinue)
                    {
                        // Break leaves the loop, and with it the method, so no further subfolders
                        // are copied once the user aborts or ignores.
                        break;
                    }
                    // These copies pass createTarget false, so no empty target is created for a
                    // source that does not exist.
                    CopyFolder(Path.Combine(localProductPath, String.Format(CompressedStringPool.ReadString(1298), folderName, "")), Path.Combine(localDataPath, String.Format(CompressedStringPool.ReadString(1345), CompressedStringPool.ReadString(590), targetFolderName, folderName)), versionSuffix, false, userSid, out sourceExists, out targetExisted);
                    CheckDiskSpace(localDataPath, requiredSpace, processId);
                    if (!CanContinue)
                    {
                        break;
                    }
                    CopyFolder(Path.Combine(localProductPath, String.Format(CompressedStringPool.ReadString(1402), folderName, "")), Path.Combine(localDataPath, String.Format(CompressedStringPool.ReadString(1437), CompressedStringPool.ReadString(590), targetFolderName, folderName)), versionSuffix, false, userSid, out sourceExists, out targetExisted);
                    CheckDiskSpace(localDataPath, requiredSpace, processId);
                    if (!CanContinue)
                    {
                        break;
                    }
                    CopyFolder(Path.Combine(localProductPath, String.Format(CompressedStringPool.ReadString(1482), folderName, "")), Path.Combine(localDataPath, String.Format(CompressedStringPool.ReadString(1517), CompressedStringPool.ReadString(590), targetFolderName, folderName)), versionSuffix, false, userSid, out sourceExists, out targetExisted);
                }
            }
        }

        /// <summary>
        /// Resolves the versioned source path and copies it. A given suffix is formatted into the
        /// source path directly; without one, each pooled candidate suffix is tried through this
        /// overload in turn, stopping at the first whose source folder exists.
        /// </summary>
        static void CopyFolder(String sourcePath, String targetPath, String versionSuffix, bool createTarget, String userSid, out bool sourceExists, out bool targetExisted)
        {
            // Out parameters must be assigned on every path; both start false.
            bool initial = false;
            bool sourceInitial = initial;
            targetExisted = initial;
            sourceExists = sourceInitial;
            if (!string.IsNullOrEmpty(versionSuffix))
            {
                String pathFormat = CompressedStringPool.ReadString(1562);
                CopyFolder(String.Format(pathFormat, sourcePath, versionSuffix), targetPath, createTarget, userSid, out sourceExists, out targetExisted);
            }
            else
            {
                foreach (string suffix in (new List<String> { CompressedStringPool.ReadString(837), CompressedStringPool.ReadString(844) }))
                {
                    string currentSuffix = suffix;
                    CopyFolder(sourcePath, targetPath, currentSuffix, createTarget, userSid, out sourceExists, out targetExisted);
                    if (sourceExists)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether path existed before the call, not whether it exists afterwards, and when
        /// asked, creates it and grants access.
        /// </summary>
        static bool EnsureDirectoryExists(String path, bool create, String userSid)
        {
            bool exists = false;
            if (!(exists = Directory.Exists(path)))
            {
                WriteLog(CompressedStringPool.ReadString(1575) + path + CompressedStringPool.ReadString(1622));
                if (create)
                {
                    try
                    {
                        DirectoryInfo createdDirectory = Directory.CreateDirectory(path);
                        // A created folder is recorded in the secondary log and a failed creation
                        // in the tertiary log, with the same pooled format and tag.
                        WriteToSecondaryLog(String.Format(CompressedStringPool.ReadString(1677), CompressedStringPool.ReadString(1692), path));
                    }
                    catch (Exception ex)
                    {
                        WriteLog(CompressedStringPool.ReadString(1699) + ex.ToString());
                        WriteToTertiaryLog(String.Format(CompressedStringPool.ReadString(1677), CompressedStringPool.ReadString(1692), path));
                    }
                    // Access is granted after any creation attempt, whether or not it succeeded.
                    GrantFolderAccess(path, userSid);
                }
            }
            else
            {
                WriteLog(CompressedStringPool.ReadString(1575) + path + CompressedStringPool.ReadString(1750));
            }
            return exists;
        }

        /// <summary>
        /// Copies a folder tree file by file into a target that did not exist before. For example,
        /// a source with two files and one subfolder, and no target, creates the target, copies
        /// both files, then recurses into the subfolder the same way.
        /// </summary>
        static void CopyFolder(String sourcePath, String targetPath, bool createTarget, String userSid, out bool sourceExists, out bool targetExisted)
        {
            bool initial = false;
            bool sourceInitial = initial;
            targetExisted = initial;
            sourceExists = sourceInitial;
            // Every copy attempt is logged with both paths before any check runs.
            WriteLog(String.Concat(new[] { CompressedStringPool.ReadString(1765), sourcePath, CompressedStringPool.ReadString(1832), targetPath, CompressedStringPool.ReadString(168), }));
            bool sourceFound = EnsureDirectoryExists(sourcePath, false, userSid);
            sourceExists = sourceFound;
            if (!sourceFound)
            {
                // With no source, the target is still created when createTarget is set, so callers
                // get an empty folder in place.
                if (createTarget)
                {
                    bool targetFound = EnsureDirectoryExists(targetPath, true, userSid);
                    targetExisted = targetFound;
                }
                return;
            }
            bool targetAlreadyExists = EnsureDirectoryExists(targetPath, true, userSid);
            targetExisted = targetAlreadyExists;
            // A target that already existed is left untouched: nothing is copied into it and its
            // subfolders are not visited.
            if (targetExisted)
            {
                return;
            }
            foreach (string sourceFile in (Directory.GetFiles(sourcePath)))
            {
                string fileName = Path.GetFileName(sourceFile);
                string targetFile = Path.Combine(targetPath, fileName);
                try
                {
                    // Existing files are overwritten; each success goes to the secondary log, and
                    // each failure to the main and tertiary logs without stopping the loop.
                    File.Copy(sourceFile, targetFile, true);
                    WriteToSecondaryLog(String.Format(CompressedStringPool.ReadString(1677), CompressedStringPool.ReadString(1849), targetFile));
                }
                catch (Exception ex)
                {
                    WriteLog(CompressedStringPool.ReadString(1858) + ex.ToString());
                    WriteToTertiaryLog(String.Format(CompressedStringPool.ReadString(1677), CompressedStringPool.ReadString(1849), targetFile));
                }
            }
            foreach (string sourceDirectory in (Directory.GetDirectories(sourcePath)))
            {
                string directoryName = Path.GetFileName(sourceDirectory);
                string targetDirectory = Path.Combine(targetPath, directoryName);
                // The child call sees a target that does not exist yet, because this call has only
                // just created the parent, so its contents are copied too.
                CopyFolder(sourceDirectory, targetDirectory, createTarget, userSid, out bool childSourceExists, out bool childTargetExisted);
            }
        }

        /// <summary>
        /// Runs a pooled external program with a pooled argument string holding path and SID,
        /// logging its output, and waits for it to finish.
        /// </summary>
        static void GrantFolderAccess(String path, String userSid)
        {
            WriteLog(String.Concat(new[] { CompressedStringPool.ReadString(1935), path, CompressedStringPool.ReadString(2028), userSid, CompressedStringPool.ReadString(168), }));
            // With no SID the start line is still logged, but no program runs and no completion
            // line is written.
            if (string.IsNullOrEmpty(userSid))
            {
                return;
            }
            var arguments = new StringBuilder();
            arguments.AppendFormat(CompressedStringPool.ReadString(2053), path, userSid);
            var process = new Process();
            process.ErrorDataReceived += OnProcessError;
            process.OutputDataReceived += OnProcessOutput;
            try
            {
                Process toolProcess = process;
                // Output and error are redirected without a shell or window so their lines can be
                // captured through the two event handlers.
                toolProcess.StartInfo = new ProcessStartInfo
                {
                    FileName = CompressedStringPool.ReadString(2134),
                    Arguments = CompressedStringPool.ReadString(2141) + arguments,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                process.Start();
                // Asynchronous reading starts only after Start, and both streams are drained, so a
                // full buffer cannot block the child process before WaitForExit returns.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                if (!process.HasExited)
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteLog(CompressedStringPool.ReadString(2148) + ex.ToString());
            }
            finally
            {
                // Handlers are detached and the process released whether it succeeded or threw,
                // and the completion line is logged in both cases.
                process.ErrorDataReceived -= OnProcessError;
                process.OutputDataReceived -= OnProcessOutput;
                process.Close();
                process.Dispose();
                WriteLog(CompressedStringPool.ReadString(1935) + path + CompressedStringPool.ReadString(2215));
            }
        }

        /// <summary>
        /// Logs one line of the child's output; when the stream closes the event fires once more
        /// with null Data, which is logged as an empty value.
        /// </summary>
        static void OnProcessOutput(object sender, DataReceivedEventArgs e)
        {
            WriteLog(String.Format(CompressedStringPool.ReadString(2242), e.Data));
        }

        static void OnProcessError(object sender, DataReceivedEventArgs e)
        {
            WriteLog(String.Format(CompressedStringPool.ReadString(2309), e.Data));
        }

        /// <summary>
        /// Reverses the entries of an undo file in two passes. The first pass deletes registry
        /// values and files at once and defers key and directory entries; then directories and keys
        /// are replayed from last to first, so deeper items recorded later are removed before their
        /// parents.
        /// </summary>
        public static void ProcessPendingUndoLog(String logPath)
        {
            // Besides returning the path, this call opens a fresh main log writer; when logPath is
            // empty it returns null, File.Exists returns false, and the not-found message is
            // logged.
            String undoLogPath = GetUndoLogPath(logPath);
            if (File.Exists(undoLogPath))
            {
                using (StreamReader reader = new StreamReader(undoLogPath))
                {
                    String line;
                    // Each line is handled through TryUndoEntry, so one failing entry is logged
                    // and the rest still run.
                    while ((line = reader.ReadLine()) != null)
                    {
                        TryUndoEntry(line, false);
                    }
                }
                if (deferredDirectoryEntries != null)
                {
                    if (deferredDirectoryEntries.Count > 0)
                    {
                        // Directories are replayed before keys, each list from last to first; the
                        // final-pass flag keeps these entries from being deferred again.
                        foreach (string entry in (Enumerable.Reverse(deferredDirectoryEntries)))
                        {
                            TryUndoEntry(entry, true);
                        }
                    }
                }
                if (deferredKeyEntries != null)
                {
                    if (deferredKeyEntries.Count > 0)
                    {
                        foreach (string entry in (Enumerable.Reverse(deferredKeyEntries)))
                        {
                            TryUndoEntry(entry, true);
                        }
                    }
                }
            }
            else
            {
                WriteLog(CompressedStringPool.ReadString(2374) + undoLogPath + CompressedStringPool.ReadString(322));
            }
        }

        /// <summary>
        /// Maps the pooled names of three registry roots to the current user, local machine and
        /// users hives; any other name gives null, which callers skip.
        /// </summary>
        static RegistryKey GetRegistryRoot(String rootName)
        {
            if (rootName == CompressedStringPool.ReadString(2427))
            {
                return Registry.CurrentUser;
            }
            if (rootName == CompressedStringPool.ReadString(2462))
            {
                return Registry.LocalMachine;
            }
            if (rootName == CompressedStringPool.ReadString(2499))
            {
                return Registry.Users;
            }
            return null;
        }

        /// <summary>
        /// Keeps one bad entry from ending the undo run; the entry, the pass flag (1 for final) and
        /// the exception are logged.
        /// </summary>
        static void TryUndoEntry(String entry, bool isFinalPass)
        {
            try
            {
                UndoEntry(entry, isFinalPass);
            }
            catch (Exception ex)
            {
                WriteLog(String.Format(CompressedStringPool.ReadString(2520), entry, isFinalPass ? 1 : 0, ex.ToString()));
            }
        }

        /// <summary>
        /// Dispatches an undo entry by its pooled prefix. Entries are split on a pooled separator
        /// with a limit, so the last field keeps any later separators; entries with fewer fields
        /// than needed, or with an unknown prefix, are ignored.
        /// </summary>
        static void UndoEntry(String entry, bool isFinalPass)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return;
            }
            if (entry.StartsWith(CompressedStringPool.ReadString(2621)))
            {
                // Value entry: tag, root name, subkey path and value name in four fields.
                List<String> parts = entry.Split(new string[] { CompressedStringPool.ReadString(2636) }, 4, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (parts.Count < 4)
                {
                    return;
                }
                Microsoft.Win32.RegistryKey rootKey = GetRegistryRoot(parts[1]);
                if (rootKey != null)
                {
                    Microsoft.Win32.RegistryKey subKey = rootKey.OpenSubKey(parts[2], true);
                    if (subKey != null)
                    {
                        // The false argument makes a missing value a no-op instead of an
                        // exception.
                        subKey.DeleteValue(parts[3], false);
                    }
                }
            }
            else if (entry.StartsWith(CompressedStringPool.ReadString(2639)))
            {
                // File entry: tag and the full file path; a missing file is skipped.
                List<String> parts = entry.Split(new string[] { CompressedStringPool.ReadString(2636) }, 2, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (parts.Count < 2)
                {
                    return;
                }
                if (File.Exists(parts[1]))
                {
                    File.Delete(parts[1]);
                }
            }
            else if (entry.StartsWith(CompressedStringPool.ReadString(2650)))
            {
                // Key entries wait for the final pass, after all values inside them have been
                // deleted.
                if (isFinalPass)
                {
                    List<String> parts = entry.Split(new string[] { CompressedStringPool.ReadString(2636) }, 3, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (parts.Count < 3)
                    {
                        return;
                    }
                    Microsoft.Win32.RegistryKey rootKey = GetRegistryRoot(parts[1]);
                    if (rootKey != null)
                    {
                        Microsoft.Win32.RegistryKey subKey = rootKey.OpenSubKey(parts[2]);
                        if (subKey != null)
                        {
                            // The key is deleted only when it has no values and no subkeys, so
                            // keys holding data not listed in the undo file remain.
                            if ((subKey.ValueCount == 0) && (subKey.SubKeyCount == 0))
                            {
                                rootKey.DeleteSubKey(parts[2]);
                            }
                        }
                    }
                }
                else
                {
                    if (deferredKeyEntries == null)
                    {
                        deferredKeyEntries = new List<String>();
                    }
                    deferredKeyEntries.Add(entry);
                    return;
                }
            }
            else if (entry.StartsWith(CompressedStringPool.ReadString(2665)))
            {
                // Directory entries also wait for the final pass, after the files in them are
                // gone.
                if (isFinalPass)
                {
                    List<String> parts = entry.Split(new string[] { CompressedStringPool.ReadString(2636) }, 2, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (parts.Count < 2)
                    {
                        return;
                    }
                    // Only an empty directory is deleted; a missing one makes the enumeration
                    // throw, which TryUndoEntry logs.
                    if (!System.IO.Directory.EnumerateFileSystemEntries(parts[1]).Any())
                    {
                        Directory.Delete(parts[1]);
                    }
                }
                else
                {
                    if (deferredDirectoryEntries == null)
                    {
                        deferredDirectoryEntries = new List<String>();
                    }
                    deferredDirectoryEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Opens a new main log beside logPath under its own pooled name and returns the undo file
        /// path in the same folder, or null when logPath is empty or its folder is missing.
        /// </summary>
        static String GetUndoLogPath(String logPath)
        {
            String undoLogPath = null;
            if (string.IsNullOrEmpty(logPath))
            {
                WriteLog(CompressedStringPool.ReadString(1));
                return undoLogPath;
            }
            logPath = Path.GetDirectoryName(logPath);
            if (Directory.Exists(logPath))
            {
                string mainLogPath = Path.Combine(logPath, CompressedStringPool.ReadString(2674));
                mainLogWriter = new StreamWriter(mainLogPath, false);
                mainLogWriter.AutoFlush = true;
                WriteLog(CompressedStringPool.ReadString(101) + mainLogPath + CompressedStringPool.ReadString(168));
                // The undo file uses the same pooled name InitializeLogging gives the secondary
                // log file.
                return Path.Combine(logPath, CompressedStringPool.ReadString(171));
            }
            else
            {
                WriteLog(CompressedStringPool.ReadString(265) + logPath + CompressedStringPool.ReadString(322));
            }
            return undoLogPath;
        }

        /// <summary>
        /// Compares free space on the drive of path with requiredSpace in bytes and, while space is
        /// short, prompts with Abort, Retry and Ignore, storing the answer in DRDiskSpace.
        /// </summary>
        public static void CheckDiskSpace(String path, String requiredSpace, String processId)
        {
            DRDiskSpace = DialogResult.None;
            WriteLog(String.Format(CompressedStringPool.ReadString(2715), path, requiredSpace));
            // No path, no required size or a non-integer size skips the check, leaving DRDiskSpace
            // at None so CanContinue stays true.
            if (string.IsNullOrEmpty(requiredSpace) || string.IsNullOrEmpty(path))
            {
                return;
            }
            long requiredBytes = 0;
            if (!long.TryParse(requiredSpace, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out requiredBytes))
            {
                return;
            }
            // Any exception, such as DriveInfo rejecting the root of a network path, ends the
            // check silently with DRDiskSpace as last set.
            try
            {
                var driveRoot = Path.GetPathRoot(path);
                var retryRequested = false;
                // Example: 5000000 bytes required and 4000000 free shows the prompt; Retry reads
                // the drive again and repeats, while Abort or Ignore ends the loop with that
                // answer stored.
                do
                {
                    retryRequested = false;
                    DriveInfo drive = new DriveInfo(driveRoot);
                    if (drive != null)
                    {
                        WriteLog(String.Format(CompressedStringPool.ReadString(2820), driveRoot, drive.AvailableFreeSpace, requiredBytes));
                        if (drive.AvailableFreeSpace < requiredBytes)
                        {
                            string ownerProcessId = processId;
                            bool waitForWindow = true;
                            QuameLix.CommonUtils.Utils.DoActionWithNativeWindowFromProcessId(ownerProcessId, waitForWindow, (window) =>
                            {
                                DRDiskSpace = MessageBox.Show(window, String.Format(CompressedStringPool.ReadString(12196), String.Format(CompressedStringPool.ReadString(12245), requiredBytes, driveRoot), Environment.NewLine, CompressedStringPool.ReadString(12465), CompressedStringPool.ReadString(12564), CompressedStringPool.ReadString(12726)), String.Format(CompressedStringPool.ReadString(3158), CompressedStringPool.ReadString(590), CompressedStringPool.ReadString(603)), MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand);
                                // The flag is set only if the callback runs; if it does not, the
                                // loop ends at once and DRDiskSpace stays None.
                                retryRequested = true;
                            });
                        }
                    }
                    // Enough free space, or no prompt shown, ends the loop without touching
                    // DRDiskSpace.
                    if (!retryRequested)
                    {
                        break;
                    }
                } while (DRDiskSpace == DialogResult.Retry);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves a SID string such as S-1-5-18, or otherwise an account name, to a
        /// SecurityIdentifier, returned as is or as its string form when TResult is String.
        /// </summary>
        public static TResult ParseSidOrAccount<TResult>(String userSid)
        {
            SecurityIdentifier sidFound = null;
            try
            {
                // Parse failures are swallowed so the account-name lookup can be tried next.
                sidFound = new SecurityIdentifier(userSid);
            }
            catch
            {
            }
            if (sidFound == null)
            {
                try
                {
                    NTAccount account = new NTAccount(userSid);
                    // Names that cannot be translated are also swallowed, leaving sidFound null.
                    sidFound = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
                }
                catch
                {
                }
            }
            if (sidFound != null)
            {
                // Only String and SecurityIdentifier convert; for any other TResult the cast
                // throws InvalidCastException.
                if (typeof(TResult) == typeof(String))
                {
                    return (TResult)(object)sidFound.ToString();
                }
                return (TResult)(object)sidFound;
            }
            // When neither form resolves, the result is null for both String and
            // SecurityIdentifier.
            return default(TResult);
        }
    }
}
