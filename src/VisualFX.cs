/*
 * Base for effects that run a coroutine for the attached particle system's duration divided by
 * speed. Play allows one run at a time: OnStart, then OnUpdate each frame with time normalized
 * below 1, then OnEnd. After that the object deactivates itself, so a Spawner can reuse it.
 * Subclasses read Inspector curves by name through EvaluateControlCurve.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public abstract class VisualFX : MonoBehaviour
{
    protected ParticleSystem parts;
    protected float duration;

    [SerializeField] protected float speed;

    [SerializeField] protected ControlCurve[] curves;

    protected abstract void OnUpdate(float normalizedTime);
    protected abstract void OnStart();
    protected abstract void OnEnd();

    public float Pduration => duration;

    protected virtual void Awake()
    {
        parts = GetComponent<ParticleSystem>();
        duration = parts.main.duration;
    }

    /// <summary>
    /// Non-null while a run is in progress, so a second Play during a run is ignored.
    /// </summary>
    private Coroutine play;

    public void Play()
    {
        if (play != null) return;
        play = StartCoroutine(PlayProcess());
    }

    private IEnumerator PlayProcess()
    {
        OnStart();
        // With duration 2 and speed 4 the run lasts 0.5 s, and a frame at i = 0.25 passes 0.5.
        // OnUpdate never receives 1.
        for (float i = 0; i < duration / speed; i += Time.deltaTime)
        {
            OnUpdate(i / (duration / speed));
            yield return null;
        }

        OnEnd();
        gameObject.SetActive(false);
        play = null;
    }

    protected bool EvaluateControlCurve(string name, float x, out float y)
    {
        // Takes the first curve with the name; a missing name gives y = 0 and false.
        ControlCurve usableCurve = curves.FirstOrDefault(c1 =>  c1.name == name);
        if (usableCurve == null)
        {
            y = 0;
            return false;
        }
        y = usableCurve.curve.Evaluate(x);
        return true;
    }

    protected bool EvaluateControlCurve(string name, float x, float lerpFactor, out float y)
    {
        ControlCurve usableCurve = curves.FirstOrDefault(c1 => c1.name == name);
        if (usableCurve == null)
        {
            y = 0;
            return false;
        }
        // lerpFactor blends between the two curves or constants of a two-valued MinMaxCurve.
        y = usableCurve.curve.Evaluate(x, lerpFactor);
        return true;
    }
}
