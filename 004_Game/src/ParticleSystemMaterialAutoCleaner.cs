/*
 * Destroys the particle renderer's material when this object is destroyed, unless the material was
 * marked as shared. DuplicateMaterial gives the renderer its own copy and clears the shared flag,
 * so that copy is the one destroyed later.
 */
using UnityEngine;

public class ParticleSystemMaterialAutoCleaner : MonoBehaviour
{
    /// <summary>
    /// Defaults to false, so the material is destroyed unless MarkAsShared(true) is called.
    /// </summary>
    private bool isShared;

    public void MarkAsShared(bool isShared)
    {
        this.isShared = isShared;
    }

    public void DuplicateMaterial()
    {
        var thisParticleSystem = GetComponent<ParticleSystem>();
        if (thisParticleSystem != null)
        {
            var renderer = thisParticleSystem.GetComponent<Renderer>();
            renderer.sharedMaterial = new Material(renderer.sharedMaterial);
        }
        isShared = false;
    }

    private void OnDestroy()
    {
        if (isShared == false)
        {
            var thisParticleSystem = GetComponent<ParticleSystem>();
            if (thisParticleSystem != null)
            {
                var renderer = thisParticleSystem.GetComponent<Renderer>();
                Destroy(renderer.sharedMaterial);
                renderer.sharedMaterial = null;
            }
        }
    }
}
