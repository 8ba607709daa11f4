/*
 * Drives the game through text commands sent to Host, then reads scene state back out of
 * Engine.Objects so tests can assert on it. Start must run first: it picks the save folder and the
 * error log that every later call depends on. NewGame and Continue are made of typed input
 * commands, while the tile helpers go straight to the Chunk components. Chunk positions are
 * multiples of 16, so a world cell is found by rounding down to its chunk and subtracting the
 * chunk's origin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the start program's scenes with typed commands, each test in a save folder of its own.</summary>
    static class Game
    {
        /// <summary>
        /// The save folder of the current test; Files reads from it.
        /// </summary>
        public static string Data;
        /// <summary>What the game logs: an exception in a script is written here and play goes on.</summary>
        public static StringWriter Errors;

        public static void Start(bool pc = true, bool fresh = true)
        {
            // With fresh false the folder from the last fresh start is kept, so a restart can read
            // what was saved there.
            if (fresh)
            {
                Data = Path.Combine(Path.GetTempPath(), "blockgame-" + Guid.NewGuid());
                Environment.SetEnvironmentVariable("GAME_DATA", Data);
            }
            Console.SetError(Errors = new StringWriter());
            Host.Start(pc);
        }
        /// <summary>
        /// Output of each command, joined in order.
        /// </summary>
        public static string Run(params string[] commands) => string.Concat(commands.Select(Host.Execute));

        public static T Find<T>() => Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        public static T[] All<T>() => Engine.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

        /// <summary>
        /// The 150 frames give the new world time to settle before the Player is looked up.
        /// </summary>
        public static Player NewGame(string name = "game", bool pc = true)
        {
            Start(pc);
            Run("type NameField " + name, "click NewGame", "frames 150");
            return Find<Player>();
        }
        /// <summary>
        /// Escape opens the in-game menu, MainMenu leaves to the title screen, and Game{game} loads
        /// that save again without a new Start.
        /// </summary>
        public static void Continue(int game = 0) => Run("key Escape", "frames 1", "unkey Escape", "click MainMenu", "frames 1", $"click Game{game}", "frames 2");

        public static Chunk ChunkAt(int x, int y, bool background = false) => All<Chunk>()
            .FirstOrDefault(c => c._backGround == background && c._position == new Vector3Int(Floor(x), Floor(y), 0));
        /// <summary>
        /// Rounds down to a multiple of 16: 17 gives 16, -1 gives -16, 0 gives 0.
        /// </summary>
        static int Floor(int v) => (int)Math.Floor(v / 16f) * 16;
        public static string TileAt(int x, int y, bool background = false)
        {
            // The chunk must be loaded, or c is null here.
            Chunk c = ChunkAt(x, y, background);
            return c._chunk.GetTile(new Vector3Int(x, y, 0) - c._position)?.name;
        }
        public static void SetTile(int x, int y, string name)
        {
            // A name that no tile carries, such as null, gives a null tile, which empties the
            // cell.
            Tile tile = Find<TileInformation>()._tile.FirstOrDefault(t => t != null && t.name == name);
            ChunkAt(x, y).SetChunkTile(new Vector3Int(x, y, 0), tile, false);
        }

        /// <summary>The row of the cell under the player's feet.</summary>
        public static int Ground(Player p) => (int)Math.Floor(p.transform.position.y - 0.9f) - 1;
        /// <summary>
        /// With x at 3.7 this gives column 3; x at -0.2 gives -1.
        /// </summary>
        public static int Column(Player p) => (int)Math.Floor(p.transform.position.x);

        /// <summary>Lays a flat floor of grass under the player with open air above it.</summary>
        public static void Flat(Player p, int half)
        {
            // Starts from the player's current cell, so the floor sits right under the feet: x
            // spans half cells to each side.
            int g = Ground(p), x0 = Column(p);
            for (int x = x0 - half; x <= x0 + half; x++)
            {
                SetTile(x, g, "grass");
                for (int y = g + 1; y <= g + 6; y++) SetTile(x, y, null);
            }
        }

        /// <summary>Moves the player and lets the camera and the chunks follow.</summary>
        public static void Teleport(Player p, float x, float y, int frames = 120)
        {
            // Clearing the velocity keeps the fall speed from before the move from carrying over
            // to the new spot.
            p.transform.position = new Vector3(x, y, 0);
            p.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Run($"frames {frames}");
        }

        /// <summary>
        /// Gives (2*half+1) squared cells, each mapped to its tile name or null.
        /// </summary>
        public static Dictionary<(int, int), string> Terrain(int x0, int y0, int half)
        {
            var cells = new Dictionary<(int, int), string>();
            for (int x = x0 - half; x <= x0 + half; x++)
                for (int y = y0 - half; y <= y0 + half; y++)
                    cells[(x, y)] = TileAt(x, y);
            return cells;
        }
        /// <summary>
        /// Sorted so two lists of the same trees compare equal whatever order the objects were made
        /// in.
        /// </summary>
        public static List<string> Trees() => Engine.Objects.Where(o => o.tag == "Tree")
            .Select(o => $"{o.transform.position} {o.transform.childCount}").OrderBy(t => t).ToList();
        public static Dictionary<string, string> Files(string folder) => Directory.GetFiles(Path.Combine(Data, folder))
            .ToDictionary(f => f, File.ReadAllText);
    }
}
