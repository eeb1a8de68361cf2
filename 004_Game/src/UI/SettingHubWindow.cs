/*
 * Fills the hub settings window when it starts: it shows the current language by its own name and
 * the build number. Depending on the player's Portal flag, it either locks the progress button or
 * hides the tutorial hint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SettingHubWindow : SimpleWindow
    {
		[SerializeField]
		private UnityEngine.UI.Text versionText;

		protected void Start()
        {
            string language = string.Empty;

            // Maps the localizer's language code to that language's own name. Any other code
            // leaves the label empty.
            switch (Localization.Localizer.Instance.GetLanguage())
            {
                case "DE":
                    language = "Deutsch";
                    break;
                case "EN":
                    language = "English";
                    break;
                case "FR":
                    language = "Français";
                    break;
                case "PL":
                    language = "Polski";
                    break;
                case "RU":
                    language = "Pусский";
                    break;
                case "TR":
                    language = "Türkçe";
                    break;
                case "CN":
                    language = "中文";
                    break;
                case "KO":
                    language = "한국어";
                    break;
            }

            // Looks the label up by object name across the scene, so an active object named
            // current_language with a Text below it must exist at start.
            GameObject.Find("current_language").GetComponentInChildren<Text>().text = language;

			versionText.text = "Build: " + Constants.BUILD_CONFIG.ClientVersionFull;

			// Without Portal, the progress button becomes non-interactable and is also passed to
			// DisableUI. With Portal, the hint text object is hidden instead.
			if (!Local.PlayerProgress.Instance.Info.Portal)
            {
                GameObject progressButton = GameObject.Find("button_Progress");
                progressButton.GetComponentInChildren<Button>().interactable = false;
                DisableUI.SetEnabled(progressButton.gameObject, false, false, false, false, true);
            }
            else
            {
                GameObject.Find("tutorial_hint_text").SetActive(false);
            }
        }

    }
}
