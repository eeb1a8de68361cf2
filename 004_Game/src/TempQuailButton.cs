/*
 * Awake shows or hides this button depending on whether the tutorial is complete. A click or a
 * battle back-button press gives up the current game through BattleController. On destroy it
 * unregisters from the battle state's back-button listeners.
 */
using Game.Battle;
using Local;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.EventSystems;


public class TempQuailButton : MonoCached, IPointerClickHandler, StateBattle.IBackButtonListener
{
    protected override void Awake()
    {
        base.Awake();
        // The assignment sets this behaviour's enabled flag and passes the same value on to
        // DisableUI.
        DisableUI.SetEnabled(gameObject, enabled = PlayerProgress.Instance.Tutorial.IsComplete);
    }

    void OnDestroy()
    {
        if (StateManager.Current is StateBattle)
        {
            (StateManager.Current as StateBattle).RemoveBackButtonListener(this);
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        BattleController.Instance.GiveUpCurrentGame();
    }

    void StateBattle.IBackButtonListener.Clicked()
    {
        BattleController.Instance.GiveUpCurrentGame();
    }
}
