/*
 * Checks every loaded chunk, foreground and background, against the map height of each column. The
 * layers from the surface down are grass, then dirt, then stone and ore. Empty cells below the
 * surface are allowed only as caves deep in the foreground. Stone, ore and cave cells are counted
 * over all chunks, each must occur at least once, and every tree must stand on grass.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        [Fact]
        public void ChunksHaveGrassDirtStoneOreCavesAndTrees()
        {
            Game.NewGame();
            Generation g = Game.Find<Generation>();
            int stone = 0, ore = 0, caves = 0;
            foreach (Chunk c in Game.All<Chunk>())
            {
                for (int x = c._position.x; x < c._position.x + 16; x++)
                {
                    int h = g.GetMapHeight(x);
                    for (int y = c._position.y; y < c._position.y + 16; y++)
                    {
                        string tile = Game.TileAt(x, y, c._backGround);
                        // Depth counts from the surface. For example, with h = 40, y = 39 gives
                        // depth 1 (grass) and y = 35 gives depth 5, which must be dirt.
                        int depth = h - y;
                        if (depth <= 0) Assert.Null(tile);
                        else if (depth == 1) Assert.Equal("grass", tile);
                        else if (tile == "dirt") Assert.InRange(depth, 2, 9);
                        else if (tile == "stone") stone++;
                        else if (tile == "ore") Assert.InRange(depth, 8, 1000);
                        else Assert.True(tile == null && depth >= 10 && !c._backGround, $"{tile} at depth {depth}");
                        ore += tile == "ore" ? 1 : 0;
                        caves += depth > 0 && tile == null ? 1 : 0;
                    }
                }
                foreach (Transform tree in c._treeRoot.transform)
                {
                    // The cell under a tree is taken 0.4 left of and 7 below its position, rounded
                    // to whole tiles.
                    Vector3 at = tree.position - new Vector3(0.4f, 7, 0);
                    Assert.Equal("grass", Game.TileAt((int)Math.Round(at.x), (int)Math.Round(at.y), c._backGround));
                }
            }
            Assert.True(stone > 0 && ore > 0 && caves > 0);
            // Trees must occur in both background and foreground chunks.
            Assert.Contains(Game.All<Chunk>(), c => c._backGround && c._treeRoot.transform.childCount > 0);
            Assert.Contains(Game.All<Chunk>(), c => !c._backGround && c._treeRoot.transform.childCount > 0);
        }
    }
}
