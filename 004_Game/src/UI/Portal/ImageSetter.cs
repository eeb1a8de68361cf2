using UnityEngine;
using UnityEngine.UI;

namespace UI.Portal
{
    /// <summary>
    /// The image that flies from the portal into the reward's info window: shows the sprite at the path
    /// (a Resources path, as PortalObjectInfo.ImagePath), heroes with their own pivot.
    /// </summary>
    public class ImageSetter : MonoBehaviour
    {
        [SerializeField] private Image image;

        public void setUpImage(string path, bool isHero)
        {
            Image target = image != null ? image : GetComponentInChildren<Image>();
            if (target == null)
            {
                Debug.LogWarning("ImageSetter.setUpImage(): no Image for " + path);
                return;
            }
            Sprite sprite = Resources.Load<Sprite>(path);
            target.sprite = sprite;
            target.SetNativeSize();
            if (isHero && sprite != null)
            {
                target.rectTransform.pivot = UI.BattleLoading.HeroAvatar.GetPivot(sprite);
            }
        }
    }
}
