/*
 * Prompts for a player name. SetName registers an end-edit listener, shows a bottom panel at the
 * rename button whose callback focuses the input field, and highlights the configured object.
 * Ending the edit clears the highlight, hides the panel and disables this component at the end of
 * the frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using Game.Common;
using UnityEngine.UI;
using UnityEngine.Events;

public sealed class TutorialSetName : MonoBehaviour
{
	[SerializeField]
	private GameObject highlight;

	[SerializeField]
	private GameObject renameButton;

	[SerializeField]
	private InputField inputField;

	[SerializeField]
	private SimpleWindow dialog;

	[SerializeField]
	private List<string> desc;

	private UnityAction<string> endEditListener;

	public void SetName()
	{
		if (endEditListener != null)
			inputField.onEndEdit.RemoveListener(endEditListener);

		endEditListener = (name) => {
			inputField.onEndEdit.RemoveListener(endEditListener);
			endEditListener = null;

			TutorialHighlight.Instance.Reset();

			TutorialPanel.Hide();

			Coroutiner.InvokeAtEndOfFrame(() => enabled = false);
		};
		inputField.onEndEdit.AddListener(endEditListener);

		List<GameAnalyticsTracker.TutorialSteps> step7 = new List<GameAnalyticsTracker.TutorialSteps> { GameAnalyticsTracker.TutorialSteps.TutorialStep17 } ;

		TutorialPanel.ShowBottom(renameButton, ()=> {
			inputField.ActivateInputField();
		}, desc, analyticsList: step7);



		TutorialHighlight.Instance.Highlight (highlight, highlight.FindRootCanvas ());
	}
}
