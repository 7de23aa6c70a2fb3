// The scene files' part: registers one builder per scene with the engine stand-in. The player start
// registers the game's scenes; the editor start only the designers' scenes.
using Assets.TK2DEasyBinding.Bindings;
using PathologicalGames;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string M3EditorScene = "M3EditorScene";
        public const string M3LineEditorScene = "M3LineEditorScene";
        public const string HopoverEditorScene = "HopoverEditorScene";

        /// <summary>The prefabs that every scene may load through Resources.</summary>
        public static void RegisterPrefabs()
        {
            Engine.RegisterPrefab("Core/BlackView", Sprite("BlackView", "black"));
            Engine.RegisterPrefab("Core/GAv4", Prefab("GAv4").AddComponent<GoogleAnalyticsV4>().gameObject);

            var pool = Prefab("SharedPool").AddComponent<SpawnPool>();
            pool.poolName = "SharedPool";
            foreach (var text in new[] {"FloatingText", "FloatingTextWhite"})
                pool.prefabs.Add(Prefab(text).AddComponent<tk2dTextMesh>().transform);
            Engine.RegisterPrefab("Core/SharedPool", pool.gameObject);
        }

        /// <summary>An object with a tk2d sprite: the blank placeholder art, a sprite name only.</summary>
        public static GameObject Sprite(string name, string sprite, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.AddComponent<tk2dSprite>().SetSprite(sprite);
            return go;
        }

        /// <summary>An empty prefab: out of the scene before its components are added, so none of them wakes.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            Engine.MakeAsset(go);
            return go;
        }

        /// <summary>A prefab of one tk2d sprite, for the inspector fields that spawn sprites.</summary>
        public static tk2dSprite SpritePrefab(string name, string sprite)
        {
            var prefab = Prefab(name).AddComponent<tk2dSprite>();
            prefab.SetSprite(sprite);
            return prefab;
        }

        /// <summary>A silent clip of one second.</summary>
        public static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }

        /// <summary>
        /// A binding object under parent, named after the path's last part: the binding with its Path and
        /// the tk2d component it drives (a text mesh for texts, a UI item for clicks, a sprite for sprites
        /// and colours), and a placeholder sprite when one is named.
        /// </summary>
        public static T Bind<T>(Transform parent, string path, string sprite = null) where T : tk2dBinding
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('.') + 1));
            go.transform.SetParent(parent, false);
            var type = typeof(T);
            if (typeof(tk2dTextBinding).IsAssignableFrom(type))
                go.AddComponent<tk2dTextMesh>();
            else if (type == typeof(tk2dOnClickBinding) || type == typeof(tk2dOnClickOnceBinding) || type == typeof(tk2dOnDownBinding) || type == typeof(tk2dOnReleaseBinding))
                go.AddComponent<tk2dUIItem>();
            if (sprite != null || type == typeof(tk2dSpriteBinding) || type == typeof(tk2dSpriteColorBinding) || type == typeof(tk2dColorBinding))
                go.AddComponent<tk2dSprite>().SetSprite(sprite);
            var binding = go.AddComponent<T>();
            binding.Path = path;
            return binding;
        }

        public static void RegisterPlayer()
        {
            Engine.RegisterScene("TreeScene", TreeScene);
            Engine.RegisterScene("SettingsScene", SettingsScene);
            Engine.RegisterScene("HopoverLevelsScene", HopoverLevelsScene);
            Engine.RegisterScene("HopoverScene", HopoverScene);
            Engine.RegisterScene("M3Scene", M3Scene);
            Engine.RegisterScene("TestVictoryScene", TestVictoryScene);
            Engine.RegisterScene("TestTweenScene", TestTweenScene);
            Engine.RegisterScene("Benchmark03Scene", Benchmark03Scene);
            Engine.RegisterScene("SignInSampleScene", SignInSampleScene);
        }

        public static void RegisterEditor()
        {
            Engine.RegisterScene(M3EditorScene, M3Editor);
            Engine.RegisterScene(M3LineEditorScene, M3LineEditor);
            Engine.RegisterScene(HopoverEditorScene, HopoverEditor);
        }

        /// <summary>The message dialog, hidden until a message opens, for the scenes that open one.</summary>
        public static void MessageView(Transform ui)
        {
            var message = new GameObject("MessageView");
            message.transform.SetParent(ui, false);
            message.SetActive(false);
            message.AddComponent<Assets.Scripts.View.MessageViewHandler>();
            var m = message.transform;
            Bind<tk2dOnClickBinding>(m, "MessageView.Back", "BlackBg");
            Bind<tk2dTextBinding>(m, "MessageView.Text");
            Bind<tk2dVisibilityBinding>(m, "MessageView.HasTextAndPrice");
            var click = Bind<tk2dOnClickBinding>(m, "MessageView.Click").transform;
            Bind<tk2dColorBinding>(click, "MessageView.ClickColor", "BasicButtonGreen");
            Bind<tk2dTextBinding>(click, "MessageView.ClickText");
            Bind<tk2dSpriteBinding>(Bind<tk2dVisibilityBinding>(click, "MessageView.HasPriceText").transform, "MessageView.PriceIconSprite");
            var click1 = Bind<tk2dOnClickBinding>(Bind<tk2dVisibilityBinding>(m, "MessageView.Has2Buttons").transform, "MessageView.Click1", "BasicButtonYellow").transform;
            Bind<tk2dTextBinding>(click1, "MessageView.Click1Text");
        }

        /// <summary>The pause view: resume, levels, restart and the sound switches, hidden until it opens.</summary>
        internal static void PauseView(Transform ui)
        {
            var pause = View<Assets.Scripts.View.PauseViewHandler>(ui, "PauseView");
            var p = pause.transform;
            pause.Anchor = pause.gameObject.AddComponent<tk2dCameraAnchor>();
            Sprite("BlackBG", "BlackBg", p);
            Bind<tk2dOnClickBinding>(Path(p, "UpperLeft"), "PauseView.Resume", "ButtonResume").name = "ResumeButton";
            pause.Buttons = new[]
            {
                Bind<tk2dOnClickBinding>(p, "PauseView.Levels", "ButtonLevels").transform,
                Bind<tk2dOnClickBinding>(p, "PauseView.Restart", "ButtonRestart").transform
            };
            SoundButtons(p);
        }

        /// <summary>The sound and music switches, each with its "off" icon.</summary>
        internal static void SoundButtons(Transform parent)
        {
            Bind<tk2dVisibilityBinding>(Bind<tk2dOnClickBinding>(parent, "SettingsView.SoundButton", "ButtonSound").transform, "SettingsView.IsSoundOff", "IconOff");
            Bind<tk2dVisibilityBinding>(Bind<tk2dOnClickBinding>(parent, "SettingsView.MusicButton", "ButtonMusic").transform, "SettingsView.IsMusicOff", "IconOff");
        }

        /// <summary>The main camera with the tk2d camera's native resolution.</summary>
        static void Camera2D()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            var tk2d = camera.AddComponent<tk2dCamera>();
            tk2d.nativeResolutionWidth = 1080;
            tk2d.nativeResolutionHeight = 1920;
        }

        /// <summary>The object at a "a/b" path under parent, made on the way.</summary>
        public static Transform Path(Transform parent, string path)
        {
            foreach (var part in path.Split('/'))
            {
                var child = parent.Find(part);
                if (child == null)
                {
                    child = new GameObject(part).transform;
                    child.SetParent(parent, false);
                }
                parent = child;
            }
            return parent;
        }

        /// <summary>The shop: the player's hints and coins, and a row a pack (free, paid or the offer), hidden until it opens.</summary>
        internal static void ShopView(Transform ui)
        {
            var shop = View<Assets.Scripts.View.ShopViewHandler>(ui, "ShopView");
            var s = shop.transform;
            Sprite("Bg", "BlackBg", s);
            var window = Path(s, "Window");
            Bind<tk2dOnClickBinding>(window, "ShopView.Back", "ButtonClose");
            shop.RemoveAllAdsNote = Sprite("RemoveAllAdsNote", "RemoveAdsNote", window);
            shop.RemoveAllAdsNote.SetActive(false);
            var items = Bind<tk2dItemsBinding>(window, "ShopView.Items");
            shop.Items = items.transform;
            var row = Prefab("ShopItem").AddComponent<tk2dUILayout>().transform;
            Bind<tk2dColorBinding>(row, "Color", "ShopItemBg");
            Bind<tk2dSpriteBinding>(row, "Sprite");
            new GameObject("TimerText").AddComponent<tk2dTextMesh>().transform.SetParent(row, false);
            var button = Bind<tk2dOnClickBinding>(row, "Click");
            button.name = "Button";
            button.gameObject.AddComponent<tk2dVisibilityBinding>().Path = "IsAvailable";
            Bind<tk2dSpriteBinding>(button.transform, "ButtonSprite");
            Bind<tk2dTextBinding>(button.transform, "ButtonText");
            var offer = Bind<tk2dVisibilityBinding>(row, "IsSpecialOffer", "SpecialOffer").transform;
            offer.name = "SpecOffer";
            foreach (var text in new[] {"TimerText", "Text"})
                new GameObject(text).AddComponent<tk2dTextMesh>().transform.SetParent(offer, false);
            Bind<tk2dVisibilityBinding>(row, "IsShining", "Shine");
            items.PrefabItem = row.GetComponent<tk2dUILayout>();
            foreach (var resource in new[] {"Hints", "Coins"})
            foreach (var parent in new[] {s, row})
            {
                var place = Path(parent, "Resources/" + resource);
                Sprite("Sprite", resource == "Hints" ? "IconMagnifyingGlass" : "IconGold", place);
                Bind<tk2dTextBinding>(place, parent == s ? "ShopView." + resource : resource);
            }
        }

        /// <summary>The piggy bank that the unused moves and the bombs popped after the goal fill at a win, hidden until then.</summary>
        internal static MeldeFen.Match3.Code.PiggyBankController PiggyBank(Transform parent)
        {
            var piggy = Sprite("PiggyBank", "PiggyBank", parent).AddComponent<MeldeFen.Match3.Code.PiggyBankController>();
            piggy.Text = new GameObject("Text").AddComponent<tk2dTextMesh>();
            piggy.Text.transform.SetParent(piggy.transform, false);
            piggy.HintIcon = Sprite("HintIcon", "IconMagnifyingGlass", piggy.transform).transform;
            piggy.Drop = Clip("Drop");
            piggy.ProgressBar = piggy.gameObject.AddComponent<tk2dUIProgressBar>();
            piggy.gameObject.SetActive(false);
            return piggy;
        }

        /// <summary>The flying coins, hints and lives of a reward, kept across scenes by their holder.</summary>
        internal static void ResourceEmitterHolder()
        {
            var emitter = Prefab("ResourceEmitterView").AddComponent<View.MonoView.ResourceEmitterView>();
            emitter.CoinSprite = SpritePrefab("Coins", "IconGold");
            emitter.HintSprite = SpritePrefab("Hints", "IconMagnifyingGlass");
            emitter.LifeSprite = SpritePrefab("Lives", "LifeSmall");
            emitter.GetCoinClip = Clip("GetCoin");
            Engine.RegisterPrefab("Core/ResourceEmitterView", emitter.gameObject);
            new GameObject("ResourceEmitterViewHolder").AddComponent<Fx.ResourceEmitterViewHolder>();
        }
    }
}
