/*
 * Keeps one-time tutorial flags in PlayerPrefs, keyed by the enum name plus the optional key's
 * ToString; a stored value above zero counts as shown, and Showed writes 1 and saves to disk at
 * once.
 */
using UnityEngine;

public sealed class TutorialTriggers
{
	public enum TutorialType {Hub, PvE, PvP, RewardInfo, Portal, FirstItem, FirstHero, SquadSlot, Inventory, InventoryLockedSlots, FirstPvP, PortalInfo, PvE2, PvE3};

	public static bool IsShowed (TutorialType type, object key = null)
	{
		return PlayerPrefs.GetInt (type + (key == null ? string.Empty : key.ToString ()), 0) > 0;
	}

	public static void Showed (TutorialType type, object key = null)
	{
		PlayerPrefs.SetInt(type + (key == null ? string.Empty : key.ToString()), 1);
		PlayerPrefs.Save();

		Debug.Log("Trigger showed: " + type);
	}

	public static void SetTriggerIfNeeded(TutorialType trigger)
	{
		if (!IsShowed(trigger))
		{
			Showed(trigger);
		}
	}
}
