/*
 * Shows the held copy of whatever the inventory currently selects. It hides every object in
 * _holdingItems, then reads the category character and the second character as a digit index from
 * Inventory._currentItem. It activates each held object whose sprite matches that registry
 * prefab's sprite, using the same categories 1 to 4 as the chunk item saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoldingItem : MonoBehaviour
{

    public Inventory i;
    public ItemRegistry ir;
    public List<GameObject> _holdingItems = new List<GameObject>();

    void clearItems()
    {
        for (int i = 0; i < _holdingItems.Count; i++)
        {
            _holdingItems[i].SetActive(false);
        }
    }
    public void changeHoldedItem()
    {
        clearItems();
        char itemType = i._currentItem[0];
        int spriteType = i._currentItem[1] - '0';

        // Inside this loop i is the counter, hiding the Inventory field named i.
        for (int i = 0; i < _holdingItems.Count; i++)
        {
            // An unknown category character leaves every held object hidden.
            if (itemType == '1')
            {
                if (ir._blocks[spriteType].GetComponent<SpriteRenderer>().sprite == _holdingItems[i].GetComponent<SpriteRenderer>().sprite)
                {
                    _holdingItems[i].SetActive(true);
                }
            }
            else if (itemType == '2')
            {
                if (ir._tools[spriteType].GetComponent<SpriteRenderer>().sprite == _holdingItems[i].GetComponent<SpriteRenderer>().sprite)
                {
                    _holdingItems[i].SetActive(true);
                }
            }
            else if (itemType == '3')
            {
                if (ir._items[spriteType].GetComponent<SpriteRenderer>().sprite == _holdingItems[i].GetComponent<SpriteRenderer>().sprite)
                {
                    _holdingItems[i].SetActive(true);
                }
            }
            else if (itemType == '4')
            {
                if (ir._itemBlocks[spriteType].GetComponent<SpriteRenderer>().sprite == _holdingItems[i].GetComponent<SpriteRenderer>().sprite)
                {
                    _holdingItems[i].SetActive(true);
                }
            }
        }
    }
}
