// Stand-in for the engine's UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Outline): they
// draw nothing; sprite, colour, text and fill are plain values that scripts set and read.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        [field: SerializeField] public virtual Color color { get; set; } = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
        /// <summary>Nothing is drawn, so a graphic's mesh is empty.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class VertexHelper
    {
        readonly List<Vector3> positions = new List<Vector3>();
        public int currentVertCount { get { return positions.Count; } }
        public void Clear() { positions.Clear(); }
    }

    public abstract partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [SerializeField] float fill = 1f;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        /// <summary>
        /// Unity divides the sprite's rect by the image's pixels per unit and sets anchorMax to
        /// anchorMin; this stub copies the rect size straight to sizeDelta and leaves the anchors.
        /// </summary>
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public partial class RawImage : MaskableGraphic
    {
        [field: SerializeField] public Texture texture { get; set; }
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public partial class Text : MaskableGraphic
    {
        [SerializeField] string value = "";
        public virtual string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public partial class Shadow : UIBehaviour
    {
        [field: SerializeField] public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }

    public partial class Outline : Shadow { }
}

namespace UnityEngine
{
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
}
