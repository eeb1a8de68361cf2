/*
 * Shows the window for a completed set of heroes when a newly gained hero completes it. It fills
 * in the set's texts, effect value, icon and rarity background, then puts a hero icon into each
 * slot. Two coroutines run side by side: one plays the window background states, and the other
 * plays each slot's animation in turn. The slot that holds the new hero plays last, with its own
 * special state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using Local;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DialogWindows
{
    /// <summary>
    /// Окно с информацией об эффекте ПАРНОЙ коллекции, появляется, как только не участвовавший в комплекте юнит появляется в инвентаре игрока.
    /// </summary>
    public class HeroesSetCollectedWindow : SimpleWindow
    {
        public override bool CanOverlapOtherWindows
        {
            get { return true;}
        }

        [SerializeField]
        private RectTransform[] heroesSlots;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text heroesSetNameText;

        [SerializeField]
        private Text heroesSetDescriptionText;

        [SerializeField]
        private Text effectDescriptionText;

        [SerializeField]
        private Image effectIconImage;

        [SerializeField]
        private Text effectValueText;

        [SerializeField]
        private HeroCollectionIconBase collectionIconPrefab;

        [SerializeField]
        private Animator windowAnimator;

        /// <summary>
        /// Localization key for the title, the slot child that receives the hero icon, and the
        /// animator state names played on the window and on each slot.
        /// </summary>
        private const string HEROES_SET_COLLECTED_TITLE_KEY = "heroes_set_collected_title";
        private const string SLOT_HERO_ICON_NAME = "heroIkon";

        private const string WINDOW_INITIAL_ANIMATION_STATE = "full_set_window_fon";
        private const string WINDOW_EXPAND_ANIMATION_STATE = "full_set_window_fon_end";

        private const string SLOT_COMPLETE_ANIMATION_STATE = "full_set_window";
        private const string SLOT_SPECIAL_COMPLETE_ANIMATION_STATE = "full_set_window_end";

        [SerializeField]
        private Image background;

        [SerializeField]
        private Sprite[] backgroundSprites;

        /// <summary>
        /// Seconds between the starts of consecutive slot animations.
        /// </summary>
        [SerializeField]
        private float slotCompleteAnimationStep = 0.2f;

        /// <summary>
        /// Seconds before the first slot animation starts.
        /// </summary>
        [SerializeField]
        private float slotCompleteAnimationDelay = 0.2f;

        /// <summary>
        /// Slot of the new hero, found during Build. -1 means no slot matched, so no slot plays the
        /// special state.
        /// </summary>
        private int newHeroSlotIndex = -1;

        /// <summary>
        /// Opens the window only for a set that is full and has not been marked as shown. The mark
        /// is recorded right after the window is built.
        /// </summary>
        public static void Show(HeroSettings newHero)
        {
            var set = PlayerProgress.Instance.GetHeroSetOfHeroes(newHero);
            //Склеиваем каждый комплекс только один раз  с момента инсталяции
            if (
                !PlayerProgress.Instance.IsHeroSetCollectedWindowShown(set.settings.Id) &&
                PlayerProgress.Instance.IsHeroSetFull(set)
                )
            {
                var window = Instantiate(WindowPrefabs.Instance.heroesSetCollectedWindow);
                window.Build(set, newHero.Id);
                PlayerProgress.Instance.SetHeroSetCollectedWindowShown(set.settings.Id);
            }
        }

        public void Build(PlayerProgress.SetOfHeroes set, int newHeroId = -1)
        {
            var pairInfo = set.settings;

            Localization.Localizer.LocalizeAndShow(this.titleText, HEROES_SET_COLLECTED_TITLE_KEY);
            Localization.Localizer.LocalizeAndShow(this.heroesSetNameText, pairInfo.NameLocKey);
            Localization.Localizer.LocalizeAndShow(this.heroesSetDescriptionText, pairInfo.FirstDescrLocKey);
            Localization.Localizer.LocalizeAndShow(this.effectDescriptionText, pairInfo.PermanentDescrLocKey);

            // The effect value is computed for the player's copy of the first hero listed in the
            // set settings; for an empty list, FirstOrDefault supplies the default id.
            var firstHero = pairInfo.Heroes.FirstOrDefault();
            var effectValue = FormulaManager.GetFormula(pairInfo.Effect.ValueFormula,
                Local.PlayerProgress.Instance.GetPlayersHeroById(firstHero),
                null, null,
                Local.PlayerProgress.Instance,
                null).ValueInt;
            // Formatting is used as a format string. For example, "+{0}%" with a value of 15 gives
            // "+15%".
            effectValueText.text = string.Format(pairInfo.Effect.Formatting, effectValue);
            
            this.effectIconImage.sprite = GameObjectsImagesUtils.LoadEffectIcon(pairInfo.Effect.ImageFileName);

            // The rarity index of the set picks the background, so it must be a valid position in
            // backgroundSprites.
            SetBackground(RarityInfo<HeroSettings>.GetRarityIndex(Local.PlayerProgress.Instance.GetHeroesSetRarity(set.settings)));

            // Icons are built only when the set's hero count equals the slot count. On any
            // mismatch the slots stay empty, but both animation coroutines still run.
            if (set.Heroes.Count == heroesSlots.Length)
            {
                for(int i = 0; i < set.Heroes.Count; i++)
                {
                    // A slot without the named child is skipped and gets no icon.
                    var slot = this.heroesSlots[i].Find(SLOT_HERO_ICON_NAME);
                    if (slot != null)
                    {
                        HeroCollectionIconBase iconElement = Instantiate(collectionIconPrefab);
                        iconElement.transform.SetParent(slot);
                        iconElement.transform.localPosition = Vector3.zero;
                        iconElement.transform.localScale = Vector3.one;

                        var heroId = set.Heroes[i];
                        // Hero settings are found by a linear search over all instances. An id
                        // with no match leaves an empty icon and is never taken as the new hero.
                        var hero = Game.Settings.HeroSettings.AllInstances.FirstOrDefault((setting) => setting.Id == heroId);
                        if (hero != null)
                        {
                            iconElement.BuildForHero(null, hero);
                            iconElement.SetLevelText(Local.PlayerProgress.Instance.GetPlayersHeroById(hero.Id));
                            if(newHeroId == heroId)
                            {
                                newHeroSlotIndex = i;
                            }
                        }
                    }
                }
            }

            // Both coroutines are started at once and run side by side.
            StartCoroutine(this.PlayWindowAnimations());
            StartCoroutine(this.PlaySlotsAnimations());
        }

        /// <summary>
        /// The background shows its initial state, then switches to the expand state after 0.8
        /// seconds.
        /// </summary>
        private IEnumerator PlayWindowAnimations()
        {
            this.windowAnimator.Play(WINDOW_INITIAL_ANIMATION_STATE);
            yield return new WaitForSeconds(0.8f);
            this.windowAnimator.Play(WINDOW_EXPAND_ANIMATION_STATE);
        }

        /// <summary>
        /// Анимация червоточины вокруг каждого юнита комплекса.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlaySlotsAnimations()
        {
            // The new hero's slot is moved to the end of the order. With three slots and the new
            // hero in slot 0, the order becomes [1, 2, 0].
            var slotSequence = Enumerable.Range(0, this.heroesSlots.Length).ToList();
            if (newHeroSlotIndex >= 0)
            {
                slotSequence = slotSequence.Where(index => index != newHeroSlotIndex).ToList();
                slotSequence.Add(newHeroSlotIndex);
            }

            // With both timings at 0.2 and three slots, the slots start at about 0.2, 0.4 and 0.6
            // seconds. A slot without an Animator still takes its step of time.
            yield return new WaitForSeconds(this.slotCompleteAnimationDelay);
            foreach (var i in slotSequence)
            {
                var slotAnimator = this.heroesSlots[i].GetComponent<Animator>();
                if (slotAnimator != null)
                {
                    slotAnimator.Play(i == newHeroSlotIndex ? SLOT_SPECIAL_COMPLETE_ANIMATION_STATE : SLOT_COMPLETE_ANIMATION_STATE);
                }
                yield return new WaitForSeconds(this.slotCompleteAnimationStep);
            }
        }

        /// <summary>
        /// The index is not checked, so it must be within backgroundSprites.
        /// </summary>
        public void SetBackground(int index)
        {
            background.sprite = backgroundSprites[index];
        }
    }
}
