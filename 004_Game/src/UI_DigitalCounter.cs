/*
 * Shows a non-negative integer as digit meshes. Each CompoundSprite gets one digit, with
 * sprites[0] holding the units. With four sprites, 407 shows as 0, 4, 0, 7 from the highest sprite
 * down, and digits beyond the sprite count are dropped.
 */
using Elsarex.Framework;
using UnityEngine;

public abstract class UI_DigitalCounter : MonoCached
{
    [SerializeField]
    protected Mesh[] digitMeshes;
    [SerializeField]
    protected CompoundSprite[] sprites;

    /// <summary>
    /// Starting at -1 makes the first call with any non-negative value draw its digits.
    /// </summary>
    protected int lastValue = -1;

    protected void ChangeValue(int newValue)
    {
        if (newValue == lastValue) return;

        lastValue = newValue;

        int val = newValue%10;

        int valueLeft = newValue/10;

        ChangeMesh(sprites[0], digitMeshes[val]);

        for (int i = 1; i < sprites.Length; i++)
        {
            val = valueLeft%10;

            valueLeft /= 10;

            ChangeMesh(sprites[i], digitMeshes[val]);
        }
    }

    protected void ChangeMesh(CompoundSprite sprite, Mesh newMesh)
    {
        // Rebuilds only when the digit actually changes.
        if (sprite.Meshes[0] != newMesh)
        {
            sprite.Meshes[0] = newMesh;
            sprite.Rebuild();
        }
    }
}
