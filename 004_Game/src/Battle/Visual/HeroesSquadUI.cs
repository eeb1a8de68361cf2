/*
 * Drives the battle screen's squad panel for one side. In Awake each instance registers itself as
 * the static PlayerSquad or EnemySquad, depending on isLocalPlayer. On battle start it builds hero
 * icons into four slots, shows the rank and name, and subscribes to that side's effects, stat
 * modifiers and turn events. Effect icon changes are queued per icon type in updateForIcons and
 * applied one at a time by UpdateIconsCoroutine, which is not started while an ability animation
 * holds lockUpdate. Static entry points such as PlayAttackAndDamage and EffectActivated route
 * attack, damage and ability events to the right squad, which builds a ShowTaskAbility subclass
 * chosen by the ability's Animation string. Each frame UpdateAbilities polls those tasks; once a
 * task has launched its visuals, its reported delay schedules the hit and life-bar damage, and its
 * total duration keeps IsSomeAbilitiesShow true until it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base;
using Battle;
using Elsarex.Framework;
using Local;
using Localization;
using Match3.Mechanics.Common;
using Match3.Mechanics.Mechanics;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = Battle.Debug;
using HorizontalLayoutGroup = UnityEngine.UI.HorizontalLayoutGroup;
using HeroClass = Match3.Mechanics.Common.HeroClass;
using Neighbour = Match3.Mechanics.Common.Neighbour;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

namespace Battle.Visual
{
    public class HeroesSquadUI : MonoCached
    {
		private const float CHECK_EFFECTS_COOLDOWN = 0.25f;

        /// <summary>
        /// Holds the instance whose isLocalPlayer is false; it is set in Awake and set to null in
        /// OnDestroy. Most static helpers here check it for null, but the show tasks read it
        /// directly, so they need both squads present while they run.
        /// </summary>
        public static HeroesSquadUI EnemySquad { get; private set; }
        /// <summary>
        /// Holds the instance whose isLocalPlayer is true. The delayed shots of several show tasks
        /// also run as coroutines on this component, whichever side cast the ability.
        /// </summary>
        public static HeroesSquadUI PlayerSquad { get; private set; }

        /// <summary>
        /// Returns the hero's slot index in its owner's Info.Squad.Heroes, trying the local
        /// player's squad before the enemy's. Empty slots count, so with Heroes = [A, null, B] hero
        /// B gives 2. When neither squad holds the hero, or a player is missing, it returns 0, the
        /// same value as a hero in the first slot.
        /// </summary>
        public static int GetHeroIndexInSquad(Hero abilityHero)
        {
            var heroIndex = SearchHeroIndexInSquad(Game.Instance.Player, abilityHero);
            if (heroIndex >= 0)
                return heroIndex;

            heroIndex = SearchHeroIndexInSquad(Game.Instance.Enemy, abilityHero);
            if (heroIndex >= 0)
                return heroIndex;

            return 0;
        }

        /// <summary>
        /// Scans the player's progress entries in slot order and returns the first index whose
        /// entry equals hero.Info. It returns -1 when the player is null or nothing matches. hero
        /// is dereferenced on each step, so it must not be null when the squad array is non-empty.
        /// </summary>
        private static int SearchHeroIndexInSquad(Player player, Hero hero)
        {
            if (player != null)
            {
                var heroesInBattle = player.Info.Squad.Heroes;

                for (int i = 0, j = 0; i < heroesInBattle.Length; i++)
                {
                    if (heroesInBattle[i] == hero.Info)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Takes one of two paths. With an ability, the attack animation plays now and the ability
        /// goes to EffectActivated, which creates or activates a show task; the hit and life-bar
        /// damage then come later from UpdateAbilities through PlayDamageWithDelay. Without an
        /// ability, nothing happens for a null info or for a value of zero or less; otherwise the
        /// life bar takes the damage immediately.
        /// </summary>
        public static void PlayAttackAndDamage(HealthManager.DamageInfo info, AbilityMechanics ability)
        {
            if(ability != null)
            {
                // Here info may be null; GetSquadsInfo then takes the squads and the hero from the
                // ability's owner instead.
                PlayOnlyAttackAnimation(info, ability);
                EffectActivated(ability, info);
            }
            else
            {
                if (info == null || info.Value <= 0) return;
                // When a player damages itself (Initiator equals Target), no attacker icons
                // animate, but the life bar still plays the damage.
                if (info.Initiator != info.Target) PlayOnlyAttackAnimation(info, ability);
                LifeBar.PlayDamage(info);
            }
        }

        /// <summary>
        /// Resolves which squad attacks, which squad is hit, and whose icons should animate. A
        /// DamageInfo wins over the ability: its initiator and target map to EnemySquad only when
        /// they are Game.Instance.Enemy, and anything else maps to PlayerSquad. With only an
        /// ability, a PlayerEnemy owner means the enemy squad attacks the player squad, any other
        /// owner means the reverse, and the hero list holds just the ability's owner.
        /// </summary>
        private static void GetSquadsInfo(HealthManager.DamageInfo info, AbilityMechanics ability, out HeroesSquadUI squadAttack, out HeroesSquadUI squadDamage, out List<Hero> heroes)
        {
            squadAttack = null; squadDamage = null;
            // When both inputs are null, the squads stay null and this empty list makes the
            // callers' loops run zero times, so the null squads are never touched.
            heroes = new List<Hero>();
            if (info != null)
            {
                squadAttack = info.Initiator == Game.Instance.Enemy ? EnemySquad : PlayerSquad;
                squadDamage = info.Target == Game.Instance.Enemy ? EnemySquad : PlayerSquad;
                heroes = info.Heroes;
            }
            else if (ability != null)
            {
                if (ability.Ability.PlayerOwner is PlayerEnemy)
                {
                    squadAttack = EnemySquad;
                    squadDamage = PlayerSquad;
                }
                else
                {
                    squadAttack = PlayerSquad;
                    squadDamage = EnemySquad;
                }
                heroes = new List<Hero>() { ability.Ability.HeroOwner };
            }
        }

        /// <summary>
        /// For every listed hero, starts the attack coroutine on each icon of the attacking squad
        /// whose hero class equals that hero's class and whose own hero has a positive Attack.
        /// Matching is by class, not identity, so one listed hero can animate several icons of the
        /// same class. An icon matched by two listed heroes starts its attack twice.
        /// </summary>
        public static void PlayOnlyAttackAnimation(HealthManager.DamageInfo info, AbilityMechanics ability)
        {
            HeroesSquadUI squadAttack = null, squadDamage = null; List<Hero> heroes = null;
            GetSquadsInfo(info, ability, out squadAttack, out squadDamage, out heroes);
            int count = 0;
            foreach(var hero in heroes)
            {
                foreach (var icon in squadAttack.icons)
                {
                    if (hero.Class == icon.SelfHeroClass && icon.SelfHero.Attack > 0){
                        // Started through Coroutiner rather than on this component or on the icon.
                        Coroutiner.StartCoroutine(icon.PlayAttack());
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the hit animation on every icon of the damaged squad unless the damage type is
        /// AbilityDamage, and plays the "weapon_damage" sound in both cases. info is read without a
        /// null check, so callers must pass a DamageInfo; PlayDamageWithDelay does.
        /// </summary>
        public static void PlayOnlyDamageAnimation(HealthManager.DamageInfo info, AbilityMechanics ability)
        {
            HeroesSquadUI squadAttack = null, squadDamage = null; List<Hero> heroes = null;
            GetSquadsInfo(info, ability, out squadAttack, out squadDamage, out heroes);
            if (info.Action != HealthManager.DamageType.AbilityDamage)
            {
                // These coroutines run on the damaged squad's component, so that squad's
                // StopAllCoroutines in DestroyIcons ends them.
                foreach (var icon in squadDamage.icons)
                    squadDamage.StartCoroutine(icon.PlayDamage());
            }
            Sounds.PlaySound("weapon_damage", 0, 0.35f);
        }

        /// <summary>
        /// Находит иконку относительно переданного героя, проверяя сначала вражеские иконки героев, затем - иконки игрока
        /// </summary>
        /// <param name="hero">героя - с которым</param>
        public static HeroIcon HeroIconByBattleHeroOfAllPlayers(Hero hero)
        {
            // Icons are matched by the identity of SelfHero, and a missing squad is skipped. The
            // result is null before the squads are built or when no icon shows the hero.
            if (EnemySquad != null)
            {
                foreach (var icon in EnemySquad.icons)
                {
                    if (icon.SelfHero == hero)
                        return icon;
                }
            }

            if (PlayerSquad != null)
            {
                foreach (var icon in PlayerSquad.icons)
                {
                    if (icon.SelfHero == hero)
                        return icon;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes the mana display of every hero icon in both squads, but only once both squads
        /// exist; with either one missing it does nothing at all.
        /// </summary>
        public static void SyncMana()
        {
            if (EnemySquad == null || PlayerSquad == null)
                return;

            foreach (var icon in EnemySquad.icons)
                icon.SyncMana();

            foreach (var icon in PlayerSquad.icons)
                icon.SyncMana();
        }


        /// <summary>
        /// Routes an activated ability to its owner's squad by player type: PlayerControls owners
        /// go to PlayerSquad and PlayerEnemy owners to EnemySquad. An owner of neither type, or a
        /// missing squad, gets no visual. ability must not be null.
        /// </summary>
        public static void EffectActivated(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
        {
            if (ability.Ability.PlayerOwner is PlayerControls && PlayerSquad != null)
                PlayerSquad.EffectActivatedInternal(ability, damageInfo);

            if (ability.Ability.PlayerOwner is PlayerEnemy && EnemySquad != null)
                EnemySquad.EffectActivatedInternal(ability, damageInfo);
        }

        /// <summary>
        /// Same routing as EffectActivated, but for the moment an ability is selected.
        /// EffectSelectInternal acts only on parametrized abilities, creating a task that then
        /// waits for OnActivate or an unselect.
        /// </summary>
        public static void EffectSelect(AbilityMechanics ability)
        {
            if (ability.Ability.PlayerOwner is PlayerControls && PlayerSquad != null)
                PlayerSquad.EffectSelectInternal(ability);

            if (ability.Ability.PlayerOwner is PlayerEnemy && EnemySquad != null)
                EnemySquad.EffectSelectInternal(ability);
        }

        /// <summary>
        /// Broadcasts to every pending show task of both squads. Each task decides whether the hero
        /// concerns it; the base task ignores the call.
        /// </summary>
        public static void EnergyIconFlyToHero(Hero hero)
        {
            if (PlayerSquad != null)
                PlayerSquad.EnergyIconFlyToHeroInternal(hero);

            if (EnemySquad != null)
                EnemySquad.EnergyIconFlyToHeroInternal(hero);
        }

        /// <summary>
        /// Same broadcast as EnergyIconFlyToHero, for the moment the energy icon reaches the hero.
        /// </summary>
        public static void EnergyIconArrivedToHero(Hero hero)
        {
            if (PlayerSquad != null)
                PlayerSquad.EnergyIconArrivedToHeroInternal(hero);

            if (EnemySquad != null)
                EnemySquad.EnergyIconArrivedToHeroInternal(hero);
        }

        /// <summary>
        /// Replaces the contents of reservedVisuals with the given visuals.
        /// </summary>
        private void ReserveAbilityVisuals(AbilityVisual[] visuals, Local.HeroProgress[] squad)
        {
            reservedVisuals.Clear();
            reservedVisuals.AddRange(visuals);
        }

        /// <summary>
        /// A parametrized ability already has a waiting task, created when it was selected, so
        /// activation is offered to every parametrized task in showTasks and each one checks
        /// whether it belongs to this ability. Any other ability gets a fresh task here that
        /// carries the damage info, so its damage plays once the task has run.
        /// </summary>
        private void EffectActivatedInternal(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
        {
            if (ability.IsParametrized)
            {
                if (showTasks.Count > 0)
                {
                    for (int i = 0; i < showTasks.Count; i++)
                    {
                        // The as-cast skips tasks that are not parametrized, since only
                        // parametrized tasks have OnActivate.
                        var parametrizedTask = showTasks[i] as ShowTaskAbilityParametrized;
                        if (parametrizedTask != null)
                            parametrizedTask.OnActivate(ability, damageInfo);
                    }
                }
            }
            else
            {
                CreateAbilityTask(ability, damageInfo);
            }
        }

        /// <summary>
        /// Only parametrized abilities create a task on selection. The task starts without damage
        /// info, which OnActivate supplies later; other abilities wait for EffectActivatedInternal.
        /// </summary>
        private void EffectSelectInternal(AbilityMechanics ability, HealthManager.DamageInfo damageInfo = null)
        {
            if (!ability.IsParametrized)
                return;

            CreateAbilityTask(ability, null);
        }

		/// <summary>
		/// Builds the show task for an ability by looking up its Animation string in
		/// effectType2ShowTaskTypeMap. An unknown string only logs a warning, so no task runs and
		/// UpdateAbilities schedules no delayed damage for that ability. testAbilityType replaces
		/// the mapped type but is used only when the Animation string is known; it needs a
		/// parameterless constructor and must derive from ShowTaskAbility.
		/// </summary>
		private void CreateAbilityTask(AbilityMechanics ability, HealthManager.DamageInfo damageInfo, Type testAbilityType = null)
        {
            ShowTaskAbility showTask = null;

            // TryGetValue overwrites this starting value, setting it to null when the key is
            // missing.
            Type taskType = typeof(ShowTaskAbility);
            if (effectType2ShowTaskTypeMap.TryGetValue(ability.Animation, out taskType))
            {
                if (testAbilityType != null)
                {
                    showTask = Activator.CreateInstance(testAbilityType) as ShowTaskAbility;
                }
                else
                {
                    showTask = Activator.CreateInstance(taskType) as ShowTaskAbility;
                }

                // The task is added to showTasks first, so UpdateAbilities starts polling it.
                // abilityMechanics and damageInfo are set before Initialize because the
                // parametrized task and the rise-rates task read abilityMechanics there.
                showTasks.Add(showTask);
                showTask.abilityMechanics = ability;
                showTask.damageInfo = damageInfo;
                showTask.Initialize();
                // An ability without a Sound name still gets its task; only the warning differs.
                if (!string.IsNullOrEmpty(ability.Sound))
                {
                    Sounds.PlaySound(ability.Sound, 0f, 0.35f);
                }
                else{
                    Debug.LogWarningF("Ability {0} of hero {1} not contains sound description.", ability.Ability.Id, ability.Ability.HeroOwner.PrototypeId);
                }
            }
            else
            {
                Debug.LogWarningF("Not found ability show task for {0}", ability.Animation);
            }
        }

        /// <summary>
        /// Forwards to every pending task of this squad; tasks already removed by UpdateAbilities
        /// no longer receive it.
        /// </summary>
        private void EnergyIconFlyToHeroInternal(Hero hero)
        {
            foreach (var showTask in showTasks)
                showTask.EnergyIconFlyToHero(hero);
        }

        /// <summary>
        /// Same forwarding as the fly notice, for the arrival.
        /// </summary>
        private void EnergyIconArrivedToHeroInternal(Hero hero)
        {
            foreach (var showTask in showTasks)
                showTask.EnergyIconArrivedToHero(hero);
        }

        /// <summary>
        /// Unity's per-frame callback; all ability timing in this class is driven by Time.deltaTime
        /// from this call.
        /// </summary>
        private void Update()
        {
            UpdateAbilities();
        }

        /// <summary>
        /// Runs two passes each frame. The first counts each recorded animation duration down by
        /// Time.deltaTime and drops those that reach zero; IsSomeAbilitiesShow reports whether any
        /// remain. The second polls every show task. A true result means the task's visuals were
        /// launched, so it is removed, its damage is scheduled after its
        /// DelayBeforeDamageAnimationShow, and its TotalAnimationDuration is recorded. For a delay
        /// of 0.8 and a total of 2.0, the hit plays about 0.8 s later and IsSomeAbilitiesShow stays
        /// true for about 2 s.
        /// </summary>
        private void UpdateAbilities()
        {
            for (int i = 0; i < activeAbilitiesShowDurations.Count; i++)
            {
                var remaining = activeAbilitiesShowDurations[i];
                remaining -= Time.deltaTime;
                if (remaining <= 0f)
                {
                    // Stepping i back after RemoveAt keeps the element that slid into slot i from
                    // being skipped. With [0.1, 1.0] and a 0.2 s frame, 0.1 is removed and 1.0 is
                    // still lowered to 0.8 in the same pass.
                    activeAbilitiesShowDurations.RemoveAt(i);
                    i--;
                }
                else
                {
                    activeAbilitiesShowDurations[i] = remaining;
                }
            }

            if (showTasks.Count > 0)
            {
                for (int i = 0; i < showTasks.Count; i++)
                {
                    var showTask = showTasks[i];
                    // A task returns true only once, because it leaves the list immediately; a
                    // parametrized task returns false while it waits.
                    if (showTask.Update())
                    {
                        showTasks.RemoveAt(i);
                        i--;
                        // Tasks with no damage info, such as aborted ones or those created without
                        // a DamageInfo, schedule no hit but still record their duration.
                        if (showTask.damageInfo != null)
                        {
                            // The delay coroutine runs on this squad, the one that owns the
                            // ability, so DestroyIcons on it drops any damage still waiting.
                            StartCoroutine(PlayDamageWithDelay(showTask.DelayBeforeDamageAnimationShow, showTask.damageInfo));
                        }
                        activeAbilitiesShowDurations.Add(showTask.TotalAnimationDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the delay down each frame with Time.deltaTime, then plays the hit on the damaged
        /// squad and the life-bar damage. A delay of zero or less skips the loop, so both play
        /// during the StartCoroutine call itself. At 60 frames per second, a 0.5 s delay takes
        /// about 30 frames.
        /// </summary>
        private IEnumerator PlayDamageWithDelay(float delay, HealthManager.DamageInfo damageInfo)
        {
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            PlayOnlyDamageAnimation(damageInfo, null);
            LifeBar.PlayDamage(damageInfo);
        }

        /// <summary>
        /// Counts only real hero icons. Empty and locked slots exist only in iconsAll, so a squad
        /// with one empty slot out of four reports 3.
        /// </summary>
        public int HeroesCount { get { return icons == null ? 0 : icons.Count; } }

        /// <summary>
        /// The index refers to icons, which skips empty slots, so it equals the slot index from
        /// GetHeroIndexInSquad only when no empty slot comes before the hero. An index out of
        /// range, including -1, gives null.
        /// </summary>
        public HeroIcon HeroIconByIndex(int index)
        {
            return (index <= -1 || index >= HeroesCount) ? null : icons[index];
        }

        /// <summary>
        /// Linear search of this squad's hero icons by SelfHero identity; returns null when the
        /// hero is on the other side.
        /// </summary>
        public HeroIcon HeroIconByBattleHero(Hero hero)
        {
            foreach (var icon in icons)
            {
                if (icon.SelfHero == hero)
                    return icon;
            }
            return null;
        }

        /// <summary>
        /// Records the modifier's current positive and negative values along with the icon types
        /// they drive, listens for its changes, and shows an icon immediately for each non-zero
        /// side. allModifiers.Add throws for a modifier that is already present, so a rebuild must
        /// go through DestroyIcons, which unsubscribes and clears, before calling this again.
        /// </summary>
        private void SubscriveToModifier(
            Modifier modifier, 
            HeroesIconsManager.IconEffectVisualType negativeType, 
            HeroesIconsManager.IconEffectVisualType positiveType)
        {
            modifier.OnChange += Modifier_OnChange;
            allModifiers.Add(modifier, new ModifierInfo()
            {
                lastPositive = modifier.Positive,
                lastNegative = modifier.Negative,
                negativeType = negativeType,
                positiveType = positiveType,
            });
            if (modifier.Positive > 0)
                UpdateEffectIcon(positiveType, NewState.Show);
            if (modifier.Negative > 0)
                UpdateEffectIcon(negativeType, NewState.Show);
        }

        /// <summary>
        /// Resets the effect state, then subscribes to everything that can change this side's
        /// icons: the player's negative and positive effects, four player modifiers, six modifiers
        /// per hero, instant abilities' block changes, both players' ability activation, turn
        /// start, and rune combinations. BuildVisual calls this last, after DestroyVisual has
        /// removed the previous subscriptions and the icons it needs have been built.
        /// </summary>
        private void InitializeEffectsIcons()
        {
            effectsIcons.Clear();
            updateForIcons.Clear();
            allModifiers.Clear();
            // Only the reference is dropped; during a rebuild, any coroutine on this component was
            // already stopped by DestroyIcons.
            updateIconsCoroutine = null;
            lockUpdate = false;
            abilitiesUsed = false;

            // isLocalPlayer picks the same player here as in BuildVisual, so the effect icons
            // follow the side this panel shows.
            Player player = Game.Instance.GetPlayer(isLocalPlayer ? Game.PlayerType.Player : Game.PlayerType.Enemy);
            // Kept so that UnsubscribeFromPlayers removes handlers from this exact object, even if
            // Game's players change later.
            effectsPlayer = player;
            // Cancel and Remove both route to Player_EffectRemove, so an effect ending either way
            // hides its icon unless another source of the same type remains.
            player.OnNegativeEffectAdd += Player_EffectAdd;
            player.OnNegativeEffectCancel += Player_EffectRemove;
            player.OnNegativeEffectRemove += Player_EffectRemove;
            player.OnPositiveEffectAdd += Player_EffectAdd;
            player.OnPositiveEffectCancel += Player_EffectRemove;
            player.OnPositiveEffectRemove += Player_EffectRemove;

            // Flat and percent modifiers share one icon type each, so a change on either one
            // shows, grows, shrinks or hides the same damage or defence icon.
            SubscriveToModifier(player.ModifierAttack, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
            SubscriveToModifier(player.ModifierAttackPersent, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
            SubscriveToModifier(player.ModifierDefence, HeroesIconsManager.IconEffectVisualType.DefenceNegative, HeroesIconsManager.IconEffectVisualType.DefencePositive);
            SubscriveToModifier(player.ModifierDefencePersent, HeroesIconsManager.IconEffectVisualType.DefenceNegative, HeroesIconsManager.IconEffectVisualType.DefencePositive);

            // For each hero, two ability-damage modifiers feed the damage icons and four mana
            // modifiers feed the mana icons; all six are tracked separately in allModifiers.
            foreach (var hero in player.Squad)
            {
                SubscriveToModifier(hero.ModifierAbilityDamage, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
                SubscriveToModifier(hero.ModifierAbilityDamagePersent, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
                SubscriveToModifier(hero.ModifierManaGetting, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingPersent, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingForRunes, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingForRunesPersent, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);

                // Only instant-activation abilities expose OnBlockChange, and a block shows the
                // Stun icon; other ability mechanics are not watched for blocking.
                if (hero.AbilityActive.Mechanics is OnActivateInstantAbilityMechanics)
                {
                    (hero.AbilityActive.Mechanics as OnActivateInstantAbilityMechanics).OnBlockChange += HeroesSquadUI_OnBlockChange;
                }
            }

            abilityPlayer = Game.Instance.Player;
            abilityEnemy = Game.Instance.Enemy;
            // Both players are hooked, so an ability cast by either side pauses icon updates on
            // this squad until WaitForAbility releases it.
            abilityPlayer.BeforeActivateAbility += Player_OnActiveAbility;
            abilityEnemy.BeforeActivateAbility += Player_OnActiveAbility;

            Game.Instance.OnTurnStart += Instance_OnTurnStart;
            // OnCombination is a static event on Actions; DestroyIcons removes this handler again.
            Actions.OnCombination += Actions_OnCombination;

            // Replays Modifier_OnChange for every tracked modifier. Because the last values were
            // just recorded, only modifiers whose values changed since subscription queue
            // anything.
            CheckEffects();
        }

        /// <summary>
        /// true shows the Stun icon and false asks to hide it. UpdateEffectIcon turns that hide
        /// into a decrease if a BlockAbilities effect still exists among the item effects or player
        /// cancelables.
        /// </summary>
        private void HeroesSquadUI_OnBlockChange(bool block)
        {
            UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.Stun, block ? NewState.Show : NewState.Hide);
        }

        /// <summary>
        /// Marks that a combination happened since the last turn start, which stops
        /// PlayerBar_OnDamageOnStartTurn from flashing the bleeding and poison icons.
        /// </summary>
        private void Actions_OnCombination(Combination obj)
        {
            moveCompleted = true;
        }

        /// <summary>
        /// Tears down what InitializeEffectsIcons set up. It destroys the effect icon objects,
        /// drops queued updates, unsubscribes modifiers and players, and stops this component's
        /// coroutines (icon queue, ability waits and delayed damage). It also removes the
        /// combination handler. DestroyVisual and OnDestroy both call it.
        /// </summary>
        private void DestroyIcons()
        {
            foreach (var icon in effectsIcons)
            {
                // The Unity null check skips icons whose objects were already destroyed elsewhere.
                if (icon.Value != null)
                    Destroy(icon.Value.gameObject);
            }
            effectsIcons.Clear();
            updateForIcons.Clear();
            // Handlers come off every tracked modifier before the dictionary is cleared, because
            // clearing first would lose the keys.
            foreach (var modifier in allModifiers.Keys)
                modifier.OnChange -= Modifier_OnChange;
            allModifiers.Clear();
            UnsubscribeFromPlayers();
            this.StopAllCoroutines();
            Actions.OnCombination -= Actions_OnCombination;
        }

        /// <summary>
        /// Removes handlers from the players stored at subscription time, not from Game.Instance's
        /// current ones. The fields are nulled afterwards, so a second call leaves the players
        /// alone and only touches OnTurnStart.
        /// </summary>
        private void UnsubscribeFromPlayers()
        {
            if (effectsPlayer != null)
            {
                effectsPlayer.OnNegativeEffectAdd -= Player_EffectAdd;
                effectsPlayer.OnNegativeEffectCancel -= Player_EffectRemove;
                effectsPlayer.OnNegativeEffectRemove -= Player_EffectRemove;
                effectsPlayer.OnPositiveEffectAdd -= Player_EffectAdd;
                effectsPlayer.OnPositiveEffectCancel -= Player_EffectRemove;
                effectsPlayer.OnPositiveEffectRemove -= Player_EffectRemove;
                // Each hero's block handler comes off the same instant-ability mechanics it was
                // added to in InitializeEffectsIcons.
                foreach (var hero in effectsPlayer.Squad)
                {
                    var mechanics = hero.AbilityActive.Mechanics as OnActivateInstantAbilityMechanics;
                    if (mechanics != null)
                        mechanics.OnBlockChange -= HeroesSquadUI_OnBlockChange;
                }
                effectsPlayer = null;
            }
            if (abilityPlayer != null)
                abilityPlayer.BeforeActivateAbility -= Player_OnActiveAbility;
            if (abilityEnemy != null)
                abilityEnemy.BeforeActivateAbility -= Player_OnActiveAbility;
            abilityPlayer = null;
            abilityEnemy = null;
            // Game.Instance may already be gone when this runs during teardown, so the turn
            // handler is removed only while it exists.
            if (Game.Instance != null)
                Game.Instance.OnTurnStart -= Instance_OnTurnStart;
        }

        /// <summary>
        /// Runs when this side's life bar takes damage after a turn has started. Defence icons
        /// always flash; bleeding and poison flash only if no combination has happened yet this
        /// turn. ActivateBuff ignores types that have no icon.
        /// </summary>
        private void PlayerBar_OnDamageOnStartTurn(LifeBar obj)
        {
            ActivateBuff(HeroesIconsManager.IconEffectVisualType.DefencePositive);
            ActivateBuff(HeroesIconsManager.IconEffectVisualType.DefenceNegative);
            if (!moveCompleted)
            {
                ActivateBuff(HeroesIconsManager.IconEffectVisualType.Bleeding);
                ActivateBuff(HeroesIconsManager.IconEffectVisualType.Poison);
            }
        }

        /// <summary>
        /// Resets moveCompleted, sets each shown icon's turn counter to the longest remaining
        /// duration from GetTurns, and hooks the damage handler onto this side's life bar. Removing
        /// before adding keeps a single subscription no matter how many turns start.
        /// </summary>
        private void Instance_OnTurnStart(Game.PlayerType obj)
        {
            moveCompleted = false;
            foreach (var icon in effectsIcons)
            {
                icon.Value.SetTurn(GetTurns(icon.Key));
            }

            if (isLocalPlayer)
            {
                LifeBar.PlayerBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
                LifeBar.PlayerBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
            else
            {
                LifeBar.EnemyBar.OnDamage -= PlayerBar_OnDamageOnStartTurn;
                LifeBar.EnemyBar.OnDamage += PlayerBar_OnDamageOnStartTurn;
            }
        }

        /// <summary>
        /// Pauses icon updates for the ability's animation and marks that abilities were used,
        /// which makes AddBuffIcons spawn a buff for every hero. The pause ends 0.5 s before
        /// AnimationDuration, so 2.0 s gives a 1.5 s wait. Each cast starts its own wait, so with
        /// overlapping casts the first wait to end clears lockUpdate.
        /// </summary>
        private void Player_OnActiveAbility(Hero arg1, Hero arg2, Ability arg3)
        {
            lockUpdate = true;
            abilitiesUsed = true;
            StartCoroutine(WaitForAbility((arg3.AnimationDuration - 0.5f)));
        }

        /// <summary>
        /// Per-modifier record of the icon types it drives and the values seen at the previous
        /// change, which Modifier_OnChange needs in order to tell growth from shrinkage.
        /// </summary>
        class ModifierInfo
        {
            public HeroesIconsManager.IconEffectVisualType negativeType;
            public HeroesIconsManager.IconEffectVisualType positiveType;
            public int lastPositive;
            public int lastNegative;
        }
        /// <summary>
        /// Compares each side of the modifier with its last value. A value below 1 hides the icon,
        /// a larger value asks for Increase and a smaller one for Decrease; then both last values
        /// are updated. With lastPositive 2, a new 3 gives Increase and a new 0 gives Hide. Going
        /// from 0 to 1 gives Increase, which creates the icon when none exists. Only tracked
        /// modifiers may arrive here, otherwise the lookup throws.
        /// </summary>
        private void Modifier_OnChange(Modifier obj)
        {
            ModifierInfo mInfo = allModifiers[obj];
            if (mInfo.lastPositive != obj.Positive)
            {
                if (obj.Positive < 1)
                    UpdateEffectIcon(mInfo.positiveType, NewState.Hide);
                else
                    UpdateEffectIcon(mInfo.positiveType, mInfo.lastPositive < obj.Positive ? NewState.Increase : NewState.Decrease);
            }
            if (mInfo.lastNegative != obj.Negative)
            {
                if (obj.Negative < 1)
                    UpdateEffectIcon(mInfo.negativeType, NewState.Hide);
                else
                    UpdateEffectIcon(mInfo.negativeType, mInfo.lastNegative < obj.Negative ? NewState.Increase : NewState.Decrease);
            }
            mInfo.lastNegative = obj.Negative;
            mInfo.lastPositive = obj.Positive;
        }

        /// <summary>
        /// GetEffectType returns Empty for effects other than bleeding and stun, and
        /// UpdateEffectIcon ignores Empty, so such effects show nothing.
        /// </summary>
        private void Player_EffectAdd(ICancellable effect)
        {
            UpdateEffectIcon(GetEffectType(effect), NewState.Show);
        }
        /// <summary>
        /// Inside UpdateEffectIcon, this hide can become a Decrease while other sources of the same
        /// type remain.
        /// </summary>
        private void Player_EffectRemove(ICancellable effect)
        {
            UpdateEffectIcon(GetEffectType(effect), NewState.Hide);
        }

        /// <summary>
        /// Runs Modifier_OnChange for every tracked modifier, so any modifier whose value differs
        /// from its recorded one queues an update.
        /// </summary>
        private void CheckEffects()
        {
            foreach (var modifierVisual in allModifiers)
                Modifier_OnChange(modifierVisual.Key);
        }

        /// <summary>
        /// The requested change for one icon type. Show and Increase both create the icon when it
        /// is absent, or add 10 to its bonus when it exists; Decrease subtracts 10 when the icon
        /// exists; Hide removes it.
        /// </summary>
        enum NewState
        {
            Show,
            Hide,
            Increase,
            Decrease
        }
        /// <summary>
        /// Queues a change for one icon type; Empty and Count are not real icons and are ignored. A
        /// Hide becomes Decrease when any hero item effect or player cancelable still matches the
        /// type, so the icon stays while another source remains. Only the latest state per type is
        /// kept, so Show followed by Hide before the queue runs leaves just Hide. The queue
        /// coroutine is started unless one is already running or an ability holds lockUpdate.
        /// </summary>
        private void UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType type, NewState state)
        {
            if (type == HeroesIconsManager.IconEffectVisualType.Empty || type == HeroesIconsManager.IconEffectVisualType.Count)
                return;
            if (state == NewState.Hide)
            {
                var player = Game.Instance.GetPlayer(isLocalPlayer ? Game.PlayerType.Player : Game.PlayerType.Enemy);

                foreach (var hero in player.Squad)
                {
                    foreach (var visual in hero.ItemsEffects)
                    {
                        foreach (var e in visual.Value)
                        {
                            if (IsEqualsIconEffectVisualType(e.GetEffectType(), type))
                            {
                                state = NewState.Decrease;
                                break;
                            }
                        }
                        // Once a match turns the state into Decrease, the item loop for this hero
                        // stops; later heroes are still walked but cannot change the state.
                        if (state != NewState.Hide) break;
                    }
                }
                if (state == NewState.Hide)
                {
                    // Reached only when no item effect matched; player-level cancelables get the
                    // last chance to keep the icon.
                    foreach (var cancelable in player.AllCancelable)
                    {
                        if (IsEqualsIconEffectVisualType(cancelable.GetEffectType(), type))
                        {
                            state = NewState.Decrease;
                            break;
                        }
                    }
                }
            }
            // Overwrites any pending state for the type, which is why several requests for one
            // type collapse to the latest.
            if (!updateForIcons.ContainsKey(type))
                updateForIcons.Add(type, state);
            else
                updateForIcons[type] = state;
            // While lockUpdate is set, requests only accumulate; WaitForAbility starts the queue
            // when the lock lifts.
            if (updateIconsCoroutine == null && !lockUpdate)
            {
                // Unity cannot start a coroutine on an inactive GameObject, so in that case the
                // queue runs through Coroutiner instead.
                if (!gameObject.activeInHierarchy)
                    Coroutiner.StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
                else
                    StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
            }
        }

        /// <summary>
        /// Plays the activation effect on the existing icon of the type; types without an icon, or
        /// with a null icon entry, are skipped.
        /// </summary>
        private void ActivateBuff(HeroesIconsManager.IconEffectVisualType type)
        {
            if (effectsIcons.ContainsKey(type) && effectsIcons[type] != null)
                effectsIcons[type].SetActivate();
        }

        /// <summary>
        /// Maps a cancellable effect to its icon. Bleeding whose Animation is one of the two poison
        /// show-task names shows as Poison, any other bleeding as Bleeding, and stun as Stun.
        /// Everything else maps to Empty, which UpdateEffectIcon ignores.
        /// </summary>
        private HeroesIconsManager.IconEffectVisualType GetEffectType(ICancellable effect)
        {
            if (effect is BleedingInjuryMechanics)
            {
                switch ((effect as BleedingInjuryMechanics).Animation)
                {
                    case "ShowTaskPlagueCloud":
                    case "ShowTaskVolleyOfPoisonArrows":
                        return HeroesIconsManager.IconEffectVisualType.Poison;
                }
                return HeroesIconsManager.IconEffectVisualType.Bleeding;
            }
            if (effect is StunMechanics)
                return HeroesIconsManager.IconEffectVisualType.Stun;
            return HeroesIconsManager.IconEffectVisualType.Empty;
        }

        // next buff spawn on activate buff
        private void AddBuffIcons(HeroesIconsManager.IconEffectVisualType type)
        {
            // Called when a new effect icon is created, to spawn flying BuffIcons that end on it.
            // Each matching player-level cancelable spawns one buff whose position is not set
            // here. Then, if any ability has been used, one buff starts at each hero icon of the
            // squad; otherwise only heroes whose item effects match spawn one. Only the first buff
            // spawned gets the parent's Animator; the rest get null. effectsIcons[type] must
            // already hold the new icon, which UpdateIconsCoroutine ensures.
            var player = Game.Instance.GetPlayer(isLocalPlayer ? Game.PlayerType.Player : Game.PlayerType.Enemy);
            var parent = effectsIcons[type];
            bool added = false;

            foreach (var cancelable in player.AllCancelable)
            {
                if (IsEqualsIconEffectVisualType(cancelable.GetEffectType(), type))
                {
                    // icons[0] serves only to find the root canvas, so this branch needs at least
                    // one hero icon in the squad.
                    var root = UIHelper.FindRootCanvas(icons[0]).transform;
                    var buff = Instantiate(buffIconPrefab);
                    buff.transform.SetParent(root, false);
                    // The last argument is true for these player-level buffs and false for the
                    // buffs placed at hero icons below.
                    buff.Set(type, !added ? parent.Animator : null, parent.transform, true);
                    added = true;
                }
            }

            // abilitiesUsed stays true once either side has cast an ability after the last
            // InitializeEffectsIcons, so from then on every hero with an icon spawns a buff.
            if (abilitiesUsed)
            {
                foreach (var hero in player.Squad)
                {
                    var icon = HeroIconByBattleHero(hero);
                    if (icon != null)
                    {
                        var root = UIHelper.FindRootCanvas(icon).transform;
                        var buff = Instantiate(buffIconPrefab);
                        buff.transform.SetParent(root, false);
                        buff.transform.position = icon.transform.position;
                        buff.Set(type, !added ? parent.Animator : null, parent.transform, false);
                        added = true;
                    }
                }
            }
            else
            {
                foreach (var hero in player.Squad)
                {
                    bool hasEffect = false;
                    // A hero qualifies if any of its item effect lists holds an effect of this
                    // type; the two breaks stop scanning as soon as one is found.
                    foreach (var visual in hero.ItemsEffects)
                    {
                        foreach (var e in visual.Value)
                        {
                            if (IsEqualsIconEffectVisualType(e.GetEffectType(), type))
                            {
                                hasEffect = true;
                                break;
                            }
                        }
                        if (hasEffect) break;
                    }
                    if (hasEffect)
                    {
                        var icon = HeroIconByBattleHero(hero);
                        if (icon != null)
                        {
                            var root = UIHelper.FindRootCanvas(icon).transform;
                            var buff = Instantiate(buffIconPrefab);
                            buff.transform.SetParent(root, false);
                            buff.transform.position = icon.transform.position;
                            buff.Set(type, !added ? parent.Animator : null, parent.transform, false);
                            added = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether an effect type belongs to an icon type. EffectType alone does not carry
        /// the animation that GetEffectType uses to tell poison from bleeding, so
        /// EffectType.Bleeding compared with either Poison or Bleeding gives true. Unmapped effect
        /// types become Empty and match only Empty.
        /// </summary>
        private bool IsEqualsIconEffectVisualType(EffectType effectType, HeroesIconsManager.IconEffectVisualType comparedVisualType)
        {
            HeroesIconsManager.IconEffectVisualType type = HeroesIconsManager.IconEffectVisualType.Empty;
            switch (effectType)
            {
                case EffectType.Bleeding:
                    type = comparedVisualType == HeroesIconsManager.IconEffectVisualType.Poison ? HeroesIconsManager.IconEffectVisualType.Poison : HeroesIconsManager.IconEffectVisualType.Bleeding; break;
                case EffectType.BlockAbilities:
                    type = HeroesIconsManager.IconEffectVisualType.Stun; break;
                case EffectType.AttackNegative:
                    type = HeroesIconsManager.IconEffectVisualType.DamageNegative; break;
                case EffectType.AttackPositive:
                    type = HeroesIconsManager.IconEffectVisualType.DamagePositive; break;
                case EffectType.DefenceNegative:
                    type = HeroesIconsManager.IconEffectVisualType.DefenceNegative; break;
                case EffectType.DefencePositive:
                    type = HeroesIconsManager.IconEffectVisualType.DefencePositive; break;
                case EffectType.ManaNegative:
                    type = HeroesIconsManager.IconEffectVisualType.ManaNegative; break;
                case EffectType.ManaPositive:
                    type = HeroesIconsManager.IconEffectVisualType.ManaPositive; break;
            }
            return type == comparedVisualType;
        }

        // calc effects count by type
        private int GetCount(HeroesIconsManager.IconEffectVisualType type)
        {
            var player = Game.Instance.GetPlayer(isLocalPlayer ? Game.PlayerType.Player : Game.PlayerType.Enemy);
            EffectType dType;

            switch (type)
            {
                case HeroesIconsManager.IconEffectVisualType.Bleeding:
                case HeroesIconsManager.IconEffectVisualType.Poison: dType = EffectType.Bleeding; break;
                case HeroesIconsManager.IconEffectVisualType.DamageNegative: dType = EffectType.AttackNegative; break;
                case HeroesIconsManager.IconEffectVisualType.DamagePositive: dType = EffectType.AttackPositive; break;
                case HeroesIconsManager.IconEffectVisualType.DefenceNegative: dType = EffectType.DefenceNegative; break;
                case HeroesIconsManager.IconEffectVisualType.DefencePositive: dType = EffectType.DefencePositive; break;
                case HeroesIconsManager.IconEffectVisualType.ManaNegative: dType = EffectType.ManaNegative; break;
                case HeroesIconsManager.IconEffectVisualType.ManaPositive: dType = EffectType.ManaPositive; break;
                case HeroesIconsManager.IconEffectVisualType.Stun: dType = EffectType.BlockAbilities; break;
                default: return 0;
            }

            int count = 0;
            foreach (var cancelable in player.AllCancelable)
            {
                // Only effects whose type equals the mapped EffectType reach the switch; for both
                // Bleeding and Poison that is EffectType.Bleeding.
                if (cancelable.GetEffectType() == dType)
                {
                    switch (type)
                    {
                        case HeroesIconsManager.IconEffectVisualType.Bleeding:
                        case HeroesIconsManager.IconEffectVisualType.Poison:
                            // A bleeding-typed effect that is not a BleedingInjuryMechanics adds
                            // nothing to either icon's count.
                            if (cancelable is BleedingInjuryMechanics)
                            {
                                switch ((cancelable as BleedingInjuryMechanics).Animation)
                                {
                                    case "ShowTaskPlagueCloud":
                                    case "ShowTaskVolleyOfPoisonArrows":
                                        if (type == HeroesIconsManager.IconEffectVisualType.Poison)
                                            count++;
                                        break;
                                    default:
                                        if (type == HeroesIconsManager.IconEffectVisualType.Bleeding)
                                            count++;
                                        break;
                                }
                            }
                            break;
                        default: count++; break;
                    }
                }
            }
            // Hero-level cancelables follow the same rules as the player-level ones above, and
            // their matches are added to the same total.
            foreach (var hero in player.Squad)
            {
                foreach (var cancelable in hero.AllCancelable)
                {
                    if (cancelable.GetEffectType() == dType)
                    {
                        switch (type)
                        {
                            case HeroesIconsManager.IconEffectVisualType.Bleeding:
                            case HeroesIconsManager.IconEffectVisualType.Poison:
                                if (cancelable is BleedingInjuryMechanics)
                                {
                                    switch ((cancelable as BleedingInjuryMechanics).Animation)
                                    {
                                        case "ShowTaskPlagueCloud":
                                        case "ShowTaskVolleyOfPoisonArrows":
                                            if (type == HeroesIconsManager.IconEffectVisualType.Poison)
                                                count++;
                                            break;
                                        default:
                                            if (type == HeroesIconsManager.IconEffectVisualType.Bleeding)
                                                count++;
                                            break;
                                    }
                                }
                                break;
                            default: count++; break;
                        }
                    }
                }
            }
            return count;
        }

        // calc max turn count effect by type
        private int GetTurns(HeroesIconsManager.IconEffectVisualType type)
        {
            var player = Game.Instance.GetPlayer(isLocalPlayer ? Game.PlayerType.Player : Game.PlayerType.Enemy);

            if (type == HeroesIconsManager.IconEffectVisualType.Stun)
            {
                // Logged on every Stun call, including each turn start while a Stun icon is shown.
                Debug.LogWarningF("Stun turns = {0}", player.Squad[0].AbilityActive.Mechanics.BlockTurns);
                return player.Squad[0].AbilityActive.Mechanics.BlockTurns;
            }

            EffectType dType;
            switch (type)
            {
                case HeroesIconsManager.IconEffectVisualType.Bleeding:
                case HeroesIconsManager.IconEffectVisualType.Poison: dType = EffectType.Bleeding; break;
                case HeroesIconsManager.IconEffectVisualType.DamageNegative: dType = EffectType.AttackNegative; break;
                case HeroesIconsManager.IconEffectVisualType.DamagePositive: dType = EffectType.AttackPositive; break;
                case HeroesIconsManager.IconEffectVisualType.DefenceNegative: dType = EffectType.DefenceNegative; break;
                case HeroesIconsManager.IconEffectVisualType.DefencePositive: dType = EffectType.DefencePositive; break;
                case HeroesIconsManager.IconEffectVisualType.ManaNegative: dType = EffectType.ManaNegative; break;
                case HeroesIconsManager.IconEffectVisualType.ManaPositive: dType = EffectType.ManaPositive; break;
                case HeroesIconsManager.IconEffectVisualType.Stun: dType = EffectType.BlockAbilities; break;
                default:
                    // Empty, Count and any other unmapped type log a warning and report 0 turns.
                    Debug.LogWarningF("EffectsIcons.GetTurns({0}) - type not supported", type);
                    return 0;
            }

            int count = 0;
            foreach (var cancelable in player.AllCancelable)
            {
                if (cancelable.GetEffectType() == dType)
                {
                    switch (type)
                    {
                        case HeroesIconsManager.IconEffectVisualType.Bleeding:
                        case HeroesIconsManager.IconEffectVisualType.Poison:
                            if (cancelable is BleedingInjuryMechanics)
                            {
                                switch ((cancelable as BleedingInjuryMechanics).Animation)
                                {
                                    case "ShowTaskPlagueCloud":
                                    case "ShowTaskVolleyOfPoisonArrows":
                                        if (type == HeroesIconsManager.IconEffectVisualType.Poison)
                                            count = Mathf.Max(count, (cancelable as BleedingInjuryMechanics).Turns);
                                        break;
                                    default:
                                        if (type == HeroesIconsManager.IconEffectVisualType.Bleeding)
                                            count = Mathf.Max(count, (cancelable as BleedingInjuryMechanics).Turns);
                                        break;
                                }
                            }
                            break;
                        default: count = Mathf.Max(count, cancelable.GetTurnsCount()); break;
                    }
                }
            }
            // Hero-level effects can raise the maximum found among the player-level ones.
            foreach (var hero in player.Squad)
            {
                foreach (var cancelable in hero.AllCancelable)
                {
                    if (cancelable.GetEffectType() == dType)
                    {
                        switch (type)
                        {
                            case HeroesIconsManager.IconEffectVisualType.Bleeding:
                            case HeroesIconsManager.IconEffectVisualType.Poison:
                                if (cancelable is BleedingInjuryMechanics)
                                {
                                    switch ((cancelable as BleedingInjuryMechanics).Animation)
                                    {
                                        case "ShowTaskPlagueCloud":
                                        case "ShowTaskVolleyOfPoisonArrows":
                                            if (type == HeroesIconsManager.IconEffectVisualType.Poison)
                                                count = Mathf.Max(count, (cancelable as BleedingInjuryMechanics).Turns);
                                            break;
                                        default:
                                            if (type == HeroesIconsManager.IconEffectVisualType.Bleeding)
                                                count = Mathf.Max(count, (cancelable as BleedingInjuryMechanics).Turns);
                                            break;
                                    }
                                }
                                break;
                            default: count = Mathf.Max(count, cancelable.GetTurnsCount()); break;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Waits one frame so that requests from the same frame gather, then applies one queued
        /// type every 0.2 s until the queue is empty. Each entry is removed before it is applied,
        /// so a new request for that type during the wait is queued again rather than lost. The
        /// loop does not stop when lockUpdate is set; the lock only blocks starting. With three
        /// types queued, the last is applied about 0.4 s after the first.
        /// </summary>
        private IEnumerator UpdateIconsCoroutine()
        {
            yield return null;

            while (updateForIcons.Count > 0)
            {
                // Copies the dictionary only to read one entry; Dictionary does not promise an
                // order, so which type goes first is not defined.
                var icon = new List<KeyValuePair<HeroesIconsManager.IconEffectVisualType, NewState>>(updateForIcons)[0];
                updateForIcons.Remove(icon.Key);
                switch (icon.Value)
                {
                    case NewState.Show:
                    case NewState.Increase:
                        // An icon that is already shown gets a +10 bonus instead of a second icon,
                        // for both Show and Increase.
                        if (effectsIcons.ContainsKey(icon.Key))
                        {
                            effectsIcons[icon.Key].SetBonus(10);
                        }
                        else
                        {
                            var newIcon = Instantiate(effectIconPrefab);
                            // Registered before AddBuffIcons, which reads effectsIcons for the new
                            // type.
                            effectsIcons.Add(icon.Key, newIcon);
                            newIcon.Set(icon.Key);
                            newIcon.transform.SetParent(effectsIconsGroup.transform, false);
                            // New icons for the local player go to the front of the horizontal
                            // group; the enemy's go to the end.
                            if (isLocalPlayer)
                                newIcon.transform.SetSiblingIndex(0);
                            AddBuffIcons(icon.Key);
                        }
                        break;
                    case NewState.Hide:
                        if (effectsIcons.ContainsKey(icon.Key))
                        {
                            effectsIcons[icon.Key].Hide();
                            // After removal, a later Show or Increase builds a new icon rather
                            // than reusing this one.
                            effectsIcons.Remove(icon.Key);
                        }
                        break;
                    case NewState.Decrease:
                        // A Decrease for a type with no icon does nothing.
                        if (effectsIcons.ContainsKey(icon.Key))
                            effectsIcons[icon.Key].SetBonus(-10);
                        break;
                }
                yield return new WaitForSeconds(0.2f);
            }

            // Requests added while this coroutine waited between icons are taken by the loop too.
            updateIconsCoroutine = null;
        }

        /// <summary>
        /// Waits out the ability animation, lifts the lock, and starts the icon queue if requests
        /// piled up meanwhile and no queue is running.
        /// </summary>
        private IEnumerator WaitForAbility(float time)
        {
            yield return new WaitForSeconds(time);
            lockUpdate = false;
            if (updateForIcons.Count > 0 && updateIconsCoroutine == null)
                StartCoroutine(updateIconsCoroutine = UpdateIconsCoroutine());
        }
        
        /// <summary>
        /// Instantiated once per shown effect type, under effectsIconsGroup.
        /// </summary>
        [SerializeField] private EffectIcon effectIconPrefab;
        /// <summary>
        /// Instantiated for each flying buff in AddBuffIcons, under the root canvas.
        /// </summary>
        [SerializeField] private BuffIcon buffIconPrefab;

        /// <summary>
        /// One live icon per effect type this side shows. Keys are added and removed only by
        /// UpdateIconsCoroutine and cleared by DestroyIcons.
        /// </summary>
        private Dictionary<HeroesIconsManager.IconEffectVisualType, EffectIcon> effectsIcons = new Dictionary<HeroesIconsManager.IconEffectVisualType, EffectIcon>();
        /// <summary>
        /// Pending changes, holding only the latest state per type until UpdateIconsCoroutine takes
        /// them.
        /// </summary>
        private Dictionary<HeroesIconsManager.IconEffectVisualType, NewState> updateForIcons = new Dictionary<HeroesIconsManager.IconEffectVisualType, NewState>();
        /// <summary>
        /// Every modifier this squad listens to, with its last seen values; the keys are also what
        /// DestroyIcons unsubscribes from.
        /// </summary>
        private Dictionary<Modifier, ModifierInfo> allModifiers = new Dictionary<Modifier, ModifierInfo>();
        /// <summary>
        /// Non-null while the icon queue coroutine runs, which keeps UpdateEffectIcon and
        /// WaitForAbility from starting a second one.
        /// </summary>
        private IEnumerator updateIconsCoroutine;
        /// <summary>
        /// Set while an ability animation plays; new icon queues do not start until WaitForAbility
        /// clears it.
        /// </summary>
        private bool lockUpdate = false;
        /// <summary>
        /// False from turn start until a rune combination happens.
        /// </summary>
        private bool moveCompleted;
        /// <summary>
        /// Set by the first ability cast after InitializeEffectsIcons, and read by AddBuffIcons.
        /// </summary>
        private bool abilitiesUsed;
        /// <summary>
        /// The player whose effects this squad subscribed to, kept for unsubscribing.
        /// </summary>
        private Player effectsPlayer;
        /// <summary>
        /// Both players' ability events are hooked; these two fields keep them for unsubscribing.
        /// </summary>
        private Player abilityPlayer;
        private Player abilityEnemy;

        /// <summary>
        /// Decides which static slot this instance fills in Awake, and whose player, effects and
        /// life bar it shows.
        /// </summary>
        [SerializeField] private bool isLocalPlayer = true;
        
        /// <summary>
        /// Parent slots in order. BuildVisual places up to four slot transforms into these, so
        /// there must be at least as many entries as slots built.
        /// </summary>
        [SerializeField] private RectTransform[] iconsSlots;
        [SerializeField] private Text playerName;
        [SerializeField] private HorizontalLayoutGroup effectsIconsGroup;        

        [SerializeField] private RectTransform rankRoot;
        [SerializeField] private HubRank rankPrefab;
        private HubRank rank;

        /// <summary>
        /// Hero icons only, in slot order with empty slots skipped; HeroesCount, HeroIconByIndex
        /// and the show tasks' targets all come from here.
        /// </summary>
        private List<HeroIcon> icons = new List<HeroIcon>(4);
        /// <summary>
        /// Every slot transform built (hero, empty or locked), in slot order; DestroyVisual
        /// destroys and clears them.
        /// </summary>
        private List<Transform> iconsAll = new List<Transform>(4);

        private float checkEffectsCooldown;


        // show task

        private List<ShowTaskAbility> showTasks = new List<ShowTaskAbility>();
        /// <summary>
        /// Holds the visuals passed to ReserveAbilityVisuals.
        /// </summary>
        private List<AbilityVisual> reservedVisuals = new List<AbilityVisual>();

        /// <summary>
        /// Seconds left for each finished show task's total animation, counted down in
        /// UpdateAbilities.
        /// </summary>
        private List<float> activeAbilitiesShowDurations = new List<float>(10);

        /// <summary>
        /// True while any launched ability animation still has time left.
        /// </summary>
        public bool IsSomeAbilitiesShow
        {
            get
            {
                return activeAbilitiesShowDurations.Count > 0;
            }
        }

        // map effect type to type of ShowTaskAbility
        private Dictionary<string, Type> effectType2ShowTaskTypeMap = new Dictionary<string, Type>() {
            { "ShowTaskThunderstorm", typeof(ShowTaskThunderstorm) },
            { "ShowTaskTornado", typeof(ShowTaskTornado) },
            { "ShowTaskSalamander",  typeof(ShowTaskSalamander) },
            { "ShowTaskDaggersFanReskin8", typeof(ShowTaskDaggersFanReskin8) },
            { "ShowTaskDaggersFanReskin", typeof(ShowTaskDaggersFanReskin) },
            { "ShowTaskDaggersFan", typeof(ShowTaskDaggersFan) },
            { "ShowTaskFrenzy", typeof(ShowTaskFrenzy) },
            { "ShowTaskVolleyOfPoisonArrows", typeof(ShowTaskVolleyOfPoisonArrows) },
            { "ShowTaskSwordHit", typeof(ShowTaskSwordHit) },
            { "ShowTaskSwordHitReskin", typeof(ShowTaskSwordHitReskin) },
            { "ShowTaskSwordHitReskin8", typeof(ShowTaskSwordHitReskin8) },
            { "ShowTaskSwordHitMonster", typeof(ShowTaskSwordHitMonster) },
            { "ShowTaskZuluSpearShot", typeof(ShowTaskZuluSpearShot) },
            { "ShowTaskSpearShotReskin8", typeof(ShowTaskSpearShotReskin8) },
            { "ShowTaskFireballReskin7", typeof(ShowTaskFireballReskin7) },
            { "ShowTaskSpearShotReskin7", typeof(ShowTaskSpearShotReskin7) },
            { "ShowTaskVolleyOfArrowsReskin7", typeof(ShowTaskVolleyOfArrowsReskin7) },
            { "ShowTaskSpearShotReskin", typeof(ShowTaskSpearShotReskin) },
            { "ShowTaskSpearShot", typeof(ShowTaskSpearShot) },
            { "ShowTaskVolleyOfArrowsReskin", typeof(ShowTaskVolleyOfArrowsReskin) },
            { "ShowTaskAxe", typeof(ShowTaskAxe) },
            { "ShowTaskDivaAxe", typeof(ShowTaskDivaAxe) },
            { "ShowTaskPowerfulBite", typeof(ShowTaskPowerfulBite) },
            { "ShowTaskEnergyRush", typeof(ShowTaskEnergyRush) },
            { "ShowTaskMultishot", typeof(ShowTaskMultishot) },
            { "ShowTaskFireball", typeof(ShowTaskFireball) },
            { "ShowTaskBattleCry", typeof(ShowTaskBattleCry) },
            { "ShowTaskBleeding", typeof(ShowTaskBleeding) },
            { "ShowTaskStun", typeof(ShowTaskStun) },
            { "ShowTaskHourOfGlory", typeof(ShowTaskHourOfGlory) },
            { "ShowTaskCleanSong", typeof(ShowTaskCleanSong) },
            { "ShowTaskIceShield", typeof(ShowTaskIceShield) },
            { "ShowTaskFury", typeof(ShowTaskFury) },
            { "ShowTaskRage", typeof(ShowTaskRage) },
            { "ShowTaskVolleyOfArrows", typeof(ShowTaskVolleyOfArrows) },
            { "ShowTaskChiefSmuggler", typeof(ShowTaskChiefSmuggler) },
            { "ShowTaskRiseRates", typeof(ShowTaskRiseRates) },
            { "ShowTaskStraightFight", typeof(ShowTaskStraightFight) },
            { "ShowTaskFear", typeof(ShowTaskFear) },
            { "ShowTaskDamnation", typeof(ShowTaskDamnation) },
            { "ShowTaskFreezing", typeof(ShowTaskFreezing) },
            { "ShowTaskInspiration", typeof(ShowTaskInspiration) },
            { "ShowTaskPlagueCloud", typeof(ShowTaskPlagueCloud) },
            { "ShowTaskWeakness", typeof(ShowTaskWeakness) },
            { "ShowTaskStoneSkin", typeof(ShowTaskStoneSkin) },
            { "ShowTaskPigCudgels", typeof(ShowTaskPigCudgels) },
            { "ShowTaskBlackLabel", typeof(ShowTaskBlackLabel) },
            { "ShowTaskHolyStrike", typeof(ShowTaskHolyStrike) },
            { "ShowTaskSnakeAttack", typeof(ShowTaskSnakeAttack) },
            { "ShowTaskDragonAttack", typeof(ShowTaskDragon) },
            { "ShowTaskDeathDischarge", typeof(ShowTaskDeathDischarge) },
            { "ShowTaskVoodoo", typeof(ShowTaskVoodoo) },
            { "ShowTaskCaptainPirate", typeof(ShowTaskCaptainPirate) },
            { "ShowTaskRipper", typeof(ShowTaskRipper) }
        };

        #region Visual
        /// <summary>
        /// Registers this instance in the static slot for its side, replacing any earlier one.
        /// Building is deferred to BattleController.OnBattleStart, since BuildVisual reads
        /// Game.Instance's players.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (isLocalPlayer == true)
            {
                HeroesSquadUI.PlayerSquad = this;
            }
            else
            {
                HeroesSquadUI.EnemySquad = this;
            }

            BattleController.OnBattleStart += Battle_BattleController_OnBattleStart;
        }

        

         /// <summary>
         /// Each battle start rebuilds the whole panel; BuildVisual first tears down the previous
         /// build.
         /// </summary>
         private void Battle_BattleController_OnBattleStart()
        {
            BuildVisual();
        }
        
        /// <summary>
        /// Unhooks the battle-start event, tears down icons and subscriptions, and clears its
        /// side's static slot. The slot is cleared even if another instance has taken it since.
        /// </summary>
        private void OnDestroy()
        {
            BattleController.OnBattleStart -= Battle_BattleController_OnBattleStart;
            DestroyIcons();

            if (isLocalPlayer == true)
            {
                HeroesSquadUI.PlayerSquad = null;
            }
            else
            {
                HeroesSquadUI.EnemySquad = null;
            }
        }

        /// <summary>
        /// Rebuilds the panel from this side's player: four slot objects, the rank widget, the
        /// name, then the effect subscriptions. Heroes in player.Squad fill the non-null entries of
        /// Info.Squad.Heroes in order; null entries become empty slots, and indices past the array
        /// become locked slots. With Heroes of length 3 as [A, null, B], the slots are hero, empty,
        /// hero, locked, and icons holds two entries.
        /// </summary>
        private void BuildVisual()
        {
            DestroyVisual();

            Hero[] localHeroes = null;
            Hero[] heroes = null;

            var isBot = false;
            Player player = null;
            if (isLocalPlayer == true)
            {
                player = Game.Instance.Player;
            }
            else
            {
                player = Game.Instance.Enemy;

                isBot = Game.Instance.Enemy is PlayerBot;
            }
            if(player != null)
            { 
                // heroesInBattle has one entry per slot, null for empty ones, while player.Squad
                // lists only real heroes; j walks Squad as non-null slots are met.
                HeroProgress[] heroesInBattle = player.Info.Squad.Heroes;
                heroes = player.Squad;

                // For example, Heroes [A, null, B] with Squad [a, b] yields localHeroes [a, null,
                // b].
                localHeroes = new Hero[heroesInBattle.Length];
                for (int i = 0, j = 0; i < localHeroes.Length; i++)
                {
                    if (heroesInBattle[i] == null)
                        localHeroes[i] = null;
                    else
                        localHeroes[i] = heroes[j++];
                }
            } 

            // Exactly four slots are built, whatever the squad size.
            for (int i = 0; i < 4; i++)
            {
                UnityEngine.Transform pair = null;

                if (i < localHeroes.Length)
                {
                    bool isEmpty = true;

                    if (localHeroes[i] != null)
                    {
                        // The second argument is true for the enemy side; a null result leaves the
                        // slot empty instead.
                        HeroIcon pairIcon = HeroesIconsManager.Instance.BuildIconForHero(localHeroes[i], !isLocalPlayer);

                        if (pairIcon != null)
                        {
                            pair = pairIcon.transform;
                            icons.Add(pairIcon);

                            isEmpty = false;
                        }
                    }

                    // Covers both a null slot and a hero whose icon could not be built.
                    if (isEmpty == true)
                    {
                        pair = HeroesIconsManager.Instance.BuildEmptySlot(false, !isLocalPlayer);
                    }
                }
                else
                {
                    // Slots past the squad's length are built as locked and told which player they
                    // belong to.
                    pair = HeroesIconsManager.Instance.BuildEmptySlot(true, !isLocalPlayer);
                    var lockedSlot = pair.GetComponent<LockedHeroSlot>();
                    if(lockedSlot != null)
                    {
                        lockedSlot.Player = player;
                    }
                }

                if (pair != null)
                {
                    iconsAll.Add(pair);
                }
            }
            
            // Each slot goes into iconsSlots at the same index, keeps its local layout, is placed
            // last among that slot's children and gets unit scale; hero icons are linked back to
            // this squad.
            for (int i = 0; i < iconsAll.Count; i++)
            {
                UnityEngine.Transform pair = iconsAll[i];
                var icon = pair.gameObject.GetComponent<HeroIcon>();
                UnityEngine.Transform pairSlot = iconsSlots[i];

                pair.SetParent(pairSlot, false);
                pair.SetAsLastSibling();
                pair.localScale = Vector3.one;

                if (icon != null)
                    icon.LinkWithSquadUI(this);
            }

            // The rank widget is replaced on every build, so repeated battle starts do not stack
            // copies.
            if (rank != null)
                Destroy(rank.gameObject);
            rank = Instantiate(rankPrefab);
            rank.transform.SetParent(rankRoot, false);
            rank.SetPlayer(player.Info, false);

            // Bot names go through LocalizeAndShow; other players' names are shown as written.
            if (player is PlayerBot)
            {
                playerName.LocalizeAndShow(player.Info.Name);
            }
            else
            {
                playerName.text = player.Info.Name;
            }

            // Done last, because AddBuffIcons and HeroIconByBattleHero need the icons built above.
            InitializeEffectsIcons();
        }

        /// <summary>
        /// Destroys every slot object, hero icons included, clears both lists, then tears down
        /// effect icons and subscriptions, so BuildVisual can run again without duplicates.
        /// </summary>
        private void DestroyVisual()
        {
            foreach (var icon in iconsAll)
            {
                Destroy(icon.gameObject);
            }
            icons.Clear();
            iconsAll.Clear();

            DestroyIcons();
        }

        #endregion

        #region ShowTasks

        /// <summary>
        /// Base of every ability visual. CreateAbilityTask fills abilityMechanics and damageInfo
        /// and calls Initialize, and UpdateAbilities then polls Update. The default Update runs
        /// Execute once, stores the delay before the hit and the total duration it returns, and
        /// reports completion. Subclasses spawn prefabs from Resources and destroy them on their
        /// deactivate events.
        /// </summary>
        private abstract class ShowTaskAbility
        {
            /// <summary>
            /// The two timings an Execute reports: seconds until the hit should play, and seconds
            /// the whole animation lasts.
            /// </summary>
            public class ExecuteResult
            {
                public float DelayBeforeDamageAnimationShow { get; private set; }
                public float TotalAnimationDuration { get; private set; }

                public ExecuteResult(float delayBeforeDamage, float totalAnimationDuration)
                {
                    this.DelayBeforeDamageAnimationShow = delayBeforeDamage;
                    this.TotalAnimationDuration = totalAnimationDuration;
                }
            }

            /// <summary>
            /// Resources folder holding every ability prefab; prefab names are appended after a
            /// slash.
            /// </summary>
            private const string PATH_TO_ABILITIES_VISUALS = "abilitiesVisuals";

            /// <summary>
            /// Set by CreateAbilityTask before Initialize; most members read it to find the caster
            /// and its side.
            /// </summary>
            public AbilityMechanics abilityMechanics;
            /// <summary>
            /// Damage to show once Execute has run; when it is null, UpdateAbilities schedules no
            /// hit.
            /// </summary>
            public HealthManager.DamageInfo damageInfo;
            protected AbilityVisual ability;

            public float DelayBeforeDamageAnimationShow { get; private set; }
            public float TotalAnimationDuration { get; private set; }

            public virtual void Initialize()
            {
            }

            /// <summary>
            /// Called by UpdateAbilities. Returning true removes the task, so Execute runs at most
            /// once per task through this path.
            /// </summary>
            public virtual bool Update()
            {
                var executeResult = Execute();
                DelayBeforeDamageAnimationShow = executeResult.DelayBeforeDamageAnimationShow;
                TotalAnimationDuration = executeResult.TotalAnimationDuration;
                return true;
            }

            /// <summary>
            /// Hook for the energy-icon broadcasts; the base ignores it.
            /// </summary>
            public virtual void EnergyIconFlyToHero(Hero hero)
            {
            }

            public virtual void EnergyIconArrivedToHero(Hero hero)
            {
            }

            /// <summary>
            /// Launches the visuals and returns their timings.
            /// </summary>
            protected abstract ExecuteResult Execute();

            /// <summary>
            /// Loads abilitiesVisuals/&lt;prefabName&gt; as T and returns an instantiated copy, or
            /// null when no asset of type T exists there; "AbilityEffectFury" loads
            /// abilitiesVisuals/AbilityEffectFury. Callers use the result without a null check, so
            /// the prefab must exist.
            /// </summary>
            protected static T CreateAbilityVisualByPrefabName<T>(string prefabName) where T : UnityEngine.Object
            {
                var prefab = Resources.Load(string.Format("{0}/{1}", PATH_TO_ABILITIES_VISUALS, prefabName), typeof(T)) as T;

                T abilityVisual = null;
                if (prefab != null)
                {
                    abilityVisual = Instantiate(prefab);
                }
                
                return abilityVisual;
            }
            
            /// <summary>
            /// Same load, but the copy is placed at position with no rotation.
            /// </summary>
            protected static T CreateAbilityVisualByPrefabName<T>(string prefabName, Vector3 position) where T : UnityEngine.Object
            {
                var prefab = Resources.Load(string.Format("{0}/{1}", PATH_TO_ABILITIES_VISUALS, prefabName), typeof(T)) as T;

                T abilityVisual = null;
                if (prefab != null)
                {
                    abilityVisual = Instantiate(prefab, position, Quaternion.identity) as T;
                }

                return abilityVisual;
            }

            /// <summary>
            /// True when the ability's owner is an enemy-type player; tasks use it to pick the
            /// opposing squad and pass it to each visual's Execute.
            /// </summary>
            protected bool IsSelfEnemy { get { return abilityMechanics.Ability.PlayerOwner is PlayerEnemy; } }

            /// <summary>
            /// Looks in the player squad first, then the enemy squad; both must exist.
            /// </summary>
            protected HeroIcon SelfHeroIcon
            {
                get
                {
                    Hero heroOwner = abilityMechanics.Ability.HeroOwner;
                    return PlayerSquad.HeroIconByBattleHero(heroOwner) ?? EnemySquad.HeroIconByBattleHero(heroOwner);
                }
            }

            protected Vector3 PositionOfSelfHero()
            {
                return PositionOfHero(abilityMechanics.Ability.HeroOwner);
            }

            /// <summary>
            /// A null hero yields the zero vector; otherwise the position comes from whichever
            /// squad shows the hero.
            /// </summary>
            protected Vector3 PositionOfHero(Hero hero)
            {
                if (hero == null)
                    return Vector3.zero;

                HeroIcon heroIcon = PlayerSquad.HeroIconByBattleHero(hero) ?? EnemySquad.HeroIconByBattleHero(hero);
                return AbilityVisual.PositionOfHeroIcon(heroIcon);
            }

            /// <summary>
            /// The squad that holds an icon for the ability's owner, or null when the ability, its
            /// owner or such an icon is missing.
            /// </summary>
            protected HeroesSquadUI AbilitySquad
            {
                get
                {
                    if (this.abilityMechanics == null || this.abilityMechanics.Ability == null || this.abilityMechanics.Ability.HeroOwner == null) return null;
                    Hero abilityHeroOwner = this.abilityMechanics.Ability.HeroOwner;
                    return PlayerSquad.HeroIconByBattleHero(abilityHeroOwner) != null ? PlayerSquad :
                        EnemySquad.HeroIconByBattleHero(abilityHeroOwner) != null ? EnemySquad : null;
                }
            }

            /// <summary>
            /// The other squad; when AbilitySquad is null, this returns PlayerSquad.
            /// </summary>
            protected HeroesSquadUI AbilityEnemySquad
            {                get
                {
                    return AbilitySquad == PlayerSquad ? EnemySquad : PlayerSquad;
                }
            }

            /// <summary>
            /// Root position of the squad opposite the caster's side, used as the aim point by area
            /// shots.
            /// </summary>
            protected Vector3 CenterOfEnemySquad()
            {
                return IsSelfEnemy ? PlayerSquad.transform.position : EnemySquad.transform.position;
            }
        }

        /// <summary>
        /// Task for abilities that need a target. It is created at selection and stays in Wait,
        /// with Update returning false, while it listens to the owner's target and unselect events.
        /// OnActivate moves it to Activate with the damage info; unselecting the owner hero moves
        /// it to Abort and drops the damage info. Either way the events come off, and the next poll
        /// runs Execute through base.Update.
        /// </summary>
        private abstract class ShowTaskAbilityParametrized : ShowTaskAbility
        {
            protected enum State
            {
                Wait,
                Activate,
                Abort
            }

            /// <summary>
            /// Starts as Wait, which is the first enum member and the default value.
            /// </summary>
            protected State state;
            /// <summary>
            /// The last target reported by OnSelectTarget while the task was listening.
            /// </summary>
            protected Hero target;

            public override void Initialize()
            {
                base.Initialize();
                this.abilityMechanics.Ability.PlayerOwner.OnSelectTarget += PlayerOwner_OnSelectTarget;
                this.abilityMechanics.Ability.PlayerOwner.OnHeroUnselect += PlayerOwner_OnHeroUnselect;
            }

            public override bool Update()
            {
                // Any other state, Activate or Abort, falls through to base.Update and so runs
                // Execute.
                if (state == State.Wait)
                    return false;

                return base.Update();
            }

            /// <summary>
            /// Ignored unless the task is still waiting and the call names this exact mechanics
            /// object and owner hero, because EffectActivatedInternal offers each activation to
            /// every parametrized task of the squad.
            /// </summary>
            public void OnActivate(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
            {
                if (this.state != State.Wait || this.abilityMechanics != ability || this.abilityMechanics.Ability.HeroOwner != ability.Ability.HeroOwner)
                    return;

                this.damageInfo = damageInfo;
                this.state = State.Activate;
                // The events come off before the subclass hook runs, so a late unselect cannot
                // turn the activation into an abort.
                Deinitialize();
                OnAbilityActivate();
            }

            protected abstract void OnAbilityActivate();
            protected abstract void OnAbilityAbort();

            private void PlayerOwner_OnSelectTarget(Hero target)
            {
                this.target = target;
            }

            /// <summary>
            /// Only an unselect of this ability's own hero, while waiting, aborts; other heroes'
            /// unselects are ignored.
            /// </summary>
            private void PlayerOwner_OnHeroUnselect(Hero hero)
            {
                if (this.state != State.Wait || hero != this.abilityMechanics.Ability.HeroOwner)
                    return;

                this.damageInfo = null;
                this.state = State.Abort;
                Deinitialize();
                OnAbilityAbort();
            }

            private void Deinitialize()
            {
                this.abilityMechanics.Ability.PlayerOwner.OnSelectTarget -= PlayerOwner_OnSelectTarget;
                this.abilityMechanics.Ability.PlayerOwner.OnHeroUnselect -= PlayerOwner_OnHeroUnselect;
            }
        }

        /// <summary>
        /// Plays a caster effect parented to the caster icon at its centre, then fires one shot per
        /// hero of the opposing squad. Shot i fires after the effect's Delay plus i times
        /// ShotDelay, so with 0.3 and 0.1, three shots go at 0.3, 0.4 and 0.5 s. The returned
        /// timings are those of the last shot created, and they stay zero when the opposing squad
        /// has no heroes.
        /// </summary>
        private sealed class ShowTaskRage : ShowTaskAbility
        {
            /// <summary>
            /// The caster icon, kept so that OnDeactivateShot can find the canvas again.
            /// </summary>
            HeroIcon icon;
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveRageEffectVisual>("AbilityEffectRageEffect");
                vfxAbility.CasterIcon = icon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.PositionLocal = UnityEngine.Vector3.zero;
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);

                
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                // Shots live on the caster's canvas and are parented without keeping their world
                // position.
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveRageVisual>("AbilityEffectRage");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    // The delayed shots run on PlayerSquad whichever side cast, so PlayerSquad's
                    // DestroyIcons stops shots that have not fired yet.
                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            /// <summary>
            /// The start point is read when the shot fires, so it follows the caster icon's
            /// position at that moment.
            /// </summary>
            private IEnumerator ShotWithDelay(AbilityActiveRageVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;

                shot.Execute(IsSelfEnemy);
            }

            /// <summary>
            /// Hands the shot's transform and the caster's canvas to
            /// DestroyAfterDelay.DetachParticles before destroying the shot object.
            /// </summary>
            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    var canvas = UIHelper.FindParent<Canvas>(icon.gameObject);
                    DestroyAfterDelay.DetachParticles(ability.selfTransform, canvas.transform);
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual handles the whole hit; it receives the caster icon and the opposing squad's
        /// icon list itself, not a copy.
        /// </summary>
        private sealed class ShowTaskRipper : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveRipperVisual>("AbilityEffectRipper");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same staggered pattern as the rage task: a caster effect, then one delayed axe per
        /// opposing hero, each told whether the player is attacking. ShotWithDelay and
        /// OnDeactivateShot are protected so the diva variant can reuse them.
        /// </summary>
        private class ShowTaskAxe : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveAxeEffectVisual>("AbilityEffectAxeEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveAxeVisual>("AbilityEffectAxeVisual");
                    shot.selfTransform.SetParent(canvas.transform, false);
                    shot.IsPlayerAttack = !IsSelfEnemy;
                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            protected IEnumerator ShotWithDelay(AbilityActiveAxeVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;

                shot.Execute(IsSelfEnemy);
            }

            protected void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Throws a single axe after the caster effect's Delay, aimed between slot transforms 1 and
        /// 2 of the opposing iconsAll, which also counts empty and locked slots.
        /// </summary>
        private class ShowTaskDivaAxe : ShowTaskAxe
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveDivaAxeEffectVisual>("AbilityEffectDivaAxeEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);
                
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                var shot = CreateAbilityVisualByPrefabName<AbilityActiveDivaAxeVisual>("AbilityEffectDivaAxeVisual");
                shot.selfTransform.SetParent(canvas.transform, false);

                shot.IsPlayerAttack = !IsSelfEnemy;

                delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                totalAnimationDuration = shot.TotalAnimationDuration;

                // (p1 * 0.3 + p2 * 1.7) / 2 equals 0.15 p1 + 0.85 p2, a point 85% of the way from
                // slot 1 to slot 2; with x values of 0 and 100, the target x is 85.
                Vector3 target = (squad.iconsAll[1].transform.position * 0.3f + squad.iconsAll[2].transform.position * 1.7f) / 2.0f;
                
                HeroesSquadUI.PlayerSquad.StartCoroutine(ShotWithDelay(shot, delay, target));

                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
        }

        /// <summary>
        /// Staggered shots like the rage task, each also told whether the opposing squad is full,
        /// whether the caster sits in an inner slot, and which way its shell flies.
        /// </summary>
        private class ShowTaskPowerfulBite : ShowTaskAbility
        {
            /// <summary>
            /// Flight direction handed to the next shot, -1 or 1; Execute flips it as shots are
            /// created.
            /// </summary>
            private int currShellFlyDir = -1;

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var selfIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                UnityEngine.Vector3 position = AbilityVisual.PositionOfHeroIcon(selfIcon);
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActivePowerfulBiteEffectVisual>("AbilityEffectPowerfulBiteEffect", position);
                vfxAbility.CasterIcon = selfIcon;

                var delay = vfxAbility.Delay;
                vfxAbility.Execute(IsSelfEnemy);

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                // The direction flips after every second shot against a full squad, and after
                // every shot otherwise. With MaxSquadSize 4, four targets give -1, -1, 1, 1 and
                // three targets give -1, 1, -1.
                int shotMultIndex = squad.HeroesCount == SquadSettings.Instance.MaxSquadSize ? 2 : 1;
                var enemyHeroIndex = HeroesSquadUI.GetHeroIndexInSquad(selfIcon.SelfHero);
                // Inner means neither the first nor the last slot; with MaxSquadSize 4, that is
                // slot indices 1 and 2. A caster that is not found gets index 0 and counts as
                // outer.
                bool isInnerHero = enemyHeroIndex != 0 && enemyHeroIndex < SquadSettings.Instance.MaxSquadSize - 1;

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var vfxShot = CreateAbilityVisualByPrefabName<AbilityActivePowerfulBiteVisual>("AbilityEffectPowerfulBite");
                    vfxShot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = vfxShot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = vfxShot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    // count equals MaxSquadSize exactly when the opposing squad is full; the
                    // integer direction is passed on as a float.
                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(vfxShot, delay + i * vfxShot.ShotDelay, target, count == SquadSettings.Instance.MaxSquadSize, i, currShellFlyDir, isInnerHero));
                
                    // (i + 1) % shotMultIndex is 0 after every shotMultIndex shots, which is where
                    // the direction flips.
                    if ((i + 1) % shotMultIndex == 0)
                    {
                        currShellFlyDir *= -1;
                    }
                }

                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActivePowerfulBiteVisual shot, float delay, Vector3 target, bool isEnemySlotsFull,
                int enemySlotIndex, float flyDir, bool isInnerHero)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;
                shot.IsFullEnemySquad = isEnemySlotsFull;
                shot.IsHeroSlotInner = isInnerHero;
                shot.ShellDir = flyDir;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual at the caster's position; the timings come straight from it.
        /// </summary>
        private class ShowTaskEnergyRush : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveEnergyRushVisual>("AbilityEffectEnergyRush");
                vfxAbility.OnDeactivateEvent += this.rush_OnDeactivateEvent;
                vfxAbility.Point = PositionOfSelfHero();
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void rush_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= rush_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same staggered pattern as the rage task, except that Delay is read after the caster
        /// effect has been executed.
        /// </summary>
        private class ShowTaskMultishot : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveMultiShotEffectVisual>("AbilityEffectMultiShotEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);
                var delay = vfxAbility.Delay;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0; i < squad.HeroesCount; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveMultiShotVisual>("AbilityEffectMultiShotVisual");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;
                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveMultiShotVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Sends one visual from the caster to the centre of the opposing squad; Prefab and the
        /// deactivate handler can be overridden by reskins.
        /// </summary>
        private class ShowTaskFireball : ShowTaskAbility
        {
            protected virtual string Prefab { get { return "AbilityEffectFireball"; } }
            
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveFireballVisual>(Prefab);
                vfxAbility.OnDeactivateEvent += this.fireball_OnDeactivateEvent;
                vfxAbility.StartPoint = PositionOfSelfHero();
                vfxAbility.EndPoint = CenterOfEnemySquad();
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            protected virtual void fireball_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.fireball_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Uses its own visual type so it can set IsPlayerAttack, on the same path from the caster
        /// to the opposing centre.
        /// </summary>
        private class ShowTaskFireballReskin7 : ShowTaskFireball
        {
            protected override string Prefab { get { return "AbilityEffectFireballReskin7"; } }

            protected override ExecuteResult Execute()
            {
                AbilityActiveFireballVisualReskin7 vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveFireballVisualReskin7>(Prefab);
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;
                vfxAbility.IsPlayerAttack = !IsSelfEnemy;
                
                vfxAbility.OnDeactivateEvent += this.fireball_OnDeactivateEvent;
                vfxAbility.StartPoint = PositionOfSelfHero();
                vfxAbility.EndPoint = CenterOfEnemySquad();
                vfxAbility.Execute(IsSelfEnemy);
                float delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                float totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            
        }

        /// <summary>
        /// Same staggered pattern as the rage task; prefab names and the end offset can be
        /// overridden by the reskins below.
        /// </summary>
        private class ShowTaskVolleyOfArrows : ShowTaskAbility
        {
            protected virtual string IconEffectPrefabName { get { return "AbilityEffectVolleyOfArrowsEffect"; } }
            protected virtual string ArrowPrefabName { get { return "AbilityEffectVolleyOfArrows"; } }
            protected virtual float OffsetMultiplier { get{ return 1.5f; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfArrowsEffectVisual>(IconEffectPrefabName);
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfArrowsVisual>(ArrowPrefabName);
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;


                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveVolleyOfArrowsVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();

                // The arrow stops short of the target by OffsetMultiplier along the flight
                // direction in x and y, while DamagePoint stays on the target. From (0,0,0) to
                // (3,4,0) with 1.5, the offset is (0.9,1.2) and EndPoint is (2.1,2.8,0). Z is
                // dropped after normalizing, so any difference in z shortens the xy offset.
                Vector2 targetOffset = (Vector2)(target - shot.StartPoint).normalized * OffsetMultiplier;
                shot.EndPoint = target - (Vector3)targetOffset;

                shot.DamagePoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Uses other prefabs and a stop-short distance of 1 unit.
        /// </summary>
        private class ShowTaskVolleyOfArrowsReskin : ShowTaskVolleyOfArrows
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectVolleyOfArrowsEffectReskin"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectVolleyOfArrowsReskin"; } }
                protected override float OffsetMultiplier { get { return 1f; } }
        }

        private class ShowTaskVolleyOfArrowsReskin7 : ShowTaskVolleyOfArrows
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectVolleyOfArrowsEffectReskin7"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectVolleyOfArrowsReskin7"; } }
            protected override float OffsetMultiplier { get { return 1f; } }
        }

        /// <summary>
        /// One visual receives the caster and the opposing icon list; the prefab name can be
        /// overridden.
        /// </summary>
        private class ShowTaskSwordHit : ShowTaskAbility
        {
            protected virtual string Prefab { get { return "AbilityEffectSwordHit"; } }

            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveSwordHitVisual>(Prefab);
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        private class ShowTaskSwordHitReskin : ShowTaskSwordHit
        {
            protected override string Prefab { get { return "AbilityEffectSwordHitReskin"; } }
        }

        private class ShowTaskSwordHitReskin8 : ShowTaskSwordHit
        {
            protected override string Prefab { get { return "AbilityEffectSwordHitReskin8"; } }
        }

        /// <summary>
        /// Same shape as the sword-hit task with its own visual type; PrefabName can be overridden.
        /// </summary>
        private class ShowTaskSwordHitMonster : ShowTaskAbility
        {
            protected virtual string PrefabName { get { return "AbilityEffectSwordHitMonster"; } }

            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveSwordHitMonsterVisual>(PrefabName);
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        private class ShowTaskCaptainPirate : ShowTaskSwordHitMonster
        {
            protected override string PrefabName{ get { return "AbilityEffectCaptainPirate"; } }
        }

        /// <summary>
        /// Collects the mana that ability sources give to heroes of the caster's owner, from
        /// Initialize until the end of that frame. Execute then targets the caster's own squad
        /// icons minus the caster, keeps only heroes that gained mana, and passes their totals in
        /// the same order; two gains of 3 and 2 for one hero give 5.
        /// </summary>
        private class ShowTaskHourOfGlory : ShowTaskAbility
        {
            Dictionary<Hero, int> mana = new Dictionary<Hero, int>();
            public override void Initialize()
            {
                base.Initialize();
                Actions.OnManaGetting += this.Actions_OnManaGetting;
                // The mana listener comes off at the end of the frame in which the task was
                // created, through Coroutiner rather than a squad.
                Coroutiner.StartCoroutine(UnsubscribeFromMana());
            }
            
            protected override ExecuteResult Execute()
            {
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveHourOfGloryVisual>("AbilityEffectHourOfGlory");
                ability.OnDeactivateEvent += this.OnDeactivateEvent;

                ability.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                // Copied so that removing entries does not change the squad's own list.
                var affected = new List<HeroIcon>(IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons);
                affected.Remove(ability.CasterHero);
                // Heroes with no recorded mana are dropped, so the mana dictionary lookup below
                // always finds its key.
                affected.RemoveAll((HeroIcon icon) => { return !mana.ContainsKey(icon.SelfHero); });
                ability.AffectedHeroes = affected;
                var mn = new List<int>();
                for (int i = 0, l = affected.Count; i < l; i++)
                    mn.Add(mana[affected[i].SelfHero]);
                ability.Mana = mn;
                ability.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = ability.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = ability.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    UnityEngine.Object.Destroy(ability.gameObject);
                }
            }

            /// <summary>
            /// Counts only gains started by an active or passive ability, for non-null heroes whose
            /// Owner is the caster's owner; repeated gains add up.
            /// </summary>
            private void Actions_OnManaGetting(Actions.ManaEvent @event, Actions.ManaEventInitiator initiator, Hero hero, int mana)
            {
                switch(initiator)
                {
                    case Actions.ManaEventInitiator.ActiveAbility:
                    case Actions.ManaEventInitiator.PassiveAbility:
                        {
                            if (hero == null)
                                return;

                            if (hero.Owner != this.abilityMechanics.Ability.HeroOwner.Owner)
                                return;

                            if (this.mana.ContainsKey(hero) == true)
                                this.mana[hero] += mana;
                            else this.mana.Add(hero, mana);
                            break;
                        }
                }
            }

            private IEnumerator UnsubscribeFromMana()
            {
                yield return new WaitForEndOfFrame();
                Actions.OnManaGetting -= this.Actions_OnManaGetting;
            }
        }

        /// <summary>
        /// Same staggered pattern as the rage task, with prefab names that the reskins below
        /// override.
        /// </summary>
        private class ShowTaskDaggersFan : ShowTaskAbility
        {
            protected virtual string IconEffectPrefabName { get { return "AbilityEffectDaggersFanEffect"; } }
            protected virtual string ArrowPrefabName { get { return "AbilityEffectDaggersFan"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveDaggersFanEffectVisual>(IconEffectPrefabName);
                var selfIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(selfIcon);
                vfxAbility.selfTransform.SetParent(selfIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(selfIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveDaggersFanVisual>(ArrowPrefabName);
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveDaggersFanVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;

                shot.Execute(IsSelfEnemy);
            }
            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        private class ShowTaskDaggersFanReskin : ShowTaskDaggersFan
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectDaggersFanEffectReskin"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectDaggersFanReskin"; } }

        }

        private class ShowTaskDaggersFanReskin8 : ShowTaskDaggersFan
        {
            protected override string IconEffectPrefabName { get { return "AbilityEffectDaggersFanEffectReskin8"; } }
            protected override string ArrowPrefabName { get { return "AbilityEffectDaggersFanReskin8"; } }
        }

        /// <summary>
        /// Fires one shot per opposing hero at once, with no stagger; the first shot is marked main
        /// and each shot knows its index. Targets come from HeroIcon.Position, and the returned
        /// timings are those of the last shot.
        /// </summary>
        private class ShowTaskSpearShot : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectSpearShot"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveSpearShotVisual>(Prefab);
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        shot.IsMainEffect = true;

                    shot.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = target;
                    shot.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        private class ShowTaskSpearShotReskin : ShowTaskSpearShot
        {
            public override string Prefab { get { return "AbilityEffectSpearShotReskin"; } }
        }

        private class ShowTaskSpearShotReskin7 : ShowTaskSpearShot
        {
            public override string Prefab { get { return "AbilityEffectSpearShotReskin7"; } }
        }

        private class ShowTaskSpearShotReskin8 : ShowTaskSpearShot
        {
            public override string Prefab { get { return "AbilityEffectSpearShotReskin8"; } }
        }

        /// <summary>
        /// Like the spear shot task, but also sets IsPlayerAttack on each visual.
        /// </summary>
        private class ShowTaskSalamander : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectSalamander"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var salamander = CreateAbilityVisualByPrefabName<AbilityActiveSalamander>(Prefab);
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        salamander.IsMainEffect = true;

                    salamander.IsPlayerAttack = !IsSelfEnemy;
                    salamander.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    salamander.ShotIndex = i;
                    salamander.StartPoint = PositionOfSelfHero();
                    salamander.EndPoint = target;
                    salamander.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = salamander.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = salamander.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// One visual for the caster and the opposing icons.
        /// </summary>
        private sealed class ShowTaskStun : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveStunVisual>("AbilityEffectStun");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Fires one shot per opposing hero at once, each from the caster to that icon's transform
        /// position, with the first marked main.
        /// </summary>
        private class ShowTaskBleeding : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveBleedingVisual>("AbilityEffectBleeding");
                    
                    if (i == 0)
                        shot.IsMainEffect = true;

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    shot.OnDeactivateEvent += this.bleeding_OnDeactivateEvent;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = squad.icons[i].transform.position;
                    shot.Execute(IsSelfEnemy);
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void bleeding_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.bleeding_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same as the bleeding task, with its own prefab and visual type.
        /// </summary>
        private class ShowTaskWeakness : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveWeakness>("AbilityEffectWeakness");
                    
                    if (i == 0)
                        shot.IsMainEffect = true;

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    shot.OnDeactivateEvent += this.OnDeactivateEvent;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = squad.icons[i].transform.position;
                    shot.Execute(IsSelfEnemy);
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Affects every icon on the field, the player squad's first and then the enemy's; the
        /// capacity of 8 fits two squads of four.
        /// </summary>
        private class ShowTaskStraightFight : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveStraightFightVisual>("AbilityEffectStraightFight");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.Point = PositionOfSelfHero();
                vfxAbility.InitiatorHero = SelfHeroIcon;
                vfxAbility.AffectedHeroes = new List<HeroIcon>(8);
                vfxAbility.AffectedHeroes.AddRange(PlayerSquad.icons);
                vfxAbility.AffectedHeroes.AddRange(EnemySquad.icons);
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same staggered pattern as the rage task; the count field tracks shots that have fired
        /// and are not yet deactivated.
        /// </summary>
        private class ShowTaskFear : ShowTaskAbility
        {
            /// <summary>
            /// Reset in Execute and raised as each delayed shot fires; the loop's local count
            /// inside Execute is a different variable.
            /// </summary>
            private int count = 0;

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveFearEffectVisual>("AbilityEffectFearEffect");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);
                
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                this.count = 0;
                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveFearVisual>("AbilityEffectFear");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveFearVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                this.count++;
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    
                    // Each deactivation lowers the count and destroys its own shot object.
                    this.count = this.count - 1;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Plays a caster effect at the caster position, then every shot fires after the same Delay
        /// with no stagger; each shot gets only its DamagePoint.
        /// </summary>
        private class ShowTaskDamnation : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveDamnationEffectVisual>("AbilityEffectDamnationEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.IsPlayerAttack = !IsSelfEnemy;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.Execute(IsSelfEnemy);
                
                var delay = vfxAbility.Delay;
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveDamnationVisual>("AbilityEffectDamnationVisual");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveDamnationVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.DamagePoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same shape as the spear shot task, with its own visual type.
        /// </summary>
        private class ShowTaskFreezing : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveFreezingVisual>("AbilityEffectFreezing");
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        shot.IsMainEffect = true;

                    shot.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = target;
                    shot.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Like the hour-of-glory task, but the caster is removed only when its icon is found, its
        /// position becomes the Point, and AllSquadHeroes keeps the full squad list.
        /// </summary>
        private class ShowTaskInspiration : ShowTaskAbility
        {
            Dictionary<Hero, int> mana = new Dictionary<Hero, int>();
            public override void Initialize()
            {
                base.Initialize();
                Actions.OnManaGetting += this.Actions_OnManaGetting;
                Coroutiner.StartCoroutine(UnsubscribeFromMana());
            }
            
            protected override ExecuteResult Execute()
            {
                var ability = CreateAbilityVisualByPrefabName<AbilityActiveInspiration>("AbilityEffectInspiration");
                ability.OnDeactivateEvent += this.OnDeactivateEvent;
                ability.AffectedHeroes = new List<HeroIcon>(IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons);
                // Copied before filtering, so it still holds every icon of the caster's squad.
                ability.AllSquadHeroes = new List<HeroIcon>(ability.AffectedHeroes);
                HeroIcon selfHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                if(selfHero != null)
                {
                    ability.Point = AbilityVisual.PositionOfHeroIcon(selfHero);
                    ability.AffectedHeroes.Remove(selfHero);
                }
                ability.AffectedHeroes.RemoveAll( ( HeroIcon icon ) => { return !mana.ContainsKey( icon.SelfHero ); } );
                var mn = new List<int>();
                for( int i = 0, l = ability.AffectedHeroes.Count; i < l; i++ )
                    mn.Add( mana[ability.AffectedHeroes[i].SelfHero] );
                ability.Mana = mn;
                ability.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = ability.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = ability.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.OnDeactivateEvent;
                    UnityEngine.Object.Destroy(ability.gameObject);
                }
            }

            private void Actions_OnManaGetting(Actions.ManaEvent @event, Actions.ManaEventInitiator initiator, Hero hero, int mana)
            {
                switch (initiator)
                {
                    case Actions.ManaEventInitiator.ActiveAbility:
                    case Actions.ManaEventInitiator.PassiveAbility:
                        {
                            if (hero == null)
                                return;

                            if (hero.Owner != this.abilityMechanics.Ability.HeroOwner.Owner)
                                return;

                            if (this.mana.ContainsKey(hero) == true)
                                this.mana[hero] += mana;
                            else this.mana.Add(hero, mana);
                            break;
                        }
                }
            }

            private IEnumerator UnsubscribeFromMana()
            {
                yield return new WaitForEndOfFrame();
                Actions.OnManaGetting -= this.Actions_OnManaGetting;
            }
        }

        /// <summary>
        /// One visual from the caster to the opposing centre, told which icons it affects.
        /// </summary>
        private class ShowTaskPlagueCloud : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActivePlagueCloudVisual>("AbilityEffectPlagueCloud");
                var squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.StartPoint = PositionOfSelfHero();
                vfxAbility.EndPoint = CenterOfEnemySquad();
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same staggered pattern as the volley task, with a fixed stop-short distance of 1.5.
        /// </summary>
        private class ShowTaskVolleyOfPoisonArrows : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfPoisonArrowsEffectVisual>("AbilityEffectVolleyOfPoisonArrowsEffect");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);
                
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveVolleyOfPoisonArrowsVisual>("AbilityEffectVolleyOfPoisonArrows");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveVolleyOfPoisonArrowsVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();

                Vector2 targetOffset = (Vector2)(target - shot.StartPoint).normalized * 1.5f;
                shot.EndPoint = target - (Vector3)targetOffset;

                shot.DamagePoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Targets the caster's own squad: an enemy caster's effect goes to EnemySquad, the
        /// player's to PlayerSquad.
        /// </summary>
        private class ShowTaskStoneSkin : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveStoneSkinVisual>("AbilityEffectStoneSkin");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same shape as the spear shot task, with its own prefab and visual type.
        /// </summary>
        private class ShowTaskPigCudgels : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                
                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActivePigCudgelsVisual>("AbilityEffectPigCudgels");
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        shot.IsMainEffect = true;

                    shot.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = target;
                    shot.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same shape as the spear shot task, with its own prefab and visual type.
        /// </summary>
        private class ShowTaskBlackLabel : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveBlackLabelVisual>("AbilityEffectBlackLabel");
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        shot.IsMainEffect = true;

                    shot.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = target;
                    shot.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// A single shot that gets only a start point, with its side set through IsPlayerAttack.
        /// The caster icon must exist, because its gameObject is read.
        /// </summary>
        private class ShowTaskHolyStrike : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var casterObject = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner).gameObject;
                var canvas = UIHelper.FindParent<Canvas>(casterObject);

                var shot = CreateAbilityVisualByPrefabName<AbilityActiveHolyStrikeVisual>("AbilityEffectHolyStrikeVisual");
                shot.IsPlayerAttack = !IsSelfEnemy;

                delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                totalAnimationDuration = shot.TotalAnimationDuration;

                StartShot(shot);
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void StartShot(AbilityActiveHolyStrikeVisual shot)
            {
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Same staggered pattern as the rage task, with IsPlayerAttack set on the caster effect
        /// and Delay read after the effect runs.
        /// </summary>
        private class ShowTaskSnakeAttack : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveSnakeAttackEffectVisual>("AbilityEffectSnakeAttackEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.IsPlayerAttack = !IsSelfEnemy;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.ScaleLocal = Vector3.one;
                vfxAbility.Execute(IsSelfEnemy);

                var delay = vfxAbility.Delay;
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveSnakeAttackVisual>("AbilityEffectSnakeAttackVisual");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }

                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveSnakeAttackVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();
                shot.EndPoint = target;
                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Staggered shots like the volley task, but each stops 15 units short in x and y while the
        /// damage lands on the target.
        /// </summary>
        private class ShowTaskDragon : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveDragonEffectVisual>("AbilityEffectDragonEffect");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                var delay = vfxAbility.Delay;
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.selfTransform.SetParent(vfxAbility.CasterIcon.selfTransform);
                vfxAbility.Execute(IsSelfEnemy);

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveDragonVisual>("AbilityEffectDragonArrow");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(this.ShotWithDelay(shot, delay + i * shot.ShotDelay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveDragonVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.StartPoint = PositionOfSelfHero();

                // From (0,0,0) to (30,40,0), the offset is (9,12) and EndPoint is (21,28,0).
                Vector2 targetOffset = (Vector2)(target - shot.StartPoint).normalized * 15f;
                shot.EndPoint = target - (Vector3)targetOffset;

                shot.DamagePoint = target;

                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual from the caster to the opposing centre.
        /// </summary>
        private class ShowTaskDeathDischarge : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveDeathDischargeVisual>("AbilityEffectDeathDischarge");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.StartPoint = PositionOfSelfHero();
                vfxAbility.EndPoint = CenterOfEnemySquad();
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual for the caster and the opposing icons.
        /// </summary>
        private class ShowTaskVoodoo : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveVoodooVisual>("AbilityEffectVoodoo");
                vfxAbility.OnDeactivateEvent += this.OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.PlayerSquad.icons : HeroesSquadUI.EnemySquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;

                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }
            private void OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Targets the caster's own squad. The caster effect is drawn on top for an enemy caster,
        /// then shots all fire after the same Delay, each with only a DamagePoint.
        /// </summary>
        private class ShowTaskCleanSong : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var squad = IsSelfEnemy ? HeroesSquadUI.EnemySquad : HeroesSquadUI.PlayerSquad;

                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveCleanSongEffectVisual>("AbilityEffectCleanSongEffectVisual");
                vfxAbility.CasterIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.Position = AbilityVisual.PositionOfHeroIcon(vfxAbility.CasterIcon);
                vfxAbility.OnTop = IsSelfEnemy;
                vfxAbility.Execute(IsSelfEnemy);

                var delay = vfxAbility.Delay;
                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;
                var canvas = UIHelper.FindParent<Canvas>(vfxAbility.CasterIcon.gameObject);

                for (int i = 0, count = squad.HeroesCount; i < count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveCleanSongVisual>("AbilityEffectCleanSongVisual");
                    shot.selfTransform.SetParent(canvas.transform, false);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;

                    Vector3 target = squad.icons[i].transform.position;

                    HeroesSquadUI.PlayerSquad.StartCoroutine(ShotWithDelay(shot, delay, target));
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private IEnumerator ShotWithDelay(AbilityActiveCleanSongVisual shot, float delay, Vector3 target)
            {
                yield return new WaitForSeconds(delay);
                shot.OnDeactivateEvent += this.OnDeactivateShot;
                shot.DamagePoint = target;
                shot.Execute(IsSelfEnemy);
            }

            private void OnDeactivateShot(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= OnDeactivateShot;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual for the caster's own squad.
        /// </summary>
        private class ShowTaskIceShield : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveIceShieldVisual>("AbilityEffectIceShield");
                vfxAbility.OnDeactivateEvent += this.iceShield_OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void iceShield_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= iceShield_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual at the caster's position.
        /// </summary>
        private class ShowTaskFury : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveFuryVisual>("AbilityEffectFury");
                vfxAbility.Point = PositionOfSelfHero();
                vfxAbility.OnDeactivateEvent += this.fury_OnDeactivateEvent;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void fury_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.fury_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// One visual for the caster and its own squad; PrefabName can be overridden.
        /// </summary>
        private class ShowTaskFrenzy : ShowTaskAbility
        {
            protected virtual string PrefabName { get { return "AbilityEffectFrenzy"; } }

            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveFrenzyVisual>(PrefabName);
                vfxAbility.OnDeactivateEvent += this.frenzy_OnDeactivateEvent;
                vfxAbility.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                vfxAbility.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void frenzy_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.frenzy_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        private class ShowTaskChiefSmuggler : ShowTaskFrenzy
        {
            protected override string PrefabName { get { return "AbilityEffectChiefSmuggler"; } }
        }

        /// <summary>
        /// One visual for the caster and its own squad.
        /// </summary>
        private class ShowTaskBattleCry : ShowTaskAbility
        {
            protected override ExecuteResult Execute()
            {
                var battleCry = CreateAbilityVisualByPrefabName<AbilityActiveBattleCryVisual>("AbilityEffectBattleCry");
                battleCry.OnDeactivateEvent += this.battleCry_OnDeactivateEvent;
                battleCry.CasterHero = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(this.abilityMechanics.Ability.HeroOwner);
                battleCry.AffectedHeroes = IsSelfEnemy ? HeroesSquadUI.EnemySquad.icons : HeroesSquadUI.PlayerSquad.icons;
                battleCry.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = battleCry.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = battleCry.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void battleCry_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= battleCry_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Combines the rune colours of every mana-for-runes effect on the ability in Initialize
        /// and hands them to the visual in Execute.
        /// </summary>
        private class ShowTaskRiseRates : ShowTaskAbility
        {
            Match3.Mechanics.Common.HeroClass RunesColors {
                get;
                set;
            }
            public override void Initialize()
            {
                base.Initialize();
                // Built with |= starting from None, so several effects set several flags, and no
                // such effects leaves None.
                Match3.Mechanics.Common.HeroClass c = Match3.Mechanics.Common.HeroClass.None;
                foreach(var e in abilityMechanics.Effects)
                {
                    var r = e as ModifyAddManaForRunesEffect;
                    if(r != null)
                    {
                        c |= r.RunesColor;
                    }
                }
                RunesColors = c;
            }
            protected override ExecuteResult Execute()
            {
                var vfxAbility = CreateAbilityVisualByPrefabName<AbilityActiveRiseRatesVisual>("AbilityEffectRiseRates");
                vfxAbility.RunesColors = RunesColors;
                vfxAbility.Point = PositionOfSelfHero();
                vfxAbility.OnDeactivateEvent += this.riseRates_OnDeactivateEvent;
                vfxAbility.Execute(IsSelfEnemy);
                var delayBeforeDamageAnimationShow = vfxAbility.DelayBeforePlayDamageAnimation;
                var totalAnimationDuration = vfxAbility.TotalAnimationDuration;
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void riseRates_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.riseRates_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }

        /// <summary>
        /// Like the spear shot task, but also sets IsPlayerAttack on each visual.
        /// </summary>
        private class ShowTaskThunderstorm : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectThunderstorm"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var thunder = CreateAbilityVisualByPrefabName<AbilityActiveThunderstorm>(Prefab);
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        thunder.IsMainEffect = true;

                    thunder.IsPlayerAttack = !IsSelfEnemy;
                    thunder.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    thunder.ShotIndex = i;
                    thunder.StartPoint = PositionOfSelfHero();
                    thunder.EndPoint = target;
                    thunder.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = thunder.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = thunder.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// Like the spear shot task, but also sets IsPlayerAttack on each visual.
        /// </summary>
        private class ShowTaskTornado : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectTornado"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var tornado = CreateAbilityVisualByPrefabName<AbilityActiveTornado>(Prefab);
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        tornado.IsMainEffect = true;

                    tornado.IsPlayerAttack = !IsSelfEnemy;
                    tornado.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    tornado.ShotIndex = i;
                    tornado.StartPoint = PositionOfSelfHero();
                    tornado.EndPoint = target;
                    tornado.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = tornado.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = tornado.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                Destroy(ability.gameObject);
            }
        }

        /// <summary>
        /// Like the spear shot task, but also sets IsPlayerAttack on each visual.
        /// </summary>
        private class ShowTaskZuluSpearShot : ShowTaskAbility
        {
            public virtual string Prefab { get { return "AbilityEffectZuluSpearShot"; } }

            protected override ExecuteResult Execute()
            {
                HeroesSquadUI squad = IsSelfEnemy ? HeroesSquadUI.PlayerSquad : HeroesSquadUI.EnemySquad;

                var delayBeforeDamageAnimationShow = 0f;
                var totalAnimationDuration = 0f;

                for (int i = 0; i < squad.icons.Count; i++)
                {
                    var shot = CreateAbilityVisualByPrefabName<AbilityActiveZuluSpearShotVisual>(Prefab);
                    UnityEngine.Vector3 target = squad.icons[i].Position;

                    if (i == 0)
                        shot.IsMainEffect = true;

                    shot.IsPlayerAttack = !IsSelfEnemy;
                    shot.OnDeactivateEvent += this.shot_OnDeactivateEvent;
                    shot.ShotIndex = i;
                    shot.StartPoint = PositionOfSelfHero();
                    shot.EndPoint = target;
                    shot.Execute(IsSelfEnemy);

                    delayBeforeDamageAnimationShow = shot.DelayBeforePlayDamageAnimation;
                    totalAnimationDuration = shot.TotalAnimationDuration;
                }
                return new ExecuteResult(delayBeforeDamageAnimationShow, totalAnimationDuration);
            }

            private void shot_OnDeactivateEvent(AbilityVisual ability)
            {
                if (ability != null)
                {
                    ability.OnDeactivateEvent -= this.shot_OnDeactivateEvent;
                    Destroy(ability.gameObject);
                }
            }
        }
        #endregion
    }
}
