/*
 * Adapts the items-list binding to Unity UI. Every item is 600 by 200 and comes from the assigned
 * prefab. The optional scroll content rect grows in height by Side each time and is reset to zero
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TK2DEasyBinding.Bindings
{
    public class UnityUIItemsBinding : AbstractItemsBinding
    {
		public GameObject PrefabItem;
		public RectTransform ScrollableArea;

		protected override float ItemWidth { get { return 600;  } }
		protected override float ItemHeight { get { return 200; } }

		public override GameObject Prefab { get { return PrefabItem.gameObject; } }

		protected override void IncScrollableAreaLength()
		{
			// Both size changes are skipped when no ScrollableArea is assigned.
			if(ScrollableArea != null)
			{
				var sizeDelta = ScrollableArea.sizeDelta;
				// Only the height changes; the width keeps whatever the rect already had.
				sizeDelta.y += Side;
				ScrollableArea.sizeDelta = sizeDelta;
			}
		}

		protected override void ResetScrollableArea()
		{
			if(ScrollableArea != null)
			{
				var sizeDelta = ScrollableArea.sizeDelta;
				sizeDelta.y = 0;
				ScrollableArea.sizeDelta = sizeDelta;
			}
		}
    }
}
