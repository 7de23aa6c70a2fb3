// Stand-in for DOTween's enums (Ease, LoopType, PathType, PathMode, LogBehaviour): the values the game names,
// plus OutQuad, the engine's default ease for tweeners.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        InOutCubic,
        InCirc,
        OutCirc,
        InExpo,
        OutExpo,
        OutBack,
        OutBounce,
        OutElastic,
        InFlash,
        OutFlash
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        CatmullRom
    }

    public enum PathMode
    {
        TopDown2D
    }

    public enum LogBehaviour
    {
        Default
    }
}
