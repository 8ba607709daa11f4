/*
 * Drives the game from text. Main starts the host, which registers the scenes and loads scene 0,
 * then passes each input line to Host.Execute and prints any reply that is not empty. Commands
 * only record input state (held keys, mouse and touch positions in world units, the joystick hold)
 * or act on UI objects found by name. Nothing advances until a frames command calls Frame, which
 * turns the stored world positions into screen input and runs one engine frame. Show reads the
 * live objects and prints a status report and a text map of the cells around the player.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The start program plays the Unity player's part: it loads scene 0, then reads one command a line
    /// from standard input until quit or the end of input. "mobile" as an argument starts the mobile build.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Any argument equal to "mobile" turns the PC flag off; with no arguments the PC build
            // runs.
            Host.Start(!args.Contains("mobile"));
            string line;
            // Engine.quit is checked before each read, so a quit command, or a frame in which the
            // game sets it, ends the loop without reading more input.
            while (!Engine.quit && (line = Console.ReadLine()) != null)
            {
                string output = Host.Execute(line);
                // Handled commands return an empty string, so only error messages and show reports
                // are printed.
                if (output.Length > 0) Console.WriteLine(output);
            }
        }
    }

    /// <summary>The host's input and the typed commands; nothing of the game's logic.</summary>
    public static class Host
    {
        /// <summary>
        /// World positions set by the mouse and touch commands; null means no pointer of that kind.
        /// Frame converts them to screen points again on every frame, using the camera as it is at
        /// that frame.
        /// </summary>
        static Vector3? mouse, touch;
        /// <summary>
        /// Whether the joystick has had its pointer-down; the stick command sets it and releasing a
        /// joystick object clears it.
        /// </summary>
        static bool stickHeld;

        public static void Start(bool pc)
        {
            Scenes.Register(pc);
            // Input state is cleared so a restart begins with nothing held, and the time scale is
            // put back to normal speed.
            mouse = touch = null;
            Input.held.Clear();
            Input.touches.Clear();
            Input.mouseHeld = false;
            Time.timeScale = 1;
            Engine.quit = false;
            // Scene 0 is the main menu, as Scenes.Register sets it.
            Engine.LoadScene(0);
        }

        public static string Execute(string line)
        {
            // Splits into at most three words: the command, one argument, and the rest of the line
            // kept whole. So "type NameField my world" gives the field the text "my world", and
            // runs of spaces between words act as one.
            string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            // Numbers are parsed in the invariant culture, so decimals are written with a point
            // whatever the machine's locale.
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            switch (w[0])
            {
                case "frames":
                    // Stops early once a frame sets Engine.quit; a count of zero or less runs no
                    // frame.
                    for (int n = int.Parse(w[1]); n > 0 && !Engine.quit; n--) Frame();
                    return "";
                case "key":
                case "unkey":
                    // Key names match KeyCode members with case ignored, so "space" and "Space"
                    // both work.
                    if (!Enum.TryParse(w[1], true, out KeyCode key)) return "no key " + w[1];
                    if (w[0] == "key") Input.held.Add(key);
                    else Input.held.Remove(key);
                    return "";
                case "mouse":
                    // Only stored here; Frame works out the screen position.
                    mouse = new Vector3(F(1), F(2), 0);
                    return "";
                case "down":
                case "up":
                    // Sets the button state without moving the pointer.
                    Input.mouseHeld = w[0] == "down";
                    return "";
                case "touch":
                    // While a touch is set, Frame holds mouse button 0 on every frame, so an up
                    // command has no lasting effect until untouch.
                    touch = new Vector3(F(1), F(2), 0);
                    return "";
                case "untouch":
                    // Clears the touch and the mouse hold it implied; after this, Frame uses the
                    // stored mouse position again.
                    touch = null;
                    Input.touches.Clear();
                    Input.mouseHeld = false;
                    return "";
                case "click":
                    // The listeners are invoked directly, with no pointer events, so this needs
                    // only an enabled Button on the first object of that name.
                    Button b = Find(w[1])?.GetComponent<Button>();
                    if (b == null || !b.enabled) return "no button " + w[1];
                    b.onClick.Invoke();
                    return "";
                case "press":
                case "release":
                    GameObject o = Find(w[1]);
                    // Press and release need an object with a RectTransform. The event is placed
                    // at its screen centre and sent to every handler of that kind on the object.
                    if (!(o?.transform is RectTransform rect)) return "no UI object " + w[1];
                    var data = new PointerEventData(EventSystem.current) { position = rect.screenCenter };
                    if (w[0] == "press") foreach (var h in o.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                    else foreach (var h in o.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                    // Releasing an object that has a Joystick clears stickHeld, so the next stick
                    // command sends a fresh pointer-down first; other releases leave it unchanged.
                    stickHeld &= !(w[0] == "release" && o.GetComponent<Joystick>() != null);
                    return "";
                case "stick":
                    // The first Joystick in Engine.Objects order.
                    Joystick stick = Engine.Objects.Select(g => g.GetComponent<Joystick>()).FirstOrDefault(j => j != null);
                    if (stick == null) return "no joystick";
                    // Pointer-down is sent only on the first stick command of a hold, at the
                    // joystick's own centre.
                    if (!stickHeld) stick.OnPointerDown(new PointerEventData(EventSystem.current) { position = ((RectTransform)stick.transform).screenCenter });
                    stickHeld = true;
                    // The argument scales half the background width along x only. With the play
                    // scene's 160-wide background, "stick 1" drags 80 right of centre, "stick
                    // -0.5" drags 40 left, and "stick 0" drags back to the centre.
                    stick.OnDrag(new PointerEventData(EventSystem.current) { position = stick.background.screenCenter + new Vector2(F(1) * stick.background.sizeDelta.x / 2, 0) });
                    return "";
                case "type":
                    TMP_InputField field = Find(w[1])?.GetComponent<TMP_InputField>();
                    if (field == null) return "no input field " + w[1];
                    // With no text after the name, the field is emptied.
                    field.text = w.Length > 2 ? w[2] : "";
                    return "";
                case "show":
                    return Show();
                case "quit":
                    // Main's loop sees this before it reads another line.
                    Engine.quit = true;
                    return "";
            }
            return "unknown command " + w[0];
        }

        /// <summary>
        /// The name match ignores case; when several objects share a name, the first in
        /// Engine.Objects wins.
        /// </summary>
        static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Sets the mouse and touch for the frame from their world positions, then runs it.</summary>
        static void Frame()
        {
            // Without a main camera neither pointer is updated, but the frame still runs.
            Camera cam = Camera.main;
            // A set touch takes precedence over the stored mouse position.
            if (touch is Vector3 t && cam)
            {
                // As on a phone, the first touch also moves and holds mouse button 0.
                Vector3 s = cam.WorldToScreenPoint(t);
                // The list is rebuilt on each frame, so it holds at most one touch.
                Input.touches.Clear();
                Input.touches.Add(new Touch { position = s });
                Input.mousePosition = s;
                Input.mouseHeld = true;
            }
            else if (mouse is Vector3 m && cam)
            {
                Input.mousePosition = cam.WorldToScreenPoint(m);
            }
            Engine.Frame();
        }

        static string Show()
        {
            var s = new StringBuilder();
            var pause = Engine.Objects.Select(o => o.GetComponent<PauseMenu>()).FirstOrDefault(p => p != null);
            // Slot is the save slot read from Load._newGame; paused reads "no" when the scene has
            // no PauseMenu.
            s.AppendLine($"scene {Engine.sceneIndex}, slot {Load._newGame}, frame {Time.frameCount}, paused {(pause != null && pause._isPaused ? "yes" : "no")}");
            Camera cam = Camera.main;
            // The cast to Vector2 drops z.
            if (cam) s.AppendLine($"camera {(Vector2)cam.transform.position}");
            Load load = Engine.Objects.Select(o => o.GetComponent<Load>()).FirstOrDefault(l => l != null);
            // Game texts are numbered from 1, although the buttons are named Game0 to Game4.
            if (load != null) s.AppendLine("games: " + string.Join(", ", load._gameTexts.Select((g, i) => $"{i + 1} {g}")));
            Player p = Engine.Objects.Select(o => o.GetComponent<Player>()).FirstOrDefault(x => x != null);
            if (p != null)
            {
                // Facing comes from the sign of the x scale: positive is right, and zero or
                // negative is left.
                s.AppendLine($"player {(Vector2)p.transform.position} health {p._health}, facing {(p.transform.localScale.x > 0 ? "right" : "left")}, grounded {(p._isGrounded ? "yes" : "no")}, sprint {(p._sprint ? "on" : "off")}");
                Animator anim = p.GetComponent<Animator>();
                // Joins anim.raised, then adds the state note only when layer 0 is in Player_idle.
                s.AppendLine("animations: " + string.Join(" ", anim.raised) + (anim.GetCurrentAnimatorStateInfo(0).IsName("Player_idle") ? " (state Player_idle)" : ""));
                s.AppendLine("body: " + string.Join(" ", p.pe._bodyParts.Select(b => b.color)));
                if (p.bh != null) s.AppendLine($"sprint button {p.bh.GetComponent<Button>().colors.normalColor}");
            }
            Inventory inv = Engine.Objects.Select(o => o.GetComponent<Inventory>()).FirstOrDefault(x => x != null);
            if (inv != null)
            {
                // The selected slot gets a leading "*". With no save, the play scene starts as
                // "*20 x100 | 22 x100 | 23 x100 | 40 x10 | 10 x20 | 12 x20 | 00 x0 | 00 x0".
                s.AppendLine("slots: " + string.Join(" | ", inv._items.Select((c, i) => $"{(i == inv._currentPosition ? "*" : "")}{c} x{inv._itemNumber[i]}")));
                // Names only the held-item objects that are active.
                s.AppendLine("holding: " + string.Join(" ", inv.hi._holdingItems.Where(h => h.activeSelf).Select(h => h.name)));
            }
            // Both chunk roots are looked up by tag; Scenes.World creates the two together.
            var roots = new[] { "ChunkRoot", "BackGroundChunkRoot" }.Select(GameObject.FindGameObjectWithTag).ToArray();
            if (roots[0]) s.AppendLine($"chunks: {roots[0].transform.childCount} front, {roots[1].transform.childCount} back");
            GameObject enemies = GameObject.Find("EnemyRoot");
            // The count covers every child of EnemyRoot, while the list covers direct children
            // that have an EnemyScript.
            if (enemies) s.AppendLine($"enemies: {enemies.transform.childCount}" + string.Concat(enemies.GetComponentsInChildrenOf<EnemyScript>().Select(e => $", {(Vector2)e.transform.position} health {e._health}")));
            SunMovement sun = Engine.Objects.Select(o => o.GetComponent<SunMovement>()).FirstOrDefault(x => x != null);
            // Each SunLight is listed by name with its current _light to two decimals.
            if (sun != null) s.AppendLine($"sun y {sun.transform.position.y:0.00}, " + string.Join(", ", Engine.Objects.Select(o => o.GetComponent<SunLight>()).Where(l => l != null).Select(l => $"{l.name} {l._light:0.00}")));
            s.AppendLine("backgrounds x: " + string.Join(", ", Engine.Objects.Where(o => o.GetComponent<Parallax>() != null).Select(o => o.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture))));
            // The map centres on the player, or on the camera when there is no Player.
            if (roots[0]) Picture(s, p != null ? p.transform.position : cam.transform.position, roots);
            // TrimEnd drops the final line break.
            return s.ToString().TrimEnd();
        }

        static IEnumerable<T> GetComponentsInChildrenOf<T>(this GameObject root)
        {
            // Iterating a Transform visits only its direct children, so the root itself and deeper
            // descendants are not searched.
            foreach (Transform t in root.transform)
                if (t.GetComponent<T>() is T c) yield return c;
        }

        /// <summary>A text picture of the cells around a point, the top row first.</summary>
        static void Picture(StringBuilder s, Vector3 centre, GameObject[] roots)
        {
            // Builds one lookup per root, front then back, from chunk position to chunk; when
            // chunks share a position, only the first is kept.
            var chunks = roots.Select(r => r.GetComponentsInChildrenOf<Chunk>().GroupBy(c => c._position).ToDictionary(c => c.Key, c => c.First())).ToArray();
            var marks = new Dictionary<(int, int), char>();
            // Cells are floored, so a mark at x -0.3 lands in cell -1.
            void Mark(Vector3 p, char c) => marks[((int)Math.Floor(p.x), (int)Math.Floor(p.y))] = c;
            // Trees sort first, so an item, enemy, player or marker mark in the same cell
            // overwrites the trunk.
            foreach (GameObject o in Engine.Objects.OrderBy(o => o.tag != "Tree"))
            {
                // A tree covers the six cells below its position, matching the six-tall trunk box
                // that Scenes.World offsets downward. It is marked T while it still has its crown
                // child and S for a stump.
                if (o.tag == "Tree")
                    for (int y = 0; y < 6; y++) Mark(o.transform.position - new Vector3(0, y + 0.5f, 0), o.transform.childCount > 0 ? 'T' : 'S');
                else if (o.GetComponent<ItemHandler>() != null) Mark(o.transform.position, o.tag == "TorchLight" ? 't' : 'i');
                else if (o.GetComponent<EnemyScript>() != null) Mark(o.transform.position + new Vector3(0, 0.5f, 0), 'E');
                else if (o.GetComponent<Player>() != null) { Mark(o.transform.position + new Vector3(0, 0.4f, 0), 'P'); Mark(o.transform.position - new Vector3(0, 0.4f, 0), 'P'); }
                else if (o.name.StartsWith("MarkedBlock")) Mark(o.transform.position, 'm');
            }
            // For example, a centre of (3.7, -0.2) gives cell (3, -1), so rows 6 down to -8 and
            // columns -17 to 23 are drawn: 15 rows of 41 cells.
            int cx = (int)Math.Floor(centre.x), cy = (int)Math.Floor(centre.y);
            for (int y = cy + 7; y >= cy - 7; y--)
            {
                var row = new StringBuilder();
                for (int x = cx - 20; x <= cx + 20; x++)
                {
                    // Each later check overrides the earlier one: background tile, then the first
                    // letter of the front tile's name, then any object mark.
                    char c = '.';
                    if (Tile(chunks[1], x, y) != null) c = '-';
                    if (Tile(chunks[0], x, y) is string tile) c = tile[0];
                    if (marks.TryGetValue((x, y), out char m)) c = m;
                    row.Append(c);
                }
                // The row number is right-aligned in five characters.
                s.AppendLine($"{y,5} {row}");
            }
            s.AppendLine($"      x {cx - 20} to {cx + 20}; P player, E enemy, i item, t torch, T tree, S stump, m marker, d dirt, g grass, s stone, o ore, - background, . air");
        }
        static string Tile(Dictionary<Vector3Int, Chunk> chunks, int x, int y)
        {
            // Must match the chunk size that Scenes gives Generation (16).
            int size = 16;
            // Floor division finds the chunk origin for negative cells too: x -1 gives origin -16
            // and local x 15, and x 17 gives origin 16 and local x 1.
            var origin = new Vector3Int((int)Math.Floor(x / (float)size) * size, (int)Math.Floor(y / (float)size) * size, 0);
            // Returns null when no chunk is loaded there or the cell has no tile; the tile is read
            // at the position relative to the chunk origin.
            return chunks.TryGetValue(origin, out Chunk c) ? c._chunk.GetTile(new Vector3Int(x, y, 0) - origin)?.name : null;
        }
    }
}
