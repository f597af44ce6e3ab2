// Stand-in for the engine's UnityEngine.UI layout components and canvas helpers: their settings are
// plain values (no layout pass runs); CanvasScaler and GraphicRaycaster only hold settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class LayoutElement : UIBehaviour
    {
        [field: SerializeField] public bool ignoreLayout { get; set; }
        [field: SerializeField] public float minWidth { get; set; } = -1;
        [field: SerializeField] public float minHeight { get; set; } = -1;
        [field: SerializeField] public float preferredWidth { get; set; } = -1;
        [field: SerializeField] public float preferredHeight { get; set; } = -1;
        [field: SerializeField] public float flexibleWidth { get; set; } = -1;
        [field: SerializeField] public float flexibleHeight { get; set; } = -1;
    }

    public abstract partial class LayoutGroup : UIBehaviour
    {
        [field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
        [field: SerializeField] public TextAnchor childAlignment { get; set; }
        protected void SetDirty() { }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public float spacing { get; set; }
        [field: SerializeField] public bool childForceExpandWidth { get; set; } = true;
        [field: SerializeField] public bool childForceExpandHeight { get; set; } = true;
        [field: SerializeField] public bool childControlWidth { get; set; }
        [field: SerializeField] public bool childControlHeight { get; set; }
    }
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        [field: SerializeField] public Corner startCorner { get; set; }
        [field: SerializeField] public Axis startAxis { get; set; }
        [field: SerializeField] public Constraint constraint { get; set; }
        [field: SerializeField] public int constraintCount { get; set; } = 2;
    }

    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [field: SerializeField] public FitMode horizontalFit { get; set; }
        [field: SerializeField] public FitMode verticalFit { get; set; }
    }

    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        [field: SerializeField] public ScaleMode uiScaleMode { get; set; }
        [field: SerializeField] public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
        [field: SerializeField] public float scaleFactor { get; set; } = 1f;
    }

    public partial class GraphicRaycaster : UIBehaviour
    {
        [field: SerializeField] public bool ignoreReversedGraphics { get; set; } = true;
    }
}

namespace UnityEngine
{
    [System.Serializable]
    public partial class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        [field: SerializeField] public int left { get; set; }
        [field: SerializeField] public int right { get; set; }
        [field: SerializeField] public int top { get; set; }
        [field: SerializeField] public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}
