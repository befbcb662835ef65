/*
 * A click loads the Scene Redirector asset from Resources and calls ToUlumina1 on it.
 */
using UnityEngine;

public class ToCityButton : ButtonOverride
{
    protected override void Execute()
    {
        Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
    }
}
