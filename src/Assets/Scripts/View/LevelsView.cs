namespace Assets.Scripts.View
{
	/// <summary>
	/// Binding keys of the HopOver levels screen and its resources panel, used the same way as
	/// BoardView. Their values are never read.
	/// </summary>
	public class LevelsView
	{
		public static object IsVisible;
		public static object Back;
		public static object OpenShop;
		public static object Hints;
		public static object Coins;
		public static object IsShopCounterVisible;
		public static object ShopCounterText;
	}
}
