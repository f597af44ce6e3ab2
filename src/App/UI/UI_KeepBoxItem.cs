/*
 * One row of the keep box, counting down to the moment _time plus TrashBoxMoveTime. The countdown
 * is recomputed every frame. Once it expires, the open button is disabled and the label shows
 * 00:00. Setting CharaAttr fills the name label's template with one character name.
 */
namespace App.UI
{
	using global::System;
	using App.System;
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_KeepBoxItem : MonoBehaviour
	{

		[Header("Private Reference")]
		[SerializeField] Image imageTumb;
		[SerializeField] Text textName;
		[SerializeField] Text textTime1;
		[SerializeField] Text textTime2;
		[SerializeField] Button buttonOpen;

		DateTime _time;
		AppMain.CharaAttr _charaAttr;


		public User.KeepBoxItem keepItem
		{
			get;
			set;
		}

		public int presentId
		{
			get;
			set;
		}

		public Image Thumb
		{
			get { return imageTumb; }
			set { imageTumb = value; }
		}

		public DateTime Time
		{
			set { _time = value; }
		}

		public AppMain.CharaAttr CharaAttr
		{
			get { return _charaAttr; }
			set
			{
				_charaAttr = value;
				// Only the first matching flag is used, checked in the order Kuma, Kokuma, Tori.
				// The label's current text serves as the format template.
				if ((value & AppMain.CharaAttr.Kuma) != 0)
				{
					textName.text = string.Format(textName.text, AppMain.NAME_RIRAKKUMA);
				}
				else if ((value & AppMain.CharaAttr.Kokuma) != 0)
				{
					textName.text = string.Format(textName.text, AppMain.NAME_KORIRAKKUMA);
				}
				else if ((value & AppMain.CharaAttr.Tori) != 0)
				{
					textName.text = string.Format(textName.text, AppMain.NAME_KIIROITORI);
				}
			}
		}

		void Update()
		{
			UpdateRemainTime();
		}

		void UpdateRemainTime()
		{
			var remainTime = _time + AppMain.TrashBoxMoveTime - DateTime.Now;
			int hour;
			int minute;
			int second;

			if (remainTime.TotalSeconds <= 0)
			{
				this.buttonOpen.interactable = false;
				hour = 0;
				minute = 0;
				second = 0;
			}
			else
			{
				hour = remainTime.Hours;
				// Hours are folded into the minutes, so 1h 5m 30s shows "65" and "30". Days are
				// not counted.
				minute = remainTime.Minutes + hour * 60;
				second = remainTime.Seconds;
			}

			// Because minute already includes hours, this is true only below two minutes or at
			// expiry. The red colour is not reset here.
			if (hour <= 1 && minute <= 1)
			{
				this.textTime1.color = new Color(1f, 0, 0);
				this.textTime2.color = new Color(1f, 0, 0);
			}

			textTime1.text = string.Format("{0:00}", minute);
			textTime2.text = string.Format("{0:00}", second);

		}
	}
}
