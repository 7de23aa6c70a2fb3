/*
 * Serializable mechanic entry of named integer values, with a virtual OnRemove that does nothing
 * here.
 */
using System;
using System.Collections.Generic;

namespace MeldeFen.Match3.Code.Json
{
    [Serializable]
    public class JsonMechanic
    {
        public Dictionary<string, int> Values = new Dictionary<string, int>();

        public virtual void OnRemove()
        {
        }
    }
}
