/*
 * Shows one chest in a reward slot. Build takes the bottom and top sprites for the chest id from
 * TreasuryController, shows the check mark and greys both icons when the slot is checked, and
 * hides every frame. It then turns on the one frame and corner image pair that matches the rarity
 * in the chest's settings.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ChestSlotReward : MonoBehaviour
{	

#region Fields
	
	[SerializeField]
	private GameObject checkMark;
	
	[SerializeField]
	private Image chestIconImage;

	[SerializeField]
	private Image chestIconImageTop;
	
	[SerializeField]
	private Image[] frames;
	
	[SerializeField]
	private Image[] frameAngles;
	
#endregion
	
#region Methods
	
	public void Build(int chestId, bool isChecked)
	{
		if(chestIconImage != null)
        {
			chestIconImage.sprite = SingletonMonoBehaviour<TreasuryController>.Instance.GetBottomSpriteOfChest (chestId);
			chestIconImageTop.sprite = SingletonMonoBehaviour<TreasuryController>.Instance.GetTopSpriteOfChest (chestId);
		}
		
		if(checkMark != null)
		{
			checkMark.SetActive ( isChecked );

			if ( isChecked && chestIconImage != null ) {
				chestIconImage.color = Color.gray;
				chestIconImageTop.color = Color.gray;
			}
		}
		
		// Hiding all frames first means a slot built again does not keep the previous chest's
		// rarity frame.
		HideFrames ();

		var treasureChest = MultitonBehaviour<object, Game.Settings.TreasureChestSettings>.GetInstance(chestId);
		// Rarity picks the array index: Common 0, Rare 1, Epic 2, Legendary 3. Any other rarity
		// leaves all frames hidden, so both arrays need at least four entries.
		switch(treasureChest.Rarity)
		{
		case Game.Settings.Rarity.Common : frames [0].gameObject.SetActive (true); frameAngles[0].gameObject.SetActive(true); break;
		case Game.Settings.Rarity.Rare : frames [1].gameObject.SetActive (true); frameAngles[1].gameObject.SetActive(true); break;
		case Game.Settings.Rarity.Epic : frames [2].gameObject.SetActive (true); frameAngles[2].gameObject.SetActive(true); break;
		case Game.Settings.Rarity.Legendary : frames [3].gameObject.SetActive (true); frameAngles[3].gameObject.SetActive(true); break;
		}
	}
	
	private void HideFrames()
	{
		foreach ( var image in frames )
			image.gameObject.SetActive ( false );
		
		foreach ( var image in frameAngles )
			image.gameObject.SetActive ( false );
	}
	
#endregion
}
