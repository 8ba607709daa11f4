using UnityEngine;

/// <summary>
/// A dropped item; the player picks it up by touching it while it is collectable and the inventory
/// has room.
/// </summary>
public class ItemHandler : MonoBehaviour
{
    public string _item;
    public bool _collectable = true;

    private Inventory _inventory;

    private void Awake()
    {
        // A prefab cannot hold scene references, so the inventory is found by its tag.
        _inventory = GameObject.FindGameObjectWithTag("Inventory").GetComponent<Inventory>();
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (_collectable && collision.gameObject.tag == "Player")
        {
            if (_inventory.AddItem(_item))
            {
                // Destroy waits for the end of the frame; this stops another contact of the
                // player from adding the item again before then.
                _collectable = false;
                Destroy(gameObject);
            }
        }
    }
}
