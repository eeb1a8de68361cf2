/*
 * Keeps a Text showing the current winstreak step, formatting the text's authored content with a
 * localized label and the step every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class InfoBattlesWinCount : MonoBehaviour
{
	[SerializeField]
	private Text text;

	private string format;

	[SerializeField]
	private string localizationTag = "wins descr 2";

	private void Awake()
	{
		if(text == null)
		{
			// With no Text assigned, disabling the component stops Update from ever running.
			enabled = false;
			return;
		}
		
		// The authored text is the format, with {0} for the label and {1} for the step. It has to
		// be read before the first Update overwrites it.
		format = text.text;
		
		Update();
	}

	private void Update()
	{
		if(Local.PlayerProgress.Instance != null)
		{
			text.text = string.Format(format, Localization.Localizer.Instance.Localize(localizationTag), Local.PlayerProgress.Instance.WinstreakStep);
		}
		else
		{
			text.text = string.Empty;
		}
	}
}
