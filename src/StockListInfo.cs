/*
 * Holds a stock list's category, sort type, item filters, rarity and theme toggle states.
 */
using System.Collections.Generic;

public class StockListInfo
{
	public AppMain.CharaAttr				itemCategory;
	public AppMain.ItemSortType				itemSortType;
	public Dictionary<int, App.UI.UI_DialogGalleryFilterItem> itemFilter = new Dictionary<int, App.UI.UI_DialogGalleryFilterItem>();
	public bool								toggleAll = true;
	public Dictionary<int, bool>			rarityToggleStatus = new Dictionary<int, bool>();
	public Dictionary<int, bool>			themeStatus = new Dictionary<int, bool>();

	/// <summary>
	/// Copies every field from the given instance except the sort type, which comes from the
	/// argument; the three dictionaries are shared by reference, so later edits through either
	/// instance show in both.
	/// </summary>
	public void Copy(StockListInfo stockListInfo, AppMain.ItemSortType itemSortType)
	{
		itemCategory = stockListInfo.itemCategory;
		this.itemSortType = itemSortType;
		itemFilter = stockListInfo.itemFilter;
		toggleAll = stockListInfo.toggleAll;
		rarityToggleStatus = stockListInfo.rarityToggleStatus;
		themeStatus = stockListInfo.themeStatus;
	}
}
