// Stand-in for the BepInEx loader's plugin side: BaseUnityPlugin with its Logger, Config and
// Info, the plugin attributes, a ConfigFile that reads the plugin's cfg file and a log source that
// prints to the console. Written from the plugin's calls.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }

        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
    }

    public sealed class PluginInfo
    {
        internal PluginInfo(BepInPlugin metadata) => Metadata = metadata;
        public BepInPlugin Metadata { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>The settings file is BepInEx/config/{GUID}.cfg under the working folder.</summary>
        protected BaseUnityPlugin()
        {
            var metadata = (BepInPlugin)GetType().GetCustomAttributes(typeof(BepInPlugin), false)[0];
            Info = new PluginInfo(metadata);
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Environment.CurrentDirectory, "BepInEx", "config", metadata.GUID + ".cfg"));
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T>
    {
        internal ConfigEntry(T value) => Value = value;
        public T Value { get; set; }
    }

    /// <summary>Reads "[Section]" headers and "Key = Value" lines; '#' starts a comment line.</summary>
    public sealed class ConfigFile
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ConfigFile(string configPath)
        {
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && line.IndexOf('=') is var at && at > 0)
                    _values[section + "\n" + line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
        }

        /// <summary>The value the file holds for the section and key, else the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // BepInEx adds an entry missing from the file, with its default and description, and
            // saves the file. This stub never writes the file and ignores the description.
            if (!_values.TryGetValue(section + "\n" + key, out string text)) return new ConfigEntry<T>(defaultValue);
            object value = typeof(T).IsEnum ? Enum.Parse(typeof(T), text, true) : Convert.ChangeType(text, typeof(T));
            return new ConfigEntry<T>((T)value);
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        /// <summary>
        /// Only prints to the console. BepInEx hands log events to its registered listeners, such
        /// as its log file.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
    }
}
