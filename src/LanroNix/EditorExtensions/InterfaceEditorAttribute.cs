using System;
using UnityEngine;

namespace LanroNix.EditorExtensions
{
    /// <summary>In the editor, limits an object field to objects that implement the interface.</summary>
    public class InterfaceEditorAttribute : PropertyAttribute
    {
        public InterfaceEditorAttribute(Type interfaceType)
        {
        }
    }
}
