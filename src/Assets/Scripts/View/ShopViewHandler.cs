/*
 * Runs the in-game shop. Open builds one row per catalogue entry into the tk2dItemsBinding, Update
 * ticks the offer and free-item countdowns, and Close releases the bindings and plays the exit
 * animation. Row positions carry meaning: row 0 is the free entry, and row 3 is where an active
 * offer goes, which is how OnPurchaseDone finds a SKU's row. A click grants the free reward
 * directly, grants a paid reward at once in the editor, or otherwise asks StateHolder to buy the
 * product. A grant updates the save, animates the counters and emits resources from the row, and
 * the hints emission's completion can close the shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.View.Attribute;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using JetBrains.Annotations;
using Platform;
using State;
using UnityEngine;
using UnityEngine.SceneManagement;
using View;
using View.MonoView;

namespace Assets.Scripts.View
{
    [BindingValue("ShopView")]
    public class ShopViewHandler : MyViewHandler<ShopViewHandler>
    {
        public GameObject RemoveAllAdsNote;
        public Transform Items;

        private tk2dItemsBinding _itemsBinding;

        /// <summary>
        /// Null object until Open picks a behaviour from the active scene; only Close calls it.
        /// </summary>
        private IShopViewBehaviour _shopViewBehaviour = new NullShopViewBehaviour();
        /// <summary>
        /// Both flags are set on each Open. With closeWhenDone, the shop closes after a grant's
        /// hint animation ends; with showAdsWhenClose, Close shows the banner again.
        /// </summary>
        private bool _closeWhenDone;
        private bool _showAdsWhenClose;
        /// <summary>
        /// Update polls these countdown meshes, and null means no countdown. The offer mesh is set
        /// only when an offer row is built.
        /// </summary>
        private tk2dTextMesh _specialOfferTimerTextMesh;
        private tk2dTextMesh _freeTimerTextMesh;
        private int acitveSpecalOffer;
        /// <summary>
        /// Created 0.1 s after Open. The close animation kills it first, so an unfinished opening
        /// tween stops before the closing one starts.
        /// </summary>
        private DG.Tweening.Sequence _openAnimationSequence;

        /// <summary>
        /// Catalogue in display order. Entries 0 to 4 are the regular rows, and entries 5 to 7 are
        /// offers, one of which replaces row 3 when StateHolder has an Offer.
        /// </summary>
        public static readonly List<ShopViewItemData> items = new List<ShopViewItemData>()
        {
            new ShopViewItemData()
            {
                // No skuId, so this is the free entry: it sits in row 0 and grants 1 hint and 10
                // coins.
                values = new int[] {1, 10}
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints1_v2",
                dummyPrice = "$1.99",
                values = new int[] {20, 75},
                sprite = "ShopLot2"
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints2_v2",
                dummyPrice = "$4.99",
                values = new int[] {65, 250},
                sprite = "ShopLot3"
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints3_v2",
                dummyPrice = "$9.99",
                values = new int[] {140, 750},
                sprite = "ShopLot4"
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints4_v2",
                dummyPrice = "$19.99",
                values = new int[] {300, 1500},
                sprite = "ShopLot5"
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints5_v2",
                dummyPrice = "$1.99",
                values = new int[] {65, 250},
                sprite = "ShopLot3",
                isSpecial = true
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints6_v2",
                dummyPrice = "$7.99",
                values = new int[] {140, 500},
                sprite = "ShopLot2",
                isSpecial = true
            },
            new ShopViewItemData()
            {
                skuId = "com.meldefen.evdero.hints7_v2",
                dummyPrice = "$11.99",
                values = new int[] {300, 1000},
                sprite = "ShopLot4",
                isSpecial = true
            }
        };

        public static IEnumerable<string> Skus
        {
            // Leaves out the free entry, so seven SKUs are listed.
            get { return items.Where(data => !string.IsNullOrEmpty(data.skuId)).Select(data => data.skuId); }
        }

        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => ShopView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            Close();
            return true;
        }

        public override int ZOrder
        {
            get { return 3; }
        }


        public void Open(bool closeWhenDone, bool showAdsWhenClose = false)
        {
            // The behaviour is chosen again on every open from the scene name.
            _shopViewBehaviour = SceneManager.GetActiveScene().name.Equals("HopoverScene")
                ? new HopoverShopViewBehaviour()
                : (IShopViewBehaviour) new LevelsShopViewBehaviour();

            // The banner stays hidden while the shop is open.
            SimpleSingleton<AdMob>.Instance.HideBanner();

            _closeWhenDone = closeWhenDone;
            _showAdsWhenClose = showAdsWhenClose;
            // Cleared so Update stops ticking a mesh from an earlier open when this open builds no
            // offer row.
            _specialOfferTimerTextMesh = null;
            Platf.Inst.UpdateShopView();
            binding.SetText(()=>ShopView.Hints, InputController.save.hints.ToString());
            binding.SetText(()=>ShopView.Coins, InputController.save.coins.ToString());
            SetOnClick(()=>ShopView.Back, () => Close());

            // Regular rows use translucent white, and offer rows use the colour parsed from the
            // HTML string.
            Color color = Color.white;
            color.a = 0.67578125f;

            Color color2 = Color.yellow;
            ColorUtility.TryParseHtmlString("#E54043FF", out color2);
                       
            color.a = 0.67578125f;

            _itemsBinding = Items.GetComponent<tk2dItemsBinding>();
            // Rows are rebuilt from scratch on each open, so a row's binding index equals its
            // position in orderedItems.
            _itemsBinding.Clear();

            // Five regular entries with the free one first; the list stays at five rows whether or
            // not an offer is swapped in.
            var orderedItems = items.Where(data => !data.isSpecial).ToList();
            if (StateHolder.Instance.Offer != null)
            {
                orderedItems.RemoveAt(3);
                // RemoveAt runs first, so Count is 4 here and the index is Offer.number + 5:
                // number 0 gives items[5] ($1.99 offer) and 2 gives items[7]. The offer always
                // replaces slot 3.
                orderedItems.Insert(3, items[StateHolder.Instance.Offer.number + orderedItems.Count + 1]);
            }
            
            for (var i = 0; i < orderedItems.Count; i++)
            {
                var item = orderedItems[i];
                // Copied on each iteration because a for loop's variable is shared, and the Click
                // lambda would otherwise see the final value of i.
                var number = i;
                var isFree = string.IsNullOrEmpty(item.skuId);
                string dummyPrice = item.dummyPrice;
                // In the editor the hard-coded price is shown; on device, StateHolder's price text
                // for the SKU replaces it.
                if (!Application.isEditor && !isFree)
                {
                    dummyPrice = StateHolder.Instance.GetProductPriceText(item.skuId);
                }

                // A paid row is always available, while the free row is available only when
                // save.IsFreeAvailable() allows it.
                var viewItem = new ShopViewItem
                {
                    Color = item.isSpecial ? color2 : color,
                    Sprite = !string.IsNullOrEmpty(item.sprite) ? item.sprite : "IconMagnifyingGlass2",
                    ButtonText = isFree ? StateHolder.GetTranslation("free") : dummyPrice,
                    IsAvailable = !isFree || save.IsFreeAvailable(),
                    Hints = "" + item.values[0],
                    Coins = "+" + item.values[1],
                    Click = () => OnClickOnItem(number, item, isFree),
                    IsSpecialOffer = item.isSpecial,
                    ButtonSprite = isFree ? "BasicButtonYellow" : "BasicButtonGreen",
                    IsShining = i==4 || i == 5
                };

                // Appending at the end keeps the binding index equal to i, so the
                // ItemBindings[number] lookups below reach this row.
                _itemsBinding.InsertItem(_itemsBinding.ItemBindings.Count, viewItem);
                // The free row's icon is drawn at double scale, and its timer text becomes the
                // countdown that Update drives.
                if (isFree)
                {
                    var binding = _itemsBinding.ItemBindings[number];
                    binding.GameObject.transform.Find("Sprite").GetComponent<tk2dBaseSprite>().scale = new Vector3(2,2,1);

                    _freeTimerTextMesh = binding.GameObject.transform.Find("TimerText").GetComponent<tk2dTextMesh>();
                }

                // Only the swapped-in offer row is special, so this mesh exists only while
                // StateHolder has an Offer; Update relies on that before it calls Offer.EndsIn.
                if (item.isSpecial)
                {
                    var binding = _itemsBinding.ItemBindings[number];
                    _specialOfferTimerTextMesh =
                        binding.GameObject.transform.Find("SpecOffer/TimerText").GetComponent<tk2dTextMesh>();
                }
            }

            var stateHolder = StateHolder.Instance;
            // Notifications map a key to a read flag. Unread free and offer notices bounce their
            // rows, and this has to run after the rows exist because both calls index
            // ItemBindings.
            foreach (var pair in stateHolder.Notifications.Where(pair => !pair.Value))
            {
                if (pair.Key.Equals("free"))
                {
                    EnableFree();
                }
                if (pair.Key.Equals("offer"))
                {
                    EnableSpecial();
                }
            }

            //mark as read
            var keys = stateHolder.Notifications.Keys.ToList();
            // The keys are copied first so the dictionary is not changed while its own key
            // collection is being enumerated.
            foreach (var key in keys)
            {
                stateHolder.Notifications[key] = true;
            }

            // The open animation is built after a 0.1 s delay, and base.Open runs only when that
            // animation completes.
            DOTween.Sequence().SetDelay(0.1f).AppendCallback(() =>
            {
                _openAnimationSequence = MakeOpenAnimationSequence();
            });
        }

        /// <summary>
        /// Assumes row 0 is the free entry. Clearing the timer mesh stops Update from writing the
        /// countdown over the enabled button and from calling this again.
        /// </summary>
        public void EnableFree()
        {
            _freeTimerTextMesh = null;
            var freeBinding = _itemsBinding.ItemBindings[0];
            var freeItem = freeBinding.Item as ShopViewItem;
            freeItem.IsAvailable = true;
            freeBinding.SetItem(freeItem);
            ShakeScaleBounce(freeBinding.GameObject.transform.Find("Button"));
        }

        /// <summary>
        /// Row 3 is the slot where Open places an active offer; this call only bounces its label.
        /// </summary>
        public void EnableSpecial()
        {
            var specBinding = _itemsBinding.ItemBindings[3];
            ShakeScaleBounce(specBinding.GameObject.transform.Find("SpecOffer/Text"));
        }

        /// <summary>
        /// Records the claim time that Update adds four hours to, disables the row, and restarts
        /// the countdown on its timer text.
        /// </summary>
        private void ConsumeFree(ShopViewItem viewItem, tk2dItemBinding binding)
        {
            save.lastFreeDate = DateTime.UtcNow;
            viewItem.IsAvailable = false;
            _freeTimerTextMesh = binding.GameObject.transform.Find("TimerText").GetComponent<tk2dTextMesh>();
            binding.SetItem(viewItem);
            Analytics.GATracker.Instance.LogEvent("In-Game Store", "Purchase", "FreeHint");
        }

        /// <summary>
        /// A free row is claimed and then granted at once with its null SKU. A paid row is granted
        /// directly in the editor; on device, this method only sends a purchase request.
        /// </summary>
        private void OnClickOnItem(int number, ShopViewItemData item, bool isFree = false)
        {
            var itemBinding = _itemsBinding.ItemBindings[number];
            var viewItem = itemBinding.Item as ShopViewItem;
            if (isFree)
            {
                ConsumeFree(viewItem, itemBinding);
                OnPurchaseDone(item.skuId);
            }

            if (Application.isEditor && !isFree)
            {
                OnPurchaseDone(item.skuId);
                return;
            }

            if (!isFree)
            {
                StateHolder.Instance.PurchaseProduct(item.skuId);
            }
        }

        /// <summary>
        /// An empty SKU resolves to the free entry. An offer always maps to row 3, and any other
        /// entry maps to the row at its catalogue index. Example: items[2] bought with 80 coins and
        /// 5 hints rolls the counters to 330 and 70 and adds 250 coins and 65 hints to the save.
        /// </summary>
        public void OnPurchaseDone(string skuId)
        {
            var itemData = string.IsNullOrEmpty(skuId) ? items[0] : items.Find(data => skuId.Equals(data.skuId));
            var itemBinding = _itemsBinding.ItemBindings[itemData.isSpecial ? 3 : items.IndexOf(itemData)];
            var coinsChange = itemData.values[1];
            // RunNumbers takes the value before the grant, so it has to be called before
            // save.coins is increased.
            RunNumbers(save.coins,save.coins + coinsChange, binding.GameObject<object>(()=>ShopView.Coins).GetComponent<tk2dTextMesh>());
            save.coins += coinsChange;
            
            var hintsChange = itemData.values[0];
            RunNumbers(save.hints,save.hints + hintsChange, binding.GameObject<object>(()=>ShopView.Hints).GetComponent<tk2dTextMesh>());
            save.AddHints(hintsChange);
            // Only paid grants count as purchases and, in the M3 scene, as conversions for the
            // current puzzle.
            if (!string.IsNullOrEmpty(skuId))
            {
                save.purchases++;
                SimpleSingleton<AdMob>.Instance.HideBanner();
                if ("M3Scene".Equals(SceneManager.GetActiveScene().name))
                {
                    save.IncIAPConversions(save.currentM3Puzzle);
                }
            }

            // The save is written before the emit animations, so the new totals are already stored
            // when their callbacks run.
            StateHolder.Instance.SaveGame();
            AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(itemBinding, "Coins", coinsChange, false, () => { });
            // Only the hints emission's callback refreshes the board counter and honours
            // closeWhenDone; the coins emission's callback does nothing.
            AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(itemBinding, "Hints", itemData.values[0], true,
                () =>
                {
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText();
                    if (_closeWhenDone)
                    {
                        Close();
                    }
                });
        }

        /// <summary>
        /// Tweens an int through a captured local and writes every step into the text mesh; by
        /// default it waits 1 s and then runs for 1 s. Example: going from 100 to 175 passes
        /// through intermediate values and ends showing 175.
        /// </summary>
        public static void RunNumbers(int startValue, int endValue, tk2dTextMesh textMesh, float delay = 1f,
            float duration = 1f)
        {
            int prevValue = startValue;
            DOTween.To(() => prevValue, value =>
            {
                prevValue = value;
                textMesh.text = prevValue.ToString();
            }, endValue, duration).SetDelay(delay);
        }

        /// <summary>
        /// Bindings are released before the exit animation. base.Close runs only when that
        /// animation completes, and the returned Sequence lets callers chain onto it.
        /// </summary>
        public Sequence Close()
        {
            UnbindAll();

            if (_showAdsWhenClose)
            {
                SimpleSingleton<AdMob>.Instance.ShowBanner();
            }

            _shopViewBehaviour.UpdateResourcesOnClose();

            // Clears the shine flag on row 4, the row that Open marked as shining.
            var freeItemBinding = _itemsBinding.ItemBindings[4];
            freeItemBinding.Bindings.SetAll("IsShining", false);

            return MakeCloseAnimationSequence();
        }

        /// <summary>
        /// Kills any pending open tween first so the two animations do not drive the same
        /// transforms together.
        /// </summary>
        private Sequence MakeCloseAnimationSequence()
        {
            if (_openAnimationSequence != null)
            {
                _openAnimationSequence.Kill();
            }
            
            var windowTransform = gameObject.transform.Find("Window");
            return Constants.ShowCloseAnimation(new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle(){Transform = transform.Find("Resources"), Y = -300},
                new FadeInAnimationBundle(){Transform = windowTransform},
                new FadeInAnimationBundle(){Transform = transform.Find("Bg"), KeepSpriteValues = true},
                new ScaleAnimationBundle(){Transform = windowTransform, Scale = 0.8f},
            }, () => { base.Close(); }, 0.45f);
        }

        private Sequence MakeOpenAnimationSequence()
        {
            var windowTransform = gameObject.transform.Find("Window");
            var resources = gameObject.transform.Find("Resources");
            // Resets the resources panel's local y before the tween so that every open starts from
            // the same position.
            resources.SetLocalY(-143);
            return ShowOpenAnimation(new List<AnimationBundle>()
            {
                new ScaleAnimationBundle() {Transform = windowTransform, Scale = 0.8f, IsBackward = true},
                new YOffsetAnimationBundle() {Transform = transform.Find("Resources"), Y = -300, IsBackward = true},
                new FadeInAnimationBundle() {Transform = windowTransform, KeepSpriteValues = true, IsBackward = true},
                new FadeInAnimationBundle()
                {
                    Transform = transform.Find("Bg"),
                    KeepSpriteValues = true,
                    IsBackward = true
                }
            }, () => { base.Open(); }, 0.45f);
        }

        void Update()
        {
            // The countdowns advance only while the shop object is active.
            if(gameObject.activeSelf){
                if (_specialOfferTimerTextMesh != null && _specialOfferTimerTextMesh.isActiveAndEnabled)
                {
                    int offerEndsIn = StateHolder.Instance.Offer.EndsIn();
                    if (offerEndsIn > 0)
                    {
                        _specialOfferTimerTextMesh.text =
                            StateHolder.GetTranslation("offer_ends_in") + " " + Utils.TimeFormat.Format(offerEndsIn);
                    }
                }
                
                // A free claim recharges four hours after lastFreeDate, in UTC. Example: claimed
                // at 10:00, at 13:30 timeLeft is 1800 s; from 14:00 the row is enabled once and
                // the mesh is dropped.
                DateTime date = StateHolder.Instance.Save.lastFreeDate.AddHours(4);
                var timeLeft = (date - DateTime.UtcNow).TotalSeconds;
                if (_freeTimerTextMesh != null && _freeTimerTextMesh.isActiveAndEnabled)
                {
                    if (timeLeft > 0)
                    {
                        _freeTimerTextMesh.text = StateHolder.GetTranslation("next_in") + " " + Utils.TimeFormat.Format((int)timeLeft);
                    }

                    if (timeLeft <= 0)
                    {
                        _freeTimerTextMesh = null;
                        Views.Get<ShopViewHandler>().EnableFree();
                    }
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no entry matches, and a null productId
        /// throws NullReferenceException. The free entry can never match because its skuId is null.
        /// </summary>
        public ShopViewItemData GetItemByProductId(string productId)
        {
            return items.First(data => productId.Equals(data.skuId));
        }

        public void EnableRemoveAdsNote()
        {
            RemoveAllAdsNote.SetActive(true);
        }
    }

    public class LevelsShopViewBehaviour : IShopViewBehaviour
    {
        /// <summary>
        /// Level scenes refresh the shared resources view when the shop closes.
        /// </summary>
        public void UpdateResourcesOnClose()
        {
            Constants.UpdateResourcesView();
        }
    }
}
