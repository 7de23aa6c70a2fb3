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
        /// <summary>The line-mode editor: the editor's board and panel with LineControl, the damage and enemy spot, the enemy and hero lists; opens line-1.</summary>
        static void M3LineEditor()
        {
            // The launcher returned for "line-1" is what EditorUI builds the editor panel around.
            var launcher = EditorBoard("line-1");
            // LineNode builds the whole node, including its token, hero and enemy prefabs. The
            // node's GameObject is then registered under the key
            // "M3LineMechanics/LineMechanicNode".
            Engine.RegisterPrefab("M3LineMechanics/LineMechanicNode", LineNode().gameObject);
            var editor = EditorUI(launcher);
            // The editor's parent is the UI root. LineControl, M3LineUI and SimpleDialog are all
            // parented there, beside the editor rather than inside it.
            var ui = editor.transform.parent;
            var control = new GameObject("LineControl").AddComponent<MeldeFen.Match3.Code.Control.LineControl>();
            control.transform.SetParent(ui, false);
            control.ConnectClip = Clip("Connect");
            // The mock UI is a second component on the LineControl object itself.
            control.MockUI = control.gameObject.AddComponent<Mock.LineControlMockUI>();
            var line = new GameObject("M3LineUI").AddComponent<M3LineUIController>();
            line.transform.SetParent(ui, false);
            line.DamageText = new GameObject("Damage").AddComponent<tk2dTextMesh>();
            line.DamageText.transform.SetParent(line.transform, false);
            line.EnemySpot = Path(line.transform, "EnemySpot");
            // Only the enemy list's row gets a click: its "Sprite" child receives a tk2dUIItem and
            // a click binding on "OnClick". The heroes list below binds "Value" alone.
            var enemy = EditorList(editor.transform, "M3UIView.Enemies", "Value").PrefabItem.transform.Find("Sprite").gameObject;
            enemy.AddComponent<tk2dUIItem>();
            enemy.AddComponent<tk2dOnClickBinding>().Path = "OnClick";
            EditorList(editor.transform, "M3LineView.Heroes", "Value");

            // The Points amount's dialog: its text input and buttons under "Body", hidden until it opens.
            var dialog = Path(ui, "SimpleDialog").gameObject;
            // Unity runs Awake for a component added to an inactive object only when that object
            // is activated. So SimpleDialog starts at the final SetActive, with its three fields
            // already set.
            dialog.SetActive(false);
            var simple = dialog.AddComponent<Mock.SimpleDialog>();
            var body = Path(dialog.transform, "Body");
            simple.TextInput = EditorItem<tk2dUITextInput>(body, "TextInput");
            simple.Button = EditorItem<tk2dUIItem>(body, "Button");
            simple.ButtonClose = EditorItem<tk2dUIItem>(body, "ButtonClose");
            // Body stays inactive after the dialog is reactivated, so the dialog object is live
            // while its content stays hidden.
            body.gameObject.SetActive(false);
            dialog.SetActive(true);
        }

        /// <summary>The line-mode node: line bombs, converter, plasma, selection, goal icons, a hero a colour and the four enemy kinds.</summary>
        static LineMechanicNode LineNode()
        {
            // Node fills the fields by kind. This loop then gives each field whose type derives
            // from AbstractToken (not AbstractToken itself) a fresh prefab whose component is the
            // class named exactly like the field, looked up in M3Core's assembly.
            var node = (LineMechanicNode) Node(typeof(LineMechanicNode));
            foreach (var field in typeof(LineMechanicNode).GetFields().Where(f => f.FieldType.IsSubclassOf(typeof(MeldeFen.Match3.Code.Token.AbstractToken))))
            {
                // First throws when no type of that name exists, so every such field name must
                // match a class. The prefab and its sprite are both named after the field.
                var token = (MeldeFen.Match3.Code.Token.AbstractToken) SpritePrefab(field.Name, field.Name).gameObject.AddComponent(typeof(M3Core).Assembly.GetTypes().First(t => t.Name == field.Name));
                token.sprite = token.GetComponent<tk2dSprite>();
                field.SetValue(node, token);
            }
            node.EnemyTargetIcon = SpritePrefab("EnemyTargetIcon", "IconEnemy").gameObject;
            node.PointsTargetIcon = SpritePrefab("PointsTargetIcon", "IconPoints").gameObject;
            // The array order ties colours to bonuses: hero c, for c from 1 to 5, gets bonuses[c -
            // 1], so (TokenColor) 3 gets XLineBombToken.
            var bonuses = new Line.AbstractLineBonus[] {node.HorLineBombToken, node.VertLineBombToken, node.XLineBombToken, node.CrossLineBombToken, node.AreaLineBombToken};
            node.Heroes = Enumerable.Range(1, 5).Select(c => Hero("Hero" + c, (TokenColor) c, bonuses[c - 1])).ToList();
            // The empty hero has no colour and no bonus, which gives it a BaseAttack of 0 in Hero.
            node.EmptyHeroController = Hero("EmptyHero", TokenColor.None, null);
            // Each enemy type goes through Enemy, giving one prefab per type in this order.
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
            // Attack follows the bonus: null gives 0, and any bonus gives 100.
            hero.BaseAttack = bonus == null ? 0 : 100;
            // Six increments, each double the last, running from 10 to 320.
            hero.AttackIncrements = new[] {10, 20, 40, 80, 160, 320};
            return hero;
        }

        /// <summary>An enemy prefab: its health text and picture "Sprite1" (with "ColorSprite" for the colour-weak kind).</summary>
        static EnemyController Enemy(Type type)
        {
            // The cast requires type to derive from EnemyController; otherwise it throws.
            var enemy = (EnemyController) Prefab(type.Name).AddComponent(type);
            enemy.HealthText = new GameObject("Health").AddComponent<tk2dTextMesh>();
            enemy.HealthText.transform.SetParent(enemy.transform, false);
            var picture = Sprite("Sprite1", type.Name, enemy.transform);
            var weak = enemy as Enemies.ColorWeakEnemy;
            // Only the colour-weak kind gets a "ColorSprite" child, placed under its picture and
            // given no sprite name.
            if (weak != null) weak.ColorSprite = Sprite("ColorSprite", null, picture.transform).GetComponent<tk2dSprite>();
            return enemy;
        }
    }
}
