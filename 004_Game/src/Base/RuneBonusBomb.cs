/*
 * Exposes a single configurable radius for the bonus bomb rune, defaulting to 1.
 */
using Match3;
using UnityEngine;

namespace Base
{
    public class RuneBonusBomb : SingletonBehaviour<RuneBonusBomb>
    {
        private int radius = 1;

        public int Radius
        {
            get { return radius; }
        }
    }
}
