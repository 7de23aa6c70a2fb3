/*
 * Serializable cell record holding only a position and a JsonArgs bag of settings.
 */
using System;
using MeldeFen.Match3.Code.Json;

namespace Assets.Scripts.Json
{
    [Serializable]
    public class NewJsonCell
    {
        public int x;
        public int y;
        public JsonArgs args;
    }
}
