/*
 * Adds nothing of its own and behaves exactly as the base AbstractToken.
 */
using Assets.MeldeFen.Match3;


using MeldeFen.Match3.Code.Core;

using MeldeFen.Match3.Code.Mechanic.Node;



namespace MeldeFen.Match3.Code.Mechanic.Token

{
    public class EmptyToken : Code.Token.AbstractToken
    {

    }

}
