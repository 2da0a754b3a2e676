using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Tweens
{
    /// <summary>
    /// Runs the step callback every frame while playing; at the end it either restarts or removes
    /// itself from its game object.
    /// </summary>
    public sealed class Tween : MonoBehaviour
    {
        #region Inspector

        public string name = string.Empty;
        public bool autoplay = true;
        public bool loop = false;
        public float duration;
        public TweenEasing easing;

        /// <summary>
        /// Receives the eased progress and the seconds spent, clamped to duration.
        /// </summary>
        public UnityAction<float, float> onStep = null;
        public UnityAction onComplete = null;
        /// <summary>
        /// Runs after onComplete at the end of every cycle, looped ones included.
        /// </summary>
        public UnityAction onQueue = null;

        #endregion

        /// <summary>
        /// Stays false until Play, which Start calls only when autoplay is set.
        /// </summary>
        bool playing = false;
        float startTime = 0;

        #region Step Functions

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the local position.
        /// </summary>
        public static UnityAction<float, float> CreateStepTranslate(Transform transform, Vector3 from, Vector3 to)
            => new UnityAction<float, float>((float delta, float spent) => transform.localPosition = Vector3.Lerp(from, to, delta));

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the anchored position.
        /// </summary>
        public static UnityAction<float, float> CreateStepTranslate(RectTransform rectTransform, Vector2 from, Vector2 to)
            => new UnityAction<float, float>((float delta, float spent) => rectTransform.anchoredPosition = Vector2.Lerp(from, to, delta));

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the local scale.
        /// </summary>
        public static UnityAction<float, float> CreateStepScale2D(Transform transform, float from, float to)
            => new UnityAction<float, float>((float delta, float spent) => {
                        // Only x and y follow the value; z is forced to 1.
                        float value = Mathf.Lerp(from, to, delta);
                        transform.localScale = new Vector3(value, value, 1);
                    });

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the sprite's color.
        /// </summary>
        public static UnityAction<float, float> CreateStepTint(SpriteRenderer renderer, Color from, Color to)
            => new UnityAction<float, float>((float delta, float spent) => renderer.color = Color.Lerp(from, to, delta));

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the graphic's color.
        /// </summary>
        public static UnityAction<float, float> CreateStepTint(Graphic graphic, Color from, Color to)
            => new UnityAction<float, float>((float delta, float spent) => graphic.color = Color.Lerp(from, to, delta));

        /// <summary>
        /// Creates a step function for the given data 
        /// by dynamically changing the canvas group's alpha.
        /// </summary>
        public static UnityAction<float, float> CreateStepAlpha(CanvasGroup component, float from, float to)
            => new UnityAction<float, float>((float delta, float spent) => component.alpha = Mathf.Lerp(from, to, delta));

        #endregion

        #region Complete Functions

        /// <summary>
        /// Creates a complete function that activates or 
        /// deactivates the given game object.
        /// </summary>
        public static UnityAction CreateCompleteToggleActive(GameObject gameObject, bool active)
            => new UnityAction(() => gameObject.SetActive(active));

        /// <summary>
        /// Creates a complete function that destroys the game object.
        /// </summary>
        public static UnityAction CreateCompleteDestroy(GameObject gameObject)
            => new UnityAction(() => Destroy(gameObject));

        #endregion

        /// <summary>
        /// Calculates a value based on the given delta and the chosen easing.
        /// </summary>
        /// <param name="easing">Any of Penner's easing equations.</param>
        /// <param name="t">Normalised delta time.</param>
        public static float Calculate(TweenEasing easing, float t)
        {
            switch (easing)
            {
                // Linear
                case TweenEasing.Linear: return t;

                // Quadratic
                case TweenEasing.EaseInQuad: return t * t;
                case TweenEasing.EaseOutQuad: return t * (2 - t);
                case TweenEasing.EaseInOutQuad: return t < .5f ? 2 * t * t : -1 + (4 - 2 * t) * t;

                // Cubic
                case TweenEasing.EaseInCubic: return t * t * t;
                // The prefix decrement makes t equal t - 1 for the whole product, e.g. t = 0.5
                // gives -0.125 + 1 = 0.875.
                case TweenEasing.EaseOutCubic: return --t * t * t + 1;
                case TweenEasing.EaseInOutCubic: return t < .5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;

                // Quartic
                case TweenEasing.EaseInQuart: return t * t * t * t;
                case TweenEasing.EaseOutQuart: return 1 - (--t) * t * t * t;
                case TweenEasing.EaseInOutQuart: return t < .5f ? 8 * t * t * t * t : 1 - 8 * (--t) * t * t * t;

                // Quintic
                case TweenEasing.EaseInQuint: return t * t * t * t * t;
                case TweenEasing.EaseOutQuint: return 1 + (--t) * t * t * t * t;
                case TweenEasing.EaseInOutQuint: return t < .5f ? 16 * t * t * t * t * t : 1 + 16 * (--t) * t * t * t * t;
            }

            // Any easing not listed behaves as linear.
            return t;
        }

        void Start()
        {
            if (autoplay)
                Play();
        }

        void Update()
        {
            if (!playing)
                return;

            // Clamping makes the last frame land exactly on duration, so every curve above ends at
            // exactly 1. Time.time is scaled time, so timeScale changes speed and 0 freezes
            // progress.
            float spent = Mathf.Min(Time.time - startTime, duration);

            float ease = Calculate(easing, spent / duration);
            onStep?.Invoke(ease, spent);

            // Callbacks fire only once the clamped time reaches duration; onComplete always runs
            // before onQueue.
            if (spent >= duration)
            {
                onComplete?.Invoke();
                onQueue?.Invoke();

                // Looping restarts from the current frame's time, so any overshoot past duration
                // is dropped.
                if (loop) Play();
                else Stop();
            }
        }

        /// <summary>
        /// Plays the tween from the beginning.
        /// </summary>
        public void Play()
        {
            // Playing again always resets the start, so a running or paused tween restarts from
            // zero.
            startTime = Time.time;
            playing = true;
        }

        /// <summary>
        /// Pauses the tween without resetting it.
        /// </summary>
        public void Pause()
        {
            playing = false;
        }

        /// <summary>
        /// Destroys this tween.
        /// </summary>
        public void Stop()
        {
            Pause();
            // Removes only this component, not its game object; Unity applies the destruction
            // after the current Update.
            Destroy(this);
        }
    }
}
