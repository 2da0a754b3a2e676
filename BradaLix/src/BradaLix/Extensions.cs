using UnityEngine;

namespace BradaLix {
    public static class Extensions {

        public static Color whiteInvisible {
            get {
                Color invWhite = Color.white;
                invWhite.a = 0f;
                return invWhite;
            }
        }

        public static char CharAt(this string s, int i) {
            // Wraps i into range, so -1 gives the last char and length gives the first. An empty
            // string never terminates for a negative i and throws otherwise.
            int length = s.Length;
            while (i < 0)
                i += length;
            while (i >= length)
                i -= length;
            return s[i];
        }

        public static void ToggleChildren(this Transform parent, bool active, bool deep = false) {
            foreach (Transform child in parent) {
                child.gameObject.SetActive(active);

                // Recurses before moving to the next sibling, so the whole subtree is set depth
                // first.
                if (deep)
                    child.ToggleChildren(active, deep);
            }
        }


        /// <summary>
        /// Returns the dot product of color lhs and rhs
        /// </summary>
        public static float Dot(Color lhs, Color rhs) {
            return lhs.r * rhs.r + lhs.g * rhs.g + lhs.b * rhs.b + lhs.a * rhs.a;
        }

        /// <summary>
        /// Translates Color current towards Color target at a constant rate
        /// </summary>
        /// <param name="maxDelta">max step size</param>
        public static Color MoveTowards(Color current, Color target, float maxDelta) {
            // Each channel moves independently by up to maxDelta, so channels may arrive at
            // different times.
            current.r = Mathf.MoveTowards(current.r, target.r, maxDelta);
            current.g = Mathf.MoveTowards(current.g, target.g, maxDelta);
            current.b = Mathf.MoveTowards(current.b, target.b, maxDelta);
            current.a = Mathf.MoveTowards(current.a, target.a, maxDelta);
            return current;
        }

        /// <summary>
        /// Translates Color current towards Color target over x seconds as if it is on a spring
        /// </summary>
        /// <param name="currentVelocity">A color used up dated after every call</param>
        /// <param name="smoothTime">Approximately how many seconds this color will reach target color</param>
        public static Color SmoothDamp(Color current, Color target, ref Color currentVelocity, float smoothTime) {

            // Clamped so omega stays finite; a zero or negative smoothTime would divide by zero
            // below.
            smoothTime = Mathf.Max(0.0001F, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * Time.deltaTime;
            // Polynomial approximation of e^-x, the decay factor for one frame of a critically
            // damped spring.
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);

            // target is rebuilt as current - change, which gives the same value; originalTo keeps
            // the real target for the overshoot check.
            Color change = current - target;
            Color originalTo = target;
            target = current - change;

            Color temp = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            Color output = target + (change + temp) * exp;

            // A positive dot product means the step passed the target, so it snaps to the target
            // to avoid overshoot and oscillation.
            if (Dot(originalTo - current, output - originalTo) > 0f) {
                output = originalTo;
                // Always yields zero velocity here since output equals originalTo; a zero
                // Time.deltaTime would make this 0/0.
                currentVelocity = (output - originalTo) / Time.deltaTime;
            }
            return output;
        }


        public static void PlayLooped(this AudioSource audioSource, AudioClip clip) {
            audioSource.clip = clip;
            audioSource.loop = true;
            audioSource.Play();
        }

        public static void PlayOnce(this AudioSource audioSource, AudioClip clip) {
            audioSource.clip = clip;
            audioSource.loop = false;
            audioSource.Play();
        }

        public static void StopAndReset(this AudioSource audioSource) {
            audioSource.Stop();
            audioSource.loop = false;
            // Clearing clip means a later Play without a new clip has nothing to play.
            audioSource.clip = null;
        }
    }
}
