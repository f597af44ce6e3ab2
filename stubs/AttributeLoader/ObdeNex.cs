// Replacement for the attribute loader under its other namespace (ObdeNex.AttributeLoader): the same
// loader and attributes as LSLibrary.AttributeLoader, under the names that src/ uses from here.
using UnityEngine;

namespace ObdeNex.AttributeLoader
{
    public class ChildComponentAttribute : LSLibrary.AttributeLoader.ChildComponentAttribute
    {
        public ChildComponentAttribute(string path = null, bool must = true) : base(path, must) { }
        public ChildComponentAttribute(bool must) : base(must) { }
    }

    public class ChildComponentsAttribute : LSLibrary.AttributeLoader.ChildComponentsAttribute
    {
        public ChildComponentsAttribute(bool traverse = false) : base(traverse) { }
        public ChildComponentsAttribute(string path, bool traverse = false) : base(path, traverse) { }
    }

    public class RegexFindAttribute : LSLibrary.AttributeLoader.RegexFindAttribute { }
    public class CurrentComponentAttribute : LSLibrary.AttributeLoader.CurrentComponentAttribute { }

    public class ResourcesObjectAttribute : LSLibrary.AttributeLoader.ResourcesObjectAttribute
    {
        public ResourcesObjectAttribute(string path) : base(path) { }
    }

    public class AttributeLoaderBaseBehaviour : LSLibrary.AttributeLoader.AttributeLoaderBaseBehaviour { }

    public static class AttributeLoader
    {
        public static void Load(MonoBehaviour target, bool includeInactive = true) { LSLibrary.AttributeLoader.AttributeLoader.Load(target, includeInactive); }
    }
}
