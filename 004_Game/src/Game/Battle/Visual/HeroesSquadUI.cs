/*
 * Drives one side of the battle HUD: the hero portrait slots, the player name and rank, the effect
 * icons and the ability show tasks for either the local player or the enemy, depending on
 * isLocalPlayer. Each instance registers itself in Awake as the static PlayerSquad or EnemySquad,
 * and static entry points such as EffectActivated, EffectSelect and the energy-icon calls route
 * work to whichever squad owns the ability. When a battle starts, BuildVisual builds icons for up
 * to four slots and draws each hero portrait into a shared 512x512 atlas that both squads fill in
 * turn. Every frame, Update advances the running show tasks and their timers; a finished task can
 * schedule the life bar damage animation. InitializeEffectsIcons subscribes to the player's effect
 * events and to player and hero modifiers so that the effect icons follow their current values.
 */
using Elsarex.Framework;
using Match3.Common;
using Match3.Mechanics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UI;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Battle.Visual
{
    public partial class HeroesSquadUI : MonoCached, IPointerClickHandler
    {
        /// <summary>
        /// Time value for checkEffectsCooldown; it is consumed by the effect-icon logic declared
        /// with the rest of this class.
        /// </summary>
        private const float CHECK_EFFECTS_COOLDOWN = 0.25f;
        /// <summary>
        /// Side, in pixels, of one atlas cell. Four cells of 128 make the 512 width of the texture
        /// made in CreateBuffers, so the atlas holds a 4x4 grid of 16 portraits.
        /// </summary>
        private const int ATLAS_HERO_ICON_SIZE = 128;
        /// <summary>
        /// Cells per atlas row and, since the atlas is square, also the row count used to flip the
        /// row when sprites are cut back out.
        /// </summary>
        private const int ATLAS_HEROES_SIZE = 4;

        [SerializeField]
        private RectTransform[] iconsSlots;
        [SerializeField]
        private Text playerName;
        [SerializeField]
        private HorizontalLayoutGroup effectsIconsGroup;
        [SerializeField]
        private RectTransform rankRoot;
        [SerializeField]
        private HubRank rank;
        [SerializeField]
        private RectTransform allBattleTextsRoot;
        [SerializeField]
        private LifeBarBuilder lifeBar;

        /// <summary>
        /// Ability show tasks still playing for this squad. UpdateAbilities removes a task once its
        /// Update returns true.
        /// </summary>
        private List<ShowTaskAbility> showTasks = new List<ShowTaskAbility>();
        /// <summary>
        /// Remaining seconds of the animation tail for each finished task; while any entry is left,
        /// IsSomeAbilitiesShow reports true.
        /// </summary>
        private List<float> activeAbilitiesShowDurations = new List<float>(10);
        [SerializeField]
        private bool isLocalPlayer = true;

        public bool IsSomeAbilitiesShow { get { return activeAbilitiesShowDurations.Count > 0; } }

        private float checkEffectsCooldown;
        [SerializeField]
        private EffectIcon effectIconPrefab = null;
        [SerializeField]
        private BuffIcon buffIconPrefab = null;

        private IEnumerator updateIconsCoroutine;
        private bool lockUpdate;
        private bool moveCompleted;
        private bool abilitiesUsed;

        /// <summary>
        /// Effect icon instance shown for each visual type; it is cleared when
        /// InitializeEffectsIcons rebuilds the effect state.
        /// </summary>
        private Dictionary<HeroesIconsManager.IconEffectVisualType, EffectIcon> effectsIcons = new Dictionary<HeroesIconsManager.IconEffectVisualType, EffectIcon>();
        /// <summary>
        /// Pending show/hide request per icon type, recorded through UpdateEffectIcon.
        /// </summary>
        private Dictionary<HeroesIconsManager.IconEffectVisualType, NewState> updateForIcons = new Dictionary<HeroesIconsManager.IconEffectVisualType, NewState>();
        /// <summary>
        /// Every subscribed modifier with its last seen positive and negative values and the icon
        /// types it drives. Several modifiers can share one icon type, such as attack and
        /// attack-percent both mapping to the Damage icons.
        /// </summary>
        private Dictionary<Modifier, ModifierInfo> allModifiers = new Dictionary<Modifier, ModifierInfo>();

        public static HeroesSquadUI EnemySquad { get; private set; }
        public static HeroesSquadUI PlayerSquad { get; private set; }

        /// <summary>
        /// Only the real hero icons, in the order they were built; empty and locked slots are not
        /// included, so an index here can differ from a slot index.
        /// </summary>
        private List<HeroIcon> icons = new List<HeroIcon>(4);
        /// <summary>
        /// One transform per built slot, including empty and locked placeholders, so an index here
        /// equals the slot index in iconsSlots.
        /// </summary>
        private List<Transform> iconsAll = new List<Transform>(4);

        /// <summary>
        /// Returns the slot index whose transform passes AreNear against startPoint, checking slots
        /// in order and skipping destroyed ones; returns -1 when none match. Because it searches
        /// iconsAll, empty slots count toward the index.
        /// </summary>
        public static int CaclulateHeroIndex(Vector3 startPoint, HeroesSquadUI squad)
        {
            for (int i = 0; i < squad.iconsAll.Count; i++)
            {
                if (squad.iconsAll[i] == null)
                {
                    continue;
                }

                if (AreNear(squad.iconsAll[i].position, startPoint))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Compares only the x coordinates, with a tolerance of 1 world unit. For example, x values
        /// of 3.2 and 4.1 count as near whatever their y values are.
        /// </summary>
        public static bool AreNear(Vector3 pos1, Vector3 pos2)
        {
            float maxDistanceToTransformTwoItems = 1f;
            if (Mathf.Abs(pos1.x - pos2.x) < maxDistanceToTransformTwoItems)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lazily builds a map from class short name to show-task type by scanning the assembly of
        /// ShowTaskAbility once per domain. InstantiateAbilityTask looks abilities up by their
        /// animation name, so that name must equal the class name.
        /// </summary>
        private static Dictionary<string, Type> EffectType2ShowTaskTypeMap
        {
            get
            {
                if (effectType2ShowTaskTypeMap == null)
                {
                    effectType2ShowTaskTypeMap = new Dictionary<string, Type>();

                    Type baseShowTask = typeof(ShowTaskAbility);
                    Type baseShowTaskParametrized = typeof(ShowTaskAbilityParametrized);

                    Assembly asm = Assembly.GetAssembly(baseShowTask);
                    if (asm != null)
                    {
                        Type[] types = asm.GetTypes();
                        foreach (Type type in types)
                        {
                            // The parametrized base class is excluded, but its subclasses still
                            // qualify. Keys are short names, so two subclasses with the same name
                            // in different namespaces leave only the one seen last.
                            if (type.IsClass == true && type != baseShowTaskParametrized && type.IsSubclassOf(baseShowTask))
                            {
                                effectType2ShowTaskTypeMap[type.Name] = type;
                            }
                        }
                    }
                }
                return effectType2ShowTaskTypeMap;
            }
        }

        /// <summary>
        /// Routes an activation to the squad of the ability's owner: PlayerControls owners go to
        /// PlayerSquad and PlayerEnemy owners to EnemySquad. Owners of any other type reach no
        /// squad.
        /// </summary>
        public static void EffectActivated(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
        {
            if (ability.Ability.PlayerOwner is PlayerControls &&
                PlayerSquad != null)
            {
                PlayerSquad.EffectActivatedInternal(ability, damageInfo);
            }

            if (ability.Ability.PlayerOwner is PlayerEnemy &&
                EnemySquad != null)
            {
                EnemySquad.EffectActivatedInternal(ability, damageInfo);
            }
        }

        /// <summary>
        /// Selection is routed the same way as activation; only parametrized abilities react to it,
        /// in EffectSelectInternal.
        /// </summary>
        public static void EffectSelect(AbilityMechanics ability)
        {
            if (ability.Ability.PlayerOwner is PlayerControls &&
                PlayerSquad != null)
            {
                PlayerSquad.EffectSelectInternal(ability);
            }

            if (ability.Ability.PlayerOwner is PlayerEnemy &&
                EnemySquad != null)
            {
                EnemySquad.EffectSelectInternal(ability);
            }
        }

        /// <summary>
        /// Each existing squad forwards the call to all of its running tasks; which of them react
        /// is up to each task.
        /// </summary>
        public static void EnergyIconFlyToHero(Hero hero)
        {
            if (PlayerSquad != null)
            {
                PlayerSquad.EnergyIconFlyToHeroInternal(hero);
            }

            if (EnemySquad != null)
            {
                EnemySquad.EnergyIconFlyToHeroInternal(hero);
            }
        }

        public static void EnergyIconArrivedToHero(Hero hero)
        {
            if (PlayerSquad != null)
            {
                PlayerSquad.EnergyIconArrivedToHeroInternal(hero);
            }

            if (EnemySquad != null)
            {
                EnemySquad.EnergyIconArrivedToHeroInternal(hero);
            }
        }

        /// <summary>
        /// With needSave true, the shared cachedVisuals cache is emptied before the squad's
        /// abilities are cached again; with false, the new entries are added next to the existing
        /// ones.
        /// </summary>
        public static void CacheAbilitiesVisuals(Local.HeroProgress[] squad, bool needSave)
        {
            if (needSave == true)
            {
                ClearAbilitiesCache();
            }

            if (squad != null)
            {
                foreach (Local.HeroProgress heroProgress in squad)
                {
                    if (heroProgress != null)
                    {
                        CacheAbilityVisuals(heroProgress.Settings, needSave);
                    }
                }
            }
            else
            {
                Debug.LogErrorF("Failed cache abilities. Squad is NULL");
            }
        }

        public static void ClearAbilitiesCache()
        {
            cachedVisuals.Clear();
        }

        /// <summary>
        /// Creates a throwaway show task for the hero's active ability only so that it can list its
        /// visual prefabs into cachedVisuals; the task itself is not kept.
        /// </summary>
        public static void CacheAbilityVisuals(Game.Settings.HeroSettings hero, bool needSave)
        {
            if (hero != null && hero.AbilityActive != null && hero.AbilityActive.Mechanics != null)
            {
                ShowTaskAbility task = InstantiateAbilityTask(hero.AbilityActive.Mechanics);

                if (task != null)
                {
                    task.CacheVisualPrefabs(cachedVisuals, needSave);
                }
                else
                {
                    Debug.LogErrorF("Failed cache ability for hero {0} task is NULL for animation {1}", hero, hero.AbilityActive.Mechanics.Animaton);
                }
            }
            else
            {
                Debug.LogErrorF("Failed cache ability for hero {0}", hero);
            }
        }

        /// <summary>
        /// Parametrized abilities already have a task, created when they were selected, so
        /// activation only passes the damage info to every running parametrized task. Other
        /// abilities get a new task here.
        /// </summary>
        private void EffectActivatedInternal(AbilityMechanics ability, HealthManager.DamageInfo damageInfo)
        {
            if (ability.IsParametrized == true)
            {

                if (showTasks.Count > 0)
                {
                    for (int i = 0; i < showTasks.Count; i++)
                    {
                        var prm = showTasks[i] as ShowTaskAbilityParametrized;
                        if (prm != null)
                        {
                            prm.OnActivate(ability, damageInfo);
                        }
                    }
                }

                return;
            }

            CreateAbilityTask(ability, damageInfo);
        }

        /// <summary>
        /// Pairs with EffectActivatedInternal: a parametrized ability gets its show task at
        /// selection time, with no damage info yet. Selecting a non-parametrized ability does
        /// nothing here.
        /// </summary>
        private void EffectSelectInternal(AbilityMechanics ability, HealthManager.DamageInfo damageInfo = null)
        {
            if (ability.IsParametrized == true)
            {
                CreateAbilityTask(ability, null);
            }
        }

        /// <summary>
        /// Returns null when no show-task class is named after the ability's animation. When
        /// testAbilityType is given and a mapping exists, that type is created instead of the
        /// mapped one.
        /// </summary>
        private static ShowTaskAbility InstantiateAbilityTask(Game.Settings.AbilityMechanics ability, Type testAbilityType = null)
        {
            ShowTaskAbility task = null;
            Type type = typeof(ShowTaskAbility);
            if (EffectType2ShowTaskTypeMap.TryGetValue(ability.Animaton, out type))
            {
                Type willInstatiate = testAbilityType != null ? testAbilityType : type;

                task = Activator.CreateInstance(willInstatiate) as ShowTaskAbility;
            }
            return task;
        }

        /// <summary>
        /// Creates, registers and starts a show task for one ability. The task is added to
        /// showTasks before Initialize, so UpdateAbilities picks it up from the next frame.
        /// </summary>
        private void CreateAbilityTask(AbilityMechanics ability, HealthManager.DamageInfo damageInfo, Type testAbilityType = null)
        {
            if (ability == null || ability.Ability == null)
            {
                Debug.LogWarningF("Bad parameters for CreateAbilityTask ability == {0}", ability);
                return;
            }
            ShowTaskAbility task = InstantiateAbilityTask(ability.Ability.Settings.Mechanics, testAbilityType);

            if (task != null)
            {
                this.showTasks.Add(task);
                task.abilityMechanics = ability;
                task.damageInfo = damageInfo;

                // When the task finishes, damageSoundType is passed to PlayDamageWithDelay, where
                // a value of 1 suppresses the hit sound.
                task.damageSoundType = ability != null ? ability.DamageSoundType : 0;

                task.sounds = ability != null ? ability.Sounds : null;

                // Initialize runs only after the ability, damage info and sounds are assigned, so
                // the task can read them during setup.
                task.Initialize();
                task.PlayStandardAbilitySoundAtStart();
            }
            else
            {
                Debug.LogWarningF("Not found ability show task for {0}", ability.Animation);
            }
        }

        private void EnergyIconFlyToHeroInternal(Hero hero)
        {
            foreach (var task in showTasks)
            {
                task.EnergyIconFlyToHero(hero);
            }
        }

        private void EnergyIconArrivedToHeroInternal(Hero hero)
        {
            foreach (var task in showTasks)
            {
                task.EnergyIconArrivedToHero(hero);
            }
        }

        /// <summary>
        /// Runs once per frame from Update. It first ages the post-animation timers, then advances
        /// every show task.
        /// </summary>
        private void UpdateAbilities()
        {
            // Counts each timer down by the frame time. For example, with 0.5 s left and 0.2 s
            // frames: 0.3, then 0.1, then -0.1, and the timer is removed on the third frame.
            for (int i = 0; i < activeAbilitiesShowDurations.Count; i++)
            {
                float dur = activeAbilitiesShowDurations[i];
                dur = dur - Time.deltaTime;
                if (dur <= 0f)
                {
                    // Stepping the index back after RemoveAt keeps the next element from being
                    // skipped.
                    activeAbilitiesShowDurations.RemoveAt(i);
                    i--;
                }
                else
                {
                    activeAbilitiesShowDurations[i] = dur;
                }
            }

            if (showTasks.Count > 0)
            {
                for (int i = 0; i < showTasks.Count; i++)
                {
                    var task = showTasks[i];
                    if (task.Update() == true)
                    {
                        // A task whose Update returns true has finished and is dropped here; the
                        // index is stepped back for the same reason as above.
                        showTasks.RemoveAt(i);
                        i--;

                        // Damage is shown only for tasks that carry damage info; parametrized
                        // tasks created at selection have none unless they were set later.
                        if (task.damageInfo != null)
                        {
                            StartCoroutine(PlayDamageWithDelay(task.DelayBeforeDamageAnimationShow, task.damageInfo, task.damageSoundType));
                        }

                        // Keeps IsSomeAbilitiesShow true for the task's total animation time after
                        // the task itself is gone.
                        activeAbilitiesShowDurations.Add(task.TotalAnimationDuration);
                    }

                }
            }
        }

        /// <summary>
        /// Waits frame by frame until the delay has run out, then plays the life bar damage. With a
        /// delay of 0 or less the damage plays at once, before the first yield.
        /// </summary>
        private IEnumerator PlayDamageWithDelay(float delay, HealthManager.DamageInfo damageInfo, int damageSoundType)
        {
            while (delay > 0f)
            {
                delay = delay - Time.deltaTime;
                yield return null;
            }

            // A damage sound type of 1 plays the damage without its sound; any other value plays
            // it with the sound.
            bool playSound = damageSoundType != 1;

            LifeBar.PlayDamage(damageInfo, playSound);
        }

        /// <summary>
        /// Searches the local player's squad first, then the enemy's. When the hero is in neither,
        /// 0 is returned, which cannot be told apart from the first slot.
        /// </summary>
        public static int GetHeroIndexInSquad(Hero abilityHero)
        {
            int index = SearchHeroIndexInSquad(Session.Instance.Player, abilityHero);
            if (index >= 0)
            {
                return index;
            }

            index = SearchHeroIndexInSquad(Session.Instance.Enemy, abilityHero);
            if (index >= 0)
            {
                return index;
            }

            return 0;
        }

        /// <summary>
        /// Matches by reference between the squad's HeroProgress entries and hero.Info, and returns
        /// the index within the squad array, empty entries included. A null player gives -1.
        /// </summary>
        private static int SearchHeroIndexInSquad(Player player, Hero hero)
        {
            if (player != null)
            {
                Local.HeroProgress[] progresses = player.Info.Squad.Heroes;
                for (int i = 0; i < progresses.Length; i++)
                {
                    if (progresses[i] == hero.Info)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// With an ability, the damage is left to that ability's show task through EffectActivated.
        /// Without one, the life bar damage plays at once with its sound.
        /// </summary>
        public static void PlayAttackAndDamage(HealthManager.DamageInfo info, AbilityMechanics ability = null)
        {
            if (ability != null)
            {
                PlayOnlyAttackAnimation(info, ability);

                EffectActivated(ability, info);
            }
            else
            {
                // Damage that is missing or not positive has nothing to show.
                if (info == null || info.Value <= 0)
                {
                    return;
                }

                // The attack animation is skipped when the initiator and the target are the same,
                // as with self-inflicted damage.
                if (info.Initiator != info.Target)
                {
                    PlayOnlyAttackAnimation(info, ability);
                }
                LifeBar.PlayDamage(info, true);
            }
        }

        /// <summary>
        /// Picks the attacking and damaged squads. Given damage info, any initiator or target other
        /// than the session enemy counts as the local player. Given only an ability, the damaged
        /// squad is always the one opposite its owner, and the hero list holds just the ability's
        /// owner hero.
        /// </summary>
        private static void GetSquadsInfo(HealthManager.DamageInfo info, AbilityMechanics ability, out HeroesSquadUI squadAttack, out HeroesSquadUI squadDamage, out List<Hero> heroes)
        {
            squadAttack = null;
            squadDamage = null;
            heroes = new List<Hero>();
            if (info != null)
            {
                if (info.Initiator == Session.Instance.Enemy)
                {
                    squadAttack = EnemySquad;
                }
                else
                {
                    squadAttack = PlayerSquad;
                }

                if (info.Target == Session.Instance.Enemy)
                {
                    squadDamage = EnemySquad;
                }
                else
                {
                    squadDamage = PlayerSquad;
                }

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
                heroes = new List<Hero>()
                {
                    ability.Ability.HeroOwner
                };
            }
        }

        public static void PlayOnlyAttackAnimation(HealthManager.DamageInfo info, AbilityMechanics ability)
        {
        }

        public static void PlayOnlyDamageAnimation(HealthManager.DamageInfo info, AbilityMechanics ability, bool playSound = true)
        {
        }

        /// <summary>
        /// Registers this instance as the static player or enemy squad. If two instances of the
        /// same kind awake, the later one replaces the earlier one.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (isLocalPlayer == true)
            {
                PlayerSquad = this;
            }
            else
            {
                EnemySquad = this;
            }

            // Icons are built when the battle starts, not in Awake, because BuildVisual needs the
            // session players and their squads.
            BattleController.OnBattleStart += Battle_BattleController_OnBattleStart;
        }

        private void Update()
        {
            UpdateAbilities();
        }

        private void Battle_BattleController_OnBattleStart()
        {
            BuildVisual();
        }

        /// <summary>
        /// Resets both atlas counters so the next battle fills the atlas again from cell 0 and
        /// repeats the two-squad copy step in BuildVisual.
        /// </summary>
        private void OnDestroy()
        {
            atlasHeroesIconsCounter = 0;
            atlasHeroesSquadsCounter = 0;

            BattleController.OnBattleStart -= Battle_BattleController_OnBattleStart;
            if (isLocalPlayer == true)
            {
                PlayerSquad = null;
            }
            else
            {
                EnemySquad = null;
            }
        }

        /// <summary>
        /// Searches the enemy squad before the player squad and returns the first icon whose hero
        /// matches by reference, or null.
        /// </summary>
        public static HeroIcon HeroIconByBattleHeroOfAllPlayers(Hero hero)
        {
            if (EnemySquad != null)
            {
                foreach (HeroIcon heroIcon in EnemySquad.icons)
                {
                    if (heroIcon.SelfHero == hero)
                    {
                        return heroIcon;
                    }
                }
            }

            if (PlayerSquad != null)
            {
                foreach (HeroIcon heroIcon in PlayerSquad.icons)
                {
                    if (heroIcon.SelfHero == hero)
                    {
                        return heroIcon;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Syncs mana only when both squads exist; if either is missing, neither is synced.
        /// </summary>
        public static void SyncMana()
        {
            if (EnemySquad == null || PlayerSquad == null)
            {
                return;
            }

            foreach (HeroIcon heroIcon in EnemySquad.icons)
            {
                heroIcon.SyncMana();
            }

            foreach (HeroIcon heroIcon in PlayerSquad.icons)
            {
                heroIcon.SyncMana();
            }
        }

        /// <summary>
        /// Counts only real hero icons, not empty or locked slots.
        /// </summary>
        public int HeroesCount { get { return icons != null ? icons.Count : 0; } }

        /// <summary>
        /// Out-of-range indices, including -1 from the search helpers, return null instead of
        /// throwing.
        /// </summary>
        public HeroIcon HeroIconByIndex(int index)
        {
            return index > -1 && index < this.HeroesCount ? icons[index] : null;
        }

        /// <summary>
        /// Searches only this squad's hero icons; HeroIconByBattleHeroOfAllPlayers covers both
        /// squads.
        /// </summary>
        public HeroIcon HeroIconByBattleHero(Hero hero)
        {
            foreach (HeroIcon heroIcon in icons)
            {
                if (heroIcon.SelfHero == hero)
                {
                    return heroIcon;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the shared CPU-side atlas: 512x512, RGB24, no mipmaps, linear, clamped so that
        /// edge cells do not bleed across. BuildVisual reads its size, so this must run before a
        /// battle starts.
        /// </summary>
        public static void CreateBuffers()
        {
            if (atlasHeroesIcons == null)
            {
                // 512 is ATLAS_HEROES_SIZE * ATLAS_HERO_ICON_SIZE, 4 * 128.
                atlasHeroesIcons = new Texture2D(512, 512, TextureFormat.RGB24, false, true);
                atlasHeroesIcons.wrapMode = TextureWrapMode.Clamp;
                atlasHeroesIconsCounter = 0;
            }
        }

        /// <summary>
        /// Frees the shared atlas texture; CreateBuffers must be called again before the next
        /// BuildVisual.
        /// </summary>
        public static void DestroyBuffers()
        {
            if (atlasHeroesIcons != null)
            {
                DestroyImmediate(atlasHeroesIcons, false);
                atlasHeroesIcons = null;
            }
        }

        /// <summary>
        /// Rebuilds the squad: maps the squad info slots to battle heroes, builds four slot
        /// transforms, draws each hero portrait into the shared atlas render texture, swaps each
        /// icon's sprite for its atlas cell, then parents the slots into iconsSlots and fills the
        /// name, rank and effect icons.
        /// </summary>
        private void BuildVisual()
        {
            // Earlier slot objects and effect icons are removed first, so a second battle start
            // does not stack new slots on top of the old ones.
            DestroyVisual();
            Hero[] battleHeroes = null;
            Hero[] squad = null;
            bool isAi = false;
            Player player = null;

            // The local side reads the session player; the other side reads the session enemy and
            // notes whether it is a bot.
            if (isLocalPlayer == true)
            {
                player = Session.Instance.Player;
            }
            else
            {
                player = Session.Instance.Enemy;
                isAi = Session.Instance.Enemy is PlayerBot;
            }

            if (player != null)
            {
                // player.Squad holds only the present heroes, in order, while the squad info can
                // contain empty slots.
                var squadInfo = player.Info.Squad.Heroes;
                squad = player.Squad;
                battleHeroes = new Hero[squadInfo.Length];

                // j advances only for filled slots. For example, squad info [A, null, B] gives
                // battle heroes [Squad[0], null, Squad[1]], keeping each hero at its own slot
                // index.
                for (int i = 0, j = 0; i < battleHeroes.Length; i++)
                {
                    if (squadInfo[i] == null)
                    {
                        battleHeroes[i] = null;
                    }
                    else
                    {
                        battleHeroes[i] = squad[j++];
                    }
                }
            }

            // The render texture is shared by both squads. It is created by the first squad to
            // build and destroyed after the second squad's copy, so the next battle makes a new
            // one.
            if (atlasHeroesIconsRT == null)
            {
                atlasHeroesIconsRT = new RenderTexture(atlasHeroesIcons.width, atlasHeroesIcons.height, 0, RenderTextureFormat.ARGB32);
                atlasHeroesIconsRT.DiscardContents(true, true);
            }

            // The current render target is saved here and restored after drawing, so other
            // rendering is left pointing at its own target.
            RenderTexture curActiveRT = RenderTexture.active;
            GL.PushMatrix();
            // Pixel coordinates with bottom = height and top = 0 put y = 0 at the top of the
            // atlas, so cells are drawn downward from the top row.
            GL.LoadPixelMatrix(0, atlasHeroesIcons.width, atlasHeroesIcons.height, 0);
            Graphics.SetRenderTarget(atlasHeroesIconsRT);

            // Exactly four slots are built; any slot past the length of the squad info becomes a
            // locked empty slot.
            for (int i = 0; i < 4; i++)
            {
                Transform iconTransform = null;

                // Inside the squad's length, a slot stays empty, and gets an unlocked placeholder,
                // when it has no hero or when no icon can be built for its hero.
                if (i < battleHeroes.Length)
                {
                    bool slotEmpty = true;
                    if (battleHeroes[i] != null)
                    {
                        // The second argument marks the icon as an enemy icon for the non-local
                        // squad.
                        HeroIcon icon = HeroesIconsManager.Instance.BuildIconForHero(battleHeroes[i], !isLocalPlayer);
                        if (icon != null)
                        {
                            iconTransform = icon.transform;
                            this.icons.Add(icon);

                            slotEmpty = false;

                            Texture2D tex = icon.IconSprite != null ? icon.IconSprite.texture : null;

                            if (tex != null)
                            {
                                // The cell comes from the running counter shared by both squads.
                                // For example, counter 5 gives row 1 and column 1, drawn at pixel
                                // (128, 128) measured from the top.
                                int atlasRow = atlasHeroesIconsCounter / ATLAS_HEROES_SIZE;
                                int atlasColumn = atlasHeroesIconsCounter - ATLAS_HEROES_SIZE * atlasRow;

                                Rect pixelSprite = new Rect(atlasColumn * (ATLAS_HERO_ICON_SIZE), atlasRow * (ATLAS_HERO_ICON_SIZE), ATLAS_HERO_ICON_SIZE, ATLAS_HERO_ICON_SIZE);

                                var pixelUv = icon.IconSprite.textureRect;

                                float texWidth = tex.width;
                                float texHeight = tex.height;
                                // DrawTexture takes its source rect in 0-1 texture coordinates, so
                                // the sprite's pixel rect is divided by the full texture size. For
                                // example, a rect at x 256 and width 256 in a 1024 texture gives x
                                // 0.25 and width 0.25.
                                Rect uv = new Rect(pixelUv.x / texWidth, pixelUv.y / texHeight, pixelUv.width / texWidth, pixelUv.height / texHeight);

                                Graphics.DrawTexture(pixelSprite, tex, uv, 0, 0, 0, 0);

                                // Sprite rects count y from the bottom, while the drawing above
                                // counted from the top, so the row is flipped: row 1 gives (4 - 1
                                // - 1) * 128 = 256. Pixels-per-unit is rescaled by 128 over the
                                // source texture width and enlarged by 1.2; for example, 100 ppu
                                // and a 256-wide texture give 60.
                                Sprite result = Sprite.Create(atlasHeroesIcons,
                                    new Rect(atlasColumn * (ATLAS_HERO_ICON_SIZE), (ATLAS_HEROES_SIZE - atlasRow - 1) * (ATLAS_HERO_ICON_SIZE), ATLAS_HERO_ICON_SIZE, ATLAS_HERO_ICON_SIZE),
                                    new Vector2(0.5f, 0.5f),
                                    icon.IconSprite.pixelsPerUnit * (ATLAS_HERO_ICON_SIZE / texWidth) * 1.2f);

                                icon.IconSprite = result;
                                atlasHeroesIconsCounter++;
                            }
                        }
                    }
                    // No-hero slots, and hero slots whose icon could not be built, become unlocked
                    // placeholders.
                    if (slotEmpty == true)
                    {
                        iconTransform = HeroesIconsManager.Instance.BuildEmptySlot(false, !isLocalPlayer);
                    }
                }
                else
                {
                    // Locked slots are told which player they belong to, when the placeholder has
                    // a LockedHeroSlot component.
                    iconTransform = HeroesIconsManager.Instance.BuildEmptySlot(true, !isLocalPlayer);
                    LockedHeroSlot lhs = iconTransform.GetComponent<LockedHeroSlot>();
                    if (lhs != null)
                    {
                        lhs.Player = player;
                    }
                }
                if (iconTransform != null)
                {
                    this.iconsAll.Add(iconTransform);
                }
            }

            GL.PopMatrix();
            
            // The draws stay on the GPU until the second squad has built; only then is the render
            // texture, still the active target, read into the atlas texture at once, so both
            // squads' portraits are copied together. Before that, the atlas sprites show whatever
            // the atlas holds.
            if ((++atlasHeroesSquadsCounter) > 1)
            {
                //BUFFER COPY OF atlasHeroesIconsRT TO atlasHeroesIcons
                atlasHeroesIcons.ReadPixels(new Rect(0, 0, atlasHeroesIconsRT.width, atlasHeroesIconsRT.height), 0, 0);
                atlasHeroesIcons.Apply(false, false);

                //DESTROY atlasHeroesIconsRT
                if (atlasHeroesIconsRT != null)
                {
                    // The active target is cleared before the render texture is released and
                    // destroyed, so the texture is no longer bound when it goes.
                    RenderTexture.active = null;
                    atlasHeroesIconsRT.Release();
                    DestroyImmediate(atlasHeroesIconsRT, false);
                    atlasHeroesIconsRT = null;
                }
            }
            // Restored after the branch so it runs whether or not the copy happened.
            RenderTexture.active = curActiveRT;

            // Slot i of iconsAll goes into iconsSlots[i], so iconsSlots needs at least four
            // entries.
            for (int i = 0; i < iconsAll.Count; i++)
            {
                Transform iconTransform = iconsAll[i];

                HeroIcon hi = iconTransform.gameObject.GetComponent<HeroIcon>();

                Transform slot = iconsSlots[i];
                // Setting parent without keeping world position makes the icon take the slot's
                // local layout, and the scale is reset to 1 for the same reason.
                iconTransform.SetParent(slot, false);
                iconTransform.SetAsLastSibling();
                iconTransform.localScale = Vector3.one;

                if (hi != null)
                {
                    hi.LinkWithSquadUI(this);
                    this.DropTextToAllTextsRoot(hi.LevelText);
                }
            }

            // player is used here without a null check, so a battle start with a missing player
            // stops the build at this point.
            rank.SetPlayer(player.Info, false);

            // Bot names, and enemy names in online events, are passed through the localizer; all
            // other names are shown as they are.
            if (player is PlayerBot || (Session.Instance is GameOnlineEvent && isLocalPlayer == false))
            {
                Localization.Localizer.LocalizeAndShow(playerName, player.Info.Name);
            }
            else
            {
                playerName.text = player.Info.Name;
            }
            InitializeEffectsIcons();

            this.DropTextToAllTextsRoot(lifeBar.LifeBar.LifesText);
        }

        /// <summary>
        /// Moves a text under allBattleTextsRoot while keeping its screen position and its original
        /// local scale. SetParent keeps world values by default and so alters the local scale,
        /// which is then set back.
        /// </summary>
        private void DropTextToAllTextsRoot(Text text)
        {
            var trans = text.rectTransform;
            var pos = trans.position;
            var ls = trans.localScale;
            trans.SetParent(allBattleTextsRoot);
            trans.localScale = ls;
            trans.position = pos;
        }

        /// <summary>
        /// Destroys every slot object, placeholders included, then empties both lists; the effect
        /// icons are removed by DestroyIcons.
        /// </summary>
        private void DestroyVisual()
        {
            foreach (Transform target in iconsAll)
            {
                Destroy(target.gameObject);
            }
            icons.Clear();
            iconsAll.Clear();

            DestroyIcons();
        }

        /// <summary>
        /// Opens the hero info window for a clicked own hero. Enemy icons only open it while the
        /// last state is PvP loading, and even then only when the hero's owner is the local
        /// PlayerProgress.
        /// </summary>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            for (int i = 0; i < iconsSlots.Length; i++)
            {
                // Only each slot's first child is hit-tested; the HeroIcon is then searched within
                // that child's hierarchy.
                RectTransform iconRect = (RectTransform)iconsSlots[i].GetChild(0);

                if (RectTransformUtility.RectangleContainsScreenPoint(iconRect, eventData.position, Camera.main))
                {
                    HeroIcon icon = iconRect.GetComponentInChildren<HeroIcon>();

                    if (icon != null)
                    {
                        if (icon.IsSelfEnemy == false || StateManager.LastState == StateManager.State.LoadingPvP)
                        {
                            if (icon.SelfHero != null && icon.SelfHero.Info != null && icon.SelfHero.Info.Settings != null && icon.SelfHero.Owner.Info == Local.PlayerProgress.Instance)
                            {
                                HeroInfoWindow heroInfoWindow = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                                if (heroInfoWindow == null)
                                {
                                    Debug.LogWarning("CollectionSlotButton.OnPointerClick() failed : Instantiate(heroInfoWindowPrefab) returned null");
                                    return;
                                }

                                heroInfoWindow.BuildLocked(icon.SelfHero.Info, icon.IsSelfEnemy);
                            }
                        }
                    }
                }
            }
        }

        private void SubscriveToModifier(Modifier modifier, HeroesIconsManager.IconEffectVisualType negativeType, HeroesIconsManager.IconEffectVisualType positiveType)
        {
            modifier.OnChange += Modifier_OnChange;
            // Stores the starting positive and negative values so later OnChange calls can be
            // compared with them. Dictionary.Add throws if the same modifier is added twice, so
            // InitializeEffectsIcons clears allModifiers before subscribing.
            allModifiers.Add(modifier, new ModifierInfo() { lastPositive = modifier.Positive, lastNegative = modifier.Negative, negativeType = negativeType, positiveType = positiveType });
            if (modifier.Positive > 0)
            {
                UpdateEffectIcon(positiveType, NewState.Show);
            }
            if (modifier.Negative > 0)
            {
                UpdateEffectIcon(negativeType, NewState.Show);
            }
        }

        /// <summary>
        /// Resets the effect-icon state and subscribes to everything that can change it: the
        /// player's effect add, cancel and remove events, player and hero modifiers, block changes
        /// of instant abilities, ability activation on both sides, turn start and combinations.
        /// CheckEffects then applies the initial state.
        /// </summary>
        private void InitializeEffectsIcons()
        {
            effectsIcons.Clear();
            updateForIcons.Clear();
            allModifiers.Clear();
            updateIconsCoroutine = null;
            lockUpdate = false;
            abilitiesUsed = false;
            // The effect events come from this squad's own side, local or enemy, chosen by
            // isLocalPlayer.
            Player player = Session.Instance.GetPlayer(isLocalPlayer ? Session.PlayerType.Local : Session.PlayerType.Enemy);
            player.OnNegativeEffectAdd += Player_EffectAdd;
            player.OnNegativeEffectCancel += Player_EffectRemove;
            player.OnNegativeEffectRemove += Player_EffectRemove;
            player.OnPositiveEffectAdd += Player_EffectAdd;
            player.OnPositiveEffectCancel += Player_EffectRemove;
            player.OnPositiveEffectRemove += Player_EffectRemove;
            SubscriveToModifier(player.ModifierAttack, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
            SubscriveToModifier(player.ModifierAttackPersent, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
            SubscriveToModifier(player.ModifierDefence, HeroesIconsManager.IconEffectVisualType.DefenceNegative, HeroesIconsManager.IconEffectVisualType.DefencePositive);
            SubscriveToModifier(player.ModifierDefencePersent, HeroesIconsManager.IconEffectVisualType.DefenceNegative, HeroesIconsManager.IconEffectVisualType.DefencePositive);
            GameOnlineEvent gameOnlineEvent = Session.Instance as GameOnlineEvent;
            HeroClass vulnerableClasses = HeroClass.None;
            // Vulnerable classes come from the online event and apply only to the local squad;
            // otherwise the flags stay None and no vulnerability icon is shown.
            if (gameOnlineEvent != null && gameOnlineEvent.EventInfo != null && isLocalPlayer)
            {
                vulnerableClasses = gameOnlineEvent.EventInfo.VulnerableClasses;
            }
            // Each hero shows at most one vulnerability icon, the first match in the order
            // Berserk, Ranger, Thief, Warrior, Wizard. For example, vulnerable flags Ranger |
            // Wizard with a Wizard hero give the Wizard icon.
            foreach (Hero hero in player.Squad)
            {
                if ((vulnerableClasses & HeroClass.Berserk & hero.Class) != HeroClass.None)
                {
                    UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.BerserkVulnerable, NewState.Show);
                }
                else if ((vulnerableClasses & HeroClass.Ranger & hero.Class) != HeroClass.None)
                {
                    UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.RangerVulnerable, NewState.Show);
                }
                else if ((vulnerableClasses & HeroClass.Thief & hero.Class) != HeroClass.None)
                {
                    UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.ThiefVulnerable, NewState.Show);
                }
                else if ((vulnerableClasses & HeroClass.Warrior & hero.Class) != HeroClass.None)
                {
                    UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.WarriorVulnerable, NewState.Show);
                }
                else if ((vulnerableClasses & HeroClass.Wizard & hero.Class) != HeroClass.None)
                {
                    UpdateEffectIcon(HeroesIconsManager.IconEffectVisualType.WizardVulnerable, NewState.Show);
                }

                // Ability damage and the four mana modifiers feed the same shared Damage and Mana
                // icon types as the player modifiers above.
                SubscriveToModifier(hero.ModifierAbilityDamage, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
                SubscriveToModifier(hero.ModifierAbilityDamagePersent, HeroesIconsManager.IconEffectVisualType.DamageNegative, HeroesIconsManager.IconEffectVisualType.DamagePositive);
                SubscriveToModifier(hero.ModifierManaGetting, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingPersent, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingForRunes, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                SubscriveToModifier(hero.ModifierManaGettingForRunesPersent, HeroesIconsManager.IconEffectVisualType.ManaNegative, HeroesIconsManager.IconEffectVisualType.ManaPositive);
                // Only instant-on-activate abilities raise block changes; other mechanics have
                // nothing to subscribe to here.
                if (hero.AbilityActive.Mechanics is OnActivateInstantAbilityMechanics)
                {
                    (hero.AbilityActive.Mechanics as OnActivateInstantAbilityMechanics).OnBlockChange += HeroesSquadUI_OnBlockChange;
                }
            }
            // Each squad subscribes to the activations of both the local player and the enemy, not
            // only its own side.
            Session.Instance.Player.BeforeActivateAbility += Player_OnActiveAbility;
            Session.Instance.Enemy.BeforeActivateAbility += Player_OnActiveAbility;
            Session.Instance.OnTurnStart += Instance_OnTurnStart;
            Actions.OnCombination += Actions_OnCombination;
            // Run last, once every subscription and initial show request is in place.
            CheckEffects();
        }
    }
}
