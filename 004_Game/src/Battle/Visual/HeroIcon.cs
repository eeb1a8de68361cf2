/*
 * Displays one hero portrait in the battle squad UI and animates it in response to battle events.
 * BuildFromHeroIconInfo sets colors, avatar, level, class background and rarity frame from a
 * HeroIconInfo and subscribes to the hero's and owner's events; Awake must already have cached the
 * RectTransform and the child animators. PlayAttack and PlayDamage are coroutines that tween scale
 * and position around originalLocalPosition, which SetLocalPosition records, and they share an
 * animationsCount guard so only one runs at a time. Mana gains appear as floating text that adds
 * up while the latest text is fully opaque. Each start of the owner's turn may launch a glow that
 * pulses while the active ability is affordable.
 */
using UnityEngine;

namespace Battle.Visual
{
    using System.Collections.Generic;

    using Base;
    using Blocks;
    using Core;

    using Elsarex.Framework;

    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using Match3.Mechanics.Common;

    public class HeroIcon : MonoCached, IPointerDownHandler
    {
        private const float TAP_COOLDOWN = 1f;

        /// <summary>
        /// PlayAnimationForAll writes these values to each animator's "anim" integer: Idle 0,
        /// Attack 1, Damage 2. Reordering them changes what the animators receive.
        /// </summary>
        private enum AnimationType
        {
            Idle,
            Attack,
            Damage
        }

        /// <summary>
        /// Visual settings for one hero class, looked up by class in HeroesIconsManager. color
        /// tints the outline and attack sprites, colorLight tints the glow, the mana text colors
        /// style the floating mana numbers, and manaParticles is a prefab copied under
        /// manaParticlesParent.
        /// </summary>
        [System.Serializable]
        public class HeroIconInfo
        {
            public Transform manaParticles;
            public HeroClass heroClass = HeroClass.All;
            public Color color = Color.white;
            public Color colorLight = Color.white;
            public Color manaTextColor = Color.white;
            public Color manaTextOutlineColor = Color.black;
        }

        /// <summary>
        /// Settings for ManaGlowAnimation. The first image's current color is the start of the
        /// tween for every image. animationCurve shapes the fade-in over animationLength, and
        /// hideAnimationLength sets the linear fade-out. Loop wraps the time; Once holds it at the
        /// end.
        /// </summary>
        [System.Serializable]
        private class ManaGlowInfo
        {
            public Image[] images;
            public AnimationCurve animationCurve;

            public PlayMode playMode = PlayMode.Once;
            public float animationLength = 1f;
            public float hideAnimationLength = 1f;

            public enum PlayMode
            {
                Once, Loop
            }
        }

        [SerializeField]
        protected float attackAnimationTime = 1f;

        /// <summary>
        /// Offset reached at full attack progress, added to originalLocalPosition.
        /// BuildFromHeroIconInfo negates it for enemies, so (0, 50) becomes (0, -50).
        /// </summary>
        [SerializeField]
        protected Vector2 attackOffset = new Vector2(0f, 50f);

        /// <summary>
        /// Added to a scale of 1 in proportion to curved progress: 0.25 gives 1.25 when the curve
        /// reaches 1.
        /// </summary>
        [SerializeField]
        protected float attackScaleIncrease = 0.25f;

        [SerializeField]
        protected Image heroAvatar;

        [SerializeField]
        protected Image[] avatarOutline;

        [SerializeField]
        protected Image[] avatarGlow;

        [SerializeField]
        protected ManaBar manaBar;

        [SerializeField]
        private HeroIcon.ManaGlowInfo manaGlowInfo;

        /// <summary>
        /// ShowReceivedMana reads the mana text colors from this, so BuildFromHeroIconInfo has to
        /// run before any mana is shown.
        /// </summary>
        protected HeroIcon.HeroIconInfo selfIconInfo;

        protected Hero selfHero;

        protected float glowAlpha = 0f;

        [SerializeField]
        protected Image[] attackSpritesForFade;

        [SerializeField]
        protected Image damageOverlay;

        [SerializeField]
        protected float damageAnimationTime = 1f;

        [SerializeField]
        protected float damageAnimationDelay = 0.25f;

        [SerializeField]
        protected Vector2 damageOffset = new Vector2(0f, 10f);

