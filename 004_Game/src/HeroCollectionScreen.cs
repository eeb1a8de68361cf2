/*
 * Builds and runs the hero collection screen: a paged grid of hero-set widgets the player browses,
 * and a four-slot squad bar that is filled by drag and drop or from a hero info window. Start
 * calls Show, which guards against a second run. Show hooks drag and click handlers onto both
 * scroll areas and lays out one set widget per set of heroes through UpdateIcons. It then creates
 * the squad icons and fills everything from player progress with RefreshSquad and
 * RefreshCollection. Squad changes (drops, add-to-party, slot purchases) are written to
 * Local.PlayerProgress.Instance.Squad first, and the widgets are then rebuilt from that progress.
 * Hero info windows and the set info window turn off input on the screen while open and turn it
 * back on from their Closed events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Match3.Common;
using UnityEngine;
using UnityEngine.UI;

public class HeroCollectionScreen : MonoBehaviour
{
    #region Outspector
    
    /// <summary>
    /// Trigger set on the screen's Animator each time Show runs for the first time.
    /// </summary>
    private const string ANIM_TRIGGER_SQUAD_DEFAULT = "default";
    private const string ANIM_TRIGGER_SQUAD_SET_FULL = "set_full";
    private const string ANIM_TRIGGER_SQUAD_FULL_LOOP = "full_loop";
    /// <summary>
    /// Sorting order given to the override canvas on a dragged icon, so the icon draws over its
    /// neighbours while it moves.
    /// </summary>
    private const int DRAG_ITEM_SORTING_ORDER = 1;
    /// <summary>
    /// Seconds between the info window's scale-out trigger and its rebuild for the newly unlocked
    /// hero in HeroUnlockAnimation.
    /// </summary>
    private const float DELAY_BEFORE_SHOW_UNLOCKED_HERO_INFO = 0.2f;

    /// <summary>
    /// Per-slot group of class flag images; SetHeroClass shows at most the one matching flag, so
    /// HeroClass.None hides all five.
    /// </summary>
    [Serializable]
    public class HeroClassFlags
    {
        public Image flagBerserk;
        public Image flagRanger;
        public Image flagThief;
        public Image flagWarrior;
        public Image flagWizard;
        
        public void SetHeroClass(HeroClass heroClass)
        {
            SetVisibility(flagBerserk, heroClass == HeroClass.Berserk);
            SetVisibility(flagRanger, heroClass == HeroClass.Ranger);
            SetVisibility(flagThief, heroClass == HeroClass.Thief);
            SetVisibility(flagWarrior, heroClass == HeroClass.Warrior);
            SetVisibility(flagWizard, heroClass == HeroClass.Wizard);
        }

        /// <summary>
        /// Null images are skipped, so a slot prefab may leave some flags unassigned.
        /// </summary>
        private void SetVisibility(Image img, bool value)
        {
            if (img != null)
            {
                img.gameObject.SetActive(value);
            }
        }
    }
    
    [SerializeField] private Button backButton;
    public Button BackButton { get { return backButton; } }
    
    /// <summary>
    /// Indexed by slot id: GetClosestSlot returns an index into this list, and Show places a squad
    /// icon under each of the first four entries, so the list needs at least four.
    /// </summary>
    [SerializeField] private List<RectTransform> squadSlotsTransforms;
    /// <summary>
    /// Parallel to squadSlotsTransforms; RefreshSquad only touches entries that exist, so a shorter
    /// list just leaves later slots without flags.
    /// </summary>
    [SerializeField] private List<HeroClassFlags> squadSlotsFlags;
    [SerializeField] private ScrollRectSnapExtended collectionArea;
    [SerializeField] private ScrollRectSnapExtended squadArea;
    [SerializeField] private RectTransform squadEffectsArea;
    [SerializeField] private Text squadPlayerTitleText;
    [SerializeField] private Text healthStatsText;
    [SerializeField] private Text healthAddStatsText;
    [SerializeField] private Text collectionTitleCountText;
    [SerializeField] private RectTransform pagesDotsRoot;
    [SerializeField] private HeroCollectionIconBase collectionIconPrefab;
    [SerializeField] private HeroCollectionIconBase squadIconPrefab;
    [SerializeField] private HeroCollectionSet collectionEmptySetPrefab;
    [SerializeField] private HeroCollectionSet collectionSetPrefab;
    /// <summary>
    /// Trigger fired on the hero info window one frame after it is rebuilt for an unlocked hero.
    /// </summary>
    [SerializeField] private string heroRecvAnimationTrigger;
    [SerializeField] private Text paginationText;
    /// <summary>
    /// Each entry is matched to an effect by the sprite name of its child Image,
    /// case-insensitively, in RefreshMultipliers.
    /// </summary>
    [SerializeField] private GameObject[] multipliers;
    [SerializeField] private Text squadSetEffectText;
    [SerializeField] private Image squadSetEffectImage;
    /// <summary>
    /// Trigger that scales the hero info window out before it is rebuilt for an unlocked hero.
    /// </summary>
    [SerializeField] private string heroInfoWindowScaleOutTrigger;
    [SerializeField] private Button infoButton;
    [SerializeField] private HeroCollectionSetInfo infoWindowPrefab;
    [SerializeField] private RawImage collectionBackground;
    /// <summary>
    /// Largest world-space distance between a dropped icon and a slot centre that still counts as a
    /// drop; past it GetClosestSlot reports slot -1.
    /// </summary>
    [SerializeField] private float squadIconDropDistanceLimit = 3f;
    /// <summary>
    /// Set rows per collection page: UpdateIcons starts a new page column after this many rows, and
    /// Show sets the content height to this many row heights.
    /// </summary>
    [SerializeField] private int pageElementsVerticalCount = 4;
    [SerializeField] private Vector2 collectionCellSize = new Vector2(265f, 265f);
    [SerializeField] private string slotOpenDescrLocKey = "tut squad slot text";
    /// <summary>
    /// While the set info window is open, the screen's first canvas is raised to one above this
    /// value.
    /// </summary>
    [SerializeField] private int copiedObjectParticleSystemRendererOrderInLayer = 200;

    #endregion
    
    /// <summary>
    /// Owned heroes plus squad heroes, rebuilt by RefreshPlayerHeroesList; its count is the first
    /// number in the collection title.
    /// </summary>
    [NonSerialized] private HashSet<Local.HeroProgress> heroesSet = new HashSet<Local.HeroProgress>();
    /// <summary>
    /// Icons of all set widgets, in layout order; filled by UpdateIcons and rebuilt in place by
    /// RefreshCollection.
    /// </summary>
    private readonly LinkedList<HeroCollectionIconBase> collectionIcons = new LinkedList<HeroCollectionIconBase>();
    private readonly LinkedList<HeroCollectionSet> collectionSets = new LinkedList<HeroCollectionSet>();
    /// <summary>
    /// One icon per squad slot in slot order, so element i always shows Squad.Heroes[i] after
    /// RefreshSquad.
    /// </summary>
    private readonly LinkedList<HeroCollectionIconBase> squadIcons = new LinkedList<HeroCollectionIconBase>();
    private readonly Dictionary<Game.Settings.HeroSettings, int> heroToPage = new Dictionary<Game.Settings.HeroSettings, int>();
    /// <summary>
    /// Maps each hero's settings to the set that lists its id; filled by UpdateSetsOfHeroesMap and
    /// read with the indexer, so a hero that belongs to no set throws KeyNotFoundException where it
    /// is looked up.
    /// </summary>
    private readonly Dictionary<Game.Settings.HeroSettings, Local.PlayerProgress.SetOfHeroes> setsOfHeroes = new Dictionary<Game.Settings.HeroSettings, Local.PlayerProgress.SetOfHeroes>();
    private UI.HeroInfo.HeroInfoWindow heroInfoWindow;
    private Animator screenAnimator;
    /// <summary>
    /// Page last written to the pagination text; -1 makes the next poll write it.
    /// </summary>
    private int lastPageIndex = -1;
    /// <summary>
    /// Keeps Show from running twice, which would subscribe every drag and click handler again and
    /// duplicate the squad icons.
    /// </summary>
    private bool isShowed;
    /// <summary>
    /// Copy of the squad array taken at the end of the previous RefreshSquad; null until the first
    /// refresh.
    /// </summary>
    private Local.HeroProgress[] lastSquad;
    /// <summary>
    /// Element 0 is raised while the set info window is open and reset to
    /// selfCanvasInitialSortingOrder when it closes.
    /// </summary>
    private Canvas[] selfCanvases;
    private GraphicRaycaster selfCaster;
    private int selfCanvasInitialSortingOrder;

    public LinkedList<HeroCollectionIconBase> SquadIcons
    {
        get { return squadIcons; }
    }

    public LinkedList<HeroCollectionIconBase> CollectionIcons
    {
        get { return collectionIcons; }
    }

    public bool DragHeroesEnabled { get; set; }
    /// <summary>
    /// Static, so the flag is shared by every instance; TryShowHeroInfo(RectTransform) returns
    /// early while it is false.
    /// </summary>
    public static bool TapOnHeroEnabled { get; set; }

    /// <summary>
    /// Forwards to the collection scroll area, so turning it off stops page swiping without
    /// touching drag and drop.
    /// </summary>
    public bool SwipePagesEnabled
    {
        get { return collectionArea.HorizontalPagination; }
        set { collectionArea.HorizontalPagination = value; }
    }
    /// <summary>
    /// Hero whose info window opens on the next Show; Show clears it after use so it opens only
    /// once.
    /// </summary>
    public static Game.Settings.HeroSettings UniqueHero { get; set; }

    /// <summary>
    /// Awake caches the canvases and raycaster; selfCanvases[0] must exist, so the screen needs at
    /// least one Canvas on itself or a child.
    /// </summary>
    private void Awake()
    {
        selfCanvases = GetComponentsInChildren<Canvas>(true);
        selfCaster = GetComponentInParent<GraphicRaycaster>();
        selfCanvasInitialSortingOrder = selfCanvases[0].sortingOrder;
    }

    public void Show()
    {
        if (isShowed) {
            return;
        }
        // The Animator is fetched here rather than in Awake, so it only has to be present by the
        // time Show runs.
        screenAnimator = GetComponent<Animator>();
        screenAnimator.SetTrigger(ANIM_TRIGGER_SQUAD_DEFAULT);

        isShowed = true;

        #region connected to drag&drop

        // Both scroll areas let only items whose icon reports CanDrag be dragged.
        collectionArea.CanDragItem += item => CheckCanDragItem(item);
        // A dragged collection item reuses its Canvas if it has one and adds one otherwise, then
        // overrides sorting so it draws above the grid.
        collectionArea.OnItemDragStart += (item, original) => {
            if (item != null) {
                // Переносим в отдельный канвас чтобы дергать sorting order
                var canvas = item.gameObject.GetComponent<Canvas>();
                if (canvas == null) {
                    canvas = item.gameObject.AddComponent<Canvas>();
                }
                canvas.overrideSorting = true;
                canvas.sortingOrder = DRAG_ITEM_SORTING_ORDER;
            }
            Sounds.PlaySound("move_object", 0f, 0.35f);
        };

        collectionArea.OnItemClicked += (item, original) => {
            TryShowHeroInfo(item);

            SoundClick.Play();
        };

        // GetClosestSlot gives -1 when no slot is in range; TryDropItemToSlot still runs then, and
        // for a collection icon that changes nothing but a refresh.
        collectionArea.OnItemDragEnd += (item, original) => {
            if (item != null) {
                int slotId;
                var dropSlot = GetClosestSlot(item, out slotId);
                TryDropItemToSlot(item, slotId);
            }
        };

        squadArea.CanDragItem += item => CheckCanDragItem(item);
        // Picking a hero up from the squad empties the source slot's look at once; the squad data
        // only changes on drop, in TryDropItemToSlot.
        squadArea.OnItemDragStart += (item, original) => {
            var icon = original.GetComponentInChildren<HeroCollectionSquadIcon>();
            if (icon != null) {
                icon.BuildEmpty();
            }

            // Переносим в отдельный канвас чтобы дергать sorting order
            var canvas = item.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = DRAG_ITEM_SORTING_ORDER;

            Sounds.PlaySound("move_object", 0f, 0.35f);
        };

        // Squad clicks open the same info window as collection clicks but play no click sound.
        squadArea.OnItemClicked += (item, original) => {
            TryShowHeroInfo(item);
        };

        squadArea.OnItemDragEnd += (item, original) => {
            if (item != null) {
                int slotId;
                var dropSlot = GetClosestSlot(item, out slotId);
                TryDropItemToSlot(item, slotId);
            }
        };

        #endregion

        int currentRow;
        int pages;
        Vector2 setSize;
        List<SetAnimationInfo> setsJustCollected;
        // UpdateIcons lays out every set and returns how many full pages it filled, the row where
        // it stopped and the size of one set cell.
        UpdateIcons(out currentRow, out pages, out setSize, out setsJustCollected);

        // UpdateIcons counts only completed pages, so a partly filled last page adds one: 10 sets
        // at 4 rows per page stop at pages 2, row 2, giving 3 pages.
        if (currentRow > 0) {
            ++pages;
        }

        // Content size is set by hand only when there are icons; with 3 pages and a 300 by 210
        // cell the content becomes 900 wide and 840 tall at 4 rows.
        if (collectionIcons.Count > 0) {
            // Полностью выключаем контент-сайз фиттер, потому что он работает на свой лад и позже перегоняет все иконки
            ContentSizeFitter collectionContentSizeFitter = collectionArea.ContentRoot.GetComponent<ContentSizeFitter>();
            if (collectionContentSizeFitter != null) {
                collectionContentSizeFitter.enabled = false;
            }

            var collectionContentRoot = collectionArea.ContentRoot;
            if (collectionContentRoot != null) {
                Vector2 contentRootSize = collectionContentRoot.sizeDelta;
                contentRootSize.x = setSize.x * pages;
                contentRootSize.y = setSize.y * this.pageElementsVerticalCount;

                collectionContentRoot.sizeDelta = contentRootSize;
                collectionContentRoot.anchoredPosition = Vector2.zero;
            }
        }

        // Иконки отряда
        for (int slotId = 0; slotId < 4; ++slotId) {
            HeroCollectionIconBase icon = Instantiate(squadIconPrefab, squadSlotsTransforms[slotId], false);
            squadIcons.AddLast(icon);

            HeroCollectionSquadIcon collectionSquad = icon as HeroCollectionSquadIcon;
            if (collectionSquad != null) collectionSquad.SlotId = slotId;

            icon.BuildLocked();
        }

        // Tear down squad pages control
        foreach (var page in pagesDotsRoot.gameObject.GetComponentsInChildren<Image>(true)) {
            Destroy(page.gameObject);
        }

        // Show hero collection pages
        collectionArea.UpdatePages(pages, null);
        lastPageIndex = -1;
        // Pagination text is polled every 0.25 seconds instead of being driven by page-change
        // events.
        StartCoroutine(UpdatePaginationText(0.25f));

        // Размер бэкграунда
        collectionBackground.uvRect = new Rect(0, 0, pages, 1);

        // Refresh contents
        RefreshSquad();
        // The squad refresh runs before the collection refresh, and RefreshSquad stores the first
        // lastSquad snapshot here.
        RefreshCollection();

        // Название отряда
        squadPlayerTitleText.text = Local.PlayerProgress.Instance.Name;

        // Включаем взаимодействия
        DragHeroesEnabled = true;
        TapOnHeroEnabled = true;
        SwipePagesEnabled = true;

        // Обновляем видимость сетов
        RefreshSetsVisibility();

        // Какие сеты только что собрались
        StartCoroutine(ShowingAnimationsOfCollectedSets(setsJustCollected));

        //Вылез ебосос, что приходит нвый изи снаружи
        if (UniqueHero != null)
        {
            // The first collection icon with the same hero id is opened; if no icon matches, the
            // lookup gives null and nothing opens.
            TryShowHeroInfo(GetFirstHeroIcon(UniqueHero));
            UniqueHero = null;
        }
        // Removing before adding keeps a single listener on the info button.
        infoButton.onClick.RemoveListener(OnClickInfoButton);
        infoButton.onClick.AddListener(OnClickInfoButton);
    }

    /// <summary>
    /// Full sets get the full-set prefab with a background picked by the set's rarity index; other
    /// sets get the empty-set prefab. The caller parents and places the returned instance.
    /// </summary>
    private HeroCollectionSet GetCollectionPrefab(Local.PlayerProgress.SetOfHeroes set)
    {
        if (Local.PlayerProgress.Instance.IsHeroSetFull(set))
        {
            Game.Settings.Rarity heroSetRarity = Local.PlayerProgress.Instance.GetHeroesSetRarity(set.settings);
            int rarityIndex = Game.Settings.RarityInfo<Game.Settings.HeroSettings>.GetRarityIndex(heroSetRarity);
            HeroCollectionSet setPrefab = Instantiate(collectionSetPrefab);
            setPrefab.SetBackground(rarityIndex);
            return setPrefab;
        }
        return Instantiate(collectionEmptySetPrefab);
    }
    /// <summary>
    /// Lays out set widgets column by column across pages, collects their icons and notes which
    /// sets were just completed, together with each set's page.
    /// </summary>
    private void UpdateIcons(out int currentRow, out int pages, out Vector2 setSize, out List<SetAnimationInfo> setsJustCollected)
    {
        collectionSets.Clear();
        collectionIcons.Clear();

        currentRow = 0;
        pages = 0;
        setSize = Vector2.zero;
        setsJustCollected = new List<SetAnimationInfo>();
        foreach (var set in Local.PlayerProgress.Instance.SetsOfHeroes)
        {
            HeroCollectionSet setPrefab = GetCollectionPrefab(set);
            RectTransform setTransform = setPrefab.transform as RectTransform;
            setTransform.SetParent(collectionArea.ContentRoot, false);
            // Each new set becomes the first sibling, so later sets draw beneath earlier ones.
            setTransform.SetAsFirstSibling();
            float width = setTransform.sizeDelta.x;
            // Row height is the set height plus a 10-unit gap.
            float height = setTransform.sizeDelta.y + 10f;
            // The page index is the column and currentRow the row: at 4 rows per page the sixth
            // set (pages 1, row 1) goes to (width, -height).
            setTransform.anchoredPosition = new Vector2(width * pages, -height * currentRow);

            // Only the last set's size is kept, so Show's content sizing treats every set as the
            // same size.
            setSize.x = width;
            setSize.y = height;
            // Build returning true marks the set as just collected, and its page is stored so the
            // animation coroutine can scroll there.
            if (setPrefab.Build(set, collectionIconPrefab, transform as RectTransform))
            {
                setsJustCollected.Add(new SetAnimationInfo(setPrefab, pages));
            }

            collectionSets.AddLast(setPrefab);

            foreach (HeroCollectionIconBase icon in setPrefab.Icons)
            {
                collectionIcons.AddLast(icon);
            }

            // Парентим скролл прайснуюшего
            ScrollRectSnapExtended innerScrollRect = setPrefab.GetComponentInChildren<ScrollRectSnapExtended>();
            if (innerScrollRect != null)
            {
                innerScrollRect.SetParentScrollRect(collectionArea);
            }

            ++currentRow;
            if (currentRow >= pageElementsVerticalCount)
            {
                ++pages;
                currentRow = 0;
            }

            // An empty navigator RectTransform is placed first under the set at zero offset, then
            // moved into the content root with its world position kept, and finally given the
            // set's size, anchors, position and pivot, so it covers the set without being its
            // child.
            var trans = new GameObject("navigator").AddComponent<RectTransform>();
            trans.SetParent(setTransform, false);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            trans.SetParent(setTransform.parent, true);
            trans.sizeDelta = setTransform.sizeDelta;
            trans.anchorMin = setTransform.anchorMin;
            trans.anchorMax = setTransform.anchorMax;
            trans.anchoredPosition = setTransform.anchoredPosition;
            trans.pivot = setTransform.pivot;
            setTransform.SetParent(setTransform.parent, true);
            setPrefab.SetNavigator(trans);
        }
        // The hero-to-set map is rebuilt after every set is laid out.
        UpdateSetsOfHeroesMap();
    }

    /// <summary>
    /// Only full sets are touched, and only the first widget whose set id matches gets the rarity
    /// background.
    /// </summary>
    public void UpdateHeroesSetVisual(Local.PlayerProgress.SetOfHeroes set)
    {
        if (collectionSets == null || set == null || !Local.PlayerProgress.Instance.IsHeroSetFull(set)) { return; }
        foreach (var s in collectionSets
            .Where(i => i.HeroesSet.settings.Id == set.settings.Id))
        {
            s.SetBackground(Game.Settings.RarityInfo<Game.Settings.HeroSettings>
                .GetRarityIndex(Local.PlayerProgress.Instance.GetHeroesSetRarity(set.settings)));
            break;
        }
    }
    /// <summary>
    /// Ignored while a tutorial panel or any BaseWindow is open, so the set info window never
    /// stacks on another window.
    /// </summary>
    private void OnClickInfoButton()
    {
        if (TutorialPanel.IsShowed || IsWindowOver()) return;
        RectTransform root = transform as RectTransform;
        HeroCollectionSetInfo effectInfo = Instantiate(infoWindowPrefab, root);
        // The screen is raised and its raycaster turned off before the window is built;
        // OnInfoWindowClose reverses both steps and shows the info button again.
        selfCanvases[0].sortingOrder = copiedObjectParticleSystemRendererOrderInLayer + 1;
        selfCaster.enabled = false;
        DisableUI.SetEnabled(infoButton.gameObject, false);
        effectInfo.Closed += OnInfoWindowClose;
        effectInfo.BuildForSquad(new Rect(0, 0, 1080, 90));
    }
    private void OnInfoWindowClose()
    {
        selfCanvases[0].sortingOrder = selfCanvasInitialSortingOrder;
        selfCaster.enabled = true;
        DisableUI.SetEnabled(infoButton.gameObject, true);
    }
    /// <summary>
    /// True when any BaseWindow is registered; a null list counts as none.
    /// </summary>
    private bool IsWindowOver()
    {
        var windows = UI.BaseWindow.AllWindows;
        return windows != null && windows.Count > 0;
    }
    public void OnBackButtonClick() { Hide(); }

    /// <summary>
    /// Taps are turned off before switching to the hub state, so a tap during the change cannot
    /// open a hero window.
    /// </summary>
    public void Hide()
    {
        BlockGUI();
        StateManager.SetState(StateManager.State.Hub, false);
    }
    public void BlockGUI()
    {
        TapOnHeroEnabled = false;
    }

    private void Start()
    {
        Show();
    }

    /// <summary>
    /// A set counts as visible only while its world x lies between -16 and 5.4. Its layer follows
    /// the current state's layer when that layer is above zero.
    /// </summary>
    private void RefreshSetsVisibility()
    {
        var k = StateManager.Current != null ? StateManager.Current.gameObject.layer : 0;
        foreach (HeroCollectionSet s in collectionSets)
        {
            if (s != null)
            {
                s.IsVisible = s.transform.position.x > -16f && s.transform.position.x < 5.4f;
                if (k > 0 && k != s.Layer)
                    s.Layer = k;
            }
        }
    }

    /// <summary>
    /// Visibility is rechecked every frame after Update, so sets appear and hide while the pages
    /// scroll.
    /// </summary>
    private void LateUpdate()
    {
        RefreshSetsVisibility();
    }

    /// <summary>
    /// Waits one frame first, then for each completed set scrolls to its page (waiting 0.5 s only
    /// when the page changes), plays its animation and waits 1 s; two sets on the same page cause
    /// one scroll.
    /// </summary>
    private IEnumerator ShowingAnimationsOfCollectedSets(IEnumerable<SetAnimationInfo> setsToShow)
    {
        yield return null;
        foreach (SetAnimationInfo currSetInfo in setsToShow)
        {
            if (collectionArea.ActivePage != currSetInfo.PageNumber)
            {
                collectionArea.ActivePage = currSetInfo.PageNumber;
                yield return new WaitForSeconds(.5f);
            }
            currSetInfo.HeroesSet.PlaySetCollectedAnimation();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Runs until the screen's coroutines stop, and writes the page as 1-based text with the total,
    /// for example page index 2 of 5 shows 3 and 5.
    /// </summary>
    private IEnumerator UpdatePaginationText(float frequency)
    {
        while (true)
        {
            if (paginationText != null && lastPageIndex != collectionArea.ActivePage)
            {
                lastPageIndex = collectionArea.ActivePage;
                Localization.Localizer.LocalizeAndShow(paginationText, "heroes_scr_page_txt_loc_key", lastPageIndex + 1, collectionArea.TotalPages);
            }
            yield return new WaitForSeconds(frequency);
        }
    }

    /// <summary>
    /// Returns true only when the hero's page is known and differs from the active page; a hero
    /// missing from heroToPage leaves the page unchanged.
    /// </summary>
    public bool ShowHeroInCollection(Game.Settings.HeroSettings hero)
    {
        if (heroToPage.ContainsKey(hero)) {
            int pageNumber = heroToPage[hero];
            bool isPageSwapped = (pageNumber != collectionArea.ActivePage);
            collectionArea.ActivePage = pageNumber;
            return isPageSwapped;
        }
        return false;
    }
    /// <summary>
    /// Linear search for the first icon whose SelfHero has the same id.
    /// </summary>
    private HeroCollectionIconBase GetFirstHeroIcon(Game.Settings.HeroSettings herr)
    {
        return collectionIcons.ToList().FirstOrDefault(hero => hero.SelfHero != null && hero.SelfHero.Id == herr.Id);
    }

    /// <summary>
    /// The public entry point first checks the tap flag, then looks up the item's icon; a locked
    /// icon also opens the slot purchase window for the index of the SlotIdentifier above it.
    /// </summary>
    public void TryShowHeroInfo(RectTransform item)
    {
        if (!TapOnHeroEnabled || item == null) return;

        HeroCollectionIconBase collectionIcon = item.GetComponentInChildren<HeroCollectionIconBase>();
        TryShowHeroInfo(collectionIcon);
        if (collectionIcon != null && collectionIcon.IsLocked)
        {
            SlotIdentifier slotIdentifier = item.GetComponentInParent<SlotIdentifier>();
            OnLockedSlotClicked(slotIdentifier.SlotIndex);
        }
    }

    /// <summary>
    /// An owned hero (SelfHeroLocal) gets the full info window; a hero with only settings gets a
    /// locked or receive-only view. Either way the window can add the hero to the party through
    /// AddToParty.
    /// </summary>
    private void TryShowHeroInfo(HeroCollectionIconBase icon)
    {
        // Клик по иконке
        if (icon != null) {
            if (icon.SelfHeroLocal != null || icon.SelfHero != null) {
                heroInfoWindow = Instantiate(UI.WindowPrefabs.Instance.heroInfoWindowNewPrefab);
                if (heroInfoWindow == null) {
                    Debug.LogWarning("CollectionSlotButton.OnPointerClick() failed : Instantiate(heroInfoWindowPrefab) returned null");
                    return;
                }
                // The parent's raycaster stays off while the window is open and is turned back on
                // in each branch's Closed handler.
                transform.parent.GetComponent<GraphicRaycaster>().enabled = false;
                var rayCasters = GetComponentsInChildren<GraphicRaycaster>();
                EnableRaycasters(rayCasters, false);
                if (icon.SelfHeroLocal != null)
                {
                    heroInfoWindow.Build(icon.SelfHeroLocal, true, null, false);
                    heroInfoWindow.Closed += () => {
                        // After the window closes, the set background, hero-to-set map, set effect
                        // info, collection and squad are all rebuilt from progress.
                        UpdateHeroesSetVisual(setsOfHeroes[icon.SelfHeroLocal.Settings]);
                        UpdateSetsOfHeroesMap();
                        UpdateSetEfectInfo(icon);
                        RefreshCollection();
                        RefreshSquad();
                        transform.parent.GetComponent<GraphicRaycaster>().enabled = true;
                        EnableRaycasters(rayCasters, true);
                    };
                }
                else
                {
                    // When the hero is not buyable and the bank has no lot for it, the window
                    // shows a temporary HeroProgress with a localized "ok" receive state;
                    // otherwise it uses the locked view.
                    bool interactionsBlocked = (!icon.SelfHero.IsBuyable && !UI.Bank.BankItem.IsThereLotForUniqueHero(icon.SelfHero.Id));
                    if (interactionsBlocked)
                    {
                        heroInfoWindow.Build(icon.SelfHero, new Local.HeroProgress(icon.SelfHero, Local.PlayerProgress.Instance), false);
                        heroInfoWindow.SetUpReceivingState(Localization.Localizer.Instance.Localize("ok"));
                    }
                    else
                    {
                        heroInfoWindow.BuildLocked(icon.SelfHero, true);
                    }
                    // newHero is shared by both handlers: HeroUnlocked sets it, and Closed uses it
                    // to play the collected animation of the first full set containing that hero.
                    Game.Settings.HeroSettings newHero = null;
                    heroInfoWindow.HeroUnlocked += unlockedHero =>
                    {
                        newHero = unlockedHero;
                        RefreshCollection();
                        StartCoroutine(HeroUnlockAnimation(unlockedHero));
                    };
                    heroInfoWindow.Closed += () => {
                        transform.parent.GetComponent<GraphicRaycaster>().enabled = true;
                        if (newHero != null)
                        {
                            foreach (HeroCollectionSet set in collectionSets)
                            {
                                if (set.IsFull && set.Icons.Any(h => h.SelfHero.Id == newHero.Id))
                                {
                                    set.PlaySetCollectedAnimation();
                                    break;
                                }
                            }
                        }
                        EnableRaycasters(rayCasters, true);
                        RefreshCollection();
                    };
                }

                heroInfoWindow.AddToParty += AddHeroToParty;
            }
        }

        // Проигрывается анимация
        if (icon != null) icon.Clicked();
    }

    /// <summary>
    /// Finds the set widget whose set holds the icon's owned hero and shows that set's effect info.
    /// </summary>
    private void UpdateSetEfectInfo(HeroCollectionIconBase icon) 
    {
        var currSet = collectionSets.FirstOrDefault(s => s.HeroesSet.settings.Id == setsOfHeroes[icon.SelfHeroLocal.Settings].settings.Id);
        currSet.SetEffectInfo(true, true, currSet.HeroesSet.settings.Effect);
    }

    /// <summary>
    /// Each hero settings is mapped to the first set of heroes that lists its id; heroes in no set
    /// get no entry, and old entries are overwritten rather than removed.
    /// </summary>
    private void UpdateSetsOfHeroesMap()
    {
        foreach (var settings in MultitonBehaviour<object, Game.Settings.HeroSettings>.AllInstances) {

            var settingsFound = false;
            foreach (var set in Local.PlayerProgress.Instance.SetsOfHeroes) {
                if (set.Heroes.Any(h => h == settings.Id)) {
                    setsOfHeroes[settings] = set;
                    settingsFound = true;
                }
                if (settingsFound) {
                    break;
                }
            }
        }
    }

    #region ////////// Locked Slot //////////

    private static void EnableRaycasters(GraphicRaycaster[] rayCasters, bool enable)
    {
    }

    /// <summary>
    /// Slot price depends on the index: 1 costs 30, 2 costs 60, 3 costs 90, and any other index
    /// costs 0.
    /// </summary>
    public void OnLockedSlotClicked(int slotIndex = 0)
    {
        var slotWindow = Instantiate(UI.WindowPrefabs.Instance.buySlotWindow);
        var defaultValue = 30;
        var defaultValue1 = 60;
        var defaultValue2 = 90;
        var slotPrice = 0;
        if (slotIndex == 1)
        {
            slotPrice = defaultValue;
        }
        else if (slotIndex == 2)
        {
            slotPrice = defaultValue1;
        }
        else if (slotIndex == 3)
        {
            slotPrice = defaultValue2;
        }
        // With too few diamonds the pack dialog opens, and a successful purchase reopens this
        // window for the same slot; an empty sku skips the purchase but still resets the tutorial
        // flag.
        slotWindow.Confirm += () => {
            string slotSku = SingletonBehaviour<Game.Settings.SquadSettings>.Instance.GetSlotSku(slotIndex);
            if (!string.IsNullOrEmpty(slotSku)) {
                if (Local.PlayerProgress.Instance.Diamond < slotPrice) {
                    UI.DialogWindows.BuyDiamondPackDialog.ShowForExpansiveAction(slotPrice, isOk => {
                        if (isOk) {
                            OnLockedSlotClicked(slotIndex);
                        }
                    }, UI.DialogWindows.BuyDiamondPackDialog.ShowType.Other);
                    return;
                }
                OnSlotUnlockedSuccess(slotPrice, slotSku);
            }
            TutorialHeroes.SkipTutorial = false;
        };
        slotWindow.Cancel += () => { TutorialHeroes.SkipTutorial = false; };
        slotWindow.SetupForHeroSlot(slotIndex, slotPrice);
    }

    /// <summary>
    /// Takes the price from the diamonds, then finds the slot index whose sku matches and grows the
    /// squad to that index plus one; with 2 slots and a match at index 3, two slots are added.
    /// </summary>
    private void OnSlotUnlockedSuccess(int slotPrice, string slotSku1)
    {
        Local.PlayerProgress.Instance.Diamond -= slotPrice;
        var baseSquadSize = SingletonBehaviour<Game.Settings.SquadSettings>.Instance.BaseSquadSize;
        var maxSquadSize = SingletonBehaviour<Game.Settings.SquadSettings>.Instance.MaxSquadSize;
        for (int i = baseSquadSize; i < maxSquadSize; i++)
        {
            string slotSku = SingletonBehaviour<Game.Settings.SquadSettings>.Instance.GetSlotSku(i);
            if (slotSku == slotSku1)
            {
                int currectSlotAmount = Local.PlayerProgress.Instance.Squad.Heroes.Length;
                int calculatedSlotAmount = i + 1;
                int difference = calculatedSlotAmount - currectSlotAmount; //calculatedValue - actualValue
                if (difference > 0)
                {
                    try
                    {
                        Local.PlayerProgress.Instance.Squad.AddSlots(difference);
                    }
                    catch (Exception e)
                    {
                        // A failure to add slots is logged, and the squad refresh and reward
                        // window still run.
                        Debug.LogWarning("Exception while opening squad slots by in-app: " + e);
                    }
                }
                break;
            }
        }
        RefreshSquad();
        var universalRewardWindow = Instantiate(UI.WindowPrefabs.Instance.universalRewardWindow);
        universalRewardWindow.Show(UI.DialogWindows.UniversalRewardWindow.Special.SquadSlot, null, null, slotOpenDescrLocKey);
    }
    #endregion

    #region ////////// Hero //////////
    /// <summary>
    /// The hero fills the first empty slot when there is one; otherwise ReplaceHeroInSquad picks a
    /// slot to overwrite.
    /// </summary>
    private void AddHeroToParty(Local.HeroProgress heroToAdd)
    {
        if (!TrySetHeroToEmptySlot(heroToAdd))
        {
            ReplaceHeroInSquad(heroToAdd);
        }
        RefreshSquad(true);
        RefreshCollection();
    }

    /// <summary>
    /// Scales the window out, waits DELAY_BEFORE_SHOW_UNLOCKED_HERO_INFO, rebuilds it for the
    /// player's new hero, then fires the receive trigger one frame later.
    /// </summary>
    private IEnumerator HeroUnlockAnimation(Game.Settings.HeroSettings unlockedHero)
    {
        var windowAnimator = heroInfoWindow.GetComponent<Animator>();
        windowAnimator.SetTrigger(heroInfoWindowScaleOutTrigger);
        yield return new WaitForSeconds(DELAY_BEFORE_SHOW_UNLOCKED_HERO_INFO);
        heroInfoWindow.Build(Local.PlayerProgress.Instance.GetPlayersHero(unlockedHero.Id), true, null, false);
        Sounds.PlaySound("recieve_items_stretched", 0f, 0.35f);
        // Чтобы тригер тригернул в следующем кадре, а не в этом
        yield return new WaitForEndOfFrame();
        windowAnimator.SetTrigger(heroRecvAnimationTrigger);
    }

    private IEnumerator ShowUnlocked(RectTransform item)
    {
        yield return null;
        TryShowHeroInfo(item);
    }
    #endregion

    #region ////////// drag&drop //////////

    /// <summary>
    /// Moves a dragged hero in the squad: a hero taken from a slot is removed first, then placed at
    /// the target slot. If the target held another hero, that hero moves into the source slot.
    /// Example: A from slot 0 onto B in slot 2 gives B in slot 0 and A in slot 2. Dropping on no
    /// slot removes a squad hero; returns true whenever an icon is found.
    /// </summary>
    private bool TryDropItemToSlot(RectTransform item, int slotId)
    {
        if (item == null) {
            return false;
        }

        HeroCollectionIconBase collectionIcon = item.GetComponentInChildren<HeroCollectionIconBase>();
        if (collectionIcon == null) {
            return false;
        }
        HeroCollectionSquadIcon squadIcon = collectionIcon as HeroCollectionSquadIcon;
        // Удаляем из предыдущего слота если иконка привенсена из слота
        if (squadIcon != null) {
            try {
                Local.PlayerProgress.Instance.Squad.RemoveHero(squadIcon.SlotId);
                Sounds.PlaySound("move_object", 0f, 0.35f);
            } catch (Exception e) {

                Debug.LogWarning(e.ToString());
            }
        }
        // Добавляем, если в новом слоте нет прожмыша
        if (slotId > -1) {
            if (collectionIcon.SelfHeroLocal != null) {
                try {
                    Local.PlayerProgress.Instance.Squad.SetHero(collectionIcon.SelfHeroLocal, slotId);

                    if (squadIcon != null && squadIcon.SlotId >= 0) {
                        // The squad icons are not rebuilt yet, so the icon at the target slot
                        // still shows the hero that was there before the drop.
                        var squadIconAtSlot = squadIcons.ElementAt(slotId) as HeroCollectionSquadIcon;
                        if (squadIconAtSlot != null && squadIconAtSlot.SelfHeroLocal != null && squadIconAtSlot != squadIcon) {
                            Local.PlayerProgress.Instance.Squad.SetHero(squadIconAtSlot.SelfHeroLocal, squadIcon.SlotId);
                        }
                    }
                    Sounds.PlaySound("move_object", 0f, 0.35f);
                } catch (Exception e) {
                    Debug.LogWarning(e.ToString());
                }
            } else {
                Debug.LogWarning("SelfHero of icon " + collectionIcon + " is NULL");
            }
        }

        // For some reason all the UI's parameters don't update correctly if only this method is invoked
        RefreshSquad(true);
        RefreshCollection();
        return true;
    }
    #endregion

    #region ////////// Обновление //////////

    /// <summary>
    /// Rebuilds each squad icon and its class flag, and sums health. Each hero adds Defense +
    /// ArmorDefense + ThingDefense to the total, and only the armor and thing part to the bonus.
    /// Example: 100 + 20 + 5 gives 125 (+25); a full-set effect of 10 then makes it 135 (+35).
    /// </summary>
    private void RefreshSquad(bool isRefreshingAfterAddToParty = false)
    {
        //check and enable multipliers
        RefreshMultipliers();

        var heroes = Local.PlayerProgress.Instance.Squad.Heroes;
        int totalSum = 0;
        int addSum = 0;
        for (int i = 0; i < squadIcons.Count; ++i)
        {
            HeroCollectionIconBase squadIcon = squadIcons.ElementAt(i);
            HeroClass heroClass = HeroClass.None;
            if (i >= heroes.Length) {
                squadIcon.BuildLocked();
            } else {
                Local.HeroProgress hero = heroes[i];
                if (hero != null) {
                    squadIcon.BuildForHero(hero, hero.Settings);
                    heroClass = hero.Settings.Class;
                    var permanentSum = hero.ArmorDefense + hero.ThingDefense;
                    var sum = hero.Defense + permanentSum;
                    addSum += permanentSum;
                    totalSum += sum;
                } else {
                    squadIcon.BuildEmpty();
                }
            }
            if (squadSlotsFlags.Count > i)
                squadSlotsFlags[i].SetHeroClass(heroClass);
        }

        // The health bonus effect is the one whose image file name is "healthadd", compared
        // case-insensitively, and only full sets count toward it.
        var healthAddEffect = MultitonBehaviour<object, Game.Settings.Effect>.AllInstances
            .FirstOrDefault(e => e.ImageFileName.ToLower().Equals("healthadd"));
        var effectSum = GetEffectSum(healthAddEffect);
        totalSum += effectSum;
        addSum += effectSum;

        healthStatsText.text = string.Format("{0}", totalSum);
        healthAddStatsText.text = addSum > 0 ? string.Format(" (+{0})", addSum) : string.Empty;

        // Outside a tutorial the back button is off while every squad slot is empty.
        var notAllSlotsFillied = Local.PlayerProgress.Instance.Squad.Heroes.All(i => i == null);
        if (TutorialHeroes.NeedShow == TutorialHeroes.TutorialType.None)
        {
            DisableUI.SetEnabled(backButton.gameObject, !notAllSlotsFillied);
        }

        var temp = lastSquad;
        // The snapshot is a shallow copy of the array, so later slot changes in progress do not
        // alter it.
        lastSquad = heroes.Clone() as Local.HeroProgress[];

        if (temp == null) { return; } //screen has been opened
        var differenceInFullSlotsAmount = temp.Count(i => i != null) - heroes.Count(i => i != null);
        if (differenceInFullSlotsAmount != 0) { return; } //some slot was filled or cleared
        
        foreach (var hero in heroes)
        {
            var foundSameHero = temp.Any(j => hero != null && j != null && hero.Settings.Id == j.Settings.Id);
            if (foundSameHero) { continue; }

            return;
        }
    }

    /// <summary>
    /// For each multiplier, adds the full-set effect and the squad items' effect that match its
    /// icon's sprite name. A positive sum is shown with the panel format of the same name, or the
    /// effect's own format when there is none; zero hides the icon and shows dashes.
    /// </summary>
    private void RefreshMultipliers()
    {
        foreach (var multiplier in multipliers)
        {
            if (multiplier == null) { continue; }

            var icon = multiplier.GetComponentInChildren<Image>();
            if (icon == null) { continue; }

            var text = multiplier.GetComponentInChildren<Text>();
            if (text == null) { continue; }

            var multiplierEffect = MultitonBehaviour<object, Game.Settings.Effect>.AllInstances
                .FirstOrDefault(e => e.ImageFileName.ToLower().Equals(icon.sprite.name.ToLower()));

            var sum = GetEffectSum(multiplierEffect);
            sum += GetItemsEffectSum(multiplierEffect);

            if (sum > 0)
            {
                DisableUI.SetEnabled(icon.gameObject, true);
                var panelFormat = MultitonBehaviour<object, Game.Settings.PanelEffectsFormatSettings>.AllInstances
                    .FirstOrDefault(e => e.ImageFileName.ToLower().Equals(icon.sprite.name.ToLower()));

                var formatting = panelFormat != null ? panelFormat.Formatting : multiplierEffect.Formatting;
                text.text = string.Format(formatting, sum);
            }
            else
            {
                DisableUI.SetEnabled(icon.gameObject, false);
                text.text = "-------";
            }
        }
    }

    /// <summary>
    /// Sums, over full sets whose set effect has the same type, the effect formula evaluated for
    /// the player's hero with the first id listed in that set.
    /// </summary>
    private static int GetEffectSum(Game.Settings.Effect effect)
    {
        int sum = 0;
        foreach (var set in Local.PlayerProgress.Instance.SetsOfHeroes)
        {
            //if squad - sum of all slots or if has passive effect - only if set is full
            if (set.settings.Effect.EffectType.Equals(effect.EffectType)
                && Local.PlayerProgress.Instance.IsHeroSetFull(set))
            {
                sum += FormulaManager.GetFormula(set.settings.Effect.ValueFormula,
                        Local.PlayerProgress.Instance.GetPlayersHeroById(set.settings.Heroes.FirstOrDefault()),
                        null, null, Local.PlayerProgress.Instance).ValueInt;
            }
        }
        return sum;
    }

    /// <summary>
    /// Проверяет что слоты в отряде имеют экипировку с данным эффектом и вычисляет его суммарное значение
    /// </summary>
    private int GetItemsEffectSum(Game.Settings.Effect effect)
    {
        var squadHeroes = Local.PlayerProgress.Instance.Squad.Heroes;
        Dictionary<string, int> itemEffects = new Dictionary<string, int>();
        foreach (var hero in squadHeroes.Where(hero => hero != null))
        {
            for (int i = 0; i < hero.GetItemsCount(); i++)
            {
                var item = hero.GetItem(i);
                if (item == null) continue;

                var heroItemEffect = item.Settings.Effects;
                if (heroItemEffect == null) continue;

                foreach (var itemEffect in heroItemEffect)
                {
                    if (itemEffect.EffectType != effect.EffectType)
                        continue;
                    var imageFileName = itemEffect.ImageFileName.ToLower();
                    if (!imageFileName.Equals(effect.ImageFileName.ToLower()))
                        continue;

                    var valueFormula = itemEffect.ValueFormula;
                    var temp = Mathf.Abs(itemEffect.ModifyValue(valueFormula != null
                        ? FormulaManager.GetFormula(valueFormula, null, null, null, null, item).ValueInt
                        : 0));

                    if (itemEffects.ContainsKey(itemEffect.EffectType))
                    {
                        temp += itemEffects[itemEffect.EffectType];
                        itemEffects.Remove(itemEffect.EffectType);
                    }
                    itemEffects.Add(itemEffect.EffectType, temp);
                }
            }
        }

        return itemEffects.ContainsKey(effect.EffectType) ? itemEffects[effect.EffectType] : 0;
    }

    /// <summary>
    /// Rebuilds every collection icon from the player's progress for that hero (null when not
    /// owned) and writes the title as owned count over icons with a hero, for example (12/40).
    /// </summary>
    private void RefreshCollection()
    {
        RefreshPlayerHeroesList();
        foreach (HeroCollectionIconBase icon in collectionIcons)
        {
            icon.BuildForHero(icon.SelfHero != null ? Local.PlayerProgress.Instance.GetPlayersHeroById(icon.SelfHero.Id) : null, icon.SelfHero);
        }

        collectionTitleCountText.text = string.Format("({0}/{1})", heroesSet.Count, collectionIcons.Count(icon => icon.SelfHero != null));
    }
    #endregion

    #region ////////// Utils //////////
    private bool CheckCanDragItem(RectTransform item)
    {
        if (item == null) {
            return false;
        }
        var icon = item.GetComponentInChildren<HeroCollectionIconBase>();
        return icon != null && icon.CanDrag();
    }

    /// <summary>
    /// Picks the nearest slot within squadIconDropDistanceLimit, comparing x and y only; on equal
    /// distances the lower index wins.
    /// </summary>
    private RectTransform GetClosestSlot(RectTransform draggedItem, out int slotId)
    {
        RectTransform dropSlot = null;
        float minDist = float.MaxValue;
        float maxDist = this.squadIconDropDistanceLimit;
        slotId = -1;
        for (int i = 0; i < squadSlotsTransforms.Count; ++i) {
            var slot = squadSlotsTransforms[i];
            Vector2 diff = slot.position - draggedItem.position;
            // Блин, почему квадрат magnitude не дал результата?
            float dist = diff.magnitude;
            if (dist < maxDist && dist < minDist) {
                minDist = dist;
                dropSlot = slot;
                slotId = i;
            }
        }
        return dropSlot;
    }

    /// <summary>
    /// Owned heroes are joined with the squad heroes, so a squad hero also counts as owned; without
    /// a player progress the set stays empty.
    /// </summary>
    private void RefreshPlayerHeroesList()
    {
        if (heroesSet != null) { heroesSet.Clear(); }
        if (Local.PlayerProgress.Instance == null) { return; }
        heroesSet = new HashSet<Local.HeroProgress>(Local.PlayerProgress.Instance.AllHeroes);
        List<Local.HeroProgress> heroes = new List<Local.HeroProgress>();
        for (int i = 0; i < Local.PlayerProgress.Instance.Squad.Heroes.Length; ++i) {
            if (Local.PlayerProgress.Instance.Squad.Heroes[i] != null) {
                heroes.Add(Local.PlayerProgress.Instance.Squad.Heroes[i]);
            }
        }
        heroesSet.UnionWith(heroes);
    }

    /// <summary>
    /// Places the hero in the first null slot and reports false when every slot is filled.
    /// </summary>
    private bool TrySetHeroToEmptySlot(Local.HeroProgress heroToAdd)
    {
        var length = Local.PlayerProgress.Instance.Squad.Heroes.Length;
        for (int i = 0; i < length; ++i)
        {
            if (Local.PlayerProgress.Instance.Squad.Heroes[i] == null)
            {
                Local.PlayerProgress.Instance.Squad.SetHero(heroToAdd, i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Called only when no slot is empty. If a squad hero shares the new hero's set, the first hero
    /// from another set is replaced. Otherwise one of the lowest-Power heroes is picked at random:
    /// Powers 50, 30, 30 pick one of the two 30s.
    /// </summary>
    private void ReplaceHeroInSquad(Local.HeroProgress heroToAdd)
    {
        var slotIndex = -1;
        var squadHeroes = new List<Local.HeroProgress>(Local.PlayerProgress.Instance.Squad.Heroes);
        
        var setOfNew = setsOfHeroes[heroToAdd.Settings];
        var containsSameSetInSquad = squadHeroes.Select(i => setsOfHeroes[i.Settings])
            .Any(setOfOld => setOfOld == setOfNew);
        if (containsSameSetInSquad)
        {
            for (int i = 0; i < squadHeroes.Count; ++i)
            {
                var currentHero = squadHeroes[i];
                var setOfCurrent = setsOfHeroes[currentHero.Settings];
                if (setOfCurrent != setOfNew)
                {
                    slotIndex = i;
                    break;
                }
            }
        }

        if (slotIndex < 0)
        {
            squadHeroes = squadHeroes.Where(item => item != null).OrderBy(a => a.Power).ToList();
            var list = squadHeroes.Where(item => squadHeroes[0].Power.CompareTo(item.Power) == 0).ToList();
            var hero = list[UnityEngine.Random.Range(0, list.Count)];
            slotIndex = Array.IndexOf(Local.PlayerProgress.Instance.Squad.Heroes, hero);
        }

        Local.PlayerProgress.Instance.Squad.SetHero(heroToAdd, slotIndex);
    }
    #endregion

    private void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// Pairs a completed set widget with the page it sits on, for ShowingAnimationsOfCollectedSets.
    /// </summary>
    private class SetAnimationInfo
    {
        public HeroCollectionSet HeroesSet;
        public int PageNumber;

        public SetAnimationInfo(HeroCollectionSet heroesSet, int pageNamber)
        {
            HeroesSet = heroesSet;
            PageNumber = pageNamber;
        }
    }
}
