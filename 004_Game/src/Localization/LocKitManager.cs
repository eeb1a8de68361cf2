/*
 * Declares a component with no fields or behaviour.
 */
using UnityEngine;

namespace Localization
{
    public sealed class LocKitManager : MonoBehaviour
	{
	}
}
