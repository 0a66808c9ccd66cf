using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace ConfigStorage
{
    /// <summary>
    /// Moves a registry key, with its values and subkeys, to another place and removes the source.
    /// </summary>
    internal static class RegistryKeyMover
    {
        /// <summary>
        /// keyFound tells whether the source key exists; keyMoved whether it was copied and removed.
        /// valuesToWrite (null for none) are set in the target after the copy, each under its KeyPath
        /// relative to the target; skippedValueNames (null for none) are not carried over. Without
        /// overwriteExisting, values the target already holds are kept. A given owner gets full control
        /// of the target key.
        /// </summary>
        internal static void MoveKey(RegistryKey sourceRoot, String sourcePath, RegistryKey targetRoot, String targetPath, IList<RegistryValueEntry> valuesToWrite, IList<String> skippedValueNames, bool overwriteExisting, SecurityIdentifier owner, out bool keyFound, out bool keyMoved)
        {
            // Both flags start false, so an early return or a caught failure reports the key as
            // not moved.
            keyFound = false;
            keyMoved = false;
            using (RegistryKey source = sourceRoot.OpenSubKey(sourcePath, false))
            {
                if (source == null)
                {
                    return;
                }
                keyFound = true;
                try
                {
                    using (RegistryKey target = targetRoot.CreateSubKey(targetPath))
                    {
                        CopyKey(source, target, skippedValueNames, overwriteExisting);
                        if (valuesToWrite != null)
                        {
                            foreach (RegistryValueEntry entry in valuesToWrite)
                            {
                                // An empty KeyPath reopens the target key itself; any other path
                                // is created under the target if it is missing.
                                using (RegistryKey key = string.IsNullOrEmpty(entry.KeyPath) ? targetRoot.CreateSubKey(targetPath) : target.CreateSubKey(entry.KeyPath))
                                {
                                    if (overwriteExisting || key.GetValue(entry.ValueName) == null)
                                    {
                                        // An entry of kind None is written as Unknown, so the type
                                        // of the value picks the registry type.
                                        key.SetValue(entry.ValueName, entry.Value, entry.ValueKind == RegistryValueKind.None ? RegistryValueKind.Unknown : entry.ValueKind);
                                    }
                                }
                            }
                        }
                        if (owner != null)
                        {
                            GrantFullControl(target, owner);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in copying, writing or granting access ends here, before the
                    // delete. The source stays, and the target may be partly written.
                    MigrationHelper.WriteLog(ex.ToString());
                    return;
                }
            }
            // The source handle is already disposed at this point. The source is removed only
            // after the whole copy step succeeded.
            try
            {
                // A source that vanished meanwhile raises nothing, and it still counts as moved.
                sourceRoot.DeleteSubKeyTree(sourcePath, false);
                keyMoved = true;
            }
            catch (Exception ex)
            {
                MigrationHelper.WriteLog(ex.ToString());
            }
        }

        static void CopyKey(RegistryKey source, RegistryKey target, IList<String> skippedValueNames, bool overwriteExisting)
        {
            foreach (String name in source.GetValueNames())
            {
                if (skippedValueNames != null && skippedValueNames.Contains(name))
                {
                    continue;
                }
                if (!overwriteExisting && target.GetValue(name) != null)
                {
                    continue;
                }
                // Environment names are left unexpanded and the kind is carried over, so an
                // ExpandString value is copied as written.
                target.SetValue(name, source.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), source.GetValueKind(name));
            }
            foreach (String subKeyName in source.GetSubKeyNames())
            {
                using (RegistryKey sourceChild = source.OpenSubKey(subKeyName, false))
                using (RegistryKey targetChild = target.CreateSubKey(subKeyName))
                {
                    // The skip list applies to value names at every depth, not only at the top
                    // key.
                    CopyKey(sourceChild, targetChild, skippedValueNames, overwriteExisting);
                }
            }
        }

        static void GrantFullControl(RegistryKey key, SecurityIdentifier owner)
        {
            try
            {
                RegistrySecurity security = key.GetAccessControl();
                // ContainerInherit with no propagation flags covers the key itself and its
                // subkeys.
                security.AddAccessRule(new RegistryAccessRule(owner, RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                key.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                // A failed ACL change is only logged. The move still goes ahead.
                MigrationHelper.WriteLog(ex.ToString());
            }
        }
    }
}
