/*
 * Holds a slot index that other code can read from the object.
 */
using UnityEngine;

public class SlotIdentifier : MonoBehaviour
{
    public int SlotIndex;
}
