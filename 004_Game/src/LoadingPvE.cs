/*
 * The PvE loading screen StateLoadingPvE shows before a battle and after it: the player's squad
 * against the battle's enemies (winners on top after the battle). Like LoadingEventPvP, it waits
 * until LoadingComplete hands it the action to run, then runs it on a tap or the back key.
 */
using System;
using Local;
using UI.BattleLoading;
using UnityEngine;

public class LoadingPvE : MonoBehaviour
{
    [SerializeField]
    private HeroesAvatars avatars;

    private Action onClose;

    public void LoadingComplete(Action onClose)
    {
        if (this == null)
        {
            return;
        }
        this.onClose = onClose;
        enabled = true;
    }

    private void Awake()
    {
        BattleInfo battleInfo = StateAdventure.LastBattleInfo;
        if (avatars != null && battleInfo != null && PlayerProgress.Instance != null)
        {
            HeroAvatar.HeroState state = HeroAvatar.HeroState.Prepare;
            if (StateManager.CurrentState == StateManager.State.WinPvE)
                state = HeroAvatar.HeroState.Winner;
            else if (StateManager.CurrentState == StateManager.State.LosePvE)
                state = HeroAvatar.HeroState.Beaten;

            avatars.Build(PlayerProgress.Instance.Squad.Heroes, battleInfo.Player.Heroes, state);
        }
        enabled = false;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0)
            || (Input.GetKeyDown(KeyCode.Escape) && TutorialBase.IsTutorialPartiallyCompleted()))
        {
            var temp = onClose;
            onClose = null;
            if (temp != null)
            {
                temp();
            }
        }
    }
}
