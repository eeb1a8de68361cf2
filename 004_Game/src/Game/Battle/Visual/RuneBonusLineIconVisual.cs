/*
 * On the activation effect of a line bonus rune: the part of the effect that RuneBonusVisual turns
 * along the rune's axis.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class RuneBonusLineIconVisual : MonoBehaviour
    {
        [SerializeField]
        private Transform iconRoot;

        public Transform IconRoot
        {
            get { return iconRoot; }
        }
    }
}
