// Stand-in for the game's own classes: chests, carts, armor stands, wards, players, items and the
// Hud, with only what the plug-in and the example call, and the game's rules for who may open what.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public struct ZDOID
{
    public long UserID;
    public uint ID;
    public override string ToString() => UserID + ":" + ID;
}

public class ZDO { public ZDOID m_uid; }

public class ZNetView : MonoBehaviour
{
    private static uint lastID;
    private ZDO m_zdo;
    private void Awake() { m_zdo = new ZDO { m_uid = new ZDOID { ID = ++lastID } }; }
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class Piece : MonoBehaviour
{
    private long m_creator;
    public void SetCreator(long uid) { m_creator = uid; }
    public long GetCreator() => m_creator;
    public bool IsPlacedByPlayer() => m_creator != 0;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        /// <summary>
        /// Always takes the first icon, unlike the game, which picks the icon of the item's
        /// variant.
        /// </summary>
        public Sprite GetIcon() => m_shared.m_icons[0];
        public class SharedData { public string m_name; public Sprite[] m_icons; }
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
}

public class Container : MonoBehaviour
{
    public enum PrivacySetting { Private, Public }
    public PrivacySetting m_privacy = PrivacySetting.Public;
    private ZNetView m_nview;
    private Piece m_piece;
    private readonly Inventory m_inventory = new Inventory();

    private void Awake()
    {
        m_nview = GetComponentInParent<ZNetView>();
        m_piece = GetComponent<Piece>();
    }

    public Inventory GetInventory() => m_inventory;

    /// A private chest opens only for the player who placed it.
    private bool CheckAccess(long playerID) =>
        m_privacy != PrivacySetting.Private || m_piece != null && m_piece.GetCreator() == playerID;
}

public class TombStone : MonoBehaviour { }

public class Vagon : MonoBehaviour
{
    private Container m_container;
    /// The cart's container is its first child.
    private void Awake() { m_container = transform.GetChild(0).GetComponent<Container>(); }
}

public class ArmorStand : MonoBehaviour
{
    private ZNetView m_nview;
    /// Each slot's item name, "" when empty.
    private readonly string[] m_slots = { "", "", "" };
    private void Awake() { m_nview = GetComponent<ZNetView>(); }
    public void SetVisualItem(int index, string itemName) { m_slots[index] = itemName; }
    private int GetAttachedItem(int index) => m_slots[index].Length == 0 ? 0 : m_slots[index].GetHashCode();
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    private void Awake() { instance = this; }
    /// <summary>
    /// Matches on string.GetHashCode of the prefab name, unlike the game, which looks items up by a
    /// stable hash of the name.
    /// </summary>
    public GameObject GetItemPrefab(int hash) => m_items.Find(item => item.name.GetHashCode() == hash);
}

/// <summary>
/// CheckAccess here ignores flash and wardCheck and admits only a ward's creator, unlike the game,
/// which also admits a ward's permitted players and skips wards that are switched off.
/// </summary>
public class PrivateArea : MonoBehaviour
{
    private static readonly List<PrivateArea> m_allAreas = new List<PrivateArea>();
    public float m_radius = 32f;
    private void Awake() { m_allAreas.Add(this); }

    /// False where the point lies inside a ward that another player placed.
    public static bool CheckAccess(Vector3 point, float radius, bool flash, bool wardCheck) =>
        !m_allAreas.Exists(area => Vector3.Distance(area.transform.position, point) < area.m_radius + radius
            && area.GetComponent<Piece>().GetCreator() != Player.m_localPlayer.GetPlayerID());
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    private static long lastID;
    private readonly long m_playerID = ++lastID;
    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
    public GameObject m_hovering;
    public long GetPlayerID() => m_playerID;
    public GameObject GetHoverObject() => m_hovering;
}

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public TMP_Text m_hoverName;
    private void Awake() { instance = this; }
}

public class InventoryGrid : MonoBehaviour { public float m_elementSpace; }

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public InventoryGrid m_containerGrid;
    private Container m_currentContainer;
    private void Awake() { instance = this; }
    public void Show(Container container) { m_currentContainer = container; }
    public void Hide() { m_currentContainer = null; }
    public bool IsContainerOpen() => m_currentContainer != null;
}
