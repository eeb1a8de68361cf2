/*
 * Base for turn banners. It caches its child texts, subscribes subclasses when a battle starts and
 * hides itself until it plays, and each play brings it to the front, activates it and plays a
 * sound.
 */
using Game.Battle;
using UnityEngine;
using UnityEngine.UI;

public abstract class TurnVisualBase : Elsarex.Framework.MonoCached
{
	protected Text[] texts;

	protected override void Awake()
	{
		base.Awake();
		// Texts are collected only once here, so texts added later are not localized by
		// ChangeText.
		texts = GetComponentsInChildren<Text>();
		BattleController.OnBattleStart += SubscribeToEvents;
		gameObject.SetActive(false);
	}

	protected virtual void OnDestroy()
	{
		BattleController.OnBattleStart -= SubscribeToEvents;
		if (Session.Instance != null)
		{
			UnsubscribeFromEvents();
		}
	}

	protected virtual void ChangeText(string text)
	{
		foreach (Text t in texts)
		{
			Localization.Localizer.LocalizeAndShow(t, text);
		}
	}

	protected virtual void PlayAnimation(Session.PlayerType playerType)
	{
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		Sounds.PlaySound("combat_pass", 0f, 0.35f, null);
	}

	protected abstract void SubscribeToEvents();

	protected abstract void UnsubscribeFromEvents();
}
