// Stands in for Odin Inspector / Odin Serializer (Sirenix): the inspector attributes and SerializedMonoBehaviour the scripts use; the attributes carry no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width = 0f) { }
    }

    public class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    public class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter) { }
    }

    public class HideLabelAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class ShowInInspectorAttribute : Attribute { }
    public class ButtonAttribute : Attribute { }

    // Odin also serializes dictionaries of these (the engine stand-in's Instantiate copies them).
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}

// Imported by the scripts; none of its members are used.
namespace Sirenix.Serialization { }
