/*
 * Battle settings window that draws on the overlay canvas, shows the build number when it starts,
 * and closes itself once the battle session reports that it is over.
 */
using Game.Common;
using UnityEngine;

namespace UI
{
    public class SettingBattleWindow : SimpleWindow
    {
        [SerializeField]
        private UnityEngine.UI.Text versionText;

        public override bool IsOverlayCanvas
        {
            get
            {
                return true;
            }
        }
        public override void Close()
        {
            base.Close();
            Change(false);
        }
        protected void Start()
        {
            Change(true);
            this.versionText.text = "Build: " + Constants.BUILD_CONFIG.ClientVersionFull;
        }
        void Update()
        {
            if (SingletonBehaviour<Game.Battle.Session>.Instance.IsOver) {
                Close();
                // Disabling the component stops Update, so Close runs only once after the session
                // ends.
                enabled = false;
            }
        }
        protected void Change(bool settings)
        {
        }

    }

}
