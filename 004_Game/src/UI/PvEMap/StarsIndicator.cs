/*
 * Shows the first starsNumber star images and hides the rest; with five images and starsNumber 3,
 * indexes 0 to 2 stay visible.
 */
namespace UI.PvEMap
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class StarsIndicator : MonoBehaviour
    {
        [SerializeField]
        private List<Image> stars = new List<Image>();

        public void SetUp(int starsNumber)
        {
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].enabled = (i < starsNumber);
            }
        }
    }
}
