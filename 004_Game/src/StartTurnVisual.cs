/*
 * Shows the banner for whichever side starts a turn. It picks the localized "your turn" or "enemy
 * turn" text, fires the matching timer trigger and the clock trigger, and then the base class
 * brings the banner to the front, shows it and plays a sound. The turn-start event is subscribed
 * once a battle begins.
 */
using Game.Battle;
using UnityEngine;

public class StartTurnVisual : MoveTurnVisual
{
	private const string TURN_TIMER_TRIGGER_YOUR = "youTurn";
	private const string TURN_TIMER_TRIGGER_ENEMY = "enemyTurn";
	private const string TURN_TIMER_TRIGGER_CLOCK = "turn";

	[SerializeField] protected Animator turnTimerAnimation;
	[SerializeField] protected Animator turnTimerClockAnimation;
	
	private readonly string ENEMY_TURN = "pop-up enemy turn";
	private readonly string YOUR_TURN = "pop-up your turn";

	protected virtual void Start()
	{
		if (Session.Instance != null)
		{
			// The enemy gets the enemy banner, and any other active player is treated as local.
			PlayAnimation(Session.Instance.ActivePlayer == Session.Instance.Enemy ? Session.PlayerType.Enemy : Session.PlayerType.Local);
		}
	}

	protected override void SubscribeToEvents()
	{
		Session.Instance.OnTurnStart += PlayAnimation;
	}

	protected override void UnsubscribeFromEvents()
	{
		Session.Instance.OnTurnStart -= PlayAnimation;
	}

	protected override void PlayAnimation(Session.PlayerType playerType)
	{
		if (playerType == Session.PlayerType.Local)
		{
			ChangeText(YOUR_TURN);
			// Clearing the opposite trigger stops a still-pending one from a quick earlier turn
			// from firing after this one.
			turnTimerAnimation.ResetTrigger(TURN_TIMER_TRIGGER_ENEMY);
			turnTimerAnimation.SetTrigger(TURN_TIMER_TRIGGER_YOUR);
		}
		else
		{
			ChangeText(ENEMY_TURN);
			turnTimerAnimation.ResetTrigger(TURN_TIMER_TRIGGER_YOUR);
			turnTimerAnimation.SetTrigger(TURN_TIMER_TRIGGER_ENEMY);
		}
		turnTimerClockAnimation.SetTrigger(TURN_TIMER_TRIGGER_CLOCK);
		base.PlayAnimation(playerType);
	}
}
