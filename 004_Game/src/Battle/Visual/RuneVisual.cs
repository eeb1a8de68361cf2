/*
 * Drives the on-screen object for one match-3 rune. It binds to a Rune model and registers itself
 * in RuneVisualMultiton, is handed out by and returned to a pool, and plays select, move,
 * emergence, conversion and destroy animations by writing an integer animation type into its child
 * Animators. Destroy and conversion timings come from RuneAnimationSettings for the given
 * destroyer and grow with the distance from the blast centre, and each delayed step runs as a
 * coroutine that counts down Time.deltaTime frame by frame. For a hero, a clone of the icon flies
 * along a curve to the hero's UI icon, then the rune's Mana is delivered and the visual goes back
 * to its pool.
 */
using Elsarex.Framework;
using Match3.Mechanics.Runes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Match3.Mechanics.Common;

namespace Battle.Visual
{
    public class RuneVisual : MonoCached
    {
        /// <summary>
        /// The numeric values are what PlayAnimationOfType writes into the integer animator
        /// parameter, so renumbering an entry changes what every animator controller receives.
        /// </summary>
        public enum RuneAnimationType
        {
            Idle = 0,
            Destroy = 1,
            CreateBonusAndMerge = 2,
            IconFlyEnd = 3,
            Select = 4,
            Deselect = 5,
            Stay = 6,
            IconNoFly = 7,
            DestroyAlternative = 8,
            DestroyBySuperPurge = 9,
            DestroyBySuperPurgeInCenter = 10,
            ConvertIn = 11,
            ConvertOut = 12,
            ActivationSuperPurgeEnd = 13,
            CrossRuneShow = 14
        }

        /// <summary>
        /// The state name NULL_ANIM is hashed in Awake, and PlayAnimationOfType plays that state
        /// after setting the parameter.
        /// </summary>
        protected const string NULL_ANIM = "null";
        /// <summary>
        /// The integer parameter name, hashed once in Awake into hashAnimParam.
        /// </summary>
        protected const string ANIM_TYPE_PARAM = "anim";

        /// <summary>
        /// Class colour of this visual, returned by both HeroClass and Class and replaced by
        /// ApplyHeroClass.
        /// </summary>
        [SerializeField]
        protected HeroClass @class;

        /// <summary>
        /// Rebuilt from the children, inactive ones included, by RefreshAnimatorsAndParticlesList
        /// before most plays, because runes placed into runeRoot add their own animators to this
        /// hierarchy.
        /// </summary>
        protected List<Animator> allAnimators = new List<Animator>();
        protected List<ParticleSystem> allParticles = new List<ParticleSystem>();
        /// <summary>
        /// Stay at -1 until Awake hashes the names; Awake returns early for RuneBonusVisual
        /// instances, so there they keep their initial values unless set elsewhere.
        /// </summary>
        protected int hashAnimNull = -1;
        protected int hashAnimParam = -1;
        /// <summary>
        /// True until the first DelayInitialize after a pool take, which disables animators instead
        /// of calling Initialize.
        /// </summary>
        protected bool firstInit = true;
        /// <summary>
        /// Local position of runeNull captured in Awake and restored on every pool take, because
        /// the icon may have been moved by earlier animations.
        /// </summary>
        protected Vector3 iconNullPosition = Vector3.zero;

        /// <summary>
        /// Model this visual shows; it is also the key under which the visual sits in
        /// RuneVisualMultiton.
        /// </summary>
        protected Rune rune;
        [SerializeField]
        protected Transform runeRoot, runeIcon, runeBody, runeNull;
        /// <summary>
        /// Cell coordinates set by SetRune; FlyIconToPoint overwrites them with the cell found
        /// under the icon's start position.
        /// </summary>
        protected int x, y;
        /// <summary>
        /// Read by the stay loop, which only keeps running while the last played type is Idle or
        /// Stay.
        /// </summary>
        protected RuneAnimationType lastAnimationType;
        protected RuneAnimationSettings.SettingsIdle idleSettings;

        protected FieldCellSelectionVisual cellSelection;
        /// <summary>
        /// Makes PlayDestroy run once per pool cycle; ReturnToPool clears it.
        /// </summary>
        protected bool alreadyDestroyed;
        /// <summary>
        /// World y of cell (0,0), cached on the first SetRune; zero counts as not yet cached.
        /// </summary>
        protected float higherCellPositionY;
        /// <summary>
        /// Pool given by TakeFromPool; ReturnToPool pushes into it, so a visual must be taken from
        /// a pool before it is returned.
        /// </summary>
        protected Stack<RuneVisual> pool;
        /// <summary>
        /// Set when this rune is placed inside another rune's runeRoot; it sends destruction to
        /// PlayDestroyInParentInternal instead of the normal path.
        /// </summary>
        private RuneVisual parentRune;

        public Player ActivePlayer
        {
            get;
            set;
        }

        public Match3.Mechanics.Common.HeroClass HeroClass
        {
            get
            {
                return @class;
            }
        }

        public bool IsConvertedFromAnotherRune { get; private set; }
        //range rune (from left set manaReceiver to right)
        public List<Hero> ManaReceiver { get; private set; }
        /// <summary>
        /// Count of visuals that currently hold a ManaReceiver list: raised when SetManaReceiver
        /// creates the list, lowered when SendManaToReceivers drops it. Example: two runes given
        /// receivers make 2, one finishing its fly brings it back to 1.
        /// </summary>
        public static int RunesFly { get; internal set; }

