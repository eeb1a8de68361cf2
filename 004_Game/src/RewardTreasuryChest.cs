/*
 * Shows a received treasury chest: its bottom and top sprites come from TreasuryController by
 * chest id, and the message and button texts are localized from caller keys. A frame and a
 * corner-angle image matching the chest's rarity are then made visible.
 */
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class RewardTreasuryChest : MonoBehaviour
{
	public RewardTreasuryChest()
	{
	}

	public void Show(int chestId, string messageLocKey, string buttonLocKey)
	{
		this.chestIconImage.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
		this.chestIconImageTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
		Localization.Localizer.LocalizeAndShow(this.messageText, messageLocKey, new object[0]);
		Localization.Localizer.LocalizeAndShow(this.buttonText, buttonLocKey, new object[0]);
		// Hiding every frame first means that, when the window is reused, only the pair for the
		// current chest stays visible.
		this.HideFrames();
		Game.Settings.TreasureChestSettings instance = MultitonBehaviour<object, Game.Settings.TreasureChestSettings>.GetInstance(chestId);
		// Rarity maps to array index Common 0, Rare 1, Epic 2 and Legendary 3, so both arrays need
		// at least four entries; for example, Epic enables frames[2] and frameAngles[2]. Any other
		// rarity leaves every frame hidden.
		switch (instance.Rarity)
		{
		case Game.Settings.Rarity.Common:
			this.frames[0].gameObject.SetActive(true);
			this.frameAngles[0].gameObject.SetActive(true);
			return;
		case Game.Settings.Rarity.Rare:
			this.frames[1].gameObject.SetActive(true);
			this.frameAngles[1].gameObject.SetActive(true);
			return;
		case Game.Settings.Rarity.Epic:
			this.frames[2].gameObject.SetActive(true);
			this.frameAngles[2].gameObject.SetActive(true);
			return;
		case Game.Settings.Rarity.Legendary:
			this.frames[3].gameObject.SetActive(true);
			this.frameAngles[3].gameObject.SetActive(true);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Deactivates the GameObject of each frame and each angle image, looping over each array's own
	/// length.
	/// </summary>
	private void HideFrames()
	{
		for (int i = 0; i < this.frames.Length; i++)
		{
			this.frames[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < this.frameAngles.Length; j++)
		{
			this.frameAngles[j].gameObject.SetActive(false);
		}
	}

	[SerializeField]
	private Image chestIconImage;

	[SerializeField]
	private Image chestIconImageTop;

	[SerializeField]
	private Text messageText;

	[SerializeField]
	private Text buttonText;

	[SerializeField]
	private Image[] frames;

	[SerializeField]
	private Image[] frameAngles;
}
