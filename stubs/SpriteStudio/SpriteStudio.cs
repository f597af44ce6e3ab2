// Stand-in for SpriteStudio's player (Script_SpriteStudio_Root, _ControlPrefab, _ManagerDraw and
// Library_SpriteStudio): it draws nothing, but an animation "plays" for SecondsPerPlay seconds per
// loop on the frame loop, reports the user data keys set in UserDataKeys as it passes them, and
// calls FunctionPlayEnd when its loops are done, so code that waits on it goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Library_SpriteStudio;
using Library_SpriteStudio.Data;

public class Script_SpriteStudio_ManagerDraw : MonoBehaviour
{
    public GameObject CameraTarget;
}

/// <summary>Holds an animation root below it; a blank root is made when there is none.</summary>
public class Script_SpriteStudio_ControlPrefab : MonoBehaviour
{
    public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;

    void Awake()
    {
        if (GetComponentInChildren<Script_SpriteStudio_Root>(true) != null) return;
        var root = new GameObject("Root");
        root.transform.SetParent(transform, false);
        root.AddComponent<Script_SpriteStudio_Root>();
    }
}

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle { NO_CHANGE, NORMAL, PINGPONG }

    /// <summary>A user data key of the animation data: reported when play passes Time (seconds into a loop).</summary>
    [Serializable]
    public class UserDataKey
    {
        public int AnimationNo = -1;  // -1: in every animation
        public float Time;
        public string PartsName = "";
        public AttributeUserData Data;
    }

    /// <summary>The user data keys of the animation data that the code waits on, by the name of the object that plays
    /// it (the field holding it or its control prefab; a copy's "(Clone)" left out): (animation, seconds into a loop, text).</summary>
    public static readonly Dictionary<string, (int animation, float time, string text)[]> DataKeys = new Dictionary<string, (int, float, string)[]>
    {
        ["animeOpen"] = new[] { (0, 0.5f, "fade") },  // PresentController: the present image shows at the fade
        ["animeOpenDia"] = new[] { (2, 0.5f, "fade") },
        ["ScoringAnimation"] = new[] { (-1, 0.9f, "dialog_start_to_open") },  // HomeController: opens the score result
        ["AnimeTakeToy"] = new[] { (-1, 0.5f, "change") },  // PutToyController: any key of the smoke shows the character
        ["animeDrawGacha2"] = new[] { (0, 0.1f, "item"), (0, 0.9f, "fade") },  // GachaController: the prizes show, the transition closes
    };

    /// <summary>Animations with a number key, by the same names: (seconds per loop, seconds into a loop, number).</summary>
    public static readonly Dictionary<string, (float seconds, float time, int number)> NumberKeys = new Dictionary<string, (float, float, int)>
    {
        ["gameStartObj"] = (3f, 2f, 0),  // (Tutorial)CleaningController.StartGame: number 0, after its 1 s wait, starts the game
    };

    public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;
    /// <summary>Length of one loop of any animation (the stand-in has no animation data).</summary>
    public float SecondsPerPlay = 1f;
    /// <summary>Loops played when AnimationPlay is given CountLoop -1 (the data's own count).</summary>
    public int CountLoopDefault = 1;
    public List<UserDataKey> UserDataKeys = new List<UserDataKey>();
    /// <summary>When set, the root does not start its first animation by itself.</summary>
    public bool FlagAnimationStopInitial;

    [NonSerialized] public FunctionCallBackPlayEnd FunctionPlayEnd;
    [NonSerialized] public FunctionCallBackUserData FunctionUserData;

    int animationNo, loops;
    float time;
    bool playing, paused, played;

    /// <summary>Plays animation AnimationNo (-1: the current one) CountLoop times (0: forever, -1: CountLoopDefault).</summary>
    public bool AnimationPlay(int AnimationNo = -1, int CountLoop = -1, int FrameNoStart = -1, float FrameDecodeStart = 0f,
        PlayStyle PlayStyle = PlayStyle.NO_CHANGE, string LabelStart = "", int FrameCompensation = int.MinValue,
        string LabelEnd = "", int FrameEnd = int.MaxValue)
    {
        if (AnimationNo >= 0) animationNo = AnimationNo;
        loops = CountLoop < 0 ? CountLoopDefault : CountLoop;
        time = 0;
        playing = played = true;
        paused = false;
        return true;
    }

    public void AnimationStop() { playing = false; }
    public void AnimationPause(bool FlagSwitch) { paused = FlagSwitch; }
    public bool AnimationCheckPlay() { return playing; }

    readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
    /// <summary>Swaps the texture of one entry of the material table (kept only, nothing is drawn).</summary>
    public bool TextureChangeTableMaterial(int IndexTexture, Texture DataTexture)
    {
        if (IndexTexture < 0 || DataTexture == null) return false;
        textures[IndexTexture] = DataTexture;
        return true;
    }

    void Awake()
    {
        var holder = transform.parent != null ? transform.parent.gameObject.GetComponents<Script_SpriteStudio_ControlPrefab>().FirstOrDefault() : null;
        if (UserDataKeys.Count == 0 && DataKeys.TryGetValue((holder != null ? holder.name : name).Replace("(Clone)", ""), out var keys))
            foreach (var (animation, time, text) in keys) UserDataKeys.Add(new UserDataKey { AnimationNo = animation, Time = time, Data = new AttributeUserData(text) });
        if (UserDataKeys.Count == 0 && NumberKeys.TryGetValue(name.Replace("(Clone)", ""), out var k))
        {
            SecondsPerPlay = k.seconds;
            UserDataKeys.Add(new UserDataKey { Time = k.time, Data = new AttributeUserData(k.number) });
        }
    }

    void Start()
    {
        // A root that nobody told to play (or to stay stopped) starts its first animation by itself.
        if (!played && !FlagAnimationStopInitial) AnimationPlay(0);
    }

    void Update()
    {
        if (!playing || paused) return;
        var from = time;
        var end = loops > 0 ? loops * SecondsPerPlay : float.PositiveInfinity;
        time = Math.Min(time + Time.deltaTime, end);
        if (SecondsPerPlay > 0)
            for (var loop = (int)(from / SecondsPerPlay); loop * SecondsPerPlay < time; loop++)
                foreach (var key in UserDataKeys.ToArray())
                {
                    var at = loop * SecondsPerPlay + key.Time;
                    if ((key.AnimationNo < 0 || key.AnimationNo == animationNo) && at >= from && at < time && playing)
                        FunctionUserData?.Invoke(this, key.PartsName, 0, animationNo, (int)(key.Time * 60), (int)(key.Time * 60), key.Data, false);
                }
        if (!playing || time < end) return;
        playing = false;
        FunctionPlayEnd?.Invoke(this, gameObject);
    }
}

namespace Library_SpriteStudio
{
    public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl);
    public delegate void FunctionCallBackUserData(Script_SpriteStudio_Root InstanceRoot, string PartsName, int PartsID, int AnimationNo,
        int FrameNoDecode, int FrameNoKeyData, AttributeUserData Data, bool FlagWayBack);

    namespace Data
    {
        /// <summary>The value of a user data key: a number or a text.</summary>
        [Serializable]
        public class AttributeUserData
        {
            public bool IsNumber { get; private set; }
            public bool IsText { get; private set; }
            public int Number { get; private set; }
            public string Text { get; private set; } = "";
            public AttributeUserData(int number) { Number = number; IsNumber = true; }
            public AttributeUserData(string text) { Text = text; IsText = true; }
        }
    }

    namespace Utility
    {
        public static class Parts
        {
            /// <summary>The animation root on the object or below it.</summary>
            public static Script_SpriteStudio_Root RootGetChild(GameObject InstanceGameObject)
            {
                return InstanceGameObject.GetComponentInChildren<Script_SpriteStudio_Root>(true);
            }
        }
    }
}
