/*
 * Fills one reward row of the puzzle select screen: Initialize hides the icon that does not match
 * the reward kind and writes the amount with smaller rich-text size tags.
 */
using DG.Tweening;
using Cymemex;
using App.Entity;
using UniRx;
using UniRx.Triggers;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using LSLibrary.AttributeLoader;

namespace App.UI
{
    public class UI_PuzzleSelectReward : AttributeLoaderBaseBehaviour
    {
        [ChildComponent("right/coin", false)]
        private GameObject coin;
        [ChildComponent("right/dia", false)]
        private GameObject dia;
        [ChildComponent("right/text", false)]
        private Text text;

        public void Initialize(PuzzleKind kind, int amount)
        {
            if (kind == PuzzleKind.Coin)
            {
                this.dia.SetActive(false);
            }
            else if (kind == PuzzleKind.Dia)
            {
                this.coin.SetActive(false);
            }
            // For amount 50 the text becomes "<size=22>x</size> 50<size=22>個</size>".
            text.text = string.Format("<size=22>x</size> {0}<size=22>個</size>", amount);
        }
    }
}
