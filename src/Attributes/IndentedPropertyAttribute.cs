/*
 * Base attribute giving derived property attributes a shared public indent.
 */
using UnityEngine;

namespace Attributes
{
    public class IndentedPropertyAttribute : PropertyAttribute
    {
        public int indent;
    }
}
