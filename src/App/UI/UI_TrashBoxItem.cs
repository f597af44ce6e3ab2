/*
 * Shows one trash box entry and counts down, every frame, the hours and minutes left until the
 * stored Time plus AppMain.TrashBoxDelTime is reached, disabling the open button once it has
 * passed. Time drives the countdown, while Name and Dia write straight to their text fields.
 */
using System;
using App.System;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_TrashBoxItem : MonoBehaviour
	{
		#region "UI Reference"
		[Header("Private Reference")]
		[SerializeField]
		private Image imageTumb;
		[SerializeField]
		private Text textName;
		[SerializeField]
		private Text textTime1;
		[SerializeField]
		private Text textTime2;
		[SerializeField]
		private Text textDia;
		[SerializeField]
		private Button buttonOpen;
		#endregion


		public User.TrashBoxItem trashItem { get; set; }
		public int presentId { get; set; }

		public string Name
		{
			get { return textName.text; }
			set { textName.text = value; }
		}
		
		public Image Thumb
		{
			get { return imageTumb; }
			set { imageTumb = value; }
		}


		DateTime _time;
		public DateTime Time
		{
			set { _time = value; }
		}

		int _dia;
		public int Dia
		{
			get { return _dia; }
			set 
			{ 
				_dia = value;
				textDia.text = string.Empty + value;
			}
		}

		void Update()
		{
			UpdateRemainTime();
		}

		void UpdateRemainTime()
		{
			DateTime expireTime = _time + AppMain.TrashBoxDelTime;
			TimeSpan remain = expireTime - DateTime.Now;
			int hour;
			int min;
			if (remain.TotalSeconds <= 0)
			{
				buttonOpen.interactable = false;
				hour = 0;
				min = 0;
			}
			else
			{
				// Hours come from TotalHours truncated, so they are not capped at 24: 26 h 30 min
				// left shows "26" and "30". The "00" format pads single digits, so 5 becomes "05".
				hour = (int)remain.TotalHours;
				min = remain.Minutes;
			}

			// Once both texts turn red, nothing here sets them back to another color.
			if (hour <= 1 && min <= 1)
			{
				textTime1.color = new Color(1f, 0f, 0f);
				textTime2.color = new Color(1f, 0f, 0f);
			}

			textTime1.text = string.Format("{0:00}", hour);
			textTime2.text = string.Format("{0:00}", min);
		}
	}
}
