/*
 * A simple window that may always open over other windows.
 */
using Game.Common;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    public class About : SimpleWindow
    {
        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }
    }
}