        /// <summary>
        /// A negative value shrinks the icon on damage: -0.1 gives a scale of 0.9 when the curve
        /// reaches 1.
        /// </summary>
        [SerializeField]
        protected float damageScaleIncrease = -0.1f;

        [SerializeField]
        protected float attackAnimationDelay = 0;

        [SerializeField]
        protected AnimationCurve attackCurve;

        [SerializeField]
        protected AnimationCurve damageCurve;

        [SerializeField]
        protected AnimationCurve attackFadeCurve;

        [SerializeField]
        protected ParticleSystem[] attackLoopParticlesForStop;

        protected RectTransform rectTransform;

        /// <summary>
        /// Base of both the attack and damage tweens. Only SetLocalPosition sets it, so until then
        /// tweens move around zero.
        /// </summary>
        protected Vector3 originalLocalPosition = Vector3.zero;

        [SerializeField]
        private LifeBarDamageText manaTextPrefab;

        [SerializeField]
        private RectTransform manaTextPosition;

        /// <summary>
        /// Filled in Awake by RefreshAnimatorsList; the animators that PlayAnimationForAll drives.
        /// </summary>
        protected List<Animator> allAnimators = new List<Animator>();

        [SerializeField]
        private ClassGameObject[] backGrounds;

        [SerializeField]
        private Transform manaParticlesParent;

        [SerializeField]
        private Image[] rareFrames;

        [SerializeField]
        private Text levelText;

        /// <summary>
        /// Set above zero while PlayAttack or PlayDamage runs; either coroutine returns at once
        /// while it is positive.
        /// </summary>
        protected int animationsCount;

        [SerializeField]
        private Animator[] excludedAnimatorsList;

        protected List<Animator> excludedAnimators = new List<Animator>();

        protected bool isEnemy;

        protected TestAbilityExecutor abilityExecutor;

        /// <summary>
        /// The newest floating mana text; further gains are added to it while it is fully opaque.
        /// </summary>
        private LifeBarDamageText lastManaText;

        /// <summary>
        /// Running total shown on lastManaText. ShowReceivedMana resets it once that text no longer
        /// exists.
        /// </summary>
        private int lastManaInt;

        private HeroesSquadUI selfSquad;

        public RectTransform RectTransform
        {
            get
            {
                return rectTransform;
            }
        }

        public HeroClass SelfHeroClass
        {
            get
            {
                // A slot built without a hero reports HeroClass.All.
                return selfHero == null ? HeroClass.All : selfHero.Class;
            }
        }

        public Hero SelfHero
        {
            get
            {
                return selfHero;
            }
        }

        public bool IsSelfEnemy
        {
            get
            {
                return isEnemy;
            }
        }

        /// <summary>
        /// Changes only the alpha, keeping the RGB that BuildFromHeroIconInfo gave the glow images.
        /// </summary>
        public float GlowAlpha
        {
            get
            {
                return glowAlpha;
            }
            set
            {
                glowAlpha = value;
                foreach (var image in avatarGlow)
                {
                    var color = image.color;
                    color.a = glowAlpha;
                    image.color = color;
                }
            }
        }

        private float AttackAlpha
        {
            set
            {
                foreach (var image in attackSpritesForFade)
                {
                    var color = image.color;
                    color.a = value;
                    image.color = color;
                }
            }
        }

