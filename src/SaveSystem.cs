using System.IO;
using UnityEngine;

/// <summary>
/// Writes every save as JSON under Application.persistentDataPath, one folder per kind and game
/// slot.
/// </summary>
public static class SaveSystem
{
    /// <summary>
    /// Names the map, seed and camera files. Changing it moves where all three are read and
    /// written.
    /// </summary>
    public static string _mapPath = "map";

    public static void SaveMap(Chunk chunk, string name, int newGame)
    {
        // newGame 2 with name "x" writes MapData2/map.x under persistentDataPath.
        Write(new MapData(chunk), Application.persistentDataPath + "/MapData" + newGame + "/" + _mapPath + "." + name);
    }
    public static MapData LoadMap(string name, int newGame)
    {
        return Read<MapData>(Application.persistentDataPath + "/MapData" + newGame + "/" + _mapPath + "." + name);
    }

    public static void SaveSeed(Generation generation, int newGame)
    {
        Write(new MapData(generation), Application.persistentDataPath + "/SeedData" + newGame + "/" + _mapPath);
    }
    public static MapData LoadSeed(int newGame)
    {
        return Read<MapData>(Application.persistentDataPath + "/SeedData" + newGame + "/" + _mapPath);
    }

    public static void SaveCameraStartPos(LoadManager loadManager, int newGame)
    {
        Write(new MapData(loadManager), Application.persistentDataPath + "/CameraPosData" + newGame + "/" + _mapPath);
    }
    public static MapData LoadCameraStartPos(int newGame)
    {
        return Read<MapData>(Application.persistentDataPath + "/CameraPosData" + newGame + "/" + _mapPath);
    }

    public static void SavePlayer(Player player, int newGame)
    {
        Write(new PlayerData(player), Application.persistentDataPath + "/Player" + newGame + "/data");
    }
    public static PlayerData LoadPlayer(int newGame)
    {
        return Read<PlayerData>(Application.persistentDataPath + "/Player" + newGame + "/data");
    }

    public static void SaveGames(Load load)
    {
        // No slot number in this path: one game list is shared by all slots.
        Write(new GameSelectionData(load), Application.persistentDataPath + "/GameData/data");
    }
    public static GameSelectionData LoadGames()
    {
        return Read<GameSelectionData>(Application.persistentDataPath + "/GameData/data");
    }

    public static void SaveInventory(Inventory inventory, int newGame)
    {
        Write(new InventoryData(inventory), Application.persistentDataPath + "/Inventory" + newGame + "/data");
    }
    public static InventoryData LoadInventory(int newGame)
    {
        return Read<InventoryData>(Application.persistentDataPath + "/Inventory" + newGame + "/data");
    }

    public static void SaveSun(SunMovement sun, int newGame)
    {
        Write(new SunData(sun), Application.persistentDataPath + "/Sun" + newGame + "/data");
    }
    public static SunData LoadSun(int newGame)
    {
        return Read<SunData>(Application.persistentDataPath + "/Sun" + newGame + "/data");
    }

    /// <summary>
    /// Each light is saved under its GameObject's name, so the sun and star lights keep separate
    /// files.
    /// </summary>
    public static void SaveLight(SunLight light, int newGame)
    {
        // LoadLight must be given the same GameObject name, such as "SunLight" or "StarsLight".
        Write(new LightData(light), Application.persistentDataPath + "/Light" + newGame + "/" + light.gameObject.name);
    }
    public static LightData LoadLight(string name, int newGame)
    {
        return Read<LightData>(Application.persistentDataPath + "/Light" + newGame + "/" + name);
    }

    private static void Write<T>(T data, string path)
    {
        // CreateDirectory does nothing when the folder already exists, so every write can call it.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Each save replaces the whole file.
        File.WriteAllText(path, JsonUtility.ToJson(data));
    }
    private static T Read<T>(string path)
    {
        // ReadAllText throws when the file or folder was never written, so a slot without a save
        // fails here.
        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }
}
