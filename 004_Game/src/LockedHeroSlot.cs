/*
 * Clicking the slot opens a new locked-hero info dialog with a click sound, but only when the
 * slot's player is the current session's player.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.DialogWindows;
using UnityEngine.EventSystems;
using Game.Battle;

public sealed class LockedHeroSlot : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] LockedHeroInfoDialog dialog;

	[SerializeField] bool autoCloseEnabled = true;

	public Player Player { get; set; }

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (Player != null && Session.Instance != null)
		{
			if (Player == Session.Instance.Player)
			{
				Instantiate(dialog);

				SoundClick.Play();

			}
		}
	}
}
