/*
 * UI entry that can be highlighted as the single selected item held by the UI controller. Select
 * first deselects whatever is already selected, so at most one entry is highlighted, and selecting
 * the same entry again only turns it off. While enabled, the entry deselects itself whenever the
 * core raises CellSelectedInEditor.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;
using Assets.MeldeFen.Match3;

namespace MeldeFen.Match3.Code.Mock
{
    public class SelectableUIItem : MonoBehaviour
    {
        /// <summary>
        /// The owner fills this in before selecting, as TargetWrappedItems does, with the action
        /// that applies a new value.
        /// </summary>
        public Action<int> ChangeValue;

        private void OnEnable()
        {
            Singleton<M3Core>.Instance.CellSelectedInEditor += UnSelect;
        }

        private void OnDisable()
        {
            // Skips unsubscribing when no M3Core object can be found in the scene.
            if (FindObjectOfType(typeof (M3Core)) == null) return;
            Singleton<M3Core>.Instance.CellSelectedInEditor -= UnSelect;
        }

        public void Select()
        {
            if (Singleton<M3UIController>.Instance.SelectedUIItem != null)
            {
                bool needReturn = Singleton<M3UIController>.Instance.SelectedUIItem == this;
                Singleton<M3UIController>.Instance.SelectedUIItem.UnSelect();
                if (needReturn) return;
            }
            
            // The highlight is the first MeshRenderer, active or not, under the child named 0,0,
            // and that child must exist.
            var t = transform.Find("0,0");
            t.GetComponentInChildren<MeshRenderer>(true).enabled = true;
            Singleton<M3UIController>.Instance.SelectedUIItem = this;
        }

        public void UnSelect()
        {
            var t = transform.Find("0,0");
            t.GetComponentInChildren<MeshRenderer>(true).enabled = false;
            Singleton<M3UIController>.Instance.SelectedUIItem = null;
        }

    }
}
