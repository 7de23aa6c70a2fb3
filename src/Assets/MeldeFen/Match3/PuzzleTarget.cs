/*
 * Serializable data form of one puzzle goal: its kind, required amount, token color and extra
 * arguments. PuzzleTargetInst builds goals from it and writes them back to it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Puzzle.PuzzleTargets;
using MeldeFen.Match3.Token;

namespace Assets.MeldeFen.Match3
{
    [Serializable]
    public class PuzzleTarget
    {
        public PuzzleTargetType type;
        public int amount;
        public TokenColor tokenColor;

        public List<JsonTargetArgs> argsList = new List<JsonTargetArgs>();
    }
}
