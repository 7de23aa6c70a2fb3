/*
 * Serializable token record: position, name, arguments, and a color that defaults to -1.
 */
using System;

namespace Assets.Scripts.Json
{
    [Serializable]
    public class JsonToken
    {
        public int x;
        public int y;
        public string name;
        public JsonArgs args;
        public int color = -1;
    }
}
