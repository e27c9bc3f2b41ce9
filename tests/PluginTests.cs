/*
 * xUnit tests that load the plug-in into a fresh World, change its static options and check the
 * rows Look reports. Each test calls Load first and expects the options to be at their defaults at
 * that point. Opening a chest is simulated with Show, one frame and Hide, and switching the local
 * player checks that the record belongs to one player.
 */
using System.Linq;
using ChestPeek.Example;
using ConditionalConfigSync;
using UnityEngine;
using Xunit;

namespace ChestPeek.Tests
{
    /// The plug-in's options are static, so the tests share one class and run one at a time.
    public class PluginTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own World, while the static
        /// ID counters keep counting across tests.
        /// </summary>
        private readonly World world = new World();

        [Fact]
        public void LoadingRegistersOnlyTheSharedEntriesWithConfigSync()
        {
            world.Load(true);
            ConfigSync sync = ConfigSync.ConfigSyncs.Single();
            Assert.Equal("Lock Configuration", sync.LockingConfigEntry.Definition.Key);
            Assert.Equal(new[] { "HideUnopenedChests", "RespectAccess", "ShowCarts", "ShowArmorStands" },
                sync.Entries.Keys.Select(entry => entry.Definition.Key));
            Assert.All(sync.Entries.Values, mode => Assert.Equal(ConfigSyncMode.ServerIsAlwaysRight, mode));

            Assert.NotNull(new World().Load(false).GetComponent<PeekPanel>());
            // Without the dependency the plug-in still loads but registers no ConfigSync.
            Assert.Empty(ConfigSync.ConfigSyncs);
        }

        [Fact]
        public void ChestShowsEachKindOnceWithItsAmountAndTheTotal()
        {
            world.Load(false);
            Assert.Equal("[Wood 25] [Stone 3] [Flint 4] [Coins 12]\n44 items", world.Look(world.ownChest));
            ChestPeekPlugin.Columns.Value = 3;
            // Three columns push the fourth kind, Coins, onto a second row.
            Assert.Equal("[Wood 25] [Stone 3] [Flint 4]\n[Coins 12]\n44 items", world.Look(world.ownChest));
            ChestPeekPlugin.Rows.Value = 1;
            ChestPeekPlugin.ShowTotal.Value = false;
            // One row of three leaves room for two kinds and a "+2" cell for the two left out,
            // Flint and Coins.
            Assert.Equal("[Wood 25] [Stone 3] [+2]", world.Look(world.ownChest));

            ChestPeekPlugin.ModEnabled.Value = false;
            Assert.Equal("nothing", world.Look(world.ownChest));
            ChestPeekPlugin.ModEnabled.Value = true;
            world.ownChest.GetComponent<Container>().GetInventory().GetAllItems().Clear();
            // An emptied chest reads as nothing even with the plug-in on.
            Assert.Equal("nothing", world.Look(world.ownChest));
        }

        [Fact]
        public void CartShowsItsContainerOnlyWithShowCarts()
        {
            world.Load(false);
            Assert.Equal("[Stone 20] [Wood 30]\n50 items", world.Look(world.cart));
            ChestPeekPlugin.ShowCarts.Value = false;
            Assert.Equal("nothing", world.Look(world.cart));
        }

        [Fact]
        public void ArmorStandShowsItsItemsInSlotOrderOnlyWithShowArmorStands()
        {
            world.Load(false);
            Assert.Equal("[ShieldWood 1] [HelmetBronze 1]\n2 items", world.Look(world.armorStand));
            ChestPeekPlugin.ShowArmorStands.Value = false;
            Assert.Equal("nothing", world.Look(world.armorStand));
        }

        [Fact]
        public void UnbuiltChestShowsOnlyToThePlayerWhoOpenedIt()
        {
            world.Load(false);
            Assert.Equal("nothing", world.Look(world.unbuiltChest));
            // The tombstone has no creator either, yet it shows at once.
            Assert.Equal("[Flint 7]\n7 items", world.Look(world.tombstone));
            world.inventoryGui.Show(world.unbuiltChest.GetComponent<Container>());
            GameObject.PlayFrame();
            world.inventoryGui.Hide();
            Assert.Equal("[Coins 50] [Flint 2]\n52 items", world.Look(world.unbuiltChest));
            // Opening stores the chest's ZDOID text under this key in the opener's custom data.
            Assert.Equal(world.unbuiltChest.GetComponent<ZNetView>().GetZDO().m_uid.ToString(),
                world.player.m_customData["ChestPeek_Opened"]);

            Player.m_localPlayer = world.otherPlayer;
            // The other player has no such record, so the same chest is hidden again.
            Assert.Equal("nothing", world.Look(world.unbuiltChest));
            ChestPeekPlugin.HideUnopened.Value = false;
            Assert.NotEqual("nothing", world.Look(world.unbuiltChest));
        }

        [Fact]
        public void ChestsThePlayerMayNotOpenShowNothing()
        {
            world.Load(false);
            Assert.Equal("nothing", world.Look(world.privateChest));
            // The warded chest is the player's own but lies 5 units from otherPlayer's ward.
            Assert.Equal("nothing", world.Look(world.wardedChest));
            Assert.NotEqual("nothing", world.Look(world.ownChest));
            ChestPeekPlugin.RespectAccess.Value = false;
            Assert.NotEqual("nothing", world.Look(world.privateChest));
        }
    }
}
