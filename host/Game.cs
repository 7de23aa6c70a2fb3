// The host's engine session: starts the Unity stand-in with the scene builders and carries out the
// typed commands (frames, wait, press, release, click, mouse, button, key, scroll, scene, dump, quit).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Holds one engine session: Start builds it and loads the first scene, each Run carries out
    /// one command line, and Quit tells the reading loop to stop.
    /// </summary>
    public class Game
    {
        public const int WaitBound = 600;

        /// <summary>
        /// Set by the quit command, or after any command (unknown ones included) once the engine
        /// asks to quit.
        /// </summary>
        public bool Quit { get; private set; }
        public string SceneName { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// The engine is reset with the asset and data paths before the prefabs and scene builders
        /// are registered. The scene is loaded only after its builder is registered, and one
        /// Engine.Frame runs before the session is returned.
        /// </summary>
        public static Game Start(string dataDir, string scene = null, bool editor = false)
        {
            Directory.CreateDirectory(dataDir);
            // FindDataPath throws DirectoryNotFoundException here when no src/Assets is found,
            // before anything is registered.
            Engine.Reset(FindDataPath(), Path.GetFullPath(dataDir), editor);
            Scenes.RegisterPrefabs();
            if (editor)
            {
                Scenes.RegisterEditor();
                scene = scene ?? Scenes.M3EditorScene;
            }
            else
            {
                Scenes.RegisterPlayer();
                scene = scene ?? "TreeScene";
            }
            SceneManager.LoadScene(scene);
            Engine.Frame();
            return new Game();
        }

        /// <summary>src/Assets of the checkout, found upwards from the working folder or the program's.</summary>
        static string FindDataPath()
        {
            // The working folder is searched before the program's folder, each from itself up to
            // the root, and the first hit wins: from /a/b/host the checks run
            // /a/b/host/src/Assets, /a/b/src/Assets, /a/src/Assets, /src/Assets.
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var assets = Path.Combine(dir.FullName, "src", "Assets");
                    if (Directory.Exists(assets)) return assets;
                }
            throw new DirectoryNotFoundException("src/Assets not found above " + Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Words are split on any whitespace, and arg is the rest rejoined by single spaces, so
        /// "click  UI/A  B" gives arg "UI/A B". A blank line has no words[0] and throws, and the
        /// caller skips blank lines; bad numbers, key names and paths throw too.
        /// </summary>
        public void Run(string line, TextWriter output)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
            switch (words[0])
            {
                case "frames": Engine.Frames(int.Parse(words[1])); break;
                case "wait": Engine.RunUntil(() => Engine.IsIdle, WaitBound); break;
                // Press, release and click each run one frame after the simulated input.
                case "press": Item(arg).SimulateDown(); Engine.Frame(); break;
                case "release": Item(arg).SimulateUp(); Engine.Frame(); break;
                case "click": Item(arg).SimulateClick(); Engine.Frame(); break;
                case "mouse": Engine.SetMouse(F(words[1]), F(words[2])); Engine.Frame(); break;
                // Every key named is pressed before a single frame, so all fall in the same frame;
                // names ignore case, so "key s" gives KeyCode.S.
                case "key": foreach (var key in words.Skip(1)) Engine.PressKey(Key(key)); Engine.Frame(); break;
                // Two frames: one with the button down, then one after it is released.
                case "button": Engine.SetMouseButton(int.Parse(words[1]), true); Engine.Frame(); Engine.SetMouseButton(int.Parse(words[1]), false); Engine.Frame(); break;
                // Keys after the amount share the scroll's frame, as in "scroll -1 LeftShift".
                case "scroll": Engine.SetScroll(F(words[1])); foreach (var key in words.Skip(2)) Engine.PressKey(Key(key)); Engine.Frame(); break;
                case "scene": SceneManager.LoadScene(words[1]); Engine.Frame(); break;
                case "dump": output.Write(Dump(arg)); break;
                case "quit": Quit = true; break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
            if (Engine.QuitRequested) Quit = true;
        }

        /// <summary>
        /// Invariant culture, so "0.5" reads the same on any locale.
        /// </summary>
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        /// <summary>
        /// GameObject.Find, where a part "NAME[N]" after the first is the Nth (from 1) active child so named,
        /// for same-named siblings such as the toolbar's tiles.
        /// </summary>
        static GameObject Find(string path)
        {
            // Without brackets the whole path goes to GameObject.Find. Otherwise the part before
            // the last '/' ahead of the first '[' is found that way, so a bracket in the first
            // part leaves no '/' and Substring throws.
            var at = path.IndexOf('[');
            if (at < 0) return GameObject.Find(path);
            var parent = GameObject.Find(path.Substring(0, path.LastIndexOf('/', at)));
            var t = parent == null ? null : parent.transform;
            // For "UI/M3UIView/Toolbar/Tile[3]/Item" the parent is UI/M3UIView/Toolbar, Tile[3]
            // takes its third active child named Tile, and Item takes the first active child named
            // Item.
            foreach (var part in path.Substring(path.LastIndexOf('/', at) + 1).Split('/'))
            {
                var name = part.Split('[')[0];
                // N counts from 1; an N past the active matches yields null, which stays null
                // through the remaining parts.
                var n = part.Contains('[') ? int.Parse(part.Split('[')[1].TrimEnd(']')) : 1;
                t = t == null ? null : t.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.name == name).Skip(n - 1).FirstOrDefault();
            }
            return t == null ? null : t.gameObject;
        }

        static tk2dUIItem Item(string path)
        {
            var go = Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            var item = go.GetComponent<tk2dUIItem>();
            if (item == null) throw new ArgumentException(path + " has no tk2dUIItem");
            return item;
        }

        /// <summary>The stand-in for the screen: active objects under path with position, sprite, text and colour.</summary>
        public static string Dump(string path = null)
        {
            var sb = new StringBuilder();
            // Without a path every active root is dumped; with one, only that subtree is dumped,
            // or one line saying it was not found.
            if (path == null)
                foreach (var root in Engine.Roots.Where(r => r.activeSelf)) Dump(root.transform, 0, sb);
            else
            {
                var go = Find(path);
                if (go == null) sb.AppendLine("no active object " + path);
                else Dump(go.transform, 0, sb);
            }
            return sb.ToString();
        }

        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            var p = t.position;
            // Each line holds two spaces per depth, the name, then world x and y with at most two
            // decimals, as "    Save (1.23, -0.5)" at depth 2.
            sb.Append(' ', depth * 2).Append(t.name)
              .Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", p.x, p.y));
            var sprite = t.GetComponent<tk2dBaseSprite>();
            if (sprite != null) sb.Append(" sprite=").Append(sprite.CurrentSprite == null ? "" : sprite.CurrentSprite.name).Append(Colour(sprite.color));
            var text = t.GetComponent<tk2dTextMesh>();
            if (text != null) sb.Append(" text=\"").Append(text.text).Append('"').Append(Colour(text.color));
            // Of the text kinds, only tk2d text carries its colour.
            var tmp = t.GetComponent<TMPro.TextMeshPro>();
            if (tmp != null) sb.Append(" text=\"").Append(tmp.text).Append('"');
            var uiText = t.GetComponent<UnityEngine.UI.Text>();
            if (uiText != null) sb.Append(" text=\"").Append(uiText.text).Append('"');
            var mesh = t.GetComponent<TextMesh>();
            if (mesh != null) sb.Append(" text=\"").Append(mesh.text).Append('"');
            if (t.GetComponent<tk2dUIItem>() != null) sb.Append(" [button]");
            sb.AppendLine();
            foreach (Transform child in t)
                if (child.gameObject.activeSelf) Dump(child, depth + 1, sb);
        }

        static string Colour(Color c)
        {
            // White is left out; pure red prints " colour=(1,0,0,1)".
            return c == Color.white ? "" : string.Format(CultureInfo.InvariantCulture, " colour=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }
    }
}
