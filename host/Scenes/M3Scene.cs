// Builder of the M3Scene scene: creates what the scene file would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.MeldeFen.Match3;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token.ColoredRockets;
using MeldeFen.Match3.Code.Token;
using PathologicalGames;
using UnityEngine;
using View;
using Fx;
using View.M3;
using View.M3.Items;
using View.MonoView;

namespace Host
{
    public static partial class Scenes
    {
        static void M3Scene()
        {
            Camera2D();
            // Root-level helpers come first: a TrashMan, an empty DepthMask object with no
            // component, and the M3Prefabs holder.
            new GameObject("TrashMan").AddComponent<TrashMan>();
            new GameObject("DepthMask");
            new GameObject("M3Prefabs").AddComponent<M3Prefabs>();

            // The board: input item, sounds and core under M3_HOLDER/M3; the tokens' root beside it.
            var holder = new GameObject("M3_HOLDER").transform;
            // M3 sits under M3_HOLDER and holds MECHANICS, the board's tk2dUIItem, the sound
            // controller and M3Core. M3_ROOT is its sibling under the same holder.
            var m3 = new GameObject("M3");
            m3.transform.SetParent(holder, false);
            new GameObject("MECHANICS").transform.SetParent(m3.transform, false);
            new GameObject("M3_BoardUIItem").AddComponent<tk2dUIItem>().transform.SetParent(m3.transform, false);
            var sound = new GameObject("M3_SOUND").AddComponent<M3SoundController>();
            sound.transform.SetParent(m3.transform, false);
            // The controller plays through an AudioSource added to its own object.
            sound.Source = sound.gameObject.AddComponent<AudioSource>();
            new GameObject("M3_CORE").AddComponent<M3Core>().transform.SetParent(m3.transform, false);
            var root = new GameObject("M3_ROOT");
            root.transform.SetParent(holder, false);
            // Every non-abstract type in CellMechanicNode's namespace whose name ends in
            // "MechanicNode" is built by Node and registered under "Mechanics/" plus its name. For
            // example, GunMechanicNode becomes "Mechanics/GunMechanicNode".
            foreach (var type in typeof(CellMechanicNode).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(CellMechanicNode).Namespace && t.Name.EndsWith("MechanicNode") && !t.IsAbstract))
                Engine.RegisterPrefab("Mechanics/" + type.Name, Node(type).gameObject);

            // Every view below is a child of this root. Of the views this file builds, View leaves
            // each inactive except the board, the only one passed shown.
            var ui = new GameObject("UI").transform;

