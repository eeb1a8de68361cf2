/*
 * FIFO pool: objects leave from the front of a linked list and return to the back. Newly created
 * objects also go through DropToPool, so they get the subclass's return hook before first use. An
 * empty pool creates one object per request.
 */
using System.Collections.Generic;

public abstract class PoolCollection<T>
{
    private LinkedList<T> pool = new LinkedList<T>();
    private T source;

    public virtual void Prepare(T sourceObject, int size, string poolName = "obj")
    {
        this.source = sourceObject;

        for (int i = 0; i < size; i++)
            this.AddObject();
    }

    public T GetFromPool()
    {
        if (this.pool.Count < 1)
            this.AddObject();

        T result = this.pool.First.Value;
        this.pool.RemoveFirst();
        this.PrepareObjectFromPool(result);

        return result;
    }

    public void DropToPool(T obj)
    {
        this.DropObjectToPool(obj);
        // There is no duplicate check, so an object dropped twice is handed out twice.
        this.pool.AddLast(obj);
    }

    private void AddObject()
    {
        this.DropToPool(this.CreatePoolableObject(this.source));
    }

    protected abstract T CreatePoolableObject(T sourceObject);
    protected abstract void PrepareObjectFromPool(T obj);
    protected abstract void DropObjectToPool(T obj);
}
