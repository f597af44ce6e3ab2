/*
 * A filter dialog for toys with three character toggles, which are kept as a CharaAttr bitmask. It
 * also has three sort buttons, whose check images show which SortType is chosen. A caller sets
 * CharaAttr, SortType and OnFilter; OK calls OnFilter with the dialog and then closes it.
 */
using System;
using App;
using App.Entity;
using App.UI;
using LSLibrary;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace App.UI
{
	public class UI_DialogToyFilter : UI_Dialog
	{
		[Header("Reference"), ChildComponent("ToggleRirakkuma", true)]
		private Toggle toggleKuma = null;
		[ChildComponent("ToggleKoRirakkuma", true)]
		private Toggle toggleKoKuma = null;
		[ChildComponent("ToggleKiiroiTori", true)]
		private Toggle toggleTori = null;
		
		/// <summary>
		/// These are buttons, not toggles, so the chosen sort is shown by the check images below
		/// rather than by toggle state.
		/// </summary>
		[ChildComponent("SortOld", true)]
		private Button sortOld = null;
		[ChildComponent("SortNew", true)]
		private Button sortNew = null;
		[ChildComponent("SortTheme", true)]
		private Button sortTheme = null;
		[ChildComponent("SortOld/CheckBox/Check", true)]
		private Image checkOld = null;
		[ChildComponent("SortNew/CheckBox/Check", true)]
		private Image checkNew = null;
		[ChildComponent("SortTheme/CheckBox/Check", true)]
		private Image checkTheme = null;
		
		public Action<UI_DialogToyFilter> OnFilter { get; set; }
		
		private AppMain.CharaAttr _charaAttr = default(AppMain.CharaAttr);
		public AppMain.CharaAttr CharaAttr
		{
			get { return _charaAttr; }
			set
			{
				_charaAttr = value;
				this.toggleKuma.isOn = (value & AppMain.CharaAttr.Kuma) != 0;
				this.toggleKoKuma.isOn = (value & AppMain.CharaAttr.Kokuma) != 0;
				this.toggleTori.isOn = (value & AppMain.CharaAttr.Tori) != 0;
			}
		}
		
		private AppMain.ItemSortType sortType;
		public AppMain.ItemSortType SortType
		{
			get { return sortType; }
			set
			{
				// Exactly one check image is active for Old, New or Theme; any other value hides
				// all three.
				sortType = value;
				this.checkOld.gameObject.SetActive(sortType == AppMain.ItemSortType.Old);
				this.checkNew.gameObject.SetActive(sortType == AppMain.ItemSortType.New);
				this.checkTheme.gameObject.SetActive(sortType == AppMain.ItemSortType.Theme);
			} 
		}
		
		void Awake()
		{
			// This fills the ChildComponent fields and must come before the subscriptions that use
			// them.
			AttributeLoader.Load(this);
			
			// A click always picks that sort, even if it is already chosen.
			this.sortOld.OnClickAsObservable().Subscribe(_ => {
				this.SortType = AppMain.ItemSortType.Old;
			}).AddTo(this);
			this.sortNew.OnClickAsObservable().Subscribe(_ => {
				this.SortType = AppMain.ItemSortType.New;
			}).AddTo(this);
			this.sortTheme.OnClickAsObservable().Subscribe(_ => {
				this.SortType = AppMain.ItemSortType.Theme;
			}).AddTo(this);

			// Clears this bit and sets it again from the toggle, e.g. Kokuma|Tori with Tori
			// unticked becomes Kokuma; the setter then writes the same values back.
			this.toggleKuma.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Kuma | (toggleKuma.isOn ? AppMain.CharaAttr.Kuma : 0);
			}).AddTo(this);
			this.toggleKoKuma.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Kokuma | (toggleKoKuma.isOn ? AppMain.CharaAttr.Kokuma : 0);
			}).AddTo(this);
			this.toggleTori.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Tori | (toggleTori.isOn ? AppMain.CharaAttr.Tori : 0);
			}).AddTo(this);
		}
		
		/// <summary>
		/// The dialog closes even when no OnFilter listener is set.
		/// </summary>
		public void OnOkClick()
		{
			if (this.OnFilter != null)
			{
				this.OnFilter(this);
			}
			this.Close();
		}
	}
}
