/*
 * On Awake, instantiates a particle prefab under a new child transform, pushes it back in depth,
 * gives it its own copy of the material with an optional shader and texture swap, and attaches
 * ParticleSystemMaterialAutoCleaner so that the copy is destroyed with it. Animators on the
 * instance receive the configured type.
 */
using UnityEngine;

using Elsarex.Framework;

public class ParticleSystemBuilder : MonoCached
{
    [SerializeField]
    private ParticleSystem sourceParticleSystemPrefab;
    [SerializeField]
    private Texture2D replacementTexture;
    [SerializeField]
    private string replacementShader;
    [SerializeField]
    private int particleSystemType = -2;

    private ParticleSystem particleSystem;
    private Transform transformCorrector;
    /// <summary>
    /// Shared by all builders. Each Awake places its effect at z = -10 - zOffset and then adds
    /// 0.25, so successive effects sit at -10, -10.25, -10.5 and so on. After 81 builders the
    /// offset reaches 20.25, exceeds 20 and returns to 0.
    /// </summary>
    private static float zOffset = 0;
    private const float Z_OFFSET_STEP = 0.25f;

    protected override void Awake()
    {
        base.Awake();
        particleSystem = Instantiate(sourceParticleSystemPrefab) as ParticleSystem;
        GameObject nullGO = new GameObject("null");
        transformCorrector = nullGO.transform;
        transformCorrector.parent = transform;
        transformCorrector.localScale = Vector3.one;
        transformCorrector.localPosition = Vector3.zero;
        transformCorrector.localRotation = Quaternion.identity;

        particleSystem.transform.parent = transformCorrector;
        Vector3 newPosition = transformCorrector.localPosition;
        newPosition.z = -10.0f - zOffset;
        transformCorrector.localPosition = newPosition;
        zOffset += Z_OFFSET_STEP;
        if (zOffset > 20.0f)
        {
            zOffset = 0f;
        }

        particleSystem.transform.localPosition = Vector3.zero;

        // Copying the material keeps shader and texture changes off the prefab's material and off
        // other instances.
        var material = new Material(particleSystem.GetComponent<Renderer>().sharedMaterial);
        if (!string.IsNullOrEmpty(replacementShader))
        {
            material.shader = Shader.Find(replacementShader);
        }
        if (replacementTexture != null)
        {
            material.mainTexture = replacementTexture;
        }
        particleSystem.GetComponent<Renderer>().sharedMaterial = material;
        // The cleaner is not marked as shared, so it destroys this copied material when the
        // instance is destroyed.
        particleSystem.gameObject.AddComponent<ParticleSystemMaterialAutoCleaner>();

        var animators = particleSystem.gameObject.GetComponents<Animator>();
        foreach (var animator in animators)
        {
            // -2 means no override. Any higher value is written to the psType parameter of every
            // Animator on the instance.
            if (particleSystemType > -2)
            {
                animator.SetInteger("psType", particleSystemType);
            }
        }
    }
}
