// Stand-in for DOTween's shortcut extension methods (DG.Tweening.ShortcutExtensions and the UI / sprite modules):
// each makes a Tweener on its receiver that captures the start value when it starts and applies the exact end value.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(target, duration, () => start = get(),
                (r, e) => set(r >= 1 ? end : r <= 0 ? start : lerp(start, end, e)));
        }

        static Tweener V3(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            var o = new VectorOptions { snapping = snapping };
            return To(target, get, v => set(o.Apply(v)), end, duration, Vector3.LerpUnclamped);
        }

        static Tweener F(Object target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false)
        {
            var o = new VectorOptions { snapping = snapping };
            return To(target, get, v => set(o.Apply(v)), end, duration, Mathf.LerpUnclamped);
        }

        static Tweener C(Object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            To(target, get, set, end, duration, (a, b, e) => a + (b - a) * e);

        // An arc of numJumps hops of height jumpPower over a move from the start to end.
        static Tweener Jump(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping)
        {
            var o = new VectorOptions { snapping = snapping };
            Vector3 start = default;
            int jumps = Math.Max(1, numJumps);
            return new Tweener(target, duration, () => start = get(), (r, e) =>
            {
                if (r >= 1) { set(o.Apply(end)); return; }
                float g = r * jumps % 1f;
                set(o.Apply(Vector3.LerpUnclamped(start, end, e) + new Vector3(0, jumpPower * 4 * g * (1 - g), 0)));
            });
        }

        // Rotation toward euler angles: Fast takes the short way round each axis, FastBeyond360 the whole way,
        // WorldAxisAdd turns by the angles about the world axes.
        static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Func<Quaternion> get = () => local ? t.localRotation : t.rotation;
            Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
            Quaternion q0 = default; Vector3 from = default, by = default;
            return new Tweener(t, duration, () =>
            {
                q0 = get(); from = q0.eulerAngles;
                by = mode == RotateMode.WorldAxisAdd ? end
                   : mode == RotateMode.FastBeyond360 ? end - from
                   : new Vector3(Short(from.x, end.x), Short(from.y, end.y), Short(from.z, end.z));
            }, (r, e) =>
            {
                if (mode == RotateMode.WorldAxisAdd) set(Quaternion.Euler(by * (r >= 1 ? 1 : e)) * q0);
                else set(Quaternion.Euler(r >= 1 ? end : r <= 0 ? from : from + by * e));
            });
        }

        static float Short(float from, float to) { float d = (to - from) % 360f; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        // --- any component --------------------------------------------------------------------------
        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // --- Transform -------------------------------------------------------------------------------
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) => V3(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) => V3(t, () => t.position, v => t.position = v, end, duration, snapping);
        public static Tweener DOMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end, duration, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) => V3(t, () => t.localPosition, v => t.localPosition = v, end, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            F(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, end, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, end, duration, snapping);
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, false, end, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, true, end, duration, mode);
        /// <summary>
        /// This stub returns one Tweener. DOTween's DOLocalJump returns a Sequence, so
        /// Sequence-only calls that work with the library will not compile against this stub.
        /// </summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, () => t.localPosition, v => t.localPosition = v, end, jumpPower, numJumps, duration, snapping);

        // --- RectTransform ---------------------------------------------------------------------------
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            V3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration, snapping);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            F(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, duration, snapping);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            F(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration, snapping);
        /// <summary>
        /// This stub returns a Tweener here too, where DOTween's DOJumpAnchorPos returns a
        /// Sequence.
        /// </summary>
        public static Tweener DOJumpAnchorPos(this RectTransform t, Vector2 end, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, jumpPower, numJumps, duration, snapping);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            V3(t, () => t.sizeDelta, v => t.sizeDelta = v, end, duration, snapping);

        // --- UI --------------------------------------------------------------------------------------
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end, duration);
        public static Tweener DOColor(this Graphic g, Color end, float duration) => C(g, () => g.color, c => g.color = c, end, duration);

        /// <summary>Types the text in: the end text's first characters, more as the tween goes on.</summary>
        public static Tweener DOText(this Text text, string end, float duration, bool richTextEnabled = true)
        {
            // This stub ignores richTextEnabled and cuts the end text by raw characters, so a
            // rich-text tag can show half typed. DOTween, with richTextEnabled true, keeps
            // rich-text tags whole while typing.
            end = end ?? "";
            return new Tweener(text, duration, null,
                (r, e) => text.text = r >= 1 ? end : end.Substring(0, (int)Math.Round(end.Length * Mathf.Clamp01(e))));
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false) =>
            F(s, () => s.horizontalNormalizedPosition, v => s.horizontalNormalizedPosition = v, end, duration, snapping);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false) =>
            F(s, () => s.verticalNormalizedPosition, v => s.verticalNormalizedPosition = v, end, duration, snapping);

        // --- sprites ---------------------------------------------------------------------------------
        public static Tweener DOFade(this SpriteRenderer s, float end, float duration) =>
            F(s, () => s.color.a, a => { var c = s.color; c.a = a; s.color = c; }, end, duration);
    }
}
