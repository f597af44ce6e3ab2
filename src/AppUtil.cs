/*
 * Builds lookup tables and runs the game rules for three play areas, using the master data in
 * Core.I.App.master and the save data in Core.I.App.user. The three areas, 0, 1 and 2, map to the
 * Kuma, Kokuma and Tori character flags. The play-area methods (put, play, stroke, crunch, heart
 * up and down, snack, take) change Core.I.App.user.room.playArea in place. When an area has a
 * specialPresentId, each public method applies its underscore-prefixed worker to every area that
 * shares that id, and then reschedules or cancels local notifications through Core.I.App. PutToy
 * resets an area's timer and PlayToy starts it, so PutToy must run first. CheckSpecial returns a
 * special id, but SetSpecial takes the special's present id and converts it with GetSpecialId. The
 * rest covers shop "new" checks, comma-separated preference lists, reward names and images, date
 * helpers and diamond cost tables.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;

using Cymemex.Framework.Entity;
using Cymemex.Framework;

using App;
using App.System;
using App.Entity;
using App.UI;

using UnityEngine;
using UnityEngine.UI;

using CharaAttr = AppMain.CharaAttr;

/// <summary>
/// アプリケーションユーティリティ
/// </summary>
public static class AppUtil
{
	/// <summary>
	/// プレゼント演算マスターデータ取得
	/// </summary>
	public static AppUtil.PresentSubMaster GetPresentSubMasterData()
	{
		// The result holds three tables, all keyed by present id, built in three passes over the
		// master data: presents, then specials, then toys.
		PresentSubMaster ret = new PresentSubMaster();

		// toyDic lists the toy ids that yield each present, categoryDic holds the combined
		// character flags, and orderDic holds the highest openLevel among those toys.
		Dictionary<int, List<int>> toyDic = new Dictionary<int, List<int>>();
		Dictionary<int, CharaAttr> categoryDic = new Dictionary<int, CharaAttr>();
		Dictionary<int, int> orderDic = new Dictionary<int, int>();

		// First pass: each present id gets an empty toy list, an openLevel of 0 and a starting
		// category. Later passes can then index these entries directly.
		for(int cntPres = 0; cntPres < SingletonMonoBehaviour<Core>.I.App.master.presents.Count; cntPres++)
		{
			App.Entity.Present tEntPres = SingletonMonoBehaviour<Core>.I.App.master.presents.GetByIndex(cntPres);
			int id = tEntPres.id;

			if(!toyDic.ContainsKey(id))
			{
				toyDic[id] = new List<int>();
			}
			// After these two lines the value is exactly SpecialPresent. The toy pass clears that
			// bit again for any present that a normal toy yields.
			categoryDic[id] = CharaAttr.None;
			categoryDic[id] |= CharaAttr.SpecialPresent;
			orderDic[id] = 0;
			// This replaces the whole value, so presents marked isSpecial start as Special without
			// the SpecialPresent bit.
			if(tEntPres.isSpecial)
			{
				categoryDic[id] = CharaAttr.Special;
			}
		}

		// Second pass: each special combination files its goods toys under the special's
		// presentId, ORs in one flag per character it uses, and raises openLevel.
		for(int cntSpe = 0; cntSpe < SingletonMonoBehaviour<Core>.I.App.master.specials.Count; cntSpe++)
		{
			App.Entity.Special tEntSpe = SingletonMonoBehaviour<Core>.I.App.master.specials.GetByIndex(cntSpe);
			int id = tEntSpe.presentId;

			if(!toyDic.ContainsKey(id))
			{
				toyDic[id] = new List<int>();
			}
			// A goods id of 0 means the special does not use that character, so that slot adds no
			// toy, no flag and no level.
			if(tEntSpe.goodsIdKuma > 0)
			{
				App.Entity.Toy tEntToyKuma = SingletonMonoBehaviour<Core>.I.App.master.toys[tEntSpe.goodsIdKuma];
				toyDic[id].Add(tEntToyKuma.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Kuma;

				if(!orderDic.ContainsKey(id))
				{
					orderDic[id] = 0;
				}
				// Keeps the maximum. For example, a Kuma goods toy at openLevel 3 and a Tori goods
				// toy at openLevel 5 leave the entry at 5.
				if(orderDic[id] < tEntToyKuma.openLevel)
				{
					orderDic[id] = tEntToyKuma.openLevel;
				}
			}
			if(tEntSpe.goodsIdKokuma > 0)
			{
				App.Entity.Toy tEntToyKokuma = SingletonMonoBehaviour<Core>.I.App.master.toys[tEntSpe.goodsIdKokuma];
				toyDic[id].Add(tEntToyKokuma.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Kokuma;

				if(!orderDic.ContainsKey(id))
				{
					orderDic[id] = 0;
				}
				if(orderDic[id] < tEntToyKokuma.openLevel)
				{
					orderDic[id] = tEntToyKokuma.openLevel;
				}
			}
			if(tEntSpe.goodsIdTori > 0)
			{
				App.Entity.Toy tEntToyTori = SingletonMonoBehaviour<Core>.I.App.master.toys[tEntSpe.goodsIdTori];
				toyDic[id].Add(tEntToyTori.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Tori;

				if(!orderDic.ContainsKey(id))
				{
					orderDic[id] = 0;
				}
				if(orderDic[id] < tEntToyTori.openLevel)
				{
					orderDic[id] = tEntToyTori.openLevel;
				}
			}
		}

		// Third pass: each toy names, per character, the present it yields (0 means none) and is
		// added to that present's list.
		for(int cntToy = 0; cntToy < SingletonMonoBehaviour<Core>.I.App.master.toys.Count; cntToy++)
		{
			App.Entity.Toy tEntToy = SingletonMonoBehaviour<Core>.I.App.master.toys.GetByIndex(cntToy);

			if(tEntToy.presentIdKuma > 0)
			{
				int id = tEntToy.presentIdKuma;

				if(!toyDic.ContainsKey(id))
				{
					toyDic[id] = new List<int>();
				}
				toyDic[id].Add(tEntToy.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Kuma;
				// Clearing SpecialPresent means a present that any ordinary toy yields is no
				// longer treated as special-present-only. A Special bit set in the first pass is
				// kept.
				categoryDic[id] &= ~CharaAttr.SpecialPresent;

				// This read has no ContainsKey guard, so the present id must already exist in
				// orderDic from the present or special pass.
				if(orderDic[id] < tEntToy.openLevel)
				{
					orderDic[id] = tEntToy.openLevel;
				}
			}
			if(tEntToy.presentIdKokuma > 0)
			{
				int id = tEntToy.presentIdKokuma;

				if(!toyDic.ContainsKey(id))
				{
					toyDic[id] = new List<int>();
				}
				toyDic[id].Add(tEntToy.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Kokuma;
				categoryDic[id] &= ~CharaAttr.SpecialPresent;

				if(orderDic[id] < tEntToy.openLevel)
				{
					orderDic[id] = tEntToy.openLevel;
				}
			}
			if(tEntToy.presentIdTori > 0)
			{
				int id = tEntToy.presentIdTori;

				if(!toyDic.ContainsKey(id))
				{
					toyDic[id] = new List<int>();
				}
				toyDic[id].Add(tEntToy.id);

				if(!categoryDic.ContainsKey(id))
				{
					categoryDic[id] = CharaAttr.None;
				}
				categoryDic[id] |= CharaAttr.Tori;
				categoryDic[id] &= ~CharaAttr.SpecialPresent;

				if(orderDic[id] < tEntToy.openLevel)
				{
					orderDic[id] = tEntToy.openLevel;
				}
			}
		}

		// The keys are copied into a list so the loop can assign values without enumerating the
		// dictionary it is changing.
		List<int> presentIdList = new List<int>(categoryDic.Keys);
		foreach (int presentId in presentIdList)
		{
			// Any present left with no flag at all is reported as Unknown, so no entry ends up as
			// None.
			if (categoryDic[presentId] == CharaAttr.None)
			{
				categoryDic[presentId] = CharaAttr.Unknown;
			}
		}

		// The three tables are handed over as built. Nothing is cached, so each call rescans the
		// master data.
		ret.toy = toyDic;
		ret.category = categoryDic;
		ret.openLevel = orderDic;

		return ret;
	}
	/// <summary>
	/// パック商品アイテムマスターデータ取得
	/// </summary>
	public static Dictionary<int, List<int>> GetPackProductItemSubMasterData()
	{
		// Groups pack product item ids by their packProductId. Within each list, items keep their
		// master-data order.
		Dictionary<int, List<int>> packProductItemDic = new Dictionary<int, List<int>>();

		for(int cntPack = 0; cntPack < SingletonMonoBehaviour<Core>.I.App.master.packProductItems.Count; cntPack++)
		{
			App.Entity.PackProductItem tEntPack = SingletonMonoBehaviour<Core>.I.App.master.packProductItems.GetByIndex(cntPack);
			int id = tEntPack.packProductId;

			if(!packProductItemDic.ContainsKey(id))
			{
				packProductItemDic[id] = new List<int>();
			}
			packProductItemDic[id].Add(tEntPack.id);
		}

		return packProductItemDic;
	}

	/// <summary>
	/// プレイエリアインデックスからキャラアトリビュートを取得
	/// </summary>
	/// <returns>キャラアトリビュート</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	public static CharaAttr GetPlayAreaCharaAttr(int idx)
	{
		// Fixed mapping: 0 is Kuma, 1 is Kokuma and 2 is Tori. Any other index gives None.
		// GetCharaAttrPlayArea is its inverse for single flags.
		switch (idx)
		{
			case 0:
				return CharaAttr.Kuma;
			case 1:
				return CharaAttr.Kokuma;
			case 2:
				return CharaAttr.Tori;
		}
		return CharaAttr.None;
	}

	/// <summary>
	/// プレイエリアインデックスからキャラアトリビュート（２種類以上）を取得
	/// </summary>
	/// <returns>キャラアトリビュート</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	public static CharaAttr GetPlayAreaCharaAttrMix(int idx)
	{
		CharaAttr attr = CharaAttr.None;
		// An area in a special group reports Special plus a flag for every character the special
		// uses, whatever idx is. For example, a special with Kuma and Tori goods gives
		// Special|Kuma|Tori.
		if (Core.I.App.user.room.playArea[idx].specialPresentId > 0)
		{
			attr |= CharaAttr.Special;
			// The area stores the special's present id. GetSpecialId turns it into the special id
			// that the specials indexer needs.
			var spe = Core.I.App.master.specials[GetSpecialId (Core.I.App.user.room.playArea [idx].specialPresentId)];
			if (spe.goodsIdKuma > 0)
			{
				attr |= CharaAttr.Kuma;
			}
			if (spe.goodsIdKokuma > 0)
			{
				attr |= CharaAttr.Kokuma;
			}
			if (spe.goodsIdTori > 0)
			{
				attr |= CharaAttr.Tori;
			}
		}
		else
		{
			// An area outside a special gets just its own character flag, as in
			// GetPlayAreaCharaAttr.
			switch (idx)
			{
				case 0:
					attr |= CharaAttr.Kuma;
					break;
				case 1:
					attr |= CharaAttr.Kokuma;
					break;
				case 2:
					attr |= CharaAttr.Tori;
					break;
			}
		}
		return attr;
	}

	/// <summary>
	/// キャラアトリビュートからプレイエリアインデックスを取得（スぺシャルは見ない）
	/// </summary>
	/// <returns>プレイエリアインデックス</returns>
	/// <param name="attr">キャラアトリビュート</param>
	public static int GetCharaAttrPlayArea(CharaAttr attr)
	{
		// Checks run in the order Kuma, Kokuma, Tori, and the first hit wins, so Kokuma|Tori gives
		// 1. Special is ignored. With no character flag the result is -1.
		if ((attr & CharaAttr.Kuma) != CharaAttr.None)
		{
			return 0;
		}
		if ((attr & CharaAttr.Kokuma) != CharaAttr.None)
		{
			return 1;
		}
		if ((attr & CharaAttr.Tori) != CharaAttr.None)
		{
			return 2;
		}
		return -1;
	}

	/// <summary>
	/// ToyからCharaAttrを取得
	/// </summary>
	/// <returns>キャラアトリビュート</returns>
	/// <param name="toy">Toyエンティティ</param>
	public static CharaAttr GetCharaAttr(this Toy toy)
	{
		// Extension on Toy that sets a flag for each character slot whose present id is non-zero.
		CharaAttr attr = CharaAttr.None;
		if (toy.presentIdKuma != 0)
		{
			attr |= CharaAttr.Kuma;
		}
		if (toy.presentIdKokuma != 0)
		{
			attr |= CharaAttr.Kokuma;
		}
		if (toy.presentIdTori != 0)
		{
			attr |= CharaAttr.Tori;
		}
		return attr;
	}


	/// <summary>
	/// Toyの最大アイテム数を取得
	/// </summary>
	/// <returns>「クマくん」「このクマ」「どのクマ」で違っている</returns>
	/// <param name="toy">TOYエンティティ</param>
	public static int GetToyItemMax(Toy toy)
	{
		// Counts the non-zero character present slots, so the result is between 0 and 3.
		int cnt = 0;
		if (toy.presentIdKuma != 0)
		{
			cnt ++;
		}
		if (toy.presentIdKokuma != 0)
		{
			cnt ++;
		}
		if (toy.presentIdTori != 0)
		{
			cnt ++;
		}
		return cnt;
	}

	/// <summary>
	/// 指定存在のToyの最大アイテム数を取得
	/// </summary>
	/// <returns>「クマくん」「このクマ」「どのクマ」で違っている</returns>
	/// <param name="attr">キャラアトリビュート</param>
	public static int GetToyItemMaxByAttr(CharaAttr attr)
	{
		// Same count as GetToyItemMax, but read from the character flags in attr, with Special
		// ignored.
		int cnt = 0;
		if ((attr & CharaAttr.Kuma) != CharaAttr.None)
		{
			cnt ++;
		}
		if ((attr & CharaAttr.Kokuma) != CharaAttr.None)
		{
			cnt ++;
		}
		if ((attr & CharaAttr.Tori) != CharaAttr.None)
		{
			cnt ++;
		}
		return cnt;
	}


	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得（スぺシャルは見ない）
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="toy">TOY</param>
	public static int GetPlayAreaStrokeTimeTotal(this Toy toy)
	{
		// Gets the full stroke time for each character whose first stage is positive and returns
		// the largest. For example, a Kuma total of 30 and a Tori total of 45 give 45. A character
		// whose first stage is not positive counts as 0.
		int[] timeArr = new int[3];
		if (toy.strokeTime1Kuma > 0)
		{
			// kuma
			timeArr[0] = AppUtil.GetPlayAreaStrokeTimeTotal(0, toy);
		}
		if (toy.strokeTime1Kokuma > 0)
		{
			// kokuma
			timeArr[1] = AppUtil.GetPlayAreaStrokeTimeTotal(1, toy);
		}
		if (toy.strokeTime1Tori > 0)
		{
			// tori
			timeArr[2] = AppUtil.GetPlayAreaStrokeTimeTotal(2, toy);
		}
		int retTime = 0;
		// Takes the maximum, so a toy with no positive first stage returns 0.
		for (int i = 0; i < timeArr.Length; i++)
		{
			if (retTime < timeArr[i])
			{
				retTime = timeArr[i];
			}
		}
		return retTime;
	}

	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得（スぺシャルは見ない）
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	/// <param name="toy">TOY</param>
	public static int GetPlayAreaStrokeTimeTotal(int idx, Toy toy)
	{
		// Uses only the toy's own times, never the area's special.
		return GetPlayAreaStrokeTimeTotal(idx, toy, false);
	}

	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	/// <param name="toy">TOY</param>
	public static int GetPlayAreaStrokeTimeTotal(int idx, Toy toy, bool isCheckSpecial)
	{
		// Adds up the six-slot stage array, where slot 0 is always 0. For example,
		// [0,10,20,30,0,0] gives 60 minutes.
		int[] timeArr = GetPlayAreaStrokeTimeInterval(idx, toy, isCheckSpecial);

		int retTime = 0;
		for(int i=0;i<timeArr.Length;i++)
		{
			retTime += timeArr[i];
		}
		return retTime;
	}

	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得（スぺシャルは見ない）
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	/// <param name="toy">TOY</param>
	public static int[] GetPlayAreaStrokeTimeInterval(int idx, Toy toy)
	{
		// Same as the three-argument overload with isCheckSpecial false, so only the toy's own
		// times are used.
		return GetPlayAreaStrokeTimeInterval(idx, toy, false);
	}

	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	/// <param name="toy">TOY</param>
	public static int[] GetPlayAreaStrokeTimeInterval(int idx, Toy toy, bool isCheckSpecial)
	{
		// Slot n holds the wait in minutes for turn n, and slot 0 stays 0, so callers can index by
		// turn directly.
		int[] timeArr = new int[6];
		for(int i=0;i<timeArr.Length;i++){timeArr[i]=0;}

		// The area's special is consulted only when isCheckSpecial is true. In the special branch
		// the toy argument is ignored and all stage times come from the special entity.
		int sp = (isCheckSpecial) ? Core.I.App.user.room.playArea[idx].specialPresentId : 0;
		if (sp > 0)
		{
			var spe = Core.I.App.master.specials[GetSpecialId (Core.I.App.user.room.playArea[idx].specialPresentId)];
			timeArr[1] = spe.strokeTime1;
			timeArr[2] = spe.strokeTime2;
			timeArr[3] = spe.strokeTime3;
			timeArr[4] = spe.strokeTime4;
			timeArr[5] = spe.strokeTime5;
		}
		else
		{
			// The toy path goes through _GetPlayAreaStrokeTimeInterval, which adds the default
			// first stage. The special path does not.
			return _GetPlayAreaStrokeTimeInterval(idx, toy);
		}
		return timeArr;
	}

	/// <summary>
	/// 指定存在のTOYのプレイをする時間を取得
	/// </summary>
	/// <returns>時間（分）</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	/// <param name="toy">TOY</param>
	public static int[] _GetPlayAreaStrokeTimeInterval(int idx, Toy toy)
	{
		// An idx outside 0 to 2 leaves stages 1 to 5 at zero, and the check below then sets stage
		// 1 to 10.
		int[] timeArr = new int[6];
		timeArr[0] = 0;
		switch (idx)
		{
			case 0:
				timeArr[1] = toy.strokeTime1Kuma;
				timeArr[2] = toy.strokeTime2Kuma;
				timeArr[3] = toy.strokeTime3Kuma;
				timeArr[4] = toy.strokeTime4Kuma;
				timeArr[5] = toy.strokeTime5Kuma;
				break;
			case 1:
				timeArr[1] = toy.strokeTime1Kokuma;
				timeArr[2] = toy.strokeTime2Kokuma;
				timeArr[3] = toy.strokeTime3Kokuma;
				timeArr[4] = toy.strokeTime4Kokuma;
				timeArr[5] = toy.strokeTime5Kokuma;
				break;
			case 2:
				timeArr[1] = toy.strokeTime1Tori;
				timeArr[2] = toy.strokeTime2Tori;
				timeArr[3] = toy.strokeTime3Tori;
				timeArr[4] = toy.strokeTime4Tori;
				timeArr[5] = toy.strokeTime5Tori;
				break;
		}
		// ToyMasterODM.xmlの値が入ってない対策
		if (timeArr[1] == 0)
		{
			// A toy with no stage times for this character ends up as [0,10,0,0,0,0], which totals
			// 10 minutes.
			timeArr[1] = 10; 
		}
		return timeArr;
	}

	/// <summary>
	/// プレイエリアインデックスから初期位置のハート数を取得
	/// </summary>
	/// <returns>ハートの値</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	public static int GetPlayAreaDefaultHeartLevel(int idx, bool isCheckSpecial)
	{
		// Follows the chain area, then ToyList entry, then toy master, so the area must hold a toy
		// (toyListIndex of 0 or more).
		Toy toyEntity = Core.I.App.master.toys[Core.I.App.user.ToyList[Core.I.App.user.room.playArea[idx].toyListIndex].toyId];
		int[] timeArr = GetPlayAreaStrokeTimeInterval(idx, toyEntity, isCheckSpecial);

		// The starting level is HeartLevelMax - 1, minus one for each non-zero stage, with a floor
		// of 0. For example, three non-zero stages give HeartLevelMax - 4.
		int lv = AppMain.HeartLevelMax - 1;
		// Starts at 1 because slot 0 is the placeholder and must not count as a stage.
		for (int i = 1; i < timeArr.Length; i++)
		{
			if (timeArr[i] > 0)
			{
				lv--;
			}
		}
		if (lv < 0)
		{
			lv = 0;
		}
		return lv;
	}

	/// <summary>
	/// プレイエリアから、おやつリストのインデックスに変更
	/// </summary>
	/// <returns>おやつリストのインデックス</returns>
	/// <param name="idx">プレイエリアインデックス</param>
	public static int GetPlayAreaSnackIndex(int idx, int specialPresentId)
	{
		// Any area with a special present uses the Special snack category whatever idx is.
		// Otherwise the category follows the area index, and an out-of-range idx stays None.
		ShopController.SnackCategory effectType = ShopController.SnackCategory.None;
		if (specialPresentId <= 0)
		{
			switch (idx)
			{
				case 0:
					effectType = ShopController.SnackCategory.Kuma;
					break;
				case 1:
					effectType = ShopController.SnackCategory.Kokuma;
					break;
				case 2:
					effectType = ShopController.SnackCategory.Tori;
					break;
			}
		}
		else
		{
			effectType = ShopController.SnackCategory.Special;
		}
		// おやつあったら
		for (int i = 0; i < Core.I.App.user.SnackList.Count; i++)
		{
			// Returns the position of the first owned snack whose master attr equals the category,
			// as an index into SnackList rather than a snack id. The result is -1 if none matches.
			Snack snackEntity = Core.I.App.master.snacks[Core.I.App.user.SnackList[i].snackId];
			if ((int)effectType == snackEntity.attr)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// ToyItemリストから、実値を探す
	/// </summary>
	/// <returns>ToyItemリスト用インデックス。なければ-1</returns>
	/// <param name="id">id</param>
	public static int  FindToyListIndex(int id)
	{
		// Linear search that returns the first ToyList position holding this toy id. The Present,
		// Interior, Snack and PuzzlePresent finders below work the same way on their own lists.
		for (int i = 0; i < Core.I.App.user.ToyList.Count; i++)
		{
			if (Core.I.App.user.ToyList[i].toyId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// PresentItemリストから、実値を探す
	/// </summary>
	/// <returns>PresentItemリスト用インデックス。なければ-1</returns>
	/// <param name="id">id</param>
	public static int  FindPresentListIndex(int id)
	{
		// The first PresentList entry with this present id wins, and -1 means the user does not
		// hold it.
		for (int i = 0; i < Core.I.App.user.PresentList.Count; i++)
		{
			if (Core.I.App.user.PresentList[i].presentId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// InteriorItemリストから、実値を探す
	/// </summary>
	/// <returns>InteriorItemリスト用インデックス。なければ-1</returns>
	/// <param name="id">id</param>
	public static int  FindInteriorListIndex(int id)
	{
		// The first InteriorList entry with this interior id wins, and -1 means the user does not
		// hold it.
		for (int i = 0; i < Core.I.App.user.InteriorList.Count; i++)
		{
			if (Core.I.App.user.InteriorList[i].interiorId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// SnackItemリストから、実値を探す
	/// </summary>
	/// <returns>SnackItemリスト用インデックス。なければ-1</returns>
	/// <param name="id">id</param>
	public static int  FindSnackListIndex(int id)
	{
		// The first SnackList entry with this snack id wins, and -1 means the user does not hold
		// it.
		for (int i = 0; i < Core.I.App.user.SnackList.Count; i++)
		{
			if (Core.I.App.user.SnackList[i].snackId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// パズルプレゼントリストから、実値を探す
	/// </summary>
	/// <returns>パズルプレゼントリスト用インデックス。なければ-1</returns>
	/// <param name="id">id</param>
	public static int  FindPuzzlePresentListIndex(int id)
	{
		// The first PuzzlePresentList entry with this present id wins, and -1 means the user does
		// not hold it.
		for (int i = 0; i < Core.I.App.user.PuzzlePresentList.Count; i++)
		{
			if (Core.I.App.user.PuzzlePresentList[i].presentId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// 指定のインデックスのエリアにTOYを置く
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	/// <param name="toyIdx">ToyItemリスト用インデックス</param>
	public static void PutToy(int charaIdx, int toyIdx)
	{
		// Places the toy and resets the area's timer, turn, heart and per-turn flags. baseTime
		// stays at DateTime.MinValue until PlayToy sets it.
		Core.I.App.user.room.playArea[charaIdx].toyListIndex = toyIdx;
		Core.I.App.user.room.playArea[charaIdx].putTime = DateTime.Now;
		// playtime初期化
		Core.I.App.user.room.playArea[charaIdx].baseTime = DateTime.MinValue;
		Core.I.App.user.room.playArea[charaIdx].turn = 0;
		Core.I.App.user.room.playArea[charaIdx].heartLevel = 0;
		Core.I.App.user.room.playArea[charaIdx].isTimeUp = 0;
		Core.I.App.user.room.playArea[charaIdx].isSnack = 0;

		// ぷれぜんと初期化
		Core.I.App.user.room.playArea[charaIdx].presentId = 0;
		// Clears only this area's special link. Other areas that held the same specialPresentId
		// keep it.
		Core.I.App.user.room.playArea[charaIdx].specialPresentId = 0;
		Core.I.App.user.room.playArea[charaIdx].previoursHasVip = false;
	}

	/// <summary>
	/// Toyを遊ばせる
	/// </summary>
	public static void PlayToy(int charaIdx, int presentId)
	{
		// playtime初期化
		Core.I.App.user.room.playArea[charaIdx].baseTime = DateTime.Now;
		// Runs with isCheckSpecial true, so an area already in a special group starts from the
		// special's stage count. The turn is not reset here; PutToy does that.
		Core.I.App.user.room.playArea[charaIdx].heartLevel = GetPlayAreaDefaultHeartLevel(charaIdx, true);
		Core.I.App.user.room.playArea[charaIdx].presentId = presentId;
	}

	/// <summary>
	/// プレイエリアTOYの時計を進ませる
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void CrunchTimeToy(int charaIdx, TimeSpan time)
	{
		// Moves baseTime back so more time seems to have passed, for this area or for every area
		// sharing its special, and then reschedules the reminders.
		bool isSpecial = false;
		// スペシャルの時は全プレイエリアのタイムを進ませる
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			isSpecial = true;
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_CrunchTimeToy (i, time);
				}
			}
		}
		else
		{
			_CrunchTimeToy (charaIdx, time);
		}

		// The reminder uses charaIdx's stage table with the special checked and indexes it by
		// turn, so turn must be between 0 and 5 here. The stroke reminder is cancelled and not
		// rescheduled.
		Toy toyEntity = Core.I.App.master.toys[Core.I.App.user.ToyList[Core.I.App.user.room.playArea[charaIdx].toyListIndex].toyId];
		int[] timeArr = GetPlayAreaStrokeTimeInterval(charaIdx, toyEntity, true);

		Core.I.App.CancelStrokeLocalNotification((AppMain.CharacterIndex)charaIdx);
		// The wait is the current stage's minutes plus TimeUpTime. For example, turn 2 with a
		// 20-minute stage gives 20 minutes + TimeUpTime.
		Core.I.App.SetHeartDescreaseLocalNotification((AppMain.CharacterIndex)charaIdx, isSpecial, new TimeSpan(0, timeArr [Core.I.App.user.room.playArea [charaIdx].turn], 0) + AppMain.TimeUpTime);
	}

	/// <summary>
	/// プレイエリアTOYの時計を進ませる
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _CrunchTimeToy(int charaIdx, TimeSpan time)
	{
		// baseTime must already be a real time. Subtracting from DateTime.MinValue, the value
		// PutToy leaves, throws ArgumentOutOfRangeException.
		Core.I.App.user.room.playArea[charaIdx].baseTime -= time;
	}

	/// <summary>
	/// プレイエリアTOYを撫でる
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void StrokeCharaToy(int charaIdx)
	{
		// For a special group, every member area advances its turn once, and the reminders are
		// then set from charaIdx's table.
		bool isSpecial = false;
		// スペシャルの時は全プレイエリアを撫でる
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			isSpecial = true;
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_StrokeCharaToy (i);
				}
			}
		}
		else
		{
			_StrokeCharaToy (charaIdx);
		}
		// With isCheckSpecial true, a grouped area reads the special's shared stage times rather
		// than its own toy's times.
		Toy toyEntity = Core.I.App.master.toys[Core.I.App.user.ToyList[Core.I.App.user.room.playArea[charaIdx].toyListIndex].toyId];
		int[] timeArr = GetPlayAreaStrokeTimeInterval(charaIdx, toyEntity, true);
		// Counts slot 0 plus the run of non-zero stages up to the first zero. For example,
		// [0,10,20,0,5,0] gives 3, and stage 4 is never reached.
		int tCount = 0;
		for (int i = 0; i < timeArr.Length; i++)
		{
			if (i != 0 && timeArr[i] == 0)
			{
				break;
			}
			tCount++;
		}
		// A stroke reminder is scheduled only while stages remain after the current turn. Once
		// they run out it is cancelled, but the heart-decrease reminder below is still reset,
		// from a zero wait as CharacterState counts the present stage.
		if (tCount > Core.I.App.user.room.playArea[charaIdx].turn)
		{
			// For example, after the first stroke turn is 1 and tCount is 3, so a stroke reminder
			// fires in timeArr[1] minutes. When turn reaches 3 it is cancelled.
			Core.I.App.SetStrokeLocalNotification((AppMain.CharacterIndex)charaIdx, new TimeSpan(0, timeArr[Core.I.App.user.room.playArea[charaIdx].turn], 0));
		}
		else
		{
			Core.I.App.CancelStrokeLocalNotification((AppMain.CharacterIndex)charaIdx);
		}
		// turn can grow past the array after repeated strokes, so the bounds check falls back to a
		// 0-minute stage.
		int turn = Core.I.App.user.room.playArea [charaIdx].turn;
		Core.I.App.SetHeartDescreaseLocalNotification((AppMain.CharacterIndex)charaIdx, isSpecial, new TimeSpan(0, turn < timeArr.Length ? timeArr [turn] : 0, 0) + AppMain.TimeUpTime);
	}

	/// <summary>
	/// プレイエリアTOYを撫でる
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _StrokeCharaToy(int charaIdx)
	{
		// Restarts the timer and moves to the next stage. Clearing isTimeUp and isSnack lets the
		// next time-up or snack act once again.
		Core.I.App.user.room.playArea[charaIdx].baseTime = DateTime.Now;
		Core.I.App.user.room.playArea[charaIdx].turn ++;
		Core.I.App.user.room.playArea[charaIdx].isTimeUp = 0;
		Core.I.App.user.room.playArea[charaIdx].isSnack = 0;
	}

	/// <summary>
	/// プレイエリアのハートを１つふやす
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void AddHeartToy(int charaIdx)
	{
		// Adds a heart to this area, or to every area sharing its special, each capped separately.
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_AddHeartToy (i);
				}
			}
		}
		else
		{
			_AddHeartToy (charaIdx);
		}
	}
	/// <summary>
	/// プレイエリアのハートを１つふやす
	/// </summary>
	public static void _AddHeartToy(int charaIdx)
	{
		// Caps the level at HeartLevelMax, so extra calls at the maximum do nothing.
		if (Core.I.App.user.room.playArea[charaIdx].heartLevel < AppMain.HeartLevelMax)
		{
			Core.I.App.user.room.playArea[charaIdx].heartLevel++;
		}
	}

	/// <summary>
	/// プレイエリアのハートを１つ減らす
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void ReduceHeartToy(int charaIdx)
	{
		// Removes a heart from this area, or from every area sharing its special.
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_ReduceHeartToy (i);
				}
			}
		}
		else
		{
			_ReduceHeartToy (charaIdx);
		}
	}
	/// <summary>
	/// プレイエリアのハートを１つ減らす
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _ReduceHeartToy(int charaIdx)
	{
		// The level floors at 0, so calls at zero do nothing.
		if (Core.I.App.user.room.playArea[charaIdx].heartLevel > 0)
		{
			Core.I.App.user.room.playArea[charaIdx].heartLevel--;
		}
	}

	/// <summary>
	/// プレイエリアのハートを１つ減らすためのタイムアップ判定
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void TimeUpToy(int charaIdx)
	{
		// Applies the time-up penalty to this area or to its whole special group. Each area loses
		// at most one heart per turn.
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_TimeUpToy (i);
				}
			}
		}
		else
		{
			_TimeUpToy (charaIdx);
		}
	}
	/// <summary>
	/// プレイエリアのハートを１つ減らすためのタイムアップ判定
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _TimeUpToy(int charaIdx)
	{
		// An area that is already timed up is skipped. The flag is cleared again by
		// _StrokeCharaToy and PutToy.
		if (Core.I.App.user.room.playArea[charaIdx].isTimeUp != 1)
		{
			_ReduceHeartToy(charaIdx);
			// ↓のフラグを立てないと、スペシャルの時にグループ内で複数減ってしまう
			Core.I.App.user.room.playArea[charaIdx].isTimeUp = 1;
		}
	}

	/// <summary>
	/// Applies a snack to this area or to every area sharing its special. Each area gains at most
	/// one heart per turn through the isSnack flag.
	/// </summary>
	public static void GiveSnackToy(int charaIdx)
	{
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_GiveSnackToy (i);
				}
			}
		}
		else
		{
			_GiveSnackToy (charaIdx);
		}
	}
	/// <summary>
	/// プレイエリアのハートを１つ増やすためのおやつやり判定
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _GiveSnackToy(int charaIdx)
	{
		// An area that has already been given a snack this turn is skipped. The flag is reset by
		// _StrokeCharaToy, PutToy and SetSpecial.
		if (Core.I.App.user.room.playArea[charaIdx].isSnack != 1)
		{
			_AddHeartToy(charaIdx);
			// ↓のフラグを立てないと、スペシャルの時にグループ内で複数増えてしまう
			Core.I.App.user.room.playArea[charaIdx].isSnack = 1;
		}
	}

	/// <summary>
	/// プレイエリアのTOYをしまうためのクリアメソッド
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void TakeToy(int charaIdx)
	{
		// Clears this area, or every area sharing its special, so taking one toy of a combination
		// takes them all.
		if (Core.I.App.user.room.playArea[charaIdx].specialPresentId > 0)
		{
			Debug.Log ("しまわれるのはスペシャル");
			var spid = Core.I.App.user.room.playArea [charaIdx].specialPresentId;
			for (int i = 0; i < Core.I.App.user.room.playArea.Length; i++)
			{
				if (Core.I.App.user.room.playArea [i].specialPresentId == spid)
				{
					_TakeToy (i);
				}
			}
		}
		else
		{
			Debug.Log ("しまわれるのはスペシャルでない");
			_TakeToy (charaIdx);
		}
	}

	/// <summary>
	/// プレイエリアのTOYをしまうためのクリアメソッド
	/// </summary>
	/// <returns>ない</returns>
	/// <param name="charaIdx">プレイエリアインデックス</param>
	public static void _TakeToy(int charaIdx)
	{
		// -1 marks the area as empty, and SetSpecial and CheckSpecial test for that. Heart, turn
		// and timers are left as they are until PutToy resets them.
		Core.I.App.user.room.playArea [charaIdx].toyListIndex = -1;
		// プレゼントもここでしまう
		Core.I.App.user.room.playArea [charaIdx].presentId = 0;
		Core.I.App.user.room.playArea [charaIdx].specialPresentId = 0;
		// Both reminders for this character are cancelled, because an empty area has nothing to
		// stroke or time out.
		Core.I.App.CancelStrokeLocalNotification((AppMain.CharacterIndex)charaIdx);
		Core.I.App.CancelHeartDescreaseLocalNotification ((AppMain.CharacterIndex)charaIdx);
	}

	/// <summary>
	/// スペシャルをセットする
	/// </summary>
	public static int SetSpecial(int specialPresentId)
	{
		// Starts at 2 and drops to the lowest area index that joins. For example, if Kokuma and
		// Tori match, the result is 1. If nothing matches, it stays 2.
		int specialIndex = 2;
		Special specialEntity = Core.I.App.master.specials[GetSpecialId(specialPresentId)];
		// The goods ids are in area order, 0 Kuma, 1 Kokuma, 2 Tori, so goodsIdArray[i] pairs with
		// playArea[i].
		int[] goodsIdArray = {specialEntity.goodsIdKuma, specialEntity.goodsIdKokuma, specialEntity.goodsIdTori};
		for (int i = 0; i < goodsIdArray.Length; i++)
		{
			int idx = i;
			// An empty area is skipped and keeps its specialPresentId. A filled area whose toy
			// does not match has its link cleared below.
			int toyListIdx = Core.I.App.user.room.playArea[idx].toyListIndex;
			if (toyListIdx < 0)
			{
				continue;
			}
			// 登録IDが一致したときのみ有効
			if (goodsIdArray[i] == Core.I.App.user.ToyList[toyListIdx].toyId)
			{
				// playtime初期化
				Core.I.App.user.room.playArea[idx].putTime = DateTime.Now;
				// The timer restarts from now, so a joined area begins the special's first stage.
				Core.I.App.user.room.playArea[idx].baseTime = DateTime.Now;
				Core.I.App.user.room.playArea[idx].turn = 0;
				// This must be set before GetPlayAreaDefaultHeartLevel runs, so that the default
				// heart is based on the special's stages.
				Core.I.App.user.room.playArea[idx].specialPresentId = specialPresentId;
				Core.I.App.user.room.playArea[idx].heartLevel = GetPlayAreaDefaultHeartLevel(idx, true);
				Core.I.App.user.room.playArea[idx].isSnack = 0;
				specialIndex = Mathf.Min(specialIndex, idx);

				// プレゼント初回時のみ
				if (Core.I.App.user.room.playArea[idx].presentId <= 0)
				{
					// Uses the toy's own present for this area's character, so an area already
					// holding a present keeps it.
					User.ToyItem toyItem = Core.I.App.user.ToyList[Core.I.App.user.room.playArea[idx].toyListIndex];
					Toy toyInfo = Core.I.App.master.toys[toyItem.toyId];
					int tmpPresentId = 0;
					switch (idx)
					{
						case 0:
							tmpPresentId = toyInfo.presentIdKuma;
							break;
						case 1:
							tmpPresentId = toyInfo.presentIdKokuma;
							break;
						case 2:
							tmpPresentId = toyInfo.presentIdTori;
							break;
					}
					Core.I.App.user.room.playArea[idx].presentId = tmpPresentId;
				}

				// The old reminders are cancelled for each joined area, and no new ones are set
				// here.
				Core.I.App.CancelStrokeLocalNotification((AppMain.CharacterIndex)idx);
				Core.I.App.CancelHeartDescreaseLocalNotification((AppMain.CharacterIndex)idx);
			}
			else
			{
				Core.I.App.user.room.playArea[idx].specialPresentId = 0;
			}
		}
		return specialIndex;
	}

	/// <summary>
	/// スペシャルが発動するかをチェックする
	/// </summary>
	public static int CheckSpecial(int charaIdx)
	{
		// The area at charaIdx must hold a toy. The result is a special id rather than a present
		// id, and 0 means no match.
		var newToyId = Core.I.App.user.ToyList [Core.I.App.user.room.playArea [charaIdx].toyListIndex].toyId;
		var isAllSearch = false;
		var oldSpecialArray = Core.I.App.user.room.playArea;

		// isAllSearch is true when any other area is already in a special. Then the strict test
		// below applies.
		if (charaIdx == 0)
		{
			isAllSearch = (oldSpecialArray [1].specialPresentId > 0 || oldSpecialArray [2].specialPresentId > 0) ? true : false;
		}
		else if (charaIdx == 1)
		{
			isAllSearch = (oldSpecialArray [0].specialPresentId > 0 || oldSpecialArray [2].specialPresentId > 0) ? true : false;
		}
		else if (charaIdx == 2)
		{
			isAllSearch = (oldSpecialArray [0].specialPresentId > 0 || oldSpecialArray [1].specialPresentId > 0) ? true : false;
		}

		int toyListIndexKuma = Core.I.App.user.room.playArea[0].toyListIndex;
		int toyListIndexKokuma = Core.I.App.user.room.playArea[1].toyListIndex;
		int toyListIndexTori = Core.I.App.user.room.playArea[2].toyListIndex;
		// An empty area counts as toy id 0, which satisfies an unused (0) goods slot in the
		// lenient test.
		var toyIdKuma = ((toyListIndexKuma < 0) ? 0 : Core.I.App.user.ToyList[toyListIndexKuma].toyId);
		var toyIdKokuma = ((toyListIndexKokuma < 0) ? 0 : Core.I.App.user.ToyList[toyListIndexKokuma].toyId);
		var toyIdTori = ((toyListIndexTori < 0) ? 0 : Core.I.App.user.ToyList[toyListIndexTori].toyId);


		for (int i = 0; i < Core.I.App.master.specials.Count; i++)
		{
			var special = Core.I.App.master.specials.GetByIndex (i);

			// The toy just placed must be this special's goods for its own character slot.
			if ((charaIdx == 0 && newToyId == special.goodsIdKuma) || (charaIdx == 1 && newToyId == special.goodsIdKokuma) || (charaIdx == 2 && newToyId == special.goodsIdTori))
			{
				// For example, goods are Kuma 101, Kokuma 0, Tori 303, the areas hold 101, 205 and
				// 303, and 303 is placed at area 2. Leniently, the unused Kokuma slot passes, so
				// the special fires. In strict mode every slot must be non-zero and match, so it
				// fails.
				if ((isAllSearch && toyIdKuma > 0 && toyIdKuma == special.goodsIdKuma && toyIdKokuma > 0 && toyIdKokuma == special.goodsIdKokuma && toyIdTori > 0 && toyIdTori == special.goodsIdTori) ||
					(!isAllSearch && (toyIdKuma == special.goodsIdKuma || special.goodsIdKuma == 0) && (toyIdKokuma == special.goodsIdKokuma || special.goodsIdKokuma == 0) && (toyIdTori == special.goodsIdTori || special.goodsIdTori == 0)))
				{
					Debug.Log ("スペシャルID " + special.id + " (" + special.presentId + ") を発動しました！");
					// The first matching special in master order wins, even if a later one would
					// also match.
					return special.id;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 指定したSpecialIdから"Id"を取り出す
	/// </summary>
	public static int GetSpecialId(int presentId)
	{
		// Finds the first special whose presentId matches and returns its id, or -1 if there is
		// none.
		for(int i=0;i<Core.I.App.master.specials.Count;i++)
		{
			Special specialEntity = Core.I.App.master.specials.GetByIndex(i);
			if (specialEntity.presentId == presentId)
			{
				return specialEntity.id;
			}
		}
		return -1;
	}

	/// <summary>
	/// レベルアッププレゼントをチェック
	/// </summary>
	/// <returns> retに2または3が入っている場合、レベルアッププレゼント</returns>
	/// <param name="presentId">プレゼントID</param>
	public static int CheckLevelupPresent(int presentId)
	{
		// Compares against the first two levelup present rows, so levelupPresents must have at
		// least two entries. The first gives 2, the second 3, and anything else -1.
		if (presentId == Core.I.App.master.levelupPresents.GetByIndex (0).presentId)
		{
			return 2;
		}
		if (presentId == Core.I.App.master.levelupPresents.GetByIndex (1).presentId)
		{
			return 3;
		}
		return -1;
	}

	/// <summary>
	/// 現在有効なSNS記事を取得する
	/// </summary>
	/// <param name="category">マスターカテゴリ</param>
	public static Sns GetSns(AppMain.SnsCategory category)
	{
		// Returns the first entry in master order whose category matches and whose period includes
		// now, or null.
		DateTime dt = DateTime.Now;
		for (int i = 0; i < Core.I.App.master.snss.Count; i++)
		{
			Sns sns = Core.I.App.master.snss.GetByIndex(i);
			bool isOpen = false;
			// An entry is open only if both dates are non-empty and openDate ≤ now ≤ endDate, both
			// ends included. DateTime.Parse reads the dates with the current culture.
			if (sns.openDate.Length >= 1)
			{
				DateTime openDate = DateTime.Parse(sns.openDate);
				if (openDate.CompareTo(dt) <= 0 && sns.endDate.Length >= 1)
				{
					DateTime endDate = DateTime.Parse(sns.endDate);
					isOpen = (endDate.CompareTo(dt) >= 0);
				}
			}
			// 公開規定日時外アイテム
			if (!isOpen)
			{
				continue;
			}

			if ((int)category == sns.category)
			{
				return sns;
			}
		}
		return null;
	}

	/// <summary>
	/// SNSに本日投稿したログを持っているかどうかを取得する
	/// </summary>
	/// <param name="category">マスターカテゴリ</param>
	public static bool IsSnsPosted(AppMain.SnsCategory category)
	{
		// True when any logged post in this category is dated today or later, compared by date
		// only.
		DateTime dt = DateTime.Now;
		for (int i = 0; i < Core.I.App.user.SnsList.Count; i++)
		{
			User.SnsItem snsItem = Core.I.App.user.SnsList[i];
			if ((int)category == snsItem.category)
			{
				if (AppUtil.GetTruncateTime(snsItem.postDate) >= AppUtil.GetTruncateTime(dt))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 期限切れのミッションであるか確認
	/// </summary>
	public static bool isExpireMission()
	{
		DateTime dt = DateTime.Now;
		// CompareTo returns 1 only when today's date is later. For example, an orderTime of
		// yesterday 23:00 is expired at today's midnight, while today 09:00 is not.
		return dt.Date.CompareTo (Core.I.App.user.dailyMission.orderTime) >= 1;
	}

	/// <summary>
	/// 新着TOYがある
	/// </summary>
	/// <returns>新着ならtrue</returns>
	public static bool isShopNewItem()
	{
		// The interior scan runs only when the normal scan finds nothing.
		if (isShopNewNormalItem())
		{
			return true;
		}
		if (isShopNewInteriorItem())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 新着TOYがある（Tab:TOY,PRESENT）
	/// </summary>
	/// <returns>新着ならtrue</returns>
	public static bool isShopNewNormalItem()
	{
		// A product counts as new when it is open now, the user's level is high enough, its
		// characters are unlocked, it has never been selected and the user does not own the item.
		// The first such product returns true.
		DateTime dt = DateTime.Now;
		for (int i = 0; i < Core.I.App.master.products.Count; i++)
		{
			Product product = Core.I.App.master.products.GetByIndex(i);
			bool isOpen = false;
			if (product.openDate.Length >= 1)
			{
				DateTime openDate = DateTime.Parse(product.openDate);
				if (openDate.CompareTo(dt) <= 0 && product.endDate.Length >= 1)
				{
					DateTime endDate = DateTime.Parse(product.endDate);
					isOpen = (endDate.CompareTo(dt) >= 0);
				}
			}
			// 公開規定日時外アイテム
			if (!isOpen)
			{
				continue;
			}

			// レベルが低いため現在解放できないアイテム
			if (Core.I.App.user.Level < product.openLevel)
			{
				continue;
			}

			// 現在解放条件の満たされていないアイテム
			CharaAttr attr = CharaAttr.None;
			ShopController.ShopCategory shopCategory = (ShopController.ShopCategory)product.category;
			switch (shopCategory)
			{
				case ShopController.ShopCategory.Toy:
					attr = AppUtil.GetCharaAttr(Core.I.App.master.toys[product.itemId]);
					break;
				case ShopController.ShopCategory.Present:
					break;
			}
			// A toy that uses Kokuma needs RoomLevel 2 and one that uses Tori needs RoomLevel 3.
			// This holds even when the toy also uses Kuma.
			if ((attr & CharaAttr.Kokuma) == CharaAttr.Kokuma && Core.I.App.user.RoomLevel < 2)
			{
				continue;
			}
			if ((attr & CharaAttr.Tori) == CharaAttr.Tori && Core.I.App.user.RoomLevel < 3)
			{
				continue;
			}

			// 1度も購入してないアイテム
			if (Core.I.App.user.productSelected.IndexOf(product.id) == -1)
			{
				bool pick = false;
				switch ((ShopController.ShopCategory)product.category)
				{
					case ShopController.ShopCategory.Toy:
						pick = (AppUtil.FindToyListIndex(product.itemId) != -1);
						break;
					case ShopController.ShopCategory.Present:
						pick = (AppUtil.FindPresentListIndex(product.itemId) != -1);
						break;
				}
				if (!pick)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 新着TOYがある（Tab:INTERIOR）
	/// </summary>
	/// <returns>新着ならtrue</returns>
	public static bool isShopNewInteriorItem()
	{
		// Same rules as the normal shop check, without any room-level test.
		DateTime dt = DateTime.Now;
		for (int i = 0; i < Core.I.App.master.productInterior.Count; i++)
		{
			InteriorShop product = Core.I.App.master.productInterior.GetByIndex(i);
			bool isOpen = false;
			if (product.openDate.Length >= 1)
			{
				DateTime openDate = DateTime.Parse(product.openDate);
				if (openDate.CompareTo(dt) <= 0 && product.endDate.Length >= 1)
				{
					DateTime endDate = DateTime.Parse(product.endDate);
					isOpen = (endDate.CompareTo(dt) >= 0);
				}
			}
			// 公開規定日時外アイテム
			if (!isOpen)
			{
				continue;
			}

			// レベルが低いため現在解放できないアイテム
			if (Core.I.App.user.Level < product.openLevel)
			{
				continue;
			}

			// 1度も購入してないアイテム
			if (Core.I.App.user.productInteriorSelected.IndexOf(product.id) == -1)
			{
				bool pick = (AppUtil.FindInteriorListIndex(product.itemId) != -1);
				if (!pick)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 「見ない」リストの取得
	/// </summary>
	public static List<int> GetNoInfoDetailList()
	{
		// Splits the stored text on commas, skips empty parts and parses the rest. For example,
		// ",3,7" gives [3, 7]. A part that is not a number throws FormatException.
		List<int> ret = new List<int>();
		string[] arr = Core.I.App.pref.NoInfoDetailList.Split(',');
		for (int i = 0; i < arr.Length; i++)
		{
			if (arr[i].Length < 1)
			{
				continue;
			}
			ret.Add(Int32.Parse(arr[i]));
		}
		return ret;
	}

	/// <summary>
	/// 「見ない」リストの確定
	/// </summary>
	public static void PutNoInfoDetailList(List<int> noInfoDetailList)
	{
		// The text never equals ",", so a comma goes before every id. For example, [3, 7] is
		// stored as ",3,7", whose empty first part the reader skips. An empty list is stored as an
		// empty string.
		string itemListName = string.Empty;
		foreach (int noInfoDetailId in noInfoDetailList)
		{
			if (itemListName != ",")
			{
				itemListName += ",";
			}
			itemListName += string.Empty + noInfoDetailId;
		}
		Core.I.App.pref.NoInfoDetailList = itemListName;
	}

	/// <summary>
	/// 「読んだ」リストの取得
	/// </summary>
	public static List<int> GetReadInfoList()
	{
		// Reads the "read" list in the same format as the no-info list: empty parts are skipped
		// and a part that is not a number throws.
		List<int> ret = new List<int>();
		string[] arr = Core.I.App.pref.ReadInfoList.Split(',');
		for (int i = 0; i < arr.Length; i++)
		{
			if (arr[i].Length < 1)
			{
				continue;
			}
			ret.Add(Int32.Parse(arr[i]));
		}
		return ret;
	}

	/// <summary>
	/// 「読んだ」リストの確定
	/// </summary>
	public static void PutReadInfoList(List<int> readInfoList)
	{
		// Writes the same leading-comma format, for example [5] becomes ",5", which
		// GetReadInfoList reads back.
		string itemListName = string.Empty;
		foreach (int readInfoId in readInfoList)
		{
			if (itemListName != ",")
			{
				itemListName += ",";
			}
			itemListName += string.Empty + readInfoId;
		}
		Core.I.App.pref.ReadInfoList = itemListName;
	}


	/// <summary>
	/// 報酬のアイテムネームを取得
	/// </summary>
	public static string GetRewardItemName(AppMain.RewardCategory category, int itemId)
	{
		// Currencies use fixed names, while Toy, Present and Snack look up the master name by
		// itemId. Any other category gives an empty string.
		string itemName = string.Empty;
		if (category == AppMain.RewardCategory.Coin)
		{
			itemName = AppMain.NAME_COIN;
		}
		else if (category == AppMain.RewardCategory.Dia)
		{
			itemName = AppMain.NAME_DIA;
		}
		else if (category == AppMain.RewardCategory.Key)
		{
			itemName = AppMain.NAME_KEY;
		}
		else if (category == AppMain.RewardCategory.Toy)
		{
			itemName = Core.I.App.master.toys[itemId].name;
		}
		else if (category == AppMain.RewardCategory.Present)
		{
			itemName = Core.I.App.master.presents[itemId].name;
		}
		else if (category == AppMain.RewardCategory.Snack)
		{
			itemName = Core.I.App.master.snacks[itemId].name;
		}
		return itemName;
	}

	/// <summary>
	/// 報酬のイメージテクスチャ置き換え
	/// </summary>
	public static void SetRewardImageThumb(Image image, AppMain.RewardCategory category, int itemId)
	{
		// Each loader sets the sprite in a callback once the asset is ready. For an unlisted
		// category the image is left unchanged.
		if (category == AppMain.RewardCategory.Coin)
		{
			Core.I.App.assetBundleController.LoadCommonCoinThumb((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Dia)
		{
			Core.I.App.assetBundleController.LoadCommonDiaThumb((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Key)
		{
			Core.I.App.assetBundleController.LoadCommonKeyThumb((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Toy)
		{
			Core.I.App.assetBundleController.LoadToyThumb(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Present)
		{
			Core.I.App.assetBundleController.LoadPresentThumb(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Snack)
		{
			Core.I.App.assetBundleController.LoadSnackThumb(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
	}

	/// <summary>
	/// 報酬のイメージテクスチャ置き換え
	/// </summary>
	public static void SetRewardImageSmall(Image image, AppMain.RewardCategory category, int itemId)
	{
		// Coin, Dia and Snack use the small variants. Key, Toy and Present use the same thumbnail
		// loaders as SetRewardImageThumb.
		if (category == AppMain.RewardCategory.Coin)
		{
			Core.I.App.assetBundleController.LoadCommonCoinSmall((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Dia)
		{
			Core.I.App.assetBundleController.LoadCommonDiaSmall((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Key)
		{
			Core.I.App.assetBundleController.LoadCommonKeyThumb((Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Toy)
		{
			Core.I.App.assetBundleController.LoadToyThumb(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Present)
		{
			Core.I.App.assetBundleController.LoadPresentThumb(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
		else if (category == AppMain.RewardCategory.Snack)
		{
			Core.I.App.assetBundleController.LoadSnackSmall(itemId, (Sprite s)=>{
				image.sprite = s;
			});
		}
	}

	/// <summary>
	/// 日付トリム
	/// </summary>
	public static DateTime GetTruncateTime(DateTime dt)
	{
		// Formats and then reparses the value with the current culture, which gives midnight of
		// dt's date.
		return DateTime.Parse(dt.ToString("yyyy/MM/dd"));
	}

	/// <summary>
	/// 閾値時間取得
	/// </summary>
	public static DateTime GetThresholdTime(DateTime dt, int hour, int minute)
	{
		// Returns the latest hour:minute at or before dt. For example, hour 5 and minute 0 give
		// the previous day's 05:00 at 03:10, and the same day's 05:00 at 06:00.
		if (dt.Hour < hour || (dt.Hour == hour && dt.Minute < minute))
		{
			dt -= new TimeSpan(1, 0, 0, 0);
		}
		// The minute is written without padding, so a text such as "2024/01/02 5:0" is built, with
		// that date standing for dt's, and then parsed.
		return DateTime.Parse(dt.ToString("yyyy/MM/dd " + hour + ":" + minute));
	}

	/// <summary>
	/// dateTime値をInt値に変換
	/// </summary>
	public static int DateTimeToTime(DateTime dt)
	{
		// Ticks divided by 10000 gives milliseconds since 0001-01-01. In an unchecked context the
		// int cast keeps only the low 32 bits.
		long lTicks = dt.Ticks / 10000;
		return (int)lTicks;
	}

/// <summary>
	/// UI_ButtonTweenのアニメーションを呼ぶ
	/// </summary>
	public static void EmulateButtonTweenAnime(Button button)
	{
		// Plays the push animation with an empty callback and does not trigger the button. Without
		// a UI_ButtonTween component it does nothing.
		UI_ButtonTween tween = button.GetComponent<UI_ButtonTween>();
		if (tween)
		{
			tween.Push (() =>
			{
			});
		}
	}

	/// <summary>
	/// UI_ButtonTweenのアニメーションを呼ぶ（＋ボタンのアクションも）
	/// </summary>
	public static void EmulateButtonTweenPush(Button button)
	{
		// With a tween, the click handlers run from the tween's callback. Without one, they run at
		// once.
		UI_ButtonTween tween = button.GetComponent<UI_ButtonTween>();
		if (tween)
		{
			tween.Push (() =>
			{
				button.onClick.Invoke ();
			});
		}
		else
		{
			button.onClick.Invoke();
		}
	}

	/// <summary>
	/// ストローク時間⇒時間短縮ダイヤ
	/// </summary>
	public static int GetStrokeTimeCrunchDiaCost(TimeSpan aSpan)
	{
		// A span of zero or less costs nothing. Otherwise the span is cut to whole minutes (at
		// least 1) and matched against inclusive [from, to, units] rows.
		if (aSpan.TotalSeconds <= 0)
		{
			return 0;
		}
		var list = new List<List<int>>();
		list.Add(new List<int> {  1,    4,  1});
		list.Add(new List<int> {  5,    9,  2});
		list.Add(new List<int> { 10,   14,  3});
		list.Add(new List<int> { 15,   19,  4});
		list.Add(new List<int> { 20,   29,  5});
		list.Add(new List<int> { 30,   39,  6});
		list.Add(new List<int> { 40,   49,  7});
		list.Add(new List<int> { 50,   59,  8});
		list.Add(new List<int> { 60,  119, 10});
		list.Add(new List<int> {120,  179, 20});
		list.Add(new List<int> {180,  239, 30});
		list.Add(new List<int> {240,  299, 40});
		list.Add(new List<int> {300,  359, 50});
		list.Add(new List<int> {360,  419, 60});
		list.Add(new List<int> {420,  479, 70});
		list.Add(new List<int> {480,  539, 80});
		list.Add(new List<int> {540,  599, 90});
		list.Add(new List<int> {600,  659, 100});
		list.Add(new List<int> {660,  719, 110});
		list.Add(new List<int> {720,  779, 120});
		list.Add(new List<int> {780,  839, 130});
		list.Add(new List<int> {840,  899, 140});
		list.Add(new List<int> {900,  959, 150});
		list.Add(new List<int> {960, 1019, 160});
		list.Add(new List<int> {1020, 1079, 170});
		list.Add(new List<int> {1080, 1139, 180});
		list.Add(new List<int> {1140, 1199, 190});
		list.Add(new List<int> {1200, 1259, 200});
		list.Add(new List<int> {1260, 1319, 210});
		list.Add(new List<int> {1320, 1379, 220});
		list.Add(new List<int> {1380, 1439, 230});
		list.Add(new List<int> {1440, 9999, 240});

		List<List<int>> array = list;

		// Despite the name, sec1 holds whole minutes, and fractions are dropped.
		int sec1 = (int)aSpan.TotalMinutes;
		if (sec1 < 1)
		{
			sec1 = 1;
		}

		int cost = 0;
		foreach(List<int> val in array)
		{
			// The first matching row sets the cost to ceil(DiaValue × units). For example, 75
			// minutes falls in 60–119, which is 10 units.
			if (val[0] <= sec1 && val[1] >= sec1)
			{
				cost = Mathf.CeilToInt (AppMain.DiaValue * val[2]);
				break;
			}
		}
		// Spans past the last row's upper bound fall through to here and are charged the last
		// row's units.
		if (cost == 0)
		{
			cost = Mathf.CeilToInt (AppMain.DiaValue * array[array.Count-1][2]);
		}
		return cost;
	}

	/// <summary>
	/// リトライ時間⇒ダイヤ消費
	/// </summary>
	public static int GetPresentRetryDiaCost(TimeSpan aSpan)
	{
		// Same minute lookup as the stroke table, but with its own units, and the cost is halved:
		// ceil(DiaValue × units / 2).
		if (aSpan.TotalSeconds <= 0)
		{
			return 0;
		}
		var list = new List<List<int>>();
		list.Add(new List<int> {  1,    4,   1});
		list.Add(new List<int> {  5,    9,   2});
		list.Add(new List<int> { 10,   14,   3});
		list.Add(new List<int> { 15,   19,   4});
		list.Add(new List<int> { 20,   29,   5});
		list.Add(new List<int> { 30,   39,   6});
		list.Add(new List<int> { 40,   49,   7});
		list.Add(new List<int> { 50,   59,   8});
		list.Add(new List<int> { 60,  119,  10});
		list.Add(new List<int> {120,  179,  20});
		list.Add(new List<int> {180,  239,  30});
		list.Add(new List<int> {240,  299,  40});
		list.Add(new List<int> {300,  359,  50});
		list.Add(new List<int> {360,  419,  60});
		list.Add(new List<int> {420,  479,  70});
		list.Add(new List<int> {480,  539,  80});
		list.Add(new List<int> {540,  599,  90});
		list.Add(new List<int> {600,  659, 100});
		list.Add(new List<int> {660,  719, 110});
		list.Add(new List<int> {720,  779, 120});
		list.Add(new List<int> {780,  839, 130});
		list.Add(new List<int> {840,  899, 140});
		list.Add(new List<int> {900,  959, 150});
		list.Add(new List<int> {960, 1019, 160});
		list.Add(new List<int> {1020, 1079, 170});
		list.Add(new List<int> {1080, 1139, 180});
		list.Add(new List<int> {1140, 1199, 190});
		list.Add(new List<int> {1200, 1259, 250});
		list.Add(new List<int> {1260, 1319, 260});
		list.Add(new List<int> {1320, 1379, 270});
		list.Add(new List<int> {1380, 1439, 280});
		list.Add(new List<int> {1440, 1499, 290});
		list.Add(new List<int> {1500, 1559, 300});
		list.Add(new List<int> {1560, 1619, 310});
		list.Add(new List<int> {1620, 1679, 320});
		list.Add(new List<int> {1680, 1739, 330});
		list.Add(new List<int> {1740, 1799, 340});
		list.Add(new List<int> {1800, 1859, 350});
		list.Add(new List<int> {1860, 1919, 360});
		list.Add(new List<int> {1920, 1979, 370});
		list.Add(new List<int> {1980, 2039, 380});
		list.Add(new List<int> {2040, 2099, 390});
		list.Add(new List<int> {2100, 2039, 400});
		list.Add(new List<int> {2040, 2099, 410});
		list.Add(new List<int> {2100, 2159, 420});
		list.Add(new List<int> {2160, 2219, 430});
		list.Add(new List<int> {2220, 2279, 440});
		list.Add(new List<int> {2280, 2339, 450});
		list.Add(new List<int> {2340, 2399, 460});
		list.Add(new List<int> {2400, 2459, 470});
		list.Add(new List<int> {2460, 2519, 480});
		list.Add(new List<int> {2520, 2579, 490});
		list.Add(new List<int> {2580, 9999, 500});

		List<List<int>> array = list;

		int sec1 = (int)aSpan.TotalMinutes;
		if (sec1 < 1)
		{
			sec1 = 1;
		}

		int cost = 0;
		foreach(List<int> val in array)
		{
			// Rows are checked in order and the first match wins. For example, 75 minutes gives 10
			// units, so the cost is ceil(DiaValue × 5).
			if (val[0] <= sec1 && val[1] >= sec1)
			{
				cost = Mathf.CeilToInt (AppMain.DiaValue * val[2] / 2f);
				break;
			}
		}
		// Spans beyond every row use the last row's 500 units, so the cost is ceil(DiaValue ×
		// 250).
		if (cost == 0)
		{
			cost = Mathf.CeilToInt (AppMain.DiaValue * array[array.Count-1][2] / 2f);
		}
		Debug.Log("プレゼントリトライ。時間は " + sec1 + "ダイヤコストは " + cost);
		return cost;
	}

	/// <summary>
	/// プレゼント演算マスターデータ
	/// </summary>
	public class PresentSubMaster
	{
		/// <summary>
		/// Present id maps to the toy ids that yield that present, filled by
		/// GetPresentSubMasterData.
		/// </summary>
		public Dictionary<int, List<int>> toy = new Dictionary<int, List<int>>();
		/// <summary>
		/// Present id maps to its combined character flags, which can be Special, SpecialPresent or
		/// Unknown.
		/// </summary>
		public Dictionary<int, CharaAttr> category = new Dictionary<int, CharaAttr>();
		/// <summary>
		/// Present id maps to the highest openLevel among its contributing toys, or 0 if it has
		/// none.
		/// </summary>
		public Dictionary<int, int> openLevel = new Dictionary<int, int>();
	}
}
