/*
 * A squad slot icon with three mutually exclusive states (hero, empty, locked), each showing only
 * its own root, plus a level bar. PlayExpAnimation sets the starting bar and level and then arms
 * Update. Over EXP_ANIMATION_TIME seconds, Update moves the bar toward targetExp relative to
 * totalExperience and finally shows the new level.
 */
using Local;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;
using Game;
using Game.Settings;

public class HeroCollectionSquadIcon : HeroCollectionIconBase
{
    [SerializeField] protected RectTransform heroInfoRoot;
    [SerializeField] protected RectTransform emptyRoot;
    [SerializeField] protected RectTransform lockedRoot;

    [SerializeField] protected Slider levelProgress;
    [SerializeField] protected Image zoomIcon;
    
    /// <summary>
    /// Copied to clones in CopyValuesFromOriginal.
    /// </summary>
    public int SlotId
    {
        get;
        set;
    }

    public bool IsZoomIconVisible
    {
        get { return this.zoomIcon != null && this.zoomIcon.enabled; }
        set { if (this.zoomIcon != null) this.zoomIcon.enabled = value; }
    }

    public override void CopyValuesFromOriginal(ScrollRectSnapExtendedClonableObject original)
    {
        base.CopyValuesFromOriginal(original);

        var org = original.GetComponent<HeroCollectionSquadIcon>();
        if (org != null)
        {
            this.SlotId = org.SlotId;
        }
    }

    public override void BuildForHero(HeroProgress hero, HeroSettings baseHero)
    {
        heroInfoRoot.gameObject.SetActive(true);
        emptyRoot.gameObject.SetActive(false);
        lockedRoot.gameObject.SetActive(false);

        base.BuildForHero(hero, baseHero);

        // Shows the hero's normalized experience, or zero when there is no progress.
        if (SelfHeroLocal != null)
        {
            levelProgress.normalizedValue = SelfHeroLocal.NormalizedExpirience;
        }
        else
        {
            levelProgress.normalizedValue = 0;
        }
    }

    public override void BuildEmpty()
    {
        heroInfoRoot.gameObject.SetActive(false);
        emptyRoot.gameObject.SetActive(true);
        lockedRoot.gameObject.SetActive(false);

        if (evolutionPossibleIndicator != null)
        {
            evolutionPossibleIndicator.SetActive(false);
        }

        base.BuildEmpty();
    }

    public override void BuildLocked()
    {
        heroInfoRoot.gameObject.SetActive(false);
        emptyRoot.gameObject.SetActive(false);
        lockedRoot.gameObject.SetActive(true);
        base.BuildLocked();
    }

    public void SetHeroLevelAndExp(float level, float normilzedExpProgress)
    {
        levelProgress.normalizedValue = normilzedExpProgress;
        // Levels are stored from zero, so one is added for display.
        levelText.text = (level + 1).ToString();
    }

    private float animTime;
    private bool isAnimating;
    public static float EXP_ANIMATION_TIME = 1f;
    private int exp;
    private int targetExp;
    private int targetLevel;
    private int totalExperience;

    public void PlayExpAnimation(int prevLevel, int exp, int targetExp, int totalExperience, int currLevel)
    {
        // The start value uses GetNormalizedExperience, while Update divides by totalExperience.
        levelProgress.normalizedValue = HeroProgress.GetNormalizedExperience(exp, targetExp);
        levelText.text = (prevLevel+1).ToString();

        this.exp = exp;
        this.targetExp = targetExp;
        this.targetLevel = currLevel;
        this.totalExperience = totalExperience;
        isAnimating = true;
        animTime = 0;
    }

    void Update()
    {
        if(isAnimating)
        {
            animTime += Time.deltaTime;
            if (animTime <= EXP_ANIMATION_TIME)
            {
                var perc = animTime/EXP_ANIMATION_TIME;
                // For example, with exp 20, targetExp 80 and total 100, the halfway point gives 50
                // and a bar of 0.5. After the full time the bar shows 0.8 and the level text shows
                // currLevel plus one.
                var result = Mathf.Ceil(Mathf.Lerp(exp, targetExp, perc));
                levelProgress.normalizedValue = result/(float)totalExperience;
            }
            else
            {
                levelProgress.normalizedValue = targetExp/(float)totalExperience;
                levelText.text = (targetLevel+1).ToString();
                isAnimating = false;
            }
        }
    }

}
