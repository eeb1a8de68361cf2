/*
 * Shows the battle reward screen on activation, falling back to Hub if no screen is assigned.
 * While the state is active, a hero upgrade sets the current state again. Deactivation detaches
 * that handler, saves progress and asks ManagerCaller to load the profile.
 */
using Game.Battle;
using HAPClient;
using Local;
using UI.BattleReward;
using UnityEngine;

public sealed class StateBattleReward : StateAbstract
{
	[SerializeField] private BattleRewardScreen screen;

	public BattleRewardScreen RewardScreen { get { return screen; } }

	public override void OnActivate()
	{
		if (screen == null)
		{
			Debug.LogWarning("StateBattleReward.screen prefab is null!");
			StateManager.SetState(StateManager.State.Hub);
			return;
		}

		// Removing before adding keeps a single subscription across repeated activations.
		PlayerProgress.Instance.onHeroUpgrade -= OnHeroUpgrade;
		PlayerProgress.Instance.onHeroUpgrade += OnHeroUpgrade;
		
		screen.Show();
	}

	private void OnHeroUpgrade()
	{
		// Sets the state that is already current again, passing true.
		StateManager.SetState(StateManager.CurrentState, true);
	}

	public override void OnDeactivate()
	{
		PlayerProgress.Instance.onHeroUpgrade -= OnHeroUpgrade;
		PlayerProgress.Instance.Save();
		ManagerCaller.Instance.LoadProfile();
	}

	public override void BackButtonClicked()
	{
		var eventInfoBlock = screen.blockInfoEvent;
		
		// buySuccessful is true when there is no event block or its purchase has not succeeded.
		// Only then, after the tutorial and while the back button is interactable, does the screen
		// lock its GUI and hide.
		bool buySuccessful = eventInfoBlock == null || !eventInfoBlock.BuySuccessful;

		if (buySuccessful && PlayerProgress.Instance.Tutorial.IsComplete && screen != null && screen.backButton.interactable) {
			screen.BlockGUI(true);
			screen.Hide();
		}
	}

	/// <summary>
	/// The alert shows only outside tutorial panels, after the RewardInfo trigger has been shown,
	/// and when the last adventure was not a tutorial.
	/// </summary>
	public override bool IsCanShowUpdateAlert => !TutorialPanel.IsShowed && TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.RewardInfo) && !StateAdventure.LastIsTutorial;
	public override bool IsShowingTutorial => base.IsShowingTutorial || !PlayerProgress.Instance.Tutorial.IsComplete || StateAdventure.LastIsTutorial;
}
