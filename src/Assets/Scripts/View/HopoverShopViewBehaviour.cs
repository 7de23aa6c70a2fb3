/*
 * Refreshes the hints text when the Hopover shop view closes.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Analytics;
using View;

namespace Assets.Scripts.View
{
    public class HopoverShopViewBehaviour : IShopViewBehaviour
    {
        public void UpdateResourcesOnClose()
        {
            Constants.UpdateHintsText();
        }
    }
}