            // The board's panels: goals, moves, rainbow meter, pause and pickaxe.
            var board = View<M3BoardViewHandler>(ui, "M3BoardView", true);
            // The board handler holds both the M3 object and the tokens' root, M3_ROOT.
            board.M3 = m3;
            board.M3Root = root;
            board.BgMusic = Clip("M3Music");
            // Clips are looked up by name; the music list holds two tracks besides BgMusic.
            board.M3MusicList = new[] {Clip("M3Music1"), Clip("M3Music2")};
            board.M3Victory = Clip("M3Victory");
            board.MetalAudioClip = Clip("Metal");
            var b = board.transform;
            // The three panels are plain children of the board view, and the bindings below hang
            // from them.
            board.TopPanel = new GameObject("TopPanel").transform;
            board.TopPanel.SetParent(b, false);
            board.BottomPanelLeft = new GameObject("BottomPanelLeft").transform;
            board.BottomPanelLeft.SetParent(b, false);
            board.BottomPanelRight = new GameObject("BottomPanelRight").transform;
            board.BottomPanelRight.SetParent(b, false);
            // The top panel's content is parented to the IsUIVisible binding's object rather than
            // to TopPanel itself. So steps, clock, meter, goals and the three sprites all sit
            // below that one binding.
            var top = Bind<tk2dVisibilityBinding>(board.TopPanel, "M3BoardView.IsUIVisible").transform;
            Bind<tk2dTextBinding>(top, "M3BoardView.Steps");
            Bind<tk2dVisibilityBinding>(top, "M3BoardView.HasTimeLimit", "IconClock");
            // The rainbow meter's object carries both the sprite binding and a tk2dUIProgressBar.
            Bind<tk2dSpriteBinding>(top, "M3BoardView.Rainbow", "RainbowMeter").gameObject.AddComponent<tk2dUIProgressBar>();
            // Goal rows get no Text child. By the rules in Items, "Value" becomes a text binding
            // and "IsChecked" a visibility binding on "Tick".
            Items(top, "M3BoardView.Targets", false, "Value", "IsChecked");
            // Crystal, MovesTarget and MetaStar are plain sprites under the bound top panel that
            // the handler keeps by reference.
            board.Crystal = Sprite("Crystal", "Crystal", top).transform;
            board.MovesTarget = Sprite("MovesTarget", "IconMoves", top).transform;
            board.MetaStar = Sprite("MetaStar", "Star", top).GetComponent<tk2dSprite>();
            Bind<tk2dOnClickBinding>(board.BottomPanelLeft, "M3BoardView.Pause", "ButtonPause");
            // The pickaxe button's own object holds its sprite and count bindings, so the icon and
            // the number sit on the button.
            var pickaxe = Bind<tk2dOnClickBinding>(board.BottomPanelRight, "M3BoardView.Pickaxe").transform;
            Bind<tk2dSpriteBinding>(pickaxe, "M3BoardView.PickaxeSprite");
            Bind<tk2dTextBinding>(pickaxe, "M3BoardView.PickaxeCount");
            // The pickaxe is a prefab of its own with a PickaxeController. Pickaxe gives it a head
            // sprite and builds the out-of-pickaxes view.
            board.Pickaxe = Prefab("Pickaxe").AddComponent<Assets.Scripts.View.Pickaxe.PickaxeController>();
            Pickaxe(ui, board.Pickaxe.transform);
            board.PiggyBank = PiggyBank(b);

