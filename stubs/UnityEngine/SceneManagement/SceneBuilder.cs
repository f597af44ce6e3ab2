// The stand-in engine's scene builder (scenes are not written): a scene's root is a GameObject with
// the scene's controller, found by name, whose null serialized references are filled with blank objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneBuilder
    {
        /// <summary>The scenes whose root components are not named "{scene}Controller".</summary>
        public static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
        {
            // The boot scene's data store and video ad objects are kept for the whole run: the game finds
            // them later with FindObjectOfType ("A+B": one object holding both components).
            // The relay of the named loggers comes first, so that it hears the other objects' Awake.
            // The full-screen ads are found by tag ("A+B#Tag"): the cleaning's flyer ads, Home's and the debug panel's.
            // SSCameraSizeManager keeps itself and computes the SSCamera cameras' size from the screen.
            ["Boot"] = new[] { "DebugLogPresenter+DontDestroyOnLoadObject", "DataStore+DontDestroyOnLoadObject", "BootToSplash",
                "MaioVideo+DontDestroyOnLoadObject", "ApplovinVideo+DontDestroyOnLoadObject", "AtsurilaAdbrix",
                "ApplovinInterstitial+DontDestroyOnLoadObject#ApplovinInterstitial", "AdmobInterstitial+DontDestroyOnLoadObject#AdmobInterstitial",
                "AdmobInterstitial+DontDestroyOnLoadObject#AdmobInterstitialNative", "NendInterstitial+DontDestroyOnLoadObject#NendInterstitial",
                "NendFullboard+DontDestroyOnLoadObject#NendInterstitialNative", "FANInterstitial+DontDestroyOnLoadObject#FANInterstitial",
                "AdmobRewardVideo+DontDestroyOnLoadObject", "CustomUrlScheme+DontDestroyOnLoadObject", "SSCameraSizeManager" },
            // The splash plays while Invoke loads the asset bundle manifest and then opens Title.
            ["Splash"] = new[] { "SplashController", "InvokeController" },
            ["VisitingFriend"] = new[] { "VisitFriendController" },
            ["Minigames"] = new[] { "MinigameController" },
            ["Puzzle"] = new[] { "UI_Puzzle" },
            // ShopSelecter pages between the shop and the interior shop ("/ShopInterior" in Parts).
            ["Shop"] = new[] { "ShopController", "ShopSelecter" },
            // HomeController gets the room and scoring controllers with GetComponent, PutToyController the room's.
            // HomeAdController shows Home's interstitial.
            ["Home"] = new[] { "HomeController+RoomController+RoomScoringController+PutToyController", "HomeAdController" },
            // Tutorial3Controller.Awake reads the room that FloorController's Awake loads: the floor wakes first.
            ["Tutorial3"] = new[] { "FloorController", "Tutorial3Controller" },
        };

        /// <summary>Scene objects that the code shows to hold a component: scene -> (path, component, active at load).
        /// A path without "/" is a field of a root component that holds the object: SplashController's "core"
        /// object holds Core and is switched on in its Start. "field/Name" is a child of that object and "/Name"
        /// a root object, found by name: DialogManager and AppMain.ShowLoading look for "UILoadingCamera" (used
        /// in every scene, so kept under Core) or else "UICamera" (which only the Home scene holds);
        /// AppMain.UpdateHeader finds the header and footer under "UI". "field/field2" puts the object of a root
        /// component's field2 under field's, switched on or off as given ("/field2" leaves it where it is): a list's item
        /// template in its list, whose other children the code clears. "Name*N" makes N such objects.</summary>
        public static readonly Dictionary<string, (string path, string component, bool active)[]> Parts =
            new Dictionary<string, (string, string, bool)[]>
            {
                ["Splash"] = new[] { ("core", "Cymemex.Framework.Core", false), ("core/UILoadingCamera", "Camera", true) },
                ["Home"] = new[] { ("/UICamera", "Camera", true), ("/UI", "UI_Header+UI_Footer", true),
                    ("/RoomCamera", "Camera", true), ("/SSCamera(Obj)", "Camera", true) },  // RoomController.CreateRoomImage draws the room with them
                // The puzzle pieces find "UICamera"; the loading and game panels find their ad banners under "Ad". The game
                // panel is off until a level is played (its fields are found when it is given the level), the menu until it is
                // opened from the game (it finds the game's piece mover when it wakes).
                ["Puzzle"] = new[] { ("/UICamera", "Camera", true), ("/Ad", "", true), ("game", "App.UI.UI_PuzzleGame", false), ("/menu", "", false) },
                ["Shop"] = new[] { ("objOyatuList/oyatuItemOriginal", "", false), ("/ShopInterior", "ShopController", true) },
                ["Gacha"] = new[] { ("objTopGacha/gachaTopItemOriginal", "", false), ("objDrawGacha/gachaElectItemOriginal", "", false),
                    ("objDrawGacha/gachaElectCoinItemOriginal", "", false), ("/UI", "UI_Header", true) },
                // CleaningController.MainGame takes one piece of the trash away every 5 s of its 32 s.
                ["Cleaning"] = Enumerable.Range(1, 6).Select(i => ("trash/Trash" + i, "UnityEngine.UI.Image", true)).ToArray(),
                // RoomRankingController.SetRoomScores fills the 100 ranking rows it finds under itemHolder.
                ["RoomRanking"] = new[] { ("itemHolder/Item*100", "UI_DialogRoomRankingItem", true) },
            };

        /// <summary>Array fields of a root component that the scene fills with objects of its other fields, in order:
        /// scene -> (array field, fields). FriendController.OnTabPress shows Tabs[cate], cate being the tab's order.</summary>
        public static readonly Dictionary<string, (string array, string[] fields)[]> Lists = new Dictionary<string, (string, string[])[]>
        {
            ["Friend"] = new[] { ("Tabs", new[] { "RecommendedTab", "FollowsTab", "FollowersTab", "ProfileTab", "HistoryTab" }) },
        };

        /// <summary>Where a scene places a root component's field object (local position): the roulette's pointer
        /// stands over the wheel's rim (radius 220 in RouletteController.OnDrawCircle), at the top.</summary>
        public static readonly Dictionary<string, (string field, Vector3 position)[]> Places = new Dictionary<string, (string, Vector3)[]>
        {
            ["Roulette"] = new[] { ("indicator", new Vector3(0, 200, 0)) },
        };

        /// <summary>The root components of the scene built last.</summary>
        public static List<Component> Controllers { get; private set; } = new List<Component>();

        /// <summary>Component types of which a scene holds one object that its scripts share: scene -> type names (the
        /// roots' components are such objects too). Home's controllers all read the one room of its FloorController.</summary>
        public static readonly Dictionary<string, string[]> Singles = new Dictionary<string, string[]>
        {
            ["Home"] = new[] { "FloorController", "CharacterManager", "PresentRackController", "HomeDialogController", "Script_SpriteStudio_ManagerDraw" },
            // The AppLovin video and interstitial share the one SDK listener (ApplovinCommon sets it up once).
            ["Boot"] = new[] { "ApplovinCommon" },
            // The puzzle's in-game menu sells the puzzle chosen on the select panel.
            ["Puzzle"] = new[] { "UI_PuzzleSelect" },
        };

        /// <summary>Builds the named scene's objects, all of them before the roots wake; SceneManager.LoadScene calls it.
        /// A scene without a main camera gets one ("Main Camera", tagged MainCamera, as the engine makes for a new scene).</summary>
        public static void Build(string scene)
        {
            var names = Roots.TryGetValue(scene, out var r) ? r : new[] { scene + "Controller" };
            Parts.TryGetValue(scene, out var parts);
            parts = parts ?? new (string, string, bool)[0];
            var controllers = Controllers = new List<Component>();
            var roots = new List<GameObject>();
            Blank.Singles.Clear();
            foreach (var single in Singles.TryGetValue(scene, out var ss) ? ss : new string[0]) Blank.Singles[ProjectTypes.Find(single)] = null;
            foreach (var tagged in names)
            {
                var entry = tagged.Split('#')[0];
                var name = entry.Split('+')[0];
                var type = ProjectTypes.Find(name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Scene " + scene + ": no component " + name);
                    continue;
                }
                var root = new GameObject(type.Name) { blank = true, tag = tagged.Contains('#') ? tagged.Split('#')[1] : "Untagged" };
                root.SetActiveQuiet(false);
                var controller = root.AddComponent(type);
                controllers.Add(controller);
                var others = entry.Split('+').Skip(1).Select(more => root.AddComponent(ProjectTypes.Find(more))).ToList();
                foreach (var c in others.Prepend(controller)) Blank.Singles[c.GetType()] = c;
                foreach (var c in others) Blank.Fill(c, Blank.Depth);
                foreach (var (path, component, active) in parts)
                    if (!path.Contains("/")) AddPart(controller, path, component, active);
                Blank.Fill(controller, Blank.Depth);
                foreach (var (array, fields) in Lists.TryGetValue(scene, out var lists) ? lists : new (string, string[])[0])
                    if (Field(controller, array) is System.Reflection.FieldInfo f && f.FieldType.IsArray)
                    {
                        var items = Array.CreateInstance(f.FieldType.GetElementType(), fields.Length);
                        for (int i = 0; i < fields.Length; i++) items.SetValue(Field(controller, fields[i])?.GetValue(controller), i);
                        f.SetValue(controller, items);
                    }
                roots.Add(root);
            }
            foreach (var (path, component, active) in parts)
            {
                if (!path.Contains("/")) continue;
                var slash = path.LastIndexOf('/');
                var holder = controllers.Select(c => Field(c, path.Substring(0, slash))?.GetValue(c)).FirstOrDefault(v => v != null);
                var parent = (holder as GameObject)?.transform ?? (holder as Component)?.transform;
                var name = path.Substring(slash + 1).Split('*');
                for (var i = 0; i < (name.Length > 1 ? int.Parse(name[1]) : 1); i++)
                {
                    var own = controllers.Select(c => Field(c, name[0])?.GetValue(c)).FirstOrDefault(v => v != null);
                    var go = own as GameObject ?? (own as Component)?.gameObject;
                    if (own == null) { go = new GameObject(name[0]) { blank = true }; go.SetActive(false); }
                    if (parent != null) go.transform.SetParent(parent, false);
                    if (own != null) { go.SetActive(active); continue; }
                    foreach (var n in component.Split('+')) if (ProjectTypes.Find(n) is Type t) Blank.Fill(go.AddComponent(t), Blank.Depth);
                    go.SetActive(active);
                }
            }
            if (Places.TryGetValue(scene, out var places))
                foreach (var (field, position) in places)
                    if (controllers.Select(c => Field(c, field)?.GetValue(c)).FirstOrDefault(v => v != null) is Component at) at.transform.localPosition = position;
            foreach (var root in roots) root.SetActive(true);
            Blank.Singles.Clear();
            if (Camera.main == null) new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera", blank = true };
        }

        static System.Reflection.FieldInfo Field(Component c, string name)
        {
            return name.Length == 0 ? null : c.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        }

        static void AddPart(Component controller, string field, string component, bool active)
        {
            var f = Field(controller, field);
            if (f == null) return;
            var type = ProjectTypes.Find(component);
            if (type == null) { Debug.LogWarning("Scene part " + field + ": no component " + component); return; }
            var go = new GameObject(field) { blank = true };
            go.SetActive(false);
            var c = go.AddComponent(type);
            Blank.Fill(c, Blank.Depth);
            f.SetValue(controller, f.FieldType == typeof(GameObject) ? (object)go : c);
            if (active) go.SetActive(true);
        }
    }
}
