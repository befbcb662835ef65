// Stand-in for UnityEngine.MissingReferenceException (thrown when a script touches a destroyed object).
using System;

namespace UnityEngine
{
    /// <summary>A member of a destroyed GameObject or Component was used; the object still compares equal to null.</summary>
    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