            // The start screen: level name, goals, boosters, lives, shop and daily boxes.
            var start = View<M3StartViewHandler>(ui, "M3StartView");
            var s = start.transform;
            start.CrownClip = Clip("Crown");
            start.Center = new GameObject("Center").transform;
            start.Center.SetParent(s, false);
            // Level name, play and close sit under Center, beside the booster list and the goal
            // list.
            Bind<tk2dTextBinding>(start.Center, "M3StartView.LevelName");
            Bind<tk2dOnClickBinding>(start.Center, "M3StartView.Click", "ButtonPlay");
            Bind<tk2dOnClickBinding>(start.Center, "M3StartView.Back", "ButtonClose");
            // Booster rows get a text binding for "Value", a click on "ButtonBooster" for
            // "OnClick" and a "Tick" visibility binding for "IsChecked".
            Items(start.Center, "M3StartView.Boosters", false, "Value", "OnClick", "IsChecked");
            // Targets builds a fresh goal list for the start screen; the out-of-moves view builds
            // its own.
            start.TargetItems = Targets(start.Center);
            // The lives block holds two text meshes, the time and the count, plus the add-lives
            // button.
            var lives = Path(s, "UpperLeft/LifeBlock");
            start.lifeTextMesh = new GameObject("LifeTime").AddComponent<tk2dTextMesh>();
            start.lifeTextMesh.transform.SetParent(lives, false);
            start.lifeCountTextMesh = new GameObject("LifeCount").AddComponent<tk2dTextMesh>();
            start.lifeCountTextMesh.transform.SetParent(lives, false);
            // The handler gets the tk2dUIItem on the bound button's object, not the binding
            // itself.
            start.addLivesButton = Bind<tk2dOnClickBinding>(lives, "M3StartView.AddLives", "ButtonPlus").GetComponent<tk2dUIItem>();
            // The video button sits directly under the start view, not in the lives block.
            start.restoreLifeButton = Bind<tk2dOnClickBinding>(s, "M3StartView.RestoreLife", "ButtonVideo").GetComponent<tk2dUIItem>();
            var resources = Path(s, "UpperRight/Resources");
            // These counters bind to LevelsView paths, not M3StartView ones.
            Bind<tk2dTextBinding>(resources, "LevelsView.Hints");
            Bind<tk2dTextBinding>(resources, "LevelsView.Coins");
            var shop = Bind<tk2dOnClickBinding>(Path(s, "BottomRight/ShopButton"), "LevelsView.OpenShop", "ButtonShop").transform;
            // The shop counter's visibility binding object also holds its text binding, so the
            // number sits inside the counter.
            Bind<tk2dTextBinding>(Bind<tk2dVisibilityBinding>(shop, "LevelsView.IsShopCounterVisible", "Counter").transform, "LevelsView.ShopCounterText");
            var dls = Path(s, "BottomLeft/DLSButton");
            Bind<tk2dOnClickBinding>(dls, "M3StartView.OpenDSLView", "ButtonDLS");
            // DLSButton is a non-public instance field, so it is set by reflection. If no such
            // field exists, GetField gives null and SetValue throws.
            typeof(M3StartViewHandler).GetField("DLSButton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(start, dls.gameObject);

            // Out of lives (5 for 250 coins) and a booster bought with hints.
            var outOfLives = View<M3OutOfLivesViewHandler>(ui, "M3OutOfLivesView").transform;
            // A black backdrop lies beside the window that holds buy and close.
            Sprite("Bg", "BlackBg", outOfLives);
            var window = new GameObject("Window").transform;
            window.SetParent(outOfLives, false);
            Bind<tk2dOnClickBinding>(window, "M3OutOfLivesView.Click", "ButtonBuy");
            Bind<tk2dOnClickBinding>(window, "M3OutOfLivesView.Back", "ButtonClose");
            var purchase = View<M3BoosterPurchaseViewHandler>(ui, "M3BoosterPurchaseView");
            // The purchase view has a Pivot child, while price, amount and buttons are bound
            // straight on the view object.
            purchase.Pivot = new GameObject("Pivot").transform;
            purchase.Pivot.SetParent(purchase.transform, false);
            Bind<tk2dTextBinding>(purchase.transform, "M3BoosterPurchaseView.Price");
            Bind<tk2dTextBinding>(purchase.transform, "M3BoosterPurchaseView.Amount");
            Bind<tk2dOnClickBinding>(purchase.transform, "M3BoosterPurchaseView.Click", "ButtonBuy");
            Bind<tk2dOnClickBinding>(purchase.transform, "M3BoosterPurchaseView.Back", "ButtonClose");

            BoardResources(ui);

            // The screens the start screen and the board open over themselves.
            Sprite("Center", "ChooseCellHint", View<M3ChooseCellViewHandler>(ui, "M3ChooseCellView").transform);
            ShopView(ui);
            LuckyBoxes(ui);
            Victory(ui);
            Lose(ui);
            MessageView(ui);

            // EasyBinding goes on the UI root last, after every view and binding under it has been
            // built. The root is active, so Unity runs its Awake at this call.
            ui.gameObject.AddComponent<EasyBinding>();
            ResourceEmitterHolder();
        }

