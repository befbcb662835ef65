/*
 * Asset wrapping one Personalization.Restrictions value that is filled in through the inspector.
 */
using UnityEngine;
using Personalization;

[CreateAssetMenu(fileName = "Restrictions", menuName = "Scriptable Objects/Restrictions", order = 1)]
public class Restrictions : ScriptableObject
{
    public Personalization.Restrictions restrictions;
}