        /// <summary>
        /// Accepts the hero only when its class equals the bound rune's model class, so a rune must
        /// be set first. A hero already in the list is not added twice, yet true is still returned;
        /// null or a class mismatch returns false and leaves the list untouched.
        /// </summary>
        public bool SetManaReceiver(Hero manaReceiver)
        {
            if (manaReceiver != null && manaReceiver.Class == rune.Class)
            {
                if (ManaReceiver == null)
                {
                    ManaReceiver = new List<Hero>();
                    RunesFly++;
                }
                if (!ManaReceiver.Contains(manaReceiver))
                    ManaReceiver.Add(manaReceiver);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mana per hero that this rune delivers when it is flown or returned;
        /// PlayFakeIconFlyToHero reads the amount for its target hero from it.
        /// </summary>
        public Dictionary<Hero, int> Mana
        {
            get;
            set;
        }

        public HeroClass Class
        {
            get
            {
                return @class;
            }
        }

        /// <summary>
        /// The base rune has no emergence time; subclasses may override.
        /// </summary>
        public virtual float GetEmergenceDuration()
        {
            return 0;
        }

        /// <summary>
        /// Sums a start delay, used only away from the centre, with a per-distance step. A mixture
        /// that is both bomb and line adds its activation delay. Example: start 0.2, step 0.05,
        /// distance 3 gives 0.2 + 0.15 = 0.35, while distance 0 gives 0.
        /// </summary>
        public float GetPreDestroyDuration(object destroyer, int distanceFromCenter)
        {
            float delay = 0;
            RuneAnimationSettings.SettingsPreDestroyRune.Delay settings = RuneAnimationSettings
                .GetPreDestroyDelaySettingsByDestroyer(destroyer);
            if (distanceFromCenter > 0)
            {
                // A rune that was converted from another rune uses its own start delay.
                delay += IsConvertedFromAnotherRune ? settings
                    .StartDelayBeforeAllDestroyIfConvertation : settings.StartDelayBeforeAllDestroy;

                RuneMixtureVisual mixture = destroyer as RuneMixtureVisual;
                if (mixture != null && mixture.IsBonusWithBomb && mixture.IsBonusWithLine)
                {
                    delay += RuneAnimationSettings.Instance.MixtureRuneSettings.ActivationAfterShowInDelay;
                }
            }

            delay += settings.DelayForDistance * distanceFromCenter;

            return delay;
        }

        /// <summary>
        /// The base version ignores the distance and takes the duration from the settings chosen
        /// for this destroyer.
        /// </summary>
        public virtual float GetDestroyDuration(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy settings = RuneAnimationSettings
                .GetBaseDestroySettingsByDestroyer(destroyer);

            return settings.Duration;
        }

        public virtual float GetDestroyDurationVisual(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy settings = RuneAnimationSettings
               .GetBaseDestroySettingsByDestroyer(destroyer);

            return settings.DurationForDestroyVisual;
        }

        /// <summary>
        /// Logical time until the rune is gone: pre-destroy delay plus destroy duration.
        /// </summary>
        public float GetTotalDestroyDuration(object destroyer, int distanceFromCenter)
        {
            return GetPreDestroyDuration(destroyer, distanceFromCenter) 
                + GetDestroyDuration(destroyer, distanceFromCenter);
        }

        /// <summary>
        /// Visual counterpart used to delay the scale-out in PlayDestroyInternal; a null destroyer
        /// gives 0, so the rune shrinks at once.
        /// </summary>
        public float GetTotalDestroyDurationVisual(object destroyer, int distanceFromCenter)
        {
            if (destroyer == null)
                return 0;
            return GetPreDestroyDuration(destroyer, distanceFromCenter) 
                + GetDestroyDurationVisual(destroyer, distanceFromCenter);
        }

        /// <summary>
        /// Depends only on the destroyer's settings; the distance is not used here.
        /// </summary>
        public float GetDelayBeforeIconFlyOnDestroy(object destroyer, int distanceFromCenter)
        {
            RuneAnimationSettings.SettingsBaseRune.Destroy settings = RuneAnimationSettings
                .GetBaseDestroySettingsByDestroyer(destroyer);

            return settings.DelayBeforeFlyIcon;
        }

        //get RuneAnimationSettings
        public float GetConvertInDelay(object destroyer, int distanceFromCenter)
        {
            var settings = RuneAnimationSettings.Instance.ConvertationSettings;
            return ((destroyer is RuneMixtureVisual && (destroyer as RuneMixtureVisual).IsSuperPurge) || destroyer is RuneSuperVisual
                ? settings.ConvertationStartDelay : 0)
                + settings.ConvertationDelayForDistance * distanceFromCenter 
                + settings.ShowInDelay;
        }
        //get RuneAnimationSettings
        public float GetConvertOutDelay(object destroyer, int distanceFromCenter)
        {
            var settings = RuneAnimationSettings.Instance.ConvertationSettings;
            return ((destroyer is RuneMixtureVisual && (destroyer as RuneMixtureVisual).IsSuperPurge) || destroyer is RuneSuperVisual
                ? settings.ConvertationStartDelay : 0)
                + settings.ConvertationDelayForDistance * distanceFromCenter
                + settings.ShowOutDelay;
        }
       
        public Rune GetRune()
        {
            return rune;
        }

        /// <summary>
        /// Needs a rune with a Cell, because its coordinates are read at once. Any earlier model is
        /// removed from RuneVisualMultiton before the new one is added, so a reused visual is never
        /// registered under two runes.
        /// </summary>
        public virtual void SetRune(Rune rune)
        {
            if (this.rune != null)
            {
                RuneVisualMultiton.Remove(this.rune);
            }

            this.x = rune.Cell.X;
            this.y = rune.Cell.Y;

            if (higherCellPositionY == 0)
            {
                // Cell (0,0) is used as the reference height for the Stay check in
                // StayAnimationWithDelay.
                higherCellPositionY = FieldVisual.Instance.GetCellPosition(0, 0).y;
            }

            this.rune = rune;
            RuneVisualMultiton.Add(rune, new RuneVisualMultiton(this));
        }

        protected override void Awake()
        {
            base.Awake();

            // Bonus visuals stop here, before the hashes and the icon position are set up.
            if (typeof(RuneBonusVisual).IsInstanceOfType(this))
            {
                Debug.Log("return");
                return;
            }
            if (hashAnimNull == -1)
            {
                hashAnimNull = Animator.StringToHash(NULL_ANIM);
            }
            if (hashAnimParam == -1)
            {
                hashAnimParam = Animator.StringToHash(ANIM_TYPE_PARAM);
            }
            // Needs runeNull to be assigned in the inspector for every non-bonus rune.
            iconNullPosition = runeNull.localPosition;
        }

        void Start()
        {
            if (runeBody != null)
            {
                runeBody.localScale = Vector3.one;
            }

            // Fills the animator and particle lists that the play methods use.
            RefreshAnimatorsAndParticlesList();
        }

        /// <summary>
        /// Hook that DelayInitialize calls on every pool take after the first; empty in the base
        /// class.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        #region IObjectPoolable

        /// <summary>
        /// Resets the icon position and all four scales because a returned visual has been shrunk
        /// to zero. Initialization is deferred one frame through Coroutiner rather than this
        /// component.
        /// </summary>
        public virtual void TakeFromPool(Stack<RuneVisual> pool)
        {
            this.pool = pool;
            if (RuneAnimationSettings.Instance != null)
            {
                idleSettings = RuneAnimationSettings.Instance.Idle;
            }
            runeNull.localPosition = iconNullPosition;
            base.transform.localScale = runeBody.localScale = runeIcon.localScale = runeRoot.localScale = Vector3.one;

            Coroutiner.StartCoroutine(DelayInitialize());
        }

        /// <summary>
        /// On the first take only the animators are switched off; later takes call Initialize
        /// instead. Both happen one frame after TakeFromPool.
        /// </summary>
        IEnumerator DelayInitialize()
        {
            yield return null;

            if (!firstInit)
            {
                Initialize();
            }
            else
            {
                Animator[] animators = GetComponentsInChildren<Animator>();
                foreach (var animator in animators)
                {
                    animator.enabled = false;
                }
            }

            firstInit = false;
        }

        /// <summary>
        /// Order matters: coroutines stop first so no pending animation touches a pooled object,
        /// then OnDestroy delivers mana and unregisters the model, and only then are scale,
        /// position and flags reset and the visual pushed back.
        /// </summary>
        public virtual void ReturnToPool()
        {
            StopAllCoroutines();
            OnDestroy();

            // Zero scale hides the visual while it sits in the pool, and TakeFromPool restores it
            // to one.
            transform.localScale = Vector2.zero;
            transform.position = new Vector3(-100500, 0);
            alreadyDestroyed = false;
            IsConvertedFromAnotherRune = false;
            parentRune = null;
            pool.Push(this);
            transform.parent = null;

            // Refreshed after detaching so that children placed in runeRoot are still included
            // while animators are disabled and particles cleared.
            RefreshAnimatorsAndParticlesList();

            foreach (Animator animator in allAnimators)
            {
                animator.enabled = false;
            }
            foreach (ParticleSystem part in allParticles)
            {
                part.Stop();
                part.Clear(true);
            }

            SendManaToReceivers();

            ManaReceiver = null;
            Mana = null;
        }

        #endregion

        /// <summary>
        /// Selection visual that PlayDestroyInternalBySuper shows once its cell-selection delay has
        /// passed.
        /// </summary>
        public void SetCellSelection(FieldCellSelectionVisual cellSelection)
        {
            this.cellSelection = cellSelection;
        }

        #region RuneAnimationApi

        public virtual void PlaySelect()
        {
            // Scale tween from the Select settings; the z shift below is undone by PlayUnSelect,
            // which sets z back to 0.
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.Select, null);

            Vector3 pos = selfTransform.localPosition;
            pos.z = -15f;
            selfTransform.localPosition = pos;

            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Select);
        }

