/*
 * Popup that shows a new item's icon and description. A null sprite logs an error and leaves the
 * window unchanged; otherwise the icon is fitted into a 306 by 306 frame through UIHelper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class NewItemWindow : SimpleWindow
    {
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Image itemIcon;
        private static readonly Vector2 FRAME_SIZE = new Vector2(306, 306);

        public void Show(Sprite sprite, string text)
        {
            if (sprite == null)
            {
                Debug.LogError("Build failed : Argument 'sprite' is null");
                return;
            }

            descriptionText.text = text;
            itemIcon.sprite = sprite;
            if (itemIcon.sprite) UIHelper.FitImageToSize(itemIcon, FRAME_SIZE);
        }
    }
}
