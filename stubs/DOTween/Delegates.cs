// Stand-in for DOTween's delegates: TweenCallback (DG.Tweening) and the getter/setter pair DOTween.To uses
// (DG.Tweening.Core).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
