/*
 * Holds inspector-set curves for a jump and for X and Y scaling, plus a jump height and a speed
 * factor.
 */
using Game.Common;
using UnityEngine;

public class TreasuryChestAnimation : MonoBehaviour
{
    public AnimationCurve jumpAnimation;
    public AnimationCurve scaleAnimationX;
    public AnimationCurve scaleAnimationY;
    public float jumpHeight = 50f;
    public float animationSpeed = 1f;
}
