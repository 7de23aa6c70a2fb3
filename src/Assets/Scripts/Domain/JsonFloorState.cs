using System;
using System.Collections.Generic;

namespace Assets.Scripts.Domain
{
    /// <summary>
    /// Keys of the things fixed on one tree floor.
    /// </summary>
    [Serializable]
    public class JsonFloorState
    {
        public List<string> Fixed = new List<string>();
    }
}
