// Stand-in for the engine's Resources: text assets read from the folder src/Resources/ (a setting),
// and for art and prefabs that are not there, a blank object of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static string root;
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        /// <summary>The Resources folder; by default src/Resources found by walking up from the app's folder.</summary>
        public static string Root
        {
            get { return root ?? (root = FindRoot()); }
            set { root = value; loaded.Clear(); }
        }

        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var src = Path.Combine(dir.FullName, "src");
                if (Directory.Exists(Path.Combine(src, "Resources")) || File.Exists(Path.Combine(src, "Assembly-CSharp.csproj")))
                    return Path.Combine(src, "Resources");
            }
            return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (loaded.TryGetValue(key, out var cached) && cached) return cached;
            var file = textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            Object asset;
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            else if (file != null || systemTypeInstance == typeof(TextAsset)) return null;
            else asset = Blank.Asset(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, Path.GetFileName(path));
            if (asset != null) loaded[key] = asset;
            return asset;
        }
    }

    /// <summary>
    /// Blank objects for what the scenes, prefabs and art held: a blank asset of a type, a prefab
    /// (a GameObject kept out of the scene), and the filling of a component's null serialized references.
    /// A blank GameObject stands for a prefab or scene object that is not written, so it holds what it is
    /// asked for: GetComponent adds a missing concrete component, Transform.Find makes missing children,
    /// and the attribute loader's single child paths are found that way.
    /// </summary>
    public static class Blank
    {
        /// <summary>How deep Fill goes into the components it creates.</summary>
        public static int Depth = 4;

        /// <summary>Base types whose serialized references are prefabs, not scene objects: the project's
        /// DialogManager.OpenDialog takes every UI_Dialog as a prefab and instantiates it.</summary>
        public static readonly HashSet<string> PrefabBases = new HashSet<string> { "UI_Dialog" };

        /// <summary>What the code shows a referenced prefab (or scene object) to hold: "Type.field" (or a child, "Type.field/A/B") -> component.
        /// AppMain.ShowLoading sets the worldCamera of the Canvas on its uiConnectingPrefab's copies; the stock list's scroll views are
        /// recycling lists from the load (its Start switches some off before their first use).</summary>
        public static readonly Dictionary<string, string> PrefabParts = new Dictionary<string, string>
        {
            ["AppMain.uiConnectingPrefab"] = "Canvas",
            ["CleaningController.chirashiPrefab"] = "DoTweenControllerEx",  // UI_Chirashi turns clickable once its tweens complete
            ["StockListController.scrollView"] = "UI_ScrollExt",
            ["UI_WindowCustomController.prefabWindow"] = "UI_WindowCustom",  // its Start casts the window to it (made in place of the field's type)
            // UI_DialogStartDashBonus takes its days by these names from its children (ChildComponents).
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (1)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (2)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (3)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (4)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (5)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (6)"] = "UI_DialogStartDashBonusDay",
            ["HomeDialogController.DialogStartDashBonus/Contents/Days/LoginDay (7)"] = "UI_DialogStartDashBonusDay",
            // UI_DialogComebackBonus likewise (ChildComponents, traverse).
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (1)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (2)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (3)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (4)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (5)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (6)"] = "UI_DialogComebackBonusDay",
            ["HomeDialogController.DialogComeBackBonus/Contents/Days/LoginDay (7)"] = "UI_DialogComebackBonusDay",
        };

        /// <summary>Serialized references whose object the code shows to lie below a panel of the owner: "Type.field" ->
        /// the panel's path ("." for the owner's own object). UI_DialogNickName shows and hides textErrMsg's parent,
        /// DebugImageTestController hides stateIcon's (not themselves); a present's draggable moves the present.</summary>
        public static readonly Dictionary<string, string> FieldParents = new Dictionary<string, string>
        {
            ["UI_DialogNickName.textErrMsg"] = "ErrorPanel",
            ["UI_DialogTutorialNickName.textErrMsg"] = "ErrorPanel",
            ["DebugImageTestController.stateIcon"] = "StrokeIcon",
            ["UI_Present.draggable"] = ".",
        };

        /// <summary>Inspector values that a scene or prefab gives a component's fields or properties (or a data asset's): "Type.field"
        /// (or "object/Type.field" for the object of that name) -> value; for a reference, the path of the object below the owner's.
        /// A recycling grid list needs its columns and visible rows; a list of labels, one per case the code has. The Shop scene's
        /// second shop sells interiors, and the puzzle select pages through the frames that it copies into "Contents". The UI
        /// cameras show the canvas (not scaled here) pixel for pixel; the places that things are dropped on are triggers: a
        /// room's shelves are wider than a present and lie below where a new one starts (-400, -150).</summary>
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
        {
            ["UI_ScrollExt.ColNum"] = 3,
            ["UI_ScrollExt.RowNum"] = 3,
            ["ShopController.strSortTypes"] = new[] { "新着順", "価格順", "テーマ順" }, // the labels of SortShopList's three orders
            ["Camera.orthographicSize"] = 667f,  // half the screen's height
            ["Front/BoxCollider2D.isTrigger"] = true, ["Front/BoxCollider2D.size"] = new Vector2(600, 40), ["Front/BoxCollider2D.offset"] = new Vector2(-320, -300),
            ["Back/BoxCollider2D.isTrigger"] = true, ["Back/BoxCollider2D.size"] = new Vector2(600, 40), ["Back/BoxCollider2D.offset"] = new Vector2(-320, 0),
            // The puzzle's board: a place per piece, a strip across the board each (the shuffle puts up to three pieces
            // below the board, at -210).
            ["Place00/BoxCollider2D.isTrigger"] = true, ["Place00/BoxCollider2D.size"] = new Vector2(616, 150), ["Place00/BoxCollider2D.offset"] = new Vector2(0, 300),
            ["Place01/BoxCollider2D.isTrigger"] = true, ["Place01/BoxCollider2D.size"] = new Vector2(616, 150), ["Place01/BoxCollider2D.offset"] = new Vector2(0, 150),
            ["Place02/BoxCollider2D.isTrigger"] = true, ["Place02/BoxCollider2D.size"] = new Vector2(616, 150), ["Place02/BoxCollider2D.offset"] = new Vector2(0, 0),
            ["DoTweenControllerSetting.playOnAwake"] = true,  // a flyer's drop tweens, which UI_Chirashi waits for, start themselves
            ["ShopInterior/ShopController.shopType"] = 1,  // ShopType.Interior
            ["select/ScrollRect.content"] = "Contents",
            // The OK dialogs that neither their opener closes nor sets to close themselves have AutoClose ticked.
            ["dialogPutToy/UI_DialogPutToy.AutoClose"] = true, ["DialogUserBackup/UI_DialogUserBackup.AutoClose"] = true,
            ["takePresentDialog/UI_DialogOk.AutoClose"] = true, ["takeInteriorDialog/UI_DialogOk.AutoClose"] = true,
            ["UI_DialogExtendRoom/UI_DialogOk.AutoClose"] = true,
        };

        /// <summary>Components that a blank object holding the type does not hold, where the code asks for them and does without:
        /// the puzzle select's page snap counts the pages in its scroll content, as it does with no UI_ScrollExt.</summary>
        public static readonly Dictionary<string, string[]> Without = new Dictionary<string, string[]>
        {
            ["UI_PuzzleSelect"] = new[] { "UI_ScrollExt" },
        };

        /// <summary>Serialized arrays that the code shows to hold more elements than one: "Type.field" -> (count, an int
        /// field of each element that holds its index, or null). A room has three play areas: UI_Room's toy places and
        /// CharacterManager's characters are read by play area index, and each Character keeps its own.</summary>
        public static readonly Dictionary<string, (int count, string index)> Counts = new Dictionary<string, (int, string)>
        {
            ["UI_Room.toyPlaces"] = (3, null),
            ["CharacterManager.characters"] = (3, "playAreaIndex"),
            ["UI_PutToyNaviArrow.icon"] = (3, null),  // Kuma, Kokuma and Tori
            ["StockListController.roomToys"] = (3, null), ["StockListController.imageRoomToys"] = (3, null),
            ["StockListController.imageRoomToyNothings"] = (3, null),  // the stock list's room, by play area
        };

        /// <summary>Objects below a component that the code shows to be there: type -> (path, component). The mission
        /// dialog's rows Mission0-2 (found by a pattern) are the day's three missions, and its event and permanent row
        /// templates are rows already (their copies keep the dialog they point to); a room's present area holds a rack's
        /// shelf, whose front and back colliders give the width the room score is divided by and take the presents dropped
        /// on them (the shelf's Rigidbody2D lets them trigger, also for a present in the area, as Tutorial4's is).</summary>
        public static readonly Dictionary<string, (string name, string component)[]> Children = new Dictionary<string, (string, string)[]>
        {
            ["UI_DialogMission2"] = new[] { ("Mission0", "UI_DialogMissionOne"), ("Mission1", "UI_DialogMissionOne"), ("Mission2", "UI_DialogMissionOne"),
                ("EventMission", "UI_DialogEventMission"), ("PermMission", "UI_DialogPermanentMission") },
            ["UI_DialogTutorialMission2"] = new[] { ("Mission0", "UI_DialogMissionOne"), ("Mission1", "UI_DialogMissionOne"), ("Mission2", "UI_DialogMissionOne") },
            ["UI_DialogStartDashBonus"] = Enumerable.Range(1, 7).Select(day => ("Window/Days/Row/LoginDay (" + day + ")", "UI_DialogStartDashBonusDay")).ToArray(),  // by name, four levels down (today's stamp moves up there)
            // A puzzle level's grid holds three pieces, each in a cell that moves it; the board a place for each.
            ["UI_PuzzleMove"] = Enumerable.Range(0, 3).SelectMany(i => new[] { ("Cell0" + i + "/Move0" + i, "UI_PuzzleMoveItem"), ("Cell0" + i + "/Move0" + i, "BoxCollider2D") }).ToArray(),
            ["UI_PuzzleGame"] = Enumerable.Range(0, 3).Select(i => ("Board/Place0" + i, "BoxCollider2D")).Prepend(("Board", "Rigidbody2D")).ToArray(),
            ["UI_Room"] = new[] { ("presentArea/Rack1/shelf_1", "Rigidbody2D"), ("presentArea/Rack1/shelf_1/Front", "BoxCollider2D"), ("presentArea/Rack1/shelf_1/Back", "BoxCollider2D") },
            ["UI_Header"] = new[] { ("ButtonMenu", "Cymemex.Library.DoTweenController") },  // OnButtonMenuClick plays the tapped button's tween
        };

        /// <summary>While SceneBuilder builds a scene: the component types of which it holds one object, with that object
        /// once made, so that every reference of the type in the scene is the same object.</summary>
        internal static readonly Dictionary<Type, Component> Singles = new Dictionary<Type, Component>();

        static bool IsPrefabReference(string name, Type type)
        {
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))) return false;
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            for (var t = type; t != null; t = t.BaseType) if (PrefabBases.Contains(t.Name)) return true;
            return false;
        }

        /// <summary>A blank asset: for GameObject or a component type, a prefab named after the asset whose root
        /// carries that component (or, for a GameObject, the project's component named like the asset, if any).</summary>
        public static Object Asset(Type type, string name, int depth = -1)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var component = type == typeof(GameObject) ? ProjectTypes.Find(name) : type;
                if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract)) component = null;
                var prefab = Prefab(name, component, depth);
                return type == typeof(GameObject) ? prefab : component == null ? null : (Object)prefab.GetComponent(component);
            }
            if (type.IsAbstract) return null;
            try
            {
                var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                o.name = name;
                // A data asset's references to prefabs and other assets are blank ones.
                if (o is ScriptableObject)
                    foreach (var f in Cloner.SerializedFields(type))
                        if (Values.TryGetValue(type.Name + "." + f.Name, out var v)) f.SetValue(o, v);
                        else if (f.GetValue(o) == null && typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(o, Asset(f.FieldType, f.Name));
                return o;
            }
            catch (MissingMethodException) { return null; }
        }

        /// <summary>The components of the prefabs being filled now: the outermost one and those it is filling, down to the current one.</summary>
        static readonly HashSet<Type> filling = new HashSet<Type>();

        /// <summary>A prefab: a GameObject (with the component, filled) that is not in the scene. It holds its own objects
        /// whichever object refers to it, so it is filled to Depth; only a prefab of a component that is being filled
        /// already (prefabs that refer to each other) is filled to the depth given, which counts down.</summary>
        public static GameObject Prefab(string name, Type component, int depth = -1)
        {
            var go = new GameObject(name) { blank = true };
            go.SetActiveQuiet(false);
            if (component != null && filling.Add(component))
                try { Fill(go.AddComponent(component), Depth); } finally { filling.Remove(component); }
            else if (component != null) Fill(go.AddComponent(component), depth < 0 ? Depth : depth);
            MarkAsset(go);
            go.SetActiveQuiet(true);
            return go;
        }

        static void MarkAsset(GameObject go)
        {
            go.asset = true;
            GameObject.all.Remove(go);
            foreach (Transform child in go.transform) MarkAsset(child.gameObject);
        }

        /// <summary>Fills each null serialized reference of an engine-object type, as a scene or prefab would have:
        /// a component gets a new child GameObject carrying it (a field named "...Prefab" or of a PrefabBases type
        /// gets a prefab), a
        /// GameObject a new child, an asset a blank one. The created components are filled to depth - 1.</summary>
        public static void Fill(Component owner, int depth)
        {
            if (depth <= 0 || owner == null) return;
            foreach (var f in Cloner.SerializedFields(owner.GetType()))
            {
                var type = f.FieldType;
                var old = f.GetValue(owner);
                if (Value(owner, f) is object v && (old is null or System.Collections.IList { Count: 0 } || type.IsValueType))
                    f.SetValue(owner, old = v is string at && typeof(Component).IsAssignableFrom(type) ? owner.transform.Find(at).GetComponent(type) : v);
                var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null && typeof(Object).IsAssignableFrom(element) && (old as System.Collections.IList)?.Cast<object>().All(o => o == null) != false && Make(owner, f.Name, element, depth) is Object one)
                {
                    // An array of empty slots (a script's own "new T[3]") gets an object in each.
                    var (count, index) = Counts.TryGetValue(owner.GetType().Name + "." + f.Name, out var n) ? n : (Math.Max(1, (old as Array)?.Length ?? 0), null);
                    var list = type.IsArray ? Array.CreateInstance(element, count) : (System.Collections.IList)Activator.CreateInstance(type);
                    for (var i = 0; i < count; i++)
                    {
                        var item = i == 0 ? one : Make(owner, f.Name, element, depth);
                        if (i > 0 && ((item as Component)?.gameObject ?? item as GameObject) is GameObject named) named.name = f.Name + i;  // named apart, as a scene's copies are
                        if (index != null) item.GetType().GetField(index)?.SetValue(item, i);
                        if (type.IsArray) list[i] = item; else list.Add(item);
                    }
                    f.SetValue(owner, list);
                }
                else if (old == null && typeof(Object).IsAssignableFrom(type) && Make(owner, f.Name, type, depth) is Object value) f.SetValue(owner, value);
                if (old != null && type.IsClass && type.IsSerializable && !(old is Object) && type.Assembly != typeof(object).Assembly) FillPlain(owner, old, depth);
            }
            foreach (var (path, component) in Children.TryGetValue(owner.GetType().Name, out var kids) ? kids : new (string, string)[0])
                Fill(owner.transform.Find(path).gameObject.AddComponent(ProjectTypes.Find(component)), depth - 1);
        }

        /// <summary>The Values entry for a field of the owner (an auto-property's by the property's name).</summary>
        static object Value(Component owner, FieldInfo f)
        {
            var name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
            var type = owner.GetType().Name;
            return Values.TryGetValue(owner.name + "/" + type + "." + name, out var v) || Values.TryGetValue(type + "." + name, out v) ? v : null;
        }

        /// <summary>A plain serializable object's null references (as GalleryController's detail header holds), made
        /// as the owner's children.</summary>
        static void FillPlain(Component owner, object plain, int depth)
        {
            foreach (var f in Cloner.SerializedFields(plain.GetType()))
                if (f.GetValue(plain) == null && typeof(Object).IsAssignableFrom(f.FieldType) && Make(owner, f.Name, f.FieldType, depth) is Object value) f.SetValue(plain, value);
        }

        /// <summary>The blank object for a serialized reference of the type, named after the field.</summary>
        static Object Make(Component owner, string name, Type type, int depth)
        {
            if (type.IsAbstract) return null;
            // A reference to a type that an object above holds is that object (a row pointing at its dialog); every
            // object holds a Transform, so a Transform field is an object of its own.
            if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type) && owner.transform.parent?.gameObject.GetComponentsInParent(type, true).FirstOrDefault() is Component above) return above;
            if (IsPrefabReference(name, type))
            {
                var t = PrefabParts.TryGetValue(owner.GetType().Name + "." + name, out var part) ? ProjectTypes.Find(part) : null;
                var sub = t != null && type.IsAssignableFrom(t);  // the prefab's component is of a kind of the field's type
                var value = Asset(sub ? t : type, name, depth - 1);
                var go = value as GameObject ?? (value as Component)?.gameObject;
                var key = owner.GetType().Name + "." + name;
                if (go != null) foreach (var p in PrefabParts.Where(p => p.Key == key && !sub || p.Key.StartsWith(key + "/")))
                    if (ProjectTypes.Find(p.Value) is Type pt)
                    {   // "Type.field/A/B": the prefab's child at that path holds the component
                        var holder = p.Key == key ? go : go.transform.Find(p.Key.Substring(key.Length + 1)).gameObject;
                        Fill(holder.AddComponent(pt), depth - 1);
                        if (holder != go) MarkAsset(holder);
                    }
                return value;
            }
            if (type == typeof(GameObject)) return Child(owner, name).gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return Child(owner, name, type == typeof(RectTransform));
            if (!typeof(Component).IsAssignableFrom(type)) return Asset(type, name);
            // A reference to the scene's controller is that controller (an item refers to the scene that lists it).
            if (SceneManagement.SceneBuilder.Controllers.FirstOrDefault(k => k != null && type.IsInstanceOfType(k)) is Component live) return live;
            // A reference to another scene's controller (of the scenes in the tables) stays null: a scene holds no objects of another.
            var scenes = SceneManagement.SceneBuilder.Roots.Keys.Concat(SceneManagement.SceneBuilder.Parts.Keys);
            if (!owner.gameObject.asset && scenes.Any(scene => type.Name == scene + "Controller")) return null;
            Component s = null;
            var single = !owner.gameObject.asset && Singles.TryGetValue(type, out s);
            if (single && s != null) return s;
            // A shared object lies at the scene's root object, not in the first object that refers to it.
            var c = Child(single ? SceneManagement.SceneBuilder.Controllers[0] : owner, name).gameObject.AddComponent(type);
            if (single) Singles[type] = c;
            Fill(c, single ? Depth : depth - 1);
            if (PrefabParts.TryGetValue(owner.GetType().Name + "." + name, out var also)) Fill(c.gameObject.AddComponent(ProjectTypes.Find(also)), depth - 1);
            return c;
        }

        /// <summary>Gives the object a RectTransform in place of its Transform (as adding one does in the engine).</summary>
        internal static RectTransform ToRect(GameObject go)
        {
            var old = go.transform; var rt = new RectTransform { gameObject = go, name = go.name };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            go.components[0] = rt;
            var index = old.GetSiblingIndex();
            rt.SetParentQuiet(old.parent); rt.SetSiblingIndex(index); old.SetParentQuiet(null);
            foreach (Transform child in old) child.SetParentQuiet(rt);
            return rt;
        }

        /// <summary>GetComponent on a blank object that lacks a concrete component type: the component, added
        /// and filled before its Awake and started at once, as the prefab would have held it (on an object made
        /// this frame, it starts with the object's other scripts); a plain Transform asked for a RectTransform
        /// becomes one. Otherwise null.</summary>
        internal static Component Add(GameObject go, Type type)
        {
            if (!go.blank || go.destroyed || go.components.Any(h => Without.TryGetValue(h.GetType().Name, out var w) && w.Contains(type.Name))) return null;
            if (type == typeof(RectTransform)) return ToRect(go);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                || type.ContainsGenericParameters || typeof(Transform).IsAssignableFrom(type)) return null;
            var before = go.AllBehaviours().ToList();
            var active = go.activeSelf;
            go.SetActiveQuiet(false);
            var c = go.AddComponent(type);
            Fill(c, Depth);
            go.SetActiveQuiet(active);
            foreach (var b in go.AllBehaviours().Except(before).ToList()) EngineLoop.Added(b);
            if (c is Behaviour started && go.frame < Time.frameCount) EngineLoop.StartNow(started);
            return c;
        }

        /// <summary>What the engine's serializer does to a new script: null serialized strings, lists, arrays
        /// and plain serializable objects become empty ones (references to engine objects stay null).</summary>
        internal static void InitPlain(object target, int depth = 0)
        {
            if (depth > 7) return;
            var fields = target is Component ? Cloner.SerializedFields(target.GetType()).Where(f => JsonUtility.FieldTypeOk(f.FieldType)) : JsonUtility.Fields(target.GetType());
            foreach (var f in fields)
            {
                var type = f.FieldType;
                if (type.IsValueType || typeof(Object).IsAssignableFrom(type)) continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else value = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : JsonUtility.New(type);
                    f.SetValue(target, value);
                }
                if (!(value is string) && !(value is System.Collections.IList)) InitPlain(value, depth + 1);
            }
        }

        internal static Transform Child(Component owner, string name, bool rect = false)
        {
            FieldParents.TryGetValue(owner.GetType().Name + "." + name, out var at);
            if (at == ".") return owner.transform;
            var parent = at != null ? owner.transform.Find(at) ?? owner.transform : owner.transform;
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.blank = true;
            go.transform.SetParentQuiet(parent);
            if (owner.gameObject.asset) MarkAsset(go);
            return go.transform;
        }
    }

    /// <summary>Finds the project's types by name, global or in any namespace.</summary>
    public static class ProjectTypes
    {
        static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();
        static Type[] all;

        public static Type Find(string name)
        {
            if (found.TryGetValue(name, out var t)) return t;
            if (all == null)
            {
                try { System.Reflection.Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                }).Where(x => !x.IsNested && !x.IsGenericTypeDefinition).ToArray();
            }
            t = all.Where(x => x.FullName == name || x.Name == name)
                   .OrderBy(x => x.FullName == name ? 0 : x.Assembly.GetName().Name == "Assembly-CSharp" ? 1 : 2).FirstOrDefault();
            return found[name] = t;
        }
    }
}
