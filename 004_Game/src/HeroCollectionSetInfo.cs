/*
 * A popup above a set card that explains the set's bonus. Build fills in the effect icon and
 * value. It picks the bottom message from whether the set is full and whether any of its heroes
 * can still gain rarity. For a full set, it fills the bonus ladder from the effect formula's
 * coefficients and highlights the tier for the set's current rarity. Both build methods capture
 * the toner alpha before ShowHideAnimation unfolds the window. CloseRoutine plays the same
 * animation backwards, then closes and destroys the window.
 */
using Game.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionSetInfo : SimpleWindow
{
    private const string SQUAD_DESCR_KEY = "squad set info";
    private const string SET_IS_NOT_FULL = "get_full_set_to_get_bonus";
    private const string UPGRADE_HEROES = "upgrade_heroes_to_increase_bonus";
    private const string SET_HAS_MAX_QUALITY = "set_has_max_quality";

    /// <summary>
    /// Scaled on Y only during show and hide.
    /// </summary>
    [SerializeField] private RectTransform windowRoot;
    [SerializeField] private Image tonerImageTop;
    [SerializeField] private Image tonerImageBottom;
    [SerializeField] private Graphic inputBlockerArea;
    [SerializeField] private Text descriptionTopText;
    [SerializeField] private Text descriptionBottomText;
    [SerializeField] private Image effectIconImage;
    [SerializeField] private Text effectValueText;
    [SerializeField] private AnimationCurve showHideScaleCurve;
    [SerializeField] private AnimationCurve showHideTonerAlphaCurve;
    /// <summary>
    /// Chooses whether the toner images sit above or below the card bounds.
    /// </summary>
    [SerializeField] private bool isUpperAlign;

    [Header("Progress Panel")]
    [SerializeField] private GameObject progressPanel;
    [SerializeField] private Slider slider;
    /// <summary>
    /// One text per bonus tier. colors needs two entries: colors[0] for the current tier and
    /// colors[1] for later tiers.
    /// </summary>
    [SerializeField] private Text[] bonuses;
    [SerializeField] private Color[] colors;

    [SerializeField] private float showHideAnimationTime = 0.25f;

    /// <summary>
    /// The toner's authored alpha. Every animation frame multiplies it by the curve value.
    /// </summary>
    private float tonerAlphaSource;

    public override bool CanHideOtherWindows
    {
        get { return false; }
    }

    public void Build(SetOfHeroesSettings heroesSet, string effectValue, Sprite effectIcon, Rect visualBounds)
    {
        this.effectIconImage.sprite = effectIcon;
        this.effectValueText.text = effectValue;
        Localization.Localizer.LocalizeAndShow(this.descriptionTopText, heroesSet.FirstDescrLocKey);

        // The player's progress record for these settings, matched by id.
        var hroSet = Local.PlayerProgress.Instance.SetsOfHeroes.FirstOrDefault(s => s.settings.Id == heroesSet.Id);

        bool isFull = Local.PlayerProgress.Instance.IsHeroSetFull(hroSet);

        // True when no hero in the set can have its rarity upgraded.
        bool hasMaxQuality = !hroSet.Heroes.Any(h => Local.PlayerProgress.Instance.CanUpgradeRarity(
            HeroSettings.AllInstances.FirstOrDefault(hero => hero.Id == h)));

        // Not full gives the "get full set" message. Full with max quality gives the max message.
        // Full otherwise gives the upgrade message.
        var messageKey = !isFull ? SET_IS_NOT_FULL : hasMaxQuality ? SET_HAS_MAX_QUALITY : UPGRADE_HEROES;

        Localization.Localizer.LocalizeAndShow(this.descriptionBottomText, messageKey, effectValue);

        this.progressPanel.SetActive(isFull);
        if (!isFull)
        {
            // Centered, because the progress panel is hidden when the set is not full.
            descriptionBottomText.alignment = TextAnchor.MiddleCenter;
        }
        else
        {
            Effect effect = heroesSet.Effect;
            var h = Local.PlayerProgress.Instance.GetPlayersHeroById(hroSet.settings.Heroes.FirstOrDefault());
            // Each coefficient of the effect formula becomes one bonus value, formatted with the
            // effect's format string and matched to a text by index. There must be at least as
            // many values as bonus texts.
            var changeValues = (from c in FormulaManager.GetFormula(effect.ValueFormula, h, null, null, Local.PlayerProgress.Instance, null).Settings.Coefs select Convert.ToSingle(c)).ToArray();
            IEnumerable<string> values = from c in changeValues
                                         select string.Format(effect.Formatting, c);

            var rarity = Local.PlayerProgress.Instance.GetHeroesSetRarity(heroesSet);
            // Index of the set's current rarity tier. Texts before it become fully transparent.
            var index = RarityInfo<HeroSettings>.GetRarityIndex(rarity);

            for (var i = 0; i < bonuses.Length; i++)
            {
                var bonus = bonuses[i];
                bonus.text = values.ToArray()[i];

                if (i < index)
                {
                    var color = Color.black;
                    color.a = 0f;
                    bonus.color = color;
                }
                else if (i == index)
                {
                    bonus.color = colors[0];
                }
                else
                {
                    bonus.color = colors[1];
                }
            }

            // For example, with 4 texts and index 1 the slider shows 2/4 = 0.5.
            slider.normalizedValue = (index + 1) / (float)bonuses.Length;
        }
        
        // Captured before the animation starts, because the animation's first step sets alpha from
        // this value and would otherwise read zero.
        this.tonerAlphaSource = this.tonerImageTop.color.a;

        ConfigureToner(visualBounds);

        StartCoroutine(ShowHideAnimation(true, null));
    }

    /// <summary>
    /// Sets only the top text. The toner is not moved or resized.
    /// </summary>
    public void BuildForSquad(Rect visualBounds)
    {
        Localization.Localizer.LocalizeAndShow(this.descriptionTopText, SQUAD_DESCR_KEY);

        this.tonerAlphaSource = this.tonerImageTop.color.a;

        StartCoroutine(ShowHideAnimation(true, null));
    }

    protected override IEnumerator CloseRoutine()
    {
        return ShowHideAnimation(false, () =>
        {
            this.TrySetClosed();
            this.TryDestroy();
        });
    }

    /// <summary>
    /// Places the toners on one side of the bounds depending on isUpperAlign. The input blocker is
    /// sized to cover the bounds.
    /// </summary>
    private void ConfigureToner(Rect bounds)
    {
        tonerImageTop.rectTransform.anchoredPosition = new Vector2(0, isUpperAlign ? bounds.height : 0);
        tonerImageBottom.rectTransform.anchoredPosition = new Vector2(0, isUpperAlign ? 0 : -bounds.height);

        tonerImageTop.rectTransform.sizeDelta = new Vector2(bounds.width, 1920);
        tonerImageBottom.rectTransform.sizeDelta = new Vector2(bounds.width, 1920);

        inputBlockerArea.rectTransform.anchoredPosition = new Vector2(0, 0);
        inputBlockerArea.rectTransform.sizeDelta = new Vector2(bounds.width, bounds.height);
    }

    private IEnumerator ShowHideAnimation(bool isShow, Action onPostAnimation)
    {
        var tr = this.windowRoot;

        // Show starts from zero scale and no toner; hide starts from full scale and toner.
        tr.localScale = (isShow ? Vector3.zero : Vector3.one);
        SetTonerAlphaScale(isShow ? 0 : 1);

        //wait till the next frame because anchors calculations need 1 frame to update
        yield return null;

        float elapsed = 0;
        float time = this.showHideAnimationTime;

        // t rises from 0 to 1 over showHideAnimationTime and is reversed for hide. For example,
        // with a time of 0.25 and 0.1 elapsed, t is 0.4 when showing and 0.6 when hiding. Each
        // curve then maps t.
        while (elapsed < time)
        {
            // Stops if the window root is destroyed. The callback is not invoked in that case.
            if (tr == null) yield break;

            elapsed += Time.deltaTime;

            float t = elapsed / time;
            if (t > 1) t = 1;
            if (!isShow) t = 1 - t;

            float scale_t = t;
            float alpha_t = t;

            if (this.showHideScaleCurve != null)
            {
                scale_t = this.showHideScaleCurve.Evaluate(t);
            }

            if (this.showHideTonerAlphaCurve != null)
            {
                alpha_t = this.showHideTonerAlphaCurve.Evaluate(t);
            }

            // X and Z stay at 1, so the window unfolds vertically.
            tr.localScale = new Vector3(1, scale_t, 1);
            SetTonerAlphaScale(alpha_t);

            yield return null;
        }

        if (onPostAnimation != null)
        {
            onPostAnimation();
        }
    }

    /// <summary>
    /// Both toners take the top image's color with its alpha scaled.
    /// </summary>
    private void SetTonerAlphaScale(float alphaScale)
    {
        var color = tonerImageTop.color;
        color.a = alphaScale * tonerAlphaSource;

        tonerImageTop.color = color;
        tonerImageBottom.color = color;
    }
}
