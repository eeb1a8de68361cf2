/*
 * Destroys its own GameObject after a delay, optionally moving child particle systems out first so
 * they outlive it. DestroySelf destroys at once when the delay is 0 or less, and otherwise arms a
 * timer that LateUpdate advances; Awake calls it when destroyOnAwake is set, and Reset disarms it.
 */
using UnityEngine;

/// <summary>
/// Будет автоматически уничтожать себя через определённое время
/// </summary>

public class DestroyAfterDelay : MonoBehaviour
{
    [SerializeField] protected bool destroyOnAwake = false;
    [SerializeField] protected float delayBeforeDestroy = 1f;
    [SerializeField] protected bool detachParticles = false;
    protected float destroyTime = 0f;
    protected bool needDestroy = false;

    public void DestroySelf()
    {
        if (delayBeforeDestroy <= 0)
        {
            DetachParticles();
            Destroy(gameObject);
        }
        else
        {
            // Calling DestroySelf again restarts the countdown from zero.
            destroyTime = 0;
            needDestroy = true;
        }
    }

    /// <summary>
    /// The name also matches Unity's editor Reset message.
    /// </summary>
    public void Reset()
    {
        needDestroy = false;
        destroyTime = 0;
    }

    protected virtual void Awake()
    {
        if (destroyOnAwake)
        {
            DestroySelf();
        }
    }

    protected virtual void LateUpdate()
    {
        if (needDestroy)
        {
            // Uses scaled Time.deltaTime, so the countdown stops while Time.timeScale is 0.
            if ((destroyTime += Time.deltaTime) >= delayBeforeDestroy)
            {
                DetachParticles();
                Destroy(gameObject);
            }
        }
    }

    private void DetachParticles()
    {
        if (!detachParticles)
            return;

        DetachParticles(transform, transform.parent);
    }

    public static void DetachParticles(Transform transform, Transform parent)
    {
        // A child with a ParticleSystem is reparented with its world pose kept, and every system
        // under it is stopped; its subtree is not searched further. Children without one are
        // searched recursively.
        foreach (Transform child in transform)
        {
            ParticleSystem particle = child.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                child.SetParent(parent, true);

                if (child.gameObject.GetComponent<ParticleSystemAutoDestroy>() == null)
                    child.gameObject.AddComponent<ParticleSystemAutoDestroy>();

                ParticleSystem[] inChildren = child.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem childParticle in inChildren)
                {
                    childParticle.Stop();
                }
            }
            else
            {
                DetachParticles(child, parent);
            }
        }
    }
}
