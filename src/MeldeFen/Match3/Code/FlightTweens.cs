/*
 * The flights of the match-three board: boosters rising on balloons, bugs flying to their goal,
 * rockets and collected tokens curving to their target. Each is a DOTween path in world space,
 * laid through waypoints from the object's position at the start of the tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code
{
    public static class FlightTweens
    {
        private const float BalloonDuration = 1.5f;
        private const float BalloonSway = 60f;
        private const float BalloonTilt = 10f;
        private const float BugSpeed = 700f;
        private const float BugWiggle = 40f;
        private const float RocketRise = 250f;
        private const int BezierSteps = 8;

        /// <summary>
        /// Rises to the target in 1.5 s, swaying from side to side and tilting with the sway; the
        /// token is left tilted, so the caller straightens it at the end.
        /// </summary>
        public static Sequence DOBalloonPath(this Transform tr, Vector3 to)
        {
            var from = tr.position;
            var step = (to - from) / 3f;
            var path = new[]
            {
                from + step + new Vector3(BalloonSway, 0f, 0f),
                from + step * 2f - new Vector3(BalloonSway, 0f, 0f),
                to
            };

            var seq = DOTween.Sequence();
            seq.Append(DOFlightPath(tr, path, BalloonDuration).SetEase(Ease.OutQuad));
            var swing = DOTween.Sequence();
            swing.Append(tr.DOLocalRotate(new Vector3(0f, 0f, -BalloonTilt), BalloonDuration / 3f));
            swing.Append(tr.DOLocalRotate(new Vector3(0f, 0f, BalloonTilt), BalloonDuration / 3f));
            swing.Append(tr.DOLocalRotate(Vector3.zero, BalloonDuration / 3f));
            seq.Join(swing);
            return seq;
        }

        /// <summary>
        /// Flies to the target at 700 units a second, wiggling across the line four times.
        /// </summary>
        public static Tweener DOBugFlight(this Transform bug, Vector3 target)
        {
            var from = bug.position;
            var line = target - from;
            var side = Perpendicular(line) * BugWiggle;
            var path = new List<Vector3>();
            for (var i = 1; i < 5; i++)
            {
                path.Add(from + line * (i / 5f) + (i % 2 == 0 ? -side : side));
            }
            path.Add(target);
            return DOFlightPath(bug, path.ToArray(), line.magnitude / BugSpeed).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Shoots up 250 units, then turns down onto the end point, speeding up and always facing
        /// where it flies (its X axis leads).
        /// </summary>
        public static Tweener DORocketPath(this Transform tr, Vector3 end, float duration)
        {
            var path = new[] { tr.position + new Vector3(0f, RocketRise, 0f), end };
            return DOFlightPath(tr, path, duration).SetEase(Ease.InQuad).SetLookAt(0.05f);
        }

        /// <summary>
        /// A quadratic Bezier curve to the target whose bend is half the distance deep: clockwise
        /// it bulges to the left of the line, otherwise to the right.
        /// </summary>
        public static Tweener DOSimpleBezierPath(Transform tr, Vector3 target, bool isClockwise, float duration)
        {
            var from = tr.position;
            var line = target - from;
            var bend = Perpendicular(line) * (line.magnitude / 2f) * (isClockwise ? 1f : -1f);
            var control = from + line / 2f + bend;
            var path = new Vector3[BezierSteps];
            for (var i = 1; i <= BezierSteps; i++)
            {
                var t = (float) i / BezierSteps;
                path[i - 1] = (1 - t) * (1 - t) * from + 2 * (1 - t) * t * control + t * t * target;
            }
            return DOFlightPath(tr, path, duration);
        }

        private static Tweener DOFlightPath(Transform tr, Vector3[] path, float duration)
        {
            return tr.DOPath(path, duration, PathType.CatmullRom, PathMode.TopDown2D, 10);
        }

        /// <summary>
        /// The unit vector a quarter turn left of the line in the XY plane, or zero for no line.
        /// </summary>
        private static Vector3 Perpendicular(Vector3 line)
        {
            return new Vector3(-line.y, line.x, 0f).normalized;
        }
    }
}
