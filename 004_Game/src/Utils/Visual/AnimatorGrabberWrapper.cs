using System.Collections; using System.Collections.Generic; 
using UnityEngine;

namespace Utils.Visual
{
    /// <summary>
    /// Grabs all animations on the object with AnimatorUtilityGrabber and plays them
    /// </summary>
    public sealed class AnimatorGrabberWrapper : MonoBehaviour
    {
        //-----------------------------------------------------------------------------
        void Awake()
        {
            new AnimatorUtilityGrabber()
                .GrabAnimationsFromObject(gameObject)
                .PlayGrabbedAnimations(this);
        }
    }
}
