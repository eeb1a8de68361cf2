/*
 * Shows a hero's mana on a slider tinted with the hero's colour. SetHero calls Build, which reads
 * the mana values, colours the gradient and subscribes to the owner's active-ability event. Heroes
 * without an active ability get an empty bar and no subscription. Each change goes through
 * StartAnimation, which stops the running tween and eases the shown value through
 * ShowCurrentState. ShowCurrentState also toggles the glow and the avatar animation. SyncMana
 * corrects drift once no runes are flying.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Battle;
using Game.Battle.Visual;
using UnityEngine;
using UnityEngine.UI;

public class ManaBar : MonoBehaviour
{
    [SerializeField]
    private Slider manaBar;

    [SerializeField]
    private float animationLength = 0.25f;

    [SerializeField]
    private Gradient barGradient;

    [SerializeField]
    private Image barGlowImage;

    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private RectTransform manaGlowClipRect;

    [SerializeField]
    private Material manaGlowParticlesMaterial;

    [SerializeField]
    private Animator manaGlowAvatarAnimation;

    private Material manaGlowParticlesMaterialOverride;

    private Hero hero;

    /// <summary>
    /// Target mana of the running or last animation, clamped to ManaMax. The value currently shown
    /// is Mana.
    /// </summary>
    private int mana;

    private int manaMax;
    
    private int manaCost = 1;

    private int activations;

    private int manaRemainder;

    private float size;

    private HeroIcon.HeroIconInfo info;
    
    private List<Image> glowImages = new List<Image>();
    /// <summary>
    /// The running tween. Owner_OnActiveAbility compares against it to tell whether another change
    /// has started since.
    /// </summary>
    private IEnumerator animation;
    private bool isManaGlowAvatarAnimationPlay = false;

    public int Mana { get; private set; }


    public void SetHero(Hero hero, HeroIcon.HeroIconInfo info)
    {
        this.hero = hero;
        this.info = info;

        Build();
    }

    /// <summary>
    /// Adds to the target rather than the shown value, so gains in quick succession accumulate.
    /// </summary>
    public void ReceiveMana(int mana)
    {
        this.StartAnimation(this.mana + mana);
    }
    
    public void SyncMana()
    {
        if (hero != null)
        {
            StartCoroutine(SyncManaAfterAnimations());
        }
    }

    public void RefreshParamsByPosition()
    {
    }

    /// <summary>
    /// Waits until RuneVisual.RunesFly is zero so that mana still in flight is not counted as
    /// drift.
    /// </summary>
    private IEnumerator SyncManaAfterAnimations()
    {
        while (RuneVisual.RunesFly > 0)
        {
            yield return null;
        }

        if (Mathf.Min(hero.Mana, hero.ManaMax) != mana && this != null)
        {
            Debug.LogWarningF("Visual mana ({0}) != logic mana ({1}) of hero {2}", mana, hero.Mana, hero);
            StartAnimation(hero.Mana);
        }
    }

    private void Build()
    {
        //Если нет ульты - выключаем полоску маны и логику
        if (hero == null || hero.AbilityActive == null || hero.AbilityActive.Mechanics == null)
        {
            ShowCurrentState(0);
            return;
        }

        mana = hero.Mana;
        manaMax = hero.ManaMax;
        // Cost is at least 1, so the division below never divides by zero. For example, max 100
        // and cost 30 give 3 activations with remainder 10.
        manaCost = Mathf.Max(1, hero.AbilityActive.ManaCost);
        activations = manaMax / manaCost;
        manaRemainder = manaMax - activations * manaCost;

        var gradientColorFrom = (Color32)info.color;
        var gradientColorTo = (Color32)info.color;
        float darkenAmount = 0.6f;
        // Darkens the start colour to 60% per channel, e.g. red 200 becomes 120, so the gradient
        // runs from dark to the full hero colour.
        gradientColorFrom.r = (byte)(gradientColorFrom.r * darkenAmount);
        gradientColorFrom.g = (byte)(gradientColorFrom.g * darkenAmount);
        gradientColorFrom.b = (byte)(gradientColorFrom.b * darkenAmount);
        barGradient.SetColors(gradientColorFrom, gradientColorTo);
        barGlowImage.color = info.colorLight;

        if (activations > 0)
        {
            float width = (manaBar.transform as RectTransform).rect.width;
            // Fraction of the bar covered by whole activations, e.g. 90/100 = 0.9, split into
            // equal segments, one per activation.
            float manaWidth = (float) (manaMax - manaRemainder) / manaMax;
            float pos = -width * 0.5f;

            width *= manaWidth;
            size = width / activations;
            pos += size * 0.5f;
        }
        
        ShowCurrentState(this.mana);

        hero.Owner.OnActiveAbility += Owner_OnActiveAbility;
    }

    private void Awake()
    {
    }

    private void OnDestroy()
    {
        if (hero != null)
        {
            if (hero.Owner != null)
            {
                hero.Owner.OnActiveAbility -= Owner_OnActiveAbility;
            }
        }
    }

    private void Owner_OnActiveAbility(Hero caster, Hero target, Ability ability)
    {
        if (caster == hero)
        {
            StartAnimation(0);
            var anim = animation;

            // Drains the bar at cast, then refills it to the hero's mana after the ability
            // animation minus half a second, waiting at least one second. The refill is skipped if
            // another animation has started in the meantime.
            Coroutiner.InvokeAfterDelay(Mathf.Max(ability.AnimationDuration - 0.5f, 1f), () =>
            {
                if (this == null) return;

                if (animation == null || animation == anim)
                {
                    StartAnimation(hero.Mana);
                }
            });
        }
    }

    private void ShowCurrentState(int mana)
    {
        if (hero == null || hero.AbilityActive == null || hero.AbilityActive.Mechanics == null)
        {
            manaBar.normalizedValue = 0f;
            for (int i = 0, n = glowImages.Count; i < n; i++)
            {
                glowImages[i].enabled = false;
            }

            return;
        }
        
        this.Mana = mana;
        var value = (float)mana / (float) manaMax;
        manaBar.normalizedValue = value;

        if (manaGlowAvatarAnimation != null)
        {
            // The avatar triggers fire only when the full threshold is crossed, tracked by
            // isManaGlowAvatarAnimationPlay, so they are not re-sent every frame.
            if (value >= 0.999f)
            {
                if (!this.isManaGlowAvatarAnimationPlay)
                {
                    manaGlowAvatarAnimation.ResetTrigger("stop");
                    manaGlowAvatarAnimation.SetTrigger("start");
                    this.isManaGlowAvatarAnimationPlay = true;
                }
            }
            else
            {
                if (this.isManaGlowAvatarAnimationPlay)
                {
                    manaGlowAvatarAnimation.ResetTrigger("start");
                    manaGlowAvatarAnimation.SetTrigger("stop");
                    this.isManaGlowAvatarAnimationPlay = false;
                }
            }
        }

        barGlowImage.enabled = value > 0.001f;
    }

    private void StartAnimation(int mana)
    {
        if (animation != null)
        {
            if (this != null)
            {
                StopCoroutine(this.animation);
            }
        }

        // The tween starts from the previous target, not from the value currently shown.
        var value = this.mana;
        this.mana = mana;
        this.mana = Mathf.Min(this.mana, hero.ManaMax);

        //Мы можем перезапустить StartAnimation для уже отключенного объекта во время первичного вызова all visible components, но строчки кода выполняться не будут
        if (this != null)
        {
            // this != null is false for a destroyed component, so no coroutine is started in that
            // case.
            StartCoroutine(this.animation = Animation(value, this.mana));
        }
    }

    private IEnumerator Animation(int from, int mana)
    {
        var time = 0f;

        while (time < animationLength)
        {
            yield return null;
			
			if (this == null)
			{
				yield break;
			}

            time += Time.deltaTime;
            // Curve-shaped progress over animationLength seconds. The step after the loop always
            // shows the exact target.
            var weight = curve.Evaluate(Mathf.Clamp01(time / animationLength));
            ShowCurrentState(Mathf.RoundToInt(Mathf.LerpClamp(from, this.mana, weight)));
        }

        this.ShowCurrentState(this.mana);
        animation = null;
    }
}
