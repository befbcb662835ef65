// Stand-in for LTSeq (LeanTween): runs appended tweens one after another.
/// <summary>A sequence: each appended tween starts when the ones before it have ended.</summary>
public class LTSeq
{
    private float totalTime;

    public LTSeq append(LTDescr tween)
    {
        tween.delay += totalTime;
        totalTime = tween.delay + tween.time;
        return this;
    }
}
