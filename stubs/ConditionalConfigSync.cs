// Stand-in for the ConditionalConfigSync plug-in: keeps what a plug-in registers with it where the
// host can read it. No network.
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ConditionalConfigSync
{
    public enum ConfigSyncMode { ServerIsAlwaysRight, IgnoredByClient }

    public enum ModRequirementMode { OnMatchingMod }

    public class ConfigSync
    {
        public static readonly List<ConfigSync> ConfigSyncs = new List<ConfigSync>();
        public readonly string Name;
        public string DisplayName, CurrentVersion, MinimumRequiredVersion;
        public bool ModRequired;
        public ModRequirementMode ModRequirementMode;
        public ConfigEntryBase LockingConfigEntry;
        public readonly Dictionary<ConfigEntryBase, ConfigSyncMode> Entries = new Dictionary<ConfigEntryBase, ConfigSyncMode>();

        public ConfigSync(string name)
        {
            Name = name;
            ConfigSyncs.Add(this);
        }

        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) { LockingConfigEntry = lockingConfig; }

        public void AddConfigEntry<T>(ConfigEntry<T> configEntry, ConfigSyncMode mode) { Entries.Add(configEntry, mode); }
    }
}
