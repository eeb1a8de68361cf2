// Stand-in for Unity's BaseRaycaster (UnityEngine.EventSystems): the abstract base of raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }
    }
}
