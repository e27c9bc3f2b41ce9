using System.Runtime.CompilerServices;
using BepInEx.Configuration;
using ConditionalConfigSync;

namespace ChestPeek
{
    /// Everything that names types from the ConfigSync assembly lives here and is only
    /// entered once the caller has checked the dependency is loaded — without that this
    /// plugin would not load at all without ConfigSync.
    internal static class ConfigSyncCompat
    {
        /// <summary>
        /// Typed as object so that the field itself names no ConfigSync type.
        /// </summary>
        private static object configSync;

        /// <summary>
        /// NoInlining keeps ConfigSync types out of the callers' bodies, so compiling Awake does
        /// not need that assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize(string guid, string name, string version)
        {
            ConfigSync sync = new ConfigSync(guid);
            sync.DisplayName = name;
            sync.CurrentVersion = version;
            sync.MinimumRequiredVersion = version;
            sync.ModRequired = false;
            sync.ModRequirementMode = ModRequirementMode.OnMatchingMod;
            configSync = sync;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLockingConfigEntry(ConfigEntry<bool> entry)
        {
            ((ConfigSync)configSync).AddLockingConfigEntry(entry);
        }

        /// <summary>
        /// When serverControlled is false, the entry maps to IgnoredByClient instead of
        /// ServerIsAlwaysRight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddConfigEntry<T>(ConfigEntry<T> entry, bool serverControlled)
        {
            ((ConfigSync)configSync).AddConfigEntry(entry,
                serverControlled ? ConfigSyncMode.ServerIsAlwaysRight : ConfigSyncMode.IgnoredByClient);
        }
    }
}
