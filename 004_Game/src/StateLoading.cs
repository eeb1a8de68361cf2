/*
 * Plain loading state that hides the system wait window on activation, blocks the update alert and
 * ignores the back button.
 */
using UI;
using UnityEngine;

public sealed class StateLoading : StateAbstract
{
	public override bool IsCanShowUpdateAlert
	{
		get
		{
			return false;
		}
	}

	public override void OnActivate()
	{
		if (SystemWaitWindow.Instance.IsShowed)
		{
			SystemWaitWindow.Instance.Hide(false);
		}
	}

	public override void OnDeactivate()
	{
	}

	public override void BackButtonClicked()
	{
	}
}
