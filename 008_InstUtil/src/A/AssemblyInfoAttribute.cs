/*
 * Marks an assembly; the constructor's string argument is discarded.
 */
using System;

namespace A
{
    [AttributeUsage (AttributeTargets.Assembly)]
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute (string str)
        {
        }
    }
}
