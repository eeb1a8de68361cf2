/*
 * Fills in a reward window that announces an unlocked feature, showing a localized description and
 * a localized button label. Each text is a caller-supplied localization key, or a default key
 * chosen by the kind of reward when the caller passes null.
 */
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.UI;

public class RewardBattle : MonoBehaviour
{
	public RewardBattle()
	{
	}

	public void Show(UniversalRewardWindow.Special special, string tagText, string tagButton)
	{
		// Only null selects a default, so an empty key passes through unchanged. Any kind other
		// than SquadSlot, Portal or PvP falls to "new map"; for example, Portal with a null key
		// shows "new portal".
		if (special == UniversalRewardWindow.Special.SquadSlot)
		{
			tagText = (tagText != null ? tagText : "new slot");
		}
		else if (special == UniversalRewardWindow.Special.Portal)
		{
			tagText = (tagText != null ? tagText : "new portal");
		}
		else if (special != UniversalRewardWindow.Special.PvP)
		{
			tagText = (tagText != null ? tagText : "new map");
		}
		else
		{
			tagText = (tagText != null ? tagText : "new arena");
		}
		Localization.Localizer.LocalizeAndShow(this.windowDescription, tagText, new object[0]);
		// The button label falls back to "ok" the same way, again only on null.
		tagButton = (tagButton != null ? tagButton : "ok");
		Localization.Localizer.LocalizeAndShow(this.windowButton, tagButton, new object[0]);
	}

	[SerializeField]
	private Text windowDescription;

	[SerializeField]
	private Text windowButton;

	private const string localizationDescSquadSlot = "new slot";

	private const string localizationDescPortal = "new portal";

	private const string localizationDescPvP = "new arena";

	private const string localizationDescNewAdventureMap = "new map";

	private const string localizationButton = "ok";
}
