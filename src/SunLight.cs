using System.IO;
using UnityEngine;

/// <summary>
/// Fades this sprite's alpha with the sun's height: in by day, or by night when it shows the stars.
/// </summary>
public class SunLight : MonoBehaviour
{
    public Transform _sun;
    public bool _stars;
    public float _nightHeight, _dayHeight, _fadeSpeed;
    [HideInInspector] public float _light;

    private SpriteRenderer _sr;
    private int _newGame;

    private void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
    }
    private void Start()
    {
        _newGame = Load._newGame;
        if (File.Exists(Application.persistentDataPath + "/Light" + _newGame + "/" + gameObject.name))
        {
            _light = SaveSystem.LoadLight(gameObject.name, _newGame)._light;
        }
        ApplyLight();
    }
    private void Update()
    {
        // 0 with the sun at or below _nightHeight, 1 at or above _dayHeight.
        float day = Mathf.InverseLerp(_nightHeight, _dayHeight, _sun.position.y);
        float target = _stars ? 1 - day : day;
        _light = Mathf.MoveTowards(_light, target, _fadeSpeed * Time.deltaTime);
        ApplyLight();
    }
    private void ApplyLight()
    {
        Color col = _sr.color;
        col.a = _light;
        _sr.color = col;
    }
    public void SaveLight()
    {
        SaveSystem.SaveLight(this, _newGame);
    }
}
[System.Serializable]
public class LightData
{
    public float _light;

    public LightData(SunLight light)
    {
        _light = light._light;
    }
}
