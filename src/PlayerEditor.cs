using UnityEngine;

/// <summary>
/// The player's look. There is no editing screen; the look is the colours the body parts had at
/// start.
/// </summary>
public class PlayerEditor : MonoBehaviour
{
    public SpriteRenderer[] _bodyParts;

    private Color[] _look;

    private void Awake()
    {
        _look = new Color[_bodyParts.Length];
        for (int p = 0; p < _bodyParts.Length; p++)
        {
            _look[p] = _bodyParts[p].color;
        }
    }
    public void ColorEverything(Color c)
    {
        for (int p = 0; p < _bodyParts.Length; p++)
        {
            _bodyParts[p].color = c;
        }
    }
    public void LoadLook()
    {
        for (int p = 0; p < _bodyParts.Length; p++)
        {
            _bodyParts[p].color = _look[p];
        }
    }
}
