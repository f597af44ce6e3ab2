/*
 * Resolves sprites, textures, prefabs and audio clips for presents, toys, snacks, purchases,
 * galleries, gacha, dress, puzzles, floors and minigames, and hands each result to a
 * caller-supplied callback. Most loaders build a bundle name and asset name from an id, sometimes
 * via a Master table that supplies the theme or the asset name, and pass them to GetAsset, which
 * tries Core.I.assetBundleManager first and then a fixed Resources path. Snack and dress loaders
 * use Resources only, each falling back to id 0. Every loader calls its callback synchronously;
 * BGM and SE call it only when a clip is found, all others call it even with null.
 */
using Cymemex.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Entity;

public class AssetBundleController : MonoBehaviour
{
    /// <summary>
    /// Static, so one setting covers every instance; while it is true, GetAsset,
    /// LoadPresentAnimation and LoadSe never ask the asset bundle manager, leaving only Resources
    /// paths, and nothing at all for assets that pass no Resources path.
    /// </summary>
    public static bool IsLocal;

    /// <summary>
    /// Read through Core.I on every access, so each loader indexes whatever master data is current
    /// at call time.
    /// </summary>
    private App.System.Master Master { get { return Core.I.App.master; } }

    /// <summary>
    /// Two-stage lookup: the bundle manager is asked only when IsLocal is false and both bundle and
    /// asset names are non-empty; Resources.Load is tried only if that gave null and resources is
    /// non-empty. Null comes back when both stages miss, for example a common reward sprite absent
    /// from the "common" bundle, since those loaders pass an empty resources path.
    /// </summary>
    private T GetAsset<T>(string editor, string assetBundleName, string assetName, string resources) where T : UnityEngine.Object
    {
        T asset = (T)null;
        if (IsLocal)
        {
        }
        else
        {
            if (!String.IsNullOrEmpty(assetBundleName) && !String.IsNullOrEmpty(assetName))
            {
                asset = Core.I.assetBundleManager.GetAsset<T>(assetBundleName, assetName);
            }
        }
        // ローカルファイルから検索
        if (asset == null && !String.IsNullOrEmpty(resources))
        {
            asset = Resources.Load<T>(resources);
        }

        return asset;
    }

    // アニメーション
    public void LoadPresentAnimation(int presentId, System.Action<Script_SpriteStudio_Root> success)
    {
        // The animation is a GameObject named present_anime_<presentId> in the bundle
        // theme/<galleryId>; only its Script_SpriteStudio_Root component is passed on, so a bundle
        // object without that component counts as a miss.
        Script_SpriteStudio_Root asset = null;

        var present = Master.presents[presentId];
        var themeId = present.galleryId;

        // When IsLocal is set the bundle is not consulted, so the dummy prefab below is always
        // used.
        if (IsLocal)
        {
        }
        else
        {
            var go = Core.I.assetBundleManager.GetAsset<GameObject>("theme/" + themeId, "present_anime_" + presentId);
            if (go != null)
            {
                asset = go.GetComponent<Script_SpriteStudio_Root>();
            }
        }
        // ローカルファイルから検索
        if (asset == null)
        {
            Debug.LogFormat("アニメーションが見つからなかったのでダミーを表示します : themeId:{0} presentId:{1}", themeId, presentId);
            // Every miss falls back to one shared prefab for all presents; the callback gets null
            // only if that prefab is missing too.
            asset = Resources.Load<Script_SpriteStudio_Root>("SpriteStudio/present_anime_1/Prefab/present_anime_1");
        }

        success(asset);
    }

