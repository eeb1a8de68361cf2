/*
 * Defines five pool event values and an interface method that receives one.
 */
namespace Elsarex.Framework{
    public enum PoolEvent
    {
        Init,
        InitComplete,
        PoolReady,
        Activated,
        Deactivated
    }

    public interface IPoolItem
    {
        void IPoolEvent(PoolEvent poolEvent);
    }
}
