/*
 * Lists the three start-of-level boosters as bindable items and tracks which ones the player has
 * selected. Each item shows the owned count, or "+" when none are owned. Clicking an owned booster
 * toggles it in the selection, while clicking one with none opens the purchase view. Spend takes
 * one of each selected booster from the save, records its hint value against the level and saves.
 * Clear empties both the items and the selection.
 */
using System.Collections.Generic;
using Assets.Scripts.View;
using Assets.Scripts.View.Handler;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using Assets.MeldeFen.Match3;
using System.Linq;
using System;
using Assets.TK2DEasyBinding.Bindings;
using System.Linq.Expressions;
using Assets.Scripts;

namespace View.M3 {

    public class M3StartViewBoosters : MyWrappedItems<string>
    {
        readonly Expression<Func<object>> _pathExpression;
        /// <summary>
        /// The player's selected keys; being a set, each booster is spent at most once per Spend
        /// call.
        /// </summary>
        readonly HashSet<string> _checked = new HashSet<string>();

        /// <summary>
        /// Fixed list of booster keys handed to UpdateItems.
        /// </summary>
        static readonly List<string> BoostersPack = new List<string>()
        {
            "Bombs", 
            "Rainbow",
            "RainbowBomb",
        };

        public M3StartViewBoosters(Expression<Func<object>> pathExpression)
        {
            _pathExpression = pathExpression;
        }

        public void UpdateItems()
        {
            UpdateItems(BoostersPack);
        }

        public string[] Get() {
            MonoBehaviour.print("COUNT"+_checked.Count);
            // Returns a copy, so callers can't change the selection through the array.
            return _checked.ToArray();
        }

        public void Spend() {            
            var json = StateHolder.Instance.Save;
            var boosters = json.Boosters;

            foreach (var key in _checked) {
                // Takes one unit per selected key, never going below 0.
                boosters[key] = Mathf.Clamp(boosters[key]-1, 0, int.MaxValue);
                var boosterValue = Constants.BoosterValues[key];
                // Records the cost of one unit, Price / Amount rounded: Price 10 and Amount 3 give
                // 3.33, which rounds to 3. Math.Round sends halves to the even number, so 2.5
                // gives 2.
                json.IncSpentHints(Singleton<M3Core>.Instance.GetLevelNumber(),(int)Math.Round((float)boosterValue.Price /boosterValue.Amount));
                // Saves after each key rather than once after the loop.
                StateHolder.Instance.SaveGame();
            }
        }
        
        
        protected override Expression<Func<object>> PathExpression
        {
            get { return _pathExpression; }
        }

        protected override string GetTextByTarget(string key) {
            var count = GetValue(key);
            return count == 0 ? "+" : count.ToString();
        }

        static int GetValue(string key) {
            int count;
            // A missing key leaves count at 0.
            AbstractLazySingleton<StateHolder>.Instance.Save.Boosters.TryGetValue(key, out count);
            return count;
        }

        protected override GameObject GetGOByTarget(string key)
        {                                                                       
            return AbstractMechanicNode<CellMechanicNode>.Instance.GetBoosterByKey(key).gameObject;
        }

        protected override void SetPicture(tk2dItemBinding item, GameObject go)
        {
            M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 1f);            
        }

        protected override void OnClick(tk2dOnClickBinding binding, GameObject go, string key)
        {
            var count = GetValue(key);
            // With none owned, the purchase view opens instead, so a click never selects a key
            // whose count is 0.
            if (count <= 0) {
                Views.Get<M3BoosterPurchaseViewHandler>().Open(key);
            } else {
                if (_checked.Contains(key)) {
                    _checked.Remove(key);
                } else {                
                    _checked.Add(key);
                }
                // Redraws only this item so its checked state follows the set.
                UpdateItem(key);
            }
        }

        protected override bool IsChecked(string key) {
            return _checked.Contains(key);
        }

        public override void Clear()
        {
            base.Clear();
            // Emptying the selection too means a cleared list can't later spend boosters that were
            // left checked.
            _checked.Clear();
        }
    }
}
