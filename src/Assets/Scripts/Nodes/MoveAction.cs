using Gamelogic.Grids;

namespace Assets.Scripts.Nodes
{
	/// <summary>
	/// One jump: the cat on point1 lands on point2, two cells away.
	/// </summary>
	public class MoveAction
	{
		public RectPoint point1;
		public RectPoint point2;
	}
}
