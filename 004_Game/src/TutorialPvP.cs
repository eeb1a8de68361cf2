/*
 * On the PvP loading screen, runs the first-PvP tutorial once, and only if the player has at least
 * the lives that PvP costs. The back button is disabled, and after the state switch a bottom panel
 * points at the start button. When the panel's callback runs, the panel hides, FirstPvP and the
 * hub's PvP activity are saved as shown, and the start button is clicked.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Settings;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class TutorialPvP : TutorialBase
{
	[SerializeField]
	private List<string> desc;

	[SerializeField]
	private GameObject startButton;

	[SerializeField]
	private GameObject backButton;

	[SerializeField]
	private string desc1 = "tut pve start 1";

	[SerializeField]
	private string desc2 = "tut pve start 2";



	private static void Skip()
	{
		TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstPvP);
	}

	private void Start()
	{
		if (StateManager.CurrentState == StateManager.State.LoadingPvP && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.FirstPvP)
			&& Local.PlayerProgress.Instance.Lifes >= PlayerSettings.Instance.PvpActivationCostLifes)
		{
			DisableUI.SetEnabled(backButton, false,false,false,false,true);
			StartCoroutine (WaitAndStart ());
		}
	}

	private IEnumerator WaitAndStart()
	{
		while (StateManager.IsSwitching)
		{
			yield return null;
		}

		TutorialPanel.ShowBottom(startButton, ()=>{
			TutorialPanel.Hide(()=> {

				TutorialTriggers.Showed(TutorialTriggers.TutorialType.FirstPvP);
				
				TutorialHub.SetShowed(Local.PlayerProgress.GameActivities.Activity.PvP);

				// Sends a fresh event to every click handler on the start button, so PvP starts as
				// if the player had tapped it.
				foreach(var component in startButton.GetComponents<IPointerClickHandler>())
				{
					component.OnPointerClick(new PointerEventData(EventSystem.current));
				}

			});
		}, desc, null, true, 51.55f);
	}
}