        /// <summary>The victory plate with its stars or crown, the reward and Next; the stars come from CommonPool.</summary>
        static void Victory(Transform ui)
        {
            var victory = View<VictoryViewHandler>(ui, "VictoryView");
            var v = victory.transform;
            // Stars sits inside VictoryPlate. BottomStars, the bottom parts, the shines and the
            // particles are direct children of the view.
            victory.VictoryPlate = new GameObject("VictoryPlate").transform;
            victory.VictoryPlate.SetParent(v, false);
            victory.StarsRoot = new GameObject("Stars").transform;
            victory.StarsRoot.SetParent(victory.VictoryPlate, false);
            Bind<tk2dTextBinding>(victory.VictoryPlate, "VictoryView.Coins");
            Bind<tk2dOnClickBinding>(victory.VictoryPlate, "VictoryView.Click", "ButtonNext");
            Bind<tk2dOnClickBinding>(victory.VictoryPlate, "VictoryView.Back", "ButtonClose");
            // MoreSolutionsButton keeps the binding's GameObject, not the binding.
            victory.MoreSolutionsButton = Bind<tk2dOnClickBinding>(victory.VictoryPlate, "VictoryView.ClickMoreStars", "ButtonMoreStars").gameObject;
            victory.VictoryBottomStars = new GameObject("BottomStars").transform;
            victory.VictoryBottomStars.SetParent(v, false);
            // Both bottom parts use the same "VictoryBottom" sprite.
            victory.BottomParts = new[] {Sprite("BottomLeft", "VictoryBottom", v).transform, Sprite("BottomRight", "VictoryBottom", v).transform};
            victory.Shine = Sprite("Shine", "Shine", v).transform;
            victory.ShineShadow = Sprite("ShineShadow", "ShineShadow", v).transform;
            // Confetti and CrownExplosion are bare particle systems, each on its own object.
            victory.Confetti = new GameObject("Confetti").AddComponent<ParticleSystem>();
            victory.Confetti.transform.SetParent(v, false);
            victory.CrownExplosion = new GameObject("CrownExplosion").AddComponent<ParticleSystem>();
            victory.CrownExplosion.transform.SetParent(v, false);
            // Star and Crown are prefabs, kept by the handler and added to the pool below.
            victory.Star = SpritePrefab("Star", "IconStarFull");
            victory.Crown = SpritePrefab("Crown", "IconCrown");

            // The pool is inactive while SpawnPool is added and filled. Unity defers Awake for a
            // component on an inactive object until activation, so the pool wakes with Star and
            // Crown already in its prefabs list.
            var pool = new GameObject("CommonPool");
            pool.SetActive(false);
            var spawn = pool.AddComponent<SpawnPool>();
            // The pool's name matches its GameObject's name, "CommonPool".
            spawn.poolName = "CommonPool";
            spawn.prefabs.Add(victory.Star.transform);
            spawn.prefabs.Add(victory.Crown.transform);
            pool.SetActive(true);
        }

        /// <summary>Out of moves or time (more for hints, with bonus badges), try again, and pause.</summary>
        static void Lose(Transform ui)
        {
            // SharedSounds is a root-level object holding only the Stop clip.
            new GameObject("SharedSounds").AddComponent<SharedSounds>().StopAudioClip = Clip("Stop");
            var moves = View<M3OutOfMovesViewHandler>(ui, "M3OutOfMovesView");
            var o = moves.transform;
            // Title and price are text bindings; the clock icon's visibility is bound to
            // IsOutOfTime.
            Bind<tk2dVisibilityBinding>(o, "M3OutOfMovesView.IsOutOfTime", "IconClock");
            Bind<tk2dTextBinding>(o, "M3OutOfMovesView.Title");
            Bind<tk2dTextBinding>(o, "M3OutOfMovesView.Price");
            Bind<tk2dOnClickBinding>(o, "M3OutOfMovesView.Click", "ButtonBuy");
            Bind<tk2dOnClickBinding>(o, "M3OutOfMovesView.Back", "ButtonClose");
            moves.Badge = Sprite("Badge", "BadgeMoves", o);
            // The three badge positions are sprites with no sprite name, used for their
            // transforms.
            moves.BadgePosInit = Sprite("BadgePosInit", null, o).transform;
            moves.BadgePosLeft = Sprite("BadgePosLeft", null, o).transform;
            moves.BadgePosRight = Sprite("BadgePosRight", null, o).transform;
            // The booster badges and the plus are prefabs kept as GameObjects, not placed in the
            // view.
            moves.BoosterBadge1 = SpritePrefab("BoosterBadge1", "BadgeBomb5").gameObject;
            moves.BoosterBadge2 = SpritePrefab("BoosterBadge2", "BadgeBomb6").gameObject;
            moves.BoosterBadgePlus = SpritePrefab("BoosterBadgePlus", "BadgePlus").gameObject;
            moves.Pivot = new GameObject("Pivot").transform;
            moves.Pivot.SetParent(o, false);
            // This view gets its own goal list from Targets, separate from the start screen's.
            moves.TargetItems = Targets(o);

            var again = View<M3TryAgainViewHandler>(ui, "M3TryAgainView").transform;
            // Three visibility bindings choose among the try-again messages: simple, balloon flown
            // away and bombs blown.
            Bind<tk2dVisibilityBinding>(again, "M3TryAgainView.IsSimple", "TryAgain");
            Bind<tk2dVisibilityBinding>(again, "M3TryAgainView.IsBallonFlewAway", "BalloonFlewAway");
            Bind<tk2dVisibilityBinding>(again, "M3TryAgainView.IsBombsBlew", "BombsBlew");
            Bind<tk2dOnClickBinding>(again, "M3TryAgainView.Click", "ButtonRetry");
            Bind<tk2dOnClickBinding>(again, "M3TryAgainView.Back", "ButtonClose");

            // Pause is built together with the lose screens, under the same UI root.
            PauseView(ui);
        }

