/*
 * Holds the room's characters and gives each the shared draw manager. Once the floor controller
 * has a current floor, drag gestures that land on this object are passed to that floor's scroll
 * view.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

using Cymemex;

using App.UI;
using App.Entity;

/// <summary>
/// 全てのキャラクターの管理クラス
/// </summary>
public class CharacterManager : MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IEndDragHandler
	{
		public Transform EventTarget;

		public Character[] Characters { get { return this.characters; } }

		[SerializeField]
		Script_SpriteStudio_ManagerDraw drawManager;

		[SerializeField]
		Character[] characters;

		[SerializeField]
		FloorController floorController;

		void Awake()
		{
			for (int i = 0; i < this.characters.Length; ++i)
			{
				// Runs in Awake so each Character has drawManager before its Start hands it to the
				// state icon.
				this.characters[i].drawManager = this.drawManager;
			}
		}

		IEnumerator Start()
		{
			// Polls once per frame until a current floor exists. Until then, EventTarget keeps its
			// serialized value.
			while(floorController.Current == null)
			{
				yield return null;
			}
			EventTarget = floorController.Current.ScrollView.transform;
			yield break;
		}

		/// <summary>
		/// 一致するCharacterのインデックスを返す / 一致しなかった場合 -1 を返す
		/// </summary>
		public int GetCharacterIndex(Character c)
		{
			for (int i = 0; i < this.Characters.Length; ++i)
			{
				// Matches by GameObject, so a null argument throws.
				if (this.Characters[i].gameObject == c.gameObject)
				{
					return i;
				}
			}
			return -1;
		}

public void OnBeginDrag (UnityEngine.EventSystems.PointerEventData eventData) {
				// Each drag callback is passed on through DoEventSystemHandler to handlers of the
				// same interface found from EventTarget.
				this.transform.DoEventSystemHandler<IBeginDragHandler> (this.EventTarget, target => {
						target.OnBeginDrag (eventData);
				});
		}

public void OnDrag (UnityEngine.EventSystems.PointerEventData eventData) {
				this.transform.DoEventSystemHandler<IDragHandler> (this.EventTarget, target => {
						target.OnDrag (eventData);
				});
		}

public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
{
	this.transform.DoEventSystemHandler<IEndDragHandler>(this.EventTarget, target => {
		target.OnEndDrag(eventData);
	});
}
	}
