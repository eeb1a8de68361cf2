/*
 * Shows the detail screen for one game event, chosen from the type and id stored on
 * EventsController, and leaves the screen for the hub when asked. Show instantiates either a
 * common info block (BigBoss, Invasion) or a PvP info block under infoBlockRoot, subscribes to
 * that block's events, and records it in baseEventBlock and baseEventInfo. Those two fields are
 * then shared by the title, rating and battle-start logic. Only one of commonInfoBlock and
 * pvpInfoBlock is set by a Show call, and StartEventBattle and BackButtonClicked branch on which
 * one is non-null.
 */
using HAPClient.Progress;
using UnityEngine;
using UnityEngine.UI;
using UI;
using HAPClient.PvP;
using Localization;
using Game.Settings;

namespace GameEvent
{
	public class StateEvent : StateAbstract
	{
		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Transform infoBlockRoot;

		[SerializeField]
		private EventInfoBlock infoBlockPrefab;

		[SerializeField]
		private PvpEventInfoBlock pvpInfoBlockPrefab;

		[SerializeField]
		private Button buttonBattleStart;

		[SerializeField]
		private Button buttonShowRating;

		[SerializeField]
		private Button backButton;

		[SerializeField]
		private GameObject toTheBattlePriceIconGO;

		[SerializeField]
		private GameObject toTheBattlePriceLabelGO;

		[SerializeField]
		private Text toTheBattlePriceLabel;

		private EventInfoBlock commonInfoBlock;

		private PvpEventInfoBlock pvpInfoBlock;

		private EventInfo baseEventBlock;

		private EventSettings baseEventInfo;

		public override bool IsCanShowUpdateAlert
		{
			get
			{
				return true;
			}
		}

		public override void OnActivate()
		{
			Show(EventsController.LastSelectedEventType, EventsController.LastSelectedEventId);
			// An open PvP connection is dropped each time the event screen opens, so a PvP battle
			// always starts from a fresh connection.
			if (HAPClient.ClientBase<ClientPvP>.Instance.IsConnected)
			{
				HAPClient.ClientBase<ClientPvP>.Instance.Disconnect(false, true);
			}
			GameAnalyticsTracker.OpenEventScreen(EventsController.LastSelectedEventId);
		}

		public override void OnDeactivate()
		{
			EventsController.Instance.EventActualInfoUpdated -= SetTitlePostponed;
		}

		public void Show(Game.Settings.EventType eventType, int eventId)
		{
			// Removing before adding keeps one subscription even when Show runs more than once;
			// OnDeactivate removes it again.
			EventsController.Instance.EventActualInfoUpdated -= SetTitlePostponed;
			EventsController.Instance.EventActualInfoUpdated += SetTitlePostponed;
			switch (eventType)
			{
			case Game.Settings.EventType.PvP:
				ShowPvPEventInfo(eventType, eventId);
				break;
			case Game.Settings.EventType.BigBoss:
			case Game.Settings.EventType.Invasion:
				ShowCommonEventInfo(eventType, eventId);
				break;
			// Any other event type has no block to show, so the state logs a warning and returns
			// to the hub.
			default:
				Debug.LogWarningF("Unknown event type: {0}. Closing window event...", eventType);
				GoToHub();
				break;
			}
		}

		public void OpenCurrentEventRating()
		{
			ShowRating();
		}

		private void ShowCommonEventInfo(Game.Settings.EventType eventType, int eventId)
		{
			commonInfoBlock = Object.Instantiate(infoBlockPrefab);
			SetParent(commonInfoBlock.transform, infoBlockRoot);
			// Each handler is removed before it is added, so a block never fires the same handler
			// twice.
			commonInfoBlock.EventStateChanged -= OnEventStateChanged;
			commonInfoBlock.EventStateChanged += OnEventStateChanged;
			commonInfoBlock.NeedStartBattle -= StartEventBattle;
			commonInfoBlock.NeedStartBattle += StartEventBattle;
			commonInfoBlock.RatingStateChanged -= SetEnabledRatingButton;
			commonInfoBlock.RatingStateChanged += SetEnabledRatingButton;
			commonInfoBlock.NeedClose -= GoToHub;
			commonInfoBlock.NeedClose += GoToHub;
			commonInfoBlock.Show(eventType, eventId);
			// Both fields must be set before RefreshContent, which reads the title key and event
			// id from baseEventInfo.
			baseEventBlock = commonInfoBlock;
			baseEventInfo = commonInfoBlock.EventInfoSettings;
			RefreshContent();
			// A price of 1 shows the battle cost label as "-1"; the PvP path passes -1, which
			// hides the price icon and label.
			SetUpToTheBattleLabel(1);
		}

		private void ShowPvPEventInfo(Game.Settings.EventType eventType, int eventId)
		{
			pvpInfoBlock = Object.Instantiate(pvpInfoBlockPrefab);
			SetParent(pvpInfoBlock.transform, infoBlockRoot);
			pvpInfoBlock.RatingStateChanged -= SetEnabledRatingButton;
			pvpInfoBlock.RatingStateChanged += SetEnabledRatingButton;
			pvpInfoBlock.NeedClose -= GoToHub;
			pvpInfoBlock.NeedClose += GoToHub;
			pvpInfoBlock.Show(eventType, eventId);
			baseEventBlock = pvpInfoBlock;
			baseEventInfo = pvpInfoBlock.EventInfoSettings;
			RefreshContent();
			SetUpToTheBattleLabel(-1);
		}

