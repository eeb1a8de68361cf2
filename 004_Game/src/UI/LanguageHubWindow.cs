/*
 * Hub language window that may open on top of other windows. Its awake step adds nothing to the
 * base one.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization;

namespace UI
{
    public class LanguageHubWindow : SimpleWindow
    {
        public override bool CanOverlapOtherWindows
        {
            get
            {
                return true;
            }
        }
        protected override void DoAwake()
        {
            base.DoAwake();
        }
    }

}
