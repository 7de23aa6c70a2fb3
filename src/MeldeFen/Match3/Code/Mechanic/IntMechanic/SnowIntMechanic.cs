/*
 * Keeps a token's snow level and how it looks. Editor toggling cycles the level, and each pop
 * takes off one layer with a crack sound and a debris effect. Every change refreshes this token's
 * snow borders and those of snowy tokens around it. The constructor subscribes UpdateVisual to the
 * token's VisualPositionChangedEvent so borders follow moves, and Clear must remove that
 * subscription. The view swaps a single pooled "snow" part whose prefab is chosen by the level.
 */
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Borders;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using MeldeFen.Match3.Token;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public sealed class SnowIntMechanic : AbstractTokenIntMechanic
    {
        private readonly SnowBordersHandler _snowBordersHandler;
        
        /// <summary>
        /// The border handler is made per token. Because the constructor subscribes to the token's
        /// event, every instance must go through Clear, or the token keeps calling into it.
        /// </summary>
        public SnowIntMechanic(AbstractToken token) : base(token)
        {
            _snowBordersHandler = new SnowBordersHandler(token);
            token.VisualPositionChangedEvent += UpdateVisual;
        }


        public override string MechanicKey => "Snow";

        protected override void UpdateMechanicView()
        {
            UpdateSnowView();
        }

        public override void Clear()
        {
            base.Clear();
            // Borders are refreshed after base.Clear, so the handler sees what base.Clear left,
            // and only then is the position handler detached.
            UpdateSnowBorders();
            Token.VisualPositionChangedEvent -= UpdateVisual;
        }

        public override void Toggle()
        {
            // Cycles 0→1→2→3→0. A SnowToken must keep at least one layer, so its wrap skips 0: for
            // IntValue 3, next becomes 0 and is clamped to 1.
            var next = (IntValue + 1) % 4;
            IntValue = IsSnowToken ? UnityEngine.Mathf.Clamp(next, 1, int.MaxValue) : next;
            Singleton<M3Core>.Instance.UIController.OnChange();
        }

        private bool IsSnowToken
        {
			get
          {
              return Token is SnowToken;
          }
        }

        public override bool OnPop()
        {
	        // With no snow, returns true at once, with no sound, hit or border work.
	        if (IntValue <= 0)
	        {
		        return true;
	        }

	        Singleton<M3Core>.Instance.SoundController.Play(AbstractMechanicNode<SnowMechanicNode>.Instance.SnowCrack);
            Hit();
            Token.ShowDebrisTween(AbstractMechanicNode<SnowMechanicNode>.Instance.DebrisSnow);

            // Neighbours are refreshed with force, so they still update when this hit took the
            // level to 0, a case the unforced path skips.
            UpdateSnowBorders();
            UpdateSnowBordersAround(true);
            // True only if IntValue is 0 after the hit.
            return IntValue == 0;
        }

        public override int ContainerLevel()
        {
            return _intValue;
        }

        private void UpdateSnowBordersAround(bool force = false)
        {
            UpdateSnowBordersAround(Token.Point,force);
        }

        private void UpdateSnowBordersAround(RectPoint p, bool force = false)
        {
            // Unforced calls do nothing once this token has no snow. OnPop forces the call so
            // neighbours still see the last layer go.
            if (!force && IntValue == 0) return;

            var core = Singleton<M3Core>.Instance;
            var directions = AbstractToken.directions;
            // For each i, looks up the token one step along directions[i] and the token one
            // further step along directions[(i+1)%4]. A missing point leaves t or d null, which
            // UpdateSnowBordersOf ignores.
            for (var i = 0; i < 4; i++)
            {
                core.tokens.TryGetValue(p+directions[i], out var t);
                core.tokens.TryGetValue(p + directions[i] + directions[(i + 1) % 4], out var d);

                UpdateSnowBordersOf(t);
                UpdateSnowBordersOf(d);
            }
        }

        private static void UpdateSnowBordersOf(AbstractToken t)
        {
            // Skips absent tokens, tokens without snow and tokens still moving.
            if (t == null || t[MECH.Snow] <= 0 || t.IsMoving) return;

            t.GetMechanic<SnowIntMechanic>(MECH.Snow).UpdateSnowBorders();
        }

        private void UpdateSnowBorders()
        {
            _snowBordersHandler.UpdateBorders();
        }

        /// <summary>
        /// Handles the token's VisualPositionChangedEvent. The flags choose a self refresh and/or a
        /// neighbour refresh. When points is given, the neighbours of its first point are refreshed
        /// unforced, so nothing happens there once this token has no snow.
        /// </summary>
        private void UpdateVisual(bool isUpdateSelf, bool isUpdateAround, RectPoint[] points)
        {
            if (isUpdateSelf)
            {
                UpdateSnowBorders();
            }

            if (isUpdateAround)
            {
                UpdateSnowBordersAround();
            }

            if (points != null)
            {
                UpdateSnowBordersAround(points[0]);
            }
        }

        public void UpdateSnowView()
        {
            // A SnowToken without a blackie uses the Snows prefabs at almost zero depth. Any other
            // token, or a SnowToken with a blackie, uses SnowsBanks at z -0.3.
            if (IsEmptySnow)
            {
                UpdateSnowPart(AbstractMechanicNode<SnowMechanicNode>.Instance.Snows, -0.0003f);
            }
            else
            {
                UpdateSnowPart(AbstractMechanicNode<SnowMechanicNode>.Instance.SnowsBanks, 
                    -0.3f);
            }
        }

        private bool IsEmptySnow
        {
            get
            {
                var snowToken =   Token as SnowToken;
                return snowToken != null  && !snowToken.HasBlackie;
            }
        }


        private void UpdateSnowPart(UnityEngine.Transform[] prefabs, float z)
        {
	        var t = Token;
	        var parts = t.parts;
            var pool = Singleton<M3Core>.Instance.Pool;

            //Removing Snow objects
            if (parts.ContainsKey("snow"))
            {
                pool.Despawn(parts["snow"]);
                parts.Remove("snow");
            }


            // The old part is always dropped first, so a level change swaps the prefab. Prefabs
            // are indexed by level minus one: level 2 spawns prefabs[1], and level 0 leaves no
            // part.
            if (t[MECH.Snow] > 0 && !parts.ContainsKey("snow"))
            {
                var snow = pool.Spawn(prefabs[t[MECH.Snow] - 1]);
                snow.parent = t.transform;
                snow.ResetScale();
                snow.localPosition = new UnityEngine.Vector3(0,0,z);
                parts.Add("snow", snow);
            }
        }
    }
}
