/*
 * Toggles overrideSorting on this object's Canvas whenever TutorialPvE raises OnShowOrHide, using
 * the Enable flag of the event arguments.
 */
using UnityEngine;
using System;
using UnityEngine.Events;


public class RaycasterSwitch : MonoBehaviour
{
    private void Awake()
    {
        // Removing first keeps the handler from being attached twice.
        TutorialPvE.OnShowOrHide -= RaycastEnable;
        TutorialPvE.OnShowOrHide += RaycastEnable;
    }
    private void OnDestroy()
    {
        TutorialPvE.OnShowOrHide -= RaycastEnable;
    }
    private void RaycastEnable(object sender, EventArgs e)
    {
        if (this == null) return;

        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null) {
            
            canvas.overrideSorting = ((e as TutorialPvE.MyEventArgs).Enable);
        }
    }
}