        /// <summary>The pickaxe's swinging head and out-of-pickaxes (3 for 14 hints).</summary>
        static void Pickaxe(Transform ui, Transform pickaxe)
        {
            // The head is a "Center" sprite child of the pickaxe prefab passed in.
            Sprite("Center", "Pickaxe", pickaxe);
            // The out-of-pickaxes view is a child of the UI root, not of the pickaxe.
            var o = View<M3OutOfPickaxesViewHandler>(ui, "M3OutOfPickaxesView").transform;
            Bind<tk2dTextBinding>(o, "M3OutOfPickaxesView.Price");
            Bind<tk2dOnClickBinding>(o, "M3OutOfPickaxesView.Click", "ButtonBuy");
            Bind<tk2dOnClickBinding>(o, "M3OutOfPickaxesView.Back", "ButtonClose");
        }

        /// <summary>The daily lucky boxes: nine chests over nine prizes; a tap on a chest's sprite opens it.</summary>
        static void LuckyBoxes(Transform ui)
        {
            var boxes = View<M3DSLViewHandler>(ui, "M3DSLView");
            var d = boxes.transform;
            // Pivot comes from Path under the view, while the text mesh is a direct child.
            boxes.Pivot = Path(d, "Pivot");
            boxes.TextMesh = new GameObject("Text").AddComponent<tk2dTextMesh>();
            boxes.TextMesh.transform.SetParent(d, false);
            // BackButton keeps the close binding's object.
            boxes.BackButton = Bind<tk2dOnClickBinding>(d, "M3DSLView.Back", "ButtonClose").gameObject;
            boxes.OpenChest = Clip("OpenChest");
            boxes.Chest = Prefab("Chest").AddComponent<View.M3.DLS.DLSChest>();
            boxes.Chest.Shadow = Sprite("Shadow", "ChestShadow", boxes.Chest.transform).GetComponent<tk2dSprite>();
            boxes.Chest.Sprite = Sprite("Sprite", "Chest", boxes.Chest.transform).GetComponent<tk2dSprite>();
            // The tk2dUIItem sits on the chest's "Sprite" child, so the chest is tapped through
            // its picture, not its shadow.
            boxes.Chest.Sprite.gameObject.AddComponent<tk2dUIItem>();
            // Each prize string is a resource and an amount split on the space. "Coins 25" gives a
            // prefab named "Coins 25" with sprite "Coins", Resource "Coins" and Amount 25.
            // int.Parse would throw on a second word that is not a number.
            foreach (var prize in new[] {"Hints 1", "Hints 2", "Hints 3", "Hints 5", "Coins 10", "Coins 25", "Coins 50", "Lives 1", "Lives 2"})
            {
                var product = SpritePrefab(prize, prize.Split(' ')[0]).gameObject.AddComponent<View.M3.DLS.DLSProduct>();
                product.Resource = prize.Split(' ')[0];
                product.Amount = int.Parse(prize.Split(' ')[1]);
                // Prizes are added to the handler's List in the array's order.
                boxes.List.Add(product);
            }
        }

