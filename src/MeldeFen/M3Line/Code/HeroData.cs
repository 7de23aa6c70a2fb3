/*
 * Holds a hero's card level and derives the bonus level from it.
 */
namespace MeldeFen.M3Line.Code
{
    public class HeroData
    {
        public int cardLevel;

        public int GetBonusLevel()
        {
            // Integer division: card levels 0 to 3 give 1, and 4 to 7 give 2.
            var bonusLevel = 1 + cardLevel / 4;
            return bonusLevel;
        }
    }
}
