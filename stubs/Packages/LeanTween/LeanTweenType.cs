// Stand-in for LeanTweenType (LeanTween): the ease curves a tween can use.
/// <summary>Ease of a tween; linear is the default.</summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInExpo,
    easeOutExpo,
    easeOutBack,
    easeOutBounce,
    easeInOutBounce,
    easeOutElastic,
    animationCurve,
}
