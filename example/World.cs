/*
 * Builds a small scene of chests, a cart, an armor stand, a tombstone and a ward, loads the
 * plug-in into it and reads back what its panel shows. Item prefabs go into ObjectDB first, since
 * Fill looks each stack up there. The Hud text, the inventory GUI and the local player are set up
 * before the containers. Look hovers a target, plays one frame and turns the panel's active cells
 * into text rows, and Main prints every target this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using ConditionalConfigSync;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChestPeek.Example
{
    /// A small world built as the game builds it, shared by the example and the tests.
    public class World
    {
        private readonly TMP_Text hoverName;
        public readonly InventoryGui inventoryGui;
        public readonly Player player, otherPlayer;
        public readonly GameObject ownChest, unbuiltChest, privateChest, wardedChest, cart, armorStand, tombstone;

        public World()
        {
            // Created first because ObjectDB's Awake sets ObjectDB.instance, which Fill uses to
            // find each stack's shared data.
            ObjectDB objectDB = Add("ObjectDB").AddComponent<ObjectDB>();
            foreach (string name in new[] { "Wood", "Stone", "Flint", "Coins", "HelmetBronze", "ShieldWood" })
            {
                ItemDrop drop = Add(name).AddComponent<ItemDrop>();
                drop.m_itemData.m_shared.m_name = name;
                drop.m_itemData.m_shared.m_icons = new[] { new Sprite { name = name } };
                objectDB.m_items.Add(drop.gameObject);
            }
            Add("Hud").AddComponent<Hud>().m_hoverName = hoverName = Add("HoverName").AddComponent<TextMeshProUGUI>();
            inventoryGui = Add("InventoryGui").AddComponent<InventoryGui>();
            inventoryGui.m_containerGrid = inventoryGui.gameObject.AddComponent<InventoryGrid>();
            inventoryGui.m_containerGrid.m_elementSpace = 70f;
            Player.m_localPlayer = player = Add("Player").AddComponent<Player>();
            otherPlayer = Add("OtherPlayer").AddComponent<Player>();

            // Wood comes in two stacks, 10 and 15, and the tests expect a single Wood 25; the five
            // stacks add up to 10 + 3 + 15 + 4 + 12 = 44.
            ownChest = Chest("Own chest", player, 0f, "Wood", 10, "Stone", 3, "Wood", 15, "Flint", 4, "Coins", 12);
            unbuiltChest = Chest("Unbuilt chest", null, 10f, "Coins", 50, "Flint", 2);
            privateChest = Chest("Private chest", otherPlayer, 20f, "Stone", 40);
            privateChest.GetComponent<Container>().m_privacy = Container.PrivacySetting.Private;
            wardedChest = Chest("Warded chest", player, 200f, "Wood", 5);
            // The ward stands 5 units from the warded chest, inside its default radius of 32, and
            // belongs to otherPlayer, so PrivateArea.CheckAccess refuses the local player there;
            // it gets no Container because no stacks are passed.
            Chest("Ward", otherPlayer, 205f).AddComponent<PrivateArea>();
            cart = Chest("Cart", player, 30f);
            Fill(Add("Container", 30f, cart.transform), "Stone", 20, "Wood", 30);
            // Added after the child because Vagon's Awake runs at once and reads GetChild(0),
            // which would throw on an empty child list.
            cart.AddComponent<Vagon>();
            armorStand = Chest("Armor stand", null, 40f);
            ArmorStand stand = armorStand.AddComponent<ArmorStand>();
            stand.SetVisualItem(0, "ShieldWood");
            stand.SetVisualItem(2, "HelmetBronze");
            tombstone = Chest("Tombstone", null, 50f);
            tombstone.AddComponent<TombStone>();
            Fill(tombstone, "Flint", 7);
        }

        private static void Main(string[] args)
        {
            World world = new World();
            world.Load(args.Contains("configsync"));
            foreach (ConfigSync sync in ConfigSync.ConfigSyncs)
                Console.WriteLine("ConfigSync " + sync.Name + ", locked by " + sync.LockingConfigEntry.Definition.Key
                    + string.Concat(sync.Entries.Select(entry => "\n  " + entry.Key.Definition.Key + ": " + entry.Value)));
            foreach (GameObject target in new[] { world.ownChest, world.unbuiltChest, world.privateChest,
                world.wardedChest, world.cart, world.armorStand, world.tombstone })
                world.Print(target);
            world.inventoryGui.Show(world.unbuiltChest.GetComponent<Container>());
            GameObject.PlayFrame();
            world.inventoryGui.Hide();
            Console.WriteLine("(the unbuilt chest is opened for a frame)");
            world.Print(world.unbuiltChest);
        }

        private void Print(GameObject target)
        {
            Console.WriteLine(target.name + ":\n  " + Look(target).Replace("\n", "\n  "));
        }

        /// Loads the plug-in as BepInEx does, after ConditionalConfigSync with configSync.
        public ChestPeekPlugin Load(bool configSync)
        {
            // These registries are static and outlive a World, so without clearing them a second
            // Load would see the previous dependency and sync registrations.
            Chainloader.PluginInfos.Clear();
            ConfigSync.ConfigSyncs.Clear();
            if (configSync) Chainloader.PluginInfos["_shudnal.ConditionalConfigSync"] = new PluginInfo();
            return Add("BepInEx_Manager").AddComponent<ChestPeekPlugin>();
        }

        /// Points the player at target, plays a frame and tells what the panel shows, row by row.
        public string Look(GameObject target)
        {
            Player.m_localPlayer.m_hovering = target;
            GameObject.PlayFrame();
            Transform panel = hoverName.transform.GetChild(0);
            if (!panel.gameObject.activeSelf) return "nothing";

            // Child 0 is the total line, so cells run from index 1. Active cells that share a y
            // position form one row, read left to right by x. A cell whose image is disabled
            // prints only its text, as the "[+2]" cell does.
            List<string> lines = Enumerable.Range(1, panel.childCount - 1).Select(panel.GetChild).Cast<RectTransform>()
                .Where(cell => cell.gameObject.activeSelf).GroupBy(cell => cell.anchoredPosition.y)
                .Select(row => string.Join(" ", row.OrderBy(cell => cell.anchoredPosition.x).Select(cell =>
                    "[" + (cell.GetComponent<Image>().enabled ? cell.GetComponent<Image>().sprite.name + " " : "")
                    + cell.GetChild(0).GetComponent<TMP_Text>().text + "]"))).ToList();
            if (panel.GetChild(0).gameObject.activeSelf) lines.Add(panel.GetChild(0).GetComponent<TMP_Text>().text);
            return string.Join("\n", lines);
        }

        private static GameObject Add(string name, float x = 0f, Transform parent = null)
        {
            GameObject added = new GameObject(name);
            if (parent != null) added.transform.SetParent(parent, false);
            added.transform.position = new Vector3(x, 0f, 0f);
            return added;
        }

        /// <summary>
        /// ZNetView and Piece go on before Fill adds the Container, because Container's Awake looks
        /// them up at once and would otherwise keep null.
        /// </summary>
        private static GameObject Chest(string name, Player builder, float x, params object[] stacks)
        {
            GameObject chest = Add(name, x);
            chest.AddComponent<ZNetView>();
            chest.AddComponent<Piece>().SetCreator(builder != null ? builder.GetPlayerID() : 0);
            return stacks.Length > 0 ? Fill(chest, stacks) : chest;
        }

        /// Adds a container holding stacks given as item name and amount in turn.
        private static GameObject Fill(GameObject holder, params object[] stacks)
        {
            List<ItemDrop.ItemData> items = holder.AddComponent<Container>().GetInventory().GetAllItems();
            // Each name's string hash matches ObjectDB's lookup on the prefab name's hash. A name
            // missing from ObjectDB gives null, and the GetComponent call then throws
            // NullReferenceException.
            for (int i = 0; i < stacks.Length; i += 2)
                items.Add(new ItemDrop.ItemData
                {
                    m_shared = ObjectDB.instance.GetItemPrefab(stacks[i].GetHashCode()).GetComponent<ItemDrop>().m_itemData.m_shared,
                    m_stack = (int)stacks[i + 1]
                });
            return holder;
        }
    }
}
