/*
 * Shows a list of tutorial sprites one at a time in a dialog, starting from the first, and closes
 * the dialog after OK is pressed on the last one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace App.UI
{
	/// <summary>
	/// ミニゲーム選択画面-チュートリアルダイアログ
	/// </summary>
	public class UI_DialogMinigameTutorial : UI_Dialog
	{
		[SerializeField]
		private Image tutorialImage;


		private int num = 0;
		private List<Sprite> tutorialImages = new List<Sprite>();

		private IEnumerator Start()
		{
			yield return null;
		}

		// チュートリアル画像リストを渡す
		public void SetImages(List<Sprite> images)
		{
			// An empty list fails at index 0 in Init.
			tutorialImages = images;
			Init(0);
		}

		// 最初は1枚目を表示
		public void Init(int n)
		{
			tutorialImage.sprite = tutorialImages[n];
			num = n;
		}

		public void OnOkButton()
		{
			num++;
			// 見終わっていたら閉じる
			if (num < tutorialImages.Count) {
				Init(num);
            }
			else {
				Close();
			}
		}		
	}
}
