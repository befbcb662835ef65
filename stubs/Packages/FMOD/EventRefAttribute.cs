// Stand-in for FMODUnity.EventRefAttribute (FMOD for Unity): marks a string as an event path.
using System;

namespace FMODUnity
{
    /// <summary>Marks a string field or constant as an FMOD event path (editor hint only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
