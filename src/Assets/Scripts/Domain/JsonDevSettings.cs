using System;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Developer switches read from dev.json. Without the file the game saves as usual.
    /// </summary>
    [Serializable]
    public class JsonDevSettings
    {
        public bool canSaveGame = true;
    }
}
