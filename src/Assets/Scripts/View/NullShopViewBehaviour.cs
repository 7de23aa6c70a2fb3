/*
 * Shop behaviour whose close hook does nothing, for contexts with no resources to refresh.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Analytics;
using View;

namespace Assets.Scripts.View
{
    public class NullShopViewBehaviour : IShopViewBehaviour
    {
        public void UpdateResourcesOnClose()
        {
        }
    }
}
