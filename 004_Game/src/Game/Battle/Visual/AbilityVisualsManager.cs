/*
 * An empty ScriptableObject type whose explicit constructor takes no arguments and does nothing.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class AbilityVisualsManager : ScriptableObject
    {
        public AbilityVisualsManager()
        {
        }
    }
}
