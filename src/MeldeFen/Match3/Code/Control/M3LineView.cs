namespace MeldeFen.Match3.Code.Control
{
    /// <summary>
    /// Static binding targets for the line mode's UI, named by expressions such as
    /// () =&gt; M3LineView.Heroes.
    /// </summary>
    public class M3LineView
    {
        public static object Heroes;
    }
}
