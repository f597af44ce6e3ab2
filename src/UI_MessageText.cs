/*
 * A coroutine types a message into the attached Text one character at a time and waits speed
 * seconds between steps. IsStop stays false while typing runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UI_MessageText : MonoBehaviour {
  public Text text { get; set;}

	public bool IsStop { get; private set; }
	public float speed;

  void Awake() {
		IsStop = true;
		text = GetComponent<Text>();
  }

  public IEnumerator MessageProc(string message) {
		IsStop = false;
		text.text = string.Empty;

    yield return 0;
    
    var i = 0;
    // Starts from an empty prefix and grows it by one character per step until the whole message
    // shows. With speed at zero or below, it finishes within one frame, and an empty message ends
    // after the first yield.
    while (text.text.Length < message.Length) {
			text.text = message.Substring(0, i);;
      if (speed > 0) {
        yield return new WaitForSeconds(speed);
      }
      i++;
    }

		IsStop = true;
  }
}
