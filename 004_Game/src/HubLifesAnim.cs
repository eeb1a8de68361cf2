/*
 * Post-battle variant of the lives display. After a loss it shows the current lives next to that
 * count plus one, capped at MaxLifes, and reports a change only when the two texts differ. After a
 * win it behaves like HubLifes.
 */
using Game;
using Local;
using UI.BattleReward;
using UnityEngine;
using PlayerProgress = Local.PlayerProgress;

public class HubLifesAnim : HubLifes {
    protected override bool ChangeLifesText() {
        
        if (!BattleRewardScreen.IsLastBattleWin) {
            
            lifes[0].text = PlayerProgress.Instance.Lifes.ToString();
            lifes[1].text = Mathf.Clamp(PlayerProgress.Instance.Lifes + 1, 0, SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.MaxLifes).ToString();

            lastLifes = 5;
            
            RefreshLifesText();

            return lifes[0].text != lifes[1].text;
        }
        
        return base.ChangeLifesText();
    }
}
