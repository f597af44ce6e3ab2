// Stands in for the namespaces of libraries that src/ files import with a using line but take
// nothing from (SimpleJSON, TouchScript's gestures, the standard image effects, SuperStack,
// ListExtension, the puzzle kit's scene namespace). A namespace is only seen by another assembly
// through a type in it, hence one empty internal marker class in each.
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace TouchScript.Gestures { internal static class NamespaceMarker { } }
namespace UnityStandardAssets.ImageEffects { internal static class NamespaceMarker { } }
namespace SuperStack { internal static class NamespaceMarker { } }
namespace ListExtension { internal static class NamespaceMarker { } }
namespace com.miveno.puzzlekids.PuzzleScene { internal static class NamespaceMarker { } }
