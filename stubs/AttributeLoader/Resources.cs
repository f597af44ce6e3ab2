// Replacement for the attribute loader's ResourcesObject loading (LSLibrary.AttributeLoader):
// the path is loaded with the engine's Resources.Load.
using UnityEngine;

namespace LSLibrary.AttributeLoader
{
    public static partial class AttributeLoader
    {
        static partial void LoadResourcePart(string path, ref Object found) { found = Resources.Load(path); }
    }
}
