/*
 * Builds each scene in code. Register stores one builder per scene index in Engine.scenes, and
 * Engine.LoadScene runs it to create the objects a scene file would hold. Small helpers make
 * plain, sprite and UI objects, buttons and box colliders. World builds the terrain setup that the
 * main menu and the play scene share, and Body builds the player body both use. World must run
 * before Item or any other prefab is made, because it sets the static prefabs parent they are
 * placed under. PlayScene then wires the components' references to each other by hand, and other
 * code finds many of these objects by the names and tags set here.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The scenes as Unity would load them: 0 the main menu, 1 the death screen, 2 play. Art is blank:
    /// sprites are named placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Layer numbers; the masks below shift 1 by them, so ground is 1 &lt;&lt; 8 = 256.
        /// </summary>
        public const int GroundLayer = 8, PlayerLayer = 9, EnemyLayer = 10;
        const int Size = 16;
        /// <summary>
        /// Inactive parent for the prefab templates; each World call replaces it.
        /// </summary>
        static Transform prefabs;

        public static void Register(bool pc)
        {
            Engine.scenes[0] = MainMenu;
            Engine.scenes[1] = DeathScreen;
            // Scene 2's builder captures pc, so the choice made at start holds for every later
            // load of the play scene.
            Engine.scenes[2] = () => PlayScene(pc);
        }

        static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
        {
            var o = new GameObject(name, components);
            o.transform.SetParent(parent);
            // The position is set after parenting, so it is a world position wherever the parent
            // is.
            o.transform.position = position;
            return o;
        }
        static T Get<T>(this GameObject o) => o.GetComponent<T>();
        static GameObject Sprite(string name, Transform parent, Vector3 position, Sprite sprite)
        {
            GameObject o = Make(name, parent, position, typeof(SpriteRenderer));
            o.Get<SpriteRenderer>().sprite = sprite;
            return o;
        }
        static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            // RectTransform comes first in the component list, so the object's transform is one
            // and the cast below holds.
            GameObject o = Make(name, parent, Vector3.zero, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            var rect = (RectTransform)o.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return o;
        }
        static Button UiButton(string name, Transform parent, float x, float y, Action click, params Type[] components)
        {
            // Every button starts 160 by 60; any extra components come after Button.
            Button b = Ui(name, parent, x, y, 160, 60, new[] { typeof(Button) }.Concat(components).ToArray()).Get<Button>();
            // Wrapping turns the Action into a listener that onClick accepts.
            b.onClick.AddListener(() => click());
            return b;
        }
        static BoxCollider2D Box(GameObject o, float width, float height, float offsetY = 0, bool trigger = false)
        {
            var box = o.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            // Only a vertical offset is supported.
            box.offset = new Vector2(0, offsetY);
            box.isTrigger = trigger;
            return box;
        }
        static Camera MainCamera(Vector3 position)
        {
            GameObject o = Make("Main Camera", null, position, typeof(Camera));
            // The tag is what lets Camera.main find it.
            o.tag = "MainCamera";
            // An orthographic size of 10 shows 20 world units from bottom to top.
            o.Get<Camera>().orthographicSize = 10;
            return o.Get<Camera>();
        }

        /// <summary>The tile table, the trees, the chunk prefabs, both roots and both loaders.</summary>
        static Generation World(bool mainScene, Tile[] tiles)
        {
            prefabs = Make("Prefabs", null, Vector3.zero).transform;
            // Templates are kept under an inactive object, so they stay inactive themselves.
            prefabs.gameObject.SetActive(false);

            GameObject info = Make("TileInfo", null, Vector3.zero, typeof(TileInformation));
            info.tag = "TileInfo";
            var ti = info.Get<TileInformation>();
            ti._tile = tiles;
            // These per-tile arrays line up with the five entries of Tiles(): index 3 is ore and
            // index 4 is the null entry.
            ti._depthMin = new float[] { -1, -1, -1, 8, 10 };
            ti._depthMax = new float[] { -1, -1, -1, 1000, 1000 };
            ti._perlinSpeed = new float[] { 0, 0, 0, 0.3f, 0.08f };
            ti._perlinLevel = new float[] { 0, 0, 0, 0.6f, 0.56f };

            GameObject tree = Sprite("Tree", prefabs, Vector3.zero, new Sprite("trunk", 1, 6));
            tree.tag = "Tree";
            // The trigger box is six tall and offset 3 down, so it spans the six units below the
            // tree's position, which are the cells Host's map marks as trunk. The axe's HitArea
            // needs this trigger and the Tree tag.
            Box(tree, 0.8f, 6, -3, true);
            // The crown must stay the first child, because the axe destroys child 0 to leave a
            // stump.
            Sprite("Crown", tree.transform, new Vector3(0, 1, 0), new Sprite("crown", 4, 4));
            // The back tree has no tag and no collider, so the axe does not touch it.
            GameObject backTree = Sprite("BackTree", prefabs, Vector3.zero, new Sprite("back trunk", 1, 6));
            Sprite("Crown", backTree.transform, new Vector3(0, 1, 0), new Sprite("back crown", 4, 4));

            GameObject gen = Make("Generation", null, Vector3.zero, typeof(Generation));
            gen.tag = "Generation";
            var g = gen.Get<Generation>();
            g._mapHeightValue = 30;
            g._mapSmoothness = 25;
            g._mapExtraHeight = 40;
            g._stoneHeightValue = 4;
            g._stoneSmoothness = 10;
            g._stoneExtraHeight = 0;
            // Front tree first, then back tree.
            g._trees = new[] { tree, backTree };
            // The same chunk size that Host's map uses to locate tiles.
            g._size = Size;
            g._mainScene = mainScene;

            foreach (bool background in new[] { false, true })
            {
                GameObject root = Make(background ? "BackGroundChunkRoot" : "ChunkRoot", null, Vector3.zero);
                // The tag equals the name; Host's show finds the roots by these tags.
                root.tag = root.name;
                GameObject chunk = Make(background ? "BackChunk" : "Chunk", prefabs, Vector3.zero, typeof(Chunk));
                // Each chunk prefab also gets a 1-by-1 trigger box.
                Box(chunk, 1, 1, 0, true);
                // The background tilemap sits one unit further along z than the front one.
                GameObject map = Make("Tilemap", chunk.transform, new Vector3(0, 0, background ? 1 : 0), typeof(Tilemap), typeof(TilemapRenderer));
                if (!background)
                {
                    // Only the front tilemap is on the ground layer and has a collider, so ground
                    // checks masked to GroundLayer find front tiles only.
                    map.layer = GroundLayer;
                    map.AddComponent<TilemapCollider2D>();
                }
                var c = chunk.Get<Chunk>();
                c._chunk = map.Get<Tilemap>();
                c._treeChance = 10;
                c._backGround = background;
                c._treeRoot = Make("Trees", chunk.transform, Vector3.zero);
                // One loader per layer, each given the matching chunk prefab; the pause menu later
                // finds them by these names.
                var lm = Make(background ? "BackGroundLoader" : "FrontLoader", null, Vector3.zero, typeof(LoadManager)).Get<LoadManager>();
                lm._chunk = chunk;
                lm._background = background;
            }
            // PlayScene finds this object by name for BlockPlacement.
            Make("ItemsRoot", null, Vector3.zero).tag = "ItemsRoot";
            return g;
        }

        static void Backgrounds()
        {
            for (int i = 0; i < 2; i++)
            {
                // Two 40-wide backgrounds placed 37 apart overlap by 3 units; at z 10 they are
                // further from the camera than the tilemaps.
                GameObject b = Sprite("Background" + i, null, new Vector3(i * 37, 50, 10), new Sprite("hills", 40, 30));
                var p = b.AddComponent<Parallax>();
                p._parallaxEffectX = 0.8f;
                p._parallaxEffectY = 0.9f;
            }
            Make("FPS", null, Vector3.zero, typeof(FPS));
        }

        /// <summary>A player's body, held items and animator; the menu player and the playing one share it.</summary>
        static Player Body(GameObject o, bool menu, Transform canvas)
        {
            var pa = o.AddComponent<PlayerAnims>();
            // The Animator is created here and shared by reference with PlayerAnims.
            pa._anim = o.AddComponent<Animator>();
            pa._mainMenu = menu;
            var p = o.AddComponent<Player>();
            p._playMenu = menu;
            // Health and previous health both start at 100, the health bar's maximum.
            p._health = 100;
            p._preHealth = 100;
            p.pa = pa;
            // Each body gets its own health bar on the given canvas; the menu hides its copy.
            GameObject bar = Ui("HealthBar", canvas, 140, 690, 240, 30, typeof(Slider));
            bar.Get<Slider>().maxValue = 100;
            p._healthBar = bar;
            p.pe = o.AddComponent<PlayerEditor>();
            // Head, Body and Legs are stacked 0.6 apart, from 0.6 above the object down to 0.6
            // below. This order is also the order in which Show prints their colours.
            p.pe._bodyParts = new[] { "Head", "Body", "Legs" }
                .Select((part, i) => Sprite(part, o.transform, o.transform.position + new Vector3(0, 0.6f - i * 0.6f, 0), new Sprite(part.ToLower(), 0.8f, 0.6f)).Get<SpriteRenderer>()).ToArray();
            return p;
        }

        static void MainMenu()
        {
            // The camera and the menu player share x 0 and y 58, so the player sits in the middle
            // of the view.
            MainCamera(new Vector3(0, 58, -10));
            World(true, Tiles());
            Transform canvas = Make("Canvas", null, Vector3.zero).transform;

            GameObject menuPlayer = Make("Player", null, new Vector3(0, 58, 0));
            Player p = Body(menuPlayer, true, canvas);
            p._healthBar.SetActive(false);
            // A zero-sized jump button, so the menu player has a ButtonDown just like the playing
            // one.
            p.bd = Ui("JumpButton", canvas, 0, 0, 0, 0, typeof(ButtonDown)).Get<ButtonDown>();
            p.pa._anim.Play("Player_idle");
            // AutoAnim is added to the animator's behaviours.
            p.pa._anim.behaviours.Add(new AutoAnim());

            var load = Make("Load", null, Vector3.zero, typeof(Load)).Get<Load>();
            load._nameField = Ui("NameField", canvas, 640, 500, 300, 60, typeof(TMP_InputField)).Get<TMP_InputField>();
            UiButton("NewGame", canvas, 640, 420, load.NewGame);
            // Five save-slot buttons 70 apart, from y 340 down to 60. Select's index i is a fresh
            // parameter for each call, so each button starts its own game.
            load._gameButtons = Enumerable.Range(0, 5).Select(i =>
            {
                GameObject b = UiButton("Game" + i, canvas, 640, 340 - i * 70, () => load.StartGame(i)).gameObject;
                // Each game button gets a text child.
                Make("Text", b.transform, Vector3.zero, typeof(TextMeshProUGUI));
                return b;
            }).ToArray();
            var buttons = Make("MenuButtons", null, Vector3.zero, typeof(MenuButtons)).Get<MenuButtons>();
            UiButton("Quit", canvas, 1180, 40, buttons.Quit);
            Backgrounds();
        }

        static void DeathScreen()
        {
            MainCamera(new Vector3(0, 0, -10));
            Transform canvas = Make("Canvas", null, Vector3.zero).transform;
            var buttons = Make("MenuButtons", null, Vector3.zero, typeof(MenuButtons)).Get<MenuButtons>();
            // These names are what Host's click command looks up.
            UiButton("StartButton", canvas, 640, 400, buttons.StartButton);
            UiButton("MainMenu", canvas, 640, 300, buttons.MainMenu);
        }

        /// <summary>
        /// Returns a fresh array on each call, with null as its last entry. PlayScene passes one
        /// array to both the tile table and the item registry, so they hold the same Tile objects.
        /// </summary>
        static Tile[] Tiles() => new[] { new Tile("dirt"), new Tile("grass"), new Tile("stone"), new Tile("ore"), null };

        static GameObject Item(string name, string code, Sprite sprite)
        {
            GameObject o = Sprite(name, prefabs, Vector3.zero, sprite);
            Box(o, 0.5f, 0.5f);
            // Dropped items fall under gravity scale 2; the code is what Inventory stores for
            // them.
            o.AddComponent<Rigidbody2D>().gravityScale = 2;
            o.AddComponent<ItemHandler>()._item = code;
            return o;
        }

        static void PlayScene(bool pc)
        {
            // x 0.5 puts the player in the middle of cell 0.
            var start = new Vector3(0.5f, 75, 0);
            Camera cam = MainCamera(start + new Vector3(0, 0, -10));
            Tile[] tiles = Tiles();
            Generation g = World(false, tiles);
            Transform canvas = Make("Canvas", null, Vector3.zero).transform;

            var ir = Make("ItemRegistry", null, Vector3.zero, typeof(ItemRegistry)).Get<ItemRegistry>();
            ir.tag = "ItemRegistry";
            // Block items are made for the first four tiles, skipping the null one, with codes
            // "10" to "13": dirt 10, grass 11, stone 12, ore 13. Inventory maps a code back to its
            // prefab by the second digit.
            ir._blocks = tiles.Take(4).Select((t, i) => Item(t.name + " item", "1" + i, new Sprite(t.name, 0.5f, 0.5f))).ToArray();
            // Tools get codes by position too: pickaxe 20, tool 21, axe 22, sword 23.
            ir._tools = new[] { "pickaxe", "tool", "axe", "sword" }.Select(t => Sprite(t, prefabs, Vector3.zero, new Sprite(t))).ToArray();
            ir._items = new GameObject[0];
            GameObject torch = Item("torch", "40", new Sprite("torch", 0.3f, 0.8f));
            torch.tag = "TorchLight";
            // The torch is code 40, index 0 of _itemBlocks.
            ir._itemBlocks = new[] { torch };

            // The player: body, ground check, held items ([5] the axe and [6] the sword with their hit areas).
            GameObject po = Make("Player", null, start);
            po.tag = "Player";
            po.layer = PlayerLayer;
            var rb = po.AddComponent<Rigidbody2D>();
            rb.gravityScale = 3;
            Box(po, 0.8f, 1.8f);
            Player p = Body(po, false, canvas);
            p._pc = pc;
            p._speed = 5;
            p._jumpForce = 12;
            p._checkRadius = 0.2f;
            // Ground mask 1 << 8 = 256.
            p._whatIsGround = 1 << GroundLayer;
            // 0.9 below the start, which is the bottom edge of the 1.8-tall box centred on the
            // player.
            p._groundCheck = Make("GroundCheck", po.transform, start + new Vector3(0, -0.9f, 0)).transform;
            var hi = po.AddComponent<HoldingItem>();
            hi.ir = ir;
            p.hi = hi;
            p.pa.hi = hi;
            // Eight held objects, in order: the four blocks (0 to 3), pickaxe 4, axe 5, sword 6
            // and torch 7. Each copies its source's sprite.
            foreach (GameObject held in ir._blocks.Concat(new[] { ir._tools[0], ir._tools[2], ir._tools[3], torch }))
                hi._holdingItems.Add(Sprite("Held " + held.name, po.transform, start + new Vector3(0.5f, 0, 0), held.Get<SpriteRenderer>().sprite));
            for (int h = 5; h <= 6; h++)
            {
                // Each hit area is a child of its held item, placed 0.8 ahead of and 0.2 above the
                // start point.
                GameObject hit = Make(h == 5 ? "AxeHit" : "SwordHit", hi._holdingItems[h].transform, start + new Vector3(0.8f, 0.2f, 0), typeof(HitArea));
                Box(hit, 1.4f, 1.8f, 0, true);
                hit.Get<HitArea>()._axe = h == 5;
                hit.Get<HitArea>()._damage = 5;
                // Hit areas start inactive.
                hit.SetActive(false);
            }
            // Every held object starts hidden until Inventory's first UpdateSlots tells
            // HoldingItem the selected code.
            foreach (GameObject held in hi._holdingItems) held.SetActive(false);

            var cm = cam.gameObject.AddComponent<CameraMovement>();
            cm.target = po.transform;
            // The z offset of -10 matches the camera's starting distance from the player.
            cm._offset = new Vector3(0, 0, -10);

            // The HUD: buttons for sprint, jump and act, the joystick and the hotbar.
            var bh = UiButton("SprintButton", canvas, 1180, 120, () => p.bh.Sprint(), typeof(ButtonHandler)).GetComponent<ButtonHandler>();
            bh.pm = p;
            p.bh = bh;
            p.bd = Ui("JumpButton", canvas, 1180, 220, 120, 120, typeof(ButtonDown)).Get<ButtonDown>();
            // BlockPlacement is made before the act button, because the button binds its
            // ActPlacement method.
            var bp = Make("BlockPlacement", null, Vector3.zero, typeof(BlockPlacement)).Get<BlockPlacement>();
            Button act = UiButton("ActButton", canvas, 1040, 120, bp.ActPlacement);
            GameObject stick = Ui("Joystick", canvas, 180, 180, 300, 300, typeof(DynamicJoystick));
            // The 160-wide background is what Host's stick command scales its argument by.
            stick.Get<Joystick>().background = (RectTransform)Ui("Background", stick.transform, 0, 0, 160, 160).transform;
            p._joystick = stick.Get<Joystick>();
            p._moveButtons = new[] { stick, p.bd.gameObject, act.gameObject };

            GameObject inv = Make("Inventory", null, Vector3.zero, typeof(Inventory));
            inv.tag = "Inventory";
            var i = inv.Get<Inventory>();
            i.hi = hi;
            i.ir = ir;
            hi.i = i;
            // Starting contents: pickaxe x100, axe x100, sword x100, torch x10, dirt x20, stone
            // x20, and two empty slots. Inventory.Start replaces them from a save if one exists.
            i._items = new[] { "20", "22", "23", "40", "10", "12", "00", "00" };
            i._itemNumber = new[] { 100, 100, 100, 10, 20, 20, 0, 0 };
            // The image and text arrays must match the eight items, because UpdateSlots indexes
            // all of them by slot.
            i._slotImages = new Image[8];
            i._slotTexts = new TextMeshProUGUI[8];
            for (int s = 0; s < 8; s++)
            {
                // The copy is needed because a for loop shares one s across all closures. By click
                // time s would be 8, so every button would select slot 8.
                int slot = s;
                // Slots sit 90 apart from x 325 to 955 and are resized to 80 by 80 below, leaving
                // a gap of 10 between them.
                GameObject button = UiButton("Slot" + s, canvas, 325 + s * 90, 670, () => i.SelectSlot(slot), typeof(Image)).gameObject;
                ((RectTransform)button.transform).sizeDelta = new Vector2(80, 80);
                i._slotImages[s] = button.Get<Image>();
                i._slotTexts[s] = Make("Count", button.transform, Vector3.zero, typeof(TextMeshProUGUI)).Get<TextMeshProUGUI>();
            }

            // The sun turns round a fixed point; its y is below -10 at night.
            GameObject sun = Sprite("Sun", null, Vector3.zero, new Sprite("sun", 3, 3));
            var sm = sun.AddComponent<SunMovement>();
            sm._radius = 40;
            sm._speed = 3;
            sm._angle = 90;
            GameObject[] lights = new[] { "SunLight", "StarsLight" }.Select(name =>
            {
                // Each light is a child of the camera, 20 units in front of it, so it moves with
                // the view; its height of 20 matches the camera's view height.
                GameObject l = Sprite(name, cam.transform, cam.transform.position + new Vector3(0, 0, 20), new Sprite(name.ToLower(), 36, 20));
                var sl = l.AddComponent<SunLight>();
                sl._sun = sun.transform;
                sl._stars = name == "StarsLight";
                sl._nightHeight = -10;
                sl._dayHeight = 10;
                sl._fadeSpeed = 0.5f;
                // The day starts with the sun light at 1 and the stars at 0.
                sl._light = sl._stars ? 0 : 1;
                return l;
            }).ToArray();

            var pm = Make("PauseManager", null, Vector3.zero, typeof(PauseMenu)).Get<PauseMenu>();
            // The pause panel is 1280 by 720, centred at (640, 360); its buttons are placed
            // relative to it.
            pm._pauseMenuUI = Ui("PausePanel", canvas, 640, 360, 1280, 720);
            UiButton("Resume", pm._pauseMenuUI.transform, 0, 100, pm.Resume);
            UiButton("MainMenu", pm._pauseMenuUI.transform, 0, 0, pm.MainMenu);
            UiButton("Quit", pm._pauseMenuUI.transform, 0, -100, pm.Quit);
            // Found by the names World gave the loaders.
            pm._frontMapLoader = GameObject.Find("FrontLoader");
            pm._backGroundMapLoader = GameObject.Find("BackGroundLoader");
            pm._sunLight = lights[0];
            pm._starsLight = lights[1];
            pm.pm = p;
            pm.sm = sm;
            pm.i = i;
            // The player and the pause menu reference each other.
            p.pm = pm;

            GameObject markers = Make("MarkedBlocks", null, Vector3.zero);
            bp.g = g;
            // TileInfo is found by name.
            bp.ti = GameObject.Find("TileInfo").Get<TileInformation>();
            bp.pm = p;
            bp.i = i;
            bp.psm = pm;
            bp.ir = ir;
            bp.pa = p.pa;
            bp._itemsRoot = GameObject.Find("ItemsRoot");
            bp._chunkRoot = GameObject.Find("ChunkRoot");
            bp._player = po;
            // The marker is placed in the scene, not under prefabs; its name prefix is what Host's
            // map draws as m.
            bp._markedBlock = Sprite("MarkedBlock", null, Vector3.zero, new Sprite("marker"));
            bp._markedBlockRoot = markers;

            // Night enemies: they walk to the player, jump at walls and hit it.
            GameObject enemy = Sprite("Enemy", prefabs, Vector3.zero, new Sprite("enemy", 0.8f, 1.6f));
            enemy.tag = "Enemy";
            enemy.layer = EnemyLayer;
            enemy.Get<SpriteRenderer>().color = new Color(0, 0.6f, 0);
            enemy.AddComponent<Rigidbody2D>().gravityScale = 3;
            // The 0.81 offset lifts the 1.6-tall collider so its bottom sits 0.01 above the pivot,
            // at the feet where the ground check is.
            Box(enemy, 0.8f, 1.6f, 0.81f);
            var es = enemy.AddComponent<EnemyScript>();
            es._health = 20;
            es._groundCheck = Make("GroundCheck", enemy.transform, Vector3.zero).transform;
            // The wall check sits near the middle of the body.
            es._wallCheck = Make("WallCheck", enemy.transform, new Vector3(0, 0.9f, 0)).transform;
            es._whatIsGround = 1 << GroundLayer;
            es._whatIsPlayer = 1 << PlayerLayer;
            es._checkRadiusGround = 0.2f;
            es._checkRadiusWall = 0.6f;
            // The player detection radius is far wider than the ground and wall checks.
            es._checkRadiusPlayer = 12;
            es._jumpForce = 12;
            var spawner = Make("EnemySpawning", null, Vector3.zero, typeof(EnemySpawning)).Get<EnemySpawning>();
            spawner.g = g;
            spawner._enemy = enemy;
            spawner._sun = sun;
            // EnemyRoot is the object Host's show counts enemies under.
            spawner._enemyRoot = Make("EnemyRoot", null, Vector3.zero);
            Backgrounds();
        }
    }
}
