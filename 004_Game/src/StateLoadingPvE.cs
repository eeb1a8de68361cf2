/*
 * Plays the loading animation around a PvE battle, routes the state machine into the battle or its
 * reward screen, and spends a player life when a battle starts. The flow matches the PvP loader:
 * OnActivate freezes the loader on its first frame, StartLoading waits for the switch, resumes it
 * and picks the next state, and Update starts LoadingComplete once the battle state is current.
 * The state can be destroyed only after canDestroy is set.
 */
using UnityEngine;
using UI.BattleReward;
using System.Collections;
using Local;
using Game.Settings;
using Game.Common;

public sealed class StateLoadingPvE : StateAbstract
{
	[SerializeField]
	private string animationState;

	[SerializeField]
	private string secondAnimationState;

	[SerializeField]
	private LoadingPvE prefab;

	[SerializeField]
	private float animationTime;

	private bool canDestroy;

	public override bool IsCanDestroy
	{
		get
		{
			return base.IsCanDestroy && canDestroy;
		}
	}

	public override bool IsCanShowUpdateAlert
	{
		get
		{
			return false;
		}
	}

	public override void OnActivate()
	{
		// The serialized prefab field is replaced by the created instance, so from here on it
		// refers to the loader on screen.
		prefab = Object.Instantiate(prefab);
		prefab.transform.SetParent(base.transform, false);
		prefab.transform.localPosition = Vector3.zero;
		Animator animator = prefab.GetComponent<Animator>();
		animator.Play(animationState);
		animator.Update(0f);
		animator.speed = 0f;
	}

	public override void OnDeactivate()
	{
	}

	private void Start()
	{
		Coroutiner.StartCoroutine(StartLoading());
	}

	private void Update()
	{
		if (StateManager.CurrentState == StateManager.State.Battle)
		{
			base.enabled = false;
			Coroutiner.StartCoroutine(LoadingComplete());
		}
	}

	private IEnumerator UpdateAnimation()
	{
		Animator animator = prefab.GetComponent<Animator>();
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			animator.Update(Time.unscaledDeltaTime);
			yield return null;
		}
	}

	private IEnumerator StartLoading()
	{
		while (StateManager.IsSwitching)
		{
			yield return null;
		}
		prefab.GetComponent<Animator>().speed = 1f;
		BattleRewardScreen.IsLastBattleWin = StateManager.CurrentState == StateManager.State.WinPvE;
		switch (StateManager.CurrentState)
		{
		case StateManager.State.LoadingPvE:
			StateManager.SetState(StateManager.State.Battle, false);
			// A life is taken only when leaving for a battle, not when the loader shows a result.
			GetPlayerLife();
			break;
		case StateManager.State.WinPvE:
		case StateManager.State.LosePvE:
			Coroutiner.StartCoroutine(GoToState(StateManager.State.BattleReward));
			break;
		default:
			canDestroy = true;
			StateManager.SetState(StateManager.State.Hub, false);
			break;
		}
	}

	private void GetPlayerLife()
	{
		// Lives are spent only after the tutorial is complete; with MaxLifes 5 the timer limit
		// becomes 4, and progress is saved right away.
		if (PlayerProgress.Instance.Tutorial.IsComplete)
		{
			PlayerProgress.Instance.FixateLifesTimerIfIsEmpty();
			PlayerProgress.Instance.Lifes--;
			PlayerProgress.Instance.LifesTimerLimit = SingletonBehaviour<PlayerSettings>.Instance.MaxLifes - 1;
			PlayerProgress.Instance.Save();
		}
	}

	private IEnumerator GoToState(StateManager.State state)
	{
		yield return new WaitForSeconds(animationTime / 4f);
		prefab.LoadingComplete(delegate
		{
			canDestroy = true;
			StateManager.SetState(state, false);
			SoundClick.Play();
		});
	}

	private IEnumerator LoadingComplete()
	{
		if (!string.IsNullOrEmpty(secondAnimationState))
		{
			Animator animator = prefab.GetComponent<Animator>();
			animator.Play(secondAnimationState);
			animator.speed = 1f;
			// The second animation runs in parallel, and the loader closes after 0.15 seconds
			// instead of waiting for it to finish.
			StartCoroutine(UpdateAnimation());
			yield return new WaitForSeconds(0.15f);
		}
		prefab.LoadingComplete(delegate
		{
			canDestroy = true;
			(StateManager.Current as StateBattle).CanStartPvE();
			SoundClick.Play();
		});
	}

	public override void BackButtonClicked()
	{
	}
}
