/*
 * Runs a new game through one night and the following morning, and checks that the sun and its
 * lights come back the same after continuing. The night test watches the children of EnemyRoot
 * frame by frame. It keeps one nearby enemy, records each frame in which the player's health
 * drops, and then moves the sun toward day to see the enemies cleared. The light test reads the
 * two SunLight values before and after Game.Continue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class NightTests
    {
        [Fact]
        public void AtNightEnemiesComeAndHitThePlayerAndByDayTheyAreCleared()
        {
            Player p = Game.NewGame();
            Game.Flat(p, 30);
            SunMovement sun = Game.Find<SunMovement>();
            Transform enemies = GameObject.Find("EnemyRoot").transform;
            // With the angle at 190, sixty frames must leave the sun below y = -2, and the test
            // treats that as night.
            sun._angle = 190;
            Game.Run("frames 60");
            Assert.True(sun.transform.position.y < -2);
            var hits = new List<int>();
            GameObject chaser = null;
            bool spawned = false;
            int chosen = 0;
            // The loop ends after two hits or 4000 frames, whichever comes first. At the 60 frames
            // a second that the 15-second rule below uses, that is about 67 seconds.
            for (int f = 0; f < 4000 && hits.Count < 2; f++)
            {
                // Health is read before the frame so that a drop during that single frame can be
                // told apart.
                int health = p._health;
                Game.Run("frames 1");
                foreach (Transform e in enemies)
                {
                    Vector3 at = e.position;
                    // Only the first enemy seen is checked: it must be within 31 units of the
                    // player in x and at its column's map height, to one decimal place.
                    if (!spawned)
                    {
                        Assert.InRange(at.x - p.transform.position.x, -31, 31);
                        Assert.Equal(Game.Find<Generation>().GetMapHeight((int)at.x), at.y, 1);
                        spawned = true;
                    }
                    // One enemy near the player is kept, so that the time between its hits can be seen; one
                    // that has found no way to the player in 15 seconds makes room for another.
                    bool stale = chaser == null || hits.Count == 0 && f - chosen > 900;
                    // The && binds tighter than ||. For example, with a chaser chosen at frame 100
                    // and no hits yet, at frame 1001 the difference is 901, so another enemy
                    // within 10 units replaces it.
                    if (stale && e.gameObject != chaser && Mathf.Abs(at.x - p.transform.position.x) < 10)
                    {
                        if (chaser) Object.Destroy(chaser);
                        chaser = e.gameObject;
                        chosen = f;
                    }
                    else if (e.gameObject != chaser) Object.Destroy(e.gameObject);
                }
                if (p._health == health) continue;
                // Each hit must take exactly 5 health, and the slider and first body part must
                // show it in the same frame.
                Assert.Equal(health - 5, p._health);
                Assert.Equal(p._health, p._healthBar.GetComponent<Slider>().value);
                Assert.Equal(new Color(1, 0, 0), p.pe._bodyParts[0].color);
                hits.Add(f);
            }
            Assert.Equal(2, hits.Count);
            // The two hits must be at least 180 frames apart.
            Assert.True(hits[1] - hits[0] >= 180);
            Game.Run("frames 30");
            Assert.Equal(Color.white, p.pe._bodyParts[0].color);
            // At 350 the sun must rise over 360 frames, and by then no enemy may remain.
            sun._angle = 350;
            float y = sun.transform.position.y;
            Game.Run("frames 360");
            Assert.True(sun.transform.position.y > y);
            Assert.Equal(0, enemies.childCount);
        }

        [Fact]
        public void TheSunAndTheLightsAreKept()
        {
            Game.NewGame();
            Game.Find<SunMovement>()._angle = 200;
            Game.Run("frames 120");
            float angle = Game.Find<SunMovement>()._angle;
            SunLight[] lights = Game.All<SunLight>();
            // The tuples match when the summed absolute differences are under 0.01: the first
            // light near 0, the second near 1.
            Assert.Equal((0f, 1f), (lights[0]._light, lights[1]._light), (a, b) => Mathf.Abs(a.Item1 - b.Item1) + Mathf.Abs(a.Item2 - b.Item2) < 0.01f);
            Game.Continue();
            // Precision 0 compares the angles rounded to whole numbers.
            Assert.Equal(angle, Game.Find<SunMovement>()._angle, 0);
            lights = Game.All<SunLight>();
            Assert.Equal((0f, 1f), (lights[0]._light, lights[1]._light), (a, b) => Mathf.Abs(a.Item1 - b.Item1) + Mathf.Abs(a.Item2 - b.Item2) < 0.01f);
        }
    }
}
