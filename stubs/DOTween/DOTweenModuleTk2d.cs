// Stand-in for DOTween's 2D Toolkit module: fades (the colour's alpha) of tk2d sprites and text meshes, and
// the tk2d sprite scale, with the sprite or text mesh as the tween's target.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTk2d
    {
        public static Tweener DOFade(this tk2dBaseSprite target, float endValue, float duration)
        {
            return TweenFactory.Alpha(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOFade(this tk2dTextMesh target, float endValue, float duration)
        {
            return TweenFactory.Alpha(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOScale(this tk2dBaseSprite target, Vector3 endValue, float duration)
        {
            return TweenFactory.Vector(target, duration, () => target.scale, v => target.scale = v, endValue);
        }
    }
}
