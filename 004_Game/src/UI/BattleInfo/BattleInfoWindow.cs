/*
 * Shows the pre-battle window for one Local.BattleInfo and lets the player start that battle. Show
 * stores the data, sets the camera on the parent canvas, wires the battle button, then fills the
 * title, the squad slots and the reward panel, in that order. The reward panel always shows gold
 * and a glory sum. Only for battles not yet completed does it also instantiate hero and item slot
 * prefabs under lootSlotsTransforms. Pressing the battle button either opens the not-enough-lives
 * dialog, or starts the battle through StateAdventure, raises BattleStarted and destroys the
 * window one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.DialogWindows;
using UI.HeroCollection;
using UI.Inventory;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.UI;
using globe = global::Localization;
using UnityEngine.Events;

namespace UI.BattleInfo
{
    public class BattleInfoWindow : AnimatedWindow
    {
        /// <summary>
        /// Filled by ShowRewardsAndLoot in creation order: heroes first, then items, one entry per
        /// loot slot transform used.
        /// </summary>
        private MonoCached[] lootSlots;
        private bool checkLifes;

        [SerializeField]
        private BaseHeroSlot heroSlotPrefab = null;
        [SerializeField]
        private EquipmentSlotWithLevel itemSlotPrefab = null;

        [SerializeField]
        private Button battleButton = null;
        [SerializeField]
        private EnemySquadSlot[] squadSlots = null;
        [SerializeField]
        private Text title = null;

        [SerializeField]
        private Text softCurrencyAmount = null;
        [SerializeField]
        private Text hardCurrencyAmount = null;
        [SerializeField]
        private Text gloryAmount = null;

        [SerializeField]
        private List<RectTransform> lootSlotsTransforms = null;

        /// <summary>
        /// Kept from Show so StartBattle can pass the same battle to StateAdventure when the button
        /// is pressed.
        /// </summary>
        Local.BattleInfo battleInfo;
        
        /// <summary>
        /// Event that fires when battle is started
        /// </summary>
        public UnityAction BattleStarted = delegate { };

        private Dictionary<UnityEngine.Object, Color> colors = new Dictionary<UnityEngine.Object, Color>();
        

        public void Show(Local.BattleInfo data, int battleIndex)
        {
            // A null battle or a negative index logs an error and leaves the window unfilled, with
            // the battle button not wired.
            if (data == null || battleIndex < 0)
            {
                Debug.LogError("BattleInfoWindow.Show() failed : some arguments have invalid values");
                return;
            }

            battleInfo = data;

            // The canvas is searched among the parents, so the window works when nested under
            // another canvas.
            Canvas canvas = UIHelper.FindParent<Canvas>(gameObject);
            if (canvas)
            {
                UIHelper.SetCamera(canvas);
            }
            battleButton.onClick.AddListener(StartBattle);

            // Title.
            globe.Localizer.LocalizeAndShow(title, data.Title);

            // Heroes
            ShowSquadHeroes(data.Player.Heroes);

            // Glory and souls
            ShowRewardsAndLoot(data.GetReward(), data.Player.Heroes, data.IsCompleted);
        }

        private void ShowSquadHeroes(Local.HeroProgress[] squadMembers)
        {
            int maxSquadSize = Local.PlayerProgress.Instance.Squad.Settings.MaxSquadSize;
            // The scene's slot count must equal the squad limit from the player's progress;
            // otherwise nothing is shown, rather than filling a partial set.
            if (maxSquadSize != squadSlots.Length)
            {
                Debug.LogError("ShowSquadHeroes failed : squad size inconsistent with GUI");
                return;
            }

            // Stops at the shorter of slots and members. With a limit of 4 and 3 members, slots 0
            // to 2 are built and slot 3 keeps its prefab state. A null member makes its slot show
            // the empty panel.
            for (int i = 0; i < maxSquadSize && i < squadMembers.Length; ++i)
            {
                squadSlots[i].Build(squadMembers[i]);
            }
        }

        private void ShowRewardsAndLoot(Local.Reward r, Local.HeroProgress[] squadMembers, bool isCompleted)
        {
            if (r == null)
            {
                Debug.LogWarning("ShowRewardsAndLoot failed : reward is null");
                return;
            }

            // Glory is the sum of Defense plus ArmorDefense over the player's squad. Two heroes
            // with 10+5 and 8+2 give 25.
            int glory = 0;
            if (squadMembers != null)
            {
                for (int i = 0, cnt = squadMembers.Length; i < cnt; ++i)
                {
                    Local.HeroProgress hero = squadMembers[i];
                    glory += hero.Defense + hero.ArmorDefense;
                }
            }

            // A completed battle shows 0 gold and 0 glory instead of the reward values.
            softCurrencyAmount.text = !isCompleted ? r.Gold.ToString() : "0";
            gloryAmount.text = !isCompleted ? glory.ToString() : "0";

            // Completed battles get no loot slots, so lootSlots stays as it was.
            if (isCompleted) 
                return;

            // Each non-null hero or item takes the next slot. Their combined count must not exceed
            // three or the number of lootSlotsTransforms.
            lootSlots = new MonoCached[3];
            int slot = 0;

            for (int i = 0; i < r.Heroes.Length; ++i)
            {
                var heroSettings = r.Heroes[i];
                if (heroSettings == null) continue;

                var heroSlot = UIHelper.CreateAligned(heroSlotPrefab, lootSlotsTransforms[slot]);
                if (heroSlot == null)
                {
                    Debug.LogWarning("ShowRewardsAndLoot failed : Could not create a gameobject with MonoCached component");
                    continue;
                }
                
                // Find hero inside Squad
                Local.HeroProgress localHero = null;
                // Matches the rewarded hero's settings against the player's squad, so the slot can
                // show that hero's own progress when the player already fields it. Otherwise
                // localHero stays null.
                foreach(var member in squadMembers)
                {
                    if (member == null)
                        continue;
                    
                    if (heroSettings == member.Settings)
                    {
                        localHero = member;
                        break;
                    }
                }
                
                // A failed instantiation skips the hero without consuming a slot, so the next
                // reward takes its place.
                heroSlot.Build(heroSettings, localHero);
                heroSlot.SetUpSmallIcon(heroSettings);
                heroSlot.SetUpBackground(heroSettings.Class);
                lootSlots[slot++] = heroSlot;
            }

            // Items fill the slots left after the heroes. A reward with one hero and two items
            // uses slots 0, 1 and 2.
            for (int i = 0; i < r.Items.Length; ++i)
            {
                if (r.Items[i] == null) continue;
                
                var itemSlot = UIHelper.CreateAligned(itemSlotPrefab, lootSlotsTransforms[slot]);
                if (itemSlot == null)
                {
                    Debug.LogWarning("ShowRewardsAndLoot failed : Could not create a gameobject with MonoCached component");
                    continue;
                }
                itemSlot.Build(r.Items[i], false, -1, false);
                lootSlots[slot++] = itemSlot;
            }
        }

        private void StartBattle()
        {

            // With no lives left, the battle is not started and only the dialog is shown.
            if (Local.PlayerProgress.Instance.Lifes < 1)
            {
                var notEnoughLifeDialog = Instantiate(WindowPrefabs.Instance.notEnoughLifesDialogPrefab);
                if (notEnoughLifeDialog != null)
                {
                    notEnoughLifeDialog.Show();
                }
                return;
            }

            // A failure in StartBattleByInfo is logged, and BattleStarted is then not raised.
            try
            {
                
                StateAdventure.StartBattleByInfo(battleInfo);
  
                BattleStarted();
            }
            catch (Exception ex)
            {
                Debug.LogError("StartBattle() failed: " + ex.Message);
            }

            // Runs whether or not the start succeeded, so the window is removed in either case.
            Coroutiner.StartCoroutine(StartBattleRoutine());
        }

        private IEnumerator StartBattleRoutine() {
            // Waits one frame before destroying the window.
            yield return null;
            
            Destroy(gameObject);
        }


        private IEnumerator WaitForLifes()
        {
            while (Local.PlayerProgress.Instance.Lifes < 1)
                yield return null;
            
            battleButton.interactable = true;

            foreach (KeyValuePair<UnityEngine.Object, Color> color in colors)
            {
                if (color.Key is Text)
                    (color.Key as Text).color = color.Value;
                else if (color.Key is Outline)
                    (color.Key as Outline).effectColor = color.Value;
                else if (color.Key is Shadow)
                    (color.Key as Shadow).effectColor = color.Value;
            }
        }
    }
}
