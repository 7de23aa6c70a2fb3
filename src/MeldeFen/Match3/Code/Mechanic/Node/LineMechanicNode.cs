/*
 * Runs the line mode. It pools the line bombs, converter, selection and plasma visuals, scrolls
 * the plasma texture every frame, and listens to core events while enabled. Each popped colour
 * token turns its attack into Points, deals the same damage to the enemy through LineControl, and
 * adds one step to the bonus bar of the hero with that colour. Editing the Points mechanic
 * creates, updates or removes the Points target and opens a dialog for typing a new amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Json;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{


    public class LineMechanicNode : MechanicNode<LineMechanicNode>
    {
        [PoolIt(Preload = 20)] public Transform Plasma;
        public Material PlasmaMaterial;

        [PoolIt] public AbstractLineBombToken HorLineBombToken;
        [PoolIt] public AbstractLineBombToken VertLineBombToken;
        [PoolIt] public AbstractLineBombToken XLineBombToken;
        [PoolIt] public AbstractLineBombToken CrossLineBombToken;
        [PoolIt] public AbstractLineBombToken AreaLineBombToken;

        [PoolIt] public Token.LineConverterToken LineConverterToken;

        [PoolIt(Preload = 20)] public Transform Selection;

        [PoolIt] public AbstractToken BigBombToken;
        [PoolIt] public AbstractToken CoinsBarrelToken;
        [PoolIt] public AbstractToken CrystalTreasureToken;

        public ColorBonusesBundle ColorBonuses = new ColorBonusesBundle();

        public AudioClip Whoosh;

        public List<HeroController> Heroes;
        public List<EnemyController> Enemies;
        public HeroController EmptyHeroController;

        public GameObject EnemyTargetIcon;
        public GameObject PointsTargetIcon;

        public AudioClip AddBonusSound;

        public class ColorBonusesBundle
        {
            private Dictionary<TokenColor, int> _values = new Dictionary<TokenColor, int>();

            /// <summary>
            /// Reading a colour that was never set returns 0, because TryGetValue leaves the out
            /// value at its default.
            /// </summary>
            public int this[TokenColor key]
            {
                get
                {
                    int value;
                    _values.TryGetValue(key, out value);
                    return value;
                }
                set { _values[key] = value; }
            }
        }


        /// <summary>
        /// The strings are the names of this class's HorLineBombToken, VertLineBombToken and
        /// LineConverterToken fields.
        /// </summary>
        private readonly Dictionary<TokenColor, string> _bombsByColor = new Dictionary<TokenColor, string>
        {
            {TokenColor.Blue, "LineConverterToken"},
            {TokenColor.Green, "LineConverterToken"},
            {TokenColor.Yellow, "HorLineBombToken"},
            {TokenColor.Purple, "VertLineBombToken"},
            {TokenColor.Red, "HorLineBombToken"}
        };

        public EnemyController GetEnemyPrefabByName(string enemyName)
        {
            // Matches the runtime type name exactly and returns null when no listed enemy has that
            // name.
            return Enemies.FirstOrDefault(ec => ec.GetType().Name.Equals(enemyName));
            
        }


        private void Update()
        {
            UpdatePlasmaOffset();
        }

        private void UpdatePlasmaOffset()
        {
            var offset = PlasmaMaterial.mainTextureOffset;
            // Scrolls 0.5 units per second and wraps with %1, so 0.95 plus a 0.1 step becomes
            // 0.05. The change is made on the material, so every renderer that uses it scrolls
            // together.
            offset.y = (offset.y + Time.deltaTime*0.5f)%1;
            PlasmaMaterial.mainTextureOffset = offset;
        }


        private void OnEnable()
        {
            // Each subscription is removed again in OnDisable; if the two lists go out of step, a
            // disabled node keeps reacting to core events.
            Singleton<M3Core>.Instance.MechanicChangedEvent += OnChange;
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent += OnColorTokenPopped;
            Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveComplete;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.MechanicChangedEvent -= OnChange;
            Singleton<M3Core>.Instance.ColorTokenPoppedEvent -= OnColorTokenPopped;
            Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveComplete;
        }

        private void OnMoveComplete(string source)
        {
        }


        private void OnColorTokenPopped(AbstractToken token)
        {
            // Attack times multiplier is truncated: atk 3 with multiplier 1.5 gives 4, and a pop
            // that has a host doubles it to 8.
            var atk = (int) (token.PopContext.atk*token.PopContext.multiplier);
            if (token.PopContext.host != null)
            {
                Debug.Log("HERE: " + token.Point + " host: " + token.PopContext.host);
                atk = 2* atk;
            }
            var core = Singleton<M3Core>.Instance;
            // The same amount counts toward the Points target and is dealt as enemy damage.
            core.PuzzleValues.IncTarget(PuzzleTargetType.Points, TokenColor.All, atk);
            AbstractMonoView<LineControl>.Instance.DamageEnemy(atk);
            IncBonusProgress(token);
        }

        private void IncBonusProgress(AbstractToken token)
        {
            var heroColor = token.Color;
            var hero = AbstractMonoView<LineControl>.Instance.GetHeroByColor(heroColor);
            // The hero is looked up by the popped token's colour, and a hero without a bonus gets
            // no progress.
            if (hero.Bonus == null) return;

            hero.IncBonusPorgress();
        }

        public void OnChange(string key, Json.JsonMechanic mechanic)
        {
            // Only the Points mechanic is handled here; other keys are ignored.
            if (!key.Equals("Points"))
                return;
            var targets = Singleton<M3Core>.Instance.targets;

            var target = targets.FirstOrDefault(t => t.Type == PuzzleTargetType.Points);
            if (target != null)
            {
                target.amount = mechanic.Values["amount"];
            }
            else
            {
                target = PuzzleTargetInst.GetByType(PuzzleTargetType.Points);
                target.amount = mechanic.Values["amount"];
                targets.Add(target);
            }

            // An amount of zero or less removes the Points target, and the return further down
            // then skips the dialog.
            if (target.amount <= 0)
            {
                targets.Remove(target);
            }

            Singleton<M3Core>.Instance.SetTargetsText();
            Singleton<M3Core>.Instance.UIController.OnChange();


            if (target.amount <= 0) return;

            // The dialog opens filled with the current amount. On confirm, int.TryParse reads the
            // text, and non-numeric input leaves the amount as it was. The value is then written to
            // the mechanic and to the Points target before the UI refresh.
            Singleton<Mock.SimpleDialog>.Instance.Open(mechanic.Values["amount"].ToString(), () =>
            {

                int amount;
                if (!int.TryParse(Singleton<Mock.SimpleDialog>.Instance.TextInput.Text, out amount)) return;
                mechanic.Values["amount"] = amount;
                targets.First(t => t.Type == PuzzleTargetType.Points).amount = mechanic.Values["amount"];
                Singleton<M3Core>.Instance.SetTargetsText();
                Singleton<M3Core>.Instance.UIController.UpdateMechanicsView();
                Singleton<M3Core>.Instance.UIController.OnChange();
            });
        }
    }
}
