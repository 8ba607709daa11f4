using UnityEngine;

/// <summary>
/// Sits on the first child of the axe and of the sword, which PlayerAnims shows only during a
/// swing. The axe fells trees; the sword damages anything that can take damage.
/// </summary>
public class HitArea : MonoBehaviour
{
    public bool _axe;
    public int _damage;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_axe)
        {
            // Removing the crown leaves the stump, a tree with no children, which Chunk saves as
            // such.
            if (other.tag == "Tree" && other.transform.childCount > 0)
            {
                Destroy(other.transform.GetChild(0).gameObject);
            }
        }
        else
        {
            ITakeDamage target = other.GetComponent<ITakeDamage>();
            if (target != null)
            {
                target.TakeDamage(_damage);
            }
        }
    }
}
