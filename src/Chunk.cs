/*
 * Keeps one square tile chunk of the world, _size tiles per side, together with its trees and the
 * loose items lying on it. On Start it either rebuilds itself from a save file keyed by its
 * position and layer, or hands itself to Generation.Generate, which fills it through SetChunkTile
 * and GetChunkTile. Save flattens tiles, trees and items into number lists and passes them to
 * SaveSystem.SaveMap. Unload saves and destroys the chunk, but only while _canSave is true. That
 * flag is cleared during generation and loading, and set again when generation sends its final
 * call or when loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Chunk : MonoBehaviour
{
    Generation g;
    TileInformation ti;
    ItemRegistry ir;

    /// <summary>
    /// Tiles are addressed in local coordinates from 0 to _size - 1; world positions are turned
    /// into local ones by subtracting _position.
    /// </summary>
    public Tilemap _chunk;

    [Range(0, 100)] public int
        _treeChance;

    public bool
        _backGround;

    public GameObject _treeRoot;

    /// <summary>
    /// World origin of the chunk, taken from the transform with an int cast, so that it can be
    /// compared exactly with snapped item positions.
    /// </summary>
    [HideInInspector] public Vector3Int
        _position;
    /// <summary>
    /// Flat triples of local x, local y and tile index into ti._tile, with -1 for an empty or
    /// unknown cell.
    /// </summary>
    [HideInInspector] public List<int>
        _tilesToSave;
    /// <summary>
    /// Each tree and each item takes six floats. Trees store x, y, blue, layer, stump and
    /// rotation.z. Items store x, y, category, index, frozen and rotation.z.
    /// </summary>
    [HideInInspector] public List<float>
        _treesToSave,
        _itemsToSave;

    string
        _saveName;
    /// <summary>
    /// False while generation or loading is still running, so that Unload cannot write a half-built
    /// chunk.
    /// </summary>
    bool
        _canSave;
    /// <summary>
    /// 0 for the foreground layer and 1 for the background layer; it is appended to the save name
    /// so that the two layers get separate files.
    /// </summary>
    int
        _newGame,
        _layerFlag,
        _size;
    /// <summary>
    /// Fixed red and green channels given to every tree; only the blue channel varies, and it is
    /// the only colour value saved.
    /// </summary>
    float
        _red,
        _green;
    GameObject _itemsRoot;

    void Awake()
    {
        g = GameObject.FindGameObjectWithTag("Generation").GetComponent<Generation>();
        ti = GameObject.FindGameObjectWithTag("TileInfo").GetComponent<TileInformation>();
        // The item registry is only looked up outside the main scene, and item saving and loading
        // also only run there.
        if (!g._mainScene)
        {
            ir = GameObject.FindGameObjectWithTag("ItemRegistry").GetComponent<ItemRegistry>();
        }
        _itemsRoot = GameObject.FindGameObjectWithTag("ItemsRoot");
    }
    void Start()
    {
        _size = g._size;
        _layerFlag = 0;
        if (_backGround) _layerFlag = 1;
        _red = 0;
        _green = 0.7f;
        _newGame = Load._newGame;
        _canSave = true;
        SetPosition();
        // A saved chunk is restored only when its file exists and this is not the main scene;
        // otherwise it is generated fresh.
        if (File.Exists(Application.persistentDataPath + "/MapData" + _newGame + "/" + SaveSystem._mapPath + "." + _saveName + _layerFlag) && !g._mainScene)
        {
            loadTrees();
            StartCoroutine(loadMap());
            // Only the foreground layer owns loose items, so the background never loads them.
            if (!_backGround) StartCoroutine(loadItems());
        }
        else
        {
            generation();
        }
    }
    void SetPosition()
    {
        //change colliderSize
        Vector2 colliderSize = GetComponent<BoxCollider2D>().size;
        colliderSize.x = _size;
        colliderSize.y = _size;
        GetComponent<BoxCollider2D>().size = colliderSize;
        Vector2 colliderOffset = GetComponent<BoxCollider2D>().offset;
        // Integer division puts the collider's centre on the middle of the chunk, e.g. _size 16
        // gives offset (8, 8).
        colliderOffset.x = _size / 2;
        colliderOffset.y = _size / 2;
        GetComponent<BoxCollider2D>().offset = colliderOffset;

        _position = new Vector3Int((int)transform.position.x, (int)transform.position.y, 0);

        // A chunk at (32, -16) is named "32,-16", and its background file key becomes "32,-161"
        // once _layerFlag is appended.
        _saveName = _position.x + "," + _position.y;
    }

    public void Unload()
    {
        // While _canSave is false the call does nothing and the chunk stays alive.
        if (_canSave)
        {
            Save();
            Destroy(gameObject);
        }
    }
    public void Save()
    {
        GetMapSaveList();
        GetTreeSaveList();
        if (!_backGround && !g._mainScene)
        {
            GetItemSaveList();
        }
        // The file key is the position name plus the layer flag, matching the key checked in
        // Start.
        SaveSystem.SaveMap(this, _saveName + _layerFlag, _newGame);
    }
    void GetMapSaveList()
    {
        _tilesToSave = new List<int>();
        // Produces 3 * _size * _size entries in x-major order, e.g. 768 ints for _size 16; loadMap
        // depends on this order.
        for (int x = 0; x < _size; x++)
        {
            for (int y = 0; y < _size; y++)
            {
                _tilesToSave.Add(x);
                _tilesToSave.Add(y);

                int tileNumber = -1;
                // The scan has no break, so if one tile asset appears twice in ti._tile, the
                // higher index is stored.
                for (int i = 0; i < ti._tile.Length; i++)
                {
                    if (_chunk.GetTile(new Vector3Int(x, y, 0)) == ti._tile[i])
                    {
                        tileNumber = i;
                    }
                }
                _tilesToSave.Add(tileNumber);
            }
        }
    }
    void GetTreeSaveList()
    {
        _treesToSave = new List<float>();
        foreach (Transform tree in _treeRoot.transform)
        {
            GameObject treeGO = tree.gameObject;
            Vector3 pos = treeGO.transform.position;
            Color col = treeGO.GetComponent<SpriteRenderer>().color;
            float
                x = pos.x,
                y = pos.y,
                blueColor = col.b;
            int
                bg = 0,
                stump = 0;

            // The raw z component of the rotation quaternion is stored, not an angle; loadTrees
            // writes it back the same way.
            float rotation = tree.rotation.z;
            // A tree whose child has been removed is recorded as a stump.
            if (tree.childCount == 0)
            {
                stump = 1;
            }
            if (_backGround)
            {
                bg = 1;
            }
            _treesToSave.Add(x);
            _treesToSave.Add(y);
            _treesToSave.Add(blueColor);
            _treesToSave.Add(bg);
            _treesToSave.Add(stump);
            _treesToSave.Add(rotation);
        }
    }
    void GetItemSaveList()
    {
        _itemsToSave = new List<float>();
        foreach (Transform itemGo in _itemsRoot.transform)
        {
            Vector3Int itemPos = new Vector3Int((int)itemGo.position.x, (int)itemGo.position.y, 0);

            // Snaps the item down to its chunk origin one step at a time, e.g. with _size 16 an
            // item at (37, 5) becomes (32, 0), so only items in this chunk match.
            for (int i = 0; i < _size; i++)
            {
                if (itemPos.x % _size == 0) break;
                itemPos.x--;
            }
            for (int i = 0; i < _size; i++)
            {
                if (itemPos.y % _size == 0) break;
                itemPos.y--;
            }
            if (itemPos == _position)
            {
                string
                    spriteString = "";
                // A category digit is followed by the index, e.g. tool 12 becomes "212". Setting i
                // to the length ends each search at its first match, and a later category
                // overwrites an earlier one.
                for (int i = 0; i < ir._blocks.Length; i++)
                {
                    if (itemGo.GetComponent<SpriteRenderer>().sprite == ir._blocks[i].GetComponent<SpriteRenderer>().sprite)
                    {
                        // The first digit is the registry category and the rest is the index.
                        spriteString = "1" + i;
                        i = ir._blocks.Length;
                    }
                }
                for (int i = 0; i < ir._tools.Length; i++)
                {
                    if (itemGo.GetComponent<SpriteRenderer>().sprite == ir._tools[i].GetComponent<SpriteRenderer>().sprite)
                    {
                        spriteString = "2" + i;
                        i = ir._tools.Length;
                    }
                }
                for (int i = 0; i < ir._items.Length; i++)
                {
                    if (itemGo.GetComponent<SpriteRenderer>().sprite == ir._items[i].GetComponent<SpriteRenderer>().sprite)
                    {
                        spriteString = "3" + i;
                        i = ir._items.Length;
                    }
                }
                for (int i = 0; i < ir._itemBlocks.Length; i++)
                {
                    if (itemGo.GetComponent<SpriteRenderer>().sprite == ir._itemBlocks[i].GetComponent<SpriteRenderer>().sprite)
                    {
                        spriteString = "4" + i;
                        i = ir._itemBlocks.Length;
                    }
                }
                // The first character is read back as the category and the rest as the index, so
                // "212" gives category 2 and index 12.
                int
                    itemType = spriteString[0] - '0',
                    spriteType = Convert.ToInt32(spriteString.Substring(1)),
                    frozen = 0;

                if (itemGo.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Kinematic)
                {
                    frozen = 1;
                }

                float rotation = itemGo.rotation.z;

                _itemsToSave.Add(itemGo.position.x);
                _itemsToSave.Add(itemGo.position.y);
                _itemsToSave.Add(itemType);
                _itemsToSave.Add(spriteType);
                _itemsToSave.Add(frozen);
                _itemsToSave.Add(rotation);
                // Items are destroyed once recorded, so they persist only through the save list.
                Destroy(itemGo.gameObject);
            }
        }
    }

    void generation()
    {
        _canSave = false;
        StartCoroutine(g.Generate(this));
    }
    IEnumerator loadMap()
    {
        MapData data = SaveSystem.LoadMap(_saveName + _layerFlag, _newGame);
        _tilesToSave = data._tilesToSave;
        _treesToSave = data._treesToSave;
        int index = 0;
        // Walks the saved triples and sets each tile whose index is not -1 at its stored local
        // position.
        for (int i = 0; i < _tilesToSave.Count; i += 3)
        {
            if (_tilesToSave[i + 2] != -1)
            {
                _chunk.SetTile(new Vector3Int(_tilesToSave[i], _tilesToSave[i + 1], 0), ti._tile[_tilesToSave[i + 2]]);
            }
            // Yields one frame whenever x changes, so the chunk is rebuilt one column per frame;
            // the first column starts at index 0 and does not yield.
            if (index != _tilesToSave[i])
            {
                yield return null;
            }
            index = _tilesToSave[i];
        }
        // A foreground chunk stays unsavable until loadItems has finished.
        if (_backGround) _canSave = true;
    }
    void loadTrees()
    {
        _canSave = false;
        MapData data = SaveSystem.LoadMap(_saveName + _layerFlag, _newGame);
        _treesToSave = data._treesToSave;

        List<float> treesColorsToSave = new List<float>();
        List<GameObject> treesToSave = new List<GameObject>();
        List<int> stumpsToSave = new List<int>();
        List<float> treesRotationsToSave = new List<float>();

        // The layer value saved at offset 3 is used as the index into g._trees, so background
        // trees use prefab 1.
        for (int i = 0; i < _treesToSave.Count; i += 6)
        {
            Instantiate(g._trees[(int)_treesToSave[i + 3]], new Vector3(_treesToSave[i], _treesToSave[i + 1], 0), transform.rotation, _treeRoot.transform);
            treesColorsToSave.Add(_treesToSave[i + 2]);
            stumpsToSave.Add((int)_treesToSave[i + 4]);
            treesRotationsToSave.Add(_treesToSave[i + 5]);
        }
        // Saved records are paired with the trees by child order, which matches only if _treeRoot
        // had no earlier children.
        foreach (Transform tree in _treeRoot.transform)
        {
            treesToSave.Add(tree.gameObject);
        }
        for (int i = 0; i < treesToSave.Count; i++)
        {
            Color col = treesToSave[i].GetComponent<SpriteRenderer>().color;
            col.r = _red;
            col.g = _green;
            col.b = treesColorsToSave[i];

            if (!_backGround)
            {
                treesToSave[i].transform.GetChild(0).GetComponent<SpriteRenderer>().color = col;
                treesToSave[i].GetComponent<SpriteRenderer>().color = col;
            }
            // Background trees have their own renderer coloured; foreground trees also colour
            // their first child.
            treesToSave[i].GetComponent<SpriteRenderer>().color = col;

            Quaternion newRotation = treesToSave[i].transform.rotation;
            newRotation.z = treesRotationsToSave[i];
            treesToSave[i].transform.rotation = newRotation;

            // A stump is restored by destroying the first child of a foreground tree.
            if (stumpsToSave[i] == 1 && !_backGround)
            {
                Destroy(treesToSave[i].transform.GetChild(0).gameObject);
            }
        }
    }
    IEnumerator loadItems()
    {
        // Waits 0.7 seconds before spawning saved items.
        yield return new WaitForSeconds(0.7f);
        MapData data = SaveSystem.LoadMap(_saveName + _layerFlag, _newGame);
        _itemsToSave = data._itemsToSave;
        for (int i = 0; i < _itemsToSave.Count; i += 6)
        {
            Vector3 pos = new Vector3(_itemsToSave[i], _itemsToSave[i + 1], 0);
            int
                itemType = (int)_itemsToSave[i + 2],
                spriteType = (int)_itemsToSave[i + 3],
                frozen = (int)_itemsToSave[i + 4];
            float rotation = _itemsToSave[i + 5];

            switch (itemType)
            {
                case 1:
                    Instantiate(ir._blocks[spriteType], pos, transform.rotation, _itemsRoot.transform);
                    break;
                case 2:
                    Instantiate(ir._tools[spriteType], pos, transform.rotation, _itemsRoot.transform);
                    break;
                case 3:
                    Instantiate(ir._items[spriteType], pos, transform.rotation, _itemsRoot.transform);
                    break;
                // Only category 4 restores frozen state, rotation and the collectable flag. The
                // new object is found again by exact position equality with the saved position.
                case 4:
                    Instantiate(ir._itemBlocks[spriteType], pos, transform.rotation, _itemsRoot.transform);
                    foreach (Transform item in _itemsRoot.transform)
                    {
                        if (item.position == pos)
                        {
                            if (frozen == 1)
                            {
                                item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                            }
                            else
                            {
                                Quaternion newRotation = item.rotation;
                                newRotation.z = rotation;
                                item.rotation = newRotation;
                            }
                            item.GetComponent<ItemHandler>()._collectable = false;
                        }
                    }
                    break;
            }
        }
        // Foreground loading counts as complete only here, after the items have been spawned.
        _canSave = true;
    }

    public void SpawnTree(GameObject Tree, Vector3 pos)
    {
        Instantiate(Tree, pos, transform.rotation, _treeRoot.transform);
    }
    void SetTreesColor()
    {
        foreach (Transform tree in _treeRoot.transform)
        {
            Color col = tree.GetComponent<SpriteRenderer>().color;
            col.r = _red;
            col.g = _green;
            // Blue is random in [0.5, 0.8) and the tilt is a small positive or negative z
            // component, written straight into the quaternion.
            col.b = UnityEngine.Random.Range(0.5f, 0.8f);

            Quaternion newRotation = tree.GetComponent<Transform>().rotation;
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                newRotation.z = UnityEngine.Random.Range(0.01f, 0.017f);
            }
            else
            {
                newRotation.z = UnityEngine.Random.Range(-0.017f, -0.01f);
            }
            tree.GetComponent<Transform>().rotation = newRotation;

            if (!_backGround)
            {
                tree.gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color = col;
            }
            tree.GetComponent<SpriteRenderer>().color = col;
        }
    }

    public void SetChunkTile(Vector3Int pos, Tile tile, bool last)
    {
        // Generation sends this final call to mark the chunk as done; no tile is set for it, and
        // trees are coloured and tilted only at this point.
        if (last)
        {
            _canSave = true;
            SetTreesColor();
            return;
        }
        // The position arrives in world coordinates, e.g. (35, 2) in a chunk at (32, 0) sets local
        // cell (3, 2).
        Vector3Int relativePos = pos - _position;
        _chunk.SetTile(relativePos, tile);
    }
    public int GetChunkTile(Vector3Int pos)
    {
        int tileNumber = -1;
        Vector3Int relativePos = pos - _position;
        for (int i = 0; i < ti._tile.Length; i++)
        {
            // Index 4 is never returned, so a cell holding that tile reads as -1 just like an
            // empty cell; Generation uses -1 to mean the cell is free to fill.
            if (_chunk.GetTile(relativePos) == ti._tile[i] && i != 4)
            {
                tileNumber = i;
            }
        }
        return tileNumber;
    }
}
