// Stand-in for 2D Toolkit's tk2dRuntime.ISpriteCollectionForceBuild: the interface tk2d sprites and
// text meshes share; the game uses it only to find them.
namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
    }
}
