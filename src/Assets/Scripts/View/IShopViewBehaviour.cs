/*
 * Declares a shop behaviour that updates resources when the shop closes.
 */
namespace Assets.Scripts.View
{
	public interface IShopViewBehaviour
	{
		void UpdateResourcesOnClose();
	}
}
