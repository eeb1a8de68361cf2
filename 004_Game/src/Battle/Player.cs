/*
 * Models one side of a match-3 battle. A squad of heroes' combined defense and armor forms the
 * player's shared health pool, alongside attack, defence and experience modifiers and lists of
 * cancellable positive and negative effects. The constructor builds the squad, orders heroes by
 * ability priority and subscribes to the board's combination, destroy and conversion events. Those
 * handlers act only while this player is the game's active player, turning matched runes into hero
 * mana and re-raising the results through this class's events. Taps arrive through IPlayer and
 * reach the Game singleton only after turn and status checks. ActivateAbilities is a coroutine
 * that auto-taps every ready hero, and Synchronize overwrites local state with a server snapshot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Linq;

using Match3;
using Match3.Mechanics;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Field;
using Match3.Mechanics.Common;
using Match3.Game;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Match3.Tutorials.Presenters.Events;
using Match3.Mechanics.Events;

using Base;

using Elsarex.Net.Protocol;

namespace Battle
{
    /// <summary>
    /// Base for concrete players; subclasses override TapOnCell, TapOnHero, IsInputEnabled,
    /// YourTurn, TurnOfTheEnemy and ResetTurnInfo to change how input and turns are handled.
    /// </summary>
    public abstract class Player : IPlayer
    {
        //
        // delegates --------------------------------------------------
        //
        public delegate void OnCombinationRunesDelegate(Match3.Mechanics.Mechanics.Combination action, List<Hero> manaReceiver, List<int> mana);
        /// <summary>
        /// In both rune delegates, the outer key is the matched hero class, or HeroClass.None for
        /// mana pooled from classes with no matching hero; the inner map gives each receiving hero
        /// the mana it gained.
        /// </summary>
        public delegate void OnConversionDelegate(Match3.Mechanics.Events.Conversion action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers);
        public delegate void OnDestroyRunesDelegate(Destroy action, Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers);
        public delegate void OnNegativeAddDelegate(ICancellable negativeEffect);
        public delegate void OnNegativeCancelDelegate(ICancellable negativeEffect);
        public delegate void OnNegativeRemoveDelegate(ICancellable negativeEffect);
        public delegate void OnPositiveAddDelegate(ICancellable negativeEffect);
        public delegate void OnPositiveCancelDelegate(ICancellable negativeEffect);
        public delegate void OnPositiveRemoveDelegate(ICancellable negativeEffect);

        //
        // private fields ---------------------------------------------
        //
        private Local.PlayerProgress info;      // player info
        /// <summary>
        /// Built by the constructor in profile order with null slots skipped, so entries are
        /// non-null when it succeeds; Synchronize pairs its indices with server hero states.
        /// </summary>
        private Hero[] squad;                   // heroes squad
        /// <summary>
        /// The same heroes as squad, reordered by active ability priority; ActivateAbilities walks
        /// this order.
        /// </summary>
        private Hero[] abilities;               // sorted modified abilities array
        /// <summary>
        /// SetHealth clamps this to 0..healthMax, but Synchronize and OnHeroHealthChanged write it
        /// directly without that clamp.
        /// </summary>
        private int health;                     // current health
        /// <summary>
        /// Sum over the squad of Defense plus Info.ArmorDefense, recomputed whenever a hero health
        /// modifier changes.
        /// </summary>
        private int healthMax;                  // base health
        /// <summary>
        /// Non-null only while a parametrized ability waits for its target tap; the next tap either
        /// cancels it or uses it.
        /// </summary>
        private Hero selectedHero;              // selected hero
        /// <summary>
        /// Actual health lost in the most recent SetHealth call that lowered health; it is never
        /// reset on heal.
        /// </summary>
        private int lastDamage;                 // damage after hero/heroes in last "Attack"
        private int lastDamageWithoutDefence;   // damage from last ability without defence
        private bool godMode;                   // дилетантская / упрощённая проверка на бессмертие

        // activate action (use ability)
        private Hero useAbility;                // hero which use this ability

        // events
        private Action<Hero, Hero, Ability> beforeActivateAbility;
        private Action<Hero, Hero, Ability> onActiveAbility;
        private Action onTurnStart;
        private Action onTurnEnd;

        private Action<Hero> onHeroSelect;
        private Action<Hero> onHeroUnselect;
        private Action<Hero> onSelectTarget;

        private Action<Player> onHealthMaxChanged;

        // events
        private OnCombinationRunesDelegate onCombinationRunes;
        private OnDestroyRunesDelegate onDestroyRunes;
        private OnConversionDelegate onConversion;

        // effects modifiers
        private Modifier modifierAttack = new Modifier();
        private Modifier modifierAttackPersent = new Modifier();
        private Modifier modifierDefence = new Modifier();
        private Modifier modifierDefencePersent = new Modifier();
        private Modifier modifierExperience = new Modifier();
        private Modifier modifierExperiencePersent = new Modifier();

        private List<ICancellable> negativeAbilities = new List<ICancellable>();
        private List<ICancellable> positiveAbilities = new List<ICancellable>();
        /// <summary>
        /// Starting each effect delegate with an empty anonymous handler lets the effect methods
        /// invoke it without a null check; outside code cannot remove that handler, because it has
        /// no reference to it.
        /// </summary>
        private OnNegativeAddDelegate onNegativeEffectAdd = delegate { };
        private OnNegativeRemoveDelegate onNegativeEffectRemove = delegate { };
        private OnNegativeCancelDelegate onNegativeEffectCancel = delegate { };
        private OnPositiveAddDelegate onPositiveEffectAdd = delegate { };
        private OnPositiveRemoveDelegate onPositiveEffectRemove = delegate { };
        private OnPositiveCancelDelegate onPositiveEffectCancel = delegate { };
        //
        // events -----------------------------------------------------
        //
        public event Action<Hero, Hero, Ability> BeforeActivateAbility
        {
            // Explicit accessors over private fields let this class invoke the delegates directly,
            // while outside code can only subscribe or unsubscribe.
            add { beforeActivateAbility += value; }
            remove { beforeActivateAbility -= value; }
        }
        public event Action<Hero, Hero, Ability> OnActiveAbility
        {
            add { onActiveAbility += value; }
            remove { onActiveAbility -= value; }
        }
        public event Action OnTurnStart
        {
            add { onTurnStart += value; }
            remove { onTurnStart -= value; }
        }
        public event Action OnTurnEnd
        {
            add { onTurnEnd += value; }
            remove { onTurnEnd -= value; }
        }

        public event Action<Hero> OnHeroSelect
        {
            add { onHeroSelect += value; }
            remove { onHeroSelect -= value; }
        }
        public event Action<Hero> OnHeroUnselect
        {
            add { onHeroUnselect += value; }
            remove { onHeroUnselect -= value; }
        }
        public event Action<Hero> OnSelectTarget
        {
            add { onSelectTarget += value; }
            remove { onSelectTarget -= value; }
        }

        public event Action<Player> OnHealthMaxChanged
        {
            add { onHealthMaxChanged += value; }
            remove { onHealthMaxChanged -= value; }
        }
        public event OnCombinationRunesDelegate OnCombinationRunes
        {
            add { onCombinationRunes += value; }
            remove { onCombinationRunes -= value; }
        }
        public event OnDestroyRunesDelegate OnDestroyRunes
        {
            add { onDestroyRunes += value; }
            remove { onDestroyRunes -= value; }
        }
        public event OnConversionDelegate OnConversionRunes
        {
            add { onConversion += value; }
            remove { onConversion -= value; }
        }
        // Negative effects
        public event OnNegativeAddDelegate OnNegativeEffectAdd
        {
            add { onNegativeEffectAdd += value; }
            remove { onNegativeEffectAdd -= value; }
        }
        public event OnNegativeRemoveDelegate OnNegativeEffectRemove
        {
            add { onNegativeEffectRemove += value; }
            remove { onNegativeEffectRemove -= value; }
        }
        public event OnNegativeCancelDelegate OnNegativeEffectCancel
        {
            add { onNegativeEffectCancel += value; }
            remove { onNegativeEffectCancel -= value; }
        }
        // Positive effects
        public event OnPositiveAddDelegate OnPositiveEffectAdd
        {
            add { onPositiveEffectAdd += value; }
            remove { onPositiveEffectAdd -= value; }
        }
        public event OnPositiveRemoveDelegate OnPositiveEffectRemove
        {
            add { onPositiveEffectRemove += value; }
            remove { onPositiveEffectRemove -= value; }
        }
        public event OnPositiveCancelDelegate OnPositiveEffectCancel
        {
            add { onPositiveEffectCancel += value; }
            remove { onPositiveEffectCancel -= value; }
        }

        //
        // constructor ------------------------------------------------
        //
        public Player(Local.PlayerProgress player)
        {
            // With no progress, the constructor leaves every field at its default; Heroes then
            // reports 0, but members that index squad expect it to be built.
            if (player == null) return;

            info = player;
            health = 0;

            // create player squad heroes
            List<Hero> heroesList = new List<Hero>();
            for (int i = 0, n = info.Squad.Heroes.Length; i < n; i++)
            {
                if (info.Squad.Heroes[i] == null) continue;
                Hero hero = new Hero(info.Squad.Heroes[i], this);
                heroesList.Add(hero);

                // Starting health is the sum of each hero's defense and armor defense; it becomes
                // healthMax once the loop and effect setup finish.
                health += hero.Defense;
                health += hero.Info.ArmorDefense;

                // Both hero health modifiers feed OnHeroHealthChanged, so any defense change
                // re-sums healthMax and shifts current health by the same amount.
                hero.ModifierHealth.OnChange   += OnHeroHealthChanged;
                hero.ModifierHealthPersent.OnChange += OnHeroHealthChanged;
            }
            // squad must be assigned before the sort below, because the comparer breaks ties by
            // looking up each hero's index in it.
            squad = heroesList.ToArray();

            //Register initial effect - WinstreakDamage, should be evaluated at first
            Effect winstrickEffect = EffectFactory.GetEffect(SingletonBehaviour<PlayerSettings>.Instance.WinstrickDamage, null, this);
            winstrickEffect.Apply();
            // Registering the effect as positive makes it appear in AllCancelable and lets
            // CancelPositives cancel it like any other effect.
            AddPositive(winstrickEffect);

            // sort abilities by priority, equal priority values should leave in same order
            heroesList.Sort((Hero a, Hero b) => {
                // Heroes without an active ability get int.MaxValue and so sort last.
                int p1 = (a == null || a.AbilityActive == null) ? int.MaxValue : a.AbilityActive.ActivationPriority;
                int p2 = (b == null || b.AbilityActive == null) ? int.MaxValue : b.AbilityActive.ActivationPriority;
                // List.Sort is not stable, so ties fall back to squad position. For example,
                // priorities 2, 1, 2 in squad order A, B, C sort to B, A, C.
                return (p1 != p2) ? p1.CompareTo(p2) : Array.IndexOf(squad, a).CompareTo(Array.IndexOf(squad, b));
            });
            abilities = heroesList.ToArray();

            healthMax = health;

            // These subscriptions hold references to this player; Unsubscribe removes them, and
            // until then every board event reaches these handlers, which then filter on
            // ActivePlayer.
            Actions.OnCombination  += OnCombination;
            Actions.OnDestroy += OnRunesDestroy;
            Actions.OnConversion += OnConversion;
        }

        /// <summary>
        /// The explicit interface members route to the protected virtual versions, so a subclass
        /// override also governs input that arrives through IPlayer.
        /// </summary>
        void IPlayer.TapOnCell(Cell cell)
        {
            TapOnCell(cell);
        }
        void IPlayer.TapOnHero(Hero hero)
        {
            TapOnHero(hero);
        }

        //
        // properties -------------------------------------------------
        //
        public int Id { get; set; }

        public Local.PlayerProgress Info
        {
            get { return info; }
        }

        /// <summary>
        /// ActivateAbilities uses this to pick a random enemy target for parametrized abilities, so
        /// it must be assigned before that coroutine runs one.
        /// </summary>
        public GameRandom ManaAdditionRandom { get; set; }

        public void Unsubscribe()
        {
            Actions.OnCombination  -= OnCombination;
            Actions.OnDestroy -= OnRunesDestroy;
            Actions.OnConversion -= OnConversion;
        }

        /// <summary>
        /// The base player always accepts input and ignores assignments; subclasses can override
        /// both accessors to gate TapOnCell.
        /// </summary>
        public virtual bool IsInputEnabled { get { return true; } set { } }

        public int Heroes
        {
            get { return (squad == null) ? 0 : squad.Length; }
        }

        public Hero[] Squad
        {
            get { return squad; }
        }

        public bool IsDead
        {
            // Zero or below counts as dead; SetHealth never stores a negative value, but
            // Synchronize can.
            get { return health <= 0; }
        }

        public int Health
        {
            get { return health; }
        }

        public void SetHealth(int value, bool changeExp = true)
        {
            // diff starts as the requested change, and absDiff is the requested loss before
            // clamping.
            int diff = value - health;
            int absDiff = -diff;
            health = (value >= 0) ? ((value <= healthMax) ? value : healthMax) : 0;

            // After clamping, diff becomes the real change. Example: at 50 of 100, SetHealth(-10)
            // gives diff -60 and absDiff 60, then health 0 and diff -50, so the enemy gains 60
            // experience and lastDamage is 50.
            diff -= value - health;
            // Experience and lastDamage are updated only when health actually dropped; heals and
            // no-op calls leave them alone.
            if(diff < 0)
            {
                if(changeExp) 
                    SingletonBehaviour<Game>.Instance.GetEnemyOf(this).AddExperience(absDiff);

                lastDamage = - diff;
            }

            if(health < 1)
            {
                // At health below 1, an offline game reports the death directly and fake PvP
                // rechecks both players; other game types take no action here.
                if(Game.Instance is GameOffline)
                    Game.Instance.PlayerDie(this);
                else if(Game.Instance is GameOnlineFakePvP)
                    (Game.Instance as GameOnlineFakePvP).CheckHealthOfPlayers();
            }
        }

        public int HealthMax
        {
            get { return healthMax; }
        }

        public bool GodMode
        {
            get { return godMode; }
            set { godMode = value; }
        }

        public int LastDamage
        {
            get { return lastDamage; }
        }

        public int LastDamageWithoutDefence
        {
            get { return lastDamageWithoutDefence; }
            set { lastDamageWithoutDefence = value; }
        }

        public float NormalizedHealth
        {
            // A non-positive maximum yields 0 instead of dividing by zero; otherwise this is the
            // fraction of max health left, for example 30 of 120 gives 0.25.
            get { return (healthMax <= 0) ? 0 : (float)health / (float)healthMax; }
        }

        public Modifier ModifierAttack
        {
            get { return modifierAttack; }
        }

        public Modifier ModifierAttackPersent
        {
            get { return modifierAttackPersent; }
        }

        public Modifier ModifierDefence
        {
            get { return modifierDefence; }
        }

        public Modifier ModifierDefencePersent
        {
            get { return modifierDefencePersent; }
        }

        public Modifier ModifierExperience
        {
            get { return modifierExperience; }
        }

        public Modifier ModifierExperiencePersent
        {
            get { return modifierExperiencePersent; }
        }

        //
        // public methods ---------------------------------------------
        //
        public bool WaitForAbilityActivate
        {
            // True while a parametrized ability has been selected and still waits for an enemy
            // target tap.
            get { return selectedHero != null; }
        }
        public virtual void YourTurn()
        {
            // unselect hero
            if (selectedHero != null)
            {
                // Any selection left from the previous turn is dropped, and listeners are told,
                // before the turn-start event fires.
                if (onHeroUnselect != null)
                    onHeroUnselect(selectedHero);
                selectedHero = null;
            }
            if (onTurnStart != null) onTurnStart();

            // Clears the flag ActivateAbilities sets, so callers can poll it once per turn.
            AbilitiesActivated = false;
        }

        public bool AbilitiesActivated
        {
            get;
            private set;
        }
        /// <summary>
        /// The coroutine first yields frame by frame until queued animations finish, giving up
        /// early if the game or enemy is gone or the enemy is already at health below 1.
        /// </summary>
        IEnumerator ActivateAbilities()
        {
            bool first = true;
            // Used as the delay before each later activation, so each ability waits for the
            // previous ability's animation to end.
            float lastAnimationLength = 2;

            while (!Interface.Get<IAnimationsQueue>().AnimationsDone)
            {
                if (Game.Instance == null
                    || Game.Instance.GetEnemyOf(this) == null
                    || Game.Instance.GetEnemyOf(this).Health < 1)
                {
                    AbilitiesActivated = true;

                    yield break;
                }

                yield return null;
            }

            while (true)
            {
                foreach (Hero hero in abilities)
                {
                    // A hero can fire several times in a row while CanActivateAbility stays true;
                    // the first activation of the run waits half a second and later ones wait for
                    // the last animation.
                    while (hero != null && hero.CanActivateAbility)
                    {
                        if (first)
                        {
                            yield return new WaitForSeconds(0.5f);
                            first = false;
                        }
                        else
                        {
                            yield return new WaitForSeconds(lastAnimationLength);
                        }

                        // For a non-parametrized ability this tap activates it at once; for a
                        // parametrized one it only selects the hero, and the block below supplies
                        // the target.
                        TapOnHero(hero);

                        if (hero.AbilityActive.IsParametrized)
                        {
                            List<Hero> targets = new List<Hero>();
                            foreach (Hero target in Game.Instance.GetEnemyOf(this).squad)
                                if (target != null)
                                    targets.Add(target);

                            if (targets.Count > 0)
                            {
                                yield return new WaitForSeconds(1);
                                // After a one-second pause, an enemy hero chosen at random acts as
                                // the target tap, which activates the selected ability and clears
                                // the selection.
                                TapOnHero(targets[ManaAdditionRandom.Range(0, targets.Count)]);
                            }
                            else
                            {
                                // With no enemy heroes to target, tapping the own hero again
                                // cancels the selection instead of activating.
                                TapOnHero(hero);
                            }
                        }

                        lastAnimationLength = hero.AbilityActive.AnimationDuration;

                        if (Game.Instance == null
                            || Game.Instance.GetEnemyOf(this) == null
                            || Game.Instance.GetEnemyOf(this).Health < 1)
                        {
                            AbilitiesActivated = true;

                            yield break;
                        }
                    }
                }

                // When nothing activated in a pass, first is still true and the loop ends at once;
                // otherwise another pass runs if an activation made some hero ready again.
                if (!first)
                {
                    bool repeat = false;
                    foreach (Hero hero in abilities)
                    {
                        if (hero != null && hero.CanActivateAbility)
                        {
                            repeat = true;
                            break;
                        }
                    }

                    if (repeat)
                        continue;

                    // The last wait lets the final animation finish with a one-second margin
                    // before AbilitiesActivated is raised.
                    yield return new WaitForSeconds(lastAnimationLength + 1.0f);
                }

                break;
            }

            AbilitiesActivated = true;
        }

        public virtual void TurnOfTheEnemy()
        {
            // unselect ability
            if (selectedHero != null)
            {
                if (onHeroUnselect != null)
                    onHeroUnselect(selectedHero);
                selectedHero = null;
            }

            // The turn-end event is raised only when the game's WhoseTurn is not
            // EnemyPlayer.Yourself; the selection is cleared either way.
            if (Game.Instance.WhoseTurn != Game.EnemyPlayer.Yourself && onTurnEnd != null)
                onTurnEnd();
        }

        public virtual void ResetTurnInfo()
        {
            for (int i = 0, n = squad.Length; i < n; i++)
                if (squad[i] != null) squad[i].ResetTurnInfo();
        }

        public void AddExperience(int experience)
        {
            // Experience is split evenly as a float, so 10 points over a three-hero squad gives
            // each hero about 3.33.
            float exp = ((float)experience / (float)squad.Length);
            for (int i = 0, n = squad.Length; i < n; i++) squad[i].AddExp(exp);
        }

        public void ApplyExperience(float multiplier)
        {
            int exp = 0;
            for (int i = 0, n = squad.Length; i < n; i++)
                exp += squad[i].ApplyExperience(multiplier);

            // Each hero applies its pending experience scaled by multiplier first; the profile is
            // then saved once for the whole squad.
            Local.Manager.SaveProfile(Info);
        }

        public List<Hero> GetHeroesFromSquad(HeroClass @class, Hero exclude = null)
        {
            List<Hero> list = new List<Hero>(squad.Length);
            for (int i = 0, n = squad.Length; i < n; i++)
            {
                // HeroClass is tested bitwise, so a hero matches when its Class shares any flag
                // with the requested class. Heroes that cannot currently get mana, and the
                // excluded hero, are left out.
                if (squad[i] != null && ((squad[i].Class & @class) != 0) && squad[i].CanGetMana && squad[i] != exclude)
                    list.Add(squad[i]);
            }
            return list;
        }
        public void StartActivateAbilities()
        {
            // The coroutine runs on the global Coroutiner rather than on this object;
            // AbilitiesActivated reports when it has finished.
            Coroutiner.Global.Start(ActivateAbilities());
        }

        public void Synchronize(
        Elsarex.Net.Protocol.PlayerState playerState,
        string logName, StringBuilder log)
        {
            // A missing snapshot leaves everything untouched. An empty logName falls back to a
            // label built from the profile name, and a null log skips the text but still applies
            // the values.
            if (playerState == null) return;
            if (string.IsNullOrEmpty(logName)) logName = "Player (" + Info.Name + ")";

            if (playerState.health != health)
            {
                if (log != null)
                {
                    log.Append(logName);
                    log.Append(".health are different: ");
                    log.Append("client = ");
                    log.Append(health);
                    log.Append("; server = ");
                    log.Append(playerState.health);
                    log.Append('\n');
                }
                // Server values replace local ones directly, bypassing SetHealth, so no clamping,
                // experience or death handling runs here.
                health = playerState.health;
            }
            if (playerState.healthMax != healthMax)
            {
                if (log != null)
                {
                    log.Append(logName);
                    log.Append(".healthMax are different: ");
                    log.Append("client = ");
                    log.Append(healthMax);
                    log.Append("; server = ");
                    log.Append(playerState.healthMax);
                    log.Append('\n');
                }
                healthMax = playerState.healthMax;
            }

            modifierAttack.Synchronize(playerState.modifierAttack, logName + ".modifierAttack", log);
            modifierAttackPersent.Synchronize(playerState.modifierAttackPersent, logName + ".modifierAttackPersent", log);
            modifierDefence.Synchronize(playerState.modifierDefence, logName + ".modifierDefence", log);
            modifierDefencePersent.Synchronize(playerState.modifierDefencePersent, logName + ".modifierDefencePersent", log);
            modifierExperience.Synchronize(playerState.modifierExperience, logName + ".modifierExperience", log);
            modifierExperiencePersent.Synchronize(playerState.modifierExperiencePersent, logName + ".modifierExperiencePersent", log);

            // Heroes are paired by index only up to the shorter of the two lists, so extra local
            // heroes or extra server states are left as they are.
            int count = Mathf.Min(squad.Length, playerState.heroesState.Count);
            for (int i = 0; i < count; i++)
                squad[i].Synchronize(playerState.heroesState[i], logName + ".", log);
        }

        //
        // protected methods -------------------------------------------
        //
        protected virtual void TapOnCell(Cell cell)
        {
            //  is busy??? not for me!!! am i turn!!!?? yes!!! turn 4 me!!!!
            if (cell != null && Game.Instance != null && !Game.Instance.IsOver && Game.Instance.Status == Game.GameStatus.Battle
                && Game.Instance.ActivePlayer == this && IsInputEnabled)
            {
                // The tap reaches the game only when a game exists, is not over, is in Battle
                // status, has this player as the active player, and this player accepts input.
                Game.Instance.TapOnCell(cell);
            }
        }

        protected virtual void TapOnHero(Hero hero)
        {
            // Taps are ignored unless this player is the active one; every tap that passes this
            // check ends by notifying the game with the tapped hero.
            if (hero == null || Game.Instance == null || Game.Instance.ActivePlayer != this) return;

            if (selectedHero == null)
            {
                // not selected - may be first target or change active ability targets
                if (Array.IndexOf(squad, hero) > -1)
                {
                    // An ability that needs no target fires immediately on its own hero's tap;
                    // listeners hear beforeActivateAbility first, and onActiveAbility only if
                    // activation succeeded.
                    if (!hero.IsActiveAbilityParametrized)
                    {
                        //! activation of ability
                        useAbility = hero;
                        Debug.LogWarningF("{0} activate ability of {1}", this, hero);
                        if (beforeActivateAbility != null)
                            beforeActivateAbility(hero, null, hero.AbilityActive);      // try to fix Passive ability
                        if (hero.ActivateActiveAbility())
                        {
                            if (onActiveAbility != null)
                                onActiveAbility(hero, null, hero.AbilityActive);      // notify
                        }
                        else
                        {
                            Debug.LogWarning("Абилка героя не может быть использована.");
                        }
                        useAbility = null;
                    }
                    else
                    {
                        // An ability that needs a target only selects its hero here; the next tap
                        // on an enemy hero supplies the target.
                        selectedHero = hero;
                        if (onHeroSelect != null) onHeroSelect(hero);
                    }
                }
            }
            else
            {
                // was selected - may be cancel selected hero or target another hero
                if (Array.IndexOf(squad, hero) > -1)
                {
                    if (onHeroUnselect != null)
                        onHeroUnselect(selectedHero);
                    selectedHero = null;
                }
                else
                {
                    // Any tapped hero outside the own squad becomes the target; the selection is
                    // cleared afterwards whether or not activation succeeded.
                    if (onSelectTarget != null) onSelectTarget(hero);

                    // select - activate - deselect - select(maybe)

                    //! activation of ability
                    useAbility = selectedHero;
                    if (beforeActivateAbility != null) beforeActivateAbility(selectedHero, hero, selectedHero.AbilityActive);      // try to fix Passive ability
                    if (selectedHero.ActivateActiveAbility(hero))
                    { if (onActiveAbility != null) onActiveAbility(selectedHero, hero, selectedHero.AbilityActive); }
                    useAbility = null;

                    if (onHeroUnselect != null)
                        onHeroUnselect(selectedHero);

                    selectedHero = null;
                }
            }

            // event in game
            Game.Instance.TapOnHero(hero);
        }

        /// <summary>
        /// Max health is re-summed from every hero's defense and armor, and current health moves by
        /// the same delta so damage already taken is kept. Example: at 80 of 100, a +20 defense
        /// change gives 100 of 120.
        /// </summary>
        private void OnHeroHealthChanged(Modifier modifier)
        {
            // recalculate max health
            int value = 0;
            for (int i = 0, n = squad.Length; i < n; i++)
            {
                if (squad[i] != null)
                {
                    value += squad[i].Defense;
                    value += squad[i].Info.ArmorDefense;
                }
            }

            if (value != healthMax)
            {
                health += value - healthMax;
                healthMax = value;
                if (onHealthMaxChanged != null)
                    onHealthMaxChanged(this);
            }
        }

        //! 2 4 Flat -------------------------------------------------------------------------- apply match event
        private void OnCombination(Match3.Mechanics.Mechanics.Combination action)
        {
            // The board events reach every subscribed player, so only the active player turns a
            // combination into mana.
            if (action == null || this != Game.Instance.ActivePlayer)
                return;

            List<Hero> manaReceiver = GetHeroesFromSquad(action.Class);
            List<int> mana = new List<int>();
            if(manaReceiver.Count > 0)
            {
                for (int i = 0, n = manaReceiver.Count; i < n; i++)
                {
                    Hero hero = manaReceiver[i];
                    // Each hero of the matched class receives mana computed by the hero from the
                    // combination and the number of heroes sharing it.
                    mana.Add(hero.AddManaForRunes(action, manaReceiver.Count));
                }
            }
            else
            {
                // When no hero matches the rune class, a pool of the NonColorCombinationMana
                // setting times the combination length is shared instead; a length-4 match yields
                // four times the setting.
                int bonusMana = SingletonBehaviour<PlayerSettings>.Instance.NonColorCombinationMana * action.Length;
                Actions.ManaEventInitiator store = Actions.ManaEventInitiator.Unknown;

                switch(action.Type)
                {
                    case CombinationType.Line3:      store = Actions.ManaEventInitiator.ComboMatch3;  break;
                    case CombinationType.BonusLine:  store = Actions.ManaEventInitiator.ComboBonusLine;  break;
                    case CombinationType.BonusBomb:  store = Actions.ManaEventInitiator.ComboBonusBomb;  break;
                    case CombinationType.Super:      store = Actions.ManaEventInitiator.ComboSuper;  break;
                    // ColorCross and MegaMania combinations keep the Unknown initiator.
                    case CombinationType.ColorCross: break;
                    case CombinationType.MegaMania:  break;
                }

                // The empty receiver list is refilled with every hero that can get mana and can
                // get mana from combos.
                foreach (Hero hero in squad)
                    if(hero.CanGetMana && hero.CanGetManaForCombo)
                        manaReceiver.Add(hero);

                foreach (Hero hero in manaReceiver)
                {
                    int prevMana = hero.Mana;
                    hero.AddManaForRunesWithModifiers(bonusMana, store, manaReceiver.Count);
                    // The recorded value is the hero's real mana change, measured before and
                    // after, since modifiers may alter the amount passed in.
                    mana.Add(hero.Mana - prevMana);
                }
            }

            // Ability events get only the first receiver's mana, or 0 when nobody received any.
            Game.Instance.AbilityEvents.OnCombination(action, (mana.Count > 0) ? mana[0] : 0, manaReceiver);

            if (onCombinationRunes != null)
                onCombinationRunes(action, manaReceiver.Count >= 1 ? manaReceiver : null, mana.Count >= 1 ? mana : null);
        }
        //! 4 2 Flat -------------------------------------------------------------------------- apply match event
        private void OnRunesDestroy(Destroy action)
        {
            // Destroyed runes give mana like a combination but are grouped per class; only the
            // active player handles them.
            if (action == null || this != Game.Instance.ActivePlayer) return;
            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers = AddManaAndGetManaReceivers(action.Runes);

            if (onDestroyRunes != null)
                onDestroyRunes(action, manaReceivers);

        }

        private void OnConversion(Match3.Mechanics.Events.Conversion action)
        {
            if (action == null || this != Game.Instance.ActivePlayer) return;
            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers = AddManaAndGetManaReceivers(action.Runes);

            if (onConversion != null)
                onConversion(action, manaReceivers);
        }

        private Dictionary<HeroClass, Dictionary<Hero, int>> AddManaAndGetManaReceivers(Match3.Mechanics.Runes.Rune[] runes)
        { 
            // Runes are counted per class. None and All runes give no mana and are skipped.
            Dictionary<HeroClass, int> classMatched = new Dictionary<HeroClass, int>();
            foreach (var rune in runes)
            {
                if (rune.Class == HeroClass.None ||
                    rune.Class == HeroClass.All)
                    continue;

                if (classMatched.ContainsKey(rune.Class))
                    classMatched[rune.Class]++;
                else
                    classMatched.Add(rune.Class, 1);
            }

            Dictionary<HeroClass, Dictionary<Hero, int>> manaReceivers = 
                new Dictionary<HeroClass, Dictionary<Hero, int>>();

            int buffMana = 0;
            foreach (var item in classMatched)
            {
                if (item.Value <= 0)
                    continue;

                List<Hero> heroes = GetHeroesFromSquad(item.Key);
                if (heroes.Count < 1)
                {
                    // Classes with no mana-receiving hero add the NonColorCombinationMana setting
                    // per rune to a shared pool. For example, two runes of a class with heroes go
                    // to those heroes, and one rune of a class without heroes adds one setting's
                    // worth to the pool.
                    buffMana += SingletonBehaviour<PlayerSettings>.Instance.NonColorCombinationMana * item.Value;
                    continue;
                }

                Dictionary<Hero, int> manaByHero = new Dictionary<Hero,int>();
                foreach (var hero in heroes)
                    manaByHero.Add(hero, hero.AddManaForDestroyedRunes(item.Value, heroes.Count));

                manaReceivers.Add(item.Key, manaByHero);
            }

            if (buffMana > 0)
            {
                // The pooled mana goes to combo-eligible heroes; if none qualify it is dropped,
                // and no None entry is added.
                List<Hero> heroes = new List<Hero>(squad.Where(hero => hero.CanGetMana && hero.CanGetManaForCombo));
                
                if (heroes.Count > 0)
                {
                    Dictionary<Hero, int> manaByHero = new Dictionary<Hero, int>();

                    foreach (var hero in heroes)
                    {
                        int prevMana = hero.Mana;
                        hero.AddManaForRunesWithModifiers(buffMana, Match3.Mechanics.Actions.ManaEventInitiator.DestroyRunes, heroes.Count);

                        manaByHero.Add(hero, hero.Mana - prevMana);
                    }

                    // Pooled mana is reported under HeroClass.None, which real rune classes never
                    // use because those runes are skipped above.
                    manaReceivers.Add(HeroClass.None, manaByHero);
                }
            }

            return manaReceivers;
        }

        //
        // effects -------------------------------------------------------
        //

        public List<ICancellable> AllCancelable
        {
            get 
            {
                // Returns a new list with negatives first, then positives, so callers can change
                // it without touching the player's own lists.
                List<ICancellable> all = new List<ICancellable>(negativeAbilities);
                all.AddRange(positiveAbilities);
                return all;
            }
        }

        public void AddNegative(ICancellable negative)
        {
            if (negative == null)
                return;

            // No duplicate check is made, so the same effect can be listed twice; the add event
            // fires after the list changes.
            negativeAbilities.Add(negative);

            onNegativeEffectAdd(negative);
        }

        public void RemoveNegative(ICancellable negative)
        {
            if (negative == null)
                return;

            // Removing an effect that is not listed raises no event; otherwise one occurrence is
            // removed before listeners are told.
            if (!negativeAbilities.Contains(negative))
                return;

            negativeAbilities.Remove(negative);

            onNegativeEffectRemove(negative);
        }

        public void CancelNegatives()
        {
            // Walking from the end keeps earlier indices valid when entries are removed during the
            // loop, as the null branch does.
            for (int i = negativeAbilities.Count - 1; i > -1; --i)
            {
                ICancellable cancellable = negativeAbilities[i];
                if (cancellable == null)
                {
                    negativeAbilities.RemoveAt(i);
                    continue;
                }

                // Cancelled effects are not removed by this loop; only null entries are dropped
                // here.
                cancellable.Cancel();

                onNegativeEffectCancel(cancellable);
            }
        }

        public void AddPositive(ICancellable positive)
        {
            if (positive == null)
                return;

            // As with negatives, duplicates are allowed and the add event fires after the list
            // changes.
            positiveAbilities.Add(positive);

            onPositiveEffectAdd(positive);
        }

        public void RemovePositive(ICancellable positive)
        {
            if (positive == null)
                return;

            // Only effects actually listed are removed and reported to listeners.
            if (!positiveAbilities.Contains(positive))
                return;

            positiveAbilities.Remove(positive);

            onPositiveEffectRemove(positive);
        }

        public void CancelPositives()
        {
            // The reverse walk mirrors CancelNegatives, dropping null entries and cancelling each
            // remaining effect, including the win streak effect registered by the constructor.
            for (int i = positiveAbilities.Count - 1; i > -1; --i)
            {
                ICancellable cancellable = positiveAbilities[i];
                if (cancellable == null)
                {
                    positiveAbilities.RemoveAt(i);
                    continue;
                }

                cancellable.Cancel();

                onPositiveEffectCancel(cancellable);
            }
        }
    }
}
