/*
 * Parameters passed when opening the victory view: amount, current star, and crown forcing.
 */
using Assets.Scripts.View.VictoryViewBehaviour;

namespace Assets.Scripts.View
{
	public class VictoryViewArgs
	{
		public int amount;
		public int currentStar;
		public bool forceCrown;
	}
}
