using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hotbar. Each slot holds an item code (see ItemRegistry) and a count; "00" is an empty slot,
/// a category no registry array uses. The starting items are set in the scene.
/// </summary>
public class Inventory : MonoBehaviour
{
    public HoldingItem hi;
    public ItemRegistry ir;
    public string[] _items;
    public int[] _itemNumber;
    public Image[] _slotImages;
    public TextMeshProUGUI[] _slotTexts;
    [HideInInspector] public string _currentItem;
    [HideInInspector] public int _currentPosition;
    // Only read by BlockPlacement; nothing here sets it.
    [HideInInspector] public bool _follow;

    private int _newGame;

    private void Start()
    {
        _newGame = Load._newGame;
        if (File.Exists(Application.persistentDataPath + "/Inventory" + _newGame + "/data"))
        {
            InventoryData data = SaveSystem.LoadInventory(_newGame);
            _items = data._items;
            _itemNumber = data._itemNumber;
        }
        SelectSlot(0);
    }
    public void SelectSlot(int position)
    {
        _currentPosition = position;
        UpdateSlots();
    }
    /// <summary>
    /// Redraws every slot and tells HoldingItem when the selected code has changed; _currentItem
    /// starts unset, so the first call always does.
    /// </summary>
    public void UpdateSlots()
    {
        for (int s = 0; s < _items.Length; s++)
        {
            _slotImages[s].sprite = ItemSprite(_items[s]);
            if (_items[s] == "00")
            {
                _slotTexts[s].text = "";
            }
            else
            {
                _slotTexts[s].text = _itemNumber[s].ToString();
            }
        }
        if (_items[_currentPosition] != _currentItem)
        {
            _currentItem = _items[_currentPosition];
            hi.changeHoldedItem();
        }
    }
    /// <summary>
    /// Counts up the slot that already holds this code, or else fills the first empty slot; false
    /// when neither exists.
    /// </summary>
    public bool AddItem(string item)
    {
        for (int s = 0; s < _items.Length; s++)
        {
            if (_items[s] == item)
            {
                _itemNumber[s] += 1;
                UpdateSlots();
                return true;
            }
        }
        for (int s = 0; s < _items.Length; s++)
        {
            if (_items[s] == "00")
            {
                _items[s] = item;
                _itemNumber[s] = 1;
                UpdateSlots();
                return true;
            }
        }
        return false;
    }
    public void SaveInventory()
    {
        SaveSystem.SaveInventory(this, _newGame);
    }
    /// <summary>
    /// The sprite of the registry prefab for a code; null for an empty slot.
    /// </summary>
    private Sprite ItemSprite(string item)
    {
        int index = item[1] - '0';
        switch (item[0])
        {
            case '1':
                return ir._blocks[index].GetComponent<SpriteRenderer>().sprite;
            case '2':
                return ir._tools[index].GetComponent<SpriteRenderer>().sprite;
            case '3':
                return ir._items[index].GetComponent<SpriteRenderer>().sprite;
            case '4':
                return ir._itemBlocks[index].GetComponent<SpriteRenderer>().sprite;
        }
        return null;
    }
}
[System.Serializable]
public class InventoryData
{
    public string[] _items;
    public int[] _itemNumber;

    public InventoryData(Inventory inventory)
    {
        _items = inventory._items;
        _itemNumber = inventory._itemNumber;
    }
}
