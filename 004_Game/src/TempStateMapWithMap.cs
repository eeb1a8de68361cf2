/*
 * Map-based PvE state that shows the instance passed earlier through SetCurrentInstance.
 * OnActivate instantiates the map prefab under this state and builds the selected instance's map
 * with the zoom curve. If no instance was set or no instance map is returned, it logs an error and
 * goes back to the hub after one second. Closing the map also goes back to the hub and clears the
 * stored instance. ClickOn starts an opened battle with a one-shot BattleStart subscription that
 * launches PvE once the battle state starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elsarex.Framework;

public class TempStateMapWithMap : StateAbstract
{
    [System.NonSerialized]
    private UI.PvEMap.PvEMapRegion map;
    [SerializeField]
    private UI.PvEMap.PvEMapRegion mapPrefab;
    [SerializeField]
    private AnimationCurve mapZoomCurve;

    private class BattleStart : ISubscriber<StateChangeData, StateManager.State>, StateManager.ISubscriber
    {
		#region ISubscriber implementation

        void ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId)
        {
            // Unsubscribes on its first event of any kind, then acts only on the battle state's
            // Start event.
            StateManager.UnSubscribe(this, StateManager.State.Battle);

            if (eventId != StateManager.State.Battle)
                return;

            if (eventData.Event != StateManager.StateEvent.Start)
                return;

            (StateManager.Current as StateBattle).StartBattle(Game.Battle.BattleController.Mode.PvE);
        }
        #endregion
    }

    /// <summary>
    /// Static so it can be set before this state is activated. ShowNextState resets it, so each
    /// activation needs a fresh SetCurrentInstance call.
    /// </summary>
    private static Local.Instance currentInstance;

    public static void SetCurrentInstance(Local.Instance instance)
    {
        currentInstance = instance;
    }

    public override void OnActivate()
    {
        OpenInstance();
    }

    public override void OnDeactivate()
    {

    }

    public void ClickOn(int battleIndex)
    {
        OpenBattle(battleIndex);
    }

    private void OpenInstance()
    {
        if (currentInstance == null)
        {
            Debug.LogError("TempStateMapWithMap: возможно, метод SetCurrentInstance не вызван!");
            StartCoroutine(CloseRoutine());
            return;
        }

        map = Instantiate<UI.PvEMap.PvEMapRegion>(mapPrefab);
        map.transform.SetParent(transform, false);
        map.Closed += OnMapClosed;
        var instanceMap = map.SelectInstanceMap(currentInstance.Id, currentInstance.Title);
        if (!instanceMap)
        {
            Debug.LogError("TempStateMapWithMap: failed to create instance map");
            StartCoroutine(CloseRoutine());
            return;
        }

        instanceMap.DelayedBuild(currentInstance, mapZoomCurve);
    }

    private void OnMapClosed()
    {
        ShowNextState();
    }

    private IEnumerator CloseRoutine()
    {
        yield return new WaitForSeconds(1f);

        ShowNextState();
    }

    private static void ShowNextState()
    {
        currentInstance = null;
        StateManager.SetState(StateManager.State.Hub, true);
    }

    private void OpenBattle(int index)
    {
        // Out-of-range battles and battles that are not opened are ignored.
        if (currentInstance == null || currentInstance.Count <= index || !currentInstance.GetBattleInfo(index).IsOpened)
            return;

        SingletonBehaviour<Local.InstancesSystem>.Instance.Start(currentInstance.GetBattleInfo(index));
        StateManager.Subscribe(new BattleStart(), StateManager.State.Battle);
        StateManager.SetState(StateManager.State.Battle, false, 0f);
    }


    public override void BackButtonClicked()
    {
    }

    public override bool IsCanShowUpdateAlert
    {
        get { return true; }
    }
}
