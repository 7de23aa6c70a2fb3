// Builder of the HopoverLevelsScene scene: creates what the scene file would hold.
using Assets.Scripts.LevelsView;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the levels screen under UI: the LevelsView bindings, the pack pages, then the
        /// board resources, shop and message views. EasyBinding is added to UI after every binding
        /// is in place.
        /// </summary>
        static void HopoverLevelsScene()
        {
            Camera2D();

            var ui = new GameObject("UI").transform;

            // The screen around the grid: back, the shop, hints and coins.
            var view = new GameObject("LevelsView");
            view.transform.SetParent(ui, false);
            view.AddComponent<LevelsViewHandler>();
            var v = view.transform;
            Bind<tk2dOnClickBinding>(v, "LevelsView.Back", "ButtonBack");
            Bind<tk2dOnClickBinding>(v, "LevelsView.OpenShop", "ButtonShop");
            Bind<tk2dTextBinding>(v, "LevelsView.Hints");
            Bind<tk2dTextBinding>(v, "LevelsView.Coins");
            // The shop counter's text is made under the object carrying its visibility binding.
            Bind<tk2dTextBinding>(Bind<tk2dVisibilityBinding>(v, "LevelsView.IsShopCounterVisible", "ShopCounter").transform, "LevelsView.ShopCounterText");

            // A page of a pack's levels: each level a button with its number, lock and stars.
            var item = Prefab("Level").AddComponent<tk2dUILayout>();
            // The item's bounds span 200 units right and 200 down from its origin.
            item.bMin = new Vector3(0, -200, 0);
            item.bMax = new Vector3(200, 0, 0);
            Bind<tk2dOnClickBinding>(item.transform, "OnClick", "LevelButton");
            Bind<tk2dTextBinding>(item.transform, "Text");
            Bind<tk2dVisibilityBinding>(item.transform, "IsLocked", "Lock");
            new GameObject("Stars").transform.SetParent(item.transform, false);
            var page = Prefab("Page");
            // Each page holds an items binding on its Levels child, with the level item as prefab
            // and MaxColumns 5.
            var items = new GameObject("Levels").AddComponent<tk2dItemsBinding>();
            items.transform.SetParent(page.transform, false);
            items.PrefabItem = item;
            items.MaxColumns = 5;

            // The pages, one a pack, with previous and next.
            var levels = new GameObject("Levels");
            levels.transform.SetParent(v, false);
            // Kept inactive while the controller and handler are added and their fields filled,
            // and activated again once all are set.
            levels.SetActive(false);
            var controller = levels.AddComponent<LevelsViewController>();
            var handler = levels.AddComponent<LevelsViewControllerHandler>();
            var scroll = new GameObject("ScrollArea").AddComponent<tk2dUIPageScrollableArea>();
            scroll.transform.SetParent(levels.transform, false);
            scroll.contentContainer = new GameObject("Content");
            scroll.contentContainer.transform.SetParent(scroll.transform, false);
            // The scroll area's background item sits on the scroll area object itself.
            scroll.backgroundUIItem = scroll.gameObject.AddComponent<tk2dUIItem>();
            controller.scrollableArea = scroll;
            controller.contentContainer = scroll.contentContainer;
            controller.pagePrefab = page;
            Sprite("PrevButton", "ButtonPrev", levels.transform).AddComponent<tk2dUIItem>();
            Sprite("NextButton", "ButtonNext", levels.transform).AddComponent<tk2dUIItem>();
            new GameObject("PageText").AddComponent<tk2dTextMesh>().transform.SetParent(levels.transform, false);
            handler.PageTitle = new GameObject("PageTitle").AddComponent<tk2dTextMesh>();
            handler.PageTitle.transform.SetParent(levels.transform, false);
            // The handler gets the same hollow star and crown prefabs as the victory view.
            handler.Star = SpritePrefab("Star", "IconStarHollow");
            handler.Crown = SpritePrefab("Crown", "IconCrown");
            levels.SetActive(true);

            BoardResources(ui);
            // ShopView, MessageView and ResourceEmitterHolder are the same builders the board
            // scene ends with.
            ShopView(ui);
            MessageView(ui);
            ui.gameObject.AddComponent<EasyBinding>();
            ResourceEmitterHolder();
        }
    }
}