        /// <summary>
        /// If either rune is a super rune, only the super one acts, merging with the other and
        /// passing whichever rune is second. A plain rune paired with a super does nothing here.
        /// Otherwise the second rune simply moves, and the first one moves at z -1 and returns to z
        /// 0 when the tween ends.
        /// </summary>
        public virtual void PlayMove(bool isSecondRune, Vector3 targetPosition, RuneVisual anotherRune)
        {
            bool isAnySuper = this is RuneSuperVisual;
            bool isOtherSuper = anotherRune is RuneSuperVisual || isAnySuper;
            if (isOtherSuper)//SUPER only
            {
                if (isAnySuper)
                {
                    (this as RuneSuperVisual).PlayMerge(anotherRune,
                        isSecondRune ? this : anotherRune);
                }
            }
            else if (isSecondRune)
            {
                RuneAnimation.PositionScale(transform, targetPosition,
                    RuneAnimationSettings.Instance.Move);
            }
            else
            {
                transform.Translate(0, 0, -1f);
                targetPosition.z = -1f;

                RuneAnimation.PositionScale(transform, targetPosition, RuneAnimationSettings.Instance.Move, true,
                    t =>
                    {
                        var pos = t.localPosition;
                        pos.z = 0;
                        t.localPosition = pos;
                    });

                RefreshAnimatorsAndParticlesList();
                PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Idle);
            }
        }

