/*
 * Lists the items hanging on the hovered armor stand. It reads the stand's private slot list and
 * its GetAttachedItem method, both bound by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace ChestPeek
{
    /// The armor on a stand, in the order the stand holds it.
    internal static class StandContents
    {
        private const int NoItem = 0;

        private static readonly AccessTools.FieldRef<ArmorStand, ZNetView> viewOf =
            AccessTools.FieldRefAccess<ArmorStand, ZNetView>("m_nview");
        private static readonly FieldInfo slotsField =
            AccessTools.Field(typeof(ArmorStand), "m_slots");

        private static readonly Func<ArmorStand, int, int> attachedItem =
            AccessTools.MethodDelegate<Func<ArmorStand, int, int>>(
                AccessTools.Method(typeof(ArmorStand), "GetAttachedItem", new[] { typeof(int) }));

        internal static ArmorStand Hovered(GameObject hover)
        {
            return ChestPeekPlugin.ShowArmorStands.Value
                ? hover.GetComponentInParent<ArmorStand>()
                : null;
        }

        /// Every filled slot, as the ItemDrop of the item it holds. Empty when the stand
        /// has none.
        internal static List<ItemDrop> Items(ArmorStand stand)
        {
            List<ItemDrop> items = new List<ItemDrop>();

            ZNetView view = viewOf(stand);
            // Without a valid network view or a loaded ObjectDB the items can't be resolved, so an
            // empty list comes back rather than null.
            if (view == null || !view.IsValid() || ObjectDB.instance == null) return items;

            ICollection slots = slotsField.GetValue(stand) as ICollection;
            if (slots == null) return items;

            for (int i = 0; i < slots.Count; i++)
            {
                int hash = attachedItem(stand, i);
                // Each slot index is asked for the item hash it holds, and zero marks an empty
                // slot. With three slots and the middle one empty, the result holds the items of
                // slots 0 and 2 in that order.
                if (hash == NoItem) continue;

                GameObject prefab = ObjectDB.instance.GetItemPrefab(hash);
                ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
                // A hash with no prefab, or a prefab without an ItemDrop, is skipped without
                // error.
                if (drop != null) items.Add(drop);
            }
            return items;
        }
    }
}
