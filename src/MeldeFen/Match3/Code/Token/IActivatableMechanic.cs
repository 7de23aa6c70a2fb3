namespace MeldeFen.Match3.Code.Token
{
    /// <summary>
    /// Queued in M3Core.ReadyToActivateTokens and activated once no token is moving.
    /// </summary>
    public interface IActivatableMechanic
    {
        void Activate();
    }
}
