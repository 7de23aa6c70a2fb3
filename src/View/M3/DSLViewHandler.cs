/*
 * Runs the daily reward screen: nine chests laid out in a 3x3 grid, each hiding a copy of one
 * product from List in shuffled order. Picking takes two clicks. The first click on any chest
 * stamps the claim time into the save, opens that chest and lowers the back button; a second click
 * on the same chest grants its product and fades the other chests away. Close refuses to run
 * between those two clicks, so an opened reward cannot be left, and closing returns to the start
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Utils;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using State;
using UnityEngine;
using View.M3.DLS;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Random = UnityEngine.Random;

namespace View.M3
{
    public class M3DSLView
    {
        public static object IsVisible;
        public static object Back;
    }

    public class M3DSLViewHandler : MyViewHandler<M3DSLViewHandler>
    {
        /// <summary>
        /// Side is the spacing of grid cells in units; ButtonDown and ButtonUp are the back
        /// button's lowered and raised local Y positions.
        /// </summary>
        private const int Side = 300;
        private const int ButtonDown = -268;
        private const int ButtonUp = 132;

        public Transform Pivot;

        public DLSChest Chest;
        public tk2dTextMesh TextMesh;
        public GameObject BackButton;
        public AudioClip OpenChest;

        /// <summary>
        /// _choosed is the chest opened by the first click, and _done turns true once its reward
        /// has been collected; Open resets both.
        /// </summary>
        private DLSChest _choosed;
        private bool _done;

        public List<DLSProduct> List = new List<DLSProduct>();

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3DSLView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            Close();

            return true;
        }

        public override int ZOrder
        {
            get { return 1; }
        }

        public override void Open()
        {
            BackButton.transform.SetLocalY(ButtonDown);

            base.Open();
            Views.Get<M3StartViewHandler>().Close();

            _choosed = null;
            _done = false;

            Pivot.DestroyChildren();

            TextMesh.text = StateHolder.GetTranslation("choose_a_box");

            binding.SetOnClick(() => M3DSLView.Back, () => OnBackButton());

            BackButton.transform.DOLocalMoveY(ButtonUp, 1);

            // The grid is centred on the screen rectangle with cells Side units square; cells
            // keeps each spawned chest so the reward animation can fade all the others.
            RectGrid<DLSChest> cells = RectGrid<DLSChest>.Rectangle(3, 3);

            IMap3D<RectPoint> map = new RectMap(new Vector2(Side, Side))
                .WithWindow(GeometryUtils.ScreenRect)
                .AlignMiddleCenter(cells)
                .To3DXY();

            // Shuffles a copy so List keeps its order; List must hold at least nine entries, one
            // per cell.
            List<DLSProduct> list = new List<DLSProduct>(List);
            list.Shuffle();

            int listCount = 0;

            foreach (RectPoint p in cells)
            {
                DLSChest chest = UnityEngine.Object.Instantiate(Chest);
                Vector3 position = map[p];
                chest.transform.parent = Pivot;
                chest.transform.localPosition = new Vector3(position.x, position.y, 0);
                chest.name = p.X + "," + p.Y;

                DLSProduct product = UnityEngine.Object.Instantiate(list[listCount++]);
                product.transform.parent = chest.transform;
                product.transform.ResetLocalPosition();
                product.transform.SetLocalZ(1);

                

                cells[p] = chest;

                tk2dUIItem childItem = chest.GetComponentInChildren<tk2dUIItem>();
                childItem.OnClick += () =>
                {
                    // Once a chest is chosen, only a click on that same chest does anything, and
                    // only once; clicks on the other chests are ignored.
                    if (_choosed != null)
                    {
                        if (chest == _choosed && !_done)
                        {
                            _done = true;
                            TextMesh.text = string.Empty;

                            Sequence sequence = DOTween.Sequence();

                            product.Aquire();

                            sequence.Append(
                                product.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 1f)
                            ).Join(
                                Constants.DOFadeTransform(product.transform, 0, 1, 0)
                            ).Join(
                                chest.Shadow.DOFade(0, 1f)
                            );


                            // The other chests' fades are joined at this interval, so they start
                            // once the chosen chest's one-second animation has ended.
                            sequence.AppendInterval(0.1f);
                            foreach (RectPoint cell in cells)
                            {
                                var otherChest = cells[cell];
                                if (otherChest != chest)
                                {
                                    sequence.Join(
                                        otherChest.Sprite.DOFade(0, 1f)
                                    );
                                }
                            }

                            sequence.OnComplete(
                                () => BackButton.transform.DOLocalMoveY(ButtonUp, 1f)
                            );
                        }
                        return;
                    }

                    // The claim time is saved on the first click, before the reward is taken.
                    save.lastDLSDate = DateTime.UtcNow;
                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                    AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();
                    
                    
                    AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(OpenChest, 1);
                    chest.Sprite.DOFade(0, 1f);
                    _choosed = chest;


                    TextMesh.text = StateHolder.GetTranslation("collect_your_reward");

                    BackButton.transform.DOLocalMoveY(ButtonDown, 1);
                };
            }
        }

        public override void Close()
        {
            // Keeps the screen open while a chest is opened but its reward not yet collected.
            if (_choosed && !_done)
            {
                return;
            }

            base.Close();
            Views.Get<M3StartViewHandler>().Open();
        }
    }
}
