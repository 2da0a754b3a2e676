/*
 * Keeps a badge pulsing and tinted. Start begins a self-repeating alpha tween on the CanvasGroup,
 * and Update copies the equipped model's UI color onto the image, assigning it only when it
 * differs.
 */
using UnityEngine;
using UnityEngine.UI;

using Tweens;

namespace BradaLix.UI.Menu
{
    public sealed class MenuBadge : MonoBehaviour
    {
        [SerializeField] private Image image;

        private void Blink()
        {
            var group = GetComponent<CanvasGroup>();
            // Fades to half alpha over one second and then back to full. The second tween's
            // completion calls Blink again, so the pulse repeats indefinitely.
            TweenManager.AddTween(gameObject, "blink", true, false, 1.0f, TweenEasing.EaseInOutCubic, Tween.CreateStepAlpha(group, group.alpha, 0.5f), () => {
                TweenManager.AddTween(gameObject, "blink", true, false, 1.0f, TweenEasing.EaseInQuad, Tween.CreateStepAlpha(group, group.alpha, 1.0f), Blink);
            });
        }
        
        private void Start()
        {
            Blink();
        }

        private void Update()
        {
            if (image.color != (Color) Environment.equipped.model.colors.ui)
                image.color = Environment.equipped.model.colors.ui;
        }
    }
}
