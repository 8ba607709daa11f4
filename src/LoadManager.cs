/*
 * Streams square chunks in and out around the main camera, for either the foreground or the
 * background layer. Each frame Update builds a border rectangle from the camera's top-right world
 * corner. It then unloads chunks under the chunk root that lie outside that rectangle, and
 * instantiates the chunk prefab at every grid cell inside it that has no chunk yet. The grid step
 * is the Generation size. The left and bottom reach depend on _startX and _startY, which come at
 * Start either from the camera or from a saved camera position. MapData is the serializable record
 * that SaveSystem uses for chunk contents, the seed and this start position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class LoadManager : MonoBehaviour
{
    private Generation g;
    public GameObject _chunk;
    public bool _background;
    [HideInInspector]
    public int _startX, _startY;
    private bool _mainScene, _exists;
    private GameObject _chunkRoot;
    private int _leftBorder, _rightBorder, _botBorder, _topBorder, _newGame, _size;
    private List<Vector3> _chunks;
    private Camera _mainCamera;
    private void Awake()
    {
        _mainCamera = Camera.main;
        // Awake needs a tagged Generation object and a tagged chunk root in the scene; _background
        // picks which root this loader fills.
        g = GameObject.FindGameObjectWithTag("Generation").GetComponent<Generation>();
        if(_background)
        {
            _chunkRoot = GameObject.FindGameObjectWithTag("BackGroundChunkRoot");
        }
        else
        {
            _chunkRoot = GameObject.FindGameObjectWithTag("ChunkRoot");
        }
        _mainScene = g._mainScene;
    }
    private void Start()
    {
        _newGame = Load._newGame;
        _size = g._size;
        Vector3 _position = _mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // A saved start position is read only outside the main scene, and it is then saved again,
        // so the value first recorded for a game slot persists.
        if (System.IO.File.Exists(Application.persistentDataPath + "/CameraPosData" + _newGame + "/" + SaveSystem._mapPath) && !_mainScene)
        {
            MapData _data = SaveSystem.LoadCameraStartPos(_newGame);
            _position.x = _data._startX;
            _position.y = _data._startY;
        }
        _startX = (int)_position.x;
        _startY = (int)_position.y;
        if(!_mainScene)
        {
            Save();
        }
    }
    private void Update()
    {
        UpdateBorders();
        UnloadChunk();
        LoadChunk();
    }
    private void Save()
    {
        SaveSystem.SaveCameraStartPos(this, _newGame);
    }
    private void UpdateChunkList()
    {
        _chunks = new List<Vector3>();
        foreach (Transform _t in _chunkRoot.transform)
        {
            Vector3Int v = _t.GetComponent<Chunk>()._position;
            _chunks.Add(new Vector3(v.x, v.y, 0));
        }
    }
    private void UpdateBorders()
    {
        Vector3 _position = _mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Example with _size 16, corner x 20 and _startX 10: right = 20 + 32 = 52 and left = 20 -
        // 20 - 32 = -32, so the area reaches further left and down than right and up.
        _rightBorder = (int)_position.x + _size * 2;
        _topBorder = (int)_position.y + _size * 2;
        _leftBorder = (int)_position.x - _startX * 2 - _size * 2;
        _botBorder = (int)_position.y - _startY * 2 - _size * 5;
        // In the main scene the bottom reach ignores _startY, and the top reach uses it instead.
        if (_mainScene)
        {
            _botBorder = (int)_position.y - _size * 5;
            _topBorder = (int)_position.y + _startY * 2;
        }
    }
    private void LoadChunk()
    {
        UpdateChunkList();
        
        var _l = 0;
        // Raises the left border to the next multiple of _size so chunks line up on the grid; C# %
        // keeps the sign, so -30 with size 16 gives -14 and steps up to -16.
        while(_l < _size)
        {
            if (_leftBorder % _size == 0)
                _l = _size;
            else
                _leftBorder++;
        }
        var _b = 0;
        while(_b < _size)
        {
            if (_botBorder % _size == 0)
                _b = _size;
            else
                _botBorder++;
        }
        // Cells run from the rounded borders up to, but not including, the right and top borders;
        // each cell is matched by exact position against the chunk list rebuilt above.
        for(int _x = _leftBorder; _x < _rightBorder; _x += _size)
        {
            for(int _y = _botBorder; _y < _topBorder; _y += _size)
            {
                _exists = false;
                for(int _i = 0; _i < _chunks.Count; _i++)
                {
                    Vector3 _pos = _chunks[_i];
                    if(_pos.x == _x && _pos.y == _y)
                    {
                        _exists = true;
                    }
                }
                if(!_exists)
                {
                    // New chunks are parented to the chunk root, so the next UpdateChunkList and
                    // UnloadChunk see them.
                    Instantiate(_chunk, new Vector3Int(_x, _y, 0), transform.rotation, _chunkRoot.transform);
                }
            }
        }
    }
    public void UnloadAll()
    {
        foreach (Transform _t in _chunkRoot.transform)
        {
            _t.GetComponent<Chunk>().Unload();
        }
    }
    private void UnloadChunk()
    {
        // Chunks are gathered first and unloaded afterwards, so Unload is never called while the
        // root's children are being enumerated.
        List<Chunk> _del = new List<Chunk>();
        foreach(Transform _t in _chunkRoot.transform)
        {
            Chunk _c = _t.GetComponent<Chunk>();
            var _v = _c._position;
            if(_c != null)
            {
                // Uses the borders before LoadChunk rounds them, because Update calls UnloadChunk
                // first; a chunk lying exactly on a border is kept.
                if(_v.x < _leftBorder || _v.x > _rightBorder || _v.y < _botBorder || _v.y > _topBorder)
                {
                    _del.Add(_c);
                }
            }
        }

        foreach (Chunk _c in _del)
        {
            if(_c != null)
                _c.Unload();
        }
    }
}
[System.Serializable]
public class MapData   
{
    public List<int> _tilesToSave;
    public List<float> _treesToSave;
    public List<float> _itemsToSave;
    public int _startX, _startY, _seed;
    
    public MapData(Chunk chunk)
    {
        _tilesToSave = chunk._tilesToSave;
        _treesToSave = chunk._treesToSave;
        _itemsToSave = chunk._itemsToSave;
    }
    public MapData(Generation generation)
    {
        _seed = generation.seed;
    }
    public MapData(LoadManager loadManager)
    {
        _startX = loadManager._startX;
        _startY = loadManager._startY;
    }
}
