/*
 * Plays the loading animation around an event PvP battle and routes the state machine into the
 * battle or to its reward screen. OnActivate creates the loader frozen on its first frame; Start
 * launches StartLoading, which waits for the state switch to finish, unfreezes the loader and
 * picks the next state. When the battle state becomes current, Update starts LoadingComplete, and
 * IsCanDestroy stays false until a loader callback or the hub fallback sets canDestroy.
 */
using UnityEngine;
using UI.BattleReward;
using System.Collections;
using HAPClient.PvP;

public class StateLoadingEventPVP : StateAbstract
{
	[SerializeField]
	private string animationState;

	[SerializeField]
	private string secondAnimationState;

	[SerializeField]
	private LoadingEventPvP loaderScreenPrefab;

	[SerializeField]
	private float animationTime;

	private bool canDestroy;

	private LoadingEventPvP loaderScreen;

	public override bool IsCanDestroy
	{
		get
		{
			// The state may be destroyed only after canDestroy is set, so the loader stays visible
			// until its close animation reports completion.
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
		loaderScreen = Object.Instantiate(loaderScreenPrefab);
		loaderScreen.transform.SetParent(base.transform, false);
		loaderScreen.transform.localPosition = Vector3.zero;
		Animator animator = loaderScreen.GetComponent<Animator>();
		animator.Play(animationState);
		// Update(0f) applies the first frame of the animation at once, and speed 0 then holds it
		// until StartLoading resumes it.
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
			// Disabling the component stops further Update calls, so LoadingComplete starts once.
			base.enabled = false;
			Coroutiner.StartCoroutine(LoadingComplete());
		}
	}

	private IEnumerator UpdateAnimation()
	{
		Animator animator = loaderScreen.GetComponent<Animator>();
		// The animator is stepped with unscaled time until the state's normalized time reaches 1,
		// that is one full play of the clip.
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
		if (loaderScreen != null)
		{
			Animator animator = loaderScreen.GetComponent<Animator>();
			if (animator != null)
			{
				animator.speed = 1f;
			}
		}
		// The win flag is set for every outcome before routing, so the reward screen can read it.
		BattleRewardScreen.IsLastBattleWin = StateManager.CurrentState == StateManager.State.WinEventPVP;
		switch (StateManager.CurrentState)
		{
		case StateManager.State.LoadingEventPVP:
			StateManager.SetState(StateManager.State.Battle, false);
			break;
		case StateManager.State.LoseEventPVP:
		case StateManager.State.WinEventPVP:
			Coroutiner.StartCoroutine(GoToState(StateManager.State.BattleRewardEventPvP));
			break;
		// Any other current state is unexpected here; the loader allows destruction and returns to
		// the hub.
		default:
			canDestroy = true;
			StateManager.SetState(StateManager.State.Hub, false);
			break;
		}
	}

	private IEnumerator LoadingComplete()
	{
		if (!string.IsNullOrEmpty(secondAnimationState))
		{
			Animator animator = loaderScreen.GetComponent<Animator>();
			animator.Play(secondAnimationState);
			animator.speed = 1f;
			yield return Coroutiner.StartCoroutine(UpdateAnimation());
		}
		loaderScreen.LoadingComplete(delegate
		{
			canDestroy = true;
			// The battle is told it may start only if the current state really is a StateBattle.
			StateBattle stateBattle = StateManager.Current as StateBattle;
			if (stateBattle != null)
			{
				stateBattle.CanStartPvE();
			}
		});
	}

	private IEnumerator GoToState(StateManager.State state)
	{
		// Waits a quarter of animationTime, in scaled time; for example 2 seconds gives 0.5
		// seconds before the loader closes.
		yield return new WaitForSeconds(animationTime / 4f);
		loaderScreen.LoadingComplete(delegate
		{
			canDestroy = true;
			StateManager.SetState(state, false);
		});
	}

	public override void BackButtonClicked()
	{
	}
}
