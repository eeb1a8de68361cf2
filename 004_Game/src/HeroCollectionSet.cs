/*
 * Shows one hero set as a card with four hero icons, a localized name, a bonus readout and an info
 * button. Build fills the card from the set and player progress. It returns true when the set is
 * complete but its collection animation has not been recorded. The caller can then run
 * PlaySetCollectedAnimation, which saves that flag in PlayerPrefs so later builds show the bonus
 * readout at once. Awake caches the canvases, the raycaster, the particle renderer and their
 * starting sorting orders. OnClickInfoButton raises those orders while the info window is open,
 * and OnInfoWindowClose puts them back.
 */
using Game;
using Game.Settings;
using Local;
using Localization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.HeroInfo;
using UI.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionSet : MonoBehaviour
{
    /// <summary>
    /// Animator trigger names. Both are reset before one is set, so only the chosen animation
    /// fires.
    /// </summary>
    private const string ANIM_TRIGGER_SQUAD_SET_FULL = "full";
    private const string ANIM_TRIGGER_SQUAD_FULL_LOOP = "full_loop";
    /// <summary>
    /// While the info window is open, the card's first canvas uses this value plus one and the
    /// particle renderer uses this value plus two, so the particles draw above the card.
    /// </summary>
    [SerializeField] private int copiedObjectParticleSystemRendererOrderInLayer = 200;
    [SerializeField] private Image background;
    [SerializeField] private Image backgroundForText;
    /// <summary>
    /// SetBackground uses the same index for both arrays, so any index passed needs an entry in
    /// each.
    /// </summary>
    [SerializeField] private Sprite[] backgroundSprites;
    [SerializeField] private Sprite[] backgroundForTextSprites;
    /// <summary>
    /// Parents for the four icons that Build creates, in slot order. Build reads indexes 0 to 3.
    /// </summary>
    [SerializeField] private RectTransform[] heroesIcons;
    [SerializeField] private RectTransform effectRoot;
    [SerializeField] private Image effectIcon;
    [SerializeField] private Text effectText;
    [SerializeField] private Text nameOfSet;
    [SerializeField] private Button infoButton;
    [SerializeField] private HeroCollectionSetInfo infoWindowPrefab;
    [SerializeField] private Animator animator;
    [SerializeField] private ParticleSystem particleEffect;
    [SerializeField] private ParticleSystem particleSystem;
    [SerializeField] private RectTransform rootVisual;
    /// <summary>
    /// When true, SetEffectInfo never touches the effect root, icon or text.
    /// </summary>
    [SerializeField] private bool hiddenEffect;

    private Local.PlayerProgress.SetOfHeroes heroesSet;
    private RectTransform rootTransform;
    private Canvas[] selfCanvases;
    private GraphicRaycaster selfCaster;
    private ParticleSystemRenderer particleRenderer;
    private int particlesInitialSortingOrder;
    private int selfCanvasInitialSortingOrder;
    private Transform selfTransform;
    /// <summary>
    /// When set, Update copies this transform's world position onto the card every frame.
    /// </summary>
    private Transform navigator;

    /// <summary>
    /// Icons from the last Build, in slot order. Each Build destroys and replaces them.
    /// </summary>
    private LinkedList<HeroCollectionIconBase> icons = new LinkedList<HeroCollectionIconBase>();

    public void SetBackground(int index)
    {
        this.background.sprite = backgroundSprites[index];
        this.backgroundForText.sprite = backgroundForTextSprites[index];
    }

    public void SetNavigator(Transform navigator)
    {
        this.navigator = navigator;
    }

    public Local.PlayerProgress.SetOfHeroes HeroesSet
    {
        get { return heroesSet; }
    }

    /// <summary>
    /// Hides Component.transform with a cached lookup. Code that reaches the card through a
    /// base-class reference still uses the base property.
    /// </summary>
    public Transform transform
    {
        get
        {
            if (selfTransform == null)
                selfTransform = base.transform;
            return selfTransform;
        }
    }

    /// <summary>
    /// Only the card's own object and the info button change layer. Other children keep their
    /// layer.
    /// </summary>
    public int Layer
    {
        get { return gameObject.layer; }
        set
        {
            gameObject.layer = value;
            infoButton.gameObject.layer = value;
        }
    }

    public LinkedList<HeroCollectionIconBase> Icons
    {
        get { return icons; }
    }

    /// <summary>
    /// False as soon as any icon is not a HeroCollectionIcon, or is not opened and attached to the
    /// squad. An empty icon list gives true.
    /// </summary>
    public bool IsFullAndAllSelected
    {
        get
        {
            foreach (var icon in icons)
            {
                var iconSquad = icon as HeroCollectionIcon;
                if (iconSquad == null || !iconSquad.IsOpenedAndAttachedToSquad)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Needs at least one Canvas among the children and a particle renderer. The first canvas is
    /// the one whose sorting order is saved and later restored.
    /// </summary>
    void Awake()
    {
        selfCanvases = GetComponentsInChildren<Canvas>(true);
        selfCaster = GetComponent<GraphicRaycaster>();
        particleRenderer = particleSystem.GetComponent<Renderer>() as ParticleSystemRenderer;
        selfCanvasInitialSortingOrder = selfCanvases[0].sortingOrder;
        particlesInitialSortingOrder = particleRenderer.sortingOrder;
    }

    public string EffectValue
    {
        get { return effectText.text; }
    }

    public Sprite EffectIcon
    {
        get { return effectIcon.sprite; }
    }

    /// <summary>
    /// Reads visibility from the first canvas only. Setting it toggles every child canvas,
    /// including ones found on inactive objects, and the particle renderer.
    /// </summary>
    public bool IsVisible
    {
        get { return selfCanvases[0].enabled; }
        set
        {
            if (selfCanvases[0].enabled != value)
            {
                foreach (var canvas in selfCanvases)
                {
                    canvas.enabled = value;
                }
            }

            if (particleRenderer != null && particleRenderer.enabled != value)
            {
                particleRenderer.enabled = value;
            }
        }
    }

    /// <summary>
    /// True when the player owns every hero id in the set's list. An empty list gives true.
    /// </summary>
    public bool IsFull
    {
        get
        {
            foreach (var hid in heroesSet.Heroes)
            {
                if (PlayerProgress.Instance.GetPlayersHero(hid) == null)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// For each of the four slots, Build creates an icon, looks up settings for the hero id at that
    /// position, and builds the icon with no progress. For example, with heroes [12, 30], slots 2
    /// and 3 get id -1 and null settings, which makes the set not full.
    /// </summary>
    public bool Build(Local.PlayerProgress.SetOfHeroes heroesSet, HeroCollectionIconBase iconPrefab, RectTransform rootTransform)
    {
        this.heroesSet = heroesSet;
        this.rootTransform = rootTransform;

        // Old icons are destroyed before the list is cleared, so rebuilding does not stack icons
        // in the slots.
        foreach (var oldIcon in icons)
        {
            if (oldIcon != null)
                Destroy(oldIcon.gameObject);
        }
        icons.Clear();
        var heroes = heroesSet.Heroes;
        const int iconCount = 4;
        var isFull = true;
        for (var i = 0; i < iconCount; i++)
        {
            var icon = Instantiate(iconPrefab);
            icon.transform.SetParent(heroesIcons[i], false);
            icon.transform.localPosition = Vector3.zero;
            icons.AddLast(icon);

            var heroId = heroes.Count > i ? heroes[i] : -1;
            HeroSettings settings = null;
            if (heroId >= 0)
            {
                foreach (var hs in HeroSettings.AllInstances)
                {
                    if (hs.Id == heroId)
                    {
                        settings = hs;
                        break;
                    }
                }
            }

            // A slot counts as missing when no settings match its id or the player lacks that
            // hero. One missing slot is enough to clear isFull.
            if (settings == null || PlayerProgress.Instance.GetPlayersHero(settings.Id) == null)
            {
                isFull = false;
            }

            icon.BuildForHero(null, settings);
        }

        Localizer.LocalizeAndShow(nameOfSet, heroesSet.settings.NameLocKey);

        var shown = IsCollectedAnimatonShown();
        SetEffectInfo(isFull, shown, heroesSet.settings.Effect);

        // If no hero id is above zero, the set counts as placeholders and its info button is
        // disabled. Otherwise the handler is removed and then added again, so repeated builds keep
        // exactly one subscription.
        var areAllPlaceholders = true;
        foreach (var hid in heroes)
        {
            if (hid > 0)
            {
                areAllPlaceholders = false;
                break;
            }
        }

        if (areAllPlaceholders)
        {
            DisableUI.SetEnabled(infoButton.gameObject, false, false, false, false, true);
        }
        else
        {
            infoButton.onClick.RemoveListener(OnClickInfoButton);
            infoButton.onClick.AddListener(OnClickInfoButton);
        }

        // True only for a complete set whose first-time animation flag is not stored yet.
        return isFull && !shown;
    }

    public void PlaySetCollectedAnimation()
    {
        this.StartCoroutine(PlaySquadIsSetFullAnimationCoroutine(this, true));
    }

    /// <summary>
    /// Waits one frame, then switches the effect info and fires a trigger. When isFirstTime is
    /// true, SetEffectInfo(true, false) keeps the animator and particles on and the readout hidden,
    /// the "full" trigger fires, and the shown flag is saved.
    /// </summary>
    private IEnumerator PlaySquadIsSetFullAnimationCoroutine(HeroCollectionSet set, bool isFirstTime)
    {
        yield return null;

        SetEffectInfo(true, !isFirstTime, heroesSet.settings.Effect);

        var animationClip = isFirstTime ? ANIM_TRIGGER_SQUAD_SET_FULL : ANIM_TRIGGER_SQUAD_FULL_LOOP;
        set.animator.ResetTrigger(ANIM_TRIGGER_SQUAD_SET_FULL);
        set.animator.ResetTrigger(ANIM_TRIGGER_SQUAD_FULL_LOOP);
        set.animator.SetTrigger(animationClip);

        if (isFirstTime)
        {
            SetCollectedAnimationShown();
        }
    }

    /// <summary>
    /// One key per set settings id. For example, id 7 gives "Set_7_Collected".
    /// </summary>
    private string AnimationShownPlyerPrefsKey()
    {
        return string.Format("Set_{0}_Collected", heroesSet.settings.Id);
    }

    private void SetCollectedAnimationShown()
    {
        PlayerPrefs.SetInt(AnimationShownPlyerPrefsKey(), 1);
        // Saves at once so the flag is kept even if the app stops before PlayerPrefs would next be
        // saved.
        PlayerPrefs.Save();
    }

    private bool IsCollectedAnimatonShown()
    {
        // A missing key returns -1, so only a stored positive value counts as shown.
        return PlayerPrefs.GetInt(AnimationShownPlyerPrefsKey(), -1) > 0;
    }

    /// <summary>
    /// The icon and value appear only when the set is collected and its animation has been seen.
    /// Otherwise the animator and the particle effect stay enabled and the effect root is hidden.
    /// For example, a collected set whose animation is unseen keeps the animator running, ready for
    /// the "full" trigger.
    /// </summary>
    public void SetEffectInfo(bool isSetCollected, bool isCollectedAnimatonShown, Effect effect)
    {
        var showIconAndValue = isSetCollected && isCollectedAnimatonShown;
        if (animator != null)
        {
            animator.enabled = !showIconAndValue;
        }

        if (particleEffect != null)
        {
            particleEffect.gameObject.SetActive(!showIconAndValue);
        }
        if (!hiddenEffect)
        {
            effectRoot.gameObject.SetActive(showIconAndValue);

            if (effect != null)
            {
                effectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
                // The effect formula is evaluated for the player's copy of the set's first listed
                // hero. Its integer result goes into the effect's format string.
                var h = PlayerProgress.Instance.GetPlayersHeroById(heroesSet.settings.Heroes.FirstOrDefault());
                effectText.text = string.Format(effect.Formatting, FormulaManager.GetFormula(effect.ValueFormula, h, null, null, PlayerProgress.Instance, null).ValueInt);
            }
        }
    }

    private void OnClickInfoButton()
    {
        // Clicks are ignored while the tutorial panel is showing or any window is open.
        if (TutorialPanel.IsShowed || IsWindowOver()) return;

        // The window is created under the card so its anchored position is relative to the card:
        // half the card's height plus 15 places it above the card. It is then reparented to
        // rootTransform, keeping its world position.
        var info = Instantiate(infoWindowPrefab, transform);
        var infoRect = info.transform as RectTransform;
        var rootRect = this.transform as RectTransform;
        infoRect.anchoredPosition = new Vector2(0, (rootRect.sizeDelta.y / 2) + 15);
        infoRect.SetParent(rootTransform, true);

        // While the window is open, the card draws above it, its raycaster is off and its info
        // button is disabled. The button's own canvas, if it has one, follows the particle order.
        selfCanvases[0].sortingOrder = copiedObjectParticleSystemRendererOrderInLayer + 1;
        particleRenderer.sortingOrder = copiedObjectParticleSystemRendererOrderInLayer + 2;
        selfCaster.enabled = false;

        DisableUI.SetEnabled(infoButton.gameObject, false, false, false, false, true);
        var infoCanvas = infoButton.GetComponent<Canvas>();
        if (infoCanvas != null)
        {
            infoCanvas.sortingOrder = particleRenderer.sortingOrder;
        }

        // OnInfoWindowClose undoes every change made in this method.
        info.Closed += OnInfoWindowClose;
        info.Build(heroesSet.settings, EffectValue, EffectIcon, rootRect.rect);
    }

    private void OnInfoWindowClose()
    {
        // Puts back the sorting orders saved in Awake.
        selfCanvases[0].sortingOrder = selfCanvasInitialSortingOrder;
        particleRenderer.sortingOrder = particlesInitialSortingOrder;
        selfCaster.enabled = true;

        DisableUI.SetEnabled(infoButton.gameObject, true, false, false, false, true);
        var infoCanvas = infoButton.GetComponent<Canvas>();
        if (infoCanvas != null)
        {
            infoCanvas.sortingOrder = particleRenderer.sortingOrder;
        }
    }

    private bool IsWindowOver()
    {
        // Any window in BaseWindow.AllWindows counts as one already open.
        var stack = BaseWindow.AllWindows;
        return stack != null && stack.Count > 0;
    }

    private void Update()
    {
        if (navigator != null)
        {
            this.transform.position = navigator.position;
        }
    }
}
