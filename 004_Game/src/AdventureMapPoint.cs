/*
 * Anchor inside a map template that records whether a battle marker has been bound to it.
 */
using UnityEngine;

public class AdventureMapPoint : MonoBehaviour
{
    public bool IsUsed { get; private set; }

    public void MarkAsUsed()
    {
        IsUsed = true;
    }
}
