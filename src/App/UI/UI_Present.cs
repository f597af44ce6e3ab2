/*
 * A present on a shelf that can be selected and dragged. Start wires the UI camera and long-press
 * handling and sizes the collider to the sprite width with a height of 24. Select enlarges and
 * tints the item, enables dragging, and narrows the collider, sizing the navi marker to match.
 * Deselect reverts these. While the item is dragged, the trigger callbacks track the shelf
 * collider touched in enterShelf. They also track whether this collider lies fully inside it
 * horizontally in inEnterShelf. LateUpdate uses both to show the navi at the shelf height.
 */
namespace App.UI
{
	using DG.Tweening;
	using Cymemex.Framework;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class UI_Present : MonoBehaviour
	{

		public Image image;
		
		[Header("Private Reference")]
		[SerializeField] Image navi;
		[SerializeField] UI_Draggable draggable;
		[SerializeField] UI_LongPress longPress;

		BoxCollider2D boxCollider;

		void Start()
		{
			// UICameraを探す
			Camera []cameras  = FindObjectsOfType<Camera>();
			// If several cameras carry this name, the last one found is used.
			foreach(Camera camera in cameras){
				if (camera.gameObject.name == "UICamera") {
					draggable.uiCamera = camera;
				}
			}

			longPress.OnLongPress.AddListener(() => {
				// The rack is looked up at press time, so a missing rack simply ignores the press.
				var presentRack = FindObjectOfType<PresentRackController>();
				if(presentRack != null){
					presentRack.OnPresentLongPress(this);
				}
			});

			// 配置モードを初期化
			navi.enabled = false;
			draggable.isDraggable = false;

			if (boxCollider == null)
			{
				// 子Imageについてるのでここで取る
				boxCollider  = GetComponent<BoxCollider2D>();
			}
			if(image.sprite != null ){
				// Only the width follows the sprite. The height stays at 24, and Deselect restores
				// the same size.
				boxCollider.size = new Vector2(image.sprite.rect.size.x, 24);
			}

		}

		void Update()
		{

		}

		void LateUpdate()
		{
			if (draggable.isDraggable)
			{
				if (enterShelf != null && inEnterShelf)
				{
					navi.enabled = true;
					// Only the height follows the shelf. The navi keeps its own horizontal
					// position.
					navi.transform.SetPositionY(enterShelf.transform.position.y);
				}
				else
				{
					navi.enabled = false;
				}
			}
		}

		public void Select()
		{
			// These logs walk three parent levels, as getPlace does.
			Debug.Log(transform.localPosition);
			Debug.Log(transform.parent.name);
			Debug.Log(transform.parent.parent.name);
			Debug.Log(transform.parent.parent.parent.name);

			this.image.color = new Color(1f, 0.5f, 0.0f);
			this.GetComponent<RectTransform> ().sizeDelta = new Vector2 (192.0f, 192.0f);
			draggable.enabled = true;
			draggable.isDraggable  = true;

			if (boxCollider == null)
			{
				// 子Imageについてるのでここで取る
				boxCollider  = GetComponent<BoxCollider2D>();
			}

			var size = ((this.image.GetComponent<RectTransform>())).sizeDelta;
			// For example, an image width of 192 gives 136, and a width of 100 gives 44, which is
			// raised to the minimum of 56.
			var x = size.x - 56;
			// ナビのコライダーがレールをはみ出す対応
				this.boxCollider.size = new Vector2(Mathf.Max(x, 56), boxCollider.size.y);
			navi.GetComponent<RectTransform>().sizeDelta = this.boxCollider.size;



		}
		public void Deselect()
		{
			Debug.Log(transform.localPosition);
			Debug.Log(transform.parent.name);
			Debug.Log(transform.parent.parent.name);
			Debug.Log(transform.parent.parent.parent.name);

			this.image.color = new Color(1f, 1f, 1f);
			this.GetComponent<RectTransform> ().sizeDelta = new Vector2 (128.0f, 128.0f);
			this.draggable.isDraggable  = false;
			// Clears the tracked shelf so a later Select starts without a stale target.
			enterShelf = null;
			navi.enabled = false;

			// コライダーをもとに戻す
			if (boxCollider == null)
			{
				// 子Imageについてるのでここで取る
				boxCollider  = GetComponent<BoxCollider2D>();
			}
			// ここでColliderのSizeを元にもどす
			this.boxCollider.size = new Vector2(image.sprite.rect.size.x, 24);
		}


		public int displayPresentIndex { get; set; }
		public int presentId {get; set;}
		public GameObject enterShelf { get; private set; }
		public bool inEnterShelf { get; private set; }
		public App.System.User.DisplayPresent objRef{get;set;}
		public bool isInterior { get; set; }
		public bool isPuzzlePresent { get; set; }

		void OnTriggerEnter2D(Collider2D other)
		{

			// Shelf contacts are ignored unless the item is being dragged.
			if (draggable.isDraggable)
			{
				//パネルに入った感じ
				Debug.Log("Enter:" +other.transform.parent.name + " / " + other.name);
				this.enterShelf = other.gameObject;
			}
		}
		void OnTriggerStay2D(Collider2D other)
		{
			if (this.draggable.isDraggable)
			{
				//パネルに入っている最中な感じ
				if (this.enterShelf == null)
				{
					this.enterShelf = other.gameObject;
					Debug.Log("Stay:" +other.transform.parent.name + " / " + other.name);

					// Enter Stayが呼び出されないときがあるので
					Debug.Log(other.bounds.min + " / "+ other.bounds.max);
					Debug.Log(this.boxCollider.bounds.min + " / "+ this.boxCollider.bounds.max);
				}
				else
				{

					// Strict containment: for a shelf spanning x 0 to 500 and a collider spanning
					// 100 to 236, this is true, and touching either edge makes it false.
					if (other.bounds.min.x < this.boxCollider.bounds.min.x && this.boxCollider.bounds.max.x < other.bounds.max.x)
					{
						inEnterShelf = true;
					}
					else
					{
						inEnterShelf = false;
					}
				}
			}
		}

		void OnTriggerExit2D(Collider2D other)
		{
			if (this.draggable.isDraggable)
			{
				//パネルから出た感じ
				Debug.Log("Exit:" +other.transform.parent.name + " / " + other.name);
				// Leaving any collider other than the tracked shelf changes nothing.
				if (this.enterShelf == other.gameObject)
				{
					this.enterShelf = null;
					inEnterShelf = false;
					this.navi.enabled = false;
				}
			}
		}

		/// <summary>
		/// Joins the names of the great-grandparent, grandparent and parent, so it needs three
		/// ancestor levels.
		/// </summary>
		public string getPlace(){
			return this.transform.parent.parent.parent.name + "/" +
				this.transform.parent.parent.name + "/" +
				this.transform.parent.name;
		}
	}

}
