/*
 * On click, builds a page address from baseUrl, a slash and a fixed page name. It then appends a
 * suffix chosen by the localizer's language code, where codes other than RU and EN get no suffix.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Localization;


public class FaceBookURLOpen : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string baseUrl = "https://facebook.com";
    private string gameName = "HeroesandPuzzles";

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        string language = Localizer.Instance.GetLanguage();

        string url = baseUrl + '/' + gameName;

        switch (language)
        {
            case "RU":
                url += "-Rus-1000000000000000";
                break;

            case "EN":
                url += "-Eng";
                break;
        }

        Application.OpenURL(url);
    }
}
