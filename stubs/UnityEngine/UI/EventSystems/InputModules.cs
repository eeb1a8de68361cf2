// Stand-in for Unity's input modules (UnityEngine.EventSystems): BaseInputModule and StandaloneInputModule.
// This machine has no pointer or keyboard, so processing finds no input.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        public override void Process() { }
    }
}
