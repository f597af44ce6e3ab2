/*
 * Fills the comeback bonus dialog from the app's temporary user state and master data when the
 * object awakens. It finds today's reward row, writes the day label, the claim deadline, the
 * reward text and the icon. It then initializes seven day cells and reports the day as finished to
 * the server. Pressing OK closes the dialog before it runs the optional OnOk callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

using Entity = App.Entity;

namespace App.UI
{
	public class UI_DialogComebackBonus : UI_Dialog
	{
		public Action OnOk { get; set; }

		[Header("Private Reference")]
		[SerializeField]
		private Text day;
		
		[SerializeField]
		private Text info;
		[SerializeField]
		private Text limitText;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Sprite coinSprite;
		[SerializeField]
		private Sprite diaSprite;

		/// <summary>
		/// AttributeLoader.Load fills this in Awake. The loop below reads the keys "LoginDay (1)"
		/// through "LoginDay (7)", so a missing key throws KeyNotFoundException.
		/// </summary>
		[ChildComponents(traverse: true)]
		Dictionary<string, UI_DialogComebackBonusDay> days;

		static Action<bool> asy;
			
		void Awake()
		{
			AttributeLoader.Load(this, true);

			var today = SingletonMonoBehaviour<Core>.I.App.userTemporary.comeBackBonusDay;
			Debug.Log("cbbb: " + today);
			var bonusId = SingletonMonoBehaviour<Core>.I.App.userTemporary.comeBackBonusId;
			Debug.Log("cbbb: " + bonusId);

			day.text = string.Format("{0}日目", today);

			// First throws InvalidOperationException if master data has no row for this bonus id
			// and day.
			var item = SingletonMonoBehaviour<Core>.I.App.master.comebackBonusItem.Where(one => one.comebackBonusId == bonusId && one.day == today).First();
			var bonus = SingletonMonoBehaviour<Core>.I.App.master.comebackBonus.Where(one => one.id == bonusId).First();

			// DateTime.Parse uses the current culture, and a string it cannot read throws
			// FormatException.
			var limitDate = DateTime.Parse(SingletonMonoBehaviour<Core>.I.App.userTemporary.comebackBonusRetrievable);
			limitText.text = "受取期限：" + limitDate.ToString("yyyy/M/d H:mm");

			// Categories 2 and 7 both show diamonds. Any category other than 1, 2, 6 or 7 leaves
			// the text and icon as the scene set them. For category 6, the icon arrives later
			// through the asset bundle callback.
			switch(item.category) {
				case 1:
					info.text = string.Format("コインx{0}枚\n受け取りました", item.num);
					icon.sprite = coinSprite;
					break;
				case 2:
				case 7:
					info.text = string.Format("ダイヤx{0}個\n受け取りました", item.num);
					icon.sprite = diaSprite;
					break;
				case 6:
					info.text = string.Format("{0}x{1}個\n受け取りました", SingletonMonoBehaviour<Core>.I.App.master.snacks[item.itemId].name, item.num);
					SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadSnackThumb(item.itemId, (Sprite s) =>
					{
						icon.sprite = s;
					});
					break;
			}

			// Each of days 1 to 7 needs its own master row, or First throws. Today is passed so
			// each cell can tell past, current and future days apart.
			for(var i = 1; i <= 7; i++) {
				var itemOne = SingletonMonoBehaviour<Core>.I.App.master.comebackBonusItem.Where(one => one.comebackBonusId == bonusId && one.day == i).First();
				var daystr = string.Format("LoginDay ({0})", i);
				days[daystr].Initialize(itemOne, today);

			}

			// The result flag is ignored, and the call runs every time this dialog awakens.
			SingletonMonoBehaviour<Core>.I.App.api.FinishComebackBonus(today, (bool result) =>
											  {
											  });
		}

		void Update()
		{
		}

		public void OnButtonOkClick()
		{
			Close();
			if (OnOk != null)
			{
				OnOk();
			}
		}
	}
}
