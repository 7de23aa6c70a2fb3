using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// A timed shop offer: which one, and when it ends (UTC).
    /// </summary>
    [Serializable]
    public class JsonOffer
    {
        public int number;
        public DateTime ends;

        /// <summary>
        /// Seconds until the offer ends; zero or less once it has.
        /// </summary>
        public int EndsIn()
        {
            return (int) (ends - DateTime.UtcNow).TotalSeconds;
        }
    }
}
