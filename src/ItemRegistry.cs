using UnityEngine;

/// <summary>
/// Item prefabs by category. An item code is the category digit ('1' blocks, '2' tools, '3' items,
/// '4' item blocks) followed by the index in that array, e.g. "13" is _blocks[3].
/// </summary>
public class ItemRegistry : MonoBehaviour
{
    public GameObject[] _blocks, _tools, _items, _itemBlocks;
}
