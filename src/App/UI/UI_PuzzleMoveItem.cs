/*
 * Makes one puzzle piece draggable and decides when it is placed. Dragging moves the parent
 * transform along with the pointer, and the 2D trigger callbacks keep the collider currently
 * touched in hit. On release, a piece whose name ends in the same two digits as hit snaps onto it
 * and completes. Dropping it on the object named Board sends it back to where the drag began.
 * Completion, whether by drop or hint, locks the piece and publishes it on the complete subject
 * that UI_PuzzleMove listens to.
 */
using System;
using System.Collections;
using DG.Tweening;
using LSLibrary.AttributeLoader;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace App.UI
{
    /// <summary>
    /// パズルの画像移動処理を行うUIクラス
    /// </summary>
    public class UI_PuzzleMoveItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// ランダムポジション
        /// </summary>
        public enum RandomPosition
        {
            /// <summary>
            /// The numeric values match the loop index that UI_PuzzleMove.Shuffle casts to this
            /// enum, so Bottom (3) is the side that also takes the leftover pieces.
            /// </summary>
            Left = 0,
            Top,
            Right,
            Bottom,
        }

        [ChildComponent("image", false)]
        private Image image;
        private GameObject hit;
        private Subject<UI_PuzzleMoveItem> complete;
        /// <summary>
        /// Shared by every piece. The first Awake finds the object named UICamera, and later pieces
        /// reuse it.
        /// </summary>
        private static Camera uiCamera;
        private Vector3 firstPosition;
        /// <summary>
        /// isBlocked is true while the piece is animating back to its drag start; canMove turns
        /// false once the piece is completed.
        /// </summary>
        private bool isBlocked;
        private Vector3 startMousePos;
        private Vector3 startPos;
        private bool canMove = true;

        /// <summary>
        /// パズルの画像が完成状態かどうか
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Awake()
        {
            AttributeLoader.Load(this, false);

            if (uiCamera == null)
            {
                uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
            }

            IsCompleted = false;
        }

        /// <summary>
        /// 先頭位置を保持
        /// </summary>
        /// <returns>シーケンス</returns>
        IEnumerator Start()
        {
            // Read one frame after Start so the grid has placed the piece. This parent local
            // position is the solved spot that UseHint moves back to.
            yield return null;

            firstPosition = transform.parent.localPosition; 
        }

        /// <summary>
        /// ランダムポジションに移動
        /// </summary>
        /// <param name="position">ポジション</param>
        public void SetRandomPosition(RandomPosition position)
        {
            // Each side picks a random target in local coordinates, and int Random.Range excludes
            // the max. Left and Right are narrow columns near x ±300 with y from -220 to 398, and
            // Top is a band with y from 430 to 479. The parent is tweened there over one second,
            // snapped to whole values and keeping its z.
            var pos = transform.parent.localPosition;
            float x, y;
            x = y = 0.0f;

            if (position == RandomPosition.Top)
            {
                x = UnityEngine.Random.Range(-308, 308);
                y = UnityEngine.Random.Range(430, 480);
            }

            if (position == RandomPosition.Left)
            {
                x = UnityEngine.Random.Range(-308, -288);
                y = UnityEngine.Random.Range(-220, 399);
            }

            if (position == RandomPosition.Right)
            {
                x = UnityEngine.Random.Range(288, 308);
                y = UnityEngine.Random.Range(-220, 399);
            }

            if (position == RandomPosition.Bottom)
            {
                x = UnityEngine.Random.Range(-308, 308);
                y = UnityEngine.Random.Range(-210, -240);
            }

            var z = pos.z;
            transform.parent.DOLocalMove(new Vector3(x, y, z), 1.0f, true).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// ヒントを利用した際にこちらを呼び出す
        /// </summary>
        public void UseHint()
        {
            // Moves back to the recorded solved spot and completes at once, without waiting for
            // the tween to finish.
            transform.parent.DOLocalMove(firstPosition, 1.0f, true).SetEase(Ease.OutCubic);

            OnComplete();
        }

        /// <summary>
        /// 移動量を加算
        /// </summary>
        /// <param name="data">ポインター情報</param>
        void AddDelta(PointerEventData data)
        {
            // Brings the piece to the front while it is dragged. The offset is the world-space
            // distance the pointer has moved since the drag began, measured through uiCamera. For
            // example, a pointer moved 50 units right gives vector.x = -50, so the piece ends 50
            // units right of startPos.
            transform.parent.SetAsLastSibling();

            Vector3 vector = uiCamera.ScreenToWorldPoint(startMousePos) - uiCamera.ScreenToWorldPoint(Input.mousePosition);
            transform.parent.position = startPos - vector;
        }

        /// <summary>
        /// ドラック開始時のイベント
        /// </summary>
        /// <param name="data">ポインター情報</param>
        public void OnBeginDrag(PointerEventData data)
        {
            // Records the parent's world position and the pointer position that every later
            // AddDelta measures from, and clears any earlier block.
            startPos = transform.parent.position;
            startMousePos = Input.mousePosition;
            isBlocked = false;

            if (canMove)
            {
                AddDelta(data);
            }
        }

        /// <summary>
        /// ドラック中のイベント
        /// </summary>
        /// <param name="data">ポインター情報</param>
        public void OnDrag(PointerEventData data)
        {
            if (isBlocked || !canMove)
            {
                return;
            }

            if (canMove)
            {
                AddDelta(data);
            }
        }

        /// <summary>
        /// ドラック終了時のイベント
        /// </summary>
        /// <param name="data">ポインター情報</param>
        public void OnEndDrag(PointerEventData data)
        {
            // A drop on Board starts the return tween and sets isBlocked, so the placement check
            // below is skipped for this drop.
            if (hit != null && hit.name.Equals("Board"))
            {
                ForceBackStartPosition();
            }

            if (canMove && !isBlocked)
            {
                AddDelta(data);

                if (hit != null)
                {
                    // Ids are the last two characters of each name, parsed as int. For example, a
                    // piece named Move07 fits only a target whose name ends in 07, so both names
                    // must end in two digits.
                    var id = int.Parse(name.Substring(name.Length - 2, 2));
                    var hitId = int.Parse(hit.name.Substring(hit.name.Length - 2, 2));
                    if (id == hitId)
                    {
                        // The item's own transform, not its parent, is snapped onto the target.
                        transform.position = hit.transform.position;

                        OnComplete();
                    }
                }
            }
        }

        /// <summary>
        /// はまる場所に移動した時
        /// </summary>
        /// <param name="other">コリダー情報</param>
        void OnTriggerEnter2D(Collider2D other)
        {
            hit = other.gameObject;
        }

        /// <summary>
        /// はまる場所から離れた時
        /// </summary>
        /// <param name="other">コリダー情報</param>
        void OnTriggerExit2D(Collider2D other)
        {
            // Leaving any collider clears hit, even while another overlap remains; OnTriggerStay2D
            // sets hit again on the next physics step.
            hit = null;
        }

        /// <summary>
        /// はまる場所に移動し続けている時
        /// </summary>
        /// <param name="other">コリダー情報</param>
        void OnTriggerStay2D(Collider2D other)
        {
            hit = other.gameObject;
        }

        /// <summary>
        /// 開始位置に強制的に戻す
        /// </summary>
        void ForceBackStartPosition()
        {
            isBlocked = true;
            // When the return tween ends, moving is allowed again unless the piece has been
            // completed in the meantime.
            transform.parent.DOMove(startPos, 1.0f, true).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                isBlocked = false;
                canMove = !IsCompleted;
            });
        }

        /// <summary>
        /// 正解と一致している時
        /// </summary>
        void OnComplete()
        {
            // Sends the placed piece to the back of its siblings so unplaced pieces draw over it;
            // canMove set to false stops all further dragging.
            transform.parent.SetAsFirstSibling();
            IsCompleted = true;
            canMove = false;
            if (complete != null)
            {
                complete.OnNext(this);
            }
        }

        /// <summary>
        /// 完了時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<UI_PuzzleMoveItem> CompleteAsObservable()
        {
            // Created lazily; completion before anyone subscribes is not published.
            return complete ?? (complete = new Subject<UI_PuzzleMoveItem>());
        }
    }
}
