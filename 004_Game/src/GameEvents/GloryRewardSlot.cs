/*
 * Shows one glory value in a reward slot, with a check mark and a gray avatar when the slot is
 * checked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameEvents
{
    public class GloryRewardSlot : MonoBehaviour
    {
        [SerializeField] private Text gloryText;
        [SerializeField] private Image avatarImage;
        [SerializeField] private GameObject checkMark;

        public virtual void Build(int gloryValue, bool isChecked)
        {
            // Zero or negative values show as three dashes, e.g. 0 gives "---" and 50 gives "50".
            var s = gloryValue > 0 ? gloryValue.ToString() : "---";
            gloryText.text = s;
            if (checkMark != null)
            {
                checkMark.SetActive(isChecked);
                // Graying the avatar depends on the check mark being assigned, not only on
                // isChecked.
                if (isChecked && avatarImage != null)
                {
                    avatarImage.color = Color.gray;
                }
            }
        }
    }
}