    // プレゼントイメージ
    public void LoadPresentImage(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // Example: presentId 12 whose master entry has galleryId 3 gives bundle "theme/3" and
        // asset "present_12"; on a miss every present shares "Sprite/Present/image/present_0".
        var present = Master.presents[presentId];
        var themeId = present.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/image/present_" + presentId + ".png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId;
        string resources = "Sprite/Present/image/present_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // プレゼントサムネイル
    public void LoadPresentThumb(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // Same theme lookup as the image loader; presentId 12 in theme 3 asks for
        // "present_12_thumb" in "theme/3", then "Sprite/Present/thumb/present_0_thumb".
        var present = Master.presents[presentId];
        var themeId = present.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/thumb/present_" + presentId + "_thumb.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId + "_thumb";
        string resources = "Sprite/Present/thumb/present_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // プレゼント詳細サムネイル
    public void LoadPresentDetail(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // The detail variant appends "_detail" to the asset name and has its own id-0 fallback
        // under Sprite/Present/detail.
        var present = Master.presents[presentId];
        var themeId = present.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/detail/present_" + presentId + "_detail.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId + "_detail";
        string resources = "Sprite/Present/detail/present_0_detail";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // インテリアプレゼント画像
    public void LoadInteriorImage(int interiorId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼント画像
        string editor = "Assets/AssetBundles/interior/image/present_" + interiorId + ".png";
        // Interior ids skip Master and all live in the single "interior" bundle; the image, thumb
        // and detail loaders pass the same Resources path "Sprite/Present/image/present_0".
        string assetBundleName = "interior";
        string assetName = "present_" + interiorId;
        string resources = "Sprite/Present/image/present_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadInteriorThumb(int interiorId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼントサムネイル
        string editor = "Assets/AssetBundles/interior/thumb/present_" + interiorId + "_thumb.png";
        string assetBundleName = "interior";
        string assetName = "present_" + interiorId + "_thumb";
        string resources = "Sprite/Present/image/present_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadInteriorDetail(int interiorId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼント詳細サムネイル
        string editor = "Assets/AssetBundles/interior/detail/present_" + interiorId + "_detail.png";
        string assetBundleName = "interior";
        string assetName = "present_" + interiorId + "_detail";
        string resources = "Sprite/Present/image/present_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // メモリアルトイ
    public void LoadToyImage(int toyId, System.Action<UnityEngine.Sprite> success)
    {
        // Toys take their bundle from the toy master's themeId field, unlike presents, which use
        // galleryId; toy 5 with themeId 2 resolves to "toy_5" in "theme/2", with
        // "Sprite/Toy/image/toy_0" as fallback.
        var toy = Master.toys[toyId];
        var themeId = toy.themeId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/Toy/image/toy_" + toyId + ".png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "toy_" + toyId;
        string resources = "Sprite/Toy/image/toy_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadToyThumb(int toyId, System.Action<UnityEngine.Sprite> success)
    {
        // Thumb lookup asks for "toy_<id>_thumb" in the same theme bundle before
        // "Sprite/Toy/thumb/toy_0_thumb".
        var toy = Master.toys[toyId];
        var themeId = toy.themeId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/Toy/thumb/toy_" + toyId + "_thumb.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "toy_" + toyId + "_thumb";
        string resources = "Sprite/Toy/thumb/toy_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // メモリアルトイ詳細サムネイル
    public void LoadToyDetail(int toyId, System.Action<UnityEngine.Sprite> success)
    {
        var toy = Master.toys[toyId];
        var themeId = toy.themeId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/Toy/detail/toy_" + toyId + "_detail.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "toy_" + toyId + "_detail";
        string resources = "Sprite/Toy/detail/toy_0_detail";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // スナックフード
    // スナックフードイメージ
    private Sprite LoadSnackSprite(string prefix, int snackId, string suffix)
    {
        // Snacks come only from Resources; the path joins folder prefix, id and suffix, so
        // LoadSnackThumb(7) tries "Sprite/Snack/thumb/snack_7_thumb" and, on a miss,
        // "Sprite/Snack/thumb/snack_0_thumb". Null is returned only when the id-0 sprite is
        // missing as well.
        var sprite = Resources.Load<Sprite>("Sprite/Snack/" + prefix + "/snack_" + snackId + suffix);
        if (sprite == null)
        {
            snackId = 0; // Zero フォールバック
            sprite = Resources.Load<Sprite>("Sprite/Snack/" + prefix + "/snack_" + snackId + suffix); // Zero フォールバック
        }
        return sprite;
    }

    public void LoadSnackImage(int snackId, System.Action<UnityEngine.Sprite> success)
    {
        // An empty suffix makes the full-size path "Sprite/Snack/image/snack_<id>".
        var sprite = LoadSnackSprite("image", snackId, string.Empty);
        success(sprite);
    }

    // スナックフードサムネイル
    public void LoadSnackThumb(int snackId, System.Action<UnityEngine.Sprite> success)
    {
        var sprite = LoadSnackSprite("thumb", snackId, "_thumb");
        success(sprite);
    }

    // スナックフード詳細サムネイル
    public void LoadSnackDetail(int snackId, System.Action<UnityEngine.Sprite> success)
    {
        var sprite = LoadSnackSprite("detail", snackId, "_detail");
        success(sprite);
    }

    // スナックフード小サムネイル
    public void LoadSnackSmall(int snackId, System.Action<UnityEngine.Sprite> success)
    {
        // The small variant reads the "small" folder with suffix "_small", and its fallback is
        // "Sprite/Snack/small/snack_0_small".
        var sprite = LoadSnackSprite("small", snackId, "_small");
        success(sprite);
    }

    // ダイヤ
    public void LoadDiaImage(int diaId, System.Action<UnityEngine.Sprite> success)
    {
        // The asset name is the image string on the purchase master entry for diaId, not derived
        // from the id; a null or empty image makes GetAsset skip the bundle and go straight to
        // "Sprite/Dia/image/dia_0".
        string editor = "Assets/AssetBundles/common/dia/image/" + Master.purchases[diaId].image + ".png";
        string assetBundleName = "common";
        string assetName = Master.purchases[diaId].image;
        string resources = "Sprite/Dia/image/dia_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadDiaThumb(int diaId, System.Action<UnityEngine.Sprite> success)
    {
        // The thumb variant reads the entry's thumb field instead of image, with fallback
        // "Sprite/Dia/thumb/dia_0_thumb".
        string editor = "Assets/AssetBundles/common/dia/thumb/" + Master.purchases[diaId].thumb + ".png";
        string assetBundleName = "common";
        string assetName = Master.purchases[diaId].thumb;
        string resources = "Sprite/Dia/thumb/dia_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // 投資サムネイル
    public void LoadSubscriptionThumb(int subscriptionId, System.Action<UnityEngine.Sprite> success)
    {
        // Like the dia loaders, subscription and VIP thumbs take their asset name from a master
        // field, look only in the "common" bundle, then use one fixed Resources sprite shared by
        // every id.
        string editor = "Assets/AssetBundles/common/subscription/thumb/" + Master.subscriptions[subscriptionId].thumb + ".png";
        string assetBundleName = "common";
        string assetName = Master.subscriptions[subscriptionId].thumb;
        string resources = "Sprite/Subscription/Thumb/subscription_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // VIP
    public void LoadVipThumb(int vipId, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/vip/thumb/" + Master.vip[vipId].thumb + ".png";
        string assetBundleName = "common";
        string assetName = Master.vip[vipId].thumb;
        string resources = "Sprite/Vip/Thumb/icon_rakuchincard";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // コイン
    public void LoadCommonCoinThumb(System.Action<UnityEngine.Sprite> success)
    {
        // The common reward loaders pass an empty resources path, so there is no local fallback:
        // when IsLocal is set or the "common" bundle lacks the sprite, the callback receives null.
        // The reward number in each asset name is fixed per loader, not taken from Master.
        string editor = "Assets/AssetBundles/common/reward/thumb/reward_1_thumb.png";
        string assetBundleName = "common";
        string assetName = "reward_1_thumb";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadCommonCoinSmall(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/small/reward_1_small.png";
        string assetBundleName = "common";
        string assetName = "reward_1_small";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ダイヤ
    public void LoadCommonDiaThumb(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/thumb/reward_2_thumb.png";
        string assetBundleName = "common";
        string assetName = "reward_2_thumb";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadCommonDiaSmall(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/small/reward_2_small.png";
        string assetBundleName = "common";
        string assetName = "reward_2_small";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // チャレンジチケット
    public void LoadCommonKeyThumb(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/thumb/reward_3_thumb.png";
        string assetBundleName = "common";
        string assetName = "reward_3_thumb";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ガチャチケット
    public void LoadCommonGachaTicketSmall(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/small/reward_3_small.png";
        string assetBundleName = "common";
        string assetName = "reward_3_small";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadCommonGachaTicketThumb(System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/common/reward/thumb/reward_5_thumb.png";
        string assetBundleName = "common";
        string assetName = "reward_5_thumb";
        string resources = string.Empty;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ギャラリー
    public void LoadGalleryImage(int galleryId, System.Action<UnityEngine.Sprite> success)
    {
        // Gallery assets are keyed by galleryId alone in the shared "gallery" bundle; id 4 gives
        // "gallery_4", with fallback "Sprite/Gallery/image/gallery_0".
        string editor = "Assets/AssetBundles/gallery/image/gallery_" + galleryId + ".png";
        string assetBundleName = "gallery";
        string assetName = "gallery_" + galleryId;
        string resources = "Sprite/Gallery/image/gallery_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadGalleryThumb(int galleryId, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/gallery/thumb/gallery_" + galleryId + "_thumb.png";
        string assetBundleName = "gallery";
        string assetName = "gallery_" + galleryId + "_thumb";
        string resources = "Sprite/Gallery/thumb/gallery_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ギャラリーUV
    public void LoadGalleryTexture(int galleryId, System.Action<UnityEngine.Texture2D> success)
    {
        // The type argument is Texture2D, so both the bundle request and Resources.Load ask for a
        // texture and the callback takes a Texture2D rather than a Sprite.
        string editor = "Assets/AssetBundles/gallery/texture/gallery_" + galleryId + "_texture.png";
        string assetBundleName = "gallery";
        string assetName = "gallery_" + galleryId + "_texture";
        string resources = "Sprite/Gallery/thumb/gallery_0_texture";

        var asset = GetAsset<UnityEngine.Texture2D>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ガチャ
    public void LoadGachaImage(int gachaId, System.Action<UnityEngine.Sprite> success)
    {
        // One image per gacha id in the "gacha" bundle, with "Sprite/Gacha/image/gacha_0" as the
        // shared fallback.
        string editor = "Assets/AssetBundles/gacha/image/gacha_" + gachaId + ".png";
        string assetBundleName = "gacha";
        string assetName = "gacha_" + gachaId;
        string resources = "Sprite/Gacha/image/gacha_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ドレス壁イメージ
    private Sprite LoadDressSprite(string prefix, int dressId, string suffix)
    {
        // Dress sprites come only from Resources; the prefix already holds the folder and file
        // stem, so LoadDressWallThumb(4) tries "Sprite/DressWall/thumb/wall_4_thumb" then
        // "Sprite/DressWall/thumb/wall_0_thumb", returning null only if both miss.
        var sprite = Resources.Load<Sprite>(prefix + dressId + suffix);
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>(prefix + "0" + suffix);
        }
        return sprite;
    }

    public void LoadDressWallImage(int dressId, System.Action<UnityEngine.Sprite> success)
    {
        // Wall and floor loaders differ only in the prefix passed; an empty suffix selects the
        // full image and "_thumb" the thumbnail.
        var sprite = LoadDressSprite("Sprite/DressWall/image/wall_", dressId, string.Empty);
        success(sprite);
    }

    public void LoadDressWallThumb(int dressId, System.Action<UnityEngine.Sprite> success)
    {
        var sprite = LoadDressSprite("Sprite/DressWall/thumb/wall_", dressId, "_thumb");
        success(sprite);
    }

    public void LoadDressFloorImage(int dressId, System.Action<UnityEngine.Sprite> success)
    {
        var sprite = LoadDressSprite("Sprite/DressFloor/image/floor_", dressId, string.Empty);
        success(sprite);
    }

    public void LoadDressFloorThumb(int dressId, System.Action<UnityEngine.Sprite> success)
    {
        var sprite = LoadDressSprite("Sprite/DressFloor/thumb/floor_", dressId, "_thumb");
        success(sprite);
    }

    // ジグソー
    public void LoadPuzzleImage(int puzzleId, System.Action<UnityEngine.Sprite> success)
    {
        // Puzzle images come from the "puzzle" bundle keyed by puzzleId, with the shared fallback
        // "Sprite/Puzzzle/puzzle_0_texture".
        string editor = "Assets/AssetBundles/puzzle/texture/puzzle_" + puzzleId + "_texture.png";
        string assetBundleName = "puzzle";
        string assetName = "puzzle_" + puzzleId + "_texture";
        string resources = "Sprite/Puzzzle/puzzle_0_texture";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    public void LoadPuzzleThumbImage(int puzzleId, System.Action<UnityEngine.Sprite> success)
    {
        // Thumb lookup asks for "puzzle_<id>_thumb" before "Sprite/Puzzzle/puzzle_0_thumb".
        string editor = "Assets/AssetBundles/puzzle/thumb/puzzle_" + puzzleId + "_thumb.png";
        string assetBundleName = "puzzle";
        string assetName = "puzzle_" + puzzleId + "_thumb";
        string resources = "Sprite/Puzzzle/puzzle_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ジグソー
    public void LoadPuzzlePiecesImage(int puzzleId, App.UI.UI_PuzzleGame.PuzzleLevel level, System.Action<UnityEngine.Sprite> success)
    {
        // Easy maps to 16 pieces, Normal to 25 and every other level value to 49, so the initial
        // 16 is always overwritten. Example: puzzleId 2 at Normal gives asset "puzzle_2_25_pieces"
        // and fallback "Sprite/Puzzzle/puzzle_0_25_pieces", so each piece count needs its own
        // fallback sprite.
        int pieces = 16;
        if (level == App.UI.UI_PuzzleGame.PuzzleLevel.Easy)
        {
            pieces = 16;
        }
        else if (level == App.UI.UI_PuzzleGame.PuzzleLevel.Normal)
        {
            pieces = 25;
        }
        else
        {
            pieces = 49;
        }
        string editor = "Assets/AssetBundles/puzzle/pieces/puzzle_" + puzzleId + "_" + pieces + "_pieces.png";
        string assetBundleName = "puzzle";
        string assetName = "puzzle_" + puzzleId + "_" + pieces + "_pieces";
        string resources = "Sprite/Puzzzle/puzzle_0_" + pieces + "_pieces";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // BGM
    public void LoadBgm(int bgmId, System.Action<UnityEngine.AudioClip> success)
    {
        // StartCoroutine runs LoadBgmAsync up to its first yield at once, and nothing yields
        // before the lookup, so success is called before LoadBgm returns; Unity does not start
        // coroutines on an inactive GameObject, in which case nothing is loaded.
        StartCoroutine(LoadBgmAsync(bgmId, success));
    }

    private IEnumerator LoadBgmAsync(int bgmId, System.Action<UnityEngine.AudioClip> success)
    {
        string editor = "Assets/AssetBundles/sound/bgm/bgm" + bgmId + ".ogg";
        string assetBundleName = "sound";
        string assetName = "bgm" + bgmId;
        string resources = string.Empty;

        // With an empty resources path the clip can come only from the "sound" bundle; bgmId 3
        // asks for "bgm3", with no separator between prefix and id.
        var asset = GetAsset<UnityEngine.AudioClip>(editor, assetBundleName, assetName, resources);
        // Unlike the sprite loaders, success is skipped on a miss, so a caller waiting on the
        // callback hears nothing and only the log shows it.
        if (asset != null)
        {
            success(asset);
        }
        else
        {
            Debug.Log("BGMが見つかりませんでした : " + bgmId);
        }
        yield break;
    }

    // SE
    public void LoadSe(int seId, System.Action<UnityEngine.AudioClip> success)
    {
        UnityEngine.AudioClip aseet = null;
        if (IsLocal)
        {
        }
        else
        {
            // SE clips bypass GetAsset and go straight to the "sound" bundle as "se<seId>", with
            // no Resources fallback.
            aseet = Core.I.assetBundleManager.GetAsset<UnityEngine.AudioClip>("sound", "se" + seId);
        }
        // As with BGM, the callback fires only for a found clip.
        if (aseet != null)
        {
            success(aseet);
        }
        else
        {
            Debug.Log("SEが見つかりませんでした : " + seId);
        }
    }

    // フロアセレクトメニューリストアイコン
    public void LoadFloorSelectListIcon(int id, System.Action<UnityEngine.Sprite> success)
    {
        // The four floor-menu loaders share the "floors/menu" bundle and pass no Resources path,
        // so each yields null when that bundle lacks the id or IsLocal is set.
        string editor = "Assets/AssetBundles/floors/menu/icon/floor_icon_" + id + ".png";
        string assetBundleName = "floors/menu";
        string assetName = "floor_icon_" + id;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // フロアセレクトメニュー購入確定
    public void LoadFloorBuyConfirm(int id, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/floors/menu/confirm/floor_confirm_" + id + ".png";
        string assetBundleName = "floors/menu";
        string assetName = "floor_confirm_" + id;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // フロアセレクトメニュー購入チラ見せ
    public void LoadFloorBuySample(int id, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/floors/menu/sample/floor_sample_" + id + ".png";
        string assetBundleName = "floors/menu";
        string assetName = "floor_sample_" + id;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // 購入完了
    public void LoadFloorBuyComplete(int id, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/floors/menu/complete/floor_complete_" + id + ".png";
        string assetBundleName = "floors/menu";
        string assetName = "floor_complete_" + id;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // フロア
    public void LoadFloorPrefab(int id, System.Action<App.UI.UI_Room> success)
    {
        // Each floor has its own bundle "floors/<id>" holding a GameObject named UI_Room; the
        // UI_Room component taken from it is passed on, or null when the object or the component
        // is missing.
        string editor = "Assets/AssetBundles/floors/" + id + "/Prefab/UI_Room.prefab";
        string assetBundleName = "floors/" + id;
        string assetName = "UI_Room";

        var go = GetAsset<UnityEngine.GameObject>(editor, assetBundleName, assetName, string.Empty);
        App.UI.UI_Room asset = null;
        if (go != null)
        {
            asset = go.GetComponent<App.UI.UI_Room>();
        }
        success(asset);
    }

    // おしゃれチャレンジ説明
    public void LoadMinigameTutorialImage(string name, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/minigame/tutorials/" + name + ".png";
        string assetBundleName = "minigame";
        // A null name becomes an empty string here, and an empty asset name makes GetAsset skip
        // the bundle, so with no Resources path the callback gets null.
        string assetName = "" + name;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // おしゃれチャレンジバナー
    public void LoadMinigameTutorialBanner(string name, System.Action<UnityEngine.Sprite> success)
    {
        string editor = "Assets/AssetBundles/minigame/banners/" + name + ".png";
        string assetBundleName = "minigame";
        // Banners share the "minigame" bundle with the tutorial images, so names must be unique
        // across both.
        string assetName = "" + name;

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, string.Empty);
        success(asset);
    }

    // ジグソープレゼント画像
    public void LoadPuzzlePresentImage(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼント画像
        var puzzlePresent = Master.puzzlePresents[presentId];
        // The theme comes from the puzzlePresents table, but bundle and asset names match those of
        // LoadPresentImage, so a puzzle present and a present with the same id and galleryId
        // resolve to the same bundle sprite; only the Resources fallback under
        // "Sprite/PuzzlePresent" differs.
        var themeId = puzzlePresent.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/image/present_" + presentId + ".png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId;
        string resources = "Sprite/PuzzlePresent/image/present_0";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ジグソープレゼントサムネイル
    public void LoadPuzzlePresentThumb(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼントサムネイル
        var puzzlePresent = Master.puzzlePresents[presentId];
        // Same naming as LoadPresentThumb, with fallback
        // "Sprite/PuzzlePresent/thumb/present_0_thumb".
        var themeId = puzzlePresent.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/thumb/present_" + presentId + "_thumb.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId + "_thumb";
        string resources = "Sprite/PuzzlePresent/thumb/present_0_thumb";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }

    // ジグソープレゼント詳細サムネイル
    public void LoadPuzzlePresentDetail(int presentId, System.Action<UnityEngine.Sprite> success)
    {
        // プレゼント詳細サムネイル
        var puzzlePresent = Master.puzzlePresents[presentId];
        // Same naming as LoadPresentDetail, with fallback
        // "Sprite/PuzzlePresent/detail/present_0_detail".
        var themeId = puzzlePresent.galleryId;
        string editor = "Assets/AssetBundles/Theme/" + themeId + "/present/detail/present_" + presentId + "_detail.png";
        string assetBundleName = "theme/" + themeId;
        string assetName = "present_" + presentId + "_detail";
        string resources = "Sprite/PuzzlePresent/detail/present_0_detail";

        var asset = GetAsset<UnityEngine.Sprite>(editor, assetBundleName, assetName, resources);
        success(asset);
    }
}
