// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Unity components.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(Object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
            => DOTween.Value(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        static Tweener V2(Object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration)
            => DOTween.Value(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        static Tweener V3(Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration)
            => DOTween.Value(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        static Tweener Rotate(Transform target, DOGetter<Vector3> get, DOSetter<Quaternion> set, Vector3 end, float duration, RotateMode mode)
            => DOTween.Add(new Tweener(target, duration, relative =>
            {
                var s = get();
                var goal = relative ? s + end : end;
                // Fast takes the shortest way on each axis; FastBeyond360 turns through every degree asked.
                var e = mode == RotateMode.Fast
                    ? new Vector3(s.x + Mathf.DeltaAngle(s.x, goal.x), s.y + Mathf.DeltaAngle(s.y, goal.y), s.z + Mathf.DeltaAngle(s.z, goal.z))
                    : goal;
                return f => set(Quaternion.Euler(f == 1f ? goal : s + (e - s) * f));
            }));

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Scale swings out by punch and back, vibrato more times, damped by elasticity; it ends where it began.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => DOTween.Add(new Tweener(target, duration, _ =>
            {
                var s = target.localScale;
                // Here elasticity is only the power on the (1 − f) damping, and the sine swings to
                // both sides of the start whatever its value. In DOTween, by contrast, elasticity
                // from 0 to 1 sets how far the scale goes past the start on the way back, and 0
                // keeps it between the start and the punch.
                return f => target.localScale = f == 1f ? s : s + punch * (Mathf.Sin(Mathf.PI * f * (2 * vibrato + 1)) * Mathf.Pow(1 - f, elasticity));
            }));

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, q => target.localRotation = q, endValue, duration, mode);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => F(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => F(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => F(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
            => F(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);

        public static Tweener DOFloat(this Material target, float endValue, int propertyID, float duration)
            => F(target, () => target.GetFloat(propertyID), v => target.SetFloat(propertyID, v), endValue, duration);

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration)
            => V2(target, () => target.normalizedPosition, v => target.normalizedPosition = v, endValue, duration);
    }
}
