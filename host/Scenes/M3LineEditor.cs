// Builder of the M3LineEditor scene: creates what the scene file would hold.
using System;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using UnityEngine;
using Line = MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using Mock = MeldeFen.Match3.Code.Mock;
using Enemies = MeldeFen.Match3.Code.M3Line.Code;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The line-mode editor: the board under M3 with LineControl, the damage and enemy spot, the editor panel; opens line-1.</summary>
        static void M3LineEditor()
        {
            Camera2D();
            new GameObject("TrashMan").AddComponent<TrashMan>();
            new GameObject("DepthMask");
            new GameObject("M3Prefabs").AddComponent<M3Prefabs>();
            foreach (var type in typeof(CellMechanicNode).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(CellMechanicNode).Namespace && t.Name.EndsWith("MechanicNode") && !t.IsAbstract && t != typeof(LineMechanicNode)))
                Engine.RegisterPrefab("Mechanics/" + type.Name, Node(type).gameObject);
            Engine.RegisterPrefab("M3LineMechanics/LineMechanicNode", LineNode().gameObject);

            var ui = new GameObject("UI").transform;
            var control = new GameObject("LineControl").AddComponent<MeldeFen.Match3.Code.Control.LineControl>();
            control.transform.SetParent(ui, false);
            control.ConnectClip = Clip("Connect");
            control.MockUI = control.gameObject.AddComponent<Mock.LineControlMockUI>();
            var line = new GameObject("M3LineUI").AddComponent<M3LineUIController>();
            line.transform.SetParent(ui, false);
            line.DamageText = new GameObject("Damage").AddComponent<tk2dTextMesh>();
            line.DamageText.transform.SetParent(line.transform, false);
            line.EnemySpot = Path(line.transform, "EnemySpot");
            var editor = LineEditorPanel(ui);
            ui.gameObject.AddComponent<EasyBinding>();

            var m3 = new GameObject("M3");
            m3.SetActive(false);
            new GameObject("MECHANICS").transform.SetParent(m3.transform, false);
            new GameObject("M3_BoardUIItem").AddComponent<tk2dUIItem>().transform.SetParent(m3.transform, false);
            var sound = new GameObject("M3_SOUND").AddComponent<M3SoundController>();
            sound.transform.SetParent(m3.transform, false);
            sound.Source = sound.gameObject.AddComponent<AudioSource>();
            var core = new GameObject("M3_CORE").AddComponent<M3Core>();
            core.transform.SetParent(m3.transform, false);
            core.puzzleName = "line-1";
            core.loadColors = true;
            m3.AddComponent<M3Launcher>().uiController = editor;
            m3.SetActive(true);
        }

        /// <summary>The line-mode node: line bombs, converter, plasma, selection, goal icons, a hero a colour and the four enemy kinds.</summary>
        static LineMechanicNode LineNode()
        {
            var node = (LineMechanicNode) Node(typeof(LineMechanicNode));
            foreach (var field in typeof(LineMechanicNode).GetFields().Where(f => f.FieldType.IsSubclassOf(typeof(MeldeFen.Match3.Code.Token.AbstractToken))))
            {
                var token = (MeldeFen.Match3.Code.Token.AbstractToken) SpritePrefab(field.Name, field.Name).gameObject.AddComponent(typeof(M3Core).Assembly.GetTypes().First(t => t.Name == field.Name));
                token.sprite = token.GetComponent<tk2dSprite>();
                field.SetValue(node, token);
            }
            node.Plasma = Prefab("Plasma").transform;
            new GameObject("Ray").AddComponent<tk2dTiledSprite>().transform.SetParent(node.Plasma, false);
            node.EnemyTargetIcon = SpritePrefab("EnemyTargetIcon", "IconEnemy").gameObject;
            node.PointsTargetIcon = SpritePrefab("PointsTargetIcon", "IconPoints").gameObject;
            var bonuses = new Line.AbstractLineBonus[] {node.HorLineBombToken, node.VertLineBombToken, node.XLineBombToken, node.CrossLineBombToken, node.AreaLineBombToken};
            node.Heroes = Enumerable.Range(1, 5).Select(c => Hero("Hero" + c, (TokenColor) c, bonuses[c - 1])).ToList();
            node.EmptyHeroController = Hero("EmptyHero", TokenColor.None, null);
            node.Enemies = new[] {typeof(Enemies.RegularEnemy), typeof(Enemies.LargeEnemy), typeof(Enemies.ColorWeakEnemy), typeof(Enemies.BoxerEnemy)}.Select(Enemy).ToList();
            return node;
        }

        /// <summary>A hero prefab of one colour, there from level 1, with its line bomb bonus.</summary>
        static HeroController Hero(string name, TokenColor color, Line.AbstractLineBonus bonus)
        {
            var hero = Prefab(name).AddComponent<HeroController>();
            hero.Color = color;
            hero.Bonus = bonus;
            hero.ArrivesAtLevel = 1;
            hero.BaseAttack = bonus == null ? 0 : 100;
            hero.AttackIncrements = new[] {10, 20, 40, 80, 160, 320};
            return hero;
        }

        /// <summary>An enemy prefab: its health text and picture "Sprite1" (with "ColorSprite" for the colour-weak kind).</summary>
        static EnemyController Enemy(Type type)
        {
            var enemy = (EnemyController) Prefab(type.Name).AddComponent(type);
            enemy.HealthText = new GameObject("Health").AddComponent<tk2dTextMesh>();
            enemy.HealthText.transform.SetParent(enemy.transform, false);
            var picture = Sprite("Sprite1", type.Name, enemy.transform);
            var weak = enemy as Enemies.ColorWeakEnemy;
            if (weak != null) weak.ColorSprite = Sprite("ColorSprite", null, picture.transform).GetComponent<tk2dSprite>();
            return enemy;
        }

        /// <summary>The line editor's panel (M3UIController): texts, enemy buttons, toolbar and the M3UIView lists it fills.</summary>
        static M3UIController LineEditorPanel(Transform ui)
        {
            var editor = View<M3UIController>(ui, "M3UIView", true);
            var e = editor.transform;
            Func<string, tk2dTextMesh> text = name => new GameObject(name).AddComponent<tk2dTextMesh>();
            editor.stepsText = text("Steps");
            editor.timeText = text("Time");
            editor.levelText = text("Level");
            editor.EstPointsText = text("EstPoints");
            foreach (var t in new[] {editor.stepsText, editor.timeText, editor.levelText, editor.EstPointsText}) t.transform.SetParent(e, false);
            Func<string, tk2dUIItem> button = name => Sprite(name, "Button" + name, e).AddComponent<tk2dUIItem>();
            editor.nextButton = button("Next");
            editor.CreateEnemiesButton = button("CreateEnemies");
            editor.ClearEnemiesButton = button("ClearEnemies");
            editor.WOFxButton = button("WOFx");
            editor.textInput = new GameObject("TextInput").AddComponent<tk2dUITextInput>();
            editor.textInput.transform.SetParent(e, false);
            editor.popView = Path(e, "PopView").gameObject;
            editor.popView.SetActive(false);
            editor.EastPanel = Path(e, "EastPanel").gameObject;
            editor.Clipboard = Path(e, "Clipboard");
            editor.ToolbarTiles = Path(e, "Toolbar").gameObject.AddComponent<Mock._2018.ToolbarTiles>();
            var tile = Prefab("Tile").AddComponent<Mock._2018.ToolbarTile>();
            tile.UIItem = tile.gameObject.AddComponent<tk2dUIItem>();
            tile.Selection = Sprite("Selection", "Selection", tile.transform);
            new GameObject("Item").transform.SetParent(tile.transform, false);
            editor.ToolbarTiles.Prefab = tile;
            foreach (var name in new[] {"Restart", "Exit", "ToggleSound", "ToggleEast"}) Bind<tk2dOnClickBinding>(e, "M3UIView." + name, "Button" + name);
            Bind<tk2dTextBinding>(e, "M3UIView.SoundText");
            Bind<tk2dOnClickBinding>(Bind<tk2dVisibilityBinding>(e, "M3UIView.IsSaveVisible").transform, "M3UIView.Save", "ButtonSave");
            foreach (var list in new[] {"UpItems", "BoardItems", "Targets"}) Items(e, "M3UIView." + list, false, "Value", "OnClick", "IsChecked");
            var enemy = Items(e, "M3UIView.Enemies", false, "Value").PrefabItem.transform.Find("Sprite").gameObject;
            enemy.AddComponent<tk2dUIItem>();
            enemy.AddComponent<tk2dOnClickBinding>().Path = "OnClick";
            Items(e, "M3UIView.RightItems", false, "Title", "OnClick");
            Items(e, "M3UIView.Mechanics", false, "Title");
            Items(e, "M3LineView.Heroes", false, "Value");
            var dialog = Bind<tk2dVisibilityBinding>(e, "PuzzleDialog.IsVisible").transform;
            Bind<tk2dOnClickBinding>(dialog, "PuzzleDialog.Open", "ButtonOpen");
            Bind<tk2dOnClickBinding>(dialog, "PuzzleDialog.Close", "ButtonClose");
            return editor;
        }
    }
}
