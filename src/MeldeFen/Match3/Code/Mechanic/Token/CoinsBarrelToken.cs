/*
 * The line mode's barrel of coins: an AbstractBarrelToken whose pops add to the "coins"
 * collectable.
 */
namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class CoinsBarrelToken : AbstractBarrelToken
    {
        public override string Key { get { return "coins"; } }
    }
}
