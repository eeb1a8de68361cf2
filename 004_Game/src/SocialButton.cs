/*
 * On Start, chooses the button image by the localizer's language. Every case, whether RU, EN or
 * any other, assigns the fb sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialButton : MonoBehaviour {

	[SerializeField]
	private Image buttonImage;
	[SerializeField]
	private Sprite vkSprite;
	[SerializeField]
	private Sprite fbSprite;

	private string socialLink;

	private void Start(){
		switch (Localization.Localizer.Instance.GetLanguage()) {
		case "RU":
			buttonImage.sprite = fbSprite;
			break;
		case "EN":
			buttonImage.sprite = fbSprite;
			break;
		default:
			buttonImage.sprite = fbSprite;
			break;
		}
	}
}
