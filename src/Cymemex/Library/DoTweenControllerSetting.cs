/*
 * Stores a reusable tween configuration as an asset that DoTweenControllerEx reads in Init: the
 * autoplay flag, loop type and count, start delay, and the ordered list of tween steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using DG;
using DG.Tweening;

namespace Cymemex.Library
{
	[CreateAssetMenu(menuName = "ScriptableObject/DoTweenControllerSetting", fileName = "DoTweenControllerSetting")]
	public class DoTweenControllerSetting : ScriptableObject
    {
        public bool playOnAwake;
        public LoopType loopType;
        [Tooltip("-1:無限 / 0,1:ループしない / 2～:ループ回数")]
        public int loopCount;
        public float delay;

        public List<DoTweenController.DoTweenParams> tweenList = new List<DoTweenController.DoTweenParams>();
    }
}
