/*
 * Runs one level per goal type, named after the goal with the suffix "-1", in which the thing the
 * goal counts is the token at (2,0). If that thing is a bomb, it is first dragged one cell north
 * to set it off. Then moves are made at its point until the goals complete, for at most twelve
 * moves. The goal must count exactly one, and the puzzle must be complete.
 */
using Xunit;

namespace Program.Tests
{
    using Assets.MeldeFen.Match3;
    using MeldeFen.Match3.Code;
    using Gamelogic.Grids;

    /// <summary>A level for each goal whose thing sits at the bottom middle: lines there count it and win the level.</summary>
    public class M3GoalTests
    {
        [Theory]
        [InlineData(PuzzleTargetType.Tiles)]
        [InlineData(PuzzleTargetType.Beetles)]
        [InlineData(PuzzleTargetType.Evdero)]
        [InlineData(PuzzleTargetType.Crates)]
        [InlineData(PuzzleTargetType.Treasures)]
        [InlineData(PuzzleTargetType.CountdownTokens)]
        [InlineData(PuzzleTargetType.BombsMatch4)]
        [InlineData(PuzzleTargetType.BombsMatch5)]
        [InlineData(PuzzleTargetType.BombsMatch6)]
        [InlineData(PuzzleTargetType.BombsMatch7)]
        public void AGoalCountsItsThingAndWins(PuzzleTargetType goal)
        {
            var game = M3TokenTests.Load(goal + "-1");
            var core = M3Core.Instance;
            // The reference is kept so the loop follows the token's current Point even when play
            // moves it.
            var thing = core.tokens[new RectPoint(2, 0)];
            if (thing.IsBomb) M3PlayTests.Drag(game, thing.Point, thing.Point + RectPoint.North);
            // Stops early once the goals are complete, so a finished level gets no extra moves.
            for (int i = 0; i < 12 && !core.PuzzleValues.IsComplete; i++) M3TokenTests.Move(game, thing.Point);
            Assert.Equal(1, core.PuzzleValues.GetValue(goal));
            Assert.True(core.PuzzleValues.IsComplete);
        }
    }
}
