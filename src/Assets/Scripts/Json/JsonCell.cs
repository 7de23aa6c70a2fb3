/*
 * Serializable board-cell record: grid position, integer settings for tiles, teleport, arrow,
 * cover and treasure, and a list of indexes.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Json
{
    [Serializable]
    public class JsonCell
    {
        public int x;
        public int y;
        public int tiles;
        public int teleportNumber;
        public int arrowDirection;
        public int coverLevel;
        public int treasureLevel;
        public List<int> indexes = new List<int>();
    }
}
