/*
 * Effect that sets the inherited destroyOnAwake flag to true before running the base Awake.
 */
namespace Battle.Visual
{
    public class LifeBarEffect : DestroyAfterDelay
    {
        protected override void Awake()
        {
            this.destroyOnAwake = true;
            base.Awake();
        }
    }
}
