/*
 * Sets the inherited destroyOnAwake flag before the base Awake runs.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
    public class LifeBarEffect : DestroyAfterDelay
    {
        protected override void Awake()
        {
            destroyOnAwake = true;
            base.Awake();
        }
    }
}
