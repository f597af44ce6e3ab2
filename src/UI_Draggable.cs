/*
 * Lets a UI element be dragged with the pointer when isDraggable is set. It keeps the grab point
 * under the pointer and records the anchored positions where the drag began and where the element
 * is now. When isDraggable is off, each drag event is passed on through
 * DoParentEventSystemHandler, so a handler higher in the hierarchy gets the drag instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_Draggable : MonoBehaviour, IBeginDragHandler,IDragHandler,IEndDragHandler
{
	public Vector3 prePosition { get; private set; }

	public Vector3 dropPosition { get; set; }

	public Vector3 clickOffset { get; set; }

	public Camera uiCamera;
	
	protected RectTransform mTransform;

	public bool isDraggable;

	void Start()
	{
		mTransform = GetComponent<RectTransform>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(isDraggable) {
			Vector3 pos = clickPositionToWorldPosition(eventData);
			// The offset keeps the element from jumping its pivot to the pointer. For example, an
			// element at (100, 50) grabbed at (90, 40) gets an offset of (10, 10).
			clickOffset = mTransform.position - pos;
			
			dropPosition = mTransform.anchoredPosition;
			prePosition = mTransform.anchoredPosition;
			
			var newPos = clickPositionToWorldPosition(eventData);
			mTransform.position = newPos + clickOffset;
			// Moving the element to the end of its parent's children makes it render above its
			// siblings.
			mTransform.SetAsLastSibling();
		} else {
			transform.DoParentEventSystemHandler<IBeginDragHandler>((IBeginDragHandler parent) =>
			{
				parent.OnBeginDrag(eventData);
			});
		}
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if(isDraggable) {
			var pos = clickPositionToWorldPosition(eventData);
			mTransform.position = pos + clickOffset;
			// OnEndDrag changes nothing for draggable elements, so dropPosition keeps the last
			// anchored position after release.
			dropPosition = mTransform.anchoredPosition;
		} else {
			transform.DoParentEventSystemHandler<IDragHandler>((IDragHandler parent) =>
		    {
				parent.OnDrag(eventData);
			});
		}
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if(isDraggable) {
		} else {
			transform.DoParentEventSystemHandler<IEndDragHandler>((IEndDragHandler parent) =>
			{
				parent.OnEndDrag(eventData);
			});
		}
	}
	
	private Vector3 clickPositionToWorldPosition(PointerEventData eventData)
	{
		// Converts the screen point into this RectTransform's plane. RectTransformUtility expects
		// a null camera for an overlay canvas.
		Vector3 position = Vector3.zero;
		if(uiCamera != null){
			RectTransformUtility.ScreenPointToWorldPointInRectangle(mTransform, eventData.position, uiCamera, out position);
		}else{
			RectTransformUtility.ScreenPointToWorldPointInRectangle(mTransform, eventData.position, null, out position);
		}
		return position;
	}
}
