// Stand-in for Unity's UIBehaviour (UnityEngine.EventSystems): the MonoBehaviour base of UI components,
// with the overridable message methods (empty here) and IsActive/IsDestroyed.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }
}
