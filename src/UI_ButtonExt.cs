/*
 * Mirrors a Button's interactable state onto its child graphics. Each frame it compares the flag
 * with the last value it saw. When the flag changes, it tints every active child Image except the
 * button's own, and every child Text, with the button's normal or disabled color.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UI_ButtonExt : MonoBehaviour
{
	Button button;
	Image  image;
	bool   interactable;

	void Start()
	{
		button = GetComponent<Button>();
		// Starts as true, so a button disabled before Start gets its disabled tint on the first
		// Update.
		interactable = true;
		image  = GetComponent<Image>();
	}

	void Update () {
		if(interactable != button.interactable){
			interactable = button.interactable;
			foreach(Image image in transform.GetComponentsInChildren<Image>()){
				if(image != this.image){
					image.color = interactable ? button.colors.normalColor : button.colors.disabledColor;
				}
			}
			foreach(Text text in transform.GetComponentsInChildren<Text>()){
				text.color = interactable ? button.colors.normalColor : button.colors.disabledColor;
			}
		}
	}
}
