using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChestPeek
{
    /// The grid of item icons under the game's hover text, showing what the chest, cart or armor
    /// stand under the cursor holds.
    internal class PeekPanel : MonoBehaviour
    {
        /// The last cell's text when more kinds of items than cells: {0} is the number not shown.
        private const string MoreText = "+{0}";

        private RectTransform panel;
        private TMP_Text totalText;
        private readonly List<Image> icons = new List<Image>();
        private readonly List<TMP_Text> amounts = new List<TMP_Text>();

        private void Update()
        {
            Player player = Player.m_localPlayer;
            ChestAccess.RememberOpened(player);

            if (panel == null)
            {
                if (Hud.instance == null) return;
                Build();
            }

            List<ItemDrop.ItemData> items =
                ChestPeekPlugin.ModEnabled.Value && player != null ? Contents(player) : null;
            panel.gameObject.SetActive(items != null && items.Count > 0);
            if (panel.gameObject.activeSelf) Fill(items);
        }

        /// What the hovered chest, cart or armor stand shows, or null when it shows nothing.
        private static List<ItemDrop.ItemData> Contents(Player player)
        {
            GameObject hover = player.GetHoverObject();
            if (hover == null) return null;

            Container container = ChestAccess.Hovered(hover);
            if (container != null)
                return ChestAccess.Locked(container, player) || ChestAccess.Unknown(container)
                    ? null
                    : container.GetInventory().GetAllItems();

            ArmorStand stand = StandContents.Hovered(hover);
            return stand != null ? StandContents.Items(stand).ConvertAll(drop => drop.m_itemData) : null;
        }

        private void Build()
        {
            panel = NewChild("ChestPeek", Hud.instance.m_hoverName.transform);
            // Its top left corner sits at the hover text's bottom left corner.
            panel.anchorMin = panel.anchorMax = new Vector2(0f, 0f);
            totalText = NewChild("Total", panel).gameObject.AddComponent<TextMeshProUGUI>();
        }

        private void AddCell()
        {
            Image icon = NewChild("Icon", panel).gameObject.AddComponent<Image>();
            icons.Add(icon);
            amounts.Add(NewChild("Amount", icon.transform).gameObject.AddComponent<TextMeshProUGUI>());
        }

        /// A UI object placed by its top left corner from its parent's top left corner.
        private static RectTransform NewChild(string name, Transform parent)
        {
            RectTransform child = new GameObject(name).AddComponent<RectTransform>();
            child.SetParent(parent, false);
            child.anchorMin = child.anchorMax = child.pivot = new Vector2(0f, 1f);
            return child;
        }

        private void Fill(List<ItemDrop.ItemData> items)
        {
            float scale = ChestPeekPlugin.Scale.Value;
            panel.localScale = new Vector3(scale, scale, 1f);
            panel.anchoredPosition = new Vector2(ChestPeekPlugin.HorizontalOffset.Value,
                ChestPeekPlugin.VerticalOffset.Value);

            // One cell per kind of item, in the order the kinds first appear, stacks summed.
            List<IGrouping<string, ItemDrop.ItemData>> kinds = items.GroupBy(item => item.m_shared.m_name).ToList();
            int columns = ChestPeekPlugin.Columns.Value;
            int shown = Math.Min(kinds.Count, columns * ChestPeekPlugin.Rows.Value);
            float space = InventoryGui.instance.m_containerGrid.m_elementSpace;
            while (icons.Count < shown) AddCell();
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].gameObject.SetActive(i < shown);
                if (i >= shown) continue;

                bool more = i == shown - 1 && shown < kinds.Count;
                icons[i].enabled = !more;
                icons[i].sprite = kinds[i].First().GetIcon();
                amounts[i].text = more
                    ? string.Format(MoreText, kinds.Count - i)
                    : kinds[i].Sum(item => item.m_stack).ToString();
                RectTransform cell = (RectTransform)icons[i].transform;
                cell.anchoredPosition = new Vector2(i % columns * space, -(i / columns) * space);
                cell.sizeDelta = new Vector2(space, space);
            }

            totalText.gameObject.SetActive(ChestPeekPlugin.ShowTotal.Value);
            totalText.text = string.Format(ChestPeekPlugin.TotalText.Value, items.Sum(item => item.m_stack));
            ((RectTransform)totalText.transform).anchoredPosition =
                new Vector2(0f, -((shown - 1) / columns + 1) * space);
        }
    }
}
