/*
 * Fills a reward slot with a gem amount, showing "---" for zero or less. When a check mark is
 * assigned, it mirrors isChecked, and a checked slot also greys the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyRewardSlot : MonoBehaviour
{
	[SerializeField]
	private Text		gemText;
	[SerializeField]
	private Image		iconImage;
	[SerializeField]
	private GameObject	checkMark;
	
	public virtual void Build(int gemsValue, bool isChecked)
	{
		string gem = gemsValue > 0 ? gemsValue.ToString() : "---";
		gemText.text = gem;

		if (checkMark != null)
		{
			checkMark.SetActive(isChecked);

			if (isChecked && iconImage != null)
				iconImage.color = Color.gray;
		}
	}
}
