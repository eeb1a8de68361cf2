/*
 * Map decoration that records whether it has been taken into use.
 */
using UnityEngine;

public class AdventureMapProp : MonoBehaviour
{
    public bool IsUsed { get; private set; }

    public void MarkAsUsed()
    {
        IsUsed = true;
    }
}
