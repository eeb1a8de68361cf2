/*
 * Declares prefab event kinds, an interface that receives them, and an interface that returns a
 * path string.
 */
namespace Elsarex.Framework{
    public enum PrefabStaticEventType
    {
        None,
        Init,
        Clear,
    }

    public interface IPrefabStatic
    {
        void PrefabStaticEvent(PrefabStaticEventType prefabStaticEvent);
    }

    public interface IPrefabStaticPath
    {
        string GetPath();
    }
}
