/*
 * Animates a squad slot on the battle reward screen. Build shows the hero's level and experience
 * as they were before the battle, when level-up data exists. TryAnimate then moves the bar to the
 * new values, playing one pass per level gained. A locked slot can instead play its unlock
 * animation. Each branch finishes by raising exactly one callback: LevelAdded with the hero and
 * this slot's index when the level changed, or NoLevelAdded otherwise. A listener can wait on
 * these callbacks before moving to the next step.
 */
using System.Collections;
using UI.HeroCollection;

using UnityEngine;
using UnityEngine.UI;

using globe = global::Localization;

namespace UI.BattleReward
{
    public class SquadSlotWithProgress : SquadSlot
    {
        /// <summary>
        /// Slot position passed back through LevelAdded.
        /// </summary>
        [System.NonSerialized]
        private int index;

        [System.NonSerialized]
        private bool isLocked;
        /// <summary>
        /// Set by BuildLocked; TryAnimate plays the unlock only when both flags are set and no hero
        /// is assigned.
        /// </summary>
        [System.NonSerialized]
        private bool unlockNext;

        [Range(0.1f, 10f)]
        [SerializeField]
        private float animationTimePerLevel;

        public UnityEngine.Events.UnityAction<Local.HeroProgress, int> LevelAdded = delegate { };
        public UnityEngine.Events.UnityAction NoLevelAdded = delegate { };

        /// <summary>
        /// Builds an avatar by settings and with DESTROYING old one
        /// </summary>
        /// <param name="localHero">Hero to build it from</param>
        public void Build(Local.HeroProgress localHero, int index)
        {
            // The base build runs even for a null hero, so the slot is cleared before the early
            // return.
            base.Build(localHero);
            this.index = index;
            
            if (localHero == null) return;

            // Starting from the previous level and experience lets the later animation show the
            // gain. With 30 of 120 experience, the bar starts at 0.25.
            if (localHero.LastLevelUpInfo != null)
            {
                levelText.text = (localHero.LastLevelUpInfo.PreviousLevel + 1).ToString();
                progressBar.value = (float)localHero.LastLevelUpInfo.PreviousExperience /
                                    localHero.LastLevelUpInfo.PreviousTargetExperience;
            }
            else
            {
                progressBar.value = (float)localHero.Expirience / localHero.TargetExp;
            }

            SetUpBackground(localHero.Settings.Class);
        }

        public void BuildLocked(bool unlock) {
            base.BuildLocked();
            isLocked = true;
            unlockNext = unlock;
            progressBar.value = 0;
        }

        /// <summary>
        /// Needs Build or BuildLocked first. A hero with no experience received in the last battle
        /// only raises NoLevelAdded.
        /// </summary>
        public void TryAnimate()
        {
            if (hero == null)
            {
                if (isLocked && unlockNext) {
                    StartCoroutine(Unlock());
                    return;
                }
                NoLevelAdded();
                return;
            }

            if (hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.ReceivedExperience > 0)
            {
                StartCoroutine(UpdateProgressWithLevels());
            }
            else
            {
                NoLevelAdded();
            }
        }

        protected override IEnumerator Unlock() {
            isLocked = false;
            // The unlock animation finishes before NoLevelAdded is raised.
            yield return StartCoroutine(base.Unlock());
            NoLevelAdded();
        }

        private IEnumerator UpdateProgressWithLevels()
        {
            // Wait
            yield return new WaitForSeconds(0.25f);

            // Each level from the previous one to the current one, inclusive, gets one pass of the
            // bar. From level 2 to level 4, level 2 fills from the old ratio to full, level 3
            // fills from 0 to full, and level 4 fills from 0 to the new ratio.
            for (int level = hero.LastLevelUpInfo.PreviousLevel; level <= hero.LastLevelUpInfo.Level; ++level)
            {
                // 0x1 - starting level
                // 0x2 - final level
                int mode = 0;
                if (level == hero.LastLevelUpInfo.PreviousLevel) mode |= 1;
                if (level == hero.LastLevelUpInfo.Level) mode |= 2; 

                // Only the first level starts from the old experience ratio, and only the last
                // level ends below full.
                float xp = ((mode & 1) != 1) ? 0 : (float)hero.LastLevelUpInfo.PreviousExperience / hero.LastLevelUpInfo.PreviousTargetExperience;
                float targetXp = ((mode & 2) != 2) ? 1 : (float)hero.LastLevelUpInfo.Experience / hero.LastLevelUpInfo.TargetExperience;

                float time = 0;

                // It will show actual level value usually because the hero class
                // stores only new values and we use previous ones,
                // but just in case
                levelText.text = (level + 1).ToString();

                // The time shrinks with the part of the bar to fill. Going from 0.25 to 1 with 2
                // seconds per level takes 1.5 seconds.
                float animationLength = (targetXp - xp) / targetXp * animationTimePerLevel;

                while (time < animationLength)
                {
                    float weight = time / animationLength;

                    // The easings start slowly on the first level, end slowly on the last level,
                    // and do both when no level was gained. Middle levels fill linearly.
                    switch (mode)
                    {
                        case 1: // Starting level
                            progressBar.value = Mathf.LerpClamp(xp, targetXp, Mathf.Sin((weight - 1) * Mathf.PI * 0.5f) + 1);
                            break;
                        case 2: // Final level
                            progressBar.value = Mathf.LerpClamp(xp, targetXp, Mathf.Cos((weight - 1) * Mathf.PI * 0.5f));
                            break;
                        case 3: // And Both
                            progressBar.value = Mathf.LerpClamp(xp, targetXp, (Mathf.Sin((weight - 0.5f) * Mathf.PI) + 1) * 0.5f);
                            break;
                        default:
                            progressBar.value = Mathf.LerpClamp(xp, targetXp, weight);
                            break;
                    }

                    // Unscaled time keeps the bar moving while the game's time scale is zero.
                    time += Time.unscaledDeltaTime;
                    yield return null;
                }

                // The loop stops before the weight reaches 1, so the exact end value is set here.
                progressBar.value = targetXp;
            }

            // Equal levels mean that experience was added but no level was gained.
            if (hero.LastLevelUpInfo.PreviousLevel == hero.LastLevelUpInfo.Level)
            {
                // Call end of level animation
                NoLevelAdded();
            }
            else
            {
                // Prepare to get a new item
                LevelAdded(hero, index);
            }
        }
    }
}
