/*
 * Shows the floor purchase completion dialog with the floor's image and reports OK presses through
 * OkAsObservable before closing.
 */
namespace App.UI {

	using global::System.Collections;
	using global::System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Cymemex.Framework;
	using Cymemex.Framework.UI;
	using LSLibrary.AttributeLoader;
	using static AppMain;
	using UniRx;
	using global::System;
	using App.Entity;
	using App.UI;

	public class UI_DialogFloorComplete : UI_Dialog {

        [ChildComponent("Image", true)] private Image image;
		[CurrentComponent] private UI_WindowController window;

		private Subject<Unit> ok;

		public void Initialize(Floor json) {
			// Binds the image and window fields, so it must run before they are used below.
			AttributeLoader.Load(this, false);

            SingletonMonoBehaviour<Core>.I.App.assetBundleController.LoadFloorBuyComplete(json.id, (sprite) => {
                // When no sprite exists for the floor the image is hidden rather than left empty.
                if (sprite == null) {
                    image.gameObject.SetActive(false);
                } else {
                    image.sprite = sprite;
                }
            });

			window.OnOk.AsObservable().Subscribe(_ => {
				// The OK stream fires before Close is called.
				OnOk();
				Close();
			}).AddTo(this);
		}

		private void OnOk() {
			if (ok != null) ok.OnNext(Unit.Default);
		}

		public IObservable<Unit> OkAsObservable() {
			// Created lazily, so OnOk emits nothing until something has asked for the stream.
			return ok ?? (ok = new Subject<Unit>());
		}
	}
}
