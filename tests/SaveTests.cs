/*
 * Checks how save slots keep a world. One test covers chunks written to a file when the player
 * moves far away and read back on return. Another covers Continue restoring terrain, trees, player
 * and camera. A third checks that each new game gets its own numbered slot and seed file. Each
 * test snapshots terrain and trees through the Game helpers, then compares them after a teleport,
 * a Continue or a trip through the menu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        [Fact]
        public void ChunksAreSavedOnUnloadAndLoadedAgain()
        {
            Player p = Game.NewGame("first");
            // The first game takes slot 1; the third test expects 2 for the second.
            Assert.Equal(1, Load._newGame);
            int x = Game.Column(p), g = Game.Ground(p);
            // The 0.5 offsets point the mouse at the centre of cell (x+2, g+3), so one click with
            // Slot4 must leave dirt there.
            Game.Run("click Slot4", $"mouse {x + 2.5f} {g + 3.5f}", "down", "frames 1", "up", "frames 1");
            Assert.Equal("dirt", Game.TileAt(x + 2, g + 3));
            // A registry of eleven blocks, and a dropped block of the eleventh.
            ItemRegistry ir = Game.Find<ItemRegistry>();
            // Seven copies of block 0 are appended, and the copy at index 10 gets its own sprite
            // name so that the dropped item can be recognised after it is reloaded.
            ir._blocks = ir._blocks.Concat(Enumerable.Range(0, 7).Select(n => Object.Instantiate(ir._blocks[0]))).ToArray();
            ir._blocks[10].GetComponent<SpriteRenderer>().sprite = new Sprite("eleventh");
            Object.Instantiate(ir._blocks[10], p.transform.position + new Vector3(-4, 0, 0), Quaternion.identity, GameObject.Find("ItemsRoot").transform);
            Game.Run("frames 60");
            var terrain = Game.Terrain(x, g, 12);
            var trees = Game.Trees();
            Vector3 home = p.transform.position;
            // Moving 300 units away must remove every dropped item and the player's chunk, and
            // write that chunk's file.
            Game.Teleport(p, home.x + 300, 80, 300);
            Assert.Empty(Game.All<ItemHandler>());
            Assert.Null(Game.ChunkAt(x, g));
            // The file name uses both chunk origins. For example, x = -5 and g = 37 give Chunk
            // values -16 and 32, so the name is map.-16,320.
            Assert.True(File.Exists(Path.Combine(Game.Data, "MapData1", $"map.{Chunk(x)},{Chunk(g)}0")));
            Game.Teleport(p, home.x, home.y, 300);
            Assert.Equal(terrain, Game.Terrain(x, g, 12));
            Assert.Equal(trees, Game.Trees());
            Assert.Equal("eleventh", Game.Find<ItemHandler>().GetComponent<SpriteRenderer>().sprite.name);
        }
        /// <summary>
        /// Rounds down to a multiple of 16, also for negatives: -1 gives -16, 15 gives 0 and 16
        /// gives 16.
        /// </summary>
        static int Chunk(int v) => (int)System.Math.Floor(v / 16f) * 16;

        [Fact]
        public void ContinuingGivesTheSameWorldPlayerAndCamera()
        {
            Player p = Game.NewGame("first");
            // Walking right for 20 frames and then settling for 60 moves the player off the spawn
            // point before the snapshot.
            Game.Run("key D", "frames 20", "unkey D", "frames 60");
            int x = Game.Column(p), g = Game.Ground(p);
            var terrain = Game.Terrain(x, g, 12);
            var trees = Game.Trees();
            // Range(-50, 100) yields the 100 columns from -50 to 49.
            int[] heights = Enumerable.Range(-50, 100).Select(Game.Find<Generation>().GetMapHeight).ToArray();
            Vector3 at = p.transform.position;
            Game.Continue();
            Assert.Equal(2, Engine.sceneIndex);
            Assert.Equal(1, Load._newGame);
            p = Game.Find<Player>();
            // The reloaded player stands between 0.9 and 1 unit above the saved position.
            Assert.InRange(p.transform.position.y - at.y, 0.9f, 1f);
            // The cast to Vector2 drops z, so only the camera's x and y must be within 0.2 of the
            // saved position.
            Assert.InRange(((Vector2)(Camera.main.transform.position - at)).magnitude, 0, 0.2f);
            Game.Run("frames 120");
            Assert.Equal(heights, Enumerable.Range(-50, 100).Select(Game.Find<Generation>().GetMapHeight).ToArray());
            Assert.Equal(terrain, Game.Terrain(x, g, 12));
            Assert.Equal(trees, Game.Trees());
        }

        [Fact]
        public void EachNewGameHasItsOwnSlotAndTheMenuLeavesSlotsAlone()
        {
            Game.NewGame("first");
            Game.Continue();
            Game.Run("frames 60", "key Escape", "frames 1", "unkey Escape", "click MainMenu", "frames 60");
            // Slot 1's files are snapshotted here so that the second game can be shown to leave
            // them unchanged.
            var slot = Game.Files("MapData1");
            var seed = File.ReadAllText(Path.Combine(Game.Data, "SeedData1", "map"));
            Game.Run("type NameField second", "click NewGame", "frames 60");
            Assert.Equal(2, Load._newGame);
            // Each new game writes its own seed, so the second slot's seed differs from the first.
            Assert.NotEqual(seed, File.ReadAllText(Path.Combine(Game.Data, "SeedData2", "map")));
            Game.Run("key Escape", "frames 1", "unkey Escape", "click MainMenu", "frames 60");
            // Restarting with fresh: false keeps the data, so the menu must list both names in
            // creation order.
            Game.Start(fresh: false);
            Game.Run("frames 60");
            Assert.Equal(new[] { "first", "second" }, Game.Find<Load>()._gameTexts);
            Assert.Equal(slot, Game.Files("MapData1"));
        }
    }
}
