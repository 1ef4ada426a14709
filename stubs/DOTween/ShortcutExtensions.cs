// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions; library not served; see README "Stand-ins").
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, v => target.localScale = v, 2, endValue, duration);

        /// <summary>
        /// The snapping argument is ignored throughout this stub, unlike DOTween, which rounds the
        /// tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.position, v => target.position = v, 2, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);

        /// <summary>
        /// Jumps to <paramref name="endValue"/>: x and z move linearly, y rises by <paramref name="jumpPower"/>
        /// (OutQuad) and falls back <paramref name="numJumps"/> times while drifting to the end height;
        /// the whole sequence runs on DOTween's default ease (OutQuad), as DOTween's jump does.
        /// </summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int halves = Math.Max(1, numJumps) * 2;
            var jump = new Tweener(target, duration, relative =>
            {
                Vector3 start = target.localPosition;
                return p =>
                {
                    int k = Math.Min((int)(p * halves), halves - 1);
                    float u = p * halves - k;
                    float arc = EaseCurve.Evaluate(Ease.OutQuad, k % 2 == 0 ? u : 1 - u);
                    target.localPosition = new Vector3(
                        start.x + (endValue.x - start.x) * p,
                        start.y + jumpPower * arc + (endValue.y - start.y) * EaseCurve.Evaluate(Ease.OutQuad, p),
                        start.z + (endValue.z - start.z) * p);
                };
            }).SetEase(Ease.Linear);
            var sequence = new Sequence().Append(jump).SetEase(Ease.OutQuad);
            sequence.target = target;
            return sequence;
        }

        /// <summary>
        /// Shakes the local position around where it starts: vibrato points per second, each
        /// <paramref name="strength"/> away in a direction turned about 180 degrees (± randomness) from the
        /// last, ending back at the start.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(target, duration, relative =>
            {
                Vector3 start = target.localPosition;
                int count = Math.Max(2, (int)(vibrato * duration));
                var points = new Vector3[count];
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 0; i < count - 1; i++)
                {
                    float s = fadeOut ? strength * (count - i) / count : strength;
                    points[i] = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0) * s;
                    angle = angle - 180 + UnityEngine.Random.Range(-randomness, randomness);
                }
                return p =>
                {
                    int i = Math.Min((int)(p * count), count - 1);
                    Vector3 from = i == 0 ? Vector3.zero : points[i - 1];
                    target.localPosition = start + Vector3.LerpUnclamped(from, points[i], p * count - i);
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        // Tweens one axis of a vector property, leaving the other axes to whatever else moves them.
        static Tweener Axis(Transform target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration)
        {
            return Tweener.Float(target, () => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = x;
                set(v);
            }, endValue, duration);
        }
    }
}
