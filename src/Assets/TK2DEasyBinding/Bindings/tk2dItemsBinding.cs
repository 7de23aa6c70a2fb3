/*
 * List binding that takes the row size from a prefab layout's bounds and keeps the content length
 * of an optional scrollable area in step with the rows.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    using UnityEngine;

    public class tk2dItemsBinding : AbstractItemsBinding
    {
        public tk2dUILayout PrefabItem;
        public tk2dUIScrollableArea ScrollableArea;

        protected override float ItemWidth
        {
            get { return SizeDelta.x; }
        }

        protected override float ItemHeight
        {
            get { return SizeDelta.y; }
        }

        private Vector3 SizeDelta
        {
            // Recomputed from the template on every read, not measured from the spawned rows.
            get { return PrefabItem.GetMaxBounds() - PrefabItem.GetMinBounds(); }
        }

        public override GameObject Prefab
        {
            get { return PrefabItem.gameObject; }
        }

        protected override void ResetScrollableArea()
        {
            // With no ScrollableArea assigned, both hooks do nothing.
            if (ScrollableArea != null)
            {
                ScrollableArea.ContentLength = 0;
            }
        }

        protected override void IncScrollableAreaLength()
        {
            if (ScrollableArea != null)
            {
                ScrollableArea.ContentLength = ContentLength();
            }
        }
    }
}
