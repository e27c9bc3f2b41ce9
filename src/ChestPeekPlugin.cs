/*
 * Registers the plugin's settings with BepInEx, then adds the PeekPanel component once they are
 * all bound. The gameplay switches go through BindShared, so they are registered as
 * server-controlled when the config sync plugin is installed. Layout, text and the Enabled switch
 * stay local to each client. Every call into ConfigSyncCompat is guarded by ConfigSyncAvailable,
 * and Initialize runs before any entry is registered with it.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace ChestPeek
{
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency(ConfigSyncGuid, BepInDependency.DependencyFlags.SoftDependency)]
    public class ChestPeekPlugin : BaseUnityPlugin
    {
        public const string Guid = "com.drabevex.chestpeek";
        public const string Name = "Chest Peek";
        public const string Version = "1.0.0";

        /// <summary>
        /// This plugin id is looked up among the chainloader's loaded plugins. It is also declared
        /// as a soft dependency, so that plugin loads first when it is present.
        /// </summary>
        internal const string ConfigSyncGuid = "_shudnal.ConditionalConfigSync";
        internal static bool ConfigSyncAvailable;

        internal static ConfigEntry<bool> ModEnabled;
        private static ConfigEntry<bool> ConfigLockedEntry;

        internal static ConfigEntry<int> Columns;
        internal static ConfigEntry<int> Rows;
        internal static ConfigEntry<float> Scale;
        internal static ConfigEntry<float> HorizontalOffset;
        internal static ConfigEntry<float> VerticalOffset;
        internal static ConfigEntry<bool> ShowTotal;
        internal static ConfigEntry<string> TotalText;

        internal static ConfigEntry<bool> HideUnopened;
        internal static ConfigEntry<bool> RespectAccess;
        internal static ConfigEntry<bool> ShowCarts;
        internal static ConfigEntry<bool> ShowArmorStands;

        private const int DefaultColumns = 6;
        private const int DefaultRows = 3;
        private const int MaxGridSide = 12;
        private const float DefaultScale = 0.6f;
        private const float MinScale = 0.25f;
        private const float MaxScale = 1.5f;
        private const float DefaultVerticalOffset = -6f;
        private const float MaxOffset = 1000f;

        private void Awake()
        {
            // This check runs before anything touches ConfigSyncCompat, whose methods name types
            // from the sync assembly. The order here means Initialize has created the sync object
            // before the lock entry and the shared entries are added.
            ConfigSyncAvailable = BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey(ConfigSyncGuid);
            if (ConfigSyncAvailable) ConfigSyncCompat.Initialize(Guid, Name, Version);

            // The lock setting is bound even without the sync plugin, so it exists in the config
            // file. It is registered as the locking entry only when that plugin is loaded.
            ConfigLockedEntry = Config.Bind("General", "Lock Configuration", true,
                "If on, the configuration is locked and can be changed by server admins only. Requires ConditionalConfigSync.");
            if (ConfigSyncAvailable) ConfigSyncCompat.AddLockingConfigEntry(ConfigLockedEntry);

            ModEnabled = Config.Bind("General", "Enabled", true,
                "Show what is inside a chest when you look at it.");

            HideUnopened = BindShared("General", "HideUnopenedChests", true,
                "Chests you didn't build, like the ones in dungeons and villages, show nothing until you have opened them yourself.");
            RespectAccess = BindShared("General", "RespectAccess", true,
                "Chests you can't open, like other players' private chests or chests inside someone else's ward, show nothing.");
            ShowCarts = BindShared("General", "ShowCarts", true,
                "Also peek into carts.");
            ShowArmorStands = BindShared("General", "ShowArmorStands", true,
                "Also show what is hanging on armor stands.");

            // Columns and Rows are each held to 1 through 12, so the grid shows at most 144 icons.
            // The defaults give 6 by 3, which is 18 icons.
            Columns = Config.Bind("Layout", "Columns", DefaultColumns,
                new ConfigDescription("Item icons per row.", new AcceptableValueRange<int>(1, MaxGridSide)));
            Rows = Config.Bind("Layout", "Rows", DefaultRows,
                new ConfigDescription("Rows of item icons. When a chest holds more kinds of items than fit, the last icon shows how many more there are.",
                    new AcceptableValueRange<int>(1, MaxGridSide)));
            // Scale is kept between 0.25 and 1.5, and both offsets are kept between -1000 and
            // 1000.
            Scale = Config.Bind("Layout", "Scale", DefaultScale,
                new ConfigDescription("Size of the icons compared to the game's own chest window. 1 is the same size.",
                    new AcceptableValueRange<float>(MinScale, MaxScale)));
            HorizontalOffset = Config.Bind("Layout", "HorizontalOffset", 0f,
                new ConfigDescription("How far right of the game's hover text the icons sit. Negative moves them left.",
                    new AcceptableValueRange<float>(-MaxOffset, MaxOffset)));
            VerticalOffset = Config.Bind("Layout", "VerticalOffset", DefaultVerticalOffset,
                new ConfigDescription("How far below the game's hover text the icons sit. More negative moves them further down.",
                    new AcceptableValueRange<float>(-MaxOffset, MaxOffset)));
            ShowTotal = Config.Bind("Layout", "ShowTotal", true,
                "Show how many items are inside in total under the icons.");

            TotalText = Config.Bind("Text", "Total", "{0} items",
                "The total under the icons. {0} is the number of items.");

            // This is added last, after every entry above is bound. Unity runs the component's
            // Awake during AddComponent, so it already sees every setting assigned.
            gameObject.AddComponent<PeekPanel>();
        }

        private ConfigEntry<T> BindShared<T>(string section, string key, T defaultValue, string description)
        {
            // Every shared entry is registered with serverControlled set to true, and
            // ConfigSyncCompat maps that to the server-controlled sync mode.
            ConfigEntry<T> entry = Config.Bind(section, key, defaultValue, description);
            if (ConfigSyncAvailable) ConfigSyncCompat.AddConfigEntry(entry, true);
            return entry;
        }
    }
}
