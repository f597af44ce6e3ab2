/*
 * A filter dialog for presents, a present list item, and a stock item view for snacks. The dialog
 * keeps three things in step with its UI toggles: a character-attribute bitmask, a sort type, and
 * a set of rarity toggles. Start adds one theme toggle for each gallery that has not expired,
 * sorted by its Japanese name. A caller can fill rarityToggleStatus and filterItems before Start
 * to restore earlier choices. On OK, the dialog sends the theme states to stockListController,
 * calls OnFilter and closes; the snack view shows a name, a count, character sprites and whether
 * the item is owned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using LSLibrary;
using LSLibrary.AttributeLoader;
using UniRx;
using UniRx.Triggers;
using App;
using App.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Cymemex;
using System.Security.Cryptography;
using App.Entity;

namespace App.UI
{
	public class UI_DialogPresentFilter : UI_Dialog
	{
		/// <summary>
		/// AttributeLoader.Load in Awake fills these ChildComponent fields by child name, so they
		/// stay null until Awake has run.
		/// </summary>
		[Header("Private Reference"), ChildComponent("ToggleRirakkuma", true)]
		private Toggle toggleKuma = null;
		[ChildComponent("ToggleKoRirakkuma", true)]
		private Toggle toggleKoKuma = null;
		[ChildComponent("ToggleKiiroiTori", true)]
		private Toggle toggleTori = null;
		[ChildComponent("ToggleSpecial", true)]
		private Toggle toggleSpecial = null;
		[ChildComponent("ToggleSpecialPresent", true)]
		private Toggle toggleSpecialPresent = null;
		[ChildComponent("ToggleAllTheme", true)]
		private Toggle toggleAllTheme = null;
		
		[ChildComponent("ToggleOld", true)]
		private Toggle sortOld = null;
		[ChildComponent("ToggleNew", true)]
		private Toggle sortNew = null;
		[ChildComponent("ToggleTheme", true)]
		private Toggle sortTheme = null;
		
		/// <summary>
		/// rarityToggle is the master toggle and sits at key 0 of rarityToggleList; RarityToggle1
		/// to RarityToggle5 are the single levels at keys 1 to 5.
		/// </summary>
		[ChildComponent("ToggleRare", true)]
        private Toggle rarityToggle = null;
        [ChildComponent("RarityToggle1", true)]
        private Toggle rarityToggle1 = null;
        [ChildComponent("RarityToggle2", true)]
        private Toggle rarityToggle2 = null;
        [ChildComponent("RarityToggle3", true)]
        private Toggle rarityToggle3 = null;
        [ChildComponent("RarityToggle4", true)]
        private Toggle rarityToggle4 = null;
        [ChildComponent("RarityToggle5", true)]
        private Toggle rarityToggle5 = null;

		/// <summary>
		/// The template for the theme rows; its clones go under the same parent, and it is active
		/// only while Start clones it.
		/// </summary>
		[SerializeField]
		private UI_DialogGalleryFilterItem itemPrefab = null;
		
        /// <summary>
        /// Must be set before Start, because UpdateThemeStatus calls SetDefaultThemes on it.
        /// </summary>
        public StockListController stockListController;
        private Dictionary<int, Toggle> rarityToggleList = new Dictionary<int, Toggle>();
		/// <summary>
		/// Keyed 0 to 5 like rarityToggleList; Start adds false for any key the caller left out.
		/// </summary>
		public Dictionary<int, bool> rarityToggleStatus = new Dictionary<int, bool>();
        /// <summary>
        /// Keyed by gallery id; an entry that exists before Start gives its toggle state to the new
        /// row and is then replaced by it.
        /// </summary>
        public Dictionary<int, UI_DialogGalleryFilterItem> filterItems = new Dictionary<int, UI_DialogGalleryFilterItem>();
        public bool toggleAllThemeItems = true;
        public Dictionary<int, bool> themeStatus = new Dictionary<int, bool>();

        public Action<UI_DialogPresentFilter> OnFilter { get; set; }
		
		private AppMain.CharaAttr _charaAttr = default(AppMain.CharaAttr);
		/// <summary>
		/// _charaAttr is stored before the toggles are set, so the handlers from Awake rebuild the
		/// same value and the round trip ends without a further change.
		/// </summary>
		public AppMain.CharaAttr CharaAttr
		{
			get { return _charaAttr; }
			set
			{
				_charaAttr = value;
				this.toggleKuma.isOn = (value & AppMain.CharaAttr.Kuma) != 0;
				this.toggleKoKuma.isOn = (value & AppMain.CharaAttr.Kokuma) != 0;
				this.toggleTori.isOn = (value & AppMain.CharaAttr.Tori) != 0;
				this.toggleSpecial.isOn = (value & AppMain.CharaAttr.Special) != 0;
				this.toggleSpecialPresent.isOn = (value & AppMain.CharaAttr.SpecialPresent) != 0;
			}
		}
		
		/// <summary>
		/// The setter turns on only the matching sort toggle; the handlers in Awake ignore the
		/// events of toggles being turned off.
		/// </summary>
		private AppMain.ItemSortType sortType;
		public AppMain.ItemSortType SortType
		{
			get { return sortType; }
			set
			{
				sortType = value;
				this.sortOld.isOn = sortType == AppMain.ItemSortType.Old;
				this.sortNew.isOn = sortType == AppMain.ItemSortType.New;
				this.sortTheme.isOn = sortType == AppMain.ItemSortType.Theme;
			} 
		}
		
		void Awake()
		{
			// This must run before the subscriptions below, which use the loaded fields.
			AttributeLoader.Load(this);

			this.sortOld.OnValueChangedAsObservable().Subscribe(_ => {
				if(this.sortOld.isOn) { this.SortType = AppMain.ItemSortType.Old; }
			}).AddTo(this);
			this.sortNew.OnValueChangedAsObservable().Subscribe(_ => {
				if(this.sortNew.isOn) { this.SortType = AppMain.ItemSortType.New; }
			}).AddTo(this);
			this.sortTheme.OnValueChangedAsObservable().Subscribe(_ => {
				if(this.sortTheme.isOn) { this.SortType = AppMain.ItemSortType.Theme; }
			}).AddTo(this);
			
			// Each handler clears its own bit and sets it again from the toggle, e.g. Kuma|Tori
			// with Kuma unticked becomes Tori.
			this.toggleKuma.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Kuma | (toggleKuma.isOn ? AppMain.CharaAttr.Kuma : 0);
			}).AddTo(this);
			this.toggleKoKuma.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Kokuma | (toggleKoKuma.isOn ? AppMain.CharaAttr.Kokuma : 0);
			}).AddTo(this);
			this.toggleTori.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Tori | (toggleTori.isOn ? AppMain.CharaAttr.Tori : 0);
			}).AddTo(this);
			this.toggleSpecial.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.Special | (toggleSpecial.isOn ? AppMain.CharaAttr.Special : 0);
			}).AddTo(this);
			this.toggleSpecialPresent.OnValueChangedAsObservable().Subscribe(_ => {
				this.CharaAttr = this.CharaAttr & ~AppMain.CharaAttr.SpecialPresent | (toggleSpecialPresent.isOn ? AppMain.CharaAttr.SpecialPresent : 0);
			}).AddTo(this);
			// Start and OnRarityToggle walk this map; index 0 is the master toggle.
			rarityToggleList.Add(0, rarityToggle);
            rarityToggleList.Add(1, rarityToggle1);
            rarityToggleList.Add(2, rarityToggle2);
            rarityToggleList.Add(3, rarityToggle3);
            rarityToggleList.Add(4, rarityToggle4);
            rarityToggleList.Add(5, rarityToggle5);
		}

		void Start()
		{
			this.toggleAllTheme.isOn = this.toggleAllThemeItems;
	
			// Turns true if any saved status is on, the master key 0 included.
			bool globalToggleOn = false;

			foreach(var btnRarity in rarityToggleList) {
				if(rarityToggleStatus.ContainsKey(btnRarity.Key))
				{
                    btnRarity.Value.isOn = rarityToggleStatus[btnRarity.Key];
                    if(btnRarity.Value.isOn) { globalToggleOn  = btnRarity.Value.isOn; }
				}
				else
				{
					rarityToggleStatus.Add(btnRarity.Key, false);
				}
			}

			// The master toggle then shows whether any rarity was on, e.g. a saved {3: true} turns
			// it on.
			rarityToggle.isOn = globalToggleOn;

			// Names are compared under ja-JP with kana type ignored, so hiragana and katakana
			// spellings sort together; 『 and 』 are trimmed first, so "『ABC』" sorts as "ABC".
			var currentCulture = new global::System.Globalization.CultureInfo("ja-JP");
            var compare = new CultureInfoCompare(currentCulture, global::System.Globalization.CompareOptions.IgnoreKanaType);
            var items = SingletonMonoBehaviour<Core>.I.App.master.gallerys.ToList().OrderBy(g => g.name.Trim('『').Trim('』'), compare).ToList();
			
			// Read once so that every gallery is judged against the same instant.
			var now = DateTime.Now;

			// Clones copy the active state, so the template is shown during the loop and hidden
			// again at the end.
			this.itemPrefab.gameObject.SetActive(true);

			foreach (Gallery game in items)
			{
				// An expired gallery gets no row, but an entry it already had in filterItems
				// stays.
				if (game.IsExpired(now)) continue;
				var item = GameObjectExtensions.Instantiate(this.itemPrefab.gameObject).GetComponent<UI_DialogGalleryFilterItem>();
                // A new gallery starts ticked; a known one keeps the state of its earlier toggle.
                var toggleOn = true;

                if(this.filterItems.ContainsKey(game.id))
                {
                    toggleOn = this.filterItems[game.id].GetToggle().isOn;
                }

                item.Initialize(game, toggleOn);
				// With worldPositionStays false, the clone keeps its local layout values under the
				// new parent.
				item.transform.SetParent(this.itemPrefab.transform.parent, false);
				item.ValueChangedAsObservable().Subscribe(currentItem =>
				{
				});

                // The entry now points at the new clone, so later reads see this row.
                if(!this.filterItems.ContainsKey(game.id)) { this.filterItems.Add(game.id, item); }
                else { this.filterItems[game.id] = item; }
			}
			this.itemPrefab.gameObject.SetActive(false);
			// Sends the first theme states to stockListController.
			this.UpdateThemeStatus();
		}
		
		/// <summary>
		/// Theme states are refreshed and sent only when a listener is set; the dialog closes in
		/// either case.
		/// </summary>
		public void OnOkClick()
		{
			if (this.OnFilter != null) 
			{
				this.UpdateThemeStatus();
				this.OnFilter(this);
			}
			this.Close();
		}

        /// <summary>
        /// Copies each row's IsOn into themeStatus by gallery id, keeps ids that have no row, and
        /// hands the whole map to stockListController.
        /// </summary>
        private void UpdateThemeStatus()
        {
            foreach(KeyValuePair<int, UI_DialogGalleryFilterItem> item in filterItems)
            {
                if(themeStatus.ContainsKey(item.Key)) { themeStatus[item.Key] = item.Value.IsOn; }
                else { themeStatus.Add(item.Key, item.Value.IsOn); }
            }

            stockListController.SetDefaultThemes(themeStatus);
        }

        /// <summary>
        /// The choice is kept in toggleAllThemeItems, which Start uses to restore the all-themes
        /// toggle.
        /// </summary>
        public void OnToggleAllClick(Toggle toggle) {
            this.toggleAllThemeItems = toggle.isOn;

            foreach(KeyValuePair<int, UI_DialogGalleryFilterItem> item in filterItems)
            {
                item.Value.GetToggle().isOn = toggle.isOn;
            }
        }

        /// <summary>
        /// Keeps the master toggle on whenever any level is on, and lets the master toggle switch
        /// every level. E.g. with all off, ticking level 3 turns on the master and sets status[0]
        /// and status[3] to true.
        /// </summary>
        public void OnRarityToggle(Toggle toggle) {

            if(toggle.isOn && rarityToggle.isOn == false) {
            	rarityToggle.isOn = true;
            	rarityToggleStatus[0] = rarityToggle.isOn;
            }
            else if(!toggle.isOn && rarityToggle.isOn) {
            	// This stays true only if no level other than the master is still on, and then the
            	// master is turned off.
            	bool smallerToggle = true;
            	foreach(var btnRarity in rarityToggleList){
            		if(btnRarity.Value.isOn && btnRarity.Value != null && btnRarity.Value != rarityToggle) {
            			smallerToggle = false;
            			break;
            		}
            	}

            	rarityToggle.isOn = !smallerToggle;
            	rarityToggleStatus[0] = !smallerToggle;
            }

            // The master click sets every toggle and status keys 0 to Count-1, which match keys 0
            // to 5 as Start leaves them.
            if(toggle == rarityToggle) { 
            	this.rarityToggleStatus[0] = toggle.isOn;
            	foreach(var btnRarity in rarityToggleList)
            	{
            		btnRarity.Value.isOn = toggle.isOn;
            	}
            	for(int ii = 0; ii < rarityToggleStatus.Count; ii++) {
            		rarityToggleStatus[ii] = toggle.isOn;
            	}
            }
            else if(toggle == rarityToggle1) { this.rarityToggleStatus[1] = toggle.isOn; }
            else if(toggle == rarityToggle2) { this.rarityToggleStatus[2] = toggle.isOn; }
            else if(toggle == rarityToggle3) { this.rarityToggleStatus[3] = toggle.isOn; }
            else if(toggle == rarityToggle4) { this.rarityToggleStatus[4] = toggle.isOn; }
            else if(toggle == rarityToggle5) { this.rarityToggleStatus[5] = toggle.isOn; }
        }
	}

	/// <summary>
	/// A stock list item that adds nothing beyond the base Awake.
	/// </summary>
	public class UI_PresentItem : UI_StockListItem
	{
		protected override void Awake()
		{
			base.Awake();
		}
		
		void Start()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}
	}

	/// <summary>
	/// Shows one snack entry; its setters write straight to the linked Text, Image and GameObject
	/// parts.
	/// </summary>
	public class UI_SnackStockItem : MonoBehaviour
	{
		[SerializeField, Header("Private Reference")]
		private Text textName = null;
		[SerializeField]
		private Text textStock = null;
		[SerializeField]
		protected Image imageTumb = null;
		[SerializeField]
		private Image imageUiBg = null;
		[SerializeField]
		private Image imageUiName = null;
		[SerializeField]
		private Image imageUiLabel = null;
		[SerializeField]
		private Sprite[] spritesUiBg = null;
		[SerializeField]
		private Sprite[] spritesUiName = null;
		[SerializeField]
		private Sprite[] spritesUiLabel = null;
		[SerializeField]
		private GameObject objNotHave = null;
		[SerializeField]
		protected GameObject objInactive = null;
		
		public string Name
		{
			set
			{
				this.textName.text = value;
			}
		}
		
		private string stockFormat = null;
		public int Stock
		{
			set
			{
				// The label's authored text is the pattern, so "×{0}" with 5 becomes "×5". The
				// pattern is kept on the first set, so a later set formats it again.
				if (this.stockFormat == null) { this.stockFormat = this.textStock.text; }
				this.textStock.text = string.Format(this.stockFormat, value);
			}
		}
		
		public UnityEngine.UI.Image Thumb
		{
			protected set { this.imageTumb = value; }
			get { return this.imageTumb; }
		}
		private AppMain.CharaAttr _charaAttr = default(AppMain.CharaAttr);
		/// <summary>
		/// Special wins over the other bits, then Kuma, Kokuma and Tori, e.g. Kuma|Tori picks index
		/// 0. With none of these bits, or an index past spritesUiBg, the sprites stay as they are.
		/// </summary>
		public AppMain.CharaAttr CharaAttr
		{
			get { return _charaAttr; }
			set
			{
				_charaAttr = value;
				int index = -1;
				if ((value & AppMain.CharaAttr.Special) != 0) { index = 3; }
				else if ((value & AppMain.CharaAttr.Kuma) != 0) { index = 0; }
				else if ((value & AppMain.CharaAttr.Kokuma) != 0) { index = 1; }
				else if ((value & AppMain.CharaAttr.Tori) != 0) { index = 2; }
				if (index >= 0 && index < this.spritesUiBg.Length)
				{
					this.imageUiBg.sprite = this.spritesUiBg[index];
					this.imageUiName.sprite = this.spritesUiName[index];
					this.imageUiLabel.sprite = this.spritesUiLabel[index];
				}
			}
		}
		
		/// <summary>
		/// Ownership is read back from the not-owned overlay, and setting it shows or hides both
		/// overlays together.
		/// </summary>
		public bool Have
		{
			get { return !this.objNotHave.activeSelf; }
			set
			{
				this.objNotHave.SetActive(!value);
				this.objInactive.SetActive(!value);
			}
		}
		
		// Use this for initialization
		void Start()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}
	}
}
