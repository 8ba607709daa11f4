/*
 * Checks how the hotbar acts on the world: placing blocks and torches, breaking tiles with the
 * pickaxe, swinging tools, touch marks with the act button, and keeping it all across a reload.
 * Each test starts a new game, flattens the ground near the player, then clicks or touches cells
 * given as column and row plus 0.5, the cell's centre. The asserts read the slot counts in
 * _itemNumber and the tiles through Game's helpers. Most tests end by checking that no script
 * threw.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// A full click at a point in world units: press and release, each followed by a frame so
        /// scripts see the change.
        /// </summary>
        static string Click(float x, float y) => Game.Run($"mouse {x} {y}", "down", "frames 1", "up", "frames 1");

        [Fact]
        public void ABlockIsPlacedOnlyIntoAnEmptyCellAwayFromTheHotbarWhileTheCountLasts()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 6);
            Inventory i = Game.Find<Inventory>();
            int x = Game.Column(p), g = Game.Ground(p);
            // Slot 4 holds dirt, with 20 at the start, so one block placed leaves 19.
            Game.Run("click Slot4");
            Click(x + 2.5f, g + 1.5f);
            Assert.Equal("dirt", Game.TileAt(x + 2, g + 1));
            Assert.Equal(19, i._itemNumber[4]);
            // The cell now holds dirt and the next click lands on grass; neither click places a
            // block or uses up dirt.
            Click(x + 2.5f, g + 1.5f);
            Click(x + 0.5f, g + 0.5f);
            Assert.Equal("grass", Game.TileAt(x, g));
            Assert.Equal(19, i._itemNumber[4]);

            // The point in the world under the Slot7 button, found from its screen centre; its
            // cell is emptied so only the button can block the click.
            Vector3 slot = Camera.main.ScreenToWorldPoint(((RectTransform)GameObject.Find("Slot7").transform).screenCenter);
            Game.SetTile((int)System.Math.Floor(slot.x), (int)System.Math.Floor(slot.y), null);
            Click(slot.x, slot.y);
            Assert.Null(Game.TileAt((int)System.Math.Floor(slot.x), (int)System.Math.Floor(slot.y)));
            i._itemNumber[4] = 0;
            Click(x - 1.5f, g + 1.5f);
            Assert.Null(Game.TileAt(x - 2, g + 1));
            Assert.Equal(0, i._itemNumber[4]);
            i._itemNumber[4] = 5;
            // A cell far above the player: the count of 5 must stay.
            Click(x + 0.5f, 300);
            Assert.Equal(5, i._itemNumber[4]);
            Assert.Empty(Game.Errors.ToString());
        }

        [Fact]
        public void ATorchNeedsATileBesideOrBelowAndIsPlacedOnceToStay()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 6);
            Inventory i = Game.Find<Inventory>();
            int x = Game.Column(p), g = Game.Ground(p);
            Game.Run("click Slot3");
            // A cell in open air, with nothing beside or below it, so no torch is placed and the
            // count stays at 10.
            Click(x + 3.5f, g + 3.5f);
            Assert.Equal(10, i._itemNumber[3]);
            // The second click on the same cell uses no torch: 10 goes to 9 only once.
            Click(x + 3.5f, g + 1.5f);
            Click(x + 3.5f, g + 1.5f);
            Assert.Equal(9, i._itemNumber[3]);
            GameObject torch = GameObject.FindGameObjectWithTag("TorchLight");
            Assert.False(torch.GetComponent<ItemHandler>()._collectable);
            Vector3 at = torch.transform.position;
            // Walking right for 60 frames must neither pick up the torch nor move it.
            Game.Run("key D", "frames 60", "unkey D", "frames 60");
            Assert.True(torch);
            Assert.Equal(at, torch.transform.position);
            Assert.Equal(9, i._itemNumber[3]);
        }

        [Fact]
        public void ThePickaxeBreaksATileOnTheThirdHitAndTheDropIsPickedUp()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 6);
            Inventory i = Game.Find<Inventory>();
            int x = Game.Column(p), g = Game.Ground(p);
            // Holding the button for 60 frames is not yet enough to break the grass, but the
            // pickaxe animation is already running.
            Game.Run($"mouse {x + 2.5f} {g + 0.5f}", "down", "frames 60");
            Assert.Equal("grass", Game.TileAt(x + 2, g));
            Assert.True(p.GetComponent<Animator>().raised.Contains("PickAxe"));
            Game.Run("frames 60", "up", "frames 30");
            Assert.Null(Game.TileAt(x + 2, g));
            // Slot 0 is the pickaxe, and its count of 99 does not change with use.
            Assert.Equal(99, i._itemNumber[0]);
            Assert.Single(Game.All<ItemHandler>());
            // Walking right onto the dropped item picks it up; slot 6 then holds it with a count
            // of 1.
            Game.Run("key D", "frames 40", "unkey D", "frames 5");
            Assert.Empty(Game.All<ItemHandler>());
            Assert.Equal(new[] { "11", "1" }, new[] { i._items[6], i._itemNumber[6].ToString() });
            Game.SetTile(x + 2, g - 1, "dirt");
            // The dirt cell is right under the player, so its drop is picked up at once and dirt
            // goes from 20 to 21.
            Game.Run($"mouse {x + 2.5f} {g - 0.5f}", "down", "frames 120", "up", "frames 30");
            Assert.Empty(Game.All<ItemHandler>());
            Assert.Equal(21, i._itemNumber[4]);
            // Swinging the pickaxe at a point far above must not throw.
            Game.Run("click Slot0", $"mouse {x} 300", "down", "frames 5", "up");
            Assert.Empty(Game.Errors.ToString());
        }

        [Fact]
        public void TheAxeAndSwordSwingAndTheHeldItemFollowsTheSelection()
        {
            Player p = Game.NewGame();
            HoldingItem hi = p.hi;
            // Only the held object of the selected slot is active.
            Assert.Equal(new[] { "Held pickaxe" }, hi._holdingItems.Where(h => h.activeSelf).Select(h => h.name));
            Game.Run("click Slot1", "down", "frames 2", "up");
            Assert.Equal(new[] { "Held axe" }, hi._holdingItems.Where(h => h.activeSelf).Select(h => h.name));
            Assert.True(p.GetComponent<Animator>().raised.Contains("Axe"));
            // The 60 frames let the axe swing finish before the sword is chosen.
            Game.Run("frames 60", "click Slot2", "down", "frames 2", "up");
            Assert.Equal(new[] { "Held sword" }, hi._holdingItems.Where(h => h.activeSelf).Select(h => h.name));
            Assert.True(p.GetComponent<Animator>().raised.Contains("Sword"));
        }

        [Fact]
        public void TouchesMarkCellsAndTheActButtonPlacesMinesAndLightsThere()
        {
            Player p = Game.NewGame(pc: false);
            Game.Flat(p, 6);
            Inventory i = Game.Find<Inventory>();
            int x = Game.Column(p), g = Game.Ground(p);
            Transform markers = GameObject.Find("MarkedBlocks").transform;
            Game.Run("click Slot4");
            // Touching x+2, x+3, then x+2 again leaves one marker: the second touch on x+2 unmarks
            // it, so only x+3 stays marked.
            foreach (int dx in new[] { 2, 3, 2 }) Game.Run($"touch {x + dx + 0.5f} {g + 1.5f}", "frames 2", "untouch", "frames 2");
            Assert.Equal(1, markers.childCount);
            Game.Run($"touch {x + 4.5f} {g + 1.5f}", "frames 2", "untouch", "frames 1", "click ActButton", "frames 1");
            // After x+4 is marked too, the act button fills both marked cells, and dirt drops from
            // 20 to 18.
            Assert.Equal(new string[] { null, "dirt", "dirt" }, new[] { 2, 3, 4 }.Select(dx => Game.TileAt(x + dx, g + 1)));
            Assert.Equal(18, i._itemNumber[4]);

            Game.Run("click Slot0", $"touch {x - 2.5f} {g + 0.5f}", "frames 2", "untouch");
            // Three presses with 60 frames between them break the marked tile, matching the three
            // pickaxe hits of the mouse test.
            for (int hit = 0; hit < 3; hit++) Game.Run("click ActButton", "frames 60");
            Assert.Null(Game.TileAt(x - 3, g));
            Game.Run("click Slot3", $"touch {x - 1.5f} {g + 1.5f}", "frames 2", "untouch", "click ActButton", "frames 1");
            Assert.Equal(9, i._itemNumber[3]);
            Assert.True(GameObject.FindGameObjectWithTag("TorchLight"));
            Game.Run("click Slot4", $"touch {x + 5.5f} {g + 1.5f}", "frames 2", "untouch");
            // A copy of the counts taken while a cell is still marked near the old spot.
            int[] counts = i._itemNumber.ToArray();
            // Far away from the marked cell, the act button must change no slot count for dirt,
            // pickaxe or torch.
            Game.Teleport(p, x + 300, 80, 300);
            foreach (string slot in new[] { "Slot4", "Slot0", "Slot3" }) Game.Run($"click {slot}", "click ActButton", "frames 1");
            Assert.Equal(counts, i._itemNumber);
            Assert.Empty(Game.Errors.ToString());
        }

        [Fact]
        public void TheInventoryAndTheItemsInTheWorldAreKept()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 6);
            Inventory i = Game.Find<Inventory>();
            int x = Game.Column(p), g = Game.Ground(p);
            Game.Run("click Slot3");
            Click(x + 3.5f, g + 1.5f);
            Game.Run("click Slot0", $"mouse {x - 3.5f} {g + 0.5f}", "down", "frames 120", "up", "frames 60");
            // Each item in the world as its kind, position and whether it can be collected, sorted
            // so the order of objects does not count.
            string Items() => string.Join(" ", Game.All<ItemHandler>().Select(h => $"{h._item} {h.transform.position} {h._collectable}").OrderBy(s => s));
            string before = Items(), slots = string.Join(" ", i._items.Concat(i._itemNumber.Select(n => n.ToString())));
            // The torch and the drop from the mined grass.
            Assert.Equal(2, Game.All<ItemHandler>().Length);
            // Loads the save again through the menu; the Inventory is then found anew and its
            // slots and the world's items must match those from before.
            Game.Continue();
            Game.Run("frames 60");
            i = Game.Find<Inventory>();
            Assert.Equal(slots, string.Join(" ", i._items.Concat(i._itemNumber.Select(n => n.ToString()))));
            Assert.Equal(before, Items());
        }
    }
}
