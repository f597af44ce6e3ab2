/*
 * Plays one SpriteStudio animation once on the root found under this GameObject, forwards each
 * user-data event to PlayCallback, then on play end invokes PlayEnd and destroys its own
 * GameObject. AnimeNo is read only once, in Start, so it must be set before the first frame. The
 * two callbacks are read only when the events fire, and either may be left null.
 */
using Library_SpriteStudio.Data;
using UnityEngine;

namespace App.SpriteStudioUtil
{
	// UserData操作コンポーネント.
	public class SSOneShot : MonoBehaviour
	{
	    public global::System.Action<AttributeUserData> PlayCallback { get; set; }
	    public global::System.Action PlayEnd { get; set; }
		public int AnimeNo { get; set; }
		private void Start()
		{
			Script_SpriteStudio_Root ssData = Library_SpriteStudio.Utility.Parts.RootGetChild(gameObject);

			// CountLoop is 1, so the animation makes a single pass; the end of that pass is what
			// leads to FunctionPlayEnd and the self-destruction.
			ssData.AnimationPlay(
				AnimationNo:	AnimeNo, CountLoop:	1, FrameNoStart:	-1, FrameDecodeStart:	0,
				PlayStyle:	Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
				LabelStart:	"",	FrameCompensation:	int.MinValue,
				LabelEnd:	"",	FrameEnd:			int.MaxValue
			);
			
            // The handlers are attached to the root only after AnimationPlay has been called.
            ssData.FunctionUserData = FunctionCallBackUserData;
            ssData.FunctionPlayEnd = FunctionPlayEnd;
		}
        
        public void FunctionCallBackUserData(
            Script_SpriteStudio_Root	InstanceRoot,               //! ルートのコンポーネント
            string						PartsName,                  //! パーツ名
            int							PartsID,                    //! パーツ番号
            int							AnimationNo,                //! アニメーション番号
            int							FrameNoDecode,              //! 再生フレーム
            int							FrameNoKeyData,             //! キーフレーム
            AttributeUserData			Data,                       //! UserData
            bool						FlagWayBack                 //! 逆再生中Flag
        )
        {
            this.PlayCallback?.Invoke(Data);
        }
        
        private bool FunctionPlayEnd(
            Script_SpriteStudio_Root	InstanceRoot,               //! ルートのコンポーネント
            GameObject					InstanceGameObject          //! 本クラスが所属しているGameObject
        )
        {
            this.PlayEnd?.Invoke();
            
            // PlayEnd is invoked before Destroy, so listeners run while this GameObject still
            // exists; destroying it also removes this component and its handlers.
            Destroy(gameObject);
            
            return	(true);
        }
    }
}
