// Builder of the M3Editor scene: creates what the scene file would hold.
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Mock._2018;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the match-3 editor. EditorBoard makes the board inactive, and EditorUI joins the
        /// panels to it and activates it. EditorLevels runs last and reads M3Core.Instance and
        /// M3Launcher.Instance.
        /// </summary>
        static void M3Editor()
        {
            EditorLevels(EditorUI(EditorBoard("puzzle-1")));
        }

        /// <summary>
        /// The editor's panels under UI/M3UIView: the M3UIView.* and PuzzleDialog.* bindings, the
        /// toolbar, the text input and the ± of the selected row and of the time limit; then the
        /// launcher joins the board to them.
        /// </summary>
        internal static M3UIController EditorUI(M3Launcher launcher)
        {
            var ui = new GameObject("UI").transform;
            var view = new GameObject("M3UIView").transform;
            view.SetParent(ui, false);
            var c = view.gameObject.AddComponent<M3UIController>();
            // For Restart, M3UIView.Restart is bound on ButtonRestart; the other three follow the
            // same pattern.
            foreach (var path in new[] {"Restart", "Exit", "ToggleSound", "ToggleEast"})
                Bind<tk2dOnClickBinding>(view, "M3UIView." + path, "Button" + path);
            Bind<tk2dTextBinding>(view, "M3UIView.SoundText");
            // The save button sits under the object carrying the IsSaveVisible visibility binding.
            Bind<tk2dOnClickBinding>(Bind<tk2dVisibilityBinding>(view, "M3UIView.IsSaveVisible").transform, "M3UIView.Save", "ButtonSave");
            // TopItems and Items rows get a title and plus and minus buttons; EditorList maps each
            // field name to a binding.
            foreach (var path in new[] {"TopItems", "Items"})
                EditorList(view, "M3UIView." + path, "Title", "OnPlus", "OnMinus");
            EditorList(view, "M3UIView.RightItems", "Title", "OnClick");
            // These rows get a value text, a selectable row click and a tick, because their fields
            // include IsChecked.
            foreach (var path in new[] {"UpItems", "BoardItems", "Targets"})
                EditorList(view, "M3UIView." + path, "Value", "OnClick", "IsChecked");
            // Each mechanic row nests a list of its values and has a remove button.
            EditorList(view, "M3UIView.Mechanics", "Title", "Items", "Remove");

            // The array order fixes which field each item fills, so the names and the assignments
            // below must change together.
            var texts = new[] {"Steps", "Time", "Level", "Colors", "Cone", "EstPoints"}.Select(name => EditorItem<tk2dTextMesh>(view, name)).ToArray();
            c.stepsText = texts[0];
            c.timeText = texts[1];
            c.levelText = texts[2];
            c.colorsText = texts[3];
            c.coneText = texts[4];
            c.EstPointsText = texts[5];
            // The first four buttons are kept in fields; the last five get their click handlers
            // here.
            var buttons = new[] {"Next", "CreateEnemies", "ClearEnemies", "WOFx", "Less", "More", "TimeLess", "TimeMore", "Autoplay"}.Select(name => EditorItem<tk2dUIItem>(view, name)).ToArray();
            c.nextButton = buttons[0];
            c.nextButton.gameObject.SetActive(false);
            c.CreateEnemiesButton = buttons[1];
            c.ClearEnemiesButton = buttons[2];
            c.WOFxButton = buttons[3];
            // Less and More move the selected row by one; TimeLess and TimeMore change the time
            // limit by 10.
            buttons[4].OnClick += () => c.ChangeUIItem(-1);
            buttons[5].OnClick += () => c.ChangeUIItem(+1);
            buttons[6].OnClick += () => c.AddTime(-10);
            buttons[7].OnClick += () => c.AddTime(+10);
            // The core is looked up including inactive children because M3 is still inactive at
            // this point.
            buttons[8].OnClick += launcher.GetComponentInChildren<M3Core>(true).NextMove;
            var levels = EditorItem<tk2dUIItem>(view, "Levels");
            levels.OnClick += () =>
            {
                var list = c.transform.parent.Find("LevelsView").gameObject;
                list.SetActive(!list.activeSelf);
            };
            c.popView = EditorItem<Transform>(view, "PopView").gameObject;
            c.popView.SetActive(false);
            c.EastPanel = EditorItem<Transform>(view, "EastPanel").gameObject;
            c.Clipboard = EditorItem<Transform>(view, "Clipboard");

            // The toolbar tile prefab is a ToolbarTile with its own UI item, a selection sprite
            // and an empty Item child; the Toolbar's ToolbarTiles takes it as its prefab.
            var tile = SpritePrefab("Tile", "ToolbarTile").gameObject.AddComponent<ToolbarTile>();
            tile.UIItem = tile.gameObject.AddComponent<tk2dUIItem>();
            tile.Selection = Sprite("Selection", "ToolbarSelection", tile.transform);
            new GameObject("Item").transform.SetParent(tile.transform, false);
            c.ToolbarTiles = EditorItem<ToolbarTiles>(view, "Toolbar");
            c.ToolbarTiles.Prefab = tile;

            // The puzzle dialog holds the open and close buttons and the text input, and starts
            // inactive.
            var dialog = Bind<tk2dVisibilityBinding>(view, "PuzzleDialog.IsVisible", "Dialog").transform;
            Bind<tk2dOnClickBinding>(dialog, "PuzzleDialog.Open", "ButtonOpen");
            Bind<tk2dOnClickBinding>(dialog, "PuzzleDialog.Close", "ButtonClose");
            c.textInput = EditorItem<tk2dUITextInput>(dialog, "TextInput");
            c.PuzzleDialog = dialog.gameObject;
            dialog.gameObject.SetActive(false);

            // The play-test's win as the game's: the piggy bank with the board view's left panel it hides,
            // the hints counter and the emitter it pays into.
            var board = View<Assets.Scripts.View.M3BoardViewHandler>(ui, "M3BoardView");
            // The board view's left bottom panel, made as its child.
            board.BottomPanelLeft = Path(board.transform, "BottomPanelLeft");
            // The piggy bank goes to the core found including inactive children, as for Autoplay.
            launcher.GetComponentInChildren<M3Core>(true).PiggyBankController = PiggyBank(ui);
            BoardResources(ui);
            ResourceEmitterHolder();
            ui.gameObject.AddComponent<EasyBinding>();
            launcher.uiController = c;
            launcher.gameObject.SetActive(true);
            return c;
        }

        /// <summary>
        /// The board under M3_HOLDER/M3 (input item, sounds, core, mechanic nodes, token chooser),
        /// held inactive until EditorUI joins it to the editor UI; the core loads the level named.
        /// </summary>
        internal static M3Launcher EditorBoard(string level)
        {
            Camera2D();
            // Relies on Camera2D having made an object named Main Camera; a null Find here throws.
            GameObject.Find("Main Camera").AddComponent<tk2dUICamera>();
            new GameObject("TrashMan").AddComponent<TrashMan>();
            new GameObject("DepthMask");
            var prefabs = new GameObject("M3Prefabs").AddComponent<M3Prefabs>();
            // Every non-abstract type in CellMechanicNode's namespace and assembly whose name ends
            // in MechanicNode becomes a prefab with pictures for its parts: a type XMechanicNode
            // registers as Mechanics/XMechanicNode.
            foreach (var type in typeof(CellMechanicNode).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(CellMechanicNode).Namespace && t.Name.EndsWith("MechanicNode") && !t.IsAbstract))
                Engine.RegisterPrefab("Mechanics/" + type.Name, EditorParts(Node(type)).gameObject);
            // The editor node gets its four responsive icons and is registered without
            // EditorParts.
            var node = (EditorMechanicNode) Node(typeof(EditorMechanicNode));
            node.MovesLeftIcon = SpritePrefab("Moves", "IconMoves").gameObject.AddComponent<MovesResponsiveUIElement>().gameObject;
            node.ColorsIcon = SpritePrefab("Colors", "IconColors").gameObject.AddComponent<ColorsResponsiveUIElement>().gameObject;
            node.WidthIcon = SpritePrefab("Width", "IconWidth").gameObject.AddComponent<WidthResponsiveUIElement>().gameObject;
            node.HeightIcon = SpritePrefab("Height", "IconHeight").gameObject.AddComponent<HeightResponsiveUIElement>().gameObject;
            Engine.RegisterPrefab("Mechanics/EditorMechanicNode", node.gameObject);

            var m3 = Path(new GameObject("M3_HOLDER").transform, "M3");
            // Inactive until EditorUI has joined it to the panels.
            m3.gameObject.SetActive(false);
            Path(m3, "MECHANICS");
            prefabs.ChooseTokenView = Path(m3, "CHOOSE_TOKEN_VIEW").gameObject;
            // Each row of the token chooser's list has an Item child; the chooser itself starts
            // hidden.
            Path(EditorList(prefabs.ChooseTokenView.transform, "Items", "IsSelected", "OnClick").PrefabItem.transform, "Item");
            prefabs.ChooseTokenView.SetActive(false);
            EditorItem<tk2dUIItem>(m3, "M3_BoardUIItem");
            var sound = EditorItem<M3SoundController>(m3, "M3_SOUND");
            // The sound controller's Source is an AudioSource on the same object.
            sound.Source = sound.gameObject.AddComponent<AudioSource>();
            var core = EditorItem<M3Core>(m3, "M3_CORE");
            core.puzzleName = level;
            // Checks, match-3 and colour loading are switched on for the editor's core.
            core.allowChecks = core.allowMatch3 = core.loadColors = true;
            core.simulationDurationPerCell = 0.187f;
            var launcher = m3.gameObject.AddComponent<M3Launcher>();
            launcher.TestHero = "Hero3";
            launcher.TestLevel = 12;
            return launcher;
        }

        /// <summary>The designers' level list: the saved levels of the loaded level's prefix, 20 a page.</summary>
        internal static void EditorLevels(M3UIController ui)
        {
            // A level item binds its click and text; each page holds an items binding on its
            // Levels child, with that item as prefab.
            var item = Prefab("Level").AddComponent<tk2dUILayout>();
            Bind<tk2dOnClickBinding>(item.transform, "OnClick", "LevelButton");
            Bind<tk2dTextBinding>(item.transform, "Text");
            var page = Prefab("Page");
            EditorItem<tk2dItemsBinding>(page.transform, "Levels").PrefabItem = item;

            var levels = new GameObject("LevelsView");
            // Placed under the UI root next to M3UIView, where the Levels button's toggle looks
            // for it.
            levels.transform.SetParent(ui.transform.parent, false);
            // Starts hidden; the Levels button shows and hides it.
            levels.SetActive(false);
            var controller = levels.AddComponent<LevelsViewController>();
            var handler = levels.AddComponent<UI.MyLevelsViewHandler>();
            handler.M3Core = M3Core.Instance;
            handler.Launcher = M3Launcher.Instance;
            handler.PageTitle = EditorItem<tk2dTextMesh>(levels.transform, "PageTitle");
            controller.scrollableArea = EditorItem<tk2dUIPageScrollableArea>(levels.transform, "ScrollArea");
            // One Content object serves as both the scroll area's and the controller's content
            // container.
            controller.scrollableArea.contentContainer = controller.contentContainer = Path(controller.scrollableArea.transform, "Content").gameObject;
            controller.scrollableArea.backgroundUIItem = controller.scrollableArea.gameObject.AddComponent<tk2dUIItem>();
            controller.pagePrefab = page;
            EditorItem<tk2dUIItem>(levels.transform, "PrevButton");
            EditorItem<tk2dUIItem>(levels.transform, "NextButton");
        }

        /// <summary>The toolbar shows every token and mechanic: every part of a node gets a "Sprite" picture.</summary>
        static Component EditorParts(Component node)
        {
            // Every public field is tried; a Transform[] gives its elements, and any other value
            // gives one entry.
            foreach (var field in node.GetType().GetFields())
            {
                // A field that is neither Transform[] nor Transform gives a single null, which the
                // filter below drops.
                var parts = field.GetValue(node) as Transform[] ?? new[] {field.GetValue(node) as Transform};
                // Parts that already have a Sprite child are skipped, so a part reached through
                // two fields gets one picture, a sprite named after the part.
                foreach (var part in parts.Where(p => p != null && p.Find("Sprite") == null))
                    Sprite("Sprite", part.name, part);
            }
            return node;
        }

        /// <summary>A child of parent with one component.</summary>
        static T EditorItem<T>(Transform parent, string name) where T : Component
        {
            var t = Path(parent, name);
            // Reuses a component of type T already on the child, else adds one.
            return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// An editor list at path; a row holds a "Sprite" picture and one binding a field: a click for
        /// OnX and Remove (a selectable one, highlight under "0,0", for the OnClick of a checked row),
        /// a visibility for IsX, a list of values for Items, a text else.
        /// </summary>
        static tk2dItemsBinding EditorList(Transform parent, string path, params string[] fields)
        {
            // Each field of a row gets a binding. For UpItems (Value, OnClick, IsChecked), Value
            // becomes a text, OnClick a selectable click on Row, and IsChecked a visibility on
            // Tick.
            var list = Bind<tk2dItemsBinding>(parent, path);
            var row = Prefab("Row").AddComponent<tk2dUILayout>();
            Path(row.transform, "Sprite");
            foreach (var field in fields)
                if (field == "Items") EditorList(row.transform, field, "Title", "Value", "OnLess", "OnMore");
                else if (field.StartsWith("Is")) Bind<tk2dVisibilityBinding>(row.transform, field, "Tick");
                else if (!field.StartsWith("On") && field != "Remove") Bind<tk2dTextBinding>(row.transform, field);
                else if (field != "OnClick" || !fields.Contains("IsChecked")) Bind<tk2dOnClickBinding>(row.transform, field, "Button" + field);
                else
                {
                    var click = Bind<tk2dOnClickBinding>(row.transform, field, "Row").transform;
                    // The 0,0 highlight starts with its MeshRenderer off.
                    Path(click, "0,0").gameObject.AddComponent<MeshRenderer>().enabled = false;
                    click.gameObject.AddComponent<SelectableUIItem>();
                }
            list.PrefabItem = row;
            return list;
        }
    }
}
