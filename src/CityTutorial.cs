/*
 * Abstract base for city tutorials: subclasses implement Begin and End and may override the two
 * coroutines, which by default just wait one frame.
 */
using System.Collections;
using UnityEngine;

///<summary>
/// Represents a city tutorial.
/// </summary>
public abstract class CityTutorial : MonoBehaviour
{
    public abstract void Begin();
    public abstract void End();

    public virtual IEnumerator BeginCoroutine()
    {
        yield return null;
    }
    
    public virtual IEnumerator EndCoroutine()
    {
        yield return null;
    }
}