        /// <summary>
        /// Mirror of PlaySelect: unselect scale, z back to 0, and Idle on all animators, which also
        /// lets the stay loop continue.
        /// </summary>
        public virtual void PlayUnSelect()
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.UnSelect, null);

            Vector3 pos = selfTransform.localPosition;
            pos.z = 0;
            selfTransform.localPosition = pos;

            RefreshAnimatorsAndParticlesList();

            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Idle);
        }

        /// <summary>
        /// The position is set before the scale tween starts, so the rune grows in place after the
        /// optional delay.
        /// </summary>
        public virtual void PlayEmergence(Vector3 position, float delay = 0)
        {
            var settings = RuneAnimationSettings.Instance.Emergence;

            selfTransform.localPosition = position;
            RuneAnimation.Scale(selfTransform, settings, null, delay);
        }

        public virtual void PlayHide()
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.DestroyOfRune, null);
        }

        /// <summary>
        /// Starts a self-repeating loop: each wait is random between the begin (or start-begin on
        /// the first call) delay and EndDelay, and StayAnimationWithDelay calls PlayStay again
        /// while the rune is idle.
        /// </summary>
        public virtual void PlayStay(bool isStart = false)
        {
            StartCoroutine(StayAnimationWithDelay(UnityEngine.Random.Range(
                isStart ? idleSettings.StartBeginDelay : idleSettings.BeginDelay,
                idleSettings.EndDelay)));
        }

        /// <summary>
        /// Works on a clone of runeNull placed one unit lower in z with the same world scale and
        /// rotation, so the real rune can be pooled while the clone flies. Each clone particle
        /// material is duplicated. The mana amount is looked up in Mana for the hero and is 0 when
        /// there is no hero, no Mana or no entry.
        /// </summary>
        public virtual void PlayFakeIconFlyToHero(Hero hero)
        {
            Transform t = Instantiate(runeNull);
            var pos = runeNull.position;
            pos.z--;
            t.position = pos;
            t.localScale = runeNull.lossyScale;
            t.rotation = runeNull.rotation;

            Animator[] allAnims = t.GetComponentsInChildren<Animator>();
            foreach (var i in allAnims)
            {
                PlayAnimationOfType(i, RuneAnimationType.Destroy);
            }

            ParticleSystemMaterialAutoCleaner[] materials = 
                t.GetComponentsInChildren<ParticleSystemMaterialAutoCleaner>();
            foreach (var i in materials)
            {
                i.DuplicateMaterial();
            }

            // The UI energy effect only plays when the hero's class matches this rune's class, yet
            // the clone still flies to any non-null hero.
            if (hero != null && hero.Class == @class)
            {
                HeroesSquadUI.EnergyIconFlyToHero(hero);
            }
            // A null hero makes PlayFlyIconToPoint fade the clone out in place instead of flying
            // it.
            PlayFlyIconToPoint(t, 0, hero, hero == null || Mana == null || !Mana.ContainsKey(hero) ? 0 : Mana[hero]);
        }

        /// <summary>
        /// Clones runeRoot into a fresh container and runs the pulse on a CoroutineHost added to
        /// it, so the pulse outlives this rune's coroutines and pooling.
        /// </summary>
        public virtual void PlayFakeRunePulse()
        {
            Transform t = Instantiate(runeRoot);
            var pos = runeRoot.position;
            pos.z--;
            t.position = pos;
            t.localScale = runeRoot.lossyScale;
            t.rotation = runeRoot.rotation;

            GameObject parent = new GameObject("fakeRuneContainer");
            parent.transform.position = pos;
            parent.transform.localScale = Vector3.one;
            parent.transform.rotation = Quaternion.identity;

            t.SetParent(parent.transform, true);

            var behaviour = parent.gameObject.AddComponent<CoroutineHost>();
            behaviour.StartCoroutine(RuneNoFlyPulse(parent.transform));
        }

        /// <summary>
        /// Each of the three parts plays its named state from the start only if that part has an
        /// Animator with that state on layer 0; missing parts or states are skipped silently.
        /// </summary>
        public virtual void PlayAllocateAnimation()
        {
            Animator animator = null;
            int hash = -1;

            hash = Animator.StringToHash("boxAllocate");
            if (runeRoot != null)
            {
                animator = runeRoot.GetComponent<Animator>();
                if (animator != null && animator.HasState(0, hash))
                {
                    animator.Play(hash, 0, 0);
                }
            }

            hash = Animator.StringToHash("baseIconAllocate");
            if (runeIcon != null)
            {
                animator = runeIcon.GetComponent<Animator>();
                if (animator != null && animator.HasState(0, hash))
                {
                    animator.Play(hash, 0, 0);
                }
            }

            hash = Animator.StringToHash("baseRuneAllocate");
            if (runeBody != null)
            {
                animator = runeBody.GetComponent<Animator>();
                if (animator != null && animator.HasState(0, hash))
                {
                    animator.Play(hash, 0, 0);
                }
            }
        }

        /// <summary>
        /// Only the first call per pool cycle starts destruction; later calls are ignored until
        /// ReturnToPool clears alreadyDestroyed.
        /// </summary>
        public void PlayDestroy(object destroyer, int distanceFromCenter, float additionalDelay = 0)
        {
            if (alreadyDestroyed)
                return;
            alreadyDestroyed = true;

            StartCoroutine(DelayedPlayDestroy(destroyer, distanceFromCenter, additionalDelay));
        }

        /// <summary>
        /// After the extra delay, a rune not placed inside another rune is destroyed either by the
        /// super path, when the destroyer is a super rune or a mixture holding one, or by the plain
        /// path. A rune sitting inside another rune's root goes through
        /// PlayDestroyInParentInternal.
        /// </summary>
        IEnumerator DelayedPlayDestroy(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            while (additionalDelay > 0)
            {
                additionalDelay -= Time.deltaTime;
                yield return null;
            }

            if (parentRune == null)
            {
                RuneMixtureVisual mixture = destroyer as RuneMixtureVisual;
                RuneSuperVisual super = destroyer as RuneSuperVisual;
                // if destroyer is not super, but is mixture with super inside
                if (super == null && mixture != null && mixture.RuneSuper != null)
                {
                    super = mixture.RuneSuper;
                }

                // A super rune is never sent through the super path by itself.
                if (super != null && this != super)
                {
                    if (mixture != null && mixture.IsSuperPurgeWithSuperPurge)
                    {
                        //pass mixture with super purge
                        StartCoroutine(PlayDestroyInternalBySuper(mixture, distanceFromCenter));
                    }
                    else
                    {
                        //mixture contains super purge, show super purge animation
                        StartCoroutine(PlayDestroyInternalBySuper(super, distanceFromCenter));
                    }
                }
                else
                {
                    PlayDestroyInternal(destroyer, distanceFromCenter);
                }
            }
            else
            {
                PlayDestroyInParentInternal(destroyer, distanceFromCenter);
            }
        }

        public void MarkAsConvertedFromAnotherRune()
        {
            IsConvertedFromAnotherRune = true;
        }

        public void PlayConvertIn(object destroyer, int distanceFromCenter, float additionalDelay = 0)
        {
            PlayConvertInInternal(destroyer, distanceFromCenter, additionalDelay);
        }

        protected virtual void PlayConvertInInternal(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            StartCoroutine(ConvertInAnimation(destroyer, distanceFromCenter, additionalDelay));
        }

        /// <summary>
        /// Scale is zeroed first so the new rune stays hidden for the whole delay, then it is shown
        /// a frame later and the ConvertIn animation plays.
        /// </summary>
        private IEnumerator ConvertInAnimation(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            transform.localScale = Vector3.zero;
            
            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;
            float delay = GetConvertInDelay(destroyer, distanceFromCenter) + additionalDelay;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            // Resets scale to one on the next frame, after the animators have received ConvertIn.
            HideRuneWithScaleAndShowInNextFrame();

            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.ConvertIn);
        }

        public void PlayConvertOut(object destroyer, int distanceFromCenter, float additionalDelay = 0)
        {
            PlayConvertOutInternal(destroyer, distanceFromCenter, additionalDelay);
        }

        protected virtual void PlayConvertOutInternal(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so no
            // coroutine is started on a destroyed object.
            if (this != null)
            {
                StartCoroutine(ConvertOutAnimation(destroyer, distanceFromCenter, additionalDelay));
            }
        }

        /// <summary>
        /// After the delay it plays ConvertOut, waits ShowOutDuration so the animation can finish,
        /// then returns the visual to the pool.
        /// </summary>
        private IEnumerator ConvertOutAnimation(object destroyer, int distanceFromCenter, float additionalDelay)
        {
            RuneAnimationSettings.SettingsConvertation settings = RuneAnimationSettings.Instance.ConvertationSettings;
            float delay = GetConvertOutDelay(destroyer, distanceFromCenter) + additionalDelay;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            RefreshAnimatorsAndParticlesList();
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.ConvertOut);

            delay = settings.ShowOutDuration;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            ReturnToPool();
        }

        /// <summary>
        /// Scale-out with DestroyOfRune settings, started after the total visual destroy time; the
        /// tween's completion callback returns the visual to the pool.
        /// </summary>
        protected virtual void PlayDestroyInternal(object destroyer, int distanceFromCenter)
        {
            RuneAnimation.Scale(selfTransform, RuneAnimationSettings.Instance.DestroyOfRune, rune =>
            {
                ReturnToPool();
            }, GetTotalDestroyDurationVisual(destroyer, distanceFromCenter));
        }

        /// <summary>
        /// Destruction starts at once with its own delay, while this coroutine separately waits the
        /// cell-selection delay before showing the cell highlight.
        /// </summary>
        private IEnumerator PlayDestroyInternalBySuper(RuneVisual destroyer, int distanceFromCenter)
        {
            RuneMixtureVisual mixture = destroyer as RuneMixtureVisual;
            //mixture != null && mixture.IsSuperPurgeWithSuperPurge = double super
            bool isDoubleSuper = mixture != null && mixture.IsSuperPurgeWithSuperPurge;
            float delay = RuneSuperVisual.GetCellSelectionDelay(
                distanceFromCenter, isDoubleSuper, destroyer, this);

            int distanceForDestroy = distanceFromCenter;
            // For a double super the distance is multiplied by 7 before destruction: distance 2
            // becomes 0 + 7 * 2 = 14, which greatly lengthens the pre-destroy delay.
            if (isDoubleSuper)
            {
                float radialDistance = 0;
                float fieldSize = 7;
                distanceForDestroy = (int)(radialDistance + fieldSize * distanceFromCenter);
            }

            PlayDestroyInternal(destroyer, distanceForDestroy);

            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (cellSelection != null)
            {
                cellSelection.Show();
            }
        }

        /// <summary>
        /// Waits frame by frame until the delay runs out, then runs the action if it is not null.
        /// </summary>
        private IEnumerator InvokeWithDelay(float delay, Action method)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (method != null)
            {
                method();
            }
        }

        /// <summary>
        /// Only a super destroyer triggers anything for a rune held inside another rune; other
        /// destroyers leave it to its parent.
        /// </summary>
        protected virtual void PlayDestroyInParentInternal(object destroyer, int distanceFromCenter)
        {
            if (destroyer is RuneSuperVisual)
            {
                StartCoroutine(DestroyInSuperAnimation(destroyer as RuneSuperVisual, distanceFromCenter));
            }
        }

        /// <summary>
        /// Plays the in-centre purge animation on all cached animators; nothing is timed or pooled
        /// here.
        /// </summary>
        private IEnumerator DestroyInSuperAnimation(RuneSuperVisual destroyer, int distanceFromCenter)
        {
            PlayAnimationOfTypeForAllAnimators(RuneAnimationType.DestroyBySuperPurgeInCenter);

            yield return null;
        }

        /// <summary>
        /// Hands the placed rune over to this one; a null rune is ignored.
        /// </summary>
        public void PlaceRuneInRoot(RuneVisual placedRune)
        {
            if (placedRune != null)
            {
                placedRune.SetParentRune(this);
            }
        }

        /// <summary>
        /// Parents this rune under the other rune's runeRoot with a slight negative z offset and
        /// reset scale and rotation; from then on the parent's child lookups include this rune's
        /// animators and particles.
        /// </summary>
        protected void SetParentRune(RuneVisual parentRune)
        {
            this.parentRune = parentRune;
            transform.parent = parentRune.runeRoot;
            transform.localPosition = new Vector3(0, 0, -0.5f);
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
        }

        #endregion

        protected void HideRuneWithScaleAndShowInNextFrame()
        {
            transform.localScale = Vector3.zero;       //скрыли руну
            StartCoroutine(ResetScaleInNextFrame());

        }

        /// <summary>
        /// Runs a frame later so the hidden scale lasts exactly one frame.
        /// </summary>
        private IEnumerator ResetScaleInNextFrame()
        {
            yield return null;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Squad is picked by the active player's type: PlayerControls means the player squad,
        /// anything else, null included, means the enemy squad. The result holds heroes of this
        /// rune's class and is empty when the squad is null.
        /// </summary>
        protected List<Hero> ActiveHeroesForSelfRuneClass()
        {
            List<Hero> heroes = new List<Hero>();
            Hero[] squad = null;

            if (ActivePlayer is PlayerControls)
            {
                squad = Game.Instance.Player.Squad;
            }
            else
            {
                squad = Game.Instance.Enemy.Squad;
            }

            if (squad != null)
            {
                foreach (Hero hero in squad)
                {
                    if (hero.Class == @class)
                    {
                        heroes.Add(hero);
                    }
                }
            }

            return heroes;
        }

        /// <summary>
        /// Picks an index from 0 to Count-1, since the int Random.Range excludes its upper bound;
        /// with no ManaReceiver list it returns null.
        /// </summary>
        protected Hero RandomActiveHeroForSelfRuneClass()
        {
            return ManaReceiver != null ? ManaReceiver[UnityEngine.Random.Range(0, ManaReceiver.Count)] : null;
        }

        /// <summary>
        /// Searches inactive children too, so hidden parts also take the new class's sprites and
        /// particle materials before the class field changes.
        /// </summary>
        public virtual void ApplyHeroClass(HeroClass heroClass)
        {
            RunesSpritesReplacer[] spriteReplacers = gameObject.GetComponentsInChildren<RunesSpritesReplacer>(true);
            foreach (var r in spriteReplacers)
            {
                r.ApplyReplace(heroClass);
            }

            RunesParticleMaterialReplacer[] materialReplacers = gameObject.GetComponentsInChildren<RunesParticleMaterialReplacer>(true);
            foreach (var r in materialReplacers)
            {
                r.ApplyReplace(heroClass);
            }

            @class = heroClass;
        }

        /// <summary>
        /// Entries with a negative amount or a null hero are skipped, while zero amounts are still
        /// sent. Mana is cleared so a second call delivers nothing. Dropping the receiver list
        /// lowers RunesFly once, keeping the counter in step with SetManaReceiver.
        /// </summary>
        protected void SendManaToReceivers()
        {
            // Send mana to heroes
            if (Mana != null && Mana.Count > 0)
            {
                foreach (KeyValuePair<Hero, int> pair in Mana)
                {
                    if (pair.Value < 0 || pair.Key == null)
                        continue;

                    // The hero's icon is searched across both players; a hero without an icon gets
                    // nothing.
                    HeroIcon icon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(pair.Key);

                    if (icon != null)
                    {
                        icon.ReceiveMana(pair.Value);
                    }
                }
                Mana.Clear();
            }
            if (ManaReceiver != null)
            {
                RunesFly--;
                ManaReceiver = null;
            }
        }


        #region MonoCached

        /// <summary>
        /// Runs both as Unity's destroy callback and from ReturnToPool; delivery and unregistering
        /// happen only while a model is still bound, but Mana and ManaReceiver are always cleared.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (rune != null)
            {
                SendManaToReceivers();

                RuneVisualMultiton.Remove(rune);
                rune = null;
            }

            Mana = null;
            ManaReceiver = null;
        }

        #endregion

        /// <summary>
        /// After the random delay and one extra frame, the loop continues only if the last
        /// animation is still Idle or Stay, so any other animation ends it. Stay is played only
        /// when the rune's world y is below the cached cell (0,0) y plus 0.25, and PlayStay is then
        /// rescheduled.
        /// </summary>
        protected IEnumerator StayAnimationWithDelay(float delay)
        {
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            yield return null;

            if (lastAnimationType == RuneAnimationType.Idle || lastAnimationType == RuneAnimationType.Stay)
            {
                RefreshAnimatorsAndParticlesList();

                if (transform.position.y < higherCellPositionY + .25f)
                {
                    PlayAnimationOfTypeForAllAnimators(RuneAnimationType.Stay);
                }
                PlayStay();
            }
        }

        /// <summary>
        /// Includes inactive children, and a fresh list each time also picks up runes placed into
        /// runeRoot since the last call.
        /// </summary>
        protected void RefreshAnimatorsAndParticlesList()
        {
            allAnimators = new List<Animator>(gameObject.GetComponentsInChildren<Animator>(true));
            allParticles = new List<ParticleSystem>(gameObject.GetComponentsInChildren<ParticleSystem>(true));
        }

        /// <summary>
        /// Sets the animation type first and then plays the NULL_ANIM state on layer 0; uses the
        /// hashes set in Awake.
        /// </summary>
        protected void PlayAnimationOfType(Animator animator, RuneAnimationType animationType)
        {
            animator.enabled = true;
            animator.SetInteger(hashAnimParam, (int)animationType);
            animator.Play(hashAnimNull, 0);
        }

        /// <summary>
        /// Null entries, such as animators destroyed since the last refresh, are skipped; the type
        /// is stored for the stay loop even when there are no animators.
        /// </summary>
        public void PlayAnimationOfTypeForAllAnimators(RuneAnimationType animationType)
        {
            foreach (Animator animator in allAnimators)
            {
                if (animator != null)
                {
                    animator.enabled = true;
                    PlayAnimationOfType(animator, animationType);
                }
            }

            lastAnimationType = animationType;
        }

        /// <summary>
        /// Stops each cached particle system and turns looping off.
        /// </summary>
        protected void StopAllParticles()
        {
            foreach (ParticleSystem particle in allParticles)
            {
                particle.Stop();
                particle.loop = false;
            }
        }

        protected void PlayAllParticles()
        {
            foreach (ParticleSystem particle in allParticles)
            {
                if (particle != null)
                {
                    particle.Play();
                }
            }
        }

        /// <summary>
        /// Reparents the object and resets its local position, rotation and scale to identity.
        /// </summary>
        protected void SetTransformParent(Transform obj, Transform parent)
        {
            obj.parent = parent;
            obj.localPosition = Vector3.zero;
            obj.localScale = Vector3.one;
            obj.localRotation = Quaternion.identity;

        }

        /// <summary>
        /// A null icon does nothing; a null hero fades the icon out instead of flying it.
        /// </summary>
        protected void PlayFlyIconToPoint(Transform icon, float delayBefore, Hero hero, int mana)
        {
            if (icon != null)
            {
                StartCoroutine(hero != null ? FlyIconToPoint(icon, delayBefore, hero, mana) :
                    IconNoFlyFadeOut(icon, delayBefore));
            }
        }

        /// <summary>
        /// After the start delay the icon follows a curve from its position to the hero's UI icon,
        /// or to the world origin if that icon is missing. Then mana is sent, IconFlyEnd plays on
        /// the icon, and after the end animation time the icon is destroyed unless it belongs to
        /// this rune, and the visual is pooled.
        /// </summary>
        protected IEnumerator FlyIconToPoint(Transform icon, float delayBefore, Hero hero, int mana)
        {
            float delay = delayBefore;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            Vector2 endPoint = Vector2.zero;
            HeroIcon heroIcon = HeroesSquadUI.HeroIconByBattleHeroOfAllPlayers(hero);
            if (heroIcon != null)
            {
                endPoint = heroIcon.transform.position;
            }

            Vector3 startPos = icon.position;
            // A target below world y 0 counts as the near side and changes which way the curve
            // bows.
            bool isMe = endPoint.y < 0;

            RuneAnimationSettings.SettingsIconFly iconFlySettings = RuneAnimationSettings.Instance.IconFly;
           
            FieldVisual.Instance.GetCellPosition(startPos, out x, out y);
            Vector3 start = startPos, end = endPoint;
            start.z = end.z;

            Vector3 diff = (end - start).normalized;

            // The two flips cancel out, so the direction is reversed only when exactly one holds:
            // the start cell is in column 3 or further, or the target is not on the near side.
            if (x >= 3)
            {
                diff = -diff;
            }
            if (!isMe)
            {
                diff = -diff;
            }

            // Guide offsets are the direction turned one way at the start and the opposite way at
            // the end, scaled by the guide sizes.
            Vector3 p1 = new Vector3(-diff.y, diff.x) * iconFlySettings.StartGuideSize;
            Vector3 p2 = new Vector3(diff.y, -diff.x) * iconFlySettings.EndGuideSize;

            Vector3 a = start + p1, b = end + p2;

            // Progress runs from 0 to 1, so the flight lasts 1 / FlySpeed seconds: FlySpeed 2
            // gives half a second.
            const float flyTime = 1f;
            float flyTimeCurrent = 0;
            
            while (flyTimeCurrent < flyTime)
            {
                flyTimeCurrent += Time.deltaTime * iconFlySettings.FlySpeed;
                float t = flyTimeCurrent / flyTime;
                if (t > 1)
                {
                    t = 1;
                }
                if (iconFlySettings.FlySpeedCurve != null)
                {
                    t = iconFlySettings.FlySpeedCurve.Evaluate(t);
                }
                // The four points are passed to BezierTool in the order start, guides, end, and z
                // is pinned 25 below the start so the icon keeps one depth.
                Vector3 pos = BezierTool.CalculateBezier(start, a, b, end, t);
                pos.z = startPos.z - 25;
                icon.position = pos;

                yield return null;
            }
            SendManaToReceivers();

            // Play EndAnimation
            Animator[] allAnims = icon.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (var i in allAnims)
            {
                PlayAnimationOfType(i, RuneAnimationType.IconFlyEnd);
            }

            delay = iconFlySettings.FlyIconEndAnimationTime;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            if (!icon.IsChildOf(transform))
                Destroy(icon.gameObject);
            ReturnToPool();
        }

        /// <summary>
        /// Stops particles and starts IconNoFly on the icon at once, then waits delayBefore plus
        /// IconNoFlyAnimationTime before removing the icon and pooling this visual.
        /// </summary>
        protected IEnumerator IconNoFlyFadeOut(Transform icon, float delayBefore)
        {
            var allParts = icon.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var i in allParts)
            {
                i.Stop();
            }

            Animator[] allAnims = icon.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (var i in allAnims)
            {
                PlayAnimationOfType(i, RuneAnimationType.IconNoFly);
            }

            float delay = delayBefore;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            delay = RuneAnimationSettings.Instance.IconFly.IconNoFlyAnimationTime;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            if (!icon.IsChildOf(transform))
                Destroy(icon.gameObject);
            ReturnToPool();
        }

        /// <summary>
        /// Pulse for the clone made by PlayFakeRunePulse: stops its particles, plays IconNoFly on
        /// its animators, waits IconNoFlyAnimationTime, then destroys the container with the clone.
        /// The coroutine runs on the container's behaviour, so it keeps going after this rune is
        /// pooled.
        /// </summary>
        protected IEnumerator RuneNoFlyPulse(Transform rune)
        {
            var allParts = rune.gameObject.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var i in allParts)
            {
                i.Stop();
            }

            Animator[] allAnims = rune.gameObject.GetComponentsInChildren<Animator>(true);
            foreach (var i in allAnims)
            {
                PlayAnimationOfType(i, RuneAnimationType.IconNoFly);
            }

            float delay = 0;

            delay = RuneAnimationSettings.Instance.IconFly.IconNoFlyAnimationTime;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            Destroy(rune.gameObject);
        }


        /// <summary>
        /// Empty component added to the fake pulse container only to host its coroutine.
        /// </summary>
        private class CoroutineHost : MonoBehaviour
        {
        }

        #region MonoBehaviorSupport

        /// <summary>
        /// Calls MonoCached.Awake directly, so a subclass that overrides Awake can run the base
        /// setup without RuneVisual's hash and icon-position setup.
        /// </summary>
        protected void BaseAwake()
        {
            base.Awake();
        }

        /// <summary>
        /// Runs several enumerators in step: each frame every one is advanced once and removed when
        /// finished, and the batch ends when none remain. Values they yield are ignored, so a
        /// yielded wait object does not pause them, and an empty batch ends at once.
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
                while (anims.Count > 0)
                {
                    for (int i = 0; i < anims.Count; i++)
                        if (!anims[i].MoveNext())
                        {
                            // The index is stepped back after removal so the element that shifts
                            // into this slot is not skipped this frame.
                            anims.RemoveAt(i); i--;
                        }
                    yield return null;
                }
            }
        }

        #endregion
    }
}
