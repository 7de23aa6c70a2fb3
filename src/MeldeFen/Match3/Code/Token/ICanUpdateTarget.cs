namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// A collectable whose goal amount is counted from the board rather than typed in: UpdateTarget
    /// recounts it. CanChangeCollectableNumber tells whether the designer may still change the
    /// amount by hand.
    /// </summary>
    public interface ICanUpdateTarget
    {
        void UpdateTarget();

        bool CanChangeCollectableNumber { get; }
    }
}