		private void SetParent(Transform childTransform, Transform parentTransform)
		{
			childTransform.parent = parentTransform;
			childTransform.localPosition = Vector3.zero;
			childTransform.localScale = Vector3.one;
		}

		private void OnEventStateChanged(bool canStartBattle)
		{
			// When a battle cannot start, both the battle button and the buy-attempts button are
			// disabled; when it can, the back button is re-enabled only if it was turned off.
			DisableUI.SetEnabled(buttonBattleStart.gameObject, canStartBattle);
			if (commonInfoBlock.BuyAttemptsButton != null && !canStartBattle)
			{
				DisableUI.SetEnabled(commonInfoBlock.BuyAttemptsButton.gameObject, canStartBattle);
			}
			if (canStartBattle && !backButton.interactable)
			{
				DisableUI.SetEnabled(backButton.gameObject, canStartBattle);
			}
			// IsBattleStarted is the inverse of canStartBattle, and SetEnabledRatingButton and
			// StartEventBattle read it.
			commonInfoBlock.IsBattleStarted = !canStartBattle;
		}

		private void RefreshContent()
		{
			if (baseEventInfo != null)
			{
				titleText.text = Localizer.Instance.Localize(baseEventInfo.TitleLocalizationKey);
				SetTitle();
			}
			// Listeners are removed before they are added, so repeated refreshes leave one
			// listener per button.
			buttonBattleStart.onClick.RemoveListener(StartEventBattle);
			buttonBattleStart.onClick.AddListener(StartEventBattle);
			backButton.onClick.RemoveListener(GoToHub);
			backButton.onClick.AddListener(GoToHub);
			buttonShowRating.onClick.RemoveListener(ShowRating);
			buttonShowRating.onClick.AddListener(ShowRating);
		}

		private void SetTitle()
		{
			if (EventsController.Instance.GetEventActualInfo(baseEventInfo.EventId) == null)
			{
				return;
			}
			int group = EventsController.Instance.GetEventActualInfo(baseEventInfo.EventId).Group;
			string text = "rating_group_" + group;
		}

		private void SetTitlePostponed(EventActualInfo actualInfo)
		{
			// The handler may fire after this component is destroyed; Unity's overloaded ==
			// reports a destroyed object as null, so this guard stops it from touching dead UI.
			if (this == null || titleText == null || baseEventInfo == null)
			{
				return;
			}
			string text = "rating_group_" + actualInfo.Group;
		}

		private void StartEventBattle()
		{
			// A common event starts its battle inside the block and locks the back, rating and
			// buy-attempts buttons; a PvP event first checks treasury slots and loads PvP only if
			// approved; with no block at all, the screen returns to the hub.
			if (commonInfoBlock != null)
			{
				commonInfoBlock.StartEventBattle();
				commonInfoBlock.IsBattleStarted = true;
				DisableUI.SetEnabled(backButton.gameObject, false);
				SetEnabledRatingButton(false);
				if (commonInfoBlock.BuyAttemptsButton != null)
				{
					DisableUI.SetEnabled(commonInfoBlock.BuyAttemptsButton.gameObject, false);
				}
			}
			else if (pvpInfoBlock != null)
			{
				SingletonMonoBehaviour<TreasuryController>.Instance.CheckSlotsBeforeBattle(delegate(bool approved)
				{
					if (approved)
					{
						StateManager.SetState(StateManager.State.LoadingPvP, false);
					}
				}, true);
			}
			else
			{
				GoToHub();
			}
		}

		private void SetUpToTheBattleLabel(int price)
		{
			// Zero or negative prices hide both price objects and leave the label text unchanged.
			bool hasPrice = price > 0;
			if (hasPrice)
			{
				toTheBattlePriceLabel.text = string.Format("-{0}", price);
			}
			toTheBattlePriceIconGO.SetActive(hasPrice);
			toTheBattlePriceLabelGO.SetActive(hasPrice);
		}

		private void ShowRating()
		{
			if (baseEventInfo == null)
			{
				return;
			}
			// When no rating exists only a warning is logged, but the analytics event below is
			// still sent.
			PlayerRatingInfo[] eventRating = EventsController.Instance.GetEventRating(baseEventInfo.EventId);
			if (eventRating != null)
			{
				RatingWindow.Show(eventRating, baseEventBlock.TargetImageSprite, baseEventInfo.EventId);
			}
			else
			{
				Debug.LogWarningF("Rating for event {0} is empty!", baseEventInfo.EventId);
			}
			GameAnalyticsTracker.OpenEventRatingScreen(EventsController.LastSelectedEventId);
		}

		private void SetEnabledRatingButton(bool isEnabled)
		{
			// While a common-event battle runs, requests to enable the rating button are ignored,
			// so the block cannot re-enable it mid-battle.
			if (isEnabled && commonInfoBlock != null && commonInfoBlock.IsBattleStarted)
			{
				return;
			}
			DisableUI.SetEnabled(buttonShowRating.gameObject, isEnabled);
		}

		public override void BackButtonClicked()
		{
			// A PvP screen has no common block and may always close; a common block decides
			// through CanClose.
			bool canClose = commonInfoBlock == null || commonInfoBlock.CanClose;
			if (canClose && backButton.interactable)
			{
				GoToHub();
			}
		}

		public void GoToHub()
		{
			// GoToHub is also subscribed to the blocks' NeedClose events, so this check skips the
			// state change if the component has already been destroyed.
			if (this != null)
			{
				StateManager.SetState(StateManager.State.Hub, false);
			}
		}
	}
}
