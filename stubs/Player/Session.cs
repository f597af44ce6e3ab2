// The engine's player (stand-in): builds the boot scene, steps the frame loop and carries out
// the typed commands that play the part of the player's taps. Program runs it in real time,
// the tests on virtual time.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public sealed class Session
{
    public const float FrameSeconds = 1f / 60f;
    readonly Action<float> runFrames;

    /// <summary>Points web requests at the server, keeps saves in dataPath and loads the boot scene.</summary>
    public Session(string serverBase, string dataPath, Action<float> runFrames = null)
    {
        WWW.ServerBase = serverBase;
        Application.persistentDataPath = dataPath;
        EngineLoop.Reset();
        this.runFrames = runFrames ?? Frames;
        SceneBuilder.Build("Boot");
        // What the boot scene holds in its DataStore's serialized fields.
        var dataStore = Object.FindObjectOfType(ProjectTypes.Find("DataStore"));
        Set(dataStore, "packageId", Application.identifier);
        Set(dataStore, "versions", new[] { Application.version });
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>Runs frames for the given seconds of virtual time.</summary>
    public static void Frames(float seconds)
    {
        for (var t = 0f; t < seconds; t += FrameSeconds) EngineLoop.Step(FrameSeconds);
    }

    /// <summary>Carries out one command; false once the session should end.</summary>
    public bool Run(string line)
    {
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "quit": return false;
            case "scene": Console.WriteLine("scene: " + SceneManager.GetActiveScene().name); return true;
            case "wait": runFrames(float.Parse(words[1], CultureInfo.InvariantCulture)); return true;
            case "call":
                try { Call(words[1], words.Skip(2).ToArray()); }
                catch (Exception e) { Console.WriteLine("call failed: " + (e.InnerException ?? e).Message); }
                EngineLoop.Step(FrameSeconds);
                return true;
            default: Console.WriteLine("unknown command: " + words[0]); return true;
        }
    }

    /// <summary>Invokes a public method on the live object of a type ("Type@Parent/Child" picks it by its hierarchy
    /// path), or on its static Current or I. Component arguments are given by path, as such objects; "@x,y" is
    /// the screen position of a pointer event (its event data's position, and the pointer's).</summary>
    static void Call(string target, string[] args)
    {
        var at = args.FirstOrDefault(a => a.StartsWith("@"));
        args = args.Where(a => a != at).ToArray();
        if (at != null)
        {
            var xy = at.Substring(1).Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Input.mousePosition = new Vector3(xy[0], xy[1]);
        }
        var dot = target.LastIndexOf('.');
        var typeName = target.Substring(0, dot).Split('@');
        var type = ProjectTypes.Find(typeName[0]) ?? throw new ArgumentException("no type " + typeName[0]);
        var name = target.Substring(dot + 1);
        object instance = null;
        if (typeof(Object).IsAssignableFrom(type))
            instance = Live(type, typeName.Length > 1 ? typeName[1] : null);
        instance = instance ?? type.GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null)
            ?? type.GetProperty("I", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null)
            ?? type.GetField("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null);
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !IsEventData(p.ParameterType)) == args.Length)
            ?? throw new ArgumentException("no public method " + target + " with " + args.Length + " arguments");
        if (!method.IsStatic && instance == null) throw new ArgumentException("no live " + type.Name);
        var next = 0;
        var values = method.GetParameters().Select(p => IsEventData(p.ParameterType) ? EventData(p.ParameterType, at != null) : Convert(args[next++], p.ParameterType)).ToArray();
        var result = method.Invoke(method.IsStatic ? null : instance, values);
        if (result is IEnumerator routine && instance is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    /// <summary>The first live object of the type; with a path ("Parent/Child"), the one whose hierarchy path ends so.</summary>
    static Object Live(Type type, string path)
    {
        return Object.FindObjectsOfType(type).FirstOrDefault(o => path == null || PathOf((o as Component)?.transform).EndsWith("/" + path));
    }

    static string PathOf(Transform t) { return t == null ? "" : PathOf(t.parent) + "/" + t.name; }

    /// <summary>A pointer handler's event data is made for the tap, not typed.</summary>
    static bool IsEventData(Type type) { return typeof(BaseEventData).IsAssignableFrom(type); }

    /// <summary>The tap's event data; a pointer's is at the given position, if one was given.</summary>
    static object EventData(Type type, bool positioned)
    {
        var data = Activator.CreateInstance(type, new object[] { EventSystem.current });
        if (positioned && data is PointerEventData pointer) pointer.position = Input.mousePosition;
        return data;
    }

    static object Convert(string text, Type type)
    {
        if (text == "\"\"") text = "";  // an empty field
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // A button's GameObject, passed by its name: the tapped button.
        if (type == typeof(GameObject)) return GameObject.Find(text) ?? new GameObject(text);
        if (typeof(Component).IsAssignableFrom(type)) return Live(type, text) ?? throw new ArgumentException("no live " + type.Name + " at " + text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
