/*
 * Creates a LifeBar from the assigned prefab under this object in Awake, and sets it up for the
 * configured player type when the battle starts.
 */
using Game.Common;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace Game.Battle.Visual
{
    public class LifeBarBuilder : MonoCached
    {
        [SerializeField]
        private Session.PlayerType player;

        [SerializeField]
        private LifeBar lifeBar;

        public LifeBar LifeBar => this.lifeBar;


        protected override void Awake()
        {
            base.Awake();

            // The field is replaced by the clone, so LifeBar returns the instance rather than the
            // prefab.
            lifeBar = Instantiate(lifeBar);
            lifeBar.GetComponent<RectTransform>().SetParent(this.transform);
            lifeBar.transform.localScale = Vector3.one;
            lifeBar.transform.localPosition = Vector3.zero;

            BattleController.OnBattleStart += BattleController_OnBattleStart;
        }

        private void BattleController_OnBattleStart()
        {
            // Unsubscribes first so setup runs only once. The null check skips setup if the
            // builder was destroyed.
            BattleController.OnBattleStart -= BattleController_OnBattleStart;
            if (this == null) return;
            lifeBar.Setup(player);
        }
    }
}
