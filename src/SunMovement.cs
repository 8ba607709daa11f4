using System.IO;
using UnityEngine;

/// <summary>
/// Moves the sun around a circle at a steady angular speed; its angle is saved per game slot.
/// </summary>
public class SunMovement : MonoBehaviour
{
    public Vector3 _center;
    // _speed is in degrees per second.
    public float _radius, _speed;
    // The sun's place on the circle in degrees, e.g. 90 is noon.
    public float _angle;

    private int _newGame;

    private void Start()
    {
        _newGame = Load._newGame;
        if (File.Exists(Application.persistentDataPath + "/Sun" + _newGame + "/data"))
        {
            _angle = SaveSystem.LoadSun(_newGame)._angle;
        }
        Move();
    }
    private void Update()
    {
        _angle = (_angle + _speed * Time.deltaTime) % 360;
        Move();
    }
    /// <summary>
    /// At night the sun's world y goes below -10, which is the test EnemySpawning uses.
    /// </summary>
    private void Move()
    {
        float rad = _angle * Mathf.Deg2Rad;
        transform.position = _center + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0) * _radius;
    }
    public void SaveData()
    {
        SaveSystem.SaveSun(this, _newGame);
    }
}
[System.Serializable]
public class SunData
{
    public float _angle;

    public SunData(SunMovement sun)
    {
        _angle = sun._angle;
    }
}
