// Builder of the TreeScene scene: creates what the scene file would hold.
using Assets.Scripts.Grid;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using PathologicalGames;
using UnityEngine;
using View;
using View.MonoView;

namespace Host
{
    public static partial class Scenes
    {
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
            title.HopoverPlayButton = Bind<tk2dOnClickBinding>(t, "TitleVM.Play", "ButtonHopover").GetComponent<tk2dUIItem>();
            Bind<tk2dOnClickBinding>(t, "TitleVM.PlayM3", "ButtonM3");
            Bind<tk2dOnClickBinding>(t, "TitleVM.PlayDigger", "ButtonDigger");
            var share = Bind<tk2dVisibilityBinding>(t, "SettingsView.IsShareVisible").transform;
            Bind<tk2dOnClickBinding>(share, "TitleVM.ShareTheGame", "ButtonShare");
            var sound = Bind<tk2dOnClickBinding>(t, "SettingsView.SoundButton", "ButtonSound").transform;
            Bind<tk2dVisibilityBinding>(sound, "SettingsView.IsSoundOff", "IconOff");
            var music = Bind<tk2dOnClickBinding>(t, "SettingsView.MusicButton", "ButtonMusic").transform;
            Bind<tk2dVisibilityBinding>(music, "SettingsView.IsMusicOff", "IconOff");

            // The message dialog, hidden until a message opens.
            MessageView(ui);

            // The Digger board, hidden until PlayDigger opens it: a screen-wide touch area (a press on it is
            // the finger down that the game reads through Input), the scrolling grid with the cat, and the
            // score counter.
            var board = new GameObject("DiggerBoardView");
            board.transform.SetParent(ui, false);
            board.SetActive(false);
            var touch = Sprite("Touch", "DiggerBg", board.transform).AddComponent<tk2dUIItem>();
            touch.OnDown += () => Engine.SetMouseButton(0, true);
            touch.OnUp += () => Engine.SetMouseButton(0, false);
            var digger = new GameObject("Digger").AddComponent<DiggerGameController>();
            digger.transform.SetParent(board.transform, false);
            digger.grid = new GameObject("Grid").transform;
            digger.grid.SetParent(digger.transform, false);
            digger.cat = Sprite("Cat", "DiggerCat", digger.grid).transform;
            digger.counter = Sprite("Counter", "IconGold", digger.transform).AddComponent<tk2dTextMesh>();
            digger.counter.text = "0";
            digger.counter.transform.localPosition = new Vector3(0, 850);
            digger.shotAudioClip = Clip("Shot");
            digger.WooshAudioClip = Clip("Woosh");
            digger.PopAudioClip = Clip("Pop");
            board.AddComponent<DiggerBoardViewHandler>().Game = digger;
            new GameObject("HexRoot").transform.SetParent(board.transform, false);

            ui.gameObject.AddComponent<EasyBinding>();

            // The Digger's prefabs, and the pool its coins and guns come from.
            var prefabs = new GameObject("Prefabs").AddComponent<Prefabs>();
            prefabs.hexGridPart = SpritePrefab("HexGridPart", "DiggerGround").gameObject.AddComponent<DiggerPartController>().transform;
            prefabs.coin = SpritePrefab("Coin", "Coin").gameObject;
            prefabs.gun = SpritePrefab("Gun", "Gun").gameObject.AddComponent<SimpleGunController>();
            var pool = new GameObject("CommonPool").AddComponent<SpawnPool>();
            pool.prefabs.Add(prefabs.coin.transform);
            pool.prefabs.Add(prefabs.gun.transform);

            // The flying coins, hints and lives of a reward.
            var emitter = new GameObject("ResourceEmitterView").AddComponent<ResourceEmitterView>();
            emitter.CoinSprite = SpritePrefab("Coins", "IconGold");
            emitter.HintSprite = SpritePrefab("Hints", "IconMagnifyingGlass");
            emitter.LifeSprite = SpritePrefab("Lives", "LifeSmall");
            emitter.GetCoinClip = Clip("GetCoin");
        }
    }
}
