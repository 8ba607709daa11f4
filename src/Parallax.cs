/*
 * Moves a background layer by a fraction of the camera's position, and shifts its start point by
 * about two widths when the camera passes it, so the layer repeats along x.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class Parallax : MonoBehaviour
{
    private float _length, _startposX, _startposY;

    private Camera _mainCamera;
    public float _parallaxEffectX, _parallaxEffectY, _addedHeight;
    public bool _tilemap;
    // Use this for initialization
    private void Awake()
    {
        _mainCamera = Camera.main;
    }
    private void Start()
    {
        _startposX = transform.position.x;
        _startposY = transform.position.y;
        if(_tilemap)
        {
            _length = GetComponent<TilemapRenderer>().bounds.size.x;
        }
        else
        {
            _length = GetComponent<SpriteRenderer>().bounds.size.x;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // How far the camera has moved relative to the layer; once this is more than one width
        // past _startposX, the layer jumps ahead.
        float _dist = _mainCamera.transform.position.x * (1 - _parallaxEffectX);
        float _distX = _mainCamera.transform.position.x * _parallaxEffectX;
        float _distY = _mainCamera.transform.position.y * _parallaxEffectY;
        transform.position = new Vector3(_startposX + _distX, _startposY + _distY + _addedHeight, transform.position.z);
        if(_tilemap)
        {
            if (_dist > _startposX + _length)
                _startposX += _length * 2;
            else if (_dist < _startposX - _length)
                _startposX -= _length * 2;
        }
        else
        {
            // Example with width 20, start 0 and effect 0.5: camera x 50 gives _dist 25 > 20, so a
            // sprite's start becomes 37, three units less than a tilemap's 40.
            if (_dist > _startposX + _length)
                _startposX += _length * 2 - 3;
            else if (_dist < _startposX - _length)
                _startposX -= _length * 2 - 3;
        }
    }
}
