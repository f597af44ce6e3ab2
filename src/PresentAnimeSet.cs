/*
 * Editor-created asset holding four SpriteStudio animation roots: one for success, one for a draw
 * failure, and two give-up variants.
 */
using UnityEngine;

[CreateAssetMenu(menuName = ("ScriptableObject/" + "PresentAnimeSet"), fileName = "PresentAnimeSet")]
public class PresentAnimeSet : ScriptableObject
{
	public Script_SpriteStudio_Root animeSuccess;

	public Script_SpriteStudio_Root animeDrawFailure;

	public Script_SpriteStudio_Root animeGiveup1;

	public Script_SpriteStudio_Root animeGiveup2;
}
