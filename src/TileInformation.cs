using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The tile table: index 0 dirt, 1 grass, 2 stone, 3 and up ores and caves, where a null tile
/// carves a cave.
/// </summary>
public class TileInformation : MonoBehaviour
{
    public Tile[] _tile;
    public float[] _depthMin, _depthMax, _perlinSpeed, _perlinLevel;
}
