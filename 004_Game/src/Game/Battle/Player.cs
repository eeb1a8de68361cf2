/*
 * Represents one side of a match-3 battle. It builds a hero squad from saved progress, keeps a
 * shared health pool equal to the sum of each hero's Defense and armor, and turns board events
 * into hero mana while this player is the session's active player. Taps on heroes go through a
 * selection state: some abilities fire at once, others select the hero and wait for a tap on an
 * enemy hero, and the ActivateAbilities coroutine can drive those taps automatically. The
 * constructor subscribes to the static Actions events, which stay attached until Unsubscribe is
 * called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;

namespace Game.Battle
{
    /// <summary>
    /// Abstract base for both sides. The explicit IPlayer versions of TapOnCell and TapOnHero
    /// forward to the protected virtual methods, so calls made through the interface still reach a
    /// subclass override.
    /// </summary>
    public abstract class Player : IPlayer
    {
        /// <summary>
        /// Saved progress the player was built from. It stays null when the constructor receives
        /// null, and then squad, modifiers and subscriptions are never created.
        /// </summary>
        private Local.PlayerProgress info;

        /// <summary>
        /// Heroes in the order of the saved squad, with null slots already dropped by the
        /// constructor, so later loops over squad can read members without null checks.
        /// </summary>
        private Hero[]              squad;
        /// <summary>
        /// The same heroes as squad, sorted by ActivationPriority in ascending order. Heroes
        /// without an active ability go last, and ties keep squad order. ActivateAbilities fires
        /// abilities in this order.
        /// </summary>
        private Hero[]              abilities; // В этом массиве выполняется сортировка по АктивейшонПриоритети

        /// <summary>
        /// Pooled health of the whole squad. SetHealth clamps it to 0..healthMax, while Synchronize
        /// and OnHeroHealthChanged move it without clamping.
        /// </summary>
        private int health;
        /// <summary>
        /// Sum of Defense plus ArmorDefense over the squad. It is recomputed whenever a hero's
        /// health modifier changes, and it can be overwritten by server state.
        /// </summary>
        private int healthMax;

        /// <summary>
        /// Each modifier is labelled with the runtime type name, for example
        /// "PlayerEnemy.modifierAttack", and is compared with server values in Synchronize.
        /// </summary>
        private Modifier modifierAttack;
        private Modifier modifierAttackPersent;
        private Modifier modifierDefence;
        private Modifier modifierDefencePersent;
        private Modifier modifierExperience;
        private Modifier modifierExperiencePersent;


        /// <summary>
        /// Own hero whose ability needs a target and is waiting for the next tap on an enemy hero.
        /// Null when nothing is pending.
        /// </summary>
        private Hero selectedHero;

        /// <summary>
        /// Actual health lost in the last SetHealth call that lowered health, after clamping. Calls
        /// that raise health leave it unchanged.
        /// </summary>
        private int  lastDamage;
        private int  lastDamageWithoutDefence;
        private bool godMode;

        /// <summary>
        /// Holds the acting hero only while TapOnHero runs its ActivateActiveAbility call, and is
        /// null otherwise.
        /// </summary>
        private Hero                       useAbility;
        /// <summary>
        /// Cancellable effects are kept in two lists, one for negative and one for positive
        /// effects. AllCancelable returns them joined, negatives first.
        /// </summary>
        private List<ICancellable>         negativeAbilities = new List<ICancellable>();
        private List<ICancellable>         positiveAbilities = new List<ICancellable>();
        /// <summary>
        /// These six effect events start with a no-op handler, so the Add, Remove and Cancel
        /// methods invoke them without a null check.
        /// </summary>
        public  event OnNegativeAddDelegate OnNegativeEffectAdd = negativeEffect => { };

        public event OnNegativeRemoveDelegate OnNegativeEffectRemove = negativeEffect => { };

        public event OnNegativeCancelDelegate OnNegativeEffectCancel = negativeEffect => { };
        public event OnPositiveAddDelegate    OnPositiveEffectAdd = negativeEffect => { };

        public event OnPositiveRemoveDelegate OnPositiveEffectRemove = negativeEffect => { };

        public event OnPositiveCancelDelegate OnPositiveEffectCancel = negativeEffect => { };

        public Player(Local.PlayerProgress player)
        {
            // With a null argument the object stays empty. Heroes then reports 0, and no board
            // events are received.
            if(player == null)
                return;

            var className = GetType().Name;

            modifierAttack            = new Modifier(className + ".modifierAttack");
            modifierAttackPersent     = new Modifier(className + ".modifierAttackPersent");
            modifierDefence           = new Modifier(className + ".modifierDefence");
            modifierDefencePersent    = new Modifier(className + ".modifierDefencePersent");
            modifierExperience        = new Modifier(className + ".modifierExperience");
            modifierExperiencePersent = new Modifier(className + ".modifierExperiencePersent");

            info   = player;
            health = 0;

            // Each non-null saved hero becomes a Hero bound to this player and adds Defense plus
            // ArmorDefense to the pool. For example, heroes with 100+20 and 80+0 give health 200.
            // Subscribing to both health modifiers lets OnHeroHealthChanged keep the pool in step
            // later.
            var heroes = new List<Hero>();
            for(int i = 0, count = info.Squad.Heroes.Length; i < count; i++)
            {
                if(info.Squad.Heroes[i] == null) continue;
                var hero = new Hero(info.Squad.Heroes[i], this);

                heroes.Add(hero);
                health += hero.Defense;
                health += hero.Info.ArmorDefense;
                hero.ModifierHealth.OnChange += OnHeroHealthChanged;
                hero.ModifierHealthPersent.OnChange += OnHeroHealthChanged;
            }

            // Squad must be assigned before the sort below, because the comparer breaks ties with
            // Array.IndexOf(squad, ...).
            squad = heroes.ToArray();
            // The winstreak effect is created from the id held in settings and applied at once. It
            // is then registered as a positive effect, so CancelPositives reaches it too.
            var winstrick = EffectFactory.GetEffect((Game.Settings.Effect) PlayerSettings.Instance.WinstrickDamage, null, this, null);
            winstrick.Apply(null, false);
            AddPositive(winstrick);
            // List.Sort is not stable, so the squad index serves as the tie-break to keep equal
            // priorities in squad order. For example, priorities 3, none and 1 sort to 1, 3, none,
            // because a missing ability counts as int.MaxValue.
            heroes.Sort((a, b) =>
                        {
                            var valueA = (a != null && a.AbilityActive != null) ? a.AbilityActive.ActivationPriority : int.MaxValue;
                            var valueB = (b != null && b.AbilityActive != null) ? b.AbilityActive.ActivationPriority : int.MaxValue;

                            return valueA != valueB ? valueA.CompareTo(valueB) : Array.IndexOf(squad, a).CompareTo(Array.IndexOf(squad, b));
                        });

            abilities = heroes.ToArray();
            // Health and maximum are equal at the start of a battle.
            healthMax = health;

            // The handlers are static subscriptions shared by every Player. Each handler ignores
            // events unless this player is Session.Instance.ActivePlayer.
            Actions.OnCombination += OnCombination;
            Actions.OnDestroy += OnRunesDestroy;
            Actions.OnConversion += OnConversion;
        }

        public Local.PlayerProgress Info
        {
            get { return info; }
        }

        /// <summary>
        /// Picks the random enemy target for parametrized abilities in ActivateAbilities, so it
        /// must be set before that coroutine fires such an ability.
        /// </summary>
        public Match3.Common.GameRandom ManaAdditionRandom { get; set; }

        /// <summary>
        /// When true, the board event handlers still raise their events, but they report no
        /// receivers and no mana.
        /// </summary>
        public bool BlockManaReceiving { get; set; }

        public void Unsubscribe()
        {
            Actions.OnCombination -= OnCombination;
            Actions.OnDestroy -= OnRunesDestroy;
            Actions.OnConversion -= OnConversion;
        }


        #region Events

        /// <summary>
        /// manaReceiver and mana are parallel lists, where mana[i] is what manaReceiver[i] gained.
        /// Both are null when nobody received mana or receiving is blocked.
        /// </summary>
        public delegate void OnCombinationRunesDelegate(Match3.Mechanics.Combination action, List<Hero> manaReceiver, List<int> mana);

        /// <summary>
        /// The outer key is the rune class. HeroClass.None holds the fallback distribution of mana
        /// from classes that had no receiving hero.
        /// </summary>
        public delegate void OnConversionDelegate(Match3.Events.Conversion action,
                                                  Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>> manaReceivers);

        public delegate void OnDestroyRunesDelegate(Match3.Events.Destroy action,
                                                    Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>> manaReceivers);

        public event System.Action<Hero, Hero, Ability> BeforeActivateAbility;
        public event System.Action<Hero, Hero, Ability> OnActiveAbility;
        public event System.Action                      OnTurnStart;
        public event System.Action                      OnTurnEnd;
        public event System.Action<Hero>                OnHeroSelect;
        public event System.Action<Hero>                OnHeroUnselect;
        public event System.Action<Hero>                OnSelectTarget;

        public delegate void OnNegativeAddDelegate(ICancellable negativeEffect);

        public delegate void OnNegativeCancelDelegate(ICancellable negativeEffect);

        public delegate void OnNegativeRemoveDelegate(ICancellable negativeEffect);

        public delegate void OnPositiveAddDelegate(ICancellable negativeEffect);

        public delegate void OnPositiveCancelDelegate(ICancellable negativeEffect);

        public delegate void OnPositiveRemoveDelegate(ICancellable negativeEffect);

        public event System.Action<Player>                    OnHealthMaxChanged;
        public event OnCombinationRunesDelegate               OnCombinationRunes;
        public event OnDestroyRunesDelegate                   OnDestroyRunes;
        public event OnConversionDelegate                     OnConversionRunes;

        #endregion


        #region Methods

        /// <summary>
        /// The base always allows input and ignores assignments. TapOnCell checks it before
        /// forwarding a tap.
        /// </summary>
        public virtual bool IsInputEnabled
        {
            get { return true; }
            set { }
        }


        public int Heroes
        {
            get { return squad != null ? squad.Length : 0; }
        }

        /// <summary>
        /// Возвращает отряд героев игрока. Герои неактивны.
        /// </summary>
        public Hero[] Squad
        {
            get { return squad; }
        }

        public bool IsDead
        {
            get { return health <= 0; }
        }

        public int Health
        {
            get { return health; }
        }

        /// <summary>
        /// The new health is clamped to 0..healthMax, and delta becomes the real change. For
        /// example, with health 50, max 100 and value -20: delta -70 becomes -50, lastDamage is 50,
        /// and the enemy gains the unclamped 70 experience through eDelta. Pass changeExp false to
        /// set health without granting experience.
        /// </summary>
        public void SetHealth(int value, bool changeExp = true)
        {
            var delta = value - health;
            var eDelta = -delta;

            // Logs the requested value before clamping, against the old health.
            Debug.LogWarningF("{0}.health changed from {1} to {2}; delta = {3}", GetType().Name, health, value, delta);
            health = value < 0 ? 0 : (value > healthMax ? healthMax : value);
            delta -= value - health;
            if(delta < 0)
            {
                if(changeExp)
                    Session.Instance.GetEnemyOf(this).AddExperience(eDelta);

                lastDamage = -delta;
            }

            // Death is reported from here only in GameOffline sessions.
            if(health < 1 && Session.Instance is GameOffline)
                Session.Instance.PlayerDie(this);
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
            // Returns 0 instead of dividing when the maximum is 0.
            get { return healthMax > 0 ? (float) health/healthMax : 0; }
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


        #region Ход игрока

        /// <summary>
        /// True between selecting a parametrized hero and tapping its target.
        /// </summary>
        public bool WaitForAbilityActivate
        {
            get { return selectedHero != null; }
        }


        /// <summary>
        /// Начаться новый ход игрока.
        /// </summary>
        public virtual void YourTurn()
        {
            // A selection left pending from the previous turn is dropped and announced before the
            // turn starts.
            if(selectedHero != null)
            {
                if(OnHeroUnselect != null)
                    OnHeroUnselect(selectedHero);
                selectedHero = null;
            }

            if(OnTurnStart != null)
                OnTurnStart();

            // Reset so a caller can wait on AbilitiesActivated for this turn's ActivateAbilities
            // run.
            AbilitiesActivated = false;
        }

        /// <summary>
        /// Set true when ActivateAbilities finishes, including its early exits when the enemy is
        /// gone or dead.
        /// </summary>
        public bool AbilitiesActivated { get; private set; }

        /// <summary>
        /// Runs as a coroutine started by StartActivateAbilities. It waits for board animations,
        /// then fires every ready ability in priority order, repeating a hero while it can still
        /// activate. It waits 0.5 s before the first ability and the previous ability's
        /// AnimationDuration before each later one. Passes over all heroes repeat while any hero is
        /// ready, but only if something fired.
        /// </summary>
        IEnumerator ActivateAbilities()
        {
            // Records whether no ability has fired yet. It chooses the short lead-in delay and
            // decides whether another pass and the trailing wait happen.
            bool first = true;
            float lastAnimationLength = 2;

            // Polls once per frame until the animation queue is done, and stops early if the enemy
            // is missing or already has no health.
            while(!Match3.Game.Interface.Get<Match3.Game.Interfaces.IAnimationsQueue>().AnimationsDone)
            {
                if(Session.Instance == null || Session.Instance.GetEnemyOf(this) == null || Session.Instance.GetEnemyOf(this).Health < 1)
                {
                    AbilitiesActivated = true;
                    yield break;
                }
                yield return null;
            }

            bool anyCanActivateAbility;
            do
            {
                foreach(var hero in abilities)
                {
                    while(hero != null && hero.CanActivateAbility)
                    {
                        if(first)
                        {
                            yield return new Match3.WaitForSeconds(0.5f);
                            first = false;
                        }
                        else
                        {
                            yield return new Match3.WaitForSeconds(lastAnimationLength);
                        }

                        TapOnHero(hero);
                        // The first TapOnHero only selected the hero. Tapping a random non-null
                        // enemy hero after 1 s supplies the target. With no enemy heroes, tapping
                        // the own hero again cancels the selection.
                        if(hero.AbilityActive.IsParametrized)
                        {
                            var enemies = new List<Hero>();
                            foreach (var h in Session.Instance.GetEnemyOf(this).squad)
                                if (h != null)
                                    enemies.Add(h);

                            if (enemies.Count > 0)
                            {
                                yield return new Match3.WaitForSeconds(1f);
                                TapOnHero(enemies[ManaAdditionRandom.Range(0, enemies.Count)]);
                            }
                            else
                            {
                                TapOnHero(hero);
                            }
                        }

                        // When this player is the session's Enemy in an event game, every hero's
                        // ability damage percent grows by the event bonus after each activation.
                        // With a bonus of 10 and three activations, each hero gains +30.
                        var currentGame = Session.Instance as GameOnlineEvent;
                        if(currentGame != null && this == Session.Instance.Enemy)
                            foreach(var h in abilities)
                                h.ModifierAbilityDamagePersent.Positive += currentGame.EventInfo.DamageIncreasingPercent;

                        lastAnimationLength = hero.AbilityActive.AnimationDuration;
                        // Checked after every activation, so the coroutine stops as soon as the
                        // enemy dies.
                        if(Session.Instance == null || Session.Instance.GetEnemyOf(this) == null || Session.Instance.GetEnemyOf(this).Health < 1)
                        {
                            AbilitiesActivated = true;
                            yield break;
                        }
                    }
                }

                // When first is still true, nothing fired, which ends the loop without checking
                // again.
                anyCanActivateAbility = !first && abilities.Any(other => other != null && other.CanActivateAbility);
            } while (anyCanActivateAbility);

            // The trailing wait, the last animation plus 1 s, happens only if an ability fired.
            if(!first)
                yield return new Match3.WaitForSeconds(lastAnimationLength + 1);

            AbilitiesActivated = true;
        }

        /// <summary>
        /// Начался ход оппонента.
        /// </summary>
        public virtual void TurnOfTheEnemy()
        {
            if(selectedHero != null && OnHeroUnselect != null)
            {
                OnHeroUnselect(selectedHero);
                selectedHero = null;
            }

            // OnTurnEnd is raised only when the session reports that the turn is not the local
            // player's.
            if(Session.Instance.WhoseTurn != Session.PlayerType.Local && OnTurnEnd != null)
                OnTurnEnd();
        }

        /// <summary>
        /// Сброс информации о ходе. Автоматически вызывается Игрой
        /// после того, как оппонент воспользуется своим ходом.
        /// </summary>
        public virtual void ResetTurnInfo()
        {
            for(int i = 0, count = squad.Length; i < count; i++)
            {
                if(squad[i] != null)
                    squad[i].ResetTurnInfo();
            }
        }

        /// <summary>
        /// Добавить очки опыта. Заставляет очки опыта равномерно распределится между героями.
        /// </summary>
        public void AddExperience(int experience)
        {
            // Experience is split evenly as a float. For example, 70 experience over 3 heroes
            // gives each 23.33.
            float partition = (float) experience/squad.Length;
            for(int i = 0, count = squad.Length; i < count; i++)
                squad[i].AddExp(partition);
        }

        /// <summary>
        /// Each hero converts its accumulated experience using the multiplier, then the saved
        /// progress is written.
        /// </summary>
        public void ApplyExperience(float multiplier)
        {
            var exp = 0;
            for(int i = 0, count = squad.Length; i < count; i++)
            {
                exp += squad[i].ApplyExperience(multiplier);
            }

            info.Save();
        }

        public List<Hero> GetHeroesFromSquad(Match3.Common.HeroClass @class, Hero exclude = null)
        {
            var result = new List<Hero>(squad.Length);

            for(int i = 0, count = squad.Length; i < count; i++)
                if(squad[i] != null && (squad[i].Class & @class) != 0 && squad[i].CanGetMana && squad[i] != exclude)
                    result.Add(squad[i]);

            return result;
        }

        public void StartActivateAbilities()
        {
            // Runs on the global coroutine runner, so it is not tied to any scene object's
            // lifetime.
            Match3.Game.Utils.Coroutiner.Global.Start(ActivateAbilities());
        }

        /// <summary>
        /// Returns true if any value differed from the server. Every differing value is overwritten
        /// with the server's. Health is replaced without clamping or events, while a new maximum
        /// raises OnHealthMaxChanged. A null state changes nothing and returns false.
        /// </summary>
        public bool Synchronize(Protocol.PvP.GameState.PlayerState playerState, string logName, System.Text.StringBuilder log)
        {
            bool fail = false;

            if(playerState == null) return fail;
            if(string.IsNullOrEmpty(logName)) logName = "Player (" + Info.Name + ")";

            if(playerState.Health != health)
            {
                fail = true;
                if(log != null)
                {
                    log.Append(logName);
                    log.Append(".health are different: ");
                    log.Append("client = ");
                    log.Append(health);
                    log.Append("; server = ");
                    log.Append(playerState.Health);
                    log.Append('\n');
                }

                health = playerState.Health;
            }

            if(playerState.HealthMax != healthMax)
            {
                fail = true;
                if(log != null)
                {
                    log.Append(logName);
                    log.Append(".healthMax are different: ");
                    log.Append("client = ");
                    log.Append(healthMax);
                    log.Append("; server = ");
                    log.Append(playerState.HealthMax);
                    log.Append('\n');
                }

                healthMax = playerState.HealthMax;
                if(OnHealthMaxChanged != null)
                    OnHealthMaxChanged(this);
            }

            // Synchronize is on the left of ||, so every modifier is compared and corrected even
            // after an earlier mismatch.
            fail = modifierAttack.Synchronize(playerState.Attack, logName + ".modifierAttack", log) || fail;
            fail = modifierAttackPersent.Synchronize(playerState.AttackPersent, logName + ".modifierAttackPersent", log) || fail;
            fail = modifierDefence.Synchronize(playerState.Defence, logName + ".modifierDefence", log) || fail;
            fail = modifierDefencePersent.Synchronize(playerState.DefencePersent, logName + ".modifierDefencePersent", log) || fail;
            fail = modifierExperience.Synchronize(playerState.Experience, logName + ".modifierExperience", log) || fail;
            fail = modifierExperiencePersent.Synchronize(playerState.ExperiencePersent, logName + ".modifierExperiencePersent", log) || fail;

            int localCount = Squad.Where(h => h != null).Count();
            int serverCount = playerState.Heroes.Where(state => state != null).Count();

            // A squad size mismatch is only logged and does not count as a failure.
            if(localCount != serverCount)
            {
                Debug.LogWarningF("Hero synchronization problems. Squad sizes not match: local squad size = {0}, server squad size = {1}",
                                  localCount,
                                  serverCount);
            }

            // Server heroes are matched to local heroes by PrototypeId. A server hero with no
            // local match is skipped.
            foreach(var state in playerState.Heroes)
            {
                var hero = Squad.FirstOrDefault(h => (h != null) && (state != null) && (h.PrototypeId == state.Id));
                if(hero != null)
                    fail = hero.Synchronize(state, logName + ".", log) || fail;
            }

            return fail;
        }

        /// <summary>
        /// Игрок тыкнул по ячейке.
        /// </summary>
        protected virtual void TapOnCell(Match3.Field.Cell cell)
        {
            // Forwards the tap only during an unfinished battle on this player's own turn, with
            // input enabled. Otherwise it logs each of these conditions.
            if(cell != null
               && Session.Instance != null
               && !Session.Instance.IsOver
               && Session.Instance.Status == Session.GameStatus.Battle
               && ReferenceEquals(Session.Instance.ActivePlayer, this)
               && IsInputEnabled)
            {
                Session.Instance.TapOnCell(cell);
            }
            else
            {
                Debug.LogErrorF("cell = {0}\n"
                                + "session = {1}\n"
                                + "notOver = {2}\n"
                                + "status = {3}\n"
                                + "activePlayer = {4}\n"
                                + "inputEnabled = {5}",
                                cell,
                                Session.Instance,
                                Session.Instance != null ? !Session.Instance.IsOver : true,
                                Session.Instance != null ? Session.Instance.Status : Session.GameStatus.Loading,
                                Session.Instance != null ? ReferenceEquals(Session.Instance.ActivePlayer, this) : false,
                                IsInputEnabled);
            }
        }

        void Battle.IPlayer.TapOnCell(Match3.Field.Cell cell)
        {
            TapOnCell(cell);
        }

        /// <summary>
        /// Игрок тыкнул по одному из своих героев, находящихся в
        /// отряде. Активирует абилки и прочую фигню.
        /// </summary>
        protected virtual void TapOnHero(Hero hero)
        {
            // Works as a small state machine on selectedHero. Taps are ignored unless this player
            // is active. Once past that guard, the tap is always forwarded to Session.TapOnHero at
            // the end, including taps that change nothing locally, such as tapping an enemy hero
            // with nothing selected.
            if(hero == null || Session.Instance == null || !(ReferenceEquals(Session.Instance.ActivePlayer, this)))
                return;

            // Никакой герой не был выбран ранее.
            if(selectedHero == null)
            {
                if(Array.IndexOf(squad, hero) > -1)
                {
                    // An ability without a target fires at once with a null target.
                    // BeforeActivateAbility is always raised first, but OnActiveAbility only when
                    // activation succeeds.
                    if(!hero.IsActiveAbilityParametrized)
                    {
                        useAbility = hero;
                        Debug.LogWarningF("{0} activate ability of {1}", this, hero);
                        // Copying the event to a local before the null check keeps a handler
                        // removed in between from causing a null call.
                        var beforeActivate = BeforeActivateAbility;
                        if(beforeActivate != null) beforeActivate(hero, null, hero.AbilityActive);
                        if(hero.ActivateActiveAbility())
                        {
                            if(OnActiveAbility != null)
                                OnActiveAbility(hero, null, hero.AbilityActive);
                        }
                        else
                            Debug.LogWarning("Абилка героя не может быть использована.");
                        useAbility = null;
                    }
                    else
                    {
                        selectedHero = hero;
                        if(OnHeroSelect != null)
                            OnHeroSelect(hero);
                    }
                }
            }
            else // -> Был выбран один из своих героев. 
            {
                // Игрок тыкнул по своему герою и отменил выбор
                if(Array.IndexOf(squad, hero) > -1)
                {
                    if(OnHeroUnselect != null)
                        OnHeroUnselect(selectedHero);

                    selectedHero = null;
                }
                else
                {
                    // Игрок кокнул по чужому герою и активировал абилку
                    if(OnSelectTarget != null)
                        OnSelectTarget(hero);

                    // The tapped hero becomes the target. The selection is cleared whether or not
                    // activation succeeds.
                    useAbility = selectedHero;
                    var beforeActivate = BeforeActivateAbility;
                    if (beforeActivate != null) beforeActivate(selectedHero, hero, selectedHero.AbilityActive);
                    if (selectedHero.ActivateActiveAbility(hero))
                    {
                        if (OnActiveAbility != null)
                            OnActiveAbility(selectedHero, hero, selectedHero.AbilityActive);
                    }
                    useAbility = null;

                    if(OnHeroUnselect != null)
                        OnHeroUnselect(selectedHero);

                    selectedHero = null;
                }
            }

            Session.Instance.TapOnHero(hero);
        }

        void Battle.IPlayer.TapOnHero(Hero hero)
        {
            TapOnHero(hero);
        }

        #endregion


        /// <summary>
        /// Recomputes the maximum from all heroes and shifts current health by the same difference,
        /// so damage already taken is kept. For example, health 150 of 200 with a new maximum of
        /// 220 becomes 170 of 220.
        /// </summary>
        private void OnHeroHealthChanged(Modifier modifier)
        {
            var hp = 0;
            for(int i = 0, count = squad.Length; i < count; i++)
            {
                if(squad[i] != null)
                {
                    hp += squad[i].Defense;
                    hp += squad[i].Info.ArmorDefense;
                }
            }


            if(hp != healthMax)
            {
                health += hp - healthMax;
                healthMax = hp;
                if(OnHealthMaxChanged != null)
                    OnHealthMaxChanged(this);
            }
        }


        void OnCombination(Match3.Mechanics.Combination action)
        {
            // Only the active player reacts, because every Player hears the same static event.
            if(action == null || !ReferenceEquals(this, Session.Instance.ActivePlayer)) return;
            if (BlockManaReceiving)
            {
                // When blocked, ability events still see the combination, but with zero mana and
                // no receivers.
                Session.Instance.AbilityEvents.OnCombination(action, 0, new List<Hero>());
                if (OnCombinationRunes != null)
                    OnCombinationRunes(action, null, null);
            }
            else
            {
                // Heroes of the combination's class share it, and each is told how many receivers
                // there are.
                var heroes = GetHeroesFromSquad(action.Class);
                var mana = new List<int>();

                if(heroes.Count > 0)
                {
                    for(int i = 0, count = heroes.Count; i < count; i++)
                    {
                        var hero = heroes[i];

                        mana.Add(hero.AddManaForRunes(action, heroes.Count));
                    }
                }
                else 
                {
                    // With no hero of that class, a colourless amount is used:
                    // NonColorCombinationMana times the combination length. For example, a setting
                    // of 2 and length 4 give 8.
                    var manaForRune = PlayerSettings.Instance.NonColorCombinationMana * action.Length;
                    Actions.ManaEventInitiator manaEventInitiator;
                    switch(action.Type)
                    {
                        case Match3.Mechanics.CombinationType.Line3:
                            manaEventInitiator = Actions.ManaEventInitiator.ComboMatch3;
                            break;
                        case Match3.Mechanics.CombinationType.BonusLine:
                            manaEventInitiator = Actions.ManaEventInitiator.ComboBonusLine;
                            break;
                        case Match3.Mechanics.CombinationType.BonusBomb:
                            manaEventInitiator = Actions.ManaEventInitiator.ComboBonusBomb;
                            break;
                        case Match3.Mechanics.CombinationType.Super:
                            manaEventInitiator = Actions.ManaEventInitiator.ComboSuper;
                            break;
                        default:
                            manaEventInitiator = Actions.ManaEventInitiator.Unknown;
                            break;
                    }
                    // The empty list from GetHeroesFromSquad is reused to collect every hero
                    // allowed combo mana.
                    foreach (var hero in squad)
                        if (hero.CanGetMana && hero.CanGetManaForCombo)
                            heroes.Add(hero);
                    foreach (var hero in heroes)
                    {
                        var prevMana = hero.Mana;
                        hero.AddManaForRunesWithModifiers(manaForRune, manaEventInitiator, heroes.Count);
                        // Records the real gain after modifiers, not the amount offered.
                        mana.Add(hero.Mana - prevMana);
                    }
                }

                // Ability events receive only the first receiver's mana, or 0 when there is none.
                Session.Instance.AbilityEvents.OnCombination(action, mana.Count > 0 ? mana[0] : 0, heroes);

                if(OnCombinationRunes != null)
                    OnCombinationRunes(action, heroes.Count < 1 ? null : heroes, mana.Count < 1 ? null : mana);
            }
        }

        void OnRunesDestroy(Match3.Events.Destroy action)
        {
            if(action == null || !ReferenceEquals(this, Session.Instance.ActivePlayer)) return;
            if (BlockManaReceiving)
            {
                // When blocked, listeners get an empty dictionary instead of null.
                if (OnDestroyRunes != null)
                    OnDestroyRunes(action, new Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>>());
            }
            else
            {
                var manaReceivers = AddManaAndGetManaReceivers(action.Runes);

                if(OnDestroyRunes != null)
                    OnDestroyRunes(action, manaReceivers);
            }
        }

        void OnConversion(Match3.Events.Conversion action)
        {
            if(action == null || !ReferenceEquals(this, Session.Instance.ActivePlayer)) return;
            if (BlockManaReceiving)
            {
                // When blocked, listeners get an empty dictionary instead of null.
                if (OnConversionRunes != null)
                    OnConversionRunes(action, new Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>>());
            }
            else
            {
                var manaReceivers = AddManaAndGetManaReceivers(action.Runes);

                if(OnConversionRunes != null)
                    OnConversionRunes(action, manaReceivers);
            }
        }


        /// <summary>
        /// Counts runes per class, skipping None and All. Each class with matching heroes gives
        /// them AddManaForDestroyedRunes(count, receivers). Classes without receivers pool
        /// NonColorCombinationMana per rune, and that pool goes to combo-eligible heroes under the
        /// key None. For example, 3 runes of a class with no heroes and a setting of 2 pool 6 mana.
        /// </summary>
        Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>> AddManaAndGetManaReceivers(Match3.Runes.Rune[] runes)
        {
            // Сколько нужно добавить маны для каждого класса
            var manaStat = new Dictionary<Match3.Common.HeroClass, int>();
            foreach(var rune in runes)
            {
                if(rune.Class == Match3.Common.HeroClass.None || rune.Class == Match3.Common.HeroClass.All)
                    continue;

                if(manaStat.ContainsKey(rune.Class))
                    ++manaStat[rune.Class];
                else
                    manaStat.Add(rune.Class, 1);
            }

            var manaReceivers = new Dictionary<Match3.Common.HeroClass, Dictionary<Hero, int>>();
            var mana = 0;
            foreach(var rune in manaStat)
                if(rune.Value > 0)
                {
                    var heroes = GetHeroesFromSquad(rune.Key);
                    if(heroes.Count < 1)
                    {
                        mana += PlayerSettings.Instance.NonColorCombinationMana * rune.Value;
                        continue;
                    }
                    var manaForHero = new Dictionary<Hero, int>();
                    foreach(var hero in heroes)
                        manaForHero.Add(hero, hero.AddManaForDestroyedRunes(rune.Value, heroes.Count));

                    manaReceivers.Add(rune.Key, manaForHero);
                }

            // If no hero may take combo mana, the pooled amount is dropped and the None key is
            // absent.
            if(mana > 0)
            {
                var heroes = squad.Where(hero => (hero.CanGetMana && hero.CanGetManaForCombo)).ToList();
                if(heroes.Count > 0)
                {
                    var manaForHero = new Dictionary<Hero, int>();
                    foreach(var hero in heroes)
                    {
                        var prevMana = hero.Mana;
                        hero.AddManaForRunesWithModifiers(mana, Actions.ManaEventInitiator.DestroyRunes, heroes.Count);
                        manaForHero.Add(hero, hero.Mana - prevMana);
                    }
                    manaReceivers.Add(Match3.Common.HeroClass.None, manaForHero);
                }
            }
            return manaReceivers;
        }

        #endregion

        /// <summary>
        /// Returns a fresh list, so a caller can cancel effects while walking it even if cancelling
        /// changes the stored lists.
        /// </summary>
        public List<ICancellable> AllCancelable
        {
            get
            {
                List<ICancellable> result = new List<ICancellable>(negativeAbilities);
                result.AddRange(positiveAbilities);
                return result;
            }
        }

        /// <summary>
        /// Null is ignored. The same effect can be added more than once.
        /// </summary>
        public void AddNegative(ICancellable negative)
        {
            if(negative != null)
            {
                negativeAbilities.Add(negative);
                OnNegativeEffectAdd(negative);
            }
        }

        /// <summary>
        /// The event fires only when the effect was present. List.Remove drops only its first
        /// occurrence.
        /// </summary>
        public void RemoveNegative(ICancellable negative)
        {
            if(negative != null && negativeAbilities.Contains(negative))
            {
                negativeAbilities.Remove(negative);
                OnNegativeEffectRemove(negative);
            }
        }

        /// <summary>
        /// Walks backwards so that an effect whose Cancel removes itself through RemoveNegative
        /// does not shift entries not yet visited. Null entries are removed. Cancelled effects stay
        /// unless they remove themselves.
        /// </summary>
        public void CancelNegatives()
        {
            for(int i = negativeAbilities.Count - 1; i > -1; i--)
            {
                ICancellable effect = negativeAbilities[i];
                if(effect != null)
                {
                    effect.Cancel();
                    OnNegativeEffectCancel(effect);
                }
                else
                {
                    negativeAbilities.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Null is ignored. The same effect can be added more than once.
        /// </summary>
        public void AddPositive(ICancellable positive)
        {
            if(positive != null)
            {
                positiveAbilities.Add(positive);
                OnPositiveEffectAdd(positive);
            }
        }

        /// <summary>
        /// The event fires only when the effect was present. List.Remove drops only its first
        /// occurrence.
        /// </summary>
        public void RemovePositive(ICancellable positive)
        {
            if(positive != null && positiveAbilities.Contains(positive))
            {
                positiveAbilities.Remove(positive);
                OnPositiveEffectRemove(positive);
            }
        }

        /// <summary>
        /// Same backward walk as CancelNegatives, so self-removing effects do not disturb the loop,
        /// and null entries are removed.
        /// </summary>
        public void CancelPositives()
        {
            for(int i = positiveAbilities.Count - 1; i > -1; i--)
            {
                ICancellable effect = positiveAbilities[i];
                if(effect != null)
                {
                    effect.Cancel();
                    OnPositiveEffectCancel(effect);
                }
                else
                {
                    positiveAbilities.RemoveAt(i);
                }
            }
        }
    }
}
