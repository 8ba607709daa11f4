/*
 * Every five seconds, either spawns one enemy near the player at ground height while the sun
 * object is below y -10, or removes every enemy under _enemyRoot.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemySpawning : MonoBehaviour
{
    public Generation g;
    public GameObject
        _enemy,
        _sun,
        _enemyRoot;

    GameObject _player;
    void Awake()
    {
        _player = GameObject.FindGameObjectWithTag("Player");
    }
    void Start()
    {
        StartCoroutine(Spawning());
    }

    IEnumerator Spawning()
    {
        yield return new WaitForSeconds(5);
        if (_sun.transform.position.y < -10)
        {
            int positionPlayer = Convert.ToInt32(_player.transform.position.x);
            // The integer range excludes its upper bound, giving x from player - 30 to player +
            // 29.
            int randX = UnityEngine.Random.Range(positionPlayer - 30, positionPlayer + 30);
            int randY = g.GetMapHeight(randX);

            Vector3Int pos = new Vector3Int(randX, randY, 0);
            Instantiate(_enemy, pos, transform.rotation, _enemyRoot.transform);
        }
        else
        {
            foreach (Transform enemy in _enemyRoot.transform)
            {
                Destroy(enemy.gameObject);
            }
        }
        // Reschedules itself, so the check repeats for as long as the object lives.
        StartCoroutine(Spawning());
    }
}
