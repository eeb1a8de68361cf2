/*
 * Builds the hub's vertical list of navigation buttons and sends each click to a state change, a
 * battle, the store or an event window. Awake creates one button per fixed type and one
 * placeholder button per pseudo event, and wires each of them to HubButtonClicked. When the state
 * manager reports that the Hub state has finished starting, the screen subscribes to the events
 * controller. The controller's new-event and removed-event notifications then add, fill in or
 * destroy event buttons, and hide or show the regular PvP button. After each list change,
 * UpdateHubAppearance turns scrolling on only when the list is longer than the default count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using ISubscriber = Elsarex.Framework.ISubscriber<StateChangeData, StateManager.State>;
using Game.Battle;
using EventType = Game.Settings.EventType;
using Game.Common;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class HubScreen : MonoBehaviour, StateManager.ISubscriber, ISubscriber
{
    /// <summary>
    /// Scrolling threshold: with eight or more HubButton children the scroll rect is enabled, and
    /// with seven or fewer it stays off.
    /// </summary>
    private const int DEFAULT_HUB_BUTTONS_COUNT = 7;

	/// <summary>
	/// Event id carried by placeholder buttons; UpdateEventButtonState looks for a button with this
	/// id and a matching event type and reuses it for a real event.
	/// </summary>
	public const int PSEUDO_EVENT_ID = -1;

    [SerializeField] private HubButton  hubButtonPrefab;
    [SerializeField] private UnityEngine.UI.VerticalLayoutGroup buttonsGroup;
    [SerializeField] private WinstrickController winstrickController;
    [SerializeField] private UnityEngine.UI.ScrollRect scrollRect;

	/// <summary>
	/// Kept so that an event button of type PvP can hide the regular PvP button, and so that
	/// removing that event button can show it again.
	/// </summary>
	private HubButton pvpButtonRef;

    /// <summary>
    /// Buttons are created in this order in Awake. Treasury is handled in HubButtonClicked but is
    /// not in this list.
    /// </summary>
    private HubButton.ButtonType[] availableButtons = new[]
    {
        HubButton.ButtonType.Heroes,
        HubButton.ButtonType.Inventory,
        HubButton.ButtonType.Portal,
        HubButton.ButtonType.Adventure,
        HubButton.ButtonType.Bank,

		HubButton.ButtonType.PvP
    };

	/// <summary>
	/// Each entry becomes a placeholder button in Awake. Placeholders are not added to either
	/// dictionary, so later code finds them only by scanning the children.
	/// </summary>
	private GameEvent.EventHubButtonInfo[] pseudoEvents = new GameEvent.EventHubButtonInfo[]
	{
		new GameEvent.EventHubButtonInfo(PSEUDO_EVENT_ID, EventType.BigBoss, "BigBossButton")
	};

	/// <summary>
	/// Filled once in Awake and keyed by type; Dictionary.Add would throw if availableButtons held
	/// the same type twice.
	/// </summary>
	private Dictionary<HubButton.ButtonType, HubButton> buttons = new Dictionary<HubButton.ButtonType, HubButton>();
	/// <summary>
	/// Event buttons keyed by event id. RemoveEventButton destroys only buttons found here, so a
	/// placeholder filled through SetUpForEvent is not tracked in this map.
	/// </summary>
	private Dictionary<int, HubButton> eventButtons = new Dictionary<int, HubButton>();

    /// <summary>
    /// Scans the live children rather than the dictionary, so event and placeholder buttons are
    /// found too. Returns the first match, or null when no button has this type.
    /// </summary>
    public HubButton GetButton(HubButton.ButtonType type)
    {
        var buttons = buttonsGroup.GetComponentsInChildren<HubButton>();
        return buttons.Where(b => b.Type == type).FirstOrDefault();
    }

	private HubButton CreateButton()
	{
		var btn = Instantiate(hubButtonPrefab);
		// Passing false keeps the prefab's local transform so that the layout group can position
		// the new child.
		btn.transform.SetParent(buttonsGroup.transform, false);
		btn.OnClick += HubButtonClicked;
		return btn;
	}

    private void Awake()
    {
		foreach (var type in availableButtons)
		{
			var btn = CreateButton();
			btn.Setup(type);
			buttons.Add(type, btn);
			if (type == HubButton.ButtonType.PvP)
			{
				pvpButtonRef = btn;
			}
		}

		foreach (var pseudoEvent in pseudoEvents)
		{
			var btn = CreateButton();
			btn.SetUpForPseudoEvent(pseudoEvent);
		}

		// Copies the configured maximum lives into the player's lives timer limit every time the
		// hub wakes.
		Local.PlayerProgress.Instance.LifesTimerLimit = SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.MaxLifes;
    }

    void OnEnable()
    {
        StateManager.Subscribe(this, StateManager.State.All);
    }

    void OnDisable()
    {
        StateManager.UnSubscribe(this, StateManager.State.All);
    }

    void OnDestroy()
    {
        // The events controller may already be gone during teardown, so the handlers are removed
        // only when it still exists.
        var events = GameEvent.EventsController.Instance;
        if (events == null)
            return;
        events.NewGameEvent -= UpdateEventButtonState;
        events.RemoveGameEvent -= RemoveEventButton;
    }

    private IEnumerator Start()
	{
		// Ends at once when event buttons cannot be shown yet. Otherwise it waits one frame at a
		// time until no state switch is running and no tutorial is showing.
		if (!GameEvent.EventsController.CanShowEventsButtonsNow)
		{
			yield break;
		}

        while(StateManager.IsSwitching || StateManager.Current.IsShowingTutorial)
            yield return null;
    }


	/// <summary>
	/// UniqueSku events never get a button. A placeholder with the same event type is filled first;
	/// otherwise a new button is added only if no button already carries this event id. For
	/// example, a second notification for id 12 finds the existing button and changes nothing.
	/// </summary>
	private void UpdateEventButtonState(GameEvent.EventHubButtonInfo buttonInfo)
	{
		if (buttonsGroup == null || buttonInfo.EventType == EventType.UniqueSku)
        {
			return;
        }

		var buttons = buttonsGroup.GetComponentsInChildren<HubButton>();
		bool alreadyExists = buttons.Any(b => b.EventInfo != null && b.EventInfo.EventId == buttonInfo.EventId);

		var btnToSetup = buttons.Where(b => b.EventInfo != null && b.EventInfo.EventId == PSEUDO_EVENT_ID && b.EventInfo.EventType == buttonInfo.EventType).FirstOrDefault();
		if (btnToSetup != null)
		{
			btnToSetup.SetUpForEvent(buttonInfo);
			UpdateHubAppearance();
		}
		else if (!alreadyExists)
		{
			AddEventButton(buttonInfo, GameEvent.EventsController.CanShowEventsButtonsNow);
			UpdateHubAppearance();
		}
	}

    /// <summary>
    /// Ids that are not in eventButtons are ignored. The Unity null check on eventBtn covers a
    /// button that has already been destroyed, and the layout is refreshed after the entry is
    /// removed.
    /// </summary>
    private void RemoveEventButton(int eventId)
	{
		HubButton eventBtn = null;
		if (eventButtons.TryGetValue(eventId, out eventBtn))
		{
			eventButtons.Remove(eventId);
            if (eventBtn != null)
            {
				if (eventBtn.gameObject != null)
                {
				    GameObject.Destroy(eventBtn.gameObject);
                }

				if (eventBtn.EventInfo.EventType == EventType.PvP && pvpButtonRef != null)
				{
					pvpButtonRef.gameObject.SetActive(true);
				}
            }
			UpdateHubAppearance();
		}
	}

	/// <summary>
	/// The new button is enabled or disabled through DisableUI according to areButtonsEnabled, then
	/// stored by event id with indexer assignment, which replaces any earlier entry for that id.
	/// </summary>
	private void AddEventButton(GameEvent.EventHubButtonInfo info, bool areButtonsEnabled)
	{
		var btn = CreateButton();
		btn.SetUpForEvent(info);
        DisableUI.SetEnabled(btn.gameObject, areButtonsEnabled);
        eventButtons[info.EventId] = btn;
		if (btn.EventInfo.EventType == EventType.PvP && pvpButtonRef != null)
		{
            pvpButtonRef.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Enables the scroll rect, forces a canvas rebuild, then keeps scrolling on only above
	/// DEFAULT_HUB_BUTTONS_COUNT: eight buttons scroll, seven do not.
	/// </summary>
	private void UpdateHubAppearance()
	{
		scrollRect.enabled = true;
		Canvas.ForceUpdateCanvases();
		scrollRect.enabled = buttonsGroup.GetComponentsInChildren<HubButton>().Count() > DEFAULT_HUB_BUTTONS_COUNT;
	}

    private void HubButtonClicked(HubButton button)
    {
        switch(button.Type)
        {
			case HubButton.ButtonType.Heroes:
                GoToState(StateManager.State.Heroes);
                break;

            case HubButton.ButtonType.Inventory:
                GoToState(StateManager.State.Inventory);
                break;

            case HubButton.ButtonType.Portal:
                GoToState(StateManager.State.Portal);
                break;

            case HubButton.ButtonType.Adventure:
                StartBattle(BattleController.Mode.PvE);
                break;

			case HubButton.ButtonType.PvP:
				// A PvP battle starts only if the treasury slot check approves it through the
				// callback.
				TreasuryController.Instance.CheckSlotsBeforeBattle((bool approved) =>
				{
                    if (approved)
                    {
                        StartBattle(BattleController.Mode.PvP);
                    }
				});
				break;

			case HubButton.ButtonType.Event:
				GameEvent.EventsController.Instance.ShowEventWindow(button.EventInfo.EventType, button.EventInfo.EventId);
				break;

			case HubButton.ButtonType.Bank:
				UI.CurrencyStore.OpenStoreButton.ShowStore();
				break;

			case HubButton.ButtonType.Treasury:
				GoToState(StateManager.State.Treasury);
				break;



			default:
				Debug.LogWarningF("Unknown hub button type on click impl: {0}", button.Type);
				break;
        }
    }

    private static void GoToState(StateManager.State state)
    {
        StateManager.SetState(state, false);
    }

    /// <summary>
    /// PvE always goes to the Map state without a lives check. PvP needs PvpActivationCostLifes
    /// lives. With too few lives a dialog opens; when it closes, StartBattle runs again if lives
    /// now suffice and the dialog was not closed by a switch to Bank. Example: cost 3 and lives 2
    /// opens the dialog; lives reach 3 and the player closes it, so LoadingPvP follows.
    /// </summary>
    public static void StartBattle(BattleController.Mode mode)
    {
        var cost = mode != BattleController.Mode.PvE ? SingletonBehaviour<Game.Settings.PlayerSettings>.Instance.PvpActivationCostLifes : 1;
		if (mode == BattleController.Mode.PvE)
        {
			GoToState(StateManager.State.Map);
        }
        else if (Local.PlayerProgress.Instance.Lifes < cost)
        {
            var window = Instantiate(UI.WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
            if (window != null)
            {
                window.Show();
                window.Closed += () =>
                {
                    if (Local.PlayerProgress.Instance.Lifes >= cost && window.ClosedByState != StateManager.State.Bank)
                        StartBattle(mode);
                };
            }
        }
        else
        {
            GoToState(StateManager.State.LoadingPvP);
        }
    }



    /// <summary>
    /// On resume, when the list scrolls, it jumps back to the top, since a normalized y of 1 is the
    /// top of a ScrollRect.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
	    if (!pause && scrollRect.enabled)
            scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, 1);
    }


    /// <summary>
    /// Only StartCompleted events whose new state is Hub do anything. Removing each handler before
    /// adding it keeps a single subscription, however often the hub is entered.
    /// </summary>
    void ISubscriber.Event(StateChangeData eventData, StateManager.State eventId)
    {
        if( eventData.Event != StateManager.StateEvent.StartCompleted )
            return;

        var newState = eventData.NewState;
        if( newState == StateManager.State.Hub ) 
        {
			GameEvent.EventsController.Instance.ShowAllActualEventsReminders();

			GameEvent.EventsController.Instance.NewGameEvent -= UpdateEventButtonState;
			GameEvent.EventsController.Instance.NewGameEvent += UpdateEventButtonState;

			GameEvent.EventsController.Instance.RemoveGameEvent -= RemoveEventButton;
			GameEvent.EventsController.Instance.RemoveGameEvent += RemoveEventButton;
        }
    }
}
