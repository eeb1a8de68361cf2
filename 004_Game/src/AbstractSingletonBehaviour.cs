using UnityEngine;


/// <summary>
/// An abstract singleton base class for Mono Behaviours
/// Derived classes need to pass themselves along to their parent
/// Create a GameObject for instance
/// </summary>
/// <typeparam name="TypeBase">The type of the class overridding this class e.g. LabyrinthGame <b>must inherit</b> from AbstractSingletonBehaviour<LabyrinthGame,LabyrinthGame></typeparam>
/// <typeparam name="TypeImpl">The type of the class overridding this class e.g. LabyrinthGame</typeparam>
public abstract class AbstractSingletonBehaviour<TypeBase, TypeImpl> : MonoBehaviour
    where TypeBase : MonoBehaviour
    where TypeImpl : TypeBase
{
    static TypeBase instance;

    /// <summary>
    /// Public accessor for instance
    /// </summary>
    public static TypeBase Instance {
        get {
            if (instance == null) {
                if (instancesCount > 0) {
                    Debug.LogErrorF("Cannot create second AbstractSingletonBehaviour with types: base = {0} impl = {1}", typeof(TypeBase), typeof(TypeImpl));
                } else {
                    instance = new GameObject().AddComponent<TypeImpl>();
                    AbstractSingletonBehaviour<TypeBase, TypeImpl> singleton = instance as AbstractSingletonBehaviour<TypeBase, TypeImpl>;
                    if (singleton != null) {
                        instance.gameObject.name = singleton.SingletonName;
                        if (!singleton.CanDestroyOnSceneReloading) {
                            DontDestroyOnLoad(instance.gameObject);
                            instancesCount++;
                        }
                    }
                    else {
                        Debug.LogErrorF("Cannot create AbstractSingletonBehaviour with types: base = {0} impl = {1}", typeof(TypeBase), typeof(TypeImpl));
                    }
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Pass the name up the chain when implementing
    /// </summary>
    public virtual string SingletonName {
        get { return this.GetType().Name; }
    }
    public virtual bool CanDestroyOnSceneReloading {
        get { return false; }
    }

    protected virtual void Awake() { }

	protected virtual void Start() { }

    protected virtual void OnDestroy() { }

    protected virtual void OnApplicationPause(bool pause) { }

    static int instancesCount = 0;
}
