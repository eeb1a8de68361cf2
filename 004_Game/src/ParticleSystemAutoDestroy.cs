/*
 * Destroys its GameObject once its ParticleSystem and all child systems are no longer alive.
 * Without a ParticleSystem it does nothing.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    private ParticleSystem particleSystem;

    private void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (particleSystem != null)
        {
            if (!particleSystem.IsAlive(true))
            {
                Destroy(gameObject);
            }
        }
    }
}
