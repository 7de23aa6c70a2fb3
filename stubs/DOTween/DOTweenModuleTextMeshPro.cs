// Stand-in for DOTween's TextMeshPro module: the fade (the colour's alpha) of a TextMeshPro text, with the
// text as the tween's target.
using TMPro;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTextMeshPro
    {
        public static Tweener DOFade(this TextMeshPro target, float endValue, float duration)
        {
            return TweenFactory.Alpha(target, duration, () => target.color, c => target.color = c, endValue);
        }
    }
}
