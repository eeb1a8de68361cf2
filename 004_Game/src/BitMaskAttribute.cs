/*
 * A Unity property attribute that only carries the offsetBits flag, read back through Offset.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    private bool offset;

    public BitMaskAttribute(bool offsetBits = false)
    {
        this.offset = offsetBits;
    }

    public bool Offset { get { return this.offset; } }
}
