using Gamelogic.Extensions;

namespace Assets.Scripts.Grid
{
	/// <summary>
	/// An arrow that serves once: after a piece has slid off it, it disappears. Distinct type so
	/// GetName writes "SimpleArrow" in saved JSON.
	/// </summary>
	public class SimpleArrowController : ArrowController
	{
		public void Disappear()
		{
			Singleton<InputController>.Instance.fxController.Disappear(this);
		}
	}
}
