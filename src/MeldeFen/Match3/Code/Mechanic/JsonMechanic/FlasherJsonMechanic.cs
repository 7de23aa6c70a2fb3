/*
 * When the mechanic is removed, sets the Flasher value of every token on the board to 0.
 */
using MeldeFen.Match3.Code.Json;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.JsonMechanic
{
	public class FlasherJsonMechanic : MeldeFen.Match3.Code.Json.JsonMechanic
	{
		public FlasherJsonMechanic()
		{
		}

		public override void OnRemove()
		{
			foreach (var token in Singleton<M3Core>.Instance.tokens.Values)
			{
				token[MECH.Flasher] = 0;
			}
		}
	}
}