        /// <summary>The coins or hints counter shown beside a purchase.</summary>
        internal static void BoardResources(Transform ui)
        {
            var counter = View<BoardResourcesViewHandler>(ui, "BoardResourcesView");
            // BoardResources is a child of the view and holds the sprite and amount bindings.
            counter.BoardResources = new GameObject("BoardResources").transform;
            counter.BoardResources.SetParent(counter.transform, false);
            Bind<tk2dSpriteBinding>(counter.BoardResources, "BoardResourcesView.Sprite");
            Bind<tk2dTextBinding>(counter.BoardResources, "BoardResourcesView.Amount");
            // A tk2dCameraAnchor sits on the view's own object.
            counter.Anchor = counter.gameObject.AddComponent<tk2dCameraAnchor>();
            // CoinsTarget, M3CoinsTarget and HintsTarget all receive the same BoardResources
            // transform.
            counter.CoinsTarget = counter.M3CoinsTarget = counter.HintsTarget = counter.BoardResources;
            // The hints icon is a separate sprite, with its own text mesh under it, outside
            // BoardResources.
            counter.Hints = Sprite("Hints", "IconMagnifyingGlass", counter.transform).transform;
            counter.HintsText = new GameObject("HintsText").AddComponent<tk2dTextMesh>();
            counter.HintsText.transform.SetParent(counter.Hints, false);
        }

        /// <summary>A level's goal list: each goal an item with its picture, text and tick.</summary>
        static TargetItemsController Targets(Transform parent)
        {
            var targets = new GameObject("Targets").AddComponent<TargetItemsController>();
            targets.transform.SetParent(parent, false);
            // TargetItem is a single prefab row that the controller keeps as its Prefab.
            var target = Prefab("TargetItem").AddComponent<TargetItemController>();
            target.Text = new GameObject("Text").AddComponent<tk2dTextMesh>();
            target.Text.transform.SetParent(target.transform, false);
            // The "Sprite" child is a bare object with no component, unlike "Checked", which is a
            // "Tick" sprite.
            new GameObject("Sprite").transform.SetParent(target.transform, false);
            target.Checked = Sprite("Checked", "Tick", target.transform);
            targets.Prefab = target;
            return targets;
        }

        /// <summary>A view under the UI root, hidden until it opens unless shown.</summary>
        static T View<T>(Transform ui, string name, bool shown = false) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(ui, false);
            // The object is deactivated before AddComponent, so for a hidden view Unity holds back
            // the component's Awake until the view is first activated. A shown view runs it at
            // once.
            go.SetActive(shown);
            return go.AddComponent<T>();
        }

        /// <summary>An item list at path; each row holds a picture "Sprite", a text and the given row bindings.</summary>
        static tk2dItemsBinding Items(Transform parent, string path, bool text, params string[] rows)
        {
            // The binding object at path is the list. Its row prefab is a separate "Item" prefab
            // with a tk2dUILayout.
            var items = Bind<tk2dItemsBinding>(parent, path);
            var row = Prefab("Item").AddComponent<tk2dUILayout>();
            // Every row has a bare "Sprite" child; "Text" is added only when text is true.
            new GameObject("Sprite").transform.SetParent(row.transform, false);
            if (text) new GameObject("Text").AddComponent<tk2dTextMesh>().transform.SetParent(row.transform, false);
            foreach (var binding in rows)
            {
                // Each row binding name picks its kind: "OnClick" gives a click binding on
                // "ButtonBooster", a name starting with "Is" gives a visibility binding on "Tick",
                // and anything else gives a text binding. So ("Value", "IsChecked") yields a text
                // binding and a Tick.
                if (binding == "OnClick") Bind<tk2dOnClickBinding>(row.transform, binding, "ButtonBooster");
                else if (binding.StartsWith("Is")) Bind<tk2dVisibilityBinding>(row.transform, binding, "Tick");
                else Bind<tk2dTextBinding>(row.transform, binding);
            }
            items.PrefabItem = row;
            return items;
        }

