/*
 * Keeps a list of add-in libraries, holding at most one entry per Name through AddOrUpdate, which
 * replaces an entry only when the incoming version is higher. Sort orders entries by
 * DescriptiveName, and JSON output is left to Utils.ToJson.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace BriviRa.Quamelix.AddinFramework.Classes
{
    public class AddinLibraryList : List<AddinLibrary>
    {
        public AddinLibraryList() { }

        public string ToJson()
        {
            return Utils.ToJson(this);
        }

        public void Add(Assembly assembly, string serviceName)
        {
            var al = new AddinLibrary(assembly) { ServiceName = serviceName };
            Add(al);
        }        

        /// <summary>
        /// Matches on Name with ordinal, case-sensitive equality. When the name is found, the entry
        /// is replaced in place only if its Version is higher, compared numerically: "1.2" gives
        /// way to "1.10". An equal or lower version leaves the list unchanged. Both version strings
        /// must parse as System.Version, or the constructor throws.
        /// </summary>
        public void AddOrUpdate(AddinLibrary item)
        {
            var temp = Find(m => m.Name == item.Name);
            if (temp == null)
                Add(item);
            else
                if (new Version(temp.Version) < new Version(item.Version))
                    this[IndexOf(temp)] = item;
        }

        /// <summary>
        /// Uses the DescriptiveName comparison below instead of the default comparer.
        /// </summary>
        public void Sort()
        {
            Sort(CompareByMenuName);
        }

        /// <summary>
        /// Null entries sort before every non-null entry. Two non-null names are compared with
        /// culture-sensitive string.Compare.
        /// </summary>
        private static int CompareByMenuName(AddinLibrary al1, AddinLibrary al2)
        {
            if (al1 == null)
            {
                if (al2 == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (al2 == null)
                    return 1;
                else
                    return string.Compare(al1.DescriptiveName, al2.DescriptiveName);
            }
        }
    }
}
