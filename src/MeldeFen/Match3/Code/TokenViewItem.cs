using System;
using JetBrains.Annotations;

namespace MeldeFen.Match3.Code
{
    /// <summary>
    /// One row of the editor's token list; the fields are pushed to the row's bindings by name.
    /// </summary>
    [UsedImplicitly]
    public class TokenViewItem
    {
        [UsedImplicitly]
        public bool IsSelected;

        [UsedImplicitly]
        public Action OnClick;
    }
}
