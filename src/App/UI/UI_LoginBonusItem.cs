/*
 * One day cell of the login bonus. Got and Shiny read and write the active state of the stamp and
 * shine objects. SetRewardNum picks the currency icon and an inspector-set format string for the
 * reward category, then fills in the amount.
 */
namespace App.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_LoginBonusItem : MonoBehaviour 
	{
	
		[Header("Private Reference")]

		[SerializeField] Image imageTumb;
		[SerializeField] GameObject imageIconCoin;
		[SerializeField] GameObject imageIconDia;

		[SerializeField] Text textNum;
		[SerializeField] string strFmtCoinUnit;
		[SerializeField] string strFmtDiaUnit;
		[SerializeField] string strFmtKeyUnit;
		[SerializeField] string strFmtOtherUnit;

		[SerializeField] Image imageStamp;
		[SerializeField] GameObject objShiny;


		public Image Thumb {
			get { return imageTumb; }
			private set { imageTumb = value; }
		}

		public bool Got
		{
			get
			{
				return imageStamp.gameObject.activeSelf;
			}
			set
			{
				imageStamp.gameObject.SetActive(value);
			}
		}

		public bool Shiny
		{
			get
			{
				return objShiny.activeSelf;
			}
			set
			{
				objShiny.SetActive(value);
			}
		}

	
		void Start () {}
	 	
		void Update () {}


		public void SetRewardNum(AppMain.RewardCategory rewardCategory, int num)
		{
			// Coin and Dia show their own icon. Key and every other category hide both icons.
			if(rewardCategory == AppMain.RewardCategory.Coin)
			{
				imageIconCoin.SetActive(true);
				imageIconDia.SetActive(false);
				textNum.text = string.Format(strFmtCoinUnit, num);
			}
			else if(rewardCategory == AppMain.RewardCategory.Dia)
			{
				imageIconCoin.SetActive(false);
				imageIconDia.SetActive(true);
				textNum.text = string.Format(strFmtDiaUnit, num);
			}
			else if(rewardCategory == AppMain.RewardCategory.Key)
			{
				imageIconCoin.SetActive(false);
				imageIconDia.SetActive(false);
				textNum.text = string.Format(strFmtKeyUnit, num);				
			}
			else
			{
				imageIconCoin.SetActive(false);
				imageIconDia.SetActive(false);
				// Other rewards show a count only above one, so num 1 or 0 leaves the label empty.
				if(num > 1)
				{
					textNum.text = string.Format(strFmtOtherUnit, num);
				}
				else
				{
					textNum.text = string.Empty;
				}
			}

		}
	}
}
