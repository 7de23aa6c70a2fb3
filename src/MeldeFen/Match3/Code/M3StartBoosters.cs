/*
 * Places bonus tokens on the board: the names given to the constructor pick which token prefabs
 * are added. Each bonus replaces a randomly chosen board token, flies into that cell along a
 * balloon path while scaling, and then plays its sound. The replaced token stays visible until the
 * flight ends and then goes back to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code
{
    public class M3StartBoosters
    {
        private readonly List<string> _boosters = new List<string>();

        public M3StartBoosters(IEnumerable<string> boosters)
        {
            _boosters.AddRange(boosters);
        }


        public void AddBoosters()
        {
            var rainbowSound = ClassicM3MechanicNode.Instance.AddRainbowSound;
            var startBoosterAppear = CellMechanicNode.Instance.StartBoosterAppear;

            // Each booster name is checked once, however often it appears; Bombs adds two
            // BombMatch5 tokens, and RainbowBomb adds a rainbow token and a BombMatch6.
            if (_boosters.Contains("Rainbow"))
            {
                AddBooster("RainbowToken", rainbowSound, false);
            }
            if (_boosters.Contains("Bombs"))
            {
                AddBooster("BombMatch5", startBoosterAppear, false);
                AddBooster("BombMatch5", startBoosterAppear, false);
            }
            if (_boosters.Contains("RainbowBomb"))
            {
                AddBooster("RainbowToken", rainbowSound, false);
                AddBooster("BombMatch6", startBoosterAppear, false);
            }
        }
        /// <summary>
        /// Only Bomb5 and Bomb6 are mapped; any other key passes a null token name.
        /// </summary>
        public void AddBooster(string key)
        {
            AddBooster(
                key.Equals("Bomb5") ? "BombMatch5" :
                key.Equals("Bomb6") ? "BombMatch6" : null,
                CellMechanicNode.Instance.StartBoosterAppear,
                false);
        }

        public void AddBoosterByName(string tokenName)
        {
            AddBooster(tokenName, CellMechanicNode.Instance.StartBoosterAppear, false);
        }

        /// <summary>
        /// Each call removes the token at a random cell from GetTokensForBonusPosition from the
        /// model and puts the bonus at its point at once, before any animation.
        /// </summary>
        public static void AddBooster(
            string tokenName, AudioClip audioClip,
            bool mustHaveInteractiveNeighbours = true)
        {
            var core = Singleton<M3Core>.Instance;
            var possibleTokenPositions = core.GetTokensForBonusPosition(mustHaveInteractiveNeighbours);
            // UnityEngine's integer Random.Range excludes its upper bound, so any index of the
            // list can come out.
            var token = possibleTokenPositions[Random.Range(0, possibleTokenPositions.Count)];
            core.RemoveTokenFromModel(token.Point);

            var bonus = core.AddByPoint(token.Point, Singleton<Assets.MeldeFen.Match3.M3Prefabs>.Instance.GetTokenByName(tokenName));
            var bomb = bonus as AbstractBomb;
            if (bomb != null)
            {
                bomb.StopTweens();
            }
            var tr = bonus.transform;
            // The cell's world position is kept as the flight target before the bonus is moved
            // away to its start height.
            var toPosition = tr.position;
            var localPosition = tr.localPosition;
            localPosition.y = -1160;
            tr.localPosition = localPosition;

            var seq = DOTween.Sequence();
            var tweenBalloonFly = tr
                .DOBalloonPath(toPosition)
                .OnComplete(() =>
                {
                    // On landing, a bomb has Clear called on it, and any other bonus is queued for
                    // a pop attempt.
                    core.SoundController.Play(audioClip);
                    tr.ResetLocalRotation();
                    tr.ResetScale();
                    if (bomb != null)
                    {
                        bomb.Clear();
                    }
                    else
                    {
                        core.GoingToPopAttempt.Add(bonus);
                    }
                }).OnKill(() =>
                {
                    // When the flight tween is killed, the bonus takes the replaced token's depth
                    // and that token is despawned to the pool.
                    tr.SetZ(token.transform.localPosition.z);
                    core.Pool.Despawn(token.transform);
                });
            // The scale tween is joined to the flight so both run together.
            var tweenBalloonScale = BugsJarToken.GetScaleSeq(bonus.sprite, tweenBalloonFly);
            seq.Append(tweenBalloonFly);
            seq.Join(tweenBalloonScale);
        }
    }

}
