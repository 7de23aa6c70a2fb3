using System;

namespace MeldeFen.Match3.Token
{
    /// <summary>
    /// An editor item whose value the designer steps up or down: the returned action takes the
    /// step, +1 or -1.
    /// </summary>
    public interface IResponsiveUIElement
    {
        Action<int> GetChangeValueAction();
    }
}
