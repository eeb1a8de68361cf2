/*
 * Empty ScriptableObject type with no fields or methods of its own.
 */
using UnityEngine;

namespace Battle.Visual
{
    public class AbilityVisualsManager : ScriptableObject
    {
    }
}
