/*
 * Holds the extra arguments stored with a token or cell in a level file: per-mechanic integer
 * settings, named flags and named integers, plus a legacy list of mechanic names.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Json;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace Assets.Scripts.Json
{
    [Serializable]
    public class JsonArgs
    {
        [Obsolete]
        public List<string> mechanics = new List<string>();
        public Dictionary<string, Dictionary<string, int>> mechArgs = new Dictionary<string, Dictionary<string, int>>();
        public Dictionary<string, bool> flags = new Dictionary<string, bool>();
        public Dictionary<string, int> ints = new Dictionary<string, int>();

        public JsonArgs()
        {

        }

        public JsonArgs(string mechanic, Dictionary<string, int> args)
        {
            // Stores the given dictionary itself under the mechanic name; later changes to that
            // dictionary show up here.
            mechArgs.Add(mechanic, args);
        }

        /// <summary>
        /// Ignores the obsolete mechanics list. IsTotallyEmpty also requires that list to be empty.
        /// </summary>
        public bool IsEmpty()
        {
            var empty1 = flags.IsEmpty();
            var empty2 = ints.IsEmpty();
            var empty3 = mechArgs.IsEmpty();
            return empty1 && empty2 && empty3;
        }

        public bool IsTotallyEmpty()
        {
            return IsEmpty() && mechanics.IsEmpty();
        }
    }
}
