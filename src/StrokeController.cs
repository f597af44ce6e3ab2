/*
 * Counts drag strokes on this object at no more than one per second. It raises StrokeEvent for
 * each counted stroke and resets after two seconds without one.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class StrokeController : MonoBehaviour, IDragHandler {
	public int strokeCount {get; private set;}
	public PointerEventData eventData { get; private set; }
	public float lastStrokeTimeElapsed {get { return (float)((DateTime.Now) - strokeTime).TotalMilliseconds; }}
	DateTime strokeTime = DateTime.MinValue;
	
	public bool canStroke { get; set; }
	public UnityEvent StrokeEvent;

	void Update () {
		if(lastStrokeTimeElapsed > 2000)
		{
			Reset();
		}
	}

	public void Reset () {
		strokeCount = 0;
		strokeTime = DateTime.MinValue;
	}
	
	/// <summary>
	/// the OnDrag callback. Called by ui system when user is dragging this button.
	/// </summary>
	/// <param name="eventData">the current event</param>
	public void OnDrag(PointerEventData eventData)
	{
		this.eventData = eventData;

		if (strokeTime == DateTime.MinValue) {
			strokeTime = DateTime.Now;
			strokeCount = 0;
		}

		// The first drag counts at once, and continued dragging adds one after each further
		// second. Dragging steadily for 3.5 seconds gives a count of 4.
		if(lastStrokeTimeElapsed > 1000 || strokeCount == 0)
		{
			strokeCount = strokeCount + 1;
			strokeTime = DateTime.Now;
			StrokeEvent.Invoke();
		}
	}
}
