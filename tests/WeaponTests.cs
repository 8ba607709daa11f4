/*
 * Checks the two tools. The sword test swings at an enemy placed by hand until it is destroyed. It
 * then counts, through reflection on Engine's routines, how many routines a distant wandering
 * enemy owns. The axe test cuts the nearest tree and checks that the stump survives both unloading
 * and reloading its chunk and a Continue.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WeaponTests
    {
        [Fact]
        public void SwordSwingsHurtAnEnemyUntilItDies()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 6);
            Game.Find<SunMovement>()._angle = 270;
            EnemySpawning spawner = Game.Find<EnemySpawning>();
            // The target is placed 1.2 units right of and 0.9 below the player, inside the swing's
            // reach.
            EnemyScript enemy = Object.Instantiate(spawner._enemy, p.transform.position + new Vector3(1.2f, -0.9f, 0), Quaternion.identity, spawner._enemyRoot.transform).GetComponent<EnemyScript>();
            // A second enemy far from the player wanders, with one idle loop beside its speed loop.
            float far = p.transform.position.x + 30;
            EnemyScript wanderer = Object.Instantiate(spawner._enemy, new Vector3(far, Game.Find<Generation>().GetMapHeight((int)far) + 2, 0), Quaternion.identity, spawner._enemyRoot.transform).GetComponent<EnemyScript>();
            Game.Run("frames 30", "click Slot2", "down", "frames 30");
            // After 30 frames of holding with Slot2, the enemy's health is 15 and its red channel
            // is 1.
            Assert.Equal(15, enemy._health);
            Assert.Equal(1, enemy.GetComponent<SpriteRenderer>().color.r);
            Game.Run("frames 240", "up", "frames 2");
            // The destroyed enemy converts to false here.
            Assert.False(enemy);
            // The private static routines list is read by reflection, and each entry's owner field
            // tells which enemy started it.
            var routines = (IList)typeof(Engine).GetField("routines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(2, routines.Cast<object>().Count(r => r.GetType().GetField("owner").GetValue(r) == wanderer));
        }

        [Fact]
        public void AnAxeSwingLeavesAStumpThatIsKept()
        {
            Player p = Game.NewGame();
            // The tree chosen is the Tree-tagged object nearest the player in x.
            Transform tree = Engine.Objects.Where(o => o.tag == "Tree").OrderBy(o => Mathf.Abs(o.transform.position.x - p.transform.position.x)).First().transform;
            Vector3 at = tree.position;
            Game.Teleport(p, at.x - 1, at.y - 5);
            Game.Flat(p, 2);
            // Holding Slot1 for 70 frames must strip every child from the tree.
            Game.Run("click Slot1", "down", "frames 70", "up", "frames 2");
            Assert.Equal(0, tree.childCount);
            // Going 300 units away and back unloads and reloads the chunk. The tree's entry must
            // then read its position followed by 0.
            Game.Teleport(p, at.x + 300, 80, 300);
            Game.Teleport(p, at.x - 1, at.y - 5, 300);
            Assert.Contains(Game.Trees(), t => t == $"{at} 0");
            Game.Continue();
            Game.Run("frames 60");
            Assert.Contains(Game.Trees(), t => t == $"{at} 0");
        }
    }
}
