/*
 * Holds the core reference and a static KilledHoney flag, shared by all instances, which Clear
 * resets to false.
 */
namespace MeldeFen.Match3.Code.Core
{
    public class HoneyController
    {
        private readonly M3Core _m3Core;
        public static bool KilledHoney;

        public HoneyController(M3Core m3Core)
        {
            _m3Core = m3Core;
        }

        public void Clear()
        {
            KilledHoney = false;
        }
    }
}
