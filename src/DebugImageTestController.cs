/*
 * A debug screen for browsing toy and present master entries by index or id and showing each
 * entry's sprite. For presents, it can also load and play an animation. After the animation loads,
 * its capsule colliders are set up and a status icon is placed beside the first one. Tapping that
 * icon then spawns a stroke effect at the touch point. One index, showIdx, is shared by both
 * tables, and showType decides which table the buttons, the id field and the play button act on.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Entity;
using App.UI;
using Cymemex.Framework;

public class DebugImageTestController : MonoBehaviour {
    [Header("Private Reference")]
    [SerializeField] private Script_SpriteStudio_ManagerDraw ssView;
    [SerializeField] private Transform chara;
    [SerializeField] private Text textType;
    [SerializeField] private Text textName;
    [SerializeField] private InputField inputField;
    [SerializeField] private Image imageToy;
    [SerializeField] private Image imagePresent;

    /// <summary>
    /// Only this object's parent is shown, hidden and moved; the object itself is checked in
    /// OnStroke to see whether the icon is visible.
    /// </summary>
    [SerializeField] private Script_SpriteStudio_Root stateIcon;                // StrokeIcon
    
    public float hitRadius { get; private set; }           //  : 当たり判定半径
    /// <summary>
    /// Index into the toy table or the present table, whichever showType selects; switching type
    /// keeps the number, so SetToy or SetPresent wraps it into the other table's range.
    /// </summary>
    private int showIdx = 0;
    private int showType = 0;
    /// <summary>
    /// The animation instance created by OnButtonPlayAnimeClick; it is destroyed before a
    /// replacement is made and when switching back to toys.
    /// </summary>
    private Script_SpriteStudio_Root currentAnimation = null;

    private const int TypeToy = 0;
    private const int TypePresent = 1;
    private const int TypeMax = 2;

    /// <summary>
    /// Offset of the first collider from the animation's parent, written by UpdateCollider.
    /// </summary>
    private Vector3 centerPos;              //  :真ん中の座標

    public StrokeController strokeController;                              // 撫でと操作クラス

    // 撫でると時のエフェクトrefab
    public Script_SpriteStudio_ControlPrefab StrokeEffectControlPrefab;

    private void Awake() {
    }

    void Start() {
        showIdx = 0;
        SetShowType(TypeToy);
        SetToy(showIdx);
        // The icon stays hidden until UpdateCollider has placed it next to a loaded animation.
        stateIcon.transform.parent.gameObject.SetActive(false);    // 非表示

    }

    void Update() {
    }

    public void OnButtonTypeClick(int type) {
        SetShowType(type);
    }

    /// <summary>
    /// Out-of-range types wrap around: with TypeMax 2, a type of 2 becomes 0 (toy) and -1 becomes 1
    /// (present), so the type buttons can step past either end.
    /// </summary>
    void SetShowType(int type) {
        if (type >= TypeMax) {
            type = TypeToy;
        }
        else if (type < TypeToy) {
            type = TypeMax - 1;
        }
        showType = type;
        if (showType == TypeToy) {
            textType.text = "オモチャ";
            SetToy(showIdx);
            imageToy.gameObject.SetActive(true);
            imagePresent.gameObject.SetActive(false);
            stateIcon.transform.parent.gameObject.SetActive(false);    // 非表示
            // Toys have no animation, so any present animation still shown is removed together
            // with its icon.
            if(currentAnimation != null)    Destroy(currentAnimation.gameObject);
        }
        else if (showType == TypePresent) {
            textType.text = "プレゼント";
            SetPresent(showIdx);
            imageToy.gameObject.SetActive(false);
            imagePresent.gameObject.SetActive(true);
        }
    }

    public void OnButtonPlayAnimeClick() {
        // Only presents have animations; in toy mode the button does nothing.
        if (showType == TypePresent) {
            //  Present
            Present present = Core.I.App.master.presents.GetByIndex(showIdx);
            // Loading is asynchronous, so the old instance is destroyed inside the callback, only
            // once the new one is ready.
            Core.I.App.assetBundleController.LoadPresentAnimation(present.id, (sp) =>
            {
                if (currentAnimation != null)
                {
                    Destroy(currentAnimation.gameObject);
                }
                var go = GameObjectExtensions.Instantiate(sp.gameObject);
                // The false argument keeps the prefab's local transform under chara instead of
                // preserving its world position.
                go.transform.SetParent(chara, false);
                currentAnimation = go.GetComponent<Script_SpriteStudio_Root>();
                // The instance is drawn through the shared SpriteStudio draw manager.
                currentAnimation.InstanceManagerDraw = ssView;
                // Runs after the end of the frame, so the new instance's colliders are in place
                // when UpdateCollider reads them.
                Invoke(UpdateCollider);
            });
        }
    }

    public void OnEndEdit(string input) {
        // Reads the field's text rather than the argument; int.Parse throws a FormatException if
        // the text is not an integer.
        int id = int.Parse(inputField.text);
        if (showType == TypeToy) {
            Table<Toy> toys = Core.I.App.master.toys;
            // Linear search by id; when no entry matches, the current entry and showIdx are left
            // as they were.
            for (int n = 0; n < toys.Count; n++) {
                if (toys.GetByIndex(n).id == id) {
                    SetToy(n);
                    break;
                }
            }
        }
        else if (showType == TypePresent) {
            Table<Present> presents = Core.I.App.master.presents;
            for (int n = 0; n < presents.Count; n++) {
                if (presents.GetByIndex(n).id == id) {
                    SetPresent(n);
                    break;
                }
            }
        }
    }

    public void OnButtonClick(int n) {
        if (showType == TypeToy) {
            // n is the step, for example -1 or +1; SetToy and SetPresent wrap a result that falls
            // off either end.
            SetToy(showIdx + n);
        }
        else if (showType == TypePresent) {
            SetPresent(showIdx + n);
        }
    }

    void SetToy(int idx) {
        int count = Core.I.App.master.toys.Count;
        // With an empty table, showIdx and the displayed name are left unchanged.
        if (count < 1) return;
        // Wrapping only snaps to the far end. With 5 toys, 5 becomes 0 and -1 becomes 4, but 7
        // also becomes 0 rather than 2.
        if (idx >= count) {
            idx = 0;
        }
        else if (idx < 0) {
            idx = count - 1;
        }
        showIdx = idx;
        var toy = Core.I.App.master.toys.GetByIndex(showIdx);
        textName.text = string.Format("{0}. {1}", toy.id, toy.name);
        // The sprite arrives in a callback, so the name text updates first and the image updates
        // once loading completes.
        Core.I.App.assetBundleController.LoadToyImage(toy.id, (s) =>
        {
            imageToy.sprite = s;
        });
    }

    void SetPresent(int idx) {
        int count = Core.I.App.master.presents.Count;
        if (count < 1) return;
        if (idx >= count) {
            idx = 0;
        }
        else if (idx < 0) {
            idx = count - 1;
        }
        showIdx = idx;
        var present = Core.I.App.master.presents.GetByIndex(showIdx);
        textName.text = string.Format("{0}. {1}", present.id, present.name);
        Core.I.App.assetBundleController.LoadPresentImage(present.id, (s) =>
        {
            imagePresent.sprite = s;
            // Present images differ in size, so the Image is resized to the sprite's pixel size.
            imagePresent.SetNativeSize();
        });
    }

    public void OnButtonBackClick() {
        Core.I.ChangeScene("Develop");
    }

    /// <summary>
    /// This takes an Action and so sits beside MonoBehaviour's string-based Invoke; it delays the
    /// call by one end-of-frame through a coroutine.
    /// </summary>
    public void Invoke(System.Action action) {
        StartCoroutine(DelayMethod(action));
    }

    private System.Collections.IEnumerator DelayMethod(System.Action action) {
        yield return new WaitForEndOfFrame();
        action();
    }

    // アニメーションの読み込み後にコライダーの更新
    void UpdateCollider()
    {
        Debug.Log("Character:UpdateCollider " + name);
        // Collects every capsule collider in the animation's hierarchy, including those on child
        // objects.
        CapsuleCollider[] cs = currentAnimation.GetComponentsInChildren<CapsuleCollider> ();

        if (cs != null && cs.Length > 0)
        {
            // コライダー 表裏のものがある
            foreach(var c in cs)
            {
                // レイヤー設定
                c.gameObject.layer = LayerMask.NameToLayer("SSObj");

                // 当たり判定 (非剛体)
                c.isTrigger = true;

                // このキャラにrigidvodyが必要だった。
                Rigidbody c_rb = c.GetComponent<Rigidbody>();

                // 剛体だと当たり判定できて、递たを押すと回転する。

                //      → 刚体にするとキャラクター同士が当たり判定を受けてしまうので、
                //          キャラクター同士が反発するなら、上記処理で剛体を有効化する。
                c_rb.isKinematic = true;
            }

            {
                // The first collider serves as the reference for the hit radius and for where the
                // icon goes.
                CapsuleCollider c = cs[0];

                centerPos = c.transform.position - currentAnimation.transform.parent.transform.position;

                hitRadius = c.radius;

                    // 当たり判定を基準に回転させたい

                    float angle = 45.0f;

                    // The icon sits at 45 degrees outside the collider's edge, plus a 10-unit
                    // offset on each axis. For example, with radius 30: cos45 × 40 + 10 ≈ 38.3,
                    // then the collider's local x is added; y works out the same way with sin.
                    float x_ = (Mathf.Cos(Mathf.Deg2Rad * angle) * (c.radius + 10.0f) + 10.0f)  + c.transform.localPosition.x;
                    float y_ = (Mathf.Sin(Mathf.Deg2Rad * angle) * (c.radius + 10.0f) + 10.0f)  + c.transform.localPosition.y;   
                    
                    Debug.Log("------------------------------------------");
                    Debug.Log("localposition:" + c.name + " / " + c.transform.localPosition);
                    Debug.Log("radius: " + c.name + " / " + c.radius);
                    Debug.Log("center:" + centerPos);
                    Debug.Log("x , y: " + x_ + " / " + y_);

                    stateIcon.transform.parent.gameObject.SetActive(true);    // 表示
                    // A z of -20 places the icon in front of the animation within the shared
                    // parent.
                    stateIcon.transform.parent.localPosition = new Vector3(x_, y_, -20);

            }
        }
    }

    //--------------------------------------------------
    //  :撫でる処理
    //
    public void OnStroke()
    {
        // Strokes count only after an animation has been loaded and the icon shown.
        if (!stateIcon.gameObject.activeInHierarchy) return;

        Debug.Log("撫でる！！");

        Core.I.App.PlaySe(AppMain.Se.Stroke);

        // Gives (0, 0, d), where d is the distance from this object to the draw camera's target;
        // as the z of the screen point, it sets how far from the camera ScreenToWorldPoint
        // projects the touch.
        var distance = Vector3.Distance(transform.position, ssView.CameraTarget.transform.position) * Vector3.forward;
        Vector3 clickPos = Camera.main.ScreenToWorldPoint(new Vector3(strokeController.eventData.position.x, strokeController.eventData.position.y, 0f) + distance);

        Script_SpriteStudio_ControlPrefab effect = Instantiate(StrokeEffectControlPrefab);

        effect.InstanceManagerDraw = ssView;
        effect.transform.SetParent(transform.parent, false);
        effect.transform.position = clickPos;
        // Pushes the effect to z -1000 locally, keeping the x and y of the touch point.
        effect.transform.SetLocalPositionZ(-1000);
        effect.gameObject.AddComponent<App.SpriteStudioUtil.SSOneShot>();
    }
}
