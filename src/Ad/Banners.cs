/*
 * Passes show and hide calls on to child banner components, either to all of them or only to the
 * header or footer child.
 */
using ObdeNex.AttributeLoader;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ad
{
	public class Banners : AttributeLoaderBaseBehaviour
	{
		/// <summary>
		/// The attribute loader base fills this with the IBanner children, and Show and Hide loop
		/// over it, so it must be set before they run.
		/// </summary>
		[ChildComponents(false)]
		IBanner[] banners = null;
		[ChildComponent("Header", false)]
		IBanner header = null;
		[ChildComponent("Footer", false)]
		IBanner footer = null;

		public void Show()
		{
			foreach (var banner in banners)
			{
				banner.Show();
			}
		}

		/// <summary>
		/// Does nothing while no header banner was assigned.
		/// </summary>
		public void ShowHeader()
		{
			if (header != null)
			{
				header.Show();
			}
		}

		public void ShowFooter()
		{
			if (footer != null)
			{
				footer.Show();
			}
		}

		public void Hide()
		{
			foreach (var banner in banners)
			{
				banner.Hide();
			}
		}

		public void HideHeader()
		{
			if (header != null)
			{
				header.Hide();
			}
		}

		public void HideFooter()
		{
			if (footer != null)
			{
				footer.Hide();
			}
		}
	}
}
