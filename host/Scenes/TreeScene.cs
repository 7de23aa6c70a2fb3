// Builder of the TreeScene scene: creates what the scene file would hold.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using Fx;
using PathologicalGames;
using State;
using TMPro;
using Tree;
using Tree.Code;
using Tree.Code.Tasks;
using UnityEngine;
using View;
using View.M3.DLS;
using View.MonoView;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The title view, message dialog and Digger board are built under "UI", and EasyBinding is
        /// added. The Digger prefabs, pool and reward emitter follow. The tree comes last, because
        /// it looks up the "M3" and "Hopover" groups made under the title.
        /// </summary>
        static void TreeScene()
        {
            Camera2D();

            var ui = new GameObject("UI").transform;

            // The title: progress texts, the play buttons, share, sound and music.
            var title = new GameObject("TitleView").AddComponent<TitleViewHandler>();
            title.transform.SetParent(ui, false);
            title.BgMusic = Clip("TitleMusic");
            var t = title.transform;
            Bind<tk2dTextBinding>(t, "TitleVM.ProgressText");
            Bind<tk2dTextBinding>(t, "TitleVM.M3Puzzle");
            Bind<tk2dTextBinding>(t, "TitleVM.M3Lives");
            Bind<tk2dTextBinding>(t, "TitleVM.M3Progress");
            Bind<tk2dVisibilityBinding>(t, "TitleVM.IsEnglish", "TitleEnglish");
            // Path makes a "Hopover" group under the title for the button. HopoverPlayButton keeps
            // the UI item that Bind added for the click binding.
            title.HopoverPlayButton = Bind<tk2dOnClickBinding>(Path(t, "Hopover"), "TitleVM.Play", "ButtonHopover").GetComponent<tk2dUIItem>();
            Bind<tk2dOnClickBinding>(Path(t, "M3"), "TitleVM.PlayM3", "ButtonM3");
            Bind<tk2dOnClickBinding>(t, "TitleVM.PlayDigger", "ButtonDigger");
            var share = Bind<tk2dVisibilityBinding>(t, "SettingsView.IsShareVisible").transform;
            Bind<tk2dOnClickBinding>(share, "TitleVM.ShareTheGame", "ButtonShare");
            SoundButtons(t);

            // The message dialog, hidden until a message opens.
            MessageView(ui);

            // The Digger board, hidden until PlayDigger opens it: a screen-wide touch area (a press on it is
            // the finger down that the game reads through Input), the scrolling grid with the cat, and the
            // score counter.
            var board = new GameObject("DiggerBoardView");
            board.transform.SetParent(ui, false);
            board.SetActive(false);
            var touch = Sprite("Touch", "DiggerBg", board.transform).AddComponent<tk2dUIItem>();
            // The board-wide sprite forwards its press and release as mouse button 0 going down
            // and up.
            touch.OnDown += () => Engine.SetMouseButton(0, true);
            touch.OnUp += () => Engine.SetMouseButton(0, false);
            var digger = new GameObject("Digger").AddComponent<DiggerGameController>();
            digger.transform.SetParent(board.transform, false);
            digger.grid = new GameObject("Grid").transform;
            digger.grid.SetParent(digger.transform, false);
            digger.cat = Sprite("Cat", "DiggerCat", digger.grid).transform;
            // The counter is a sprite object that also carries a text mesh. It starts at "0" and
            // sits 850 units up.
            digger.counter = Sprite("Counter", "IconGold", digger.transform).AddComponent<tk2dTextMesh>();
            digger.counter.text = "0";
            digger.counter.transform.localPosition = new Vector3(0, 850);
            digger.shotAudioClip = Clip("Shot");
            digger.WooshAudioClip = Clip("Woosh");
            digger.PopAudioClip = Clip("Pop");
            board.AddComponent<DiggerBoardViewHandler>().Game = digger;
            new GameObject("HexRoot").transform.SetParent(board.transform, false);

            // This covers only what is under "UI" so far. The tree built later is its own root,
            // not a child of "UI".
            ui.gameObject.AddComponent<EasyBinding>();

            // The Digger's prefabs, and the pool its coins and guns come from.
            var prefabs = new GameObject("Prefabs").AddComponent<Prefabs>();
            prefabs.hexGridPart = SpritePrefab("HexGridPart", "DiggerGround").gameObject.AddComponent<DiggerPartController>().transform;
            prefabs.coin = SpritePrefab("Coin", "Coin").gameObject;
            prefabs.gun = SpritePrefab("Gun", "Gun").gameObject.AddComponent<SimpleGunController>();
            // CommonPool is a scene object, and no poolName is set here, unlike SharedPool. Its
            // two prefabs are the coin and gun transforms.
            var pool = new GameObject("CommonPool").AddComponent<SpawnPool>();
            pool.prefabs.Add(prefabs.coin.transform);
            pool.prefabs.Add(prefabs.gun.transform);

            ResourceEmitterHolder();

            Tree(t);
        }

        /// <summary>Each floor's bad and good layer, as the node prefabs Resources.Load finds: one thing a floor's size.</summary>
        internal static void TreeNodes()
        {
            // Each floor gets a Bad and a Good layer prefab. Inside, floorSizes[floor] sprites sit
            // at x = n*200 - 500. For example, a size of 3 gives x = -300, -100 and 100.
            foreach (var floor in RoomHanlder.FLOORS)
                foreach (var kind in new[] {"Bad", "Good"})
                {
                    var layer = Prefab(floor + kind).transform;
                    for (var n = 1; n <= StateHolder.Instance.Index.floorSizes[floor]; n++)
                        Sprite(n + "_" + kind, n + "_" + kind, Path(layer, "Objects")).transform.localPosition = new Vector3(n * 200 - 500, 0);
                    // The node type is found by name in RoomHanlder's assembly. For floor "X" and
                    // kind "Bad" that is "Tree.Nodes.XBadMechanicNode". If no such class exists,
                    // type is null and the next line throws.
                    var type = typeof(RoomHanlder).Assembly.GetType("Tree.Nodes." + floor + kind + "MechanicNode");
                    var node = Prefab(type.Name);
                    // Reflection sets the component's public "Prefab" field to the layer. The node
                    // prefab is then registered under the type's name.
                    type.GetField("Prefab").SetValue(node.AddComponent(type), layer);
                    Engine.RegisterPrefab(type.Name, node);
                }
        }

        /// <summary>
        /// The tree: the floor items and node prefabs, the scroll area, the cat, the stars, the tasks and
        /// settings buttons and the tree's views; woken together once every field is set.
        /// </summary>
        static void Tree(Transform title)
        {
            var root = new GameObject("Tree");
            // With the root inactive, none of the components added below runs Awake until
            // root.SetActive(true) at the end of this method.
            root.SetActive(false);
            var r = root.transform;
            var tree = root.AddComponent<TreeView>();

            var floors = RoomHanlder.FLOORS;
            TreeNodes();

            var area = new GameObject("Scroll").AddComponent<tk2dUIScrollableArea>();
            area.transform.SetParent(r, false);
            // 1920 matches the camera's native height set in Camera2D.
            area.VisibleAreaLength = 1920;
            area.backgroundUIItem = Button("Bg", "TreeBg", area.transform);
            area.contentContainer = Path(area.transform, "Content").gameObject;
            tree.ScrollableArea = area;
            tree.TreeController = area.gameObject.AddComponent<TreeController>();
            tree.TreeController.scrollableArea = area;
            // The floors are dealt round-robin, in reverse, over three FloorController prefabs:
            // floors[Length-1-i] goes to item i % 3. With six floors, item 0 gets floors[5] and
            // floors[2], item 1 gets floors[4] and floors[1], and item 2 gets floors[3] and
            // floors[0]. Each hole is named after its floor and carries a RoomHanlder.
            tree.TreeController.FloorItems = new FloorController[3];
            for (var k = 0; k < 3; k++)
            {
                var item = Prefab("Floor" + k).AddComponent<FloorController>();
                for (var i = k; i < floors.Length; i += 3)
                    Path(item.transform, "Trunk/Hole/" + floors[floors.Length - (i + 1)]).gameObject.AddComponent<RoomHanlder>();
                tree.TreeController.FloorItems[k] = item;
            }

            var cat = Cat<CatController>("Blackie").gameObject.AddComponent<BlackieInTreeController>();
            cat.UIItem = cat.gameObject.AddComponent<tk2dUIItem>();
            cat.MessageGO = Sprite("Message", "Bubble", cat.transform);
            cat.MessageText = Text<TextMeshPro>("Text", cat.MessageGO.transform);
            cat.SleepingOverlayGO = Sprite("Sleeping", "Zzz", cat.transform);
            cat.SleepingOverlayGO.SetActive(false);
            cat.ApparelRoot = Path(cat.transform, "Apparel");
            cat.Woosh = Clip("Woosh");
            // Evdero holds a copy made with Object.Instantiate under the tree root, not the cat
            // object built above.
            tree.Evdero = new List<BlackieInTreeController> {Object.Instantiate(cat, r)};
            // Each apparel prefab is named after its sprite: "Bow", "Hat" and "Scarf".
            tree.Apparels = new[] {"Bow", "Hat", "Scarf"}.Select(a => SpritePrefab(a, a).gameObject).ToArray();
            tree.DownFinger = SpritePrefab("Finger", "Finger").transform;
            tree.NewEvdeRoound = Clip("NewEvdero");

            tree.StarsText = Text<tk2dTextMesh>("Stars", r);
            tree.Stars = tree.StarsText.transform;
            tree.Buttons = Path(r, "Buttons");
            tree.TasksButton = Button("TasksButton", "ButtonTasks", tree.Buttons);
            tree.SettingsButton = Button("SettingsButton", "ButtonSettings", tree.Buttons);
            // Both buttons get a CircleCollider2D on top of their UI item.
            tree.TasksButton.gameObject.AddComponent<CircleCollider2D>();
            tree.SettingsButton.gameObject.AddComponent<CircleCollider2D>();
            // These Find calls depend on the "M3" and "Hopover" groups that TreeScene made with
            // Path under the title. Find returns null for a title without them.
            tree.M3 = title.Find("M3");
            tree.Hopover = title.Find("Hopover");
            // Two empty marker objects are created under the M3 group; nothing is assigned from
            // them here.
            Path(tree.M3, "DownFingerPos");
            Path(tree.M3, "TasksFingerPos");

            var tasks = tree.TasksView = View<TreeTasksView>(r, "TasksView");
            tasks.BgButton = Button("Bg", "BlackBg", tasks.transform);
            tasks.OkButton = Button("Ok", "BasicButtonGreen", tasks.transform);
            tasks.CloseButton = Button("Close", "ButtonClose", tasks.transform);
            tasks.ProgressBar = Path(tasks.transform, "Progress").gameObject.AddComponent<tk2dUIProgressBar>();
            tasks.ProgressText = Text<tk2dTextMesh>("ProgressText", tasks.transform);
            tasks.EvderoText = Text<tk2dTextMesh>("EvderoText", tasks.transform);
            tasks.EvderoCounter = Path(tasks.transform, "EvderoCounter");
            tasks.TasksView = Path(tasks.transform, "Tasks").gameObject.AddComponent<TasksView>();
            var row = tasks.TasksView.Prefab = Prefab("Task").AddComponent<TaskView>();
            row.Button = row.gameObject.AddComponent<tk2dUIItem>();
            // The task icon is created with no sprite name.
            row.Icon = Sprite("Icon", null, row.transform).GetComponent<tk2dSprite>();
            row.Text = Text<tk2dTextMesh>("Text", row.transform);

            var fix = tree.FixView = View<FixView>(r, "FixView");
            fix.Button = Button("Fix", "BasicButtonGreen", fix.transform);
            fix.ProgressBar = Path(fix.transform, "Progress").gameObject.AddComponent<tk2dUIProgressBar>();
            fix.WoodenHit = Clip("WoodenHit");
            fix.DoneClip = Clip("Done");

            var cleared = tree.FloorClearedView = View<FloorClearedView>(r, "FloorClearedView");
            cleared.Text = Text<TextMeshPro>("Text", cleared.transform);
            cleared.Chest = Button("Chest", "Chest", cleared.transform);
            Sprite("Bg", "ChestBg", cleared.Chest.transform);
            // Two prize prefabs are made, Hints and Coins. They use the sprites "IconHints" and
            // "IconCoins" and are worth 1 each.
            cleared.Prizes = new List<DLSProduct>();
            foreach (var prize in new[] {"Hints", "Coins"})
            {
                var product = SpritePrefab(prize, "Icon" + prize).gameObject.AddComponent<DLSProduct>();
                product.Resource = prize;
                product.Amount = 1;
                cleared.Prizes.Add(product);
            }
            cleared.HappySound = Clip("Happy");

            var intro = tree.IntroView = View<IntroView>(r, "IntroView");
            intro.Pages = new[] {Sprite("Page1", "IntroPage1", intro.transform), Sprite("Page2", "IntroPage2", intro.transform)};
            // Both intro pages start hidden. A full BlackBg button on top calls intro.Next on each
            // click.
            foreach (var page in intro.Pages) page.SetActive(false);
            Button("Next", "BlackBg", intro.transform).OnClick += intro.Next;

            // Activating the root wakes every component under it, now that all their fields are
            // set.
            root.SetActive(true);
        }

        /// <summary>A tk2d UI item on a placeholder sprite.</summary>
        static tk2dUIItem Button(string name, string sprite, Transform parent)
        {
            return Sprite(name, sprite, parent).AddComponent<tk2dUIItem>();
        }

        /// <summary>An object with a text component (tk2d or TextMeshPro).</summary>
        static T Text<T>(string name, Transform parent) where T : Component
        {
            // Path reuses a child that already has this name instead of making a second one. A
            // name containing '/' nests the text deeper.
            return Path(parent, name).gameObject.AddComponent<T>();
        }
    }
}
