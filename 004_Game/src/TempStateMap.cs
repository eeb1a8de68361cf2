/*
 * Text-button map for choosing an instance and one of its battles. OnActivate turns the first
 * Text's parent into a template, clones one top-panel button per instance and fills the bottom
 * panel for the first instance. Every clone gets the nested Button component, which sends clicks
 * to the current state's ClickOn. ClickOn matches the clicked object against the return button,
 * goToInstance and goToBattle, in that order. Opening a battle starts it through the instances
 * system, subscribes a one-shot BattleStart and switches to the battle state.
 */
using UnityEngine;
using UnityEngine.UI;
using Elsarex.Framework;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class TempStateMap : StateAbstract
{
	private class Button : MonoBehaviour, IPointerClickHandler
	{
		#region IPointerClickHandler implementation
		void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
		{
			(StateManager.Current as TempStateMap).ClickOn(gameObject);
		}
		#endregion
	}

	/// <summary>
	/// Removes itself on its first event of any kind. Only on the battle state's Start event does
	/// it tell the new state to run a PvE battle.
	/// </summary>
	private class BattleStart : ISubscriber<StateChangeData, StateManager.State>, StateManager.ISubscriber
	{
		#region ISubscriber implementation

		void ISubscriber<StateChangeData, StateManager.State>.Event (StateChangeData eventData, StateManager.State eventId)
		{
			StateManager.UnSubscribe(this, StateManager.State.Battle);

			if (eventId != StateManager.State.Battle)
				return;

			if (eventData.Event != StateManager.StateEvent.Start)
				return;

			(StateManager.Current as StateBattle).StartBattle(Game.Battle.BattleController.Mode.PvE);
		}
		#endregion
	}

	[System.NonSerialized]
	private GameObject prefab;

	[SerializeField]
	private Transform topPanel;

	[SerializeField]
	private Transform bottomPanel;

	[SerializeField]
	private UnityEngine.UI.Button returnButton;

	private Local.Instance selected;

    private Dictionary<GameObject, Local.Instance> goToInstance = new Dictionary<GameObject, Local.Instance>();

	private Dictionary<GameObject, int> goToBattle = new Dictionary<GameObject, int>();


	public override void OnActivate ()
	{
		// The template is moved directly under this state so that the bottom-panel rebuilds below
		// do not destroy it.
		prefab = GetComponentInChildren<Text>().transform.parent.gameObject;
		prefab.transform.SetParent(transform, false);

		for (int i = 0, n = SingletonBehaviour<Local.InstancesSystem>.Instance.Count; i < n; i++)
		{
			var inst = SingletonBehaviour<Local.InstancesSystem>.Instance.GetByIndex(i);
			var instGo = Instantiate(prefab);
			instGo.transform.SetParent(topPanel, false);
            instGo.GetComponentInChildren<Text>().text = "Instance #" + inst.Id;
            // Green marks completed, white opened and grey locked.
            instGo.GetComponentInChildren<Image>().color = inst.IsCompleted ? Color.green : (inst.IsOpened ? Color.white : Color.gray);
			instGo.AddComponent<Button>();
			goToInstance.Add(instGo, inst);

            // The first instance in index order is the one shown on activation.
            if (i == 0)
                selected = inst;

            if (inst.IsOpened && !inst.IsCompleted)
                instGo.GetComponentInChildren<Text>().text += " (tap to select)";
		}

		prefab.SetActive(false);

		OpenInstance(selected);

		returnButton.gameObject.AddComponent<Button>();
	}
	
	public override void OnDeactivate ()
	{
		
	}

	public void ClickOn(GameObject go)
	{
		if (go == returnButton.gameObject)
		{
			StateManager.SetState(StateManager.State.Hub, false, 0f);
			return;
		}

		if (goToInstance.ContainsKey(go))
		{
			OpenInstance(goToInstance[go]);
			return;
		}

		if (goToBattle.ContainsKey(go))
		{
			OpenBattle(goToBattle[go]);
			return;
		}

		return;
	}

	private void OpenInstance(Local.Instance inst)
	{
		this.selected = inst;
		this.goToBattle.Clear();

        // Existing battle buttons are gathered before new ones are added, so only the old ones are
        // destroyed at the end.
        List<GameObject> shutDown = new List<GameObject>();
		foreach (Transform child in bottomPanel)
		{
			shutDown.Add(child.gameObject);
		}

		// The template is enabled only while cloning, so the clones start active.
		prefab.SetActive(true);
		for (int i = 0, n = selected.Count; i < n; i++)
		{
			var battle = selected.GetBattleInfo(i);
			// Null battle slots get no button, so the numbers shown can skip indices.
			if (battle == null)
                continue;

			var battleGo = Instantiate(prefab);
			battleGo.transform.SetParent(bottomPanel, false);
            battleGo.GetComponentInChildren<Text>().text = i.ToString()+ ": " + battle.Title;
			battleGo.GetComponentInChildren<Image>().color = battle.IsCompleted ? Color.green : (battle.IsOpened ? Color.white : Color.gray);
			battleGo.AddComponent<Button>();
			goToBattle.Add(battleGo, i);

			if (battle.IsOpened && !battle.IsCompleted)
				battleGo.GetComponentInChildren<Text>().text += " (tap to play)";
		}
		prefab.SetActive(false);

		foreach (var go in shutDown)
		{
			Destroy(go);
		}
	}

	private void OpenBattle(int index)
	{
		// Ignores indices past the instance's battle count and battles that are not opened.
		if (selected == null || selected.Count <= index || !selected.GetBattleInfo(index).IsOpened)
			return;

		SingletonBehaviour<Local.InstancesSystem>.Instance.Start(selected.GetBattleInfo(index));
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
