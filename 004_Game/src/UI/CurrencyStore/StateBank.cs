/*
 * Builds purchasable item views from BankItemSettings on activation and places each under the
 * soft-currency, hard-currency or special group by its tab type. An item that is not shown is
 * replaced by the first available link in its DealReplacerId chain. The state listens for state
 * changes only until the first StartCompleted event, and if that event enters the Bank, the old
 * state becomes the back target. Back returns there, except that BattleReward is sent to Map
 * instead, and closing is blocked while an item is being consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Settings;
using Elsarex.Framework;
using Local;
using UI.Bank;
using UI.Tab;
using UnityEngine;
using UnityEngine.UI;

namespace UI.CurrencyStore {
	public sealed class StateBank : StateAbstract, ISubscriber<StateChangeData, StateManager.State> {
		[SerializeField] private Transform ButtonsGroupSoftCurrency;
		[SerializeField] private Transform ButtonsGroupHardCurrency;
		[SerializeField] private Transform ButtonsGroupSpecial;
		[SerializeField] private UITabController TabController;

		[Header("Bank items prefabs")]
		[SerializeField] private BankItem standardNormalItem;
		[SerializeField] private BankItem standardEventItem;
		[SerializeField] private BankItem bigNormalItem;
		[SerializeField] private BankItem bigEventItem;
		[SerializeField] private BankItem textNormalItem;
		[SerializeField] private BankItem textEventItem;
		[SerializeField] private UnityEngine.UI.Button backButton;

		private GraphicRaycaster screenRaycaster;
		/// <summary>
		/// Back target used when no state has been recorded.
		/// </summary>
		private StateManager.State prevState = StateManager.State.Hub;
		/// <summary>
		/// Cleared by an item's StartConsume and restored by its FinishConsume.
		/// </summary>
		private bool canClose = true;

		public override void OnActivate() {
			Show();
			backButton.onClick.AddListener(BackButtonClicked);
		}

		public override void OnDeactivate() {}

		public override void BackButtonClicked() {
			if (!canClose) {
				return;
			}
			
			if (prevState == StateManager.State.BattleReward) {
				StateManager.SetState(StateManager.State.Map);
			} else {
				StateManager.SetState(prevState);
			}
		}

		public override bool IsCanShowUpdateAlert { get { return true; } }

		protected override void Awake() {
			base.Awake();
			StateManager.Subscribe(this, StateManager.State.All);
		}

		void ISubscriber<StateChangeData, StateManager.State>.Event(StateChangeData eventData, StateManager.State eventId) {
			if (eventData.Event != StateManager.StateEvent.StartCompleted) {
				return;
			}

			if (eventData.NewState == StateManager.State.Bank) {
				prevState = eventData.OldState;
			}
			
			// Unsubscribes after the first StartCompleted for any state, so prevState is recorded
			// at most once per instance.
			StateManager.UnSubscribe(this, StateManager.State.All);
		}

		/// <summary>
		/// Walks the replacer chain from item.DealReplacerId and stops at the first id whose
		/// settings are missing, consumable or not yet consumed. Example: A points to B, a consumed
		/// non-consumable, which points to C, unconsumed; the result is C. The result is null when
		/// the chain reaches an id of 0 or less, or when the lookup returns null.
		/// </summary>
		private BankItemSettings FindBankItemReplacer(BankItemSettings item) {
			BankItemSettings replacer = null;
			var id = item.DealReplacerId;
			while (id > 0) {
				replacer = BankItemSettings.GetInstance(id);
				if (replacer == null || replacer.IsConsumable || !PlayerProgress.IsBankProductConsumed(replacer)) {
					break;
				}

				id = replacer.DealReplacerId;
			}
			return id > 0 ? replacer : null;
		}
		
		private void Show() {
			var allItemSettings = new List<BankItemSettings>();
			foreach (var parameters in BankItemSettings.AllInstances) {
				// Shown directly when it is actual, not an expired periodic deal, and either
				// consumable or not yet consumed. Otherwise, only actual items with a replacer id
				// fall back to the chain.
				if (parameters.IsActual && !parameters.DealPeriodicAndTimeIsUp && (parameters.IsConsumable || !PlayerProgress.IsBankProductConsumed(parameters))) {
					allItemSettings.Add(parameters);
					continue;
				}
				
				if (parameters.IsActual && parameters.DealReplacerId > 0) {
					var replacer = FindBankItemReplacer(parameters);
					if (replacer != null) {
						allItemSettings.Add(replacer);
					}
				}
			}

			// Ascending Priority. List.Sort is not stable, so items with equal priority have no
			// guaranteed order.
			allItemSettings.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			
			foreach (var setting in allItemSettings) {
				CreateItem(setting, setting.TabType);
			}
		}
		
	        /// <summary>
	        /// Same selection as Show, but direct items also need a non-empty CoinPacks; the
	        /// replacer fallback does not check packs.
	        /// </summary>
	        private void ShowCoins() {
            var allItemSettings = new List<BankItemSettings>();
            foreach (var parameters in BankItemSettings.AllInstances) {
                if (parameters.CoinPacks != null && parameters.CoinPacks.Any() && parameters.IsActual && !parameters.DealPeriodicAndTimeIsUp && (parameters.IsConsumable || !PlayerProgress.IsBankProductConsumed(parameters))) {
                    allItemSettings.Add(parameters);
                    continue;
                }
				
                if (parameters.IsActual && parameters.DealReplacerId > 0) {
                    var replacer = FindBankItemReplacer(parameters);
                    if (replacer != null) {
                        allItemSettings.Add(replacer);
                    }
                }
            }

            allItemSettings.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			
            foreach (var setting in allItemSettings) {
                CreateItem(setting, setting.TabType);
            }
        }

        /// <summary>
        /// Same as ShowCoins, filtering direct items on DiamondPacks instead.
        /// </summary>
        private void ShowDiamonds() {
            var allItemSettings = new List<BankItemSettings>();
            foreach (var parameters in BankItemSettings.AllInstances) {
                if (parameters.DiamondPacks != null && parameters.DiamondPacks.Any() && parameters.IsActual && !parameters.DealPeriodicAndTimeIsUp && (parameters.IsConsumable || !PlayerProgress.IsBankProductConsumed(parameters))) {
                    allItemSettings.Add(parameters);
                    continue;
                }
				
                if (parameters.IsActual && parameters.DealReplacerId > 0) {
                    var replacer = FindBankItemReplacer(parameters);
                    if (replacer != null) {
                        allItemSettings.Add(replacer);
                    }
                }
            }

            allItemSettings.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			
            foreach (var setting in allItemSettings) {
                CreateItem(setting, setting.TabType);
            }
        }

		/// <summary>
		/// The prefab is chosen by appearance and the event flag. An unknown appearance or an
		/// unassigned prefab creates nothing, and an unknown tab type goes to the special group.
		/// </summary>
		private void CreateItem(BankItemSettings itemParams, BankTabType tabType = BankTabType.Coins) {
			BankItem prefab = null;
				
			switch (itemParams.Appearance) {
				case ItemAppearance.Standard: {
					prefab = itemParams.IsEvent ? standardEventItem : standardNormalItem;
					break;
				}

				case ItemAppearance.Big: {
					prefab = itemParams.IsEvent ? bigEventItem : bigNormalItem;
					break;
				}

				case ItemAppearance.Text: {
					prefab = itemParams.IsEvent ? textEventItem : textNormalItem;
					break;
				}
			}

			if (prefab == null) {
				return;
			}

			var bankItem = Instantiate(prefab);

			switch (tabType) {
				case BankTabType.Coins: {
					bankItem.transform.SetParent(ButtonsGroupSoftCurrency, false);
					break;
				}

				case BankTabType.Diamonds: {
					bankItem.transform.SetParent(ButtonsGroupHardCurrency, false);
					break;
				}

				case BankTabType.Special: {
					bankItem.transform.SetParent(ButtonsGroupSpecial, false);
					break;
				}

				default: {
					bankItem.transform.SetParent(ButtonsGroupSpecial, false);
					break;
				}
			}
				
			// Built after parenting, with the screen raycaster, which this class never assigns.
			bankItem.Build(itemParams, screenRaycaster);

			bankItem.ItemConsumed += OnItemConsumed;
			bankItem.StartConsume += OnStartConsume;
			bankItem.FinishConsume += OnFinishConsume;
			bankItem.ItemDestroyed += OnItemDestroyed;
		}

		private void OnStartConsume() {
			canClose = false;
		}

		private void OnFinishConsume() {
			canClose = true;
		}

		private void OnItemDestroyed() {
			if (TabController != null) {
				TabController.OnResfreshTab();
			}
		}
		
		/// <summary>
		/// Adds the consumed item's replacer, if any, then reorders only the soft-currency group.
		/// Each view is moved to the end in ascending priority: priorities 3, 1, 2 are moved as 1,
		/// then 2, then 3, which leaves them in the order 1, 2, 3.
		/// </summary>
		private void OnItemConsumed(BankItemSettings itemParams) {
			var itemToCreate = FindBankItemReplacer(itemParams);
			if (itemToCreate != null) {
				CreateItem(itemToCreate, itemToCreate.TabType);
			}
			
			var showingItems = ButtonsGroupSoftCurrency.GetComponentsInChildren<BankItem>().ToList();
			var showingitemsParams = showingItems.Select(info => info.Params).ToList();
			showingitemsParams.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			for (var i = 0; i < showingitemsParams.Count; i++) {
				// Matches by Id, so when several views share an Id, only the first one is moved.
				var itemView = showingItems.FirstOrDefault(showItem => showItem.Params.Id == showingitemsParams[i].Id);
				if (itemView != null) {
					itemView.GetComponent<RectTransform>().SetAsLastSibling();
				}
			}
		}

		private void OnApplicationPause(bool pause) {
			if (pause) {
				return;
			}
		}
	}
}
