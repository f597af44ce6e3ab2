// Stands in for the namespaces of libraries that src/ files import with a using line but take
// nothing from (SimpleJSON, TouchScript's gestures, the standard image effects). A namespace is
// only seen by another assembly through a type in it, hence one empty internal marker class each.
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace TouchScript.Gestures { internal static class NamespaceMarker { } }
namespace UnityStandardAssets.ImageEffects { internal static class NamespaceMarker { } }
