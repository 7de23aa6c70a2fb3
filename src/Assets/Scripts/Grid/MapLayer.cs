namespace Assets.Scripts.Grid
{
    /// <summary>
    /// Values count from 0 in declaration order, so Any is the default value.
    /// </summary>
    public enum MapLayer
    {
// ReSharper disable once UnusedMember.Global
// ReSharper disable once InconsistentNaming
        Any,
        Bg, Top, HintOverlay,
        Fin
    }
}
