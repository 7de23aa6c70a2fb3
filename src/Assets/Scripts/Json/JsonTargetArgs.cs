/*
 * Plain container of named integer and string arguments; both dictionaries start empty.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Json
{
    public class JsonTargetArgs
    {
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
    }
}
