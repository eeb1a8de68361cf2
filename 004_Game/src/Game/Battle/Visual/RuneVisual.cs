/*
 * Drives the on-screen side of one match-3 rune: it binds to a Rune model, registers itself in
 * RuneVisualMultiton under that model, and plays select, move, stay, convert and destroy effects
 * through child Animators. Each animation request sets an integer parameter and restarts a shared
 * "null" state. Instances are pooled: TakeFromPool resets scales and defers initialization by a
 * frame, while ReturnToPool stops coroutines, silences effects, delivers pending mana to hero
 * icons and hands the object back. Destroy and convert timings come from RuneAnimationSettings,
 * scaled by the destroyer kind and the distance from the blast centre. Mana held in Mana and
 * ManaReceiver reaches hero icons either when a flying icon lands or when the rune is torn down,
 * and the static RunesFly counts runes that currently hold a receiver list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Battle.Visual;
using Match3.Common;
using Match3.Runes;
using UnityEngine;

namespace Game.Battle.Visual
{
    public class RuneVisual : MonoBehaviour
    {
        /// <summary>
        /// Name of the animator state that every animation request replays from the start; which
        /// animation actually plays is chosen by the integer parameter named by ANIM_TYPE_PARAM,
        /// set just before the replay.
        /// </summary>
        protected const string NULL_ANIM = "null";
        protected const string ANIM_TYPE_PARAM = "anim";

        [SerializeField]
        protected HeroClass @class;
        /// <summary>
        /// HeroClass and Class both expose the serialized class, which ApplyHeroClass can overwrite
        /// at runtime.
        /// </summary>
        public HeroClass HeroClass
        {
            get { return @class; }
        }

        protected Rune rune;

        [SerializeField]
        protected Transform runeRoot;
        [SerializeField]
        protected Transform runeIcon;
        [SerializeField]
        protected Transform runeBody;
        [SerializeField]
        protected Transform runeNull;

        /// <summary>
        /// Cell coordinates copied from the model in SetRune; FlyIconToPoint later overwrites them
        /// with the cell under the icon's start position and uses x to pick the side of the flight
        /// arc.
        /// </summary>
        protected int x;
        protected int y;

        /// <summary>
        /// Cached child components, rebuilt by RefreshAnimatorsAndParticlesList; callers refresh
        /// before bulk animation because SetParentRune can hang another rune's hierarchy under
        /// runeRoot.
        /// </summary>
        protected List<Animator> allAnimators = new List<Animator>();
        protected List<ParticleSystem> allParticles = new List<ParticleSystem>();

        /// <summary>
        /// -1 marks a hash not yet computed; Awake fills both for each instance.
        /// </summary>
        protected int hashAnimNull = -1;
        protected int hashAnimParam = -1;

        /// <summary>
        /// True until the first DelayInitialize pass, which only disables animators; every later
        /// pass runs the full Initialize.
        /// </summary>
        protected bool firstInit = true;

        /// <summary>
        /// runeNull's local position captured in Awake and restored by every TakeFromPool, so a
        /// reused instance starts from the prefab layout.
        /// </summary>
        protected Vector3 iconNullPosition = Vector3.zero;

        /// <summary>
        /// Written by PlayAnimationOfTypeForAllAnimators; StayAnimationWithDelay keeps the idle
        /// loop running only while this is Idle or Stay.
        /// </summary>
        protected RuneAnimationType lastAnimationType;

        protected RuneAnimationSettings.SettingsIdle idleSettings;

        protected FieldCellSelectionVisual cellSelection;

        /// <summary>
        /// Makes PlayDestroy one-shot; only ReturnToPool clears it.
        /// </summary>
        protected bool alreadyDestroyed;

        /// <summary>
        /// Non-null once this rune sits inside another rune's runeRoot, which routes its
        /// destruction to PlayDestroyInParentInternal.
        /// </summary>
        private RuneVisual parentRune;

        /// <summary>
        /// World Y of cell (0,0), read lazily by SetRune where 0 means not yet read; stay
        /// animations play only below this height plus 0.25.
        /// </summary>
        protected float higherCellPositionY;

        protected RunesPool pool;

        public Player ActivePlayer { get; set; }

        public bool IsConvertedFromAnotherRune { get; private set; }

        public List<Hero> ManaReceiver { get; private set; }

        /// <summary>
        /// Incremented when a rune first gets a receiver list and decremented when
        /// SendManaToReceivers drops that list.
        /// </summary>
        public static int RunesFly { get; internal set; }

        /// <summary>
        /// Hides Component.transform with a cached lookup; selfTransform is only filled here, so
        /// methods that use selfTransform directly depend on this getter having been read first, as
        /// TakeFromPool does.
        /// </summary>
        public Transform transform
        {
            get
            {
                if (selfTransform == null)
                {
                    selfTransform = base.transform;
                }
                return selfTransform;
            }
        }

        private Transform selfTransform;

        /// <summary>
        /// Accepts only a hero whose class equals the model rune's class and returns false
        /// otherwise, including for null. The first accepted hero creates the list and bumps
        /// RunesFly. A hero already in the list is not added again, but the call still returns
        /// true.
        /// </summary>
        public bool SetManaReceiver(Hero manaReceiver)
        {
            if (manaReceiver != null && manaReceiver.Class == rune.Class)
            {
                if (ManaReceiver == null)
                {
                    ManaReceiver = new List<Hero>();
                    ++RunesFly;
                }
                if (!ManaReceiver.Contains(manaReceiver))
                {
                    ManaReceiver.Add(manaReceiver);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mana per hero, paid out by SendManaToReceivers; entries with a negative value or a null
        /// hero are skipped there.
        /// </summary>
        public Dictionary<Hero, int> Mana { get; set; }

        public HeroClass Class
        {
            get { return @class; }
        }

        public virtual float GetEmergenceDuration()
        {
            return 0;
        }

        /// <summary>
        /// Pre-destroy wait before this rune's destroy starts. At distance 0 the result is 0,
        /// because the start delay is only added for distance above 0. At distance 2 on an
        /// unconverted rune hit by a mixture that is both bomb and line, it is
        /// StartDelayBeforeAllDestroy + ActivationAfterShowInDelay + 2 * DelayForDistance.
        /// Converted runes use the convertation variant of the start delay instead.
        /// </summary>
        public float GetPreDestroyDuration(object destroyer, int distanceFromCenter)
        {
            float ret = 0f;
            RuneAnimationSettings.SettingsPreDestroyRune.Delay delaySettings = RuneAnimationSettings.GetPreDestroyDelaySettingsByDestroyer(destroyer);
            if (distanceFromCenter > 0)
            {
                ret += IsConvertedFromAnotherRune ? delaySettings.StartDelayBeforeAllDestroyIfConvertation : delaySettings.StartDelayBeforeAllDestroy;
                RuneMixtureVisual mixtureDestroyer = destroyer as RuneMixtureVisual;
                if (mixtureDestroyer != null && mixtureDestroyer.IsBonusWithBomb && mixtureDestroyer.IsBonusWithLine)
                {
                    ret += RuneAnimationSettings.Instance.MixtureRuneSettings.ActivationAfterShowInDelay;
                }
            }
            ret += delaySettings.DelayForDistance * distanceFromCenter;

            return ret;
        }

        /// <summary>
        /// The base version ignores distance and returns the configured duration for the destroyer
        /// kind; subclasses may override it.
        /// </summary>
        public virtual float GetDestroyDuration(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy destroySettings =
                RuneAnimationSettings.GetBaseDestroySettingsByDestroyer(destroyer);

            return destroySettings.Duration;
        }

        public virtual float GetDestroyDurationVisual(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy destroySettings =
                RuneAnimationSettings.GetBaseDestroySettingsByDestroyer(destroyer);

            return destroySettings.DurationForDestroyVisual;
        }

        /// <summary>
        /// Unlike the visual variant below, this one does not special-case a null destroyer.
        /// </summary>
        public float GetTotalDestroyDuration(object destroyer, int distanceFromCenter)
        {
            return GetPreDestroyDuration(destroyer, distanceFromCenter) + GetDestroyDuration(destroyer, distanceFromCenter);
        }

        /// <summary>
        /// Returns 0 for a null destroyer without looking up any settings; otherwise it adds the
        /// pre-destroy delay to the visual destroy duration.
        /// </summary>
        public float GetTotalDestroyDurationVisual(object destroyer, int distanceFromCenter)
        {
            return destroyer == null ?
                    0 :
                    GetPreDestroyDuration(destroyer, distanceFromCenter) + GetDestroyDurationVisual(destroyer, distanceFromCenter);
        }

        /// <summary>
        /// Distance is not used; only the destroyer kind selects the value.
        /// </summary>
        public float GetDelayBeforeIconFlyOnDestroy(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy destroySettings =
                RuneAnimationSettings.GetBaseDestroySettingsByDestroyer(destroyer);

            return destroySettings.DelayBeforeFlyIcon;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the start delay applies to a super-purge
        /// mixture or to any super rune. For example, a super destroyer at distance 3 gives
        /// ConvertationStartDelay + 3 * ConvertationDelayForDistance + ShowInDelay, while a plain
        /// destroyer at distance 0 gives only ShowInDelay.
        /// </summary>
        public float GetConvertInDelay(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;
            float convertStartDelay = 0;
            if (destroyer is RuneMixtureVisual && (destroyer as RuneMixtureVisual).IsSuperPurge ||
                destroyer is RuneSuperVisual)
            {
                convertStartDelay = settings.ConvertationStartDelay;
            }

            return convertStartDelay
                + settings.ConvertationDelayForDistance * distanceFromCenter
                + settings.ShowInDelay;
        }

        /// <summary>
        /// Same formula as GetConvertInDelay, but it ends with ShowOutDelay.
        /// </summary>
        public float GetConvertOutDelay(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;
            float convertStartDelay = 0;
            if (destroyer is RuneMixtureVisual && (destroyer as RuneMixtureVisual).IsSuperPurge ||
                destroyer is RuneSuperVisual)
            {
                convertStartDelay = settings.ConvertationStartDelay;
            }

            return convertStartDelay
            + settings.ConvertationDelayForDistance * distanceFromCenter
            + settings.ShowOutDelay;
        }

        public Rune GetRune()
        {
            return rune;
        }

        /// <summary>
        /// Keeps one visual per model. The previous model's registration is dropped first. If
        /// another visual is already registered for the new model, it is unregistered and returned
        /// to the pool before this one registers. The rune and its Cell must be non-null, and
        /// FieldVisual.Instance must exist on the first call.
        /// </summary>
        public virtual void SetRune(Rune rune)
        {
            if (this.rune != null) {
                RuneVisualMultiton.Remove(this.rune);
            }

            x = rune.Cell.X;
            y = rune.Cell.Y;

            if (higherCellPositionY == 0)
            {
                higherCellPositionY = FieldVisual.Instance.GetCellPosition(0, 0).y;
            }

            this.rune = rune;

            RuneVisualMultiton multiton = RuneVisualMultiton.GetInstance(rune);
            if (multiton != null) {
                RuneVisual oldRune = multiton.Rune;

                if (oldRune != null) {
                    RuneVisualMultiton.Remove(rune);
                    oldRune.ReturnToPool();
                }
            }

            RuneVisualMultiton.Add(rune, new RuneVisualMultiton(this));
        }

        /// <summary>
        /// Caches both animator hashes and the prefab position of runeNull before any pooling reset
        /// needs them.
        /// </summary>
        protected virtual void Awake()
        {
            if (hashAnimNull == -1)
            {
                hashAnimNull = Animator.StringToHash(NULL_ANIM);
            }

            if (hashAnimParam == -1)
            {
                hashAnimParam = Animator.StringToHash(ANIM_TYPE_PARAM);
            }

            if (runeNull != null)
            {
                iconNullPosition = runeNull.localPosition;
            }
        }

        /// <summary>
        /// Resets body scale and builds the component lists once the object first becomes active.
        /// </summary>
        void Start()
        {
            if (runeBody != null)
            {
                runeBody.localScale = Vector3.one;
            }
            RefreshAnimatorsAndParticlesList();
        }

        /// <summary>
        /// Rebuilds the lists, stops particles and turns off their looping, then disables animators
        /// one frame later through Coroutiner instead of this component's StartCoroutine.
        /// </summary>
        protected virtual void Initialize()
        {
            RefreshAnimatorsAndParticlesList();

            StopAllParticles();

            Coroutiner.StartCoroutine(DisableAnimators());
        }

        /// <summary>
        /// The stored pool is required by ReturnToPool. The scale resets undo the zero scale
        /// ReturnToPool applied, and initialization is deferred one frame through DelayInitialize.
        /// </summary>
        public virtual void TakeFromPool(RunesPool pool)
        {
            this.pool = pool;

            if (RuneAnimationSettings.Instance != null) {
                idleSettings = RuneAnimationSettings.Instance.Idle;
            }

            if (runeNull != null)
            {
                runeNull.localPosition = iconNullPosition;
            }

            if (runeRoot != null) {
                runeRoot.localScale = Vector3.one;
            }
            if (runeIcon != null) {
                runeIcon.localScale = Vector3.one;
            }
            if (runeBody != null) {
                runeBody.localScale = Vector3.one;
            }

            transform.localScale = Vector3.one;

            Coroutiner.StartCoroutine(DelayInitialize());
        }

        /// <summary>
        /// The first pass disables only animators found on active children, since the lookup omits
        /// inactive ones; later passes go through Initialize, whose lists include inactive
        /// children.
        /// </summary>
        IEnumerator DelayInitialize()
        {
            yield return null;

            if (firstInit) {
                Animator[] all = GetComponentsInChildren<Animator>();
                foreach (Animator anim in all) {
                    anim.enabled = false;
                }
            } else {
                Initialize();
            }

            firstInit = false;
        }

        /// <summary>
        /// Skips entries that are null because their object was destroyed after the list was built.
        /// </summary>
        protected IEnumerator DisableAnimators()
        {
            yield return null;

            foreach (Animator anim in allAnimators) {
                if (anim != null) {
                    anim.enabled = false;
                }
            }
        }

        /// <summary>
        /// StopAllCoroutines runs first so a pending destroy, convert or fly coroutine cannot call
        /// ReturnToPool a second time. OnDestroy then pays out mana and unregisters the model. The
        /// zero scale, far position and detach from any parent rune hide the object, and the flags
        /// reset so the next user can destroy it again. The pool must have been set by
        /// TakeFromPool.
        /// </summary>
        public virtual void ReturnToPool()
        {
            StopAllCoroutines();

            OnDestroy();

            // The implicit Vector2-to-Vector3 conversion also sets z to 0.
            transform.localScale = Vector2.zero; // в X и Y нулевой скейл
            transform.position = new Vector3(-100500f, 0);
            alreadyDestroyed = false;
            IsConvertedFromAnotherRune = false;
            parentRune = null;
            transform.parent = null;

            RefreshAnimatorsAndParticlesList();

            foreach (Animator anim in allAnimators) {
                anim.enabled = false; // выключение анимаций, чтобы в выключенных объектах в пуле они не запускались
            }

            foreach (ParticleSystem particles in allParticles) {
                particles.Stop();
                particles.Clear(true);
            }

            SendManaToReceivers();
            ManaReceiver = null;
            Mana = null;

            pool.ReturnToPool(this);
        }

        /// <summary>
        /// The selection is shown by PlayDestroyInternalBySuper after the super-purge cell delay.
        /// </summary>
        public void SetCellSelection(FieldCellSelectionVisual cellSelection)
        {
            this.cellSelection = cellSelection;
        }

        /// <summary>
        /// Scales up and moves the rune to z -15, separating it in depth from unselected runes
        /// until PlayUnSelect puts it back at z 0.
        /// </summary>
        public virtual void PlaySelect()
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.Select);
            Vector3 pos = selfTransform.localPosition;
            pos.z = -15;
            selfTransform.localPosition = pos;

            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Select);
        }

        /// <summary>
        /// If either rune is a super rune, only the super one acts: it plays its merge, aiming at
        /// itself when it is the second rune and at the other rune otherwise. A plain second rune
        /// just moves. A plain first rune travels at z -1, gets z reset to 0 when the move ends,
        /// and switches to Idle.
        /// </summary>
        public virtual void PlayMove(bool isSecondRune, Vector3 targetPosition, RuneVisual anotherRune)
        {
            bool isSuper = this is RuneSuperVisual;
            bool isMergeToSuper = anotherRune is RuneSuperVisual || isSuper;

            if (isMergeToSuper) {
                if (isSuper) {
                    (this as RuneSuperVisual).PlayMerge(anotherRune, isSecondRune ? this : anotherRune);
                }
            } else if (isSecondRune) {
                RuneAnimation.PositionScale(transform, targetPosition, RuneAnimationSettings.Instance.Move);
            } else {
                transform.Translate(0, 0, -1);
                targetPosition.z = -1;
                RuneAnimation.PositionScale(transform, targetPosition, RuneAnimationSettings.Instance.Move, true, delegate(Transform t) {
                    Vector3 pos = t.localPosition;
                    pos.z = 0;
                    t.localPosition = pos;
                });
                RefreshAnimatorsAndParticlesList();
                PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Idle);
            }
        }

        public virtual void PlayUnSelect()
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.UnSelect);
            Vector3 pos = selfTransform.localPosition;
            pos.z = 0;
            selfTransform.localPosition = pos;
            RefreshAnimatorsAndParticlesList();

            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Idle);
        }

        /// <summary>
        /// Sets the position at once and scales in, with the extra delay added to the configured
        /// one.
        /// </summary>
        public virtual void PlayEmergence(Vector3 position, float delay = 0f)
        {
            RuneAnimationSettings.SettingsVector3 settings = RuneAnimationSettings.Instance.Emergence;

            selfTransform.localPosition = position;
            RuneAnimation.Scale(selfTransform, settings, additionalDelay: delay);
        }

        public virtual void PlayHide()
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.DestroyOfRune);
        }

        /// <summary>
        /// Waits a random time between the begin delay (StartBeginDelay on the first call) and
        /// EndDelay. StayAnimationWithDelay calls PlayStay again, so the loop keeps itself going
        /// until another animation type replaces Idle or Stay.
        /// </summary>
        public virtual void PlayStay(bool isStart = false)
        {
            StartCoroutine(StayAnimationWithDelay(UnityEngine.Random.Range(isStart ? idleSettings.StartBeginDelay : idleSettings.BeginDelay,
                idleSettings.EndDelay)));
        }

        /// <summary>
        /// Clones runeNull into the world one z step forward, copying its world scale and rotation,
        /// and plays Destroy on the clone. The clone's particle materials are duplicated. A hero of
        /// this rune's class triggers the squad UI energy effect. The clone then flies to the hero
        /// carrying that hero's Mana entry or 0, and with no hero it fades out in place. Both paths
        /// end by returning this rune to the pool.
        /// </summary>
        public virtual void PlayFakeIconFlyToHero(Hero hero)
        {
            Transform fake = UnityEngine.Object.Instantiate(runeNull);

            Vector3 pos = runeNull.position;
            pos.z--;
            fake.position = pos;
            fake.localScale = runeNull.lossyScale;
            fake.rotation = runeNull.rotation;

            Animator[] anims = fake.GetComponentsInChildren<Animator>();
            foreach (Animator anim in anims) {
                PlayAnimationOfType(anim, RuneAnimationType.Destroy);
            }

            ParticleSystemMaterialAutoCleaner[] psMatClean = fake.GetComponentsInChildren<ParticleSystemMaterialAutoCleaner>();
            foreach (ParticleSystemMaterialAutoCleaner cleaner in psMatClean) {
                cleaner.DuplicateMaterial();
            }

            if (hero != null && hero.Class == @class)
            {
                HeroesSquadUI.EnergyIconFlyToHero(hero);
            }

            PlayFlyIconToPoint(fake, 0f, hero, hero != null && Mana != null && Mana.ContainsKey(hero) ? Mana[hero] : 0);
        }

        /// <summary>
        /// The clone of runeRoot goes under a fresh container that owns the pulse coroutine through
        /// CoroutineHost. Because of this, stopping or pooling this rune does not cut the pulse
        /// short, and the coroutine destroys the container and clone when it ends.
        /// </summary>
        public virtual void PlayFakeRunePulse()
        {
            Transform fake = UnityEngine.Object.Instantiate(runeRoot);

            Vector3 pos = runeRoot.position;
            pos.z--;
            fake.position = pos;
            fake.localScale = runeRoot.lossyScale;
            fake.rotation = runeRoot.rotation;

            GameObject fakeRuneContainer = new GameObject("fakeRuneContainer");
            fakeRuneContainer.transform.position = pos;
            fakeRuneContainer.transform.localScale = Vector3.one;
            fakeRuneContainer.transform.rotation = Quaternion.identity;

            fake.SetParent(fakeRuneContainer.transform, true);

            CoroutineHost container = fakeRuneContainer.gameObject.AddComponent<CoroutineHost>();
            container.StartCoroutine(RuneNoFlyPulse(fakeRuneContainer.transform));
        }

        /// <summary>
        /// Each part plays its own named state from time 0, and only when that part exists, has an
        /// Animator and has the state on layer 0; anything missing is skipped.
        /// </summary>
        public virtual void PlayAllocateAnimation()
        {
            Animator runeAnimator = null;
            int hashAnimAllocate = -1;

            hashAnimAllocate = Animator.StringToHash("boxAllocate");
            if (runeRoot != null) {
                Animator animator = runeRoot.GetComponent<Animator>();
                runeAnimator = animator;
                if (animator != null && runeAnimator.HasState(0, hashAnimAllocate))
                {
                    runeAnimator.Play(hashAnimAllocate, 0, 0);
                }
            }

            hashAnimAllocate = Animator.StringToHash("baseIconAllocate");
            if(runeIcon != null)
            {
                Animator animator = runeIcon.GetComponent<Animator>();
                runeAnimator = animator;
                if (animator != null && runeAnimator.HasState(0, hashAnimAllocate))
                {
                    runeAnimator.Play(hashAnimAllocate, 0, 0);
                }
            }

            hashAnimAllocate = Animator.StringToHash("baseRuneAllocate");
            if (runeBody != null)
            {
                Animator animator = runeBody.GetComponent<Animator>();
                runeAnimator = animator;
                if (animator != null && runeAnimator.HasState(0, hashAnimAllocate))
                {
                    runeAnimator.Play(hashAnimAllocate, 0, 0);
                }
            }
        }

        /// <summary>
        /// A second call is ignored until ReturnToPool clears the flag.
        /// </summary>
        public void PlayDestroy(object destroyer, int distanceFromCenter, float additionalDelay = 0)
        {
            if (alreadyDestroyed) {
                return;
            }

            alreadyDestroyed = true;

            StartCoroutine(DelayedPlayDestroy(destroyer, distanceFromCenter, additionalDelay));
        }

        /// <summary>
        /// Waits out the extra delay frame by frame before routing. With no parent rune, a super
        /// destroyer is taken directly or from a mixture's RuneSuper. Every rune except the super
        /// itself then goes through the super path, and a double super-purge mixture is passed on
        /// as the destroyer so its double timing applies. All other cases take the plain destroy.
        /// </summary>
        IEnumerator DelayedPlayDestroy(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            while (additionalDelay > 0f) {
                additionalDelay -= Time.deltaTime;
                yield return null;
            }

            if (parentRune == null) {
                RuneMixtureVisual destroyerMixture = destroyer as RuneMixtureVisual;

                RuneSuperVisual destroyerSuper = destroyer as RuneSuperVisual;
                if (destroyerSuper == null && destroyerMixture != null && destroyerMixture.RuneSuper != null) {
                    destroyerSuper = destroyerMixture.RuneSuper;
                }

                if (destroyerSuper != null && this != destroyerSuper) {
                    if (destroyerMixture != null && destroyerMixture.IsSuperPurgeWithSuperPurge) {
                        StartCoroutine(PlayDestroyInternalBySuper(destroyerMixture, distanceFromCenter));
                    } else {
                        StartCoroutine(PlayDestroyInternalBySuper(destroyerSuper, distanceFromCenter));
                    }
                } else {
                    PlayDestroyInternal(destroyer, distanceFromCenter);
                }
            } else {
                PlayDestroyInParentInternal(destroyer, distanceFromCenter);
            }
        }

        /// <summary>
        /// Switches GetPreDestroyDuration to the convertation start delay; ReturnToPool clears it.
        /// </summary>
        public void MarkAsConvertedFromAnotherRune()
        {
            IsConvertedFromAnotherRune = true;
        }

        public void PlayConvertIn(object destroyer, int distanceFromCenter, float additionalDelay = 0f)
        {
            PlayConvertInInternal(destroyer, distanceFromCenter, additionalDelay);
        }

        protected virtual void PlayConvertInInternal(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            StartCoroutine(ConvertInAnimation(destroyer, distanceFromCenter, additionalDelay));
        }

        /// <summary>
        /// The rune stays at zero scale for the whole wait. After the wait, ConvertIn is started
        /// while the scale is still zero, and the scale returns to one only on the following frame.
        /// </summary>
        IEnumerator ConvertInAnimation(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            transform.localScale = Vector3.zero;

            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;

            float delay = GetConvertInDelay(destroyer, distanceFromCenter) + additionalDelay;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            HideRuneWithScaleAndShowInNextFrame();
            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.ConvertIn);
        }

        public void PlayConvertOut(object destroyer, int distanceFromCenter, float additionalDelay = 0f)
        {
            PlayConvertOutInternal(destroyer, distanceFromCenter, additionalDelay);
        }

        /// <summary>
        /// Unity's overloaded equality makes this false for a destroyed object, so no coroutine is
        /// started on it.
        /// </summary>
        protected virtual void PlayConvertOutInternal(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            if (this != null)
            {
                StartCoroutine(ConvertOutAnimation(destroyer, distanceFromCenter, additionalDelay));
            }
        }

        /// <summary>
        /// After the computed delay it plays ConvertOut, holds for ShowOutDuration, then returns
        /// the rune to the pool.
        /// </summary>
        IEnumerator ConvertOutAnimation(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;

            float delay = GetConvertOutDelay(destroyer, distanceFromCenter) + additionalDelay;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.ConvertOut);

            delay = settings.ShowOutDuration;
            while (delay > 0f)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            ReturnToPool();
        }

        /// <summary>
        /// Shrinks with the DestroyOfRune settings, passing the total visual destroy duration, and
        /// returns the rune to the pool in the completion callback.
        /// </summary>
        protected virtual void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.DestroyOfRune,
                delegate(Transform rune) {
                    ReturnToPool();
                }, GetTotalDestroyDurationVisual(destroyer, distanceFromCenter));
        }

        /// <summary>
        /// The destroy starts at once, and the cell selection appears separately after
        /// GetCellSelectionDelay. For a double super purge the distance fed to the destroy timing
        /// is multiplied by 7. For example, distance 2 becomes (int)(0 + 7 * 2) = 14, so the
        /// pre-destroy part grows by 14 * DelayForDistance.
        /// </summary>
        IEnumerator PlayDestroyInternalBySuper(RuneVisual destroyer, int distanceFromCenter)
        {
            RuneMixtureVisual mixture = destroyer as RuneMixtureVisual;
            bool isDoubleSuper = mixture != null && mixture.IsSuperPurgeWithSuperPurge;

            float delay = RuneSuperVisual.GetCellSelectionDelay(distanceFromCenter, isDoubleSuper, destroyer, this);
            int distanceForDestroy = distanceFromCenter;
            if (isDoubleSuper) {
                float startDelay = 0f;
                float ratioDelay = 7f;
                distanceForDestroy = (int) (startDelay + ratioDelay * distanceFromCenter);
            }

            PlayDestroyInternal(destroyer, distanceForDestroy);

            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (cellSelection != null)
            {
                cellSelection.Show(0f);
            }
        }

        IEnumerator InvokeWithDelay(float delay, Action method)
        {
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }
            if (method != null) {
                method();
            }
        }

        /// <summary>
        /// Only a super destroyer has an effect on a rune placed in another rune; any other
        /// destroyer leaves it as it is.
        /// </summary>
        protected virtual void PlayDestroyInParentInternal(object destroyer, int distanceFromCenter)
        {
            if (destroyer is RuneSuperVisual) {
                StartCoroutine(DestroyInSuperAnimation(destroyer as RuneSuperVisual, distanceFromCenter));
            }
        }

        /// <summary>
        /// Plays only the centre animation and does not return the rune to the pool.
        /// </summary>
        IEnumerator DestroyInSuperAnimation(RuneSuperVisual destroyer, int distanceFromCenter)
        {
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.DestroyBySuperPurgeInCenter);
            yield return null;
        }

        /// <summary>
        /// Hangs the given rune under this rune's runeRoot; its later destroy takes the parent
        /// path.
        /// </summary>
        public void PlaceRuneInRoot(RuneVisual placedRune)
        {
            if (placedRune != null) {
                placedRune.SetParentRune(this);
            }
        }

        /// <summary>
        /// Local z -0.5 separates the child from the parent's own graphics in depth, while unit
        /// scale and identity rotation make it follow the parent exactly.
        /// </summary>
        protected void SetParentRune(RuneVisual parentRune)
        {
            this.parentRune = parentRune;
            transform.parent = parentRune.runeRoot;
            transform.localPosition = new Vector3(0, 0, -0.5f);
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// The scale comes back on the next frame, so whatever is started in the same frame begins
        /// while the rune is invisible.
        /// </summary>
        protected void HideRuneWithScaleAndShowInNextFrame()
        {
            transform.localScale = Vector3.zero;
            StartCoroutine(ResetScaleInNextFrame());
        }

        IEnumerator ResetScaleInNextFrame()
        {
            yield return null;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Any ActivePlayer that is not PlayerControls, null included, selects the enemy squad.
        /// Heroes are filtered by this visual's class, which ApplyHeroClass sets, while
        /// SetManaReceiver compares against the model's class.
        /// </summary>
        protected List<Hero> ActiveHeroesForSelfRuneClass()
        {
            List<Hero> receivers = new List<Hero>();

            Hero[] heroes = null;
            if (ActivePlayer is PlayerControls) {
                heroes = Session.Instance.Player.Squad;
            } else {
                heroes = Session.Instance.Enemy.Squad;
            }

            if (heroes != null) {
                foreach (Hero hero in heroes) {
                    if (hero.Class == @class) {
                        receivers.Add(hero);
                    }
                }
            }

            return receivers;
        }

        /// <summary>
        /// Returns null when no receiver list exists; otherwise it picks an index from
        /// Match3.Random over the list's count.
        /// </summary>
        protected Hero RandomActiveHeroForSelfRuneClass()
        {
            return ManaReceiver == null ? null : ManaReceiver[Match3.Random.Range(0, ManaReceiver.Count)];
        }

        /// <summary>
        /// Replacers on inactive children are included. The stored class changes only after all
        /// replacements are applied.
        /// </summary>
        public virtual void ApplyHeroClass(HeroClass heroClass)
        {
            RunesSpritesReplacer[] spritesReplacer = gameObject.GetComponentsInChildren<RunesSpritesReplacer>(true);
            foreach (RunesSpritesReplacer replacer in spritesReplacer)
            {
                replacer.ApplyReplace(heroClass);
            }

            RunesParticleMaterialReplacer[] particleMaterialReplacer = gameObject.GetComponentsInChildren<RunesParticleMaterialReplacer>(true);
            foreach (RunesParticleMaterialReplacer replacer in particleMaterialReplacer)
            {
                replacer.ApplyReplace(heroClass);
            }

            @class = heroClass;
        }

        /// <summary>
        /// For example, Mana {A: 3, B: -1} sends 3 to A's icon, skips B and then empties the
        /// dictionary. RunesFly drops once per existing receiver list, and the list is then cleared
        /// so a repeated call does not decrement it again.
        /// </summary>
        protected void SendManaToReceivers()
        {
            if (Mana != null && Mana.Count > 0) {
                foreach (KeyValuePair<Hero, int> mana in Mana) {
                    if (mana.Value < 0 || mana.Key == null) {
                        continue;
                    }

                    HeroIcon icon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(mana.Key);
                    if (icon != null) {
                        icon.ReceiveMana(mana.Value);
                    }
                }

                Mana.Clear();
            }

            if (ManaReceiver != null) {
                RunesFly--;
                ManaReceiver = null;
            }
        }

        /// <summary>
        /// Called by Unity when the object is destroyed and by hand from ReturnToPool. Mana is paid
        /// out and the model unregistered only while a model is still bound.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (rune != null) {
                SendManaToReceivers();

                RuneVisualMultiton.Remove(rune);
                rune = null;
            }

            Mana = null;
            ManaReceiver = null;
        }

        /// <summary>
        /// Waits the given delay plus one more frame. For example, with higherCellPositionY 4 the
        /// Stay animation plays only while y is below 4.25. The loop is rescheduled whether or not
        /// it played, as long as the last animation was Idle or Stay.
        /// </summary>
        protected IEnumerator StayAnimationWithDelay(float delay)
        {
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            yield return null;

            if (lastAnimationType == RuneAnimationType.Idle || lastAnimationType == RuneAnimationType.Stay) {
                RefreshAnimatorsAndParticlesList();
                if (transform.position.y < higherCellPositionY + 0.25f) {
                    PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Stay);
                }
                PlayStay();
            }
        }

        /// <summary>
        /// Includes inactive children, so animators switched on later are also covered.
        /// </summary>
        protected void RefreshAnimatorsAndParticlesList()
        {
            allAnimators = new List<Animator>(gameObject.GetComponentsInChildren<Animator>(true));
            allParticles = new List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>(true));
        }

        /// <summary>
        /// The integer is set before the controller restarts in the null state on layer 0, so the
        /// restart already sees the requested type.
        /// </summary>
        protected void PlayAnimationOfType(Animator animator, RuneAnimationType animationType)
        {
            animator.enabled = true;
            animator.SetInteger(hashAnimParam, (int)animationType);
            animator.Play(hashAnimNull, 0);
        }

        /// <summary>
        /// Records the type even when the list is empty, which the stay loop relies on.
        /// </summary>
        public void PlayAnimationOfTypeForAllAnimators(RuneAnimationType animationType)
        {
            foreach (Animator anim in allAnimators) {
                if (anim != null) {
                    anim.enabled = true;
                    PlayAnimationOfType(anim, animationType);
                }
            }

            lastAnimationType = animationType;
        }

        /// <summary>
        /// Turning off looping keeps the emitters from starting again by themselves after a later
        /// Play.
        /// </summary>
        protected void StopAllParticles()
        {
            foreach (ParticleSystem particle in allParticles) {
                particle.Stop();
                particle.loop = false;
            }
        }

        protected void PlayAllParticles()
        {
            foreach (ParticleSystem particle in allParticles) {
                if (particle != null) {
                    particle.Play();
                }
            }
        }

        protected void SetTransformParent(Transform obj, Transform parent)
        {
            obj.parent = parent;
            obj.localPosition = Vector3.zero;
            obj.localScale = Vector3.one;
            obj.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// With a hero the icon flies to that hero's UI icon; without one it fades out in place. A
        /// null icon does nothing, so this rune is then not returned to the pool.
        /// </summary>
        protected void PlayFlyIconToPoint(Transform icon, float delayBefore, Hero hero, int mana)
        {
            if (icon != null) {
                StartCoroutine(hero != null ? FlyIconToPoint(icon, delayBefore, hero, mana) : IconNoFlyFadeOut(icon, delayBefore));
            }
        }

        /// <summary>
        /// The target is the hero's UI icon, or the origin if none is found, and isMe is true when
        /// that target is below world y 0. The two Bezier guides point perpendicular to the flight
        /// direction. For a downward flight dif is (0,-1), which puts the start guide at
        /// (StartGuideSize, 0) and the end guide at (-EndGuideSize, 0). Columns 3 and up, or
        /// targets above y 0, flip both guides; when both apply, the flips cancel.
        /// </summary>
        protected IEnumerator FlyIconToPoint(Transform icon, float delayBefore, Hero hero, int mana)
        {
            float delay = delayBefore;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            Vector2 endPoint = Vector2.zero;
            HeroIcon heroIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(hero);
            if (heroIcon != null) {
                endPoint = heroIcon.transform.position;
            }

            Vector3 startPos = icon.position;
            bool isMe = endPoint.y < 0f;

            RuneAnimationSettings.SettingsIconFly iconFlySettings = RuneAnimationSettings.Instance.IconFly;

            FieldVisual.Instance.GetCellPosition(startPos, out x, out y);

            Vector3 startPoint = startPos;
            Vector3 endBezierPoint = endPoint;
            //для адекватного расчета дуги полета, вырабниваем координату Z
            startPoint.z = endBezierPoint.z;

            Vector3 dif = (endBezierPoint - startPoint).normalized;
            //для правильного расчета левой и правой стороны дуги, переворачиваем сигнатуру для правой части поля
            if (x >= 3) {
                dif = -dif;
            }
            //для правильного расчета верхней и нижней части дуги, переворачиваем сигнатуру для верюхней части поля
            if (!isMe) {
                dif = -dif;
            }

            Vector3 startBezierPoint = new Vector3(-dif.y, dif.x) * iconFlySettings.StartGuideSize;
            Vector3 endBezierPointOff = new Vector3(dif.y, -dif.x) * iconFlySettings.EndGuideSize;

            Vector3 startBezierPosition = startPoint + startBezierPoint;
            Vector3 endBezierPosition = endBezierPoint + endBezierPointOff;

            // Progress runs from 0 to 1 at FlySpeed per second, so FlySpeed 2 gives a flight of
            // about half a second. t is clamped to 1 before the optional curve remaps it.
            float flyTime = 1f;
            float flyTimeCurrent = 0f;
            while (flyTimeCurrent < flyTime) {
                flyTimeCurrent += Time.deltaTime * iconFlySettings.FlySpeed;

                float t = flyTimeCurrent / flyTime;
                if (t > 1) {
                    t = 1;
                }
                if (iconFlySettings.FlySpeedCurve != null) {
                    t = iconFlySettings.FlySpeedCurve.Evaluate(t);
                }

                Vector3 pos = BezierTool.CalculateBezier(startPoint, startBezierPosition, endBezierPosition, endBezierPoint, t);
                // Each frame the icon is pushed 25 units below the start z, keeping the same depth
                // for the whole flight.
                pos.z = startPos.z - 25;
                icon.position = pos;

                yield return null;
            }

            // The mana is paid out when the icon arrives, before the end animation, so an early
            // ReturnToPool would pay out at teardown instead.
            SendManaToReceivers();

            //а тут запуск анимаций
            Animator[] allAnims = icon.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (Animator anim in allAnims) {
                PlayAnimationOfType(anim, RuneAnimationType.IconFlyEnd);
            }

            delay = iconFlySettings.FlyIconEndAnimationTime;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            // A clone detached from the rune is destroyed here; an icon still inside the rune is
            // left to be pooled with it.
            if (!icon.IsChildOf(transform)) {
                UnityEngine.Object.Destroy(icon.gameObject);
            }

            ReturnToPool();
        }

        /// <summary>
        /// Particles stop and IconNoFly starts at once, and the icon then holds for delayBefore
        /// plus IconNoFlyAnimationTime before cleanup and pooling.
        /// </summary>
        protected IEnumerator IconNoFlyFadeOut(Transform icon, float delayBefore)
        {
            ParticleSystem[] allParts = icon.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem part in allParts) {
                part.Stop();
            }

            Animator[] allAnims = icon.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (Animator anim in allAnims) {
                PlayAnimationOfType(anim, RuneAnimationType.IconNoFly);
            }

            float delay = delayBefore;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            delay = RuneAnimationSettings.Instance.IconFly.IconNoFlyAnimationTime;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (!icon.IsChildOf(transform)) {
                UnityEngine.Object.Destroy(icon.gameObject);
            }

            ReturnToPool();
        }

        /// <summary>
        /// Plays IconNoFly on the clone and destroys the whole container afterwards. Unlike the
        /// icon paths, it never returns this rune to the pool.
        /// </summary>
        protected IEnumerator RuneNoFlyPulse(Transform rune)
        {
            ParticleSystem[] allParts = rune.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem part in allParts) {
                part.Stop();
            }

            Animator[] allAnims = rune.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (Animator anim in allAnims) {
                PlayAnimationOfType(anim, RuneAnimationType.IconNoFly);
            }

            float delay = 0f;

            delay = RuneAnimationSettings.Instance.IconFly.IconNoFlyAnimationTime;
            while (delay > 0f) {
                delay -= Time.deltaTime;
                yield return null;
            }

            UnityEngine.Object.Destroy(rune.gameObject);
        }

        /// <summary>
        /// Each value is sent to the animators as its integer, with Idle as 0 and each entry one
        /// higher in declaration order; reordering or inserting entries changes the numbers the
        /// controllers receive.
        /// </summary>
        public enum RuneAnimationType
        {
            Idle,
            Destroy,
            CreateBonusAndMerge,
            IconFlyEnd,
            Select,
            Deselect,
            Stay,
            IconNoFly,
            DestroyAlternative,
            DestroyBySuperPurge,
            DestroyBySuperPurgeInCenter,
            ConvertIn,
            ConvertOut,
            ActivationSuperPurgeEnd,
            CrossRuneShow,
        }

        /// <summary>
        /// Advances several enumerators in lockstep, one MoveNext each per frame, and drops each
        /// one when it finishes; Update ends once the list is empty. Values the inner enumerators
        /// yield, such as wait objects, are ignored and not waited on.
        /// </summary>
        protected class AnimationBatch
        {
            private List<IEnumerator> anims = new List<IEnumerator>();

            public void Add(IEnumerator anim)
            {
                anims.Add(anim);
            }

            public IEnumerator Update()
            {
                while (anims.Count > 0) {
                    for (int i = 0; i < anims.Count; i++) {

                        if (!anims[i].MoveNext()) {
                            anims.RemoveAt(i);
                            i--;
                        }
                    }

                    yield return null;
                }
            }
        }

        /// <summary>
        /// An empty component that serves only as the owner of coroutines on temporary objects such
        /// as the fake rune container.
        /// </summary>
        public class CoroutineHost : MonoBehaviour
        {

        }
    }
}
