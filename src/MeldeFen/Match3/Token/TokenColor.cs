namespace MeldeFen.Match3.Token
{
    /// <summary>
    /// Token colours. None (0) means no colour was set. Red to Orange are numbered 1..6 in the
    /// order of the colour sprite ids (Control.GetSpriteIds), so (int)color - 1 indexes them and
    /// level files store these numbers. All marks tokens without a colour of their own (cones,
    /// eggs, empty cells), plain crates and goals of any colour; it is None's number, so a token,
    /// crate or goal that a level leaves without a colour reads as All. Any asks for a colour to
    /// be picked.
    /// </summary>
    public enum TokenColor
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Purple = 4,
        Yellow = 5,
        Orange = 6,
        All = 0,
        Any = 8
    }
}
