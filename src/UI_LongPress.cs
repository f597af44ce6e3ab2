/*
 * Fires OnLongPress once when a pointer stays down on this object for more than one second.
 * OnPointerDown starts a timer that Update advances by frame time, and OnPointerUp cancels it. The
 * pointer-down event stays in pointerDownEventData until release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_LongPress : MonoBehaviour ,IPointerDownHandler, IPointerUpHandler 
{
	public PointerEventData pointerDownEventData { get; set; }

	public Button.ButtonClickedEvent OnLongPress;

	bool pressStart;
	float pressTime;

	void Start()
	{
			pressStart = false;
			pressTime = 0;
	}

	void Update()
	{
			if(pressStart) {
					pressTime += Time.deltaTime;

					if(pressTime > 1) {
							OnLongPress.Invoke();
							// Clearing the flag stops repeats until the next press.
							pressStart = false;
					}
			}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
			pressStart = true;
			pressTime = 0.0f;
			pointerDownEventData = eventData;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
			pressStart = false;
			pointerDownEventData = null;
	}
}
