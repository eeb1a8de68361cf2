/*
 * Requires a UI Text on its object, and its Awake method is empty.
 */
using UnityEngine;
using Localization;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public sealed class InfoRating : MonoBehaviour
{
    private void Awake()
    {
    }
}
