/*
 * Defines five lifecycle event values and an interface method that receives one per call.
 */
namespace Elsarex.Framework{
    public enum MonoEvent
    {
        Start,
        Update,
        LateUpdate,
        FixedUpdate,
        Destroy
    }

    public interface IMonoProxyListener
    {
        void ProxyEvent(MonoEvent monoEvent);
    }
}