        /// <summary>
        /// A mechanic node prefab: every part it holds is a placeholder sprite prefab; a token field gets
        /// a token of the type it is named after, the cell a match-three CellController, a clip a silent clip.
        /// </summary>
        static Component Node(Type type)
        {
            // The prefab is named after the type and carries it as its component. Each public
            // field is then set by the first rule below that matches.
            var node = Prefab(type.Name).AddComponent(type);
            foreach (var field in type.GetFields())
            {
                // Name rules come before type rules, so "Cell" and "Text" are decided by name
                // whatever their type.
                if (field.Name == "Cell")
                {
                    // The cell is a "Cell" sprite prefab with a CellController, plus a "Sprite"
                    // child kept as its sprite. The field receives the cell's transform.
                    var cell = SpritePrefab("Cell", "Cell").gameObject.AddComponent<MeldeFen.Match3.CellController>();
                    cell.sprite = Sprite("Sprite", "Cell", cell.transform).GetComponent<tk2dSprite>();
                    field.SetValue(node, cell.transform);
                }
                else if (field.Name == "Text")
                    field.SetValue(node, Prefab("Text").AddComponent<tk2dTextMesh>().transform);
                else if (field.FieldType == typeof(Transform))
                    field.SetValue(node, SpritePrefab(field.Name, field.Name).transform);
                else if (field.FieldType == typeof(GameObject))
                    field.SetValue(node, SpritePrefab(field.Name, field.Name).gameObject);
                else if (field.FieldType == typeof(Transform[]))
                    field.SetValue(node, Enumerable.Range(0, 4).Select(i => SpritePrefab(field.Name + i, field.Name + i).transform).ToArray());
                else if (typeof(AbstractToken).IsAssignableFrom(field.FieldType))
                {
                    // "Token" holds the node's own token: GunMechanicNode.Token is a GunToken.
                    var name = field.Name == "Token" ? type.Name.Replace("MechanicNode", "Token") : field.Name;
                    // Names listed in TokenNames are swapped for the real type's name; for
                    // example, "GooToken" becomes "HoneyToken".
                    if (TokenNames.ContainsKey(name)) name = TokenNames[name];
                    var tokenType = typeof(M3Core).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
                    // With no type of that name the field stays unset, and continue also skips the
                    // Plasma and Crates steps for that field.
                    if (tokenType == null) continue;
                    // The prefab is named after the token type, and its sprite after the field.
                    var token = (AbstractToken) SpritePrefab(tokenType.Name, field.Name).gameObject.AddComponent(tokenType);
                    token.sprite = token.GetComponent<tk2dSprite>();
                    field.SetValue(node, token);
                    // FillParts then fills the token's own empty fields with children, clips and
                    // sub-parts.
                    FillParts(token);
                    // A bug jar's prefab holds its bugs, for levels that save no bugsCount.
                    if (token is MeldeFen.Match3.Code.Mechanic.Token.BugsJarToken jar) jar.InitCount = 3;
                }
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(node, Clip(field.Name));
                else if (field.FieldType == typeof(Material))
                    field.SetValue(node, new Material((Shader) null));
                else if (field.FieldType == typeof(tk2dSprite) || field.FieldType == typeof(FlasherBehaviour))
                {
                    var part = SpritePrefab(field.Name, field.Name);
                    field.SetValue(node, part.GetComponent(field.FieldType) ?? part.gameObject.AddComponent(field.FieldType));
                }
                else if (field.FieldType == typeof(OneColoredRocket))
                    field.SetValue(node, FillParts(Prefab(field.Name).AddComponent<OneColoredRocket>()));
                // Plasma is checked after the rule chain and its value is cast to Transform. Its
                // prefab gets a "Ray" child carrying a tk2dTiledSprite.
                if (field.Name == "Plasma")
                    new GameObject("Ray").AddComponent<tk2dTiledSprite>().transform.SetParent((Transform) field.GetValue(node), false);
                // Crates and Treasures are cast to Transform[]. Each of the four parts gets a
                // "Sprite" child drawn with the part's own name, and only crate parts get a
                // CratePartsController whose Box is that sprite.
                if (field.Name == "Crates" || field.Name == "Treasures")
                    foreach (var part in (Transform[]) field.GetValue(node))
                    {
                        var sprite = Sprite("Sprite", part.name, part).GetComponent<tk2dSprite>();
                        if (field.Name == "Crates") part.gameObject.AddComponent<CratePartsController>().Box = sprite;
                    }
            }
            return node;
        }

