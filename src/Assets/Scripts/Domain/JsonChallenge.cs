using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// The running challenge: which one, and until when (UTC) it lasts.
    /// </summary>
    [Serializable]
    public class JsonChallenge
    {
        public string Name;
        public DateTime TillDate;
    }
}
