/// <summary>
/// Holds static object fields used as named binding paths, as EnemyWrappedItems does with Enemies
/// in its path expression; every field starts null, four explicitly and the rest by default.
/// </summary>
public class M3UIView
{
	public static object PlusW = null;
	public static object MinusW = null;
	public static object PlusH = null;
	public static object MinusH = null;
	public static object Items;
	public static object TopItems;
	public static object RightItems;
	public static object UpItems;
	public static object BoardItems;
	public static object Mechanics;
	public static object IsSaveVisible;
	public static object Save;
	public static object Restart;
	public static object Exit;
	public static object ToggleSound;
	public static object ToggleEast;
	public static object SoundText;
	public static object Targets;
	public static object Enemies;
}
