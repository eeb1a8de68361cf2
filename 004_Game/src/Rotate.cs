/*
 * Spins about local z at speed radians per unscaled second, so pausing doesn't stop it.
 */
using Elsarex.Framework;
using UnityEngine;

public sealed class Rotate : MonoCached
{
    [SerializeField]
    private float speed = -1.0f;

    private void Update()
    {
        this.selfTransform.Rotate(0.0f, 0.0f, this.speed * Time.unscaledDeltaTime * Mathf.Rad2Deg);
    }
}
