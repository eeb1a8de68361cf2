/*
 * Fills a reward slot with a coin amount, showing "---" for zero or less. When a check mark is
 * assigned, it mirrors isChecked, and a checked slot also greys the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoftCurrencyRewardSlot : MonoBehaviour
{
	[SerializeField]
	private Text		coinsText;
	[SerializeField]
	private Image		iconImage;
	[SerializeField]
	private GameObject	checkMark;

	public virtual void Build(int coinsValue, bool isChecked)
	{
		string coin = coinsValue > 0 ? coinsValue.ToString() : "---";
		coinsText.text = coin;

		if (checkMark != null)
		{
			checkMark.SetActive(isChecked);

			if (isChecked && iconImage != null)
				iconImage.color = Color.gray;
		}
	}
}
