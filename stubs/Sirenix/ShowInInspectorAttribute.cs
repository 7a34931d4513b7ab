// Stand-in for the Odin Inspector attribute ShowInInspector: an editor-only marker with no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
