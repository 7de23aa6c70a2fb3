// Stand-in for Unity's Screen: a size set by SetResolution (768x1024 by default; Engine.Reset restores it).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 768;
        public static int height { get; private set; } = 1024;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
