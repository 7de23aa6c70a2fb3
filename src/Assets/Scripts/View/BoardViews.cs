/*
 * Drives the board's sliding resource panel, with BoardResourcesView's static members serving as
 * binding keys. The handler is bound under the name "BoardResourcesView" and shows the panel by
 * tweening it in at a height the caller gives. It also sets a sprite and shows an amount read from
 * a stored getter. Close tweens the panel back out at that same height, while Reset and Clear snap
 * it and the hints block to fixed spots.
 */
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using DG.Tweening;
using Gamelogic.Extensions;
using Assets.Scripts.Utils;
using System;
using Assets.Scripts.Domain;
using Assets.MeldeFen.Common.Utils;
using State;
using Assets.Scripts.Input;
using Assets.Scripts.Grid;
using Assets.Scripts.Undo;
using UnityEngine;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View
{
    public class BoardResourcesView
    {
        public static object IsVisible;
        public static object Sprite;
        public static object Amount;
    }

    [BindingValue("BoardResourcesView")]
    public class BoardResourcesViewHandler : MyViewHandler<BoardResourcesViewHandler>
    {
        public Transform BoardResources;
        public tk2dCameraAnchor Anchor;
        public Transform CoinsTarget, M3CoinsTarget;
        public Transform Hints, HintsTarget;
        public tk2dTextMesh HintsText;

        public const int BoardResourcesBlockX = 80;
        /// <summary>
        /// Height given to the latest Open; Close reuses it so the panel leaves along the line it
        /// came in on.
        /// </summary>
        private int _y;
        
        /// <summary>
        /// Amount source kept so the parameterless UpdateAmountText can refresh the count later.
        /// </summary>
        private Func<int> _getAmountFunc;

        protected override Expression<Func<object>> propertyExpression
        {
            get
            {
				return () => BoardResourcesView.IsVisible;
            }
        }

        private void Start()
        {
            Anchor.AnchorCamera = Camera.main;
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            gameObject.SetActive(true);
            
            print("CREATED");
        }

        public override bool OnBackButton()
        {
            return false;
        }

        public override int ZOrder
        {
            get { return -1; }
        }

        public override void Open()
        {
            // Only the three-argument Open is usable; this one throws.
            throw new Exception("Empty Open");
        }

        public void Open(int y, string sprite, Func<int> getAmount)
        {
            base.Open();
            
            _y = y;

            _getAmountFunc = getAmount;

            // Finishing any running tween first makes the new move start from that tween's end
            // point rather than mid-flight.
            BoardResources.DOComplete();
            BoardResources.DOLocalMove(new Vector3(-300, _y, BoardResources.localPosition.z), 0.3f);

            binding.SetSprite(() => BoardResourcesView.Sprite, sprite);

            UpdateAmountText(_getAmountFunc);
        }

        public void ShowHints()
        {
            HintsText.text = "" + save.hints;

            Hints.DOComplete();
            Hints.DOLocalMoveX(-400 + 20, 0.3f);
        }

        public void UpdateAmountText()
        {
            // Does nothing until Open or the other overload has supplied a getter.
            if (_getAmountFunc == null)
            {
                return;
            }
            
            binding.SetText(()=>BoardResourcesView.Amount, _getAmountFunc().ToString());
        }

        public void UpdateAmountText(Func<int> getAmount)
        {
            _getAmountFunc = getAmount;
            
            // getAmount must not be null, since it is called at once.
            binding.SetText(()=>BoardResourcesView.Amount, _getAmountFunc().ToString());
        }

        /// <summary>
        /// Snaps the panel to x 80 at the given height (630 by default) and z -16, and resets the
        /// hints block's local position.
        /// </summary>
        public void Reset(float y = 720f - 90f)
        {
            BoardResources.localPosition = new Vector3(BoardResourcesBlockX, y, -16);
            
            Hints.ResetLocalPosition();
        }

        public override void Close()
        {
            Close(0);
        }
        
        public void Close(float delay)
        {
            BoardResources.DOLocalMove(new Vector3(BoardResourcesBlockX, _y, -16), 0.3f).SetDelay(delay);
        }

        public void CloseHints(float delay)
        {
            Hints.DOLocalMoveX(0, 0.3f).SetDelay(delay);
        }
        
        public void Clear()
        {
            // Completing with callbacks lets pending tweens finish and fire before the snap to
            // height 450, so none of them moves the panel afterwards.
            BoardResources.DOComplete(true);
            Hints.DOComplete(true);
            
            Reset(450);
        }
    }
}
