namespace Assets.Scripts.Domain
{
	/// <summary>
	/// The four edge sides come first, then the outer and inner corners. The implicit values follow
	/// this order.
	/// </summary>
	public enum BorderType
	{
		Left, Right, Up, Down,	//middle
		LeftDownOut, LeftUpOut, RightDownOut, RightUpOut, // Out corners
		LeftDownIn, LeftUpIn, RightDownIn, RightUpIn // In corners
	}
}
