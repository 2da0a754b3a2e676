namespace Tweens
{
    /// <summary>
    /// Penner's easing curves a tween can follow; the back and elastic ones are not listed in
    /// Tween.Calculate and behave as linear there.
    /// </summary>
    public enum TweenEasing
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuart,
        EaseOutQuart,
        EaseInOutQuart,
        EaseInQuint,
        EaseOutQuint,
        EaseInOutQuint,
        EaseOutBack,
        EaseOutElastic
    }
}
