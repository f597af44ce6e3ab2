/*
 * Plays a message in a coroutine and waits for taps. A tap during the text sets MessageText.speed
 * to 0 until the text stops, after which the speed is restored, the cursor appears and the next
 * tap ends the wait. While tap is set, the raycast filter rejects hits, so extra clicks are
 * ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_MessageWindow : MonoBehaviour ,IPointerClickHandler,ICanvasRaycastFilter {
	public UI_MessageText MessageText;
	public Image MessageCursor;
	bool tap;
	void Awake()
	{
	}
	// Use this for initialization
	void Start () {
	}
	public IEnumerator MessageProc(string message){
		float speed = this.MessageText.speed;
		MessageCursor.gameObject.SetActive (false);
		tap = false;
		StartCoroutine(MessageText.MessageProc (message));
		yield return new WaitWhile (() => {if(tap){this.MessageText.speed = 0;} return !this.MessageText.IsStop;});
		MessageText.speed = speed;
		tap = false;
		MessageCursor.gameObject.SetActive (true);
		yield return new WaitWhile (() => {return !tap;});
		yield break;
	}
	public void OnPointerClick(PointerEventData eventData){
		this.tap = true;
	}
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		return !tap;
	}
}
