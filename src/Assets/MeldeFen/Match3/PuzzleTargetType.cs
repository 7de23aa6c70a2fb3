/*
 * Lists the kinds of goal a match-3 puzzle can set, from tiles and collected items to points,
 * bombs from matches of four to seven, beetles and ice cubes.
 */
namespace Assets.MeldeFen.Match3
{
    public enum PuzzleTargetType
    {
        Tiles,
        Evdero,
        Nuts,
        Eggs,
        CollectTokens,
        Cones,
        Treasures,
        Honey,
        Butterfly,
        Points,
        CountdownTokens,
        Crates,
        BombsMatch4,
        BombsMatch5,
        BombsMatch6,
        BombsMatch7,
        Bugs,
        JamJar,
        SmartRockets,
        Enemies,
        MysterySacks,
        ColorMatch,
        TrayItems,
        Beetles,
        IceCubes
    }
}
