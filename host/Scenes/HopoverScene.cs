// Builder of the HopoverScene scene: creates what the scene file would hold.
using Assets.Scripts.Grid;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using PathologicalGames;
using UnityEngine;
using View;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the board scene; the HopoverEditor builder also calls it after setting
        /// Settings.isEditor. The pool and the InputController are made before the UI, and
        /// EasyBinding is added to UI once every binding exists.
        /// </summary>
        static void HopoverScene()
        {
            Camera2D();

            new GameObject("Root");
            HopoverPool();
            // The InputController is made after the pool and before any UI.
            new GameObject("InputController").AddComponent<InputController>();

            var ui = new GameObject("UI").transform;

            // The board: the press area, the texts and buttons, the title, the fireworks.
            var board = new GameObject("BoardView");
            board.transform.SetParent(ui, false);
            var handler = board.AddComponent<BoardViewHandler>();
            // Fields are set by name through reflection. Music and soundscape keep the clip name
            // and the rest add AudioClip, so Woosh fills WooshAudioClip. GetField sees only public
            // fields and returns null for a name it lacks, so SetValue then throws.
            foreach (var clip in new[] {"HopoverMusic", "DefaultSoundscape", "Woosh", "Boom", "Launch", "Slide", "Shot", "NoMoves", "Pop", "Metal", "GetCoin"})
                typeof(BoardViewHandler).GetField(clip == "HopoverMusic" || clip == "DefaultSoundscape" ? clip : clip + "AudioClip").SetValue(handler, Clip(clip));
            // Four clips in order: one per star, then the crown.
            handler.Stars = new[] {Clip("Star1"), Clip("Star2"), Clip("Star3"), Clip("Crown")};
            var b = board.transform;
            new GameObject("BoardUIItem").AddComponent<tk2dUIItem>().transform.SetParent(b, false);
            Sprite("Sprite0", "Board", b).AddComponent<tk2dSpriteFromTexture>();
            Bind<tk2dOnClickBinding>(b, "BoardView.Hint", "ButtonHint");
            Bind<tk2dOnClickBinding>(b, "BoardView.Pause", "ButtonPause");
            Bind<tk2dTextBinding>(b, "BoardView.HintsText");
            Bind<tk2dTextBinding>(b, "BoardView.LevelNameText");
            Bind<tk2dTextBinding>(b, "BoardView.HintsStatusText");
            Bind<tk2dVisibilityBinding>(b, "BoardView.IsHintsUsed");
            Bind<tk2dVisibilityBinding>(b, "BoardView.IsRestartHighlighted", "RestartHighlight");
            // The undo button sits under the object of the undo visibility binding and carries
            // both a click binding and a release binding.
            var undo = Bind<tk2dVisibilityBinding>(b, "BoardView.IsUndoVisible").transform;
            Bind<tk2dOnClickBinding>(undo, "BoardView.Undo", "ButtonUndo").gameObject.AddComponent<tk2dOnReleaseBinding>().Path = "BoardView.UndoRelease";
            // Stars is a Blank sprite under the LevelTitle sprite.
            Sprite("Stars", "Blank", Sprite("LevelTitle", "LevelTitle", b).transform);
            new GameObject("TopPanel").transform.SetParent(b, false);
            var fireworks = new GameObject("Fireworks").transform;
            fireworks.SetParent(b, false);
            handler.FireworkPaths = new GameObject("FireworkPaths").transform;
            handler.FireworkPaths.SetParent(b, false);
            // Four fireworks. For i = 0, the point "0" goes under FireworkPaths and Firework1 goes
            // under Fireworks, with its Rocket sprite holding the confetti and fire particle
            // systems.
            for (int i = 0; i < 4; i++)
            {
                new GameObject(i.ToString()).transform.SetParent(handler.FireworkPaths, false);
                var rocket = Sprite("Rocket", "Rocket", new GameObject("Firework" + (i + 1)).transform).transform;
                // The rocket is made under a fresh FireworkN object, which is then moved under
                // Fireworks.
                rocket.parent.SetParent(fireworks, false);
                Particles("HappyNewYear/confetti", rocket);
                Particles("fireBreathBase/fireBreath", rocket);
            }
            // The nightcap path has a single point, "0".
            handler.NightcapPath = new GameObject("NightcapPath").transform;
            handler.NightcapPath.SetParent(b, false);
            new GameObject("0").transform.SetParent(handler.NightcapPath, false);

            // The coins panel that slides in on a win.
            var resources = new GameObject("BoardResourcesView");
            resources.transform.SetParent(ui, false);
            var res = resources.AddComponent<BoardResourcesViewHandler>();
            // The anchor is on the panel object itself.
            res.Anchor = resources.AddComponent<tk2dCameraAnchor>();
            res.BoardResources = new GameObject("BoardResourcesBlock").transform;
            res.BoardResources.SetParent(resources.transform, false);
            // The gold icon is bound to BoardResourcesView.Sprite, and the text to
            // BoardResourcesView.Amount.
            Bind<tk2dSpriteBinding>(res.BoardResources, "BoardResourcesView.Sprite", "IconGold");
            Bind<tk2dTextBinding>(res.BoardResources, "BoardResourcesView.Amount");
            res.CoinsTarget = new GameObject("CoinsTarget").transform;
            res.CoinsTarget.SetParent(res.BoardResources, false);
            res.Hints = new GameObject("Hints").transform;
            res.Hints.SetParent(resources.transform, false);
            // Hints is both the hints panel and its target.
            res.HintsTarget = res.Hints;
            res.HintsText = new GameObject("HintsText").AddComponent<tk2dTextMesh>();
            res.HintsText.transform.SetParent(res.Hints, false);

            // The victory view, hidden until a win.
            var victory = new GameObject("VictoryView");
            victory.transform.SetParent(ui, false);
            // Made inactive before its handler is added, and not activated here.
            victory.SetActive(false);
            var vh = victory.AddComponent<VictoryViewHandler>();
            var v = victory.transform;
            Bind<tk2dOnClickBinding>(v, "VictoryView.Back", "BlackBg");
            // The plate holds the stars root, the shine and the shine shadow.
            vh.VictoryPlate = Sprite("VictoryPlate", "VictoryPlate", v).transform;
            vh.StarsRoot = new GameObject("StarsRoot").transform;
            vh.StarsRoot.SetParent(vh.VictoryPlate, false);
            vh.Shine = Sprite("Shine", "Shine", vh.VictoryPlate).transform;
            vh.ShineShadow = Sprite("ShineShadow", "ShineShadow", vh.VictoryPlate).transform;
            // Confetti and CrownExplosion are particle systems directly under the victory view.
            vh.Confetti = Particles("Confetti", v);
            vh.CrownExplosion = Particles("CrownExplosion", v);
            vh.Star = SpritePrefab("Star", "IconStarHollow");
            vh.Crown = SpritePrefab("Crown", "IconCrown");
            // Two bottom parts: the first holds the bottom stars and the coins text, and the
            // second holds the next and more-stars buttons.
            vh.BottomParts = new[] {new GameObject("Bottom0").transform, new GameObject("Bottom1").transform};
            foreach (var part in vh.BottomParts) part.SetParent(v, false);
            vh.VictoryBottomStars = new GameObject("VictoryBottomStars").transform;
            vh.VictoryBottomStars.SetParent(vh.BottomParts[0], false);
            Bind<tk2dTextBinding>(vh.BottomParts[0], "VictoryView.Coins");
            Bind<tk2dOnClickBinding>(vh.BottomParts[1], "VictoryView.Click", "ButtonNext");
            // The handler keeps the object carrying the ClickMoreStars binding.
            vh.MoreSolutionsButton = Bind<tk2dOnClickBinding>(vh.BottomParts[1], "VictoryView.ClickMoreStars", "ButtonMoreStars").gameObject;

            PauseView(ui);

            // "One more step" of the walkthrough.
            var oneMore = new GameObject("OneMoreView");
            oneMore.transform.SetParent(ui, false);
            // Inactive from the start, like the victory view.
            oneMore.SetActive(false);
            oneMore.AddComponent<OneMoreViewHandler>();
            // The black background is bound to OneMoreView.Back, and the green button to
            // OneMoreView.Click.
            Bind<tk2dOnClickBinding>(oneMore.transform, "OneMoreView.Back", "BlackBg");
            Bind<tk2dOnClickBinding>(oneMore.transform, "OneMoreView.Click", "ButtonGreen");

            // The shop and message views are added after the board's own views, under the same UI.
            ShopView(ui);
            MessageView(ui);
            ui.gameObject.AddComponent<EasyBinding>();
            ResourceEmitterHolder();
        }

        /// <summary>The board's pool: the cell, the pieces and the effects, all placeholder sprites.</summary>
        static void HopoverPool()
        {
            // The pool object, and the Prefabs holder whose fields receive every prefab below.
            var pool = new GameObject("CommonPool").AddComponent<SpawnPool>();
            var prefabs = new GameObject("Prefabs").AddComponent<Prefabs>();

            // The cell is a checker background, three highlight sprites kept by the controller and
            // a dust particle system.
            var cell = Prefab("Cell").AddComponent<CellController>();
            Sprite("Bg", "Checkers1", cell.transform);
            cell.highlight = Sprite("Highlight", "CellHighlight", cell.transform);
            cell.possibleHighlight = Sprite("PossibleHighlight", "CellPossible", cell.transform);
            cell.solutionHighlight = Sprite("SolutionHighlight", "CellSolution", cell.transform);
            cell.dust = Particles("Dust", cell.transform);
            prefabs.cell = cell;

            // Each piece differs in its controller type; the helpers name the main sprite after
            // the prefab, so FixedCat's body sprite is FixedCat.
            prefabs.cat = Cat<CatController>("Cat");
            prefabs.fixedCat = Cat<FixedCatController>("FixedCat");
            prefabs.doubleCat = Cat<DoubleCatController>("DoubleCat");
            prefabs.arrow = Arrow<ArrowController>("Arrow");
            prefabs.fixedArrow = Arrow<FixedArrowController>("FixedArrow");
            prefabs.simpleArrow = Arrow<SimpleArrowController>("SimpleArrow");
            prefabs.gun = Gun<SimpleGunController>("SimpleGun");
            prefabs.heavyGun = Gun<HeavyGunController>("HeavyGun");
            prefabs.finish = Prefab("Finish").AddComponent<FinishController>();
            Sprite("Finish", "Finish", prefabs.finish.transform);
            var stars = new GameObject("Stars").transform;
            stars.SetParent(prefabs.finish.transform, false);
            // Three star sprites named "1" to "3", showing FinishStars1 to FinishStars3.
            for (int i = 1; i <= 3; i++) Sprite(i.ToString(), "FinishStars" + i, stars);
            prefabs.hintArrow = Prefab("HintArrow").AddComponent<HintArrowController>();
            Sprite("Sprite", "HintArrow", prefabs.hintArrow.transform);

            // The helmet is kept as a Transform and carries a HelmetFalling clip.
            prefabs.helmet = Prefab("Helmet").transform;
            Sprite("Sprite", "Helmet", prefabs.helmet);
            Animations(prefabs.helmet.gameObject, "HelmetFalling");
            // The tutorial finger carries a DownFingerController and is kept as a Transform.
            prefabs.tutorialFinger = Prefab("TutorialFinger").AddComponent<DownFingerController>().transform;
            Sprite("Sprite", "Finger", prefabs.tutorialFinger);
            prefabs.coin = SpritePrefab("Coin", "IconGold").gameObject;
            prefabs.nightcap = SpritePrefab("Nightcap", "Nightcap").gameObject;
            // A full star here, while the victory and levels views use IconStarHollow.
            prefabs.star = SpritePrefab("Star", "IconStarFull");
            prefabs.crown = SpritePrefab("Crown", "IconCrown");
            // The solution pin has ON and OFF children over its background.
            prefabs.solutionPin = SpritePrefab("SolutionPin", "SolutionPinBG");
            Sprite("ON", "SolutionPin", prefabs.solutionPin.transform);
            Sprite("OFF", "SolutionPinOff", prefabs.solutionPin.transform);
        }

        /// <summary>A cat prefab: body, eyes and pupils, shadow, selection, puff and its clips.</summary>
        static T Cat<T>(string name) where T : CatController
        {
            var cat = Prefab(name).AddComponent<T>();
            // The body sprite takes the prefab's own name; the eyes sit under the body and the
            // pupils under the eyes.
            var body = Sprite("Body", name, cat.transform).transform;
            Sprite("Pupils", "Eyes1Pupils1", Sprite("Eyes", "Eyes1", body).transform);
            Sprite("Shadow", "Shadow", cat.transform);
            cat.Selection = Sprite("Selection", "CatSelection", cat.transform).transform;
            cat.puff = Particles("Puff", cat.transform);
            // Four named clips: squeeze, idle, jump start and jump end.
            Animations(cat.gameObject, "CatSqueeze", "CatIdle", "CatJumpStart", "CatJumpEnd");
            return cat;
        }

        static T Arrow<T>(string name) where T : ArrowController
        {
            var arrow = Prefab(name).AddComponent<T>();
            // AuxArrows sits under the arrow's main sprite.
            Sprite("AuxArrows", "AuxArrows", Sprite("Sprite", name, arrow.transform).transform);
            return arrow;
        }

        static T Gun<T>(string name) where T : GunController
        {
            var gun = Prefab(name).AddComponent<T>();
            Sprite("Cannon", "CannonSide", gun.transform);
            // One boom particle system per direction.
            foreach (var boom in new[] {"BoomUP", "BoomLEFT", "BoomRIGHT", "BoomDOWN"}) Particles(boom, gun.transform);
            return gun;
        }

        static ParticleSystem Particles(string path, Transform parent)
        {
            var t = Path(parent, path);
            // Reuses a ParticleSystem already on the object at the path, else adds one.
            return t.GetComponent<ParticleSystem>() ?? t.gameObject.AddComponent<ParticleSystem>();
        }

        static void Animations(GameObject go, params string[] clips)
        {
            var animation = go.AddComponent<Animation>();
            // Each clip is empty and only gives the Animation a clip under that name.
            foreach (var clip in clips) animation.AddClip(new AnimationClip(), clip);
        }
    }
}
