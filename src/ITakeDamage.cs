/*
 * Base for anything with health; TakeDamage subtracts without clamping, so health can go below
 * zero.
 */
using UnityEngine;

public abstract class ITakeDamage : MonoBehaviour
{
    public int _health;

    public void TakeDamage(int damage)
    {
        _health -= damage;
    }
}
