/*
 * Pools Transform clones: pooled clones wait inactive under a root GameObject, and handed-out
 * clones are activated and moved to the scene root with their world pose kept.
 */
using UnityEngine;

public class PoolCollectionTransform : PoolCollection<Transform>
{
    private GameObject poolRoot;
    private Transform poolRootTransform;

    public override void Prepare(Transform sourceObject, int size, string poolName = "obj")
    {
        // The root must exist before base.Prepare, because its fill calls DropObjectToPool, which
        // parents each clone here.
        this.poolRoot = new GameObject("PoolCollection_" + poolName);
        this.poolRootTransform = this.poolRoot.transform;
        base.Prepare(sourceObject, size, poolName);
    }

    protected override Transform CreatePoolableObject(Transform sourceObject)
    {
        return UnityEngine.Object.Instantiate(sourceObject);
    }

    protected override void PrepareObjectFromPool(Transform obj)
    {
        obj.SetParent(null);
        obj.gameObject.SetActive(true);
    }

    protected override void DropObjectToPool(Transform obj)
    {
        obj.gameObject.SetActive(false);
        obj.SetParent(this.poolRootTransform, worldPositionStays: false);
    }
}
