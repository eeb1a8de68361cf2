/*
 * Runs the hub state: restores the hub's scroll position, drops the winstreak after a failed
 * battle, saves a running lives timer and retries event progress requests. The scroll position
 * lives in a static field so it survives between activations, and the quit warning window is
 * toggled by the back button.
 */
using System.Collections;
using Game.Common;
using HAPClient.Progress;
using Local;
using UI;
using UnityEngine;

public sealed class StateHub : StateAbstract
{
	/// <summary>
	/// An x of float.MaxValue means no position has been saved yet, so the first activation does
	/// not restore one.
	/// </summary>
	private static Vector3 scrollPos = new Vector3(float.MaxValue, 0f, 0f);

	[SerializeField]
	private Transform scrollObject;

	private SimpleWindow quitWarning;

	public override bool IsCanShowUpdateAlert
	{
		get
		{
			return !TutorialPanel.IsShowed;
		}
	}

	public override bool IsShowingTutorial
	{
		get
		{
			return base.IsShowingTutorial || TutorialHub.IsShowing;
		}
	}

	public override void OnActivate()
	{
		if (SystemWaitWindow.Instance.IsShowed)
		{
			SystemWaitWindow.Instance.Hide(false);
		}
		InstancesSystem.Instance.Start(null);
		if (scrollPos.x != float.MaxValue)
		{
			// The position is applied in a coroutine that first waits one frame.
			Coroutiner.StartCoroutine(SetScrollPosition());
		}
		// If the last battle did not end successfully, the winstreak is marked as lost and the
		// flag is reset so this happens only once.
		if (!StateBattle.IsLastBattleEndSuccess)
		{
			Debug.LogWarning("Last battle not ends success. Drop winstreak");
			HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.IsWinstreakLostInAdventure = true;
			StateBattle.IsLastBattleEndSuccess = true;
		}
		if (PlayerProgress.Instance != null && PlayerProgress.Instance.LifesTimerStarted != null)
		{
			PlayerProgress.Instance.Save();
		}
		// TryCounter starts counting on the first activation, so a retry happens from the second
		// one on; on the first, TryCounter is 0 and nothing is requested, on the second it is 1
		// and the request is sent if no progress has arrived.
		if (!HandlerEventProgress.IsFirstProgressStateReceived && HandlerEventProgress.TryCounter > 0)
		{
			HAPClient.ClientBase<HAPClient.Progress.ClientProgress>.Instance.RequestProgressOfAllEvents();
		}
		HandlerEventProgress.TryCounter++;
	}

	public override void OnDeactivate()
	{
		if (scrollObject != null)
		{
			// The scroll position is saved on leaving, so the next OnActivate can restore it.
			scrollPos = scrollObject.position;
		}
		if (quitWarning != null)
		{
			quitWarning.Close();
			quitWarning = null;
		}
	}

	private IEnumerator SetScrollPosition()
	{
		yield return null;
		if (scrollObject != null)
		{
			scrollObject.position = scrollPos;
		}
	}

	public override void BackButtonClicked()
	{
		// Once the FirstItem tutorial trigger has been shown, back toggles the quit warning: the
		// first press opens it, the next closes it.
		if (TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstItem))
		{
			if (quitWarning == null)
			{
				quitWarning = Object.Instantiate(WindowPrefabs.Instance.quitWarning);
			}
			else
			{
				quitWarning.Close();
				quitWarning = null;
			}
		}
	}
}
