/*
 * Shows a window describing an instance: its title, its bosses in fixed squad slots, the loot
 * gathered from all its battles, and a start button. Show must be called first. For a valid,
 * opened instance it wires the start button, fills the boss slots and builds loot slots from a
 * reward merged across every battle. The loot panel is resized to fit its rows and scrolled to the
 * top, and Update writes that top position once more on the next frame. Pressing start hands the
 * instance to the map state, switches state and destroys the window one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI.HeroCollection;
using UI.Inventory;
using Local;
using Game.Settings;
using Reward = Local.Reward;
using Localization;

namespace UI.InstanceInfo
{
	public sealed class InstanceInfoWindow : AnimatedWindow
	{
		[SerializeField] private BaseHeroSlot heroSlotPrefab;
		[SerializeField] private EquipmentSlotWithLevel itemSlotPrefab;
		[SerializeField] private Text title;
		[SerializeField] private Button startButton;
		[SerializeField] private CollectionSlotButton[] squadSlots;
		[SerializeField] private RectTransform lootSlotsParent;
		[SerializeField] private ScrollRect lootSlotsScrollRect;
		private Instance instance;
		private bool pinLootScrollToTop;

		//PUBLIC_INTERFACE
		public void Show(Instance instance) {
			this.instance = instance;

			if (instance == null || !instance.IsValid || !instance.IsOpened) {
				Debug.LogError("InstanceInfoWindow.Show() failed : some arguments have invalid values");
				return;
			}

			UIHelper.SetCamera(UIHelper.FindParent<Canvas>(gameObject));
			startButton.onClick.AddListener(StartInstance);
			Localizer.LocalizeAndShow(title, instance.Title);

			ShowBosses(instance.Bosses);
			ShowLoot(InstanceReward);
		}

		//UNITY_CALLS
		private void Update() {
			// The loot list is pinned to its top once after it is shown, then scrolls freely.
			if (pinLootScrollToTop) {
				lootSlotsScrollRect.verticalNormalizedPosition = 1f;
				pinLootScrollToTop = false;
			}
		}

		//PRIVATES
		private Reward InstanceReward {
			// Concatenates heroes and items from each battle's reward in battle order and skips
			// battles with no reward. Duplicates are kept, so two battles dropping the same item
			// produce two loot slots.
			get {
				List<HeroSettings> heroes = new List<HeroSettings>();
				List<ItemSettings> items = new List<ItemSettings>();

				for (int i = 0, count = instance.Count; i < count; i++) {
					Reward reward = instance.GetBattleInfo(i).GetReward();

					if (reward != null) {
						foreach (HeroSettings hero in reward.Heroes)
							heroes.Add(hero);

						foreach (ItemSettings item in reward.Items)
							items.Add(item);
					}
				}

				// The zero arguments and the empty chest list leave out every non-hero, non-item part
				// of the combined reward.
				return new Reward(0, 0, 0, 0, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);
			}
		}

		private void ShowBosses(HeroProgress[] bosses) {
			// Bosses beyond the number of squad slots are not shown, and slots beyond the number
			// of bosses are left untouched.
			int countX = Mathf.Min(bosses.Length, squadSlots.Length);

			for (int i = 0; i < countX && i < bosses.Length; i++) {
				squadSlots[i].Build(bosses[i]);
				squadSlots[i].SetUpSmallIcon(bosses[i].Settings);
				squadSlots[i].SetUpBackground(bosses[i].Settings.Class);
				squadSlots[i].SetName(bosses[i].Settings);
			}
		}

		private void ShowLoot(Reward r) {
			if (r == null) {
				Debug.LogWarning("ShowLoot failed : reward is null");
				return;
			}

			int count = 0;

			//heroes
			for (int i = 0; i < r.Heroes.Length; i++) {
				HeroSettings hero = r.Heroes[i];

				if (hero == null)
					continue;
				
				// Each loot entry gets its own wrapper RectTransform under the grid. The wrapper
				// is counted toward the panel height even if creating the slot below fails.
				RectTransform parent = new GameObject("HeroInfo (" + hero.ItemName + ")").AddComponent<RectTransform>();
				parent.SetParent(lootSlotsParent, false);
				count++;

				BaseHeroSlot heroSlot = UIHelper.CreateAligned(heroSlotPrefab, parent);

				if (heroSlot == null) {
					Debug.LogWarning("ShowLoot failed : Could not create a gameobject with MonoCached component");
					continue;
				}

				heroSlot.Build(hero, null);
				heroSlot.SetUpSmallIcon(hero);
				// The created slot is stretched to fill its wrapper, so the grid cell size decides
				// its size.
				parent = heroSlot.transform as RectTransform;
				parent.anchorMin = Vector2.zero;
				parent.anchorMax = Vector2.one;
				parent.anchoredPosition = Vector2.zero;
				heroSlot.SetUpBackground(hero.Class);
			}

			// items
			for (int i = 0; i < r.Items.Length; i++) {
				if (r.Items[i] == null)
					continue;

				RectTransform parent = new GameObject("ItemInfo (" + r.Items[i].ItemName + ")").AddComponent<RectTransform>();
				parent.SetParent(lootSlotsParent, false);
				count++;
				EquipmentSlotWithLevel itemSlot = UIHelper.CreateAligned(itemSlotPrefab, parent);

				if (itemSlot == null) {
					Debug.LogWarning("ShowLoot failed : Could not create a gameobject with MonoCached component");
					continue;
				}

				itemSlot.Build(r.Items[i], false, -1);
			}

			//changing the heigth of the loot panel
			int rows = 1 + Mathf.Max(1, count - 1) / 3;
			GridLayoutGroup glg = lootSlotsParent.GetComponent<GridLayoutGroup>();

			// Height is rows times the cell height, plus spacing between rows, plus top and bottom
			// padding; for example, 2 rows of 100 with spacing 10 and padding 5 each gives 200 +
			// 10 + 10 = 220.
			lootSlotsParent.sizeDelta = new Vector2(lootSlotsParent.sizeDelta.x, glg.cellSize.y * rows + glg.spacing.y * Mathf.Max(0, (rows-1))
				+ glg.padding.top + glg.padding.bottom);

			lootSlotsScrollRect.verticalNormalizedPosition = 1f;
			lootSlotsScrollRect.velocity = Vector2.zero;
			// Update writes the same top position once more on the next frame, after this frame's
			// changes.
			pinLootScrollToTop = true;
			// Resets the content's local y and z to zero and keeps its x.
			lootSlotsParent.localPosition = new Vector3(lootSlotsParent.localPosition.x, 0f, 0f);
		}
		
		private void StartInstance() {
			TempStateMapWithMap.SetCurrentInstance(instance);
			StateManager.SetState(StateManager.State.Map, false);

			// DestroySelf runs on the Coroutiner rather than on this component, and it destroys
			// the window one frame after the state switch.
			Coroutiner.StartCoroutine(DestroySelf());
		}

		private IEnumerator DestroySelf() {
			yield return null;
			Destroy(gameObject);
		}
	}
}
