// The stand-in engine's scene builder (scenes are not written): a scene's root is a GameObject with
// the scene's controller, found by name, whose null serialized references are filled with blank objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneBuilder
    {
        /// <summary>The scenes whose root components are not named "{scene}Controller".</summary>
        public static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
        {
            ["Boot"] = new[] { "DataStore", "BootToSplash" },
            // The splash plays while Invoke loads the asset bundle manifest and then opens Title.
            ["Splash"] = new[] { "SplashController", "InvokeController" },
            ["VisitingFriend"] = new[] { "VisitFriendController" },
            ["Minigames"] = new[] { "MinigameController" },
            ["Puzzle"] = new[] { "UI_PuzzleGallary" },
        };

        /// <summary>Scene objects that the code shows to hold a component: scene -> (field of a root component, component,
        /// active at load). SplashController's "core" object holds Core and is switched on in its Start.</summary>
        public static readonly Dictionary<string, (string field, string component, bool active)[]> Parts =
            new Dictionary<string, (string, string, bool)[]>
            {
                ["Splash"] = new[] { ("core", "Cymemex.Framework.Core", false) },
            };

        /// <summary>Builds the named scene's objects; SceneManager.LoadScene calls it.</summary>
        public static void Build(string scene)
        {
            var names = Roots.TryGetValue(scene, out var r) ? r : new[] { scene + "Controller" };
            foreach (var name in names)
            {
                var type = ProjectTypes.Find(name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Scene " + scene + ": no component " + name);
                    continue;
                }
                var root = new GameObject(type.Name);
                root.SetActiveQuiet(false);
                var controller = root.AddComponent(type);
                if (Parts.TryGetValue(scene, out var parts))
                    foreach (var (field, component, active) in parts) AddPart(controller, field, component, active);
                Blank.Fill(controller, Blank.Depth);
                root.SetActive(true);
            }
        }

        static void AddPart(Component controller, string field, string component, bool active)
        {
            var f = controller.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f == null) return;
            var type = ProjectTypes.Find(component);
            if (type == null) { Debug.LogWarning("Scene part " + field + ": no component " + component); return; }
            var go = new GameObject(field);
            go.SetActive(false);
            var c = go.AddComponent(type);
            Blank.Fill(c, Blank.Depth);
            f.SetValue(controller, f.FieldType == typeof(GameObject) ? (object)go : c);
            if (active) go.SetActive(true);
        }
    }
}