        /// <summary>Token types whose name is not the node's or the field's.</summary>
        static readonly Dictionary<string, string> TokenNames = new Dictionary<string, string>
        {
            {"BugsToken", "BugsJarToken"}, {"GooToken", "HoneyToken"}, {"JarToken", "HoneyJarToken"}, {"RocketBasketToken", "RocketBasket"}
        };

        /// <summary>Children a token finds by name or index: the gun's four facings, the nut.</summary>
        static readonly Dictionary<Type, string[]> TokenChildren = new Dictionary<Type, string[]>
        {
            {typeof(GunToken), new[] {"South", "East", "North", "West"}}, {typeof(NutToken), new[] {"Nut"}}
        };

        /// <summary>
        /// The game's own inspector fields of a token or part left empty: a part token is a prefab of its own,
        /// a clip a silent clip, any other object or component a placeholder sprite child (four for a list).
        /// </summary>
        static T FillParts<T>(T c) where T : Component
        {
            string[] children;
            // TokenChildren is keyed by the exact runtime type, so a GunToken gets South, East,
            // North and West sprite children before its fields are filled.
            if (TokenChildren.TryGetValue(c.GetType(), out children))
                foreach (var child in children) Sprite(child, child, c.transform);
            // Only fields declared in M3Core's assembly, of a reference type other than string and
            // still null, are filled. Fields set earlier and fields declared by engine base
            // classes are left as they are.
            foreach (var field in c.GetType().GetFields().Where(f => f.DeclaringType.Assembly == typeof(M3Core).Assembly
                && !f.FieldType.IsValueType && f.FieldType != typeof(string) && f.GetValue(c) == null))
            {
                var t = field.FieldType;
                // element is the array's element type or the first generic argument, e.g.
                // Transform for a List<Transform>. It is used only for collections.
                var element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : t;
                // The first matching kind wins; a field of any other reference type, such as a
                // plain class, stays null.
                if (t == typeof(AudioClip))
                    field.SetValue(c, Clip(field.Name));
                else if (typeof(AbstractToken).IsAssignableFrom(t))
                    field.SetValue(c, FillParts(Prefab(field.Name).AddComponent(t)));
                else if (t.IsArray || t.IsGenericType)
                {
                    // Collections get four parts named after the field plus an index. An array
                    // takes them as they are; a generic type is built by passing the array to its
                    // constructor, which for a List<T> is the collection constructor.
                    var parts = Array.CreateInstance(element, 4);
                    for (int i = 0; i < 4; i++) parts.SetValue(PartOf(c.transform, element, field.Name + i), i);
                    field.SetValue(c, t.IsArray ? parts : Activator.CreateInstance(t, parts));
                }
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                    field.SetValue(c, PartOf(c.transform, t, field.Name));
            }
            return c;
        }

        /// <summary>A placeholder sprite child of parent as the object, transform or component type asked for.</summary>
        static object PartOf(Transform parent, Type type, string name)
        {
            // The child is a sprite named after the part, for both object and sprite. A GameObject
            // request returns it bare; any other type returns the component from GetComponent, or
            // one added, with its own empty fields filled by FillParts.
            var go = Sprite(name, name, parent);
            if (type == typeof(GameObject)) return go;
            return FillParts(go.GetComponent(type) ?? go.AddComponent(type));
        }
    }
}
