/*
 * On the portal screen, shows the portal-info tutorial once. It waits for the state switch to
 * finish, then shows a TutorialPanel with tutPortalTag; when that panel's callback runs, the panel
 * hides and the PortalInfo trigger and the hub's Portal activity are saved as shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class TutorialPortal : TutorialBase
{
	[SerializeField]
	private List<string> tutPortalTag;

	[SerializeField]
	private string desc = "portrav";

	static void Skip()
	{
		TutorialTriggers.Showed(TutorialTriggers.TutorialType.PortalInfo);
	}

	private void Start()
	{
		if (StateManager.CurrentState == StateManager.State.Portal && !TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PortalInfo))
		{
			StartCoroutine (WaitAndStart ());
		}
	}

	private IEnumerator WaitAndStart()
	{
		while (StateManager.IsSwitching)
		{
			yield return null;
		}

		TutorialPanel.Show(null, ()=> {
			TutorialPanel.Hide(() => {
				TutorialTriggers.Showed(TutorialTriggers.TutorialType.PortalInfo);
				TutorialHub.SetShowed(Local.PlayerProgress.GameActivities.Activity.Portal);
			});

		}, tutPortalTag, null);
	}
}
