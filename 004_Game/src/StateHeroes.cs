/*
 * Shows the hero collection screen as a game state and saves progress when the state is left.
 * OnActivate subscribes to hero upgrades and creates or reuses the screen, OnDeactivate caches
 * ability visuals and destroys the screen, and OnDestroy drops the upgrade subscription.
 */
using Game.Battle.Visual;
using Local;
using UI;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;

public sealed class StateHeroes : StateAbstract
{
	[SerializeField]
	private HeroCollectionScreen screen;

	private HeroCollectionScreen screenObject;

	public override bool IsCanShowUpdateAlert
	{
		get
		{
			return true;
		}
	}

	public override bool IsShowingTutorial
	{
		get
		{
			// The state counts as showing a tutorial while any heroes tutorial is pending, as well
			// as in the base cases.
			return base.IsShowingTutorial || TutorialHeroes.NeedShow != TutorialHeroes.TutorialType.None;
		}
	}

	public override void OnActivate()
	{
		if (screen == null)
		{
			Debug.LogWarning("StateHeroes.screen prefab is null!");
			StateManager.SetState(StateManager.State.Hub, false);
			return;
		}
		PlayerProgress.Instance.onHeroUpgrade -= OnHeroUpgrade;
		PlayerProgress.Instance.onHeroUpgrade += OnHeroUpgrade;
		// A screen already under this state is reused; a new one is instantiated only when none is
		// found.
		screenObject = GetComponentInChildren<HeroCollectionScreen>();
		if (screenObject == null)
		{
			screenObject = Object.Instantiate(screen);
			screenObject.transform.SetParent(base.transform, false);
			screenObject.transform.localPosition = Vector3.zero;
		}
		screenObject.Show();
	}

	public override void OnDeactivate()
	{
		HeroesSquadUI.CacheAbilitiesVisuals(PlayerProgress.Instance.Squad.Heroes, true);
		if (screenObject != null)
		{
			Object.Destroy(screenObject.gameObject);
			screenObject = null;
			// Progress is saved only when a screen existed, that is after a successful activation.
			PlayerProgress.Instance.Save();
		}
	}

	public override void BackButtonClicked()
	{
		// Back works only when the screen's back button is interactable and no hero info window is
		// open; the GUI is blocked before the switch to the hub.
		if (screenObject.BackButton.interactable && HeroInfoWindow.Instance == null)
		{
			screenObject.BlockGUI();
			StateManager.SetState(StateManager.State.Hub, false);
		}
	}

	private void OnHeroUpgrade()
	{
		// Any hero upgrade sets the current state again, passing true instead of the false used
		// for normal switches.
		StateManager.SetState(StateManager.CurrentState, true);
	}

	private void OnDestroy()
	{
		// OnDeactivate keeps this subscription, so it is removed only when the object is
		// destroyed.
		PlayerProgress.Instance.onHeroUpgrade -= OnHeroUpgrade;
	}
}
