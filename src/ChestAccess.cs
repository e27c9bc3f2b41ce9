/*
 * Decides whether a hovered chest or cart may show its contents, and remembers which chests the
 * player has opened. Locked applies the game's own container check and then the ward check.
 * Unknown hides any container not built by a player until its network id is in the opened set.
 * RememberOpened fills that set and saves it into the player's m_customData as one comma-joined
 * string.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace ChestPeek
{
    /// The chest under the cursor, and whether the player is allowed to have a look into it.
    internal static class ChestAccess
    {
        private const string OpenedKey = "ChestPeek_Opened";
        private const char OpenedSeparator = ',';

        private const float NoRadius = 0f;
        private const bool NoFlash = false;
        private const bool NotWardCheck = false;

        private static readonly AccessTools.FieldRef<Container, ZNetView> viewOf =
            AccessTools.FieldRefAccess<Container, ZNetView>("m_nview");
        private static readonly AccessTools.FieldRef<Container, Piece> pieceOf =
            AccessTools.FieldRefAccess<Container, Piece>("m_piece");
        private static readonly AccessTools.FieldRef<Vagon, Container> cartContainer =
            AccessTools.FieldRefAccess<Vagon, Container>("m_container");
        private static readonly AccessTools.FieldRef<InventoryGui, Container> openContainer =
            AccessTools.FieldRefAccess<InventoryGui, Container>("m_currentContainer");

        /// <summary>
        /// One shared set serves only the player held in openedOwner. OpenedBy reloads it whenever
        /// a different player asks, so it should be read through OpenedBy and not directly.
        /// </summary>
        private static readonly HashSet<string> opened = new HashSet<string>();
        private static Player openedOwner;

        private static readonly Func<Container, long, bool> mayOpen =
            AccessTools.MethodDelegate<Func<Container, long, bool>>(
                AccessTools.Method(typeof(Container), "CheckAccess", new[] { typeof(long) }));

        /// The chest the cursor is on — or, with <see cref="ChestPeekPlugin.ShowCarts"/>, the
        /// container of the cart the cursor is on.
        internal static Container Hovered(GameObject hover)
        {
            Container found = hover.GetComponentInParent<Container>();
            if (found != null) return found;

            // This is reached only when no Container sits on or above the hovered object, and
            // carts are looked up only when ShowCarts is on.
            if (!ChestPeekPlugin.ShowCarts.Value) return null;

            Vagon cart = hover.GetComponentInParent<Vagon>();
            return cart != null ? cartContainer(cart) : null;
        }

        /// True when the chest may not be opened at all: another player's private chest,
        /// or one inside a ward the player can't build in.
        internal static bool Locked(Container container, Player player)
        {
            if (!ChestPeekPlugin.RespectAccess.Value) return false;
            // The game's per-player container check runs first. Only when it passes is the ward at
            // the chest's position tested, with zero radius and both flags off.
            if (!mayOpen(container, player.GetPlayerID())) return true;

            return !PrivateArea.CheckAccess(container.transform.position, NoRadius,
                NoFlash, NotWardCheck);
        }

        /// True when the chest is one the player has never opened themselves.
        internal static bool Unknown(Container container)
        {
            if (!ChestPeekPlugin.HideUnopened.Value) return false;
            if (container.GetComponent<TombStone>() != null) return false;
            if (BuiltByPlayer(container)) return false;

            // A container without a valid network id can't be matched against the opened set, so
            // it stays hidden. With no local player the set comes back empty, so every chest not
            // built by a player counts as unknown.
            string id = IdOf(container);
            return id == null || !OpenedBy(Player.m_localPlayer).Contains(id);
        }

        /// Records the open chest as one the player has opened themselves.
        internal static void RememberOpened(Player player)
        {
            InventoryGui gui = InventoryGui.instance;
            if (player == null || gui == null || !gui.IsContainerOpen()) return;

            Container container = openContainer(gui);
            if (container == null || BuiltByPlayer(container)) return;

            string id = IdOf(container);
            // Add returns false for an id already present, which skips rewriting the stored
            // string. Otherwise the whole set is joined, so ids a and b are stored as "a,b".
            if (id == null || !OpenedBy(player).Add(id)) return;

            player.m_customData[OpenedKey] =
                string.Join(OpenedSeparator.ToString(), opened);
        }

        private static bool BuiltByPlayer(Container container)
        {
            if (container.GetComponent<TombStone>() != null) return true;
            // When the container's own piece field is empty, this falls back to a Piece higher in
            // the hierarchy. Tombstones count as built, so HideUnopened never hides them.
            Piece piece = pieceOf(container) ?? container.GetComponentInParent<Piece>();
            return piece != null && piece.IsPlacedByPlayer();
        }

        private static HashSet<string> OpenedBy(Player player)
        {
            if (player == openedOwner) return opened;

            openedOwner = player;
            opened.Clear();
            string stored;
            // RemoveEmptyEntries drops empty pieces, so a stored "a,,b" loads as a and b. A player
            // with no stored key starts with an empty set.
            if (player != null && player.m_customData.TryGetValue(OpenedKey, out stored))
                opened.UnionWith(stored.Split(
                    new[] { OpenedSeparator }, StringSplitOptions.RemoveEmptyEntries));
            return opened;
        }

        private static string IdOf(Container container)
        {
            ZNetView view = viewOf(container);
            return view != null && view.IsValid() ? view.GetZDO().m_uid.ToString() : null;
        }
    }
}
