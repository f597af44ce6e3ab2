/*
 * One row in a public-room selection list. Initialize fills the child references by name through
 * the attribute loader, loads the floor icon and shows the floor name. It then picks which of two
 * buttons is visible from whether the floor is bought. UpdateButton later swaps the buttons to
 * mark the current room. Clicks on the set button are forwarded through a lazily created subject
 * that listeners get from OnClickAsObservable.
 */
namespace App.UI
{
    using global::System;
    using UnityEngine;
    using LSLibrary.AttributeLoader;
    using UnityEngine.UI;
    using UniRx;
	using Entity;
    using Cymemex.Framework;

    /// <summary>
    /// ダイアログルームセレクトプレハブ
    /// </summary>
    public class UI_DialogPublicRoomSelectListItem : MonoBehaviour
    {
        [ChildComponent("Thumb", true)]
        private Image thumb;

        [ChildComponent("Description", true)]
        private Text description;

        [ChildComponent("Set", true)]
        private Button setPublic;

        [ChildComponent("Public", true)]
        private Button publicRoom;

        private Subject<UI_DialogPublicRoomSelectListItem> setPublicSubject;

		public Floor Json { get; private set; }

		public void Initialize(Floor json, bool bought)
        {
            // This must run first, because the ChildComponent-marked fields stay null until it
            // fills them from the named children.
            AttributeLoader.Load(this, false);

			this.Json = json;
            Core.I.App.assetBundleController.LoadFloorSelectListIcon(json.id, sprite =>
            {
                // A missing icon hides the thumbnail instead of showing an empty image.
                if (sprite == null)
                {
                    this.thumb.gameObject.SetActive(false);
                }
                else
                {
                    this.thumb.sprite = sprite;
                }
            });

			this.description.text = json.name;

            // A bought floor hides the set button, and an unbought floor hides the public button.
            if (bought)
            {
                this.setPublic.SafeSetActive(false);
            }
            else
            {
                this.publicRoom.SafeSetActive(false);
            }

			// The click subscription is bound to this component's lifetime.
			this.setPublic.OnClickAsObservable().Subscribe((_) =>
			{
				this.OnSetPublic();
			}).AddTo(this);
		}

        //どのルームなのか表示する
        public void UpdateButton(bool current)
        {
            if (current)
            {
                this.setPublic.SafeSetActive(false);
                this.publicRoom.SafeSetActive(true);
            }
            else
            {
                this.setPublic.SafeSetActive(true);
                this.publicRoom.SafeSetActive(false);
            }
        }

        private void OnSetPublic()
        {
            Debug.Log("12345 2");
            // If no caller has asked for OnClickAsObservable yet, the subject does not exist and
            // the click is dropped.
            if (this.setPublicSubject != null)
            {
                this.setPublicSubject.OnNext(this);
            }
        }

        public IObservable<UI_DialogPublicRoomSelectListItem> OnClickAsObservable()
        {
            // The subject is created on the first call and reused afterwards, so every listener
            // shares one stream.
            return this.setPublicSubject ?? (this.setPublicSubject = new Subject<UI_DialogPublicRoomSelectListItem>());
        }
    }
}
