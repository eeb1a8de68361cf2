/*
 * Binds a View subclass to the static Viewport<T> of its own type, forwarding viewport destruction
 * and single or all-hit raycasts at a view position to it.
 */
using UnityEngine;
using Elsarex.Framework.Input;

namespace Elsarex.Framework
{
    public class ViewGeneric<T> : View where T : ViewGeneric<T>, new()
    {
        protected override void DestroyViewport()
        {
            Viewport<T>.Destroy();
        }

        protected override RaycastHit Raycast(UnityEngine.Vector2 viewPos)
        {
            return Viewport<T>.Raycast(viewPos);
        }

        protected override RaycastHit[] RaycastAll(UnityEngine.Vector2 viewPos)
        {
            return Viewport<T>.RaycastAll(viewPos);
        }
    }
}