        /// <summary>
        /// Replaces the whole color, alpha included, so the attack sprites take info.color's alpha
        /// until AttackAlpha is set again.
        /// </summary>
        private Color AttackColor
        {
            set
            {
                foreach (var image in attackSpritesForFade)
                {
                    image.color = value;
                }
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Until this is called, OnNegativeAdd and OnNegativeRemove return at once.
        /// </summary>
        public void LinkWithSquadUI(HeroesSquadUI squad)
        {
            selfSquad = squad;

            RefreshParamsByPosition();
        }

        public void RefreshParamsByPosition()
        {
            if (manaBar != null)
            {
                manaBar.RefreshParamsByPosition();
            }
        }

        public void BuildFromHeroIconInfo(HeroIcon.HeroIconInfo info, Hero hero, bool isEnemy)
        {
            this.isEnemy = isEnemy;
            selfIconInfo = info;
            selfHero = hero;
            if (hero != null)
            {
                // Each start of the owner's turn may launch the mana glow in Owner_OnTurnStart.
                hero.Owner.OnTurnStart += Owner_OnTurnStart;
            }
            if (manaBar != null)
            {
                manaBar.SetHero(selfHero, info);
            }

            foreach (var image in avatarOutline)
            {
                image.color = info.color;
            }

            foreach (var image in avatarGlow)
            {
                image.color = info.colorLight;
            }

            // The colors above carry the alpha of info.colorLight; this hides the glow until
            // GlowAlpha is raised.
            GlowAlpha = 0f;

            AttackColor = info.color;

            if (hero != null)
            {
                var sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(hero.Info.BaseHero, hero.Info, GameObjectsImagesUtils.HeroImageType.Icon);
                heroAvatar.sprite = sprite;
                // The level is stored from zero, so a CurrentLevel of 0 displays as "1".
                levelText.text = (hero.Info.CurrentLevel + 1).ToString();
            }
            else
            {
                levelText.text = string.Empty;
            }

            // Runs even for empty slots, so every HeroIconInfo, including the empty-slot one,
            // needs a manaParticles prefab.
            var particles = (Transform)Instantiate(info.manaParticles);
            particles.SetParent(manaParticlesParent, false);
            particles.localPosition = Vector3.zero;

            if (isEnemy)
            {
                // Negated on each call, so building the same icon twice as an enemy restores the
                // original sign.
                attackOffset *= -1;
                damageOffset *= -1;
            }

            // GetBgGameObject returns a fresh copy for the class. Giving it the avatar's sibling
            // index pushes the avatar one place later, so the background draws behind it.
            var bgGameObject = GetBgGameObject(info.heroClass);

            var bgTransform = bgGameObject.transform;
            var avatarTransform = heroAvatar.transform;

            bgTransform.SetParent(avatarTransform.parent, false);
            bgTransform.localPosition = avatarTransform.localPosition;
            bgTransform.SetSiblingIndex(avatarTransform.GetSiblingIndex());

            foreach (var rareFrame in rareFrames)
            {
                rareFrame.gameObject.SetActive(false);
            }

            // Frame index: 4 for heroes with EarnType.None; 0, 1, 2 and 3 for Common, Rare, Epic
            // and Legendary; 0 for other rarities. An empty slot gets 4 when it is an enemy in a
            // GameOffline game and 0 otherwise. rareFrames therefore needs five entries whenever
            // index 4 can occur.
            int index = 0;
            if (hero != null)
            {
                if (hero.Info.BaseHero.EarnType == EarnType.None)
                {
                    index = 4;
                }
                else
                {
                    switch (hero.Info.BaseHero.Rarity)
                    {
                        case Rarity.Common:
                            {
                                index = 0;
                                break;
                            }
                        case Rarity.Rare:
                            {
                                index = 1;
                                break;
                            }
                        case Rarity.Epic:
                            {
                                index = 2;
                                break;
                            }
                        case Rarity.Legendary:
                            {
                                index = 3;
                                break;
                            }
                        default:
                            {
                                index = 0;
                                break;
                            }
                    }
                }
            }
            else
            {
                if (isEnemy && Game.Instance is GameOffline)
                {
                    index = 4;
                }
            }
            rareFrames[index].gameObject.SetActive(true);

            if (hero != null)
            {
                // Removing before adding keeps one subscription per handler even when the icon is
                // built again for the same hero.
                hero.OnNegativeEffectAdd -= OnNegativeAdd;
                hero.OnNegativeEffectAdd += OnNegativeAdd;
                hero.OnNegativeEffectRemove -= OnNegativeRemove;
                hero.OnNegativeEffectRemove += OnNegativeRemove;

                // Effects raised on the owning player reach this icon through the same handlers as
                // the hero's own.
                hero.Owner.OnNegativeEffectAdd -= OnNegativeAdd;
                hero.Owner.OnNegativeEffectAdd += OnNegativeAdd;
                hero.Owner.OnNegativeEffectRemove -= OnNegativeRemove;
                hero.Owner.OnNegativeEffectRemove += OnNegativeRemove;
            }
        }

        void OnNegativeAdd(ICancellable negativeEffect)
        {
            if (selfSquad == null)
            {
                return;
            }

            if (negativeEffect is BleedingInjuryMechanics)
            {
            }
        }

        void OnNegativeRemove(ICancellable negativeEffect)
        {
            if (selfSquad == null)
            {
                return;
            }

            if (negativeEffect is BleedingInjuryMechanics)
            {
            }
        }

        /// <summary>
        /// Bleeding is the default. A mechanics whose Animation is one of the two named poison
        /// animations is shown as Poison, and a null Animation stays Bleeding.
        /// </summary>
        private HeroesIconsManager.IconEffectVisualType GetTypeOfBleeding(BleedingInjuryMechanics negativeEffect)
        {
            var type = HeroesIconsManager.IconEffectVisualType.Bleeding;
            var anim = negativeEffect.Animation;
            if (anim != null)
                switch (anim)
                {
                    case "ShowTaskPlagueCloud":
                    case "ShowTaskVolleyOfPoisonArrows":
                    {
                        type = HeroesIconsManager.IconEffectVisualType.Poison;
                        break;
                    }
                }
            return type;
        }

        public void SetLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
            // Reads the value back from the transform so the tween base matches what Unity
            // actually stored.
            originalLocalPosition = transform.localPosition;
        }

        public void ReceiveMana(int mana)
        {
            // Zero is accepted and shows "+0"; negative amounts such as -1 are ignored entirely.
            if (mana > -1)
            {
                StartCoroutine(ShowReceivedMana(mana));
            }
        }

        public void SyncMana()
        {
            if (manaBar != null)
            {
                manaBar.SyncMana();
            }
        }

        /// <summary>
        /// Shows a floating "+N" text and passes the gain to the mana bar. If the previous text no
        /// longer exists, the total is reset. After one frame, a new text is spawned when there is
        /// none or it has started fading. Otherwise the gain is added to it: +3 then +2 while the
        /// first text is still opaque reads "+5". The mana bar always gets only this call's amount.
        /// </summary>
        private System.Collections.IEnumerator ShowReceivedMana(int mana)
        {
            if (lastManaText == null)
            {
                lastManaInt = 0;
            }
            yield return null;
            if (lastManaText == null || !Mathf.Approximately(lastManaText.Alpha, 1f))
            {
                if (manaTextPrefab != null && manaTextPosition != null)
                {
                    var effect = Instantiate(manaTextPrefab);
                    effect.SetText("+" + mana);
                    effect.SetColor(selfIconInfo.manaTextColor, selfIconInfo.manaTextOutlineColor);
                    effect.transform.SetParent(manaTextPosition, false);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.localPosition = Vector3.zero;
                    lastManaText = effect;
                    lastManaInt = mana;
                    // The sound plays only when a new text is spawned, not when gains are added to
                    // an existing one.
                    Sounds.PlaySound("mana_gain", 0f, 0.35f);
                }
            }
            else
            {
                lastManaText.SetText("+" + (lastManaInt += mana));
            }

            // manaBar is null-checked here, as elsewhere in this class.
            if (manaBar != null)
            {
                manaBar.ReceiveMana(mana);
            }
        }

        /// <summary>
        /// Runs in three phases. First it fades or pulses the glow in while the owner is the active
        /// player, the animation queue is done and the active ability's cost fits in manaBar.Mana.
        /// Then it fades out, going back to the first phase if that condition holds again. Finally
        /// it waits out the owner's turn, restarting if the condition holds, and ends once the
        /// active player changes. manaBar must be assigned, since it is read without a null check.
        /// </summary>
        private System.Collections.IEnumerator ManaGlowAnimation()
        {
            while (true)
            {
                float time = 0f;
                var from = manaGlowInfo.images[0].color;
                var to = new Color(from.r, from.g, from.b, 1f);
                while (Game.Instance != null && selfHero != null && Game.Instance.ActivePlayer == selfHero.Owner && AnimationsQueue.Instance != null && AnimationsQueue.Instance.AnimationsDone && selfHero.AbilityActive != null && selfHero.AbilityActive.Mechanics != null && selfHero.AbilityActive.ManaCost <= manaBar.Mana)
                {
                    yield return null;
                    switch (manaGlowInfo.playMode)
                    {
                        case ManaGlowInfo.PlayMode.Loop:
                            {
                                // With a length of 1, a time of 0.9 plus a 0.2 frame wraps to 0.1
                                // in Loop. Once clamps it to 1 and holds the curve's last value.
                                time = Mathf.Repeat(time + Time.deltaTime, manaGlowInfo.animationLength);
                                break;
                            }
                        default:
                            {
                                time = Mathf.Clamp(time + Time.deltaTime, 0f, manaGlowInfo.animationLength);
                                break;
                            }
                    }
                    // The curve is evaluated on progress from 0 to 1, so its time axis is
                    // independent of animationLength.
                    var color = Color.Lerp(from, to, manaGlowInfo.animationCurve.Evaluate(time / manaGlowInfo.animationLength));
                    for (int i = 0, l = manaGlowInfo.images.Length; i < l; i++)
                    {
                        manaGlowInfo.images[i].color = color;
                    }
                }

                time = 0f;

                // The fade-out starts from whatever color the pulse left, not from full alpha.
                from = manaGlowInfo.images[0].color;
                to = new Color(from.r, from.g, from.b, 0f);
                var restart = false;
                while (time < manaGlowInfo.hideAnimationLength)
                {
                    yield return null;
                    if (Game.Instance != null && selfHero != null && Game.Instance.ActivePlayer == selfHero.Owner && AnimationsQueue.Instance != null && AnimationsQueue.Instance.AnimationsDone && selfHero.AbilityActive != null && selfHero.AbilityActive.Mechanics != null && selfHero.AbilityActive.ManaCost <= manaBar.Mana)
                    {
                        restart = true;
                        break;
                    }
                    time = Mathf.Clamp(time + Time.deltaTime, 0f, manaGlowInfo.hideAnimationLength);
                    var color = Color.Lerp(from, to, time / manaGlowInfo.hideAnimationLength);
                    for (int i = 0, l = manaGlowInfo.images.Length; i < l; i++)
                    {
                        manaGlowInfo.images[i].color = color;
                    }
                }

                if (restart)
                {
                    continue;
                }

                while (Game.Instance != null && selfHero != null && Game.Instance.ActivePlayer == selfHero.Owner)
                {
                    yield return null;
                    if (Game.Instance != null && selfHero != null && Game.Instance.ActivePlayer == selfHero.Owner && AnimationsQueue.Instance != null && AnimationsQueue.Instance.AnimationsDone && selfHero.AbilityActive != null && selfHero.AbilityActive.Mechanics != null && selfHero.AbilityActive.ManaCost <= manaBar.Mana)
                    {
                        restart = true;
                        break;
                    }
                }

                // Reached only when the turn passed without the condition becoming true again.
                if (!restart)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Hides the attack sprites, waits attackAnimationDelay, moves the icon to the front and
        /// plays the attack animators and particles. It then tweens for attackAnimationTime and
        /// finishes with PlayIdle. Example with default values: halfway through, raw progress is
        /// 0.5; if attackCurve maps it to 0.8, the scale is 1.2 and the offset is (0, 40) for an
        /// ally.
        /// </summary>
        public System.Collections.IEnumerator PlayAttack()
        {
            if (animationsCount > 0)
            {
                yield break;
            }

            animationsCount++;

            AttackAlpha = 0f;

            // Counted down by frame time; a zero delay skips the wait without yielding.
            float time = attackAnimationDelay;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            // Drawing order follows sibling order in UI, so the last sibling draws above the other
            // icons.
            rectTransform.SetAsLastSibling();

            foreach (var particle in attackLoopParticlesForStop)
            {
                particle.Play();
            }

            PlayAnimationForAll(AnimationType.Attack);
            time = 0f;

            // The final frame overshoots the duration, so progress is clamped to 1 and the end
            // pose is reached exactly.
            while (time <= attackAnimationTime)
            {
                time += Time.deltaTime;
                var t = time / attackAnimationTime;
                if (t > 1)
                {
                    t = 1;
                }
                // The fade uses linear progress saved before attackCurve reshapes t.
                var attackAlphaT = t;
                if (attackCurve != null)
                {
                    t = attackCurve.Evaluate(t);
                }
                var scale = t * attackScaleIncrease;
                transform.localScale = new Vector3(1 + scale, 1 + scale, 1);

                var pos = (Vector3)(attackOffset * t);
                pos.x += originalLocalPosition.x;
                pos.y += originalLocalPosition.y;
                pos.z += originalLocalPosition.z;
                transform.localPosition = pos;

                if (attackFadeCurve != null)
                {
                    attackAlphaT = attackFadeCurve.Evaluate(attackAlphaT);
                }
                AttackAlpha = attackAlphaT;

                yield return null;
            }

            foreach (var particle in attackLoopParticlesForStop)
            {
                particle.Stop();
            }

            animationsCount--;
            PlayIdle();
        }

        /// <summary>
        /// Mirrors PlayAttack for a hit. The icon goes to the back, the damage animators play, and
        /// the overlay alpha follows the same curved progress as scale and offset. The overlay
        /// keeps its last alpha afterwards, while the attack sprites are hidden.
        /// </summary>
        public System.Collections.IEnumerator PlayDamage()
        {
            if (animationsCount > 0)
            {
                yield break;
            }

            animationsCount++;

            float time = damageAnimationDelay;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            rectTransform.SetAsFirstSibling();

            PlayAnimationForAll(AnimationType.Damage);
            time = 0f;

            while (time <= damageAnimationTime)
            {
                time += Time.deltaTime;
                var t = time / damageAnimationTime;
                if (t > 1)
                {
                    t = 1;
                }
                if (damageCurve != null)
                {
                    t = damageCurve.Evaluate(t);
                }
                var scale = t * damageScaleIncrease;
                transform.localScale = new Vector3(1 + scale, 1 + scale, 1);

                var pos = (Vector3)(damageOffset * t);
                pos.x += originalLocalPosition.x;
                pos.y += originalLocalPosition.y;
                pos.z += originalLocalPosition.z;
                transform.localPosition = pos;

                var c = damageOverlay.color;
                c.a = t;
                damageOverlay.color = c;

                yield return null;
            }

            AttackAlpha = 0f;

            animationsCount--;
            PlayIdle();
        }

        protected GameObject GetBgGameObject(HeroClass @class)
        {
            foreach (var classGameObject in backGrounds)
            {
                if (classGameObject.Class == @class)
                {
                    // Returns a copy of the first entry whose class matches, or null when no entry
                    // matches.
                    return Instantiate(classGameObject.gameObject);
                }
            }

            return null;
        }

        void Owner_OnTurnStart()
        {
            // selfHero is set here because this handler is only subscribed when a hero is given.
            // Coroutines cannot start on an inactive GameObject, so activeInHierarchy is checked
            // too.
            if (manaGlowInfo != null && manaGlowInfo.images != null && manaGlowInfo.images.Length > 0 && manaGlowInfo.images[0] != null && manaGlowInfo.animationCurve != null && selfHero.AbilityActive != null && selfHero.AbilityActive.Mechanics != null && gameObject.activeInHierarchy)
            {
                StartCoroutine(ManaGlowAnimation());
            }
        }

        void PlayIdle()
        {
            // Goes back to the bottom of the sibling order, behind the other icons.
            rectTransform.SetAsFirstSibling();

            PlayAnimationForAll(AnimationType.Idle);
        }

        private void RefreshAnimatorsList()
        {
            // GetComponentsInChildren includes this GameObject's own Animator and skips inactive
            // children.
            var animators = new List<Animator>(gameObject.GetComponentsInChildren<Animator>());
            for (int i = 0; i < animators.Count; i++)
            {
                if (excludedAnimators.Contains(animators[i]))
                {
                    animators.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the loop on the element that moved into
                    // this index.
                    i--;
                }
            }

            allAnimators = animators;
        }

        private void PlayAnimationForAll(AnimationType animationType)
        {
            var hash = Animator.StringToHash("null");
            foreach (var animator in allAnimators)
            {
                // Only animators whose layer 0 has a state named "null" are driven. "anim" is set
                // first, and then that state restarts from its beginning.
                if (animator.HasState(0, hash))
                {
                    animator.SetInteger("anim", (int)animationType);
                    animator.Play(hash);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Cached before PlayIdle below, which needs it for SetAsFirstSibling.
            rectTransform = GetComponent<RectTransform>();
            // Must be filled before RefreshAnimatorsList, which filters against it.
            excludedAnimators = new List<Animator>(excludedAnimatorsList);

            RefreshAnimatorsList();
            PlayIdle();
        }

        void Start()
        {
            // Runs again after every Awake, once LinkWithSquadUI may already have done the same.
            RefreshParamsByPosition();
        }
    }
}
