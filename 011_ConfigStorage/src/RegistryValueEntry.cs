/*
 * Plain holder for one registry value: its name, data, key path, a label and its kind, which stays
 * None until set.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 0105
#pragma warning disable 1607

namespace ConfigStorage
{
    internal class RegistryValueEntry
    {
        public String ValueName;

        public Object Value;

        public String KeyPath;

        public String Label;

        public Microsoft.Win32.RegistryValueKind ValueKind = RegistryValueKind.None;
    }
}
