// Stand-in for DOTween (DG.Tweening): real tweens, ticked each frame by a hidden component as DOTween's own
// is, on scaled time or, with SetUpdate(true), unscaled time. Start values are read when a tween starts
// (after its delay); every ease interpolates linearly; punch and shake return to the start value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear, OutSine, InOutSine, OutCubic, OutExpo, InOutExpo, InCirc, OutCirc, InBack, OutBack, InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        internal object id, target;
        internal float duration, delayLeft, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled, killed;
        internal TweenCallback onPlay, onComplete;
        internal Func<Action<float>> start;
        Action<float> apply;

        internal void Advance(float dt)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return;
                }
                dt = -delayLeft;
                delayLeft = 0f;
            }
            if (apply == null)
            {
                apply = start();
                onPlay?.Invoke();
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops)
            {
                apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
                killed = true;
                DOTween.tweens.Remove(this);
                onComplete?.Invoke();
                return;
            }
            float cycle = elapsed / duration;
            int loop = (int)cycle;
            float f = cycle - loop;
            apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - f : f);
        }

        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete && loops >= 0)
            {
                Advance(float.MaxValue);
            }
            killed = true;
            DOTween.tweens.Remove(this);
        }
    }

    public sealed class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        sealed class DOTweenComponent : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween t in tweens.ToArray())
                {
                    if (t.killed)
                    {
                        continue;
                    }
                    if (t.target is UnityEngine.Object o && o == null)
                    {
                        t.Kill();
                        continue;
                    }
                    t.Advance((t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale);
                }
            }

            void OnDestroy()
            {
                tweens.Clear();
            }
        }

        internal static Tweener Play(object target, float duration, Func<Action<float>> start)
        {
            if (component == null)
            {
                component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            Tweener t = new Tweener { target = target, duration = duration, start = start };
            tweens.Add(t);
            return t;
        }

        internal static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration);
        }

        internal static Tweener To(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play(target, duration, () =>
            {
                float from = getter();
                return t => setter(Lerp(from, endValue, t));
            });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Play(null, duration, () =>
            {
                int from = getter();
                return t => setter((int)Math.Round(Lerp(from, endValue, t)));
            });
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (targetOrId != null && (targetOrId.Equals(t.id) || ReferenceEquals(targetOrId, t.target)))
                {
                    t.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delayLeft = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return DOTween.To(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Outline target, float endValue, float duration)
        {
            return Fade(target, () => target.effectColor, c => target.effectColor = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = new Vector3(DOTween.Lerp(from.x, endValue, t), DOTween.Lerp(from.y, endValue, t), DOTween.Lerp(from.z, endValue, t));
            });
        }

        /// <summary>
        /// elasticity is ignored here. In DOTween it sets how far the punch swings back past the
        /// start value; here the scale always swings both ways as a damped sine.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t));
            });
        }

        /// <summary>
        /// snapping is ignored here and in DOAnchorPosY; in DOTween, true rounds the tweened values
        /// to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        /// <summary>
        /// The offset runs around a circle whose radius shrinks to zero and is the same on every
        /// run; DOTween's shake moves in random directions.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return t => target.anchoredPosition = from + new Vector2(Mathf.Sin(t * vibrato * 2f * Mathf.PI), Mathf.Cos(t * vibrato * 2f * Mathf.PI)) * (strength * (1f - t));
            });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
