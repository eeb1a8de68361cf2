/*
 * A pool item kept in one pool per key (Key): Acquire puts it back into the pool of its key. The pool
 * events Deactivated and Activated reach the item as RETURN_TO_POOL and AfterRelease, and AfterAcquire.
 */
using System.Collections.Generic;
using Elsarex.Framework;

public abstract class PoolItemDictionary<TKey, TSelf> : PoolItem where TSelf : PoolItemDictionary<TKey, TSelf>
{
    public enum PoolEvent
    {
        AfterAcquire,
        AfterRelease,
        RETURN_TO_POOL
    }

    private static readonly Dictionary<TKey, PoolManager.PoolContainer<TSelf>> pools = new Dictionary<TKey, PoolManager.PoolContainer<TSelf>>();

    public abstract TKey Key { get; protected set; }

    protected abstract void PoolEventInternal(PoolEvent poolEvent);

    public override void Acquire()
    {
        Pool.Acquire(this);
    }

    protected override void SetPrefabInternal()
    {
        Pool.SetPrefab(this);
    }

    protected sealed override void PoolEventInternal(Elsarex.Framework.PoolEvent poolEvent)
    {
        switch (poolEvent)
        {
            case Elsarex.Framework.PoolEvent.Deactivated:
                PoolEventInternal(PoolEvent.RETURN_TO_POOL);
                PoolEventInternal(PoolEvent.AfterRelease);
                break;
            case Elsarex.Framework.PoolEvent.Activated:
                PoolEventInternal(PoolEvent.AfterAcquire);
                break;
        }
    }

    private PoolManager.PoolContainer<TSelf> Pool
    {
        get
        {
            PoolManager.PoolContainer<TSelf> pool;
            if (!pools.TryGetValue(Key, out pool))
            {
                pool = new PoolManager.PoolContainer<TSelf>();
                pools.Add(Key, pool);
            }
            return pool;
        }
    }
}
