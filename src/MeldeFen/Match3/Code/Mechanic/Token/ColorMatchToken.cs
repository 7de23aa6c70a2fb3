/*
 * A flower token with four petal colours drawn from the first Core.colors colours. A neighbour's
 * pop neutralises every petal of that neighbour's colour, while a bomb-hosted pop neutralises one
 * petal per pop. It leaves the board only when three petals are neutral and the last one matches
 * the popping neighbour, or the host is a bomb; it then flies to the goal counter and counts one
 * toward ColorMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class ColorMatchToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget
    {
        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.ColorMatch; }
        }

        private AbstractToken _token;

        private TokenColor[] _colors;
        public tk2dSprite[] Sprites;

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        /// <summary>
        /// Sprites and _colors must have the same length; TokenColor.All marks a neutral petal.
        /// </summary>
        private void UpdateSprites()
        {
            for (int i = 0; i < Sprites.Length; i++)
            {
                var sprite = Sprites[i];
                var color = _colors[i];
                if (color == TokenColor.All)
                {
                    sprite.SetSprite("PetalNeutral");
                    continue;
                }
                sprite.SetSprite("Petal_" + color);
            }
            this.sprite = Sprites[0];
        }

        /// <summary>
        /// A token that is not free ignores neighbours; otherwise it remembers the neighbour for
        /// OnPop and joins the pop set.
        /// </summary>
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (!IsFree)
            {
                return;
            }
            _token = token;
            set.Add(this);
        }

        /// <summary>
        /// After the neighbour path _token is cleared, so a later bomb pop takes the second path,
        /// which neutralises only the first coloured petal and stops.
        /// </summary>
        protected override void OnPop()
        {
            if (_token != null)
            {
                for (int i = 0; i < _colors.Length; i++)
                {
                    var color = _colors[i];
                    if (color != _token.Color)
                    {
                        continue;
                    }
                    _colors[i] = TokenColor.All;
                    UpdateSprites();
                }
                _token = null;
                return;
            }
            if (!popContext.IsHostBomb())
            {
                return;
            }

            for (int i = 0; i < _colors.Length; i++)
            {
                var color = _colors [i];
                if (color == TokenColor.All)
                {
                    continue;
                }
                _colors[i] = TokenColor.All;
                UpdateSprites();
                break;
            }
        }

        protected override void PlayPopTween(bool isCreatesBomb, Transform tr, float baseDuration,
                                             PuzzleTargetInst collectableTarget)
        {
            Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);
            Core.RemoveTokenFromModel(Point);
            Core.SoundController.Play(AbstractMechanicNode<CellMechanicNode>.Instance.SavedEvdeRoound, 1);
            sprite.transform.SetLocalRotationZ(-70);
            FlightTweens.DOSimpleBezierPath(tr, Core.GetFlightTarget(PuzzleTargetType, TokenColor.All), true, 1.5f).OnComplete(
                    () => { sprite.transform.SetLocalRotationZ(0); Core.Pool.Despawn(tr); });
        }

        public override bool CanBeRemovedByThisPop
        {
            get { return IsAlmostFilled; }
        }

        private bool IsAlmostFilled
        {
            get
            {
            // Example: petals All, All, Red, All with a Red neighbour give true; two coloured
            // petals give false even under a bomb.
            var neutralCount = _colors.Count(color => color == TokenColor.All);
            if (neutralCount != 3)
            {
                return false;
            }
            return _token != null && _colors.First(color => color != TokenColor.All) == _token.Color ||
                   popContext.IsHostBomb();
            }
        }

        public override void Clear()
        {
            base.Clear();
            // With fewer than four colours the error is logged and _colors keeps its previous
            // value.
            if (Core.colors < 4)
            {
                Debug.LogError("The number of colors is less than 4!");
                return;
            }

            // Shuffling before Take gives four distinct random colours, and the second shuffle
            // randomises their petal order.
            var allColors = AbstractColorToken.ColorList.Take(Core.colors).ToArray();

            allColors.Shuffle();
            _colors = allColors.Take(4).ToArray();
            _colors.Shuffle();


            UpdateSprites();
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }
    }
}
