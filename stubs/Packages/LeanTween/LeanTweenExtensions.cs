// Stand-in for the LeanTween extension methods (LeanTween): Transform.LeanMove/LeanScale/..., CanvasGroup.LeanAlpha.
using UnityEngine;

/// <summary>Shorthands that start LeanTween tweens from a Transform or CanvasGroup.</summary>
public static class LeanTweenExtensions
{
    public static LTDescr LeanMove(this Transform transform, Vector3 to, float time) => LeanTween.move(transform.gameObject, to, time);

    public static LTDescr LeanMoveLocal(this Transform transform, Vector3 to, float time) => LeanTween.moveLocal(transform.gameObject, to, time);

    public static LTDescr LeanMoveLocalY(this Transform transform, float to, float time) => LeanTween.moveLocalY(transform.gameObject, to, time);

    public static LTDescr LeanRotate(this Transform transform, Vector3 to, float time) => LeanTween.rotate(transform.gameObject, to, time);

    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time) => LeanTween.scale(transform.gameObject, to, time);

    public static LTDescr LeanAlpha(this CanvasGroup canvasGroup, float to, float time) => LeanTween.alphaCanvas(canvasGroup, to, time);
}
