/*
 * Names the two axes, Y and X, for use by bindings.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public enum Axis
    {
        Y,
        X
    }
}
