// Builder of the HopoverLevelsScene scene: creates what the scene file would hold.
namespace Host
{
    public static partial class Scenes
    {
        static void HopoverLevelsScene()
        {
        }
    }
}
