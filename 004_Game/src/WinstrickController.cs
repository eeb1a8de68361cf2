/*
 * Drives a winstreak badge: timer and damage texts plus an animator switched among four triggers.
 * Awake reports a dropped winstreak through ClientProgress, fills the values and picks shown or
 * closed from the previous step. OnEnable restarts a coroutine that refills the values every half
 * second and compares the previous and current steps, playing appear or disappear once per change
 * and otherwise holding shown or closed. Update moves particles to an invisible layer while any
 * window is open, unless the badge itself sits in a window. A click spawns the dialog prefab.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.EventSystems;
using Local;
using Elsarex.Framework;
using HAPClient;
using HAPClient.Progress;

public class WinstrickController : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// These strings are used both as Animator trigger names and as the remembered state.
	/// </summary>
	private const string SHOW_STATE = "shown";
	
	private const string HIDE_STATE = "closed";
	
	private const string APPEAR_STATE = "appear";
	
	private const string DISAPPEAR_STATE = "disappear";

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private UnityEngine.UI.Text timerText;

	[SerializeField]
	private UnityEngine.UI.Text damageText;
	
	[SerializeField]
	private UI.SimpleWindow dialog;

	private Coroutine currentTracker;

	/// <summary>
	/// Empty matches no trigger name, so the first switch always fires.
	/// </summary>
	private string currentAnimationState = string.Empty;

	private ParticleSystem[] allParticles = null;

	private int baseLayer = 0;

	private int currentLayer = 0;

	private bool isInWindow = false;

	private void Awake()
	{
		ClientProgress.Instance.CheckAndSendDroppedWinstreak();

		// Awake judges by the previous step being above 0, while the tracker later uses the
		// remaining duration.
		bool hasWinstreak = (PlayerProgress.Instance != null && PlayerProgress.Instance.WinstreakPreviousStep > 0);

		FillValues(hasWinstreak);
		SwitchAnimationStateTo(hasWinstreak ? SHOW_STATE : HIDE_STATE);

		currentLayer = baseLayer = gameObject.layer;
		allParticles = gameObject.GetComponentsInChildren<ParticleSystem>(true);

		var rootCanvas = transform.root;
		// If the top of the hierarchy is a BaseWindow, the badge lives inside a window and
		// particle hiding is skipped.
		if (rootCanvas != null && rootCanvas.GetComponent<UI.BaseWindow>() != null)
		{
			isInWindow = true;
		}
	}

	private void SetParticlesVisible(bool isVisible)
	{
		var layer = isVisible ? baseLayer : UI.SimpleWindow.INVISIBLE_LAYER;
		// Layers are rewritten only when the target differs, so repeated calls from Update do
		// nothing after the first.
		if (layer != currentLayer)
		{
			foreach (var ps in allParticles)
			{
				if (ps != null && ps.gameObject != null)
				{
					ps.gameObject.layer = layer;
				}
			}
			currentLayer = layer;
		}
	}

	private void OnEnable()
	{
		StartTracker();
	}

	private void StartTracker()
	{
		// Clearing the remembered state forces the tracker's first pass to set a trigger even if
		// it matches the one set before.
		currentAnimationState = string.Empty;

		if (currentTracker != null)
		{
			StopCoroutine(currentTracker);
		}

		// Stopping the old coroutine keeps a single tracker running.
		currentTracker = StartCoroutine(TrackValues(0.5f));
	}

	private IEnumerator TrackValues(float periodSeconds)
	{
		// Waits one frame before the first check.
		yield return null;

		while (true)
		{
			if (PlayerProgress.Instance != null)
			{
				var winstreakEndsIn = PlayerProgress.Instance.WinstreakDuration;
				var currentWinstreak = PlayerProgress.Instance.WinstreakStep;
				var hasWinstreak = (winstreakEndsIn > 0);

				FillValues(hasWinstreak);

				// Writing the current step back means each change plays its transition once.
				// Example: previous 2, current 0 and no time left plays the sound, requests the
				// state and triggers disappear.
				if (PlayerProgress.Instance.WinstreakPreviousStep != currentWinstreak)
				{
					PlayerProgress.Instance.WinstreakPreviousStep = currentWinstreak;

					if (!hasWinstreak)
					{
						Sounds.PlaySound("winstrick_down", 0f, 0.35f, null);
						ClientProgress.Instance.RequestWinstreakState();
					}

					SwitchAnimationStateTo(hasWinstreak ? APPEAR_STATE : DISAPPEAR_STATE);
					// The extra second lets the appear or disappear animation play before the next
					// pass can switch to shown or closed.
					yield return new WaitForSeconds(1.0f);
				}
				else
				{
					SwitchAnimationStateTo(hasWinstreak ? SHOW_STATE : HIDE_STATE);
				}
			}
			else
			{
				SwitchAnimationStateTo(HIDE_STATE);
			}

			yield return new WaitForSeconds(periodSeconds);
		}
	}

	private void Update()
	{
		if (!isInWindow)
		{
			// Particles stay visible only while no BaseWindow is registered.
			SetParticlesVisible(!(UI.BaseWindow.AllWindows != null && UI.BaseWindow.AllWindows.Count > 0));
		}
	}

	private void FillValues(bool hasWinstreak)
	{
		if (hasWinstreak)
		{
			var timeSpan = TimeSpan.FromSeconds(PlayerProgress.Instance.WinstreakDuration);
			// Minutes are not capped at 60: 125 seconds shows "02:05", and 4500 seconds shows
			// "75:00".
			timerText.text = string.Format("{0:D2}:{1:D2}", (long)timeSpan.TotalMinutes, timeSpan.Seconds);
			damageText.text = string.Format("+{0}%", PlayerProgress.Instance.WinstreakDamage);
		}
		else
		{
			timerText.text = "00:00";
			damageText.text = "0%";
		}
	}

	private void SwitchAnimationStateTo(string newAnimationState)
	{
		if (currentAnimationState == newAnimationState)
		{
			return;
		}

		// Every trigger is reset so a pending one cannot fire after the new trigger.
		animator.ResetTrigger(SHOW_STATE);
		animator.ResetTrigger(HIDE_STATE);
		animator.ResetTrigger(APPEAR_STATE);
		animator.ResetTrigger(DISAPPEAR_STATE);
		animator.SetTrigger(currentAnimationState = newAnimationState);
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (dialog != null)
		{
			// A new dialog instance is created on each click.
			UnityEngine.Object.Instantiate<UI.SimpleWindow>(dialog);
			SoundClick.Play();
		}
	}
}
