/*
 * Shows one tag at most: setting Num activates objTags[Num-1] and hides the rest, and 0 or
 * out-of-range values hide all.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_MissionBoard : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField] GameObject[] objTags;


		public int Num
		{
			set
			{
				for (int i = 0; i < objTags.Length; i++)
				{
					if (value == i + 1)
					{
						objTags[i].SetActive(true);
					}
					else
					{
						objTags[i].SetActive(false);
					}
				}
			}
		}
	}
}
