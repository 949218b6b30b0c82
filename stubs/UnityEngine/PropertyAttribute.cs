// Stand-in for UnityEngine.PropertyAttribute: the base of attributes that change how the editor draws a field.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
