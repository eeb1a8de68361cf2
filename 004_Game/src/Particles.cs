/*
 * Holds per-particle state that ParticleGenerator writes and reads directly. Size becomes a
 * uniform scale on the sibling sprite component, which is fetched in Awake.
 */
using UnityEngine;
using Elsarex.Framework;

//компонент какой то летающей фигни))
public class Particles : MonoCached
{
    [HideInInspector]
    public float life;
    [HideInInspector]
    public int idGroup;

    private CompoundSpriteAdvanced sprite;

    [HideInInspector]
    public Vector2 speed = Vector2.zero;
    [HideInInspector]
    public float initSize = 1;

    public float Size
    {
        set
        {
            sprite.Scale = Vector2.one * value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        sprite = GetComponent<CompoundSpriteAdvanced>();
    }
}
