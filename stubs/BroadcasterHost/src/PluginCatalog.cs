// Part of the broadcaster core's stand-in (see Program.cs): finds the output plug-ins among the
// assemblies of a folder, by their settings class (a ChannelProps with the static ServiceName,
// MenuName and ServiceIcon fields that ChannelProps reads).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using BriviRa.Quamelix.AddinFramework;

namespace BroadcasterHost
{
    /// <summary>
    /// One output plug-in: its settings class and the names and icon that it declares.
    /// </summary>
    public class PluginInfo
    {
        public Assembly Assembly { get; set; }
        public Type SettingsType { get; set; }
        public string ServiceName { get; set; }
        public string MenuName { get; set; }
        public Bitmap ServiceIcon { get; set; }

        public override string ToString()
        {
            return MenuName;
        }
    }

    public class PluginCatalog
    {
        private static readonly string FrameworkName = typeof(ChannelProps).Assembly.GetName().Name;

        public List<PluginInfo> Plugins { get; private set; }

        /// <summary>
        /// Assemblies that could not be loaded or whose settings class failed, with the reason.
        /// </summary>
        public List<string> Problems { get; private set; }

        public PluginCatalog()
        {
            Plugins = new List<PluginInfo>();
            Problems = new List<string>();
        }

        /// <summary>
        /// Loads every assembly of the folder that references the framework and lists each
        /// settings class it holds. A class that another found class derives from, and an assembly
        /// that another plug-in assembly references, are libraries of the plug-ins, not outputs.
        /// </summary>
        public static PluginCatalog Load(string folder)
        {
            var catalog = new PluginCatalog();
            var found = new List<PluginInfo>();
            var files = Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
            foreach (var file in files)
            {
                Assembly asm;
                try
                {
                    AssemblyName.GetAssemblyName(file);
                    asm = Assembly.LoadFrom(file);
                    if (asm.GetName().Name == FrameworkName || !asm.GetReferencedAssemblies().Any(n => n.Name == FrameworkName))
                        continue;
                }
                catch (Exception ex)
                {
                    if (!(ex is BadImageFormatException))
                        catalog.Problems.Add(Path.GetFileName(file) + ": " + ex.Message);
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || !typeof(ChannelProps).IsAssignableFrom(type) || type == typeof(ChannelProps))
                        continue;
                    var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly;
                    var serviceName = type.GetField("ServiceName", flags);
                    var menuName = type.GetField("MenuName", flags);
                    var serviceIcon = type.GetField("ServiceIcon", flags);
                    if (serviceName == null || menuName == null || serviceIcon == null)
                        continue;
                    try
                    {
                        found.Add(new PluginInfo
                        {
                            Assembly = asm,
                            SettingsType = type,
                            ServiceName = Convert.ToString(serviceName.GetValue(null)),
                            MenuName = Convert.ToString(menuName.GetValue(null)),
                            ServiceIcon = serviceIcon.GetValue(null) as Bitmap,
                        });
                    }
                    catch (Exception ex)
                    {
                        catalog.Problems.Add(type.FullName + ": " + (ex.InnerException ?? ex).Message);
                    }
                }
            }
            var pluginAssemblies = found.Select(p => p.Assembly).Distinct().ToList();
            foreach (var p in found)
            {
                bool isBase = found.Any(o => o != p && p.SettingsType.IsAssignableFrom(o.SettingsType));
                bool isLibrary = pluginAssemblies.Any(a => a != p.Assembly && a.GetReferencedAssemblies().Any(n => n.Name == p.Assembly.GetName().Name));
                if (!isBase && !isLibrary)
                    catalog.Plugins.Add(p);
            }
            return catalog;
        }

        /// <summary>
        /// The plug-in whose service name (or menu name) is the one given, ignoring case.
        /// </summary>
        public PluginInfo Find(string name)
        {
            return Plugins.FirstOrDefault(p => string.Equals(p.ServiceName, name, StringComparison.OrdinalIgnoreCase))
                ?? Plugins.FirstOrDefault(p => string.Equals(p.MenuName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The plug-in that a saved channel belongs to.
        /// </summary>
        public PluginInfo FindFor(Channel channel)
        {
            return channel == null ? null : Find(channel.ServiceName);
        }
    }
}
