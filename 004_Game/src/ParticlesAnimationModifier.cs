/*
 * Mirrors the start settings of the ParticleSystem on the same object into serialized fields and
 * writes them back every frame, so that changing those fields changes the emitter. Because of
 * ExecuteInEditMode this also runs in the editor. Awake first copies the system's current values
 * into the fields, so the component begins by reproducing the system unchanged. Without a
 * ParticleSystem the component turns itself off.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ParticlesAnimationModifier : MonoBehaviour
{
    [SerializeField]
    private float startLifetime = 5.0f;
    [SerializeField]
    private float startSpeed = 5.0f;
    [SerializeField]
    private float startSize = 1.0f;
    [SerializeField]
    private float startDelay;
    [SerializeField]
    private float gravityModifier;
    [SerializeField]
    private float startRotation;
    [SerializeField]
    [Tooltip("Нужно продублировать значение из системы частиц, т.к. из кода нельзя узнать используется ли 3D Start Rotation")]
    private bool use3DStartRotation;
    /// <summary>
    /// Written to the system only while use3DStartRotation is set.
    /// </summary>
    [SerializeField]
    private Vector3 startRotation3D;
    [SerializeField]
    private Color startColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    [NonSerialized]
    private ParticleSystem controlledSystem;

    /// <summary>
    /// Awake overwrites any values saved on this component with the system's own values.
    /// </summary>
    private void Awake()
    {
        SetInitialValues();
    }

    private void SetInitialValues()
    {
        controlledSystem = GetComponent<ParticleSystem>();
        if (controlledSystem != null)
        {
            startDelay = controlledSystem.startDelay;
            startLifetime = controlledSystem.startLifetime;
            startSpeed = controlledSystem.startSpeed;
            startSize = controlledSystem.startSize;
            gravityModifier = controlledSystem.gravityModifier;
            startRotation = controlledSystem.startRotation;
            startRotation3D = controlledSystem.startRotation3D;
            startColor = controlledSystem.startColor;
        }
        else
        {
            // Without a system, Update never runs, so the fields are inert.
            enabled = false;
        }
    }

    void Update()
    {
        if (controlledSystem != null)
        {
            // Each value is compared before it is assigned, so unchanged settings are not written
            // again every frame.
            if (controlledSystem.startDelay != startDelay)
            {
                controlledSystem.startDelay = startDelay;
            }
            if (controlledSystem.startLifetime != startLifetime)
            {
                controlledSystem.startLifetime = startLifetime;
            }
            if (controlledSystem.startSpeed != startSpeed)
            {
                controlledSystem.startSpeed = startSpeed;
            }
            if (controlledSystem.startSize != startSize)
            {
                controlledSystem.startSize = startSize;
            }
            if (controlledSystem.gravityModifier != gravityModifier)
            {
                controlledSystem.gravityModifier = gravityModifier;
            }
            if (controlledSystem.startRotation != startRotation)
            {
                controlledSystem.startRotation = startRotation;
            }
            // When the flag is off, the scalar startRotation is still written back, and
            // startRotation3D is left alone.
            if (use3DStartRotation == true &&
                controlledSystem.startRotation3D != startRotation3D)
            {
                controlledSystem.startRotation3D = startRotation3D;
            }
            if (controlledSystem.startColor != startColor)
            {
                controlledSystem.startColor = startColor;
            }
        }
    }
}
