/*
 * Checks the game from the menu onward: the menu's world and idle animations, keyboard and mobile
 * movement, chunk loading, parallax, pausing and the death screen. Engine.sceneIndex tells which
 * scene is active. Index 0 is the menu, 1 is the death screen and 2 is the game. Most tests start
 * with Game.NewGame, drive input through Game.Run commands frame by frame, and read positions,
 * velocities and UI state between runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void MainMenuShowsAWorldAndThePlayerIdles()
        {
            Game.Start();
            Game.Run("frames 2");
            Assert.Equal(0, Engine.sceneIndex);
            float cx = Camera.main.transform.position.x;
            // At least one loaded chunk must have its centre (origin x + 8) within 18 units of the
            // camera and contain a grass tile.
            Assert.Contains(Game.All<Chunk>(), c => Mathf.Abs(c._position.x + 8 - cx) < 18 && c._chunk.cells.Any(t => c._chunk.GetTile(t).name == "grass"));
            Animator anim = Game.Find<Animator>();
            var seen = new HashSet<string>();
            // Over 2400 frames, the names the Animator raises are collected. At least one from
            // each of the two idle groups must appear.
            for (int f = 0; f < 2400; f++)
            {
                Game.Run("frames 1");
                seen.UnionWith(anim.raised);
            }
            Assert.Contains(seen, a => a == "BlinkAnim" || a == "LookAnim");
            Assert.Contains(seen, a => a == "Blink" || a == "RoleEyes" || a == "ShootStone");
        }

        [Fact]
        public void PlayerWalksRunsAndJumpsAndTheCameraFollows()
        {
            Player p = Game.NewGame();
            Assert.Equal(2, Engine.sceneIndex);
            Assert.True(p._isGrounded);
            Game.Flat(p, 12);
            float x = p.transform.position.x;
            Game.Run("key D", "frames 30", "unkey D", "frames 30");
            // Thirty frames with D held and thirty to stop must move the player between 2.4 and
            // 2.6 units right.
            Assert.InRange(p.transform.position.x - x, 2.4f, 2.6f);
            Game.Run("key A", "key LeftShift", "frames 20");
            // Holding A with LeftShift gives a run speed of 7.5 to the left, and the negative x
            // scale shows the player facing left.
            Assert.Equal(-7.5f, p.GetComponent<Rigidbody2D>().velocity.x, 3);
            Assert.True(p.transform.localScale.x < 0);
            Assert.True(p.GetComponent<Animator>().raised.Contains("Run"));
            Game.Run("unkey A", "unkey LeftShift", "frames 60");
            // Sixty frames after stopping, the camera's x must be within 0.1 of the player's.
            Assert.InRange(Camera.main.transform.position.x - p.transform.position.x, -0.1f, 0.1f);

            Button sprint = GameObject.Find("SprintButton").GetComponent<Button>();
            // The first click turns sprinting on: the button's red drops to 0.5 and D alone gives
            // 7.5. The second click turns it off and restores 1.
            Game.Run("click SprintButton", "key D", "frames 2");
            Assert.Equal(0.5f, sprint.colors.normalColor.r);
            Assert.Equal(7.5f, p.GetComponent<Rigidbody2D>().velocity.x, 3);
            Game.Run("click SprintButton", "unkey D", "frames 20");
            Assert.Equal(1f, sprint.colors.normalColor.r);

            float y = p.transform.position.y;
            // Ten frames of Space must lift the player more than one unit, and sixty frames later
            // the player must be grounded again.
            Game.Run("key Space", "frames 10", "unkey Space");
            Assert.True(p.transform.position.y > y + 1);
            Game.Run("frames 60");
            Assert.True(p._isGrounded);
        }

        [Fact]
        public void MobileJoystickAndJumpButtonMoveThePlayer()
        {
            Player p = Game.NewGame(pc: false);
            Game.Flat(p, 12);
            float x = p.transform.position.x, y = p.transform.position.y;
            // Stick input over 30 frames must cover the same 2.4 to 2.6 units as the keyboard.
            // After release, Horizontal reads 0.
            Game.Run("stick 1", "frames 30", "release Joystick", "frames 10");
            Assert.Equal(0, p._joystick.Horizontal);
            Assert.InRange(p.transform.position.x - x, 2.4f, 2.6f);
            Game.Run("press JumpButton", "frames 10", "release JumpButton");
            Assert.True(p.transform.position.y > y + 1);
        }

        [Fact]
        public void ChunksLoadAheadAndFarOnesUnload()
        {
            Player p = Game.NewGame();
            List<Vector3Int> before = Game.All<Chunk>().Select(c => c._position).ToList();
            // 96 units is six chunks of 16, so chunks beyond the old rightmost must load and the
            // old leftmost column must unload.
            Game.Teleport(p, p.transform.position.x + 96, 80, 200);
            List<Vector3Int> after = Game.All<Chunk>().Select(c => c._position).ToList();
            Assert.Contains(after, c => c.x > before.Max(b => b.x));
            Assert.DoesNotContain(after, c => c.x == before.Min(b => b.x));
            Assert.True(Game.ChunkAt(Game.Column(p), Game.Ground(p)) != null);
            // The start offset of a camera that started at the origin: the chunks under the screen load too.
            foreach (LoadManager l in Game.All<LoadManager>()) (l._startX, l._startY) = (17, 10);
            Game.Run("frames 60");
            // After sixty frames, the chunk 10 units below the camera must also be loaded.
            Assert.True(Game.ChunkAt(Game.Column(p), (int)Camera.main.transform.position.y - 10) != null);
        }

        [Fact]
        public void ParallaxFollowsAtItsOwnRateAndWraps()
        {
            Player p = Game.NewGame();
            Transform back = Game.All<Parallax>()[0].transform;
            float bx = back.position.x, cx = Camera.main.transform.position.x;
            Game.Teleport(p, p.transform.position.x + 20, 80, 200);
            // The first layer moves 0.8 as far as the camera. For example, a camera move of 20
            // moves the layer 16, to one decimal place.
            Assert.Equal(0.8f * (Camera.main.transform.position.x - cx), back.position.x - bx, 1);
            Game.Teleport(p, p.transform.position.x + 400, 80, 300);
            float camera = Camera.main.transform.position.x;
            // After 400 more units, some layer must lie within 40 of the camera, so the layers
            // wrap rather than being left behind.
            Assert.Contains(Game.All<Parallax>(), b => Mathf.Abs(b.transform.position.x - camera) < 40);
        }

        [Fact]
        public void EscapePausesResumesAndTheMenuButtonsWork()
        {
            Player p = Game.NewGame();
            Game.Run("key Escape", "frames 1", "unkey Escape");
            Vector3 at = p.transform.position;
            // While paused, timeScale is 0 and holding D does not move the player.
            Game.Run("key D", "frames 30", "unkey D");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(at, p.transform.position);
            Assert.True(GameObject.Find("PausePanel") != null);
            Game.Run("click Resume", "frames 1");
            Assert.Equal(1, Time.timeScale);
            Assert.True(GameObject.Find("PausePanel") == null);
            // Leaving for the main menu from the pause panel must also restore timeScale to 1.
            Game.Run("key Escape", "frames 1", "unkey Escape", "click MainMenu", "frames 1");
            Assert.Equal(0, Engine.sceneIndex);
            Assert.Equal(1, Time.timeScale);
            // From the menu, Game0 leads to a screen where Escape and Quit set Engine.quit.
            Game.Run("click Game0", "frames 1", "key Escape", "frames 1", "click Quit");
            Assert.True(Engine.quit);
        }

        [Fact]
        public void DeathLeadsToTheDeathScreenAndBack()
        {
            Player p = Game.NewGame();
            // Zero health moves to the death scene within one frame.
            p._health = 0;
            Game.Run("frames 1");
            Assert.Equal(1, Engine.sceneIndex);
            // StartButton returns to the game in slot 1 with full health of 100.
            Game.Run("click StartButton", "frames 1");
            Assert.Equal(2, Engine.sceneIndex);
            Assert.Equal(1, Load._newGame);
            Assert.Equal(100, Game.Find<Player>()._health);
            Game.Find<Player>()._health = 0;
            // A second death followed by MainMenu reaches the menu scene.
            Game.Run("frames 1", "click MainMenu", "frames 1");
            Assert.Equal(0, Engine.sceneIndex);
        }
    }
}
