// Builder of the M3Editor scene: creates what the scene file would hold.
namespace Host
{
    public static partial class Scenes
    {
        static void M3Editor()
        {
        }
    }
}
