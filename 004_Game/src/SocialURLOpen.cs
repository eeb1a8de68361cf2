/*
 * On click, opens the social page address held in fbUrl. The RU, EN and every other language code
 * all lead to that same field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Localization;

public class SocialURLOpen : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string fbUrl = "https://facebook.com/HeroesAndPuzzles-Eng";
    [SerializeField]
    private string vkUrl = "https://vk.com/club100000000";

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        string language = Localizer.Instance.GetLanguage();
        // The url starts empty, so each branch yields exactly the field's value.
        string url = string.Empty;

        switch (language)
        {
            case "RU":
                url += fbUrl;
                break;

            case "EN":
                url += fbUrl;
                break;

            default:
                url += fbUrl;
                break;
        }

        Application.OpenURL(url);
    }
}
