/*
 * Behaves exactly as AbstractBarrelToken; the only difference is that it returns "crystal" as its
 * Key.
 */
using MeldeFen.Match3.Code.Mechanic.Token;

using MeldeFen.Match3.Token;

using Assets.Scripts.Json;





using MeldeFen.Match3.Code.Mechanic.Node;

using MeldeFen.Match3.Code.Token;

using MeldeFen.Match3.Code.Json;

using Gamelogic.Grids;

using DG.Tweening;

using Assets.MeldeFen.Match3;



using Gamelogic.Extensions;



namespace MeldeFen.Match3.Code.Mechanic.Token

{
    public class CrystalTreasureToken : AbstractBarrelToken

    {

        public override string Key { get { return "crystal"; } }

    }



}
