/*
 * Builds terrain for chunks from Perlin noise. Heights depend only on x and the seed, so
 * neighbouring chunks meet at the same surface. Start clears slot 0's folders in the main scene,
 * and otherwise loads a saved seed or saves a newly drawn one. Generate fills a chunk column by
 * column. It places three base layers by depth, can spawn a tree on the surface tile, and then
 * overlays tiles from index 3 upward where their noise rules allow. Finally it sends the chunk its
 * last call and saves it outside the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Generation : MonoBehaviour
{
    TileInformation ti;

    public int seed;

    [Header("Map Height")]
    [Range(0, 100)] public float
        _mapHeightValue;
    [Range(0, 100)] public float
        _mapSmoothness;
    public int
        _mapExtraHeight;

    [Header("Stone Height")]
    [Range(0, 100)] public float
        _stoneHeightValue;
    [Range(0, 100)] public float
        _stoneSmoothness;
    public int
        _stoneExtraHeight;

    [Header("Trees")]
    public GameObject[] _trees;

    [Header("Other")]
    public int _size;
    public bool _mainScene;

    readonly float _perlinOffsetMax = 10000;
    List<int>
        _mapHeights,
        _stoneHeights;
    int _newGame;
    /// <summary>
    /// Drawn at Start in [0, 10000) on both axes; it shifts the noise used by CheckPerlinLevel, not
    /// the height noise.
    /// </summary>
    Vector2 _perlinOffset;

    private void Start()
    {
        if (_mainScene)
        {
            string mapFolderPath = Application.persistentDataPath + "/MapData0";
            if (Directory.Exists(mapFolderPath))
            {
                Directory.Delete(mapFolderPath, true);
            }
            Directory.CreateDirectory(mapFolderPath);

            string seedFolderPath = Application.persistentDataPath + "/SeedData0";
            if (Directory.Exists(seedFolderPath))
            {
                Directory.Delete(seedFolderPath, true);
            }
            Directory.CreateDirectory(seedFolderPath);
        }


        _perlinOffset = new Vector2(UnityEngine.Random.Range(0, _perlinOffsetMax), UnityEngine.Random.Range(0, _perlinOffsetMax));
        ti = GameObject.FindGameObjectWithTag("TileInfo").GetComponent<TileInformation>();
        _newGame = Load._newGame;
        // A random seed is drawn first and is replaced by the saved one when a seed file exists;
        // in either case it is then saved.
        seed = UnityEngine.Random.Range(-1000000, 1000000);
        if (!_mainScene)
        {
            if (File.Exists(Application.persistentDataPath + "/SeedData" + _newGame + "/" + SaveSystem._mapPath))
            {
                load();
            }
            save();
        }
    }
    void save()
    {
        SaveSystem.SaveSeed(this, _newGame);
    }
    void load()
    {
        MapData data = SaveSystem.LoadSeed(_newGame);
        seed = data._seed;
    }

    public bool CheckPerlinLevel(Vector3Int tilePosition, float perlinSpeed, float perlinLevel, bool test)
    {
        // Averages two samples mirrored around the offset and compares the result with the level;
        // higher levels give fewer matching tiles.
        return (((Mathf.PerlinNoise(_perlinOffset.x + tilePosition.x * perlinSpeed, _perlinOffset.y + tilePosition.y * perlinSpeed))
               + (Mathf.PerlinNoise(_perlinOffset.x - tilePosition.x * perlinSpeed, _perlinOffset.y - tilePosition.y * perlinSpeed))) / 2) >= perlinLevel;
    }
    public bool CheckPerlinEligibility(Vector3Int tilePosition, float depthMin, float depthMax, float perlinSpeed, float perlinLevel, int surfaceHeight,
        float zonePerlinSpeed = 0, float zonePerlinLevel = 0, float mapPerlinSpeed = 0, float mapPerlinLevel = 0)
    {
        // -1 on either bound disables the depth test. Depth is counted down from the surface, e.g.
        // surface 50 and y 45 give depth 5, which passes a band of [2, 10).
        if (depthMin != -1 && depthMax != -1)
        {
            int depth = surfaceHeight - tilePosition.y;
            if (!(depth >= depthMin && depth < depthMax))
            {
                return false;
            }
        }
        // Map and zone filters apply only when their speed or level is nonzero, and each can
        // reject on its own.
        if (mapPerlinSpeed != 0 || mapPerlinLevel != 0)
        {
            if (!CheckPerlinLevel(tilePosition, mapPerlinSpeed, mapPerlinLevel, false))
            {
                return false;
            }
        }
        if (zonePerlinSpeed != 0 || zonePerlinLevel != 0)
        {
            if (!CheckPerlinLevel(tilePosition, zonePerlinSpeed, zonePerlinLevel, false))
            {
                return false;
            }
        }
        // A tile with no noise settings of its own is never eligible.
        if (perlinSpeed == 0 && perlinLevel == 0)
        {
            return false;
        }
        return CheckPerlinLevel(tilePosition, perlinSpeed, perlinLevel, false);
    }

    public int GetMapHeight(int x)
    {
        // e.g. _mapHeightValue 20 and noise 0.5 give 10 plus _mapExtraHeight; the seed is used as
        // the noise's y input.
        return (Mathf.RoundToInt(_mapHeightValue * Mathf.PerlinNoise(x / _mapSmoothness, seed))) + _mapExtraHeight;
    }
    public int GetStoneHeight(int x)
    {
        return (Mathf.RoundToInt(_stoneHeightValue * Mathf.PerlinNoise(x / _stoneSmoothness, seed))) + _stoneExtraHeight;
    }

    public IEnumerator Generate(Chunk chunk)
    {
        int xPosition = chunk._position.x;
        int yPosition = chunk._position.y;
        //calculate map and stone height
        //map
        _mapHeights = new List<int>();
        for (int x = xPosition; x < xPosition + _size; x++)
        {
            int y = GetMapHeight(x);
            _mapHeights.Add(y);
        }
        //stone
        _stoneHeights = new List<int>();
        for (int x = xPosition; x < xPosition + _size; x++)
        {
            int y = GetStoneHeight(x);
            _stoneHeights.Add(y);
        }

        // For each column the base layers are tried in order 0, 1, 2. A cell is filled only if
        // GetChunkTile reports it free, so earlier layers take priority.
        for (int x = xPosition; x <= (_size + xPosition) - 1; x++)
        {
            for (int y = yPosition; y < _mapHeights[x - xPosition]; y++)
            {
                for (int z = 0; z <= 2; z++)
                {
                    long zMin = 0;
                    long zMax = 0;
                    if (z == 0)
                    {
                        // With map height 40 and stone height 5: layer 0 takes y 36 to 38, layer 1
                        // takes y 39, and layer 2 fills everything lower that is still free.
                        zMin = _stoneHeights[x - xPosition] + _mapHeights[x - xPosition] - 10;
                        zMax = -2 + _mapHeights[x - xPosition] + 1;
                    }
                    else if (z == 1)
                    {
                        zMin = -1 + _mapHeights[x - xPosition] - 1;
                        zMax = -1 + _mapHeights[x - xPosition] + 1;
                    }
                    else if (z == 2)
                    {
                        zMin = -(100000000) + _mapHeights[x - xPosition] - 1;
                        zMax = -1 + _mapHeights[x - xPosition] + 1;
                    }
                    if (y > zMin && y < zMax)
                    {
                        if (chunk.GetChunkTile(new Vector3Int(x, y, 0)) == -1)
                        {
                            chunk.SetChunkTile(new Vector3Int(x, y, 0), ti._tile[z], false);
                            if (z == 1)
                            {
                                //tree
                                if (UnityEngine.Random.Range(0, chunk._treeChance) == 0)
                                {
                                    int rand = 0;
                                    // Outside the main scene the tree prefab follows the layer; in
                                    // the main scene it is chosen at random.
                                    if (!_mainScene)
                                    {
                                        if (chunk._backGround) rand = 1;
                                    }
                                    else
                                    {
                                        rand = UnityEngine.Random.Range(0, 2);
                                    }

                                    Vector3 treePos = new Vector3(x + 0.4f, y + 7, 0);

                                    chunk.SpawnTree(_trees[rand], treePos);
                                }
                            }
                        }
                    }
                }
                for (int i = 3; i < ti._tile.Length; i++)
                {
                    if (CheckPerlinEligibility(new Vector3Int(x, y, 0), ti._depthMin[i], ti._depthMax[i], ti._perlinSpeed[i], ti._perlinLevel[i], _mapHeights[x - xPosition]))
                    {
                        // The overlay pass skips the surface row, so trees and the top layer are
                        // never covered.
                        if (_mapHeights[x - xPosition] - 1 != y)
                        {
                            if (ti._tile[i] == null)
                            {
                                // A null overlay tile clears the cell, but only on the foreground
                                // layer.
                                if (!chunk._backGround) chunk.SetChunkTile(new Vector3Int(x, y, 0), null, false);
                            }
                            else
                            {
                                chunk.SetChunkTile(new Vector3Int(x, y, 0), ti._tile[i], false);
                            }
                        }
                    }
                }
                // Once the chunk's top row is reached, y jumps to the map height so the column
                // ends, e.g. with yPosition 0 and _size 16 the column stops after y 15.
                if ((y - yPosition) == _size - 1)
                {
                    y = _mapHeights[x - xPosition];
                }
            }
        }
        // The position and tile are ignored on the last call; it only tells the chunk that
        // generation is finished.
        chunk.SetChunkTile(new Vector3Int(0, 0, 0), ti._tile[1], true);
        if (!_mainScene)
        {
            chunk.Save();
        }
        // All work happens before this point, so a chunk is generated within a single frame.
        yield break;
    }
}
