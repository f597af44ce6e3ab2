/*
 * Shows a key count as a row of objects. Setting Key activates the first value entries and hides
 * the rest, and reading counts the active ones, so a value beyond the list reads back as the list
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App.UI
{
	public class UI_KeyStock : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		private List<GameObject> objKeys = null;

		public int Key
		{
			get
			{
				int key = 0;
				for (int i = 0; i < objKeys.Count; i++)
				{
					if (objKeys[i].activeSelf)
					{
						key++;
					}
				}
				return key;
			}
			set
			{
				for (int i = 0; i < objKeys.Count; i++)
				{
					if (i < value)
					{
						objKeys[i].SetActive(true);
					}
					else
					{
						objKeys[i].SetActive(false);
					}
				}
			}
		}
	}
}
