/*
 * A filling bar made of 2D Toolkit sprites. Progress, from 0 (empty) to 1 (full), shrinks the
 * filler sprites in SpritesToCull upward from their base and puts Top at the end of the filling.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.TK2DEasyBinding
{
    public class SliderTk2D : MonoBehaviour
    {
        /// <summary>
        /// The cap drawn at the end of the filling.
        /// </summary>
        public tk2dBaseSprite Top;

        /// <summary>
        /// The filler sprites, anchored at their base, at full length with a y scale of 1.
        /// </summary>
        public tk2dBaseSprite[] SpritesToCull;

        /// <summary>
        /// Local length of the full filling, along y.
        /// </summary>
        public float Length;

        private float _progress;

        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = Mathf.Clamp01(value);
                UpdateView();
            }
        }

        private void UpdateView()
        {
            foreach (var sprite in SpritesToCull)
            {
                var scale = sprite.scale;
                scale.y = _progress;
                sprite.scale = scale;
            }
            Top.transform.SetLocalY(Length * _progress);
        }
    }
}
