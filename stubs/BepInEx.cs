// Stand-in for the BepInEx plug-in loader: the plug-in attributes, the list of loaded plug-ins and
// the settings read from BepInEx/config/<plug-in id>.cfg under the working directory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; }
        public string GUID { get; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { SoftDependency = 2 }
        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class PluginInfo { }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Only reads the file, unlike BepInEx, which also writes it with the default of each bound
        /// setting.
        /// </summary>
        public ConfigFile(string path)
        {
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] parts = line.Split('=', 2);
                if (line.Trim().StartsWith("[")) section = line.Trim().Trim('[', ']');
                else if (parts.Length == 2 && !line.Trim().StartsWith("#")) values[section + "." + parts[0].Trim()] = parts[1].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// A key that the file doesn't set takes its default; values are kept inside their range.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            string text;
            object value = values.TryGetValue(section + "." + key, out text)
                ? Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            AcceptableValueBase range = configDescription.AcceptableValues;
            // Makes a new entry on every call, unlike BepInEx, which gives back the existing entry
            // when the same section and key are bound again.
            return new ConfigEntry<T> { Definition = new ConfigDefinition(section, key), Value = (T)(range?.Clamp(value) ?? value) };
        }
    }

    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key) { Key = key; }
        public string Key { get; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { AcceptableValues = acceptableValues; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase { public abstract object Clamp(object value); }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T min, max;
        public AcceptableValueRange(T minValue, T maxValue) { min = minValue; max = maxValue; }
        public override object Clamp(object value) => min.CompareTo(value) > 0 ? min : max.CompareTo(value) < 0 ? max : value;
    }

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; internal set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Stores a value as given, unlike BepInEx, which clamps it to the acceptable values.
        /// </summary>
        public T Value { get; set; }
    }
}
