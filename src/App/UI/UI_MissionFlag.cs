/*
 * Mission badge. Must toggles its marker, and State switches between the reward icon and the
 * number label. Num writes the count and hides the whole flag when the count is zero or below.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_MissionFlag : MonoBehaviour
	{

		[Header("Private Reference")]
		[SerializeField] GameObject objMust;
		[SerializeField] GameObject objReward;
		[SerializeField] Text textNum;	

		MissionState _state;

		public bool Must
		{
			get { return objMust.activeSelf; }
			set { objMust.SetActive(value); }
		}

		public MissionState State
		{
			get { return _state; }
			set
			{
				_state = value;
				if (value == MissionState.New)
				{
					objReward.SetActive(false);
					textNum.gameObject.SetActive(false);

				}

				if (value == MissionState.Reward)
				{
					objReward.SetActive(true);
					textNum.gameObject.SetActive(false);
				}
				else
				{
					objReward.SetActive(false);
					textNum.gameObject.SetActive(true);
				}

			}
		}


		public int Num
		{
			// Parses the label, so it returns the last value written through the setter.
			get{ return int.Parse(textNum.text); }
			set
			{ 
				textNum.text = string.Empty + value; 
				// The text is written even when the object is then hidden.
				if(value > 0)
				{
					this.gameObject.SetActive(true);

				}
				else
				{
					this.gameObject.SetActive(false);
				}


			}
		}

		public enum MissionState
		{
			None,
			New,
			Normal,
			Reward,

		}

	}
}
