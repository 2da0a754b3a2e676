/*
 * Extension methods on GameObject that manage its Tween components, matched by their name field.
 * Lookups scan the object's Tween components. AddTween either stops an existing tween of the same
 * name or chains the new one behind it. The stop helpers halt one tween or all of them. Chaining
 * only works if the older tween invokes its onQueue callback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Tweens {
    public static class TweenManager {
        //utilities
        public static Tween[] GetTweens(this GameObject gameObject) {
            return (gameObject.GetComponents<Tween>());
        }
        public static Tween GetTween(this GameObject gameObject, string name) {
            Tween[] tweens = gameObject.GetTweens();

            foreach(Tween tween in tweens) {
                // Returns the first match in GetComponents order. With duplicate names, AddTween
                // stops or queues behind only that first tween.
                if(tween.name == name) return(tween);
            }

            return(null);
        }

        //interaction
        public static Tween AddTween(this GameObject gameObject, string name, bool autoplay, bool queue, float duration,
            TweenEasing easing = TweenEasing.Linear, UnityAction<float, float> onStep = null, UnityAction onComplete = null) {

            Tween oldTween = gameObject.GetTween(name);
            // Without queue, an existing same-named tween is stopped before the new one is added.
            // With queue, it keeps running.
            if(oldTween != null && !queue) oldTween.Stop();

            Tween tween = gameObject.AddComponent<Tween>();

            // A queued tween must not autoplay; the running tween's onQueue callback starts it
            // instead. Without autoplay, no callback is set and the caller starts it.
            if(oldTween != null && queue && autoplay) {
                autoplay = false;
                oldTween.onQueue = () => {
                    tween.Play();
                };
            }

            tween.name = name;
            tween.autoplay = autoplay;
            tween.duration = duration;
            tween.easing = easing;
            tween.onStep = onStep;
            tween.onComplete = onComplete;
            return(tween);
        }
        public static Tween AddLoopTween(this GameObject gameObject, string name, bool autoplay, bool queue, float duration,
            TweenEasing easing = TweenEasing.Linear, UnityAction<float, float> onStep = null, UnityAction onComplete = null) {

            Tween t = AddTween(gameObject, name, autoplay, queue, duration, easing, onStep, onComplete);
            // Loop is set on the tween after AddTween has configured and returned it.
            t.loop = true;
            return(t);
        }

        //container
        public static void StopTweens(this GameObject gameObject) {
            Tween[] tweens = gameObject.GetTweens();
            // Stops every Tween on the object, whatever its name.
            foreach(Tween tween in tweens) tween.Stop();
        }
        public static void StopTween(this GameObject gameObject, string name) {
            Tween tween = gameObject.GetTween(name);
            if(tween != null) tween.Stop();
        }
    }
}
