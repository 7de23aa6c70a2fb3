// Stand-in for Unity's KeyCode: the keys the game, the host and the tests name.
namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace,
        Return,
        Escape,
        Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftBracket,
        RightBracket,
        A, B, C, D, E, F, H, I, K, L, M, N, O, Q, R, S, T, U, V, Z,
        Delete,
        KeypadMinus,
        KeypadPlus,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        PageUp,
        PageDown,
        RightShift,
        LeftShift,
        RightControl,
        LeftControl
    }
}
