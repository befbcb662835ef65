// Stand-in for LeanTween (LeanTween): starts, cancels, pauses and runs tweens, one step per engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

/// <summary>
/// Tween engine. Tweens advance on StandIn.OnFrame by Time.deltaTime (or unscaled time), set
/// their end value on the last step and then call onComplete. A tween whose object has been
/// destroyed is dropped.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static bool hooked;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.position), Of(to), v => t.position = V3(v));
    }

    /// <summary>Moves to where the given transform is when the tween begins.</summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = null;
        d = Add(gameObject, time, () =>
        {
            d.to = Of(to.position);
            return Of(t.position);
        }, default, v => t.position = V3(v));
        return d;
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Add(rectTrans.gameObject, time, () => Of(rectTrans.anchoredPosition.x), Of(to), v =>
        {
            Vector2 p = rectTrans.anchoredPosition;
            p.x = v.X;
            rectTrans.anchoredPosition = p;
        });
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Add(rectTrans.gameObject, time, () => Of(rectTrans.anchoredPosition.y), Of(to), v =>
        {
            Vector2 p = rectTrans.anchoredPosition;
            p.y = v.X;
            rectTrans.anchoredPosition = p;
        });
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localPosition.x), Of(to), v =>
        {
            Vector3 p = t.localPosition;
            p.x = v.X;
            t.localPosition = p;
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localPosition.y), Of(to), v =>
        {
            Vector3 p = t.localPosition;
            p.y = v.X;
            t.localPosition = p;
        });
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localPosition.z), Of(to), v =>
        {
            Vector3 p = t.localPosition;
            p.z = v.X;
            t.localPosition = p;
        });
    }

    /// <summary>Turns to the given world Euler angles, each axis the short way round.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        LTDescr d = null;
        d = Add(gameObject, time, () =>
        {
            Vector3 e = t.eulerAngles;
            d.to = new V4(e.x + DeltaAngle(e.x, to.x), e.y + DeltaAngle(e.y, to.y), e.z + DeltaAngle(e.z, to.z), 0f);
            return Of(e);
        }, Of(to), v => t.eulerAngles = V3(v));
        return d;
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localEulerAngles.z), Of(to), v =>
        {
            Vector3 e = t.localEulerAngles;
            e.z = v.X;
            t.localEulerAngles = e;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localScale), Of(to), v => t.localScale = V3(v));
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localScale.y), Of(to), v =>
        {
            Vector3 s = t.localScale;
            s.y = v.X;
            t.localScale = s;
        });
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Add(rectTrans.gameObject, time, () => Of(rectTrans.sizeDelta), Of(to), v => rectTrans.sizeDelta = new Vector2(v.X, v.Y));
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, () => Of(canvasGroup.alpha), Of(to), v => canvasGroup.alpha = v.X);
    }

    /// <summary>Tweens the color of the UI graphic on the object (if any).</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        // Unlike LeanTween, whose GameObject overload tints the material of the object's renderer,
        // this stub tweens only a UI Graphic and does nothing when there is none.
        Graphic graphic = gameObject.GetComponent<Graphic>();
        return Add(gameObject, time, () => Of(graphic != null ? graphic.color : Color.white), Of(to), v =>
        {
            if (graphic != null)
            {
                graphic.color = new Color(v.X, v.Y, v.Z, v.W);
            }
        });
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return color(rectTrans.gameObject, to, time);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Start(null, time, Of(from), Of(to));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Start(gameObject, time, Of(from), Of(to));
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return Start(gameObject, time, Of(from), Of(to));
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        return Start(gameObject, time, Of(from), Of(to));
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        return Start(gameObject, time, Of(from), Of(to));
    }

    public static LTSeq sequence(bool initSequence = true)
    {
        return new LTSeq();
    }

    /// <summary>Drops every tween on the object without calling onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject));
    }

    public static void cancel(RectTransform rectTrans)
    {
        cancel(rectTrans.gameObject);
    }

    public static bool isTweening(GameObject gameObject)
    {
        return tweens.Exists(d => ReferenceEquals(d.target, gameObject));
    }

    public static void pause(GameObject gameObject)
    {
        tweens.ForEach(d => d.paused |= ReferenceEquals(d.target, gameObject));
    }

    public static void resume(GameObject gameObject)
    {
        tweens.ForEach(d => d.paused &= !ReferenceEquals(d.target, gameObject));
    }

    /// <summary>
    /// Only code in the same assembly can call this, unlike LeanTween, where moveLocal is public;
    /// the Transform.LeanMoveLocal extension still reaches it.
    /// </summary>
    internal static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Of(t.localPosition), Of(to), v => t.localPosition = V3(v));
    }

    private static LTDescr Add(GameObject target, float time, Func<V4> getFrom, V4 to, Action<V4> set)
    {
        LTDescr d = Start(target, time, default, to);
        d.getFrom = getFrom;
        d.set = set;
        return d;
    }

    private static LTDescr Start(GameObject target, float time, V4 from, V4 to)
    {
        if (!hooked)
        {
            hooked = true;
            StandIn.OnFrame += Update;
            StandIn.OnReset += tweens.Clear;
        }
        LTDescr d = new LTDescr { target = target, hasTarget = target != null, time = time, from = from, to = to };
        // The list has no cap here, unlike LeanTween, which has a fixed number of tween slots and
        // logs an error once they are all in use.
        tweens.Add(d);
        return d;
    }

    private static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (tweens.Contains(d) && d.Step())
            {
                tweens.Remove(d);
            }
        }
    }

    private static float DeltaAngle(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return d;
    }

    private static V4 Of(float f) => new V4(f, 0f, 0f, 0f);

    private static V4 Of(Vector2 v) => new V4(v.x, v.y, 0f, 0f);

    private static V4 Of(Vector3 v) => new V4(v.x, v.y, v.z, 0f);

    private static V4 Of(Color c) => new V4(c.r, c.g, c.b, c.a);

    private static Vector3 V3(V4 v) => new Vector3(v.X, v.Y, v.Z);
}
