// Stand-in for DOTween's path plugin: a Catmull-Rom curve from the target's start position through the
// waypoints, travelled at constant speed (the length is measured over `resolution` steps a segment). With
// SetLookAt, in TopDown2D mode, the target turns around Z so that its X axis faces a point further along.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Paths here are always open: the curve ends at the last waypoint. In DOTween, SetOptions can
    /// close a path so that it returns to its start.
    /// </summary>
    internal sealed class TweenPath
    {
        private readonly Vector3[] waypoints;
        private readonly int resolution;
        private readonly List<Vector3> samples = new List<Vector3>();
        private readonly List<float> lengths = new List<float>();
        internal float lookAhead = -1f;

        public TweenPath(Vector3[] waypoints, int resolution)
        {
            this.waypoints = waypoints ?? new Vector3[0];
            this.resolution = Mathf.Max(1, resolution);
        }

        public static Tweener Create(Transform target, Vector3[] waypoints, float duration, int resolution)
        {
            TweenPath path = new TweenPath(waypoints, resolution);
            Tweener tweener = new Tweener(target, duration, () =>
            {
                path.Build(target.position);
                return r => path.Show(target, Mathf.Clamp01(r));
            });
            tweener.path = path;
            return tweener;
        }

        private void Build(Vector3 start)
        {
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(waypoints);
            samples.Clear();
            lengths.Clear();
            samples.Add(start);
            lengths.Add(0f);
            for (int i = 0; i + 1 < points.Count; i++)
            {
                Vector3 before = i > 0 ? points[i - 1] : points[0] * 2f - points[1];
                Vector3 after = i + 2 < points.Count ? points[i + 2] : points[i + 1] * 2f - points[i];
                for (int step = 1; step <= resolution; step++)
                {
                    Vector3 p = CatmullRom(before, points[i], points[i + 1], after, (float)step / resolution);
                    lengths.Add(lengths[lengths.Count - 1] + Vector3.Distance(samples[samples.Count - 1], p));
                    samples.Add(p);
                }
            }
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        // The point at a share (0..1) of the path's length.
        private Vector3 PointAt(float share)
        {
            float total = lengths[lengths.Count - 1];
            if (total <= 0f || share >= 1f) return samples[samples.Count - 1];
            float wanted = share * total;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < wanted) i++;
            float part = lengths[i] - lengths[i - 1];
            float f = part > 0f ? (wanted - lengths[i - 1]) / part : 1f;
            return Vector3.LerpUnclamped(samples[i - 1], samples[i], f);
        }

        private void Show(Transform target, float share)
        {
            Vector3 position = PointAt(share);
            target.position = position;
            if (lookAhead < 0f) return;
            Vector3 facing = PointAt(Mathf.Min(1f, share + lookAhead)) - position;
            if (facing.sqrMagnitude < 1e-8f) return;
            Vector3 euler = target.eulerAngles;
            euler.z = Mathf.Atan2(facing.y, facing.x) * Mathf.Rad2Deg;
            target.eulerAngles = euler;
        }
    }
}
