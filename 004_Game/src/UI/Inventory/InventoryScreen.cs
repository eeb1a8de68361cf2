/*
 * Drives an inventory UI that shows the player's inventory pages as horizontally snapped scroll
 * pages of item slots. From it the player can pick a slot to preview, sell or reforge its item,
 * and buy locked pages. Each scroll page groups pagesOnScreen inventory pages and is built by
 * cloning a panel template. The clone stays in a layout row as a placeholder, its grid child is
 * moved under the scroll view, and LateUpdate keeps each attached grid on its placeholder's
 * position, with grids more than one page from the active page detached to the scene root. Sell,
 * reforge and page purchase go through dialog windows, and areButtonsBlocked keeps the screen
 * inert from opening a dialog until a callback unblocks it. Show has to run before Refresh,
 * BlockGUI and the slot handling, because it sets collectionTransform and pageWidth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Localization;
using Match3.Common;
using Game.Settings;

namespace UI.Inventory
{
    public sealed class InventoryScreen : SingletonMonoBehaviour<InventoryScreen>
    {
        /// <summary>
        /// Prefab cloned once per slot by CreateSlotsForScreen; when it is left unset no slots are
        /// created.
        /// </summary>
        [SerializeField]
        private GameObject slotPrefab = null;

        [SerializeField]
        private Button backButton = null;

        [SerializeField]
        private Button sellButton = null;

        [SerializeField]
        private Button reforgeButton = null;

        /// <summary>
        /// Preview slot that SelectItem rebuilds with the chosen item and index -1, separate from
        /// the grid slots.
        /// </summary>
        [SerializeField]
        private InventorySlot selectedItem = null;

        [SerializeField]
        private Text selectedItemTitleText = null;

        [SerializeField]
        private Text selectedItemValueText = null;

        [SerializeField]
        private Text selectedItemDescriptionText = null;

        [SerializeField]
        private Text inventoryInfoText = null;

        [SerializeField]
        private Text inventoryTitleText = null;

        /// <summary>
        /// Panel template. On the first Show it is moved out of its parent, which becomes
        /// collectionTransform, and deactivated. Each scroll page is an active clone of it whose
        /// first child is the slot grid.
        /// </summary>
        [SerializeField]
        private RectTransform openedSlotsPanel = null;

		[SerializeField]
		private ScrollRectSnap snapScroll = null;

        [SerializeField]
        private Image effectIcon = null;

        [SerializeField]
        private RectTransform pagesDotsRoot = null;

        [SerializeField]
        private Image pageDotPrefab = null;

        [SerializeField]
        private SelectFrame selectFrame = null;

        [SerializeField]
        private List<Image> typeIcons = new List<Image>();

        [SerializeField]
        private List<ClassIndicator> classIndicators = new List<ClassIndicator>();

        /// <summary>
        /// Number of inventory pages grouped into one scroll page; every page index calculation
        /// here multiplies or divides by it.
        /// </summary>
        [SerializeField]
        private int pagesOnScreen = 4;

        /// <summary>
        /// Text passed to the portal reward window when the portal intro is shown after a sale.
        /// </summary>
        [SerializeField]
        private string tutPortalText = "tut portal text";

        /// <summary>
        /// Text passed to the portal reward window when a sale lifts the balance past the portal
        /// cost.
        /// </summary>
        [SerializeField]
        private string tutPortalActivationText = "portpamit";

        /// <summary>
        /// Duration in seconds of the toner fade in SwitchScreen.
        /// </summary>
        [SerializeField]
        private float switchingTime = 0.3f;

        /// <summary>
        /// Overlay whose alpha SwitchScreen fades; Show moves it to this object's parent.
        /// </summary>
        [SerializeField]
        private Image tonerImage = null;

        /// <summary>
        /// Objects SwitchScreen activates before fading in and deactivates after fading out.
        /// </summary>
        [SerializeField]
        private GameObject switchableObjects = null;

        /// <summary>
        /// Last index that passed SelectItem's range check; OnReforgeDone reselects it.
        /// </summary>
        private int lastSelectedItemIndex = -1;

        /// <summary>
        /// Grid slot components in creation order, scroll page by scroll page and child by child,
        /// so SelectItem indexes it with the same global slot index it uses for the inventory data.
        /// </summary>
        private List<InventorySlot> allSlots = new List<InventorySlot>();

        /// <summary>
        /// Placeholder clones laid out in collectionTransform; entry i gives the world position
        /// that scroll page i should occupy.
        /// </summary>
        private List<RectTransform> screens = new List<RectTransform>();

        /// <summary>
        /// Slot grids taken out of the placeholders; entry i matches screens[i] and is either under
        /// snapScroll or detached with no parent.
        /// </summary>
        private List<RectTransform> screensRoots = new List<RectTransform>();

        /// <summary>
        /// Grid slot of the current selection, used to place the select frame; null when nothing is
        /// selected.
        /// </summary>
        private InventorySlot highlightedSlot = null;

        /// <summary>
        /// Former parent of the panel template, holding the placeholders; null until the first
        /// Show.
        /// </summary>
        private RectTransform collectionTransform = null;

		/// <summary>
		/// True for the two seconds after a page purchase, during which BuySlotsInternal ignores
		/// calls.
		/// </summary>
		private bool isUnlocking = false;

        /// <summary>
        /// Slot index stored by each SelectItem call and read by sell, reforge and OnItemSold.
        /// </summary>
        private int selectedSlotIndex = -1;

        /// <summary>
        /// Purchase confirm dialog created by BuySlotsInternal; OnConfirm unsubscribes from it.
        /// </summary>
        private DialogWindows.UniversalConfirmDialog confirm;

        /// <summary>
        /// Set by BlockGUI and cleared by UnblockGUI; while set, Hide, SelectItem, screen clicks,
        /// sell and reforge return early.
        /// </summary>
        private bool areButtonsBlocked = false;

        /// <summary>
        /// Width of one scroll page, computed in Show from the grid layout and used to size
        /// collectionTransform.
        /// </summary>
        private float pageWidth;

        /// <summary>
        /// First active LockedSlots overlay found in the grids, in scroll page order, or null when
        /// none is active. GetComponentInChildren without arguments skips inactive objects, so the
        /// hidden overlays of unlocked pages are never returned.
        /// </summary>
        public LockedSlots FirstLockedSlots
        {
            get
            {
                return screensRoots.Select(screen => screen.GetComponentInChildren<LockedSlots>()).FirstOrDefault(locked => locked != null);
            }
        }

		public ScrollRectSnap ScrollRectSnap
		{
			get
			{
				return snapScroll;
			}
		}

        /// <summary>
        /// Prepares and opens the screen. On the first call it detaches the panel template, then it
        /// computes the page width, rebuilds grids and slots, wires the click handler and selects
        /// slot 0.
        /// </summary>
        public void Show()
        {
            // Runs once: collectionTransform stays set afterwards, so later calls skip the
            // template move.
            if (collectionTransform == null)
            {
                collectionTransform = openedSlotsPanel.parent as RectTransform;
                openedSlotsPanel.SetParent(collectionTransform.parent, false);

                openedSlotsPanel.gameObject.SetActive(false);
            }
            if (tonerImage != null)
            {
                tonerImage.transform.SetParent(transform.parent);
            }

            var grid = openedSlotsPanel.GetChild(0).GetComponent<GridLayoutGroup>();

            // Page width is four cell widths plus three gaps plus both paddings; for example, cell
            // width 100, spacing 10 and padding 20 on each side give 400 + 30 + 40 = 470.
            pageWidth = grid.cellSize.x * 4 + grid.spacing.x * 3 + grid.padding.left + grid.padding.right;

            Refresh();

            // Hides the frame before anything is selected; SelectItem(0) places it again.
            StartCoroutine(SetUpSelectFrame(false));

            UpdatePagesScrolling();

            // Removing before adding keeps a single subscription when Show runs more than once.
            snapScroll.GetComponentInChildren<InventoryScreenControl>().OnClick -= OnScreenClick;
            snapScroll.GetComponentInChildren<InventoryScreenControl>().OnClick += OnScreenClick;

            SelectItem(0);
		}

        /// <summary>
        /// Refuses while a dialog operation is pending; otherwise it blocks further input and hands
        /// control to the hub state.
        /// </summary>
        public void Hide()
        {
            if (areButtonsBlocked)
            {
                Debug.LogWarning("InventoryScreen: attempt to close while an operation is in progress.");
                return;
            }

            BlockGUI();

            StateManager.SetState(StateManager.State.Hub);
        }

        /// <summary>
        /// Shows the item at a global slot index in the preview, moves the select frame to its grid
        /// slot and scrolls to its scroll page when needed. An empty slot makes it call itself with
        /// index - 1, so the selection falls back to the nearest filled slot below. When slot 0 is
        /// empty too, the preview is cleared and both buttons are disabled. For example, selecting
        /// empty slot 3 with items only in slots 0 and 1 visits 3, 2 and 1 and shows slot 1.
        /// </summary>
        public void SelectItem(int index)
        {
            if (areButtonsBlocked)
            {
                Debug.LogWarning("InventoryScreen: attempt to select a slot while an operation is in progress.");
                return;
            }

            selectedSlotIndex = index;

            // This local shadows the field: it holds the inventory data slots, while this.allSlots
            // below holds the grid slot components.
            var allSlots = Local.PlayerProgress.Instance.Inventory.Slots;
            if ((index < 0) || (index >= allSlots.Length))
            {
                Debug.LogError("SelectItem failed : incorrect argument value");
                return;
            }

			lastSelectedItemIndex = index;

            var slot = allSlots[index];
            var item = slot.Item;

            // Hides the frame left by a previous selection before it is placed again.
            if (highlightedSlot != null)
            {
                StartCoroutine(SetUpSelectFrame(false));
            }

            if (item == null)
            {
                // Passing the null item resets the effect icon, class flags and type icon before
                // the fallback.
                ItemUtility.SetItemEffectInfo(effectIcon, selectedItemValueText, item);
                SetItemClassFlags(item);
                SetItemTypeIcon(null);

                if (index > 0)
                {
                    SelectItem(index - 1);
                }
                else
                {
                    selectedItem.Build(this, null, -1);
                    StartCoroutine(SetUpSelectFrame(false));
                    highlightedSlot = null;

                    selectedItemTitleText.text = string.Empty;
                    selectedItemValueText.text = string.Empty;
                    selectedItemDescriptionText.text = string.Empty;
                    sellButton.interactable = false;
                    reforgeButton.interactable = false;
                }

                return;
            }

            if (selectedItem == null)
            {
                Debug.LogWarning("ShowAllItems failed : Component InventorySlot not found");
                return;
            }

            selectedItem.Build(this, item, -1);
            highlightedSlot = this.allSlots[index];

            int currentPage = snapScroll.ActivePage;
            // Integer division by 16 maps the slot to its scroll page; for example, slot 35 maps
            // to page 2.
            int targetPage = index / 16;

            if (targetPage != currentPage)
            {
                // A page change defers both the scroll and the frame placement to the end of the
                // frame; on the same page the frame is placed through the coroutine one frame
                // later.
                Coroutiner.InvokeAtEndOfFrame(() =>
                {
                    snapScroll.ActivePage = targetPage;
                    selectFrame.SetUp(true, highlightedSlot.transform.position);
                });
            }
            else
            {
                StartCoroutine(SetUpSelectFrame(true, highlightedSlot.transform));
            }

            ItemUtility.SetItemEffectInfo(effectIcon, selectedItemValueText, item);
            
            SetItemClassFlags(item);
            SetItemTypeIcon(item);

			Localizer.LocalizeAndShow(selectedItemTitleText, item.Settings.ItemName);
            Localizer.LocalizeAndShow(selectedItemDescriptionText, item.Settings.Description);
            
            sellButton.interactable = true;
            // Sell is enabled for any filled slot; reforge follows the item's setting.
            reforgeButton.interactable = item.Settings.IsReforgable;
        }

        /// <summary>
        /// Grids that RefreshPages detached have no parent, so they are not children of this object
        /// and would not be destroyed along with it; they are destroyed here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            foreach (var screenRoot in screensRoots)
            {
                if ((screenRoot != null) && (screenRoot.parent == null))
                {
                    Destroy(screenRoot.gameObject);
                }
            }
        }

        /// <summary>
        /// Rebuilds the page dots. Every Image under pagesDotsRoot, inactive ones included, is
        /// destroyed, one new dot is created per scroll page, and the scroll view gets the page
        /// count and dots. The handler is removed before it is added, so repeated calls keep one
        /// subscription.
        /// </summary>
        private void UpdatePagesScrolling()
        {
            var pageCount = GetUIPagesCount(Local.PlayerProgress.Instance.Inventory);
            var allDots = pagesDotsRoot.gameObject.GetComponentsInChildren<Image>(true);
            foreach (var dot in allDots)
            {
				Destroy(dot.gameObject);
            }

            var pageDots = new List<Image>(pageCount);
            for (int i = 0; i < pageCount; i++)
            {
                var dot = Instantiate(pageDotPrefab);
                dot.transform.SetParent(pagesDotsRoot, false);

                pageDots.Add(dot);
            }

            snapScroll.OnPageChanged -= SnapScroll_OnPageChanged;
            snapScroll.OnPageChanged += SnapScroll_OnPageChanged;
            snapScroll.UpdatePages(pageCount, pageDots.ToArray());
        }

        /// <summary>
        /// When a refresh is already waiting for the scroll to settle, a second page change cancels
        /// it and refreshes at once for the new page; otherwise a coroutine waits for the movement
        /// to stop first.
        /// </summary>
        private void SnapScroll_OnPageChanged(int oldPage, int newPage)
        {
            if (pagesRefreshCoroutine != null)
            {
                StopCoroutine(pagesRefreshCoroutine);
                pagesRefreshCoroutine = null;
                RefreshPages(newPage);

                return;
            }

            StartCoroutine(pagesRefreshCoroutine = RefreshPagesCoroutine(newPage));
        }

        private IEnumerator pagesRefreshCoroutine;

        /// <summary>
        /// Checks once per frame while the snap scroll is moving and stops waiting early when the
        /// left mouse button is held after a frame. It then refreshes and clears the field, so the
        /// next page change starts a new coroutine.
        /// </summary>
        private IEnumerator RefreshPagesCoroutine(int newPage)
        {
            while (snapScroll.IsNowMovingHorizontal)
            {
                yield return null;

                if (Input.GetMouseButton(0))
                {
                    break;
                }
            }

            RefreshPages(newPage);

            pagesRefreshCoroutine = null;
        }

        /// <summary>
        /// Keeps only grids within one page of newPage attached to the scroll view; for example,
        /// newPage 2 keeps grids 1, 2 and 3 attached and detaches grid 0 and grids 4 and up. Only
        /// grids whose attachment state differs are moved.
        /// </summary>
        private void RefreshPages(int newPage)
        {
            for (int i = 0; i < screensRoots.Count; i++)
            {
                bool shouldBeParented = Mathf.Abs(newPage - i) < 2;
                if ((screensRoots[i].parent != null) != shouldBeParented)
                {
                    if (shouldBeParented)
                    {
                        //we should parent page
                        screensRoots[i].SetParent(snapScroll.transform, false);
                        // Attached grids are reset to unit scale, placed first among the scroll
                        // view's children and aligned with their placeholder.
                        screensRoots[i].localScale = Vector3.one;
                        screensRoots[i].SetAsFirstSibling();
                        screensRoots[i].position = screens[i].position;
                    }
                    else
                    {
						//we should unparent page
						screensRoots[i].SetParent(null);
                        // Detached grids go to the scene root at a fixed parking position until
                        // they are attached again.
                        screensRoots[i].position = new Vector3(0, 500.0f);
                    }
                }
            }

            RefreshPagesRootsPositions();
        }

        /// <summary>
        /// Copies each placeholder's world position to its grid when that grid is attached;
        /// detached grids stay at their parking position.
        /// </summary>
        private void RefreshPagesRootsPositions()
        {
            for (int i = 0; i < screensRoots.Count; i++)
            {
                var position = screens[i].position;
                if (screensRoots[i].parent != null)
                {
                    screensRoots[i].position = position;
                }
            }
        }

        /// <summary>
        /// Runs every frame after Update, so attached grids follow any movement of their
        /// placeholders.
        /// </summary>
        private void LateUpdate()
        {
            RefreshPagesRootsPositions();
        }

        /// <summary>
        /// Hit-tests a screen point from InventoryScreenControl using the main camera. A hit on any
        /// active LockedSlots overlay opens the purchase dialog and ends the handling, so the slots
        /// beneath it get no click. Otherwise each grid slot containing the point gets a simulated
        /// click.
        /// </summary>
        private void OnScreenClick(Vector3 position)
        {
            if (areButtonsBlocked)
            {
                return;
            }

            var locked = gameObject.GetComponentsInChildren<LockedSlots>().ToList();
            foreach (var item in locked)
            {
                if(RectTransformUtility.RectangleContainsScreenPoint(item.transform as RectTransform, position, Camera.main))
                {
                    BuySlotsInternal();
                    return;
                }
            }

            foreach (var slot in allSlots)
            {
                if(RectTransformUtility.RectangleContainsScreenPoint(slot.selfTransform as RectTransform, position, Camera.main))
                {
                    slot.SimulateClick();
                }
            }
        }

        /// <summary>
        /// Hides the frame, or shows it on the given slot's position after waiting one frame by
        /// default; the transform is needed whenever isEnabled is true.
        /// </summary>
        private IEnumerator SetUpSelectFrame(bool isEnabled, Transform highlightedSlotTransform = null, bool delay = true)
        {
            if (isEnabled)
            {
                if (delay)
                {
                    yield return null;
                }

                selectFrame.SetUp(true, highlightedSlotTransform.position);
            }
            else
            {
                selectFrame.SetUp(false);
            }
        }

        /// <summary>
        /// Enables exactly one type icon: index 0 for armor and any other type, 1 for special and
        /// soul items, and 2 for weapons, so typeIcons needs at least three entries. A null item
        /// leaves every icon hidden.
        /// </summary>
        private void SetItemTypeIcon(Local.ItemProgress item)
        {
            if (item == null)
            {
                typeIcons.ForEach(icon => icon.enabled = false);
                return;
            }

            typeIcons.ForEach(icon => icon.enabled = false);
            int i = 0;
            switch (item.Settings.Type)
            {
                case ItemSettings.ItemType.Armor:
                    {
                        i = 0;
                        break;
                    }
                case ItemSettings.ItemType.Special:
                case ItemSettings.ItemType.Soul:
                    {
                        i = 1;
                        break;
                    }
                case ItemSettings.ItemType.Weapon:
                    {
                        i = 2;
                        break;
                    }
                default:
                    {
                        i = 0;
                        break;
                    }
            }
            typeIcons[i].enabled = true;
        }

        /// <summary>
        /// Fills the indicators from the first onward with the hero classes the item allows, in
        /// enum order, skipping None and All. For an item allowing two classes, indicators 0 and 1
        /// show them and the rest stay hidden. classIndicators needs an entry for each allowed
        /// class.
        /// </summary>
        private void SetItemClassFlags(Local.ItemProgress item)
        {
            classIndicators.ForEach(ind => ind.HideAllClasses());
            if (item == null)
            {
                return;
            }

            var classes = item.Settings.Class;
            int index = 0;
            foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass)).Cast<HeroClass>())
            {
                switch (heroClass)
                {
                    case HeroClass.None:
                    case HeroClass.All:
                        {
                            continue;
                        }
                }
                if (HeroClassExt.Contains(classes, heroClass))
                {
                    classIndicators[index++].ShowClass(heroClass.ToString());
                }
            }
        }

        /// <summary>
        /// Scrolls to the scroll page that holds the first locked inventory page; with four pages
        /// per screen, a first locked page 9 gives scroll page 2. Nothing changes when no page is
        /// locked.
        /// </summary>
        public void SelectLastUnlockedPage()
        {
            var pages = Local.PlayerProgress.Instance.Inventory.Pages;
            for (int i = 0, len = pages.Length; i < len; i++)
            {
                if (pages[i].Locked)
                {
                    snapScroll.ActivePage = i / pagesOnScreen;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first locked inventory page at index pagesOnScreen or later, or null when
        /// none is locked there.
        /// </summary>
        public Local.InventoryPage GetLastUnlockedPage()
        {
            var pages = Local.PlayerProgress.Instance.Inventory.Pages;
            //we wont test first pages due to page size price description
            for (int i = pagesOnScreen, len = pages.Length; i < len; i++)
            {
                if (pages[i].Locked)
                {
                    return pages[i];;
                }
            }

            return null;
        }

        /// <summary>
        /// Grids and slot objects have to exist before RefreshSlots builds them from the inventory
        /// data.
        /// </summary>
        private void Refresh()
        {
            RefreshSlotsScreens();
            RefreshSlots();
            UpdateInventoryInfo();
        }

        /// <summary>
        /// Shows filled versus total slots of the unlocked pages, subtracting the locked pages'
        /// slots from EmptySlotsCount. With 8 pages of 16 slots, 3 of them locked, and 60 empty
        /// slots, empty becomes 60 - 48 = 12 and total becomes (8 - 3) * 16 = 80, so the text shows
        /// 68 of 80.
        /// </summary>
        private void UpdateInventoryInfo()
        {
            var equipsPerPage = Local.PlayerProgress.Instance.Inventory.BaseInventory.SlotsPerPage;

            var lockedPages = GetLockedPagesCount();
            var emptySlots = Local.PlayerProgress.Instance.Inventory.EmptySlotsCount - (lockedPages * equipsPerPage);
            var totalSlots = (Local.PlayerProgress.Instance.Inventory.Pages.Length - lockedPages) * equipsPerPage;

			Localizer.LocalizeAndShow(inventoryInfoText, "equips info", totalSlots - emptySlots, totalSlots);
        }

        /// <summary>
        /// Counts pages from the first locked one to the end, or 0 when none is locked; with 8
        /// pages and page 5 the first locked, it returns 3. Any unlocked page after a locked one is
        /// counted too.
        /// </summary>
        private int GetLockedPagesCount()
        {
            var pages = Local.PlayerProgress.Instance.Inventory.Pages;
            for (int i = 0; i < pages.Length; i++)
            {
                if (pages[i].Locked)
                {
                    return pages.Length - i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Integer division: 10 pages with four per screen give 2 scroll pages, and the remaining 2
        /// pages get no scroll page.
        /// </summary>
        private int GetUIPagesCount(Local.InventoryProgress inventory)
        {
            return inventory.PagesCount / pagesOnScreen;
        }

        /// <summary>
        /// Grows or shrinks the grids to one per scroll page. After any change it resizes the
        /// layout row, rebuilds the page dots, aligns the grids and scrolls to the first locked
        /// page.
        /// </summary>
        private void RefreshSlotsScreens()
        {
            var inventory = Local.PlayerProgress.Instance.Inventory;

            var uiPagesCount = GetUIPagesCount(inventory);
            if (screens.Count < uiPagesCount)
            {
                for (int i = screens.Count; i < uiPagesCount; i++)
                {
                    // Each new scroll page is a clone of the template: its grid child moves under
                    // the scroll view into screensRoots, while the emptied clone joins
                    // collectionTransform's layout as the placeholder.
                    var screen = Instantiate(openedSlotsPanel);
                    var grid = screen.GetChild(0) as RectTransform;
                    grid.SetParent(snapScroll.transform);
                    grid.localScale = Vector3.one;
                    grid.SetAsFirstSibling();
                    screensRoots.Add(grid);

                    screen.SetParent(collectionTransform, false);
                    screen.localScale = Vector3.one;
                    screen.gameObject.SetActive(true);

                    screens.Add(screen);
                    // The slot count is pagesOnScreen times the slot count of inventory page i,
                    // for example 4 * 4 = 16.
                    CreateSlotsForScreen(grid, pagesOnScreen * inventory.Pages[i].SlotsCount);

                    // Moving the locked overlays after the new slots draws them on top and keeps
                    // the slots at child indices from 0, which RefreshSlots reads with GetChild.
                    grid.GetComponentsInChildren<LockedSlots>().ToList().ForEach(item => item.GetComponent<RectTransform>().SetAsLastSibling());
                }
            }
            else if (screens.Count > uiPagesCount)
            {
                // Shrinking walks from the last page down, drops that grid's slots from allSlots,
                // and destroys both the placeholder and the grid.
                for (int i = screens.Count - 1; i >= uiPagesCount; i--)
                {
                    foreach (RectTransform slot in screensRoots[i])
                    {
                        allSlots.Remove(slot.GetComponent<InventorySlot>());
                    }

                    Destroy(screens[i].gameObject);
                    screens.RemoveAt(i);

                    Destroy(screensRoots[i].gameObject);
                    screensRoots.RemoveAt(i);
                }
            }
            else
            {
                // With the count unchanged only the overlays are refreshed; sizing, dots and
                // scroll position stay as they are.
                RefreshLockedScreens();
                return;
            }

            var hLayout = collectionTransform.GetComponent<HorizontalLayoutGroup>();
            // Row width is one page width per placeholder plus the spacing between them; for
            // example, 3 pages of 470 with spacing 20 give 1410 + 40 = 1450.
            var totalWidth = pageWidth * screens.Count + hLayout.spacing * Mathf.Max(0, screens.Count - 1);
            collectionTransform.sizeDelta = new Vector2(totalWidth, collectionTransform.sizeDelta.y);

            RefreshLockedScreens();
            UpdatePagesScrolling();

            // Forcing a canvas update lays out the new placeholders, so the positions copied next
            // are current.
            Canvas.ForceUpdateCanvases();
            RefreshPagesRootsPositions();
            SelectLastUnlockedPage();
        }

        /// <summary>
        /// For each scroll page, shows the overlay with Index k exactly when inventory page i *
        /// pagesOnScreen + k is locked, and points every overlay back at this screen. Each grid
        /// needs an overlay for every k below pagesOnScreen, inactive ones included, because First
        /// throws when nothing matches.
        /// </summary>
        private void RefreshLockedScreens()
        {
            var inventory = Local.PlayerProgress.Instance.Inventory;

            var neededPagesCount = GetUIPagesCount(inventory);

            for (int i = 0; i < neededPagesCount; i++)
            {
                var locked = screensRoots[i].GetComponentsInChildren<LockedSlots>(true).ToList();
                locked.ForEach(item => item.Inventory = this);
                for (int lockedIndex = 0; lockedIndex < pagesOnScreen; lockedIndex++)
                {
                    var pageIndex = i * pagesOnScreen + lockedIndex;
                    var page = inventory.Pages[pageIndex];

                    var locker = locked.First(item => item.Index == lockedIndex);
                    locker.gameObject.SetActive(page.Locked);
                }
            }
        }

        /// <summary>
        /// Appends to allSlots in creation order, which gives the global slot order SelectItem
        /// relies on.
        /// </summary>
        private void CreateSlotsForScreen(RectTransform screenRoot, int count)
        {
            if (slotPrefab == null)
            {
                return;
            }

            for (int slotIndex = 0; slotIndex < count; slotIndex++)
            {
                var slotGO = Instantiate(slotPrefab);
                var slot = slotGO.GetComponent<InventorySlot>();
                slot.transform.SetParent(screenRoot, false);
                allSlots.Add(slot);
            }
        }

        /// <summary>
        /// Builds every grid slot from its inventory slot. In scroll page pageNum, slot i of
        /// inventory page pageNum * pagesOnScreen + u sits at child u * SlotsCount + i; for
        /// example, u 2, SlotsCount 4 and i 1 give child 9. total carries the global index across
        /// pages, and slots of locked pages are tinted and have their component disabled.
        /// </summary>
        private void RefreshSlots()
        {
            var inventory = Local.PlayerProgress.Instance.Inventory;

            var neededPagesCount = GetUIPagesCount(inventory);
            int total = 0;

            for (int pageNum = 0; pageNum < neededPagesCount; pageNum++)
            {
                for (int uiPageIndex = 0; uiPageIndex < pagesOnScreen; uiPageIndex++)
                {
                    var pageIndex = pageNum * pagesOnScreen + uiPageIndex;
                    var page = inventory.Pages[pageIndex];

                    for (int i = 0; i < page.SlotsCount; i++)
                    {
                        int childIndex = uiPageIndex * page.SlotsCount + i;

                        var slot = screensRoots[pageNum].GetChild(childIndex).GetComponent<InventorySlot>();
                        var item = page.Slots[i].Item;
                        slot.Build(this, item, total);
                        slot.SetTonerActive(page.Locked);
                        slot.enabled = !page.Locked;

                        total++;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a sell confirmation for the selected item and blocks the screen until the dialog
        /// answers. Cancel or a failed sale unblocks it, while a successful sale saves progress and
        /// lets OnItemSold refresh, unblock and reselect.
        /// </summary>
        private void SellSelectedItem()
        {
            if (areButtonsBlocked)
            {
                return;
            }

            var allItems = Local.PlayerProgress.Instance.Inventory.Slots;
            var slot = allItems[selectedSlotIndex];
            var item = slot.Item;

            if (item == null)
            {
                Debug.LogWarning("SellSelectedItem failed : item is null");

                return;
            }

            var confirmWindow = Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
            confirmWindow.ShowSellItem(item.Settings);
            confirmWindow.Cancel += UnblockGUI;

            // Diamond items are sold in their own currency and every other item is sold for gold;
            // both branches then run the same portal checks on their own balance.
            if (item.Settings.CurrencyType == ItemSettings.ItemCurrency.Diamond)
            {
                Debug.Log("POPOPOPOPOPOP ");
                confirmWindow.Confirm += () =>
                {
                    // Balance before the sale, used for the threshold check and the analytics
                    // event.
                    var diamondBefore = Local.PlayerProgress.Instance.Diamond;
                    if (item.Sell(item.Settings.CurrencyType))
                    {
                        Local.PlayerProgress.Instance.Save();
                        OnItemSold();
                        // With the portal info flag set, the portal intro is shown once if neither
                        // tutorial tracker has recorded it, and either close callback records it.
                        // After that, the activation message appears only when this sale lifts the
                        // balance from below the portal cost to at least the cost; for example,
                        // with cost 100, 90 before and 120 after.
                        if (Local.PlayerProgress.Instance.Info.Portal)
                      {
                             if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal, null) &&
                                !TutorialHub.IsShowed(Local.PlayerProgress.GameActivities.Activity.Portal))
                            {
                                var tutPortal = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                                tutPortal.Show(DialogWindows.UniversalRewardWindow.Special.Portal, () =>
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
                                }, () =>
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
                                }, tutPortalText);
                            }
                            else if (Local.PlayerProgress.Instance.Info.Portal)
                            {
                                {
                                    var diamondCurrent = Local.PlayerProgress.Instance.Diamond;
                                    if (Local.PlayerProgress.Instance.Info.Portal &&
                                        diamondBefore < PortalSettings.Instance.Cost &&
                                        diamondCurrent >= PortalSettings.Instance.Cost)
                                    {
                                        var tutPortal = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                                        tutPortal.Show(DialogWindows.UniversalRewardWindow.Special.Portal, null, null, tutPortalActivationText);
                                    }
                                }
                            }
                        }
                        if ((item != null) && (item.Settings != null))
                        {
                            GameAnalyticsTracker.SaleItem(item.Settings.Id, diamondBefore);
                        }
                    }
                    else
                    {
                        UnblockGUI();
                    }
                };
            }
            else
            {
                confirmWindow.Confirm += () =>
                {
                    var goldBefore = Local.PlayerProgress.Instance.Gold;
                    if (item.Sell(ItemSettings.ItemCurrency.Gold))
                    {
                        Local.PlayerProgress.Instance.Save();
                        OnItemSold();
                        if (Local.PlayerProgress.Instance.Info.Portal)
                        {
                            if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Portal, null) &&
                                !TutorialHub.IsShowed(Local.PlayerProgress.GameActivities.Activity.Portal))
                            {
                                var tutPortal = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                                tutPortal.Show(DialogWindows.UniversalRewardWindow.Special.Portal, () =>
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
                                }, () =>
                                {
                                    TutorialTriggers.Showed(TutorialTriggers.TutorialType.Portal, null);
                                }, tutPortalText);
                            }
                            else if (Local.PlayerProgress.Instance.Info.Portal)
                            {
                                {
                                    var goldCurrent = Local.PlayerProgress.Instance.Gold;
                                    if (Local.PlayerProgress.Instance.Info.Portal &&
                                        goldBefore < PortalSettings.Instance.Cost &&
                                        goldCurrent >= PortalSettings.Instance.Cost)
                                    {
                                        var tutPortal = Instantiate(WindowPrefabs.Instance.universalRewardWindow);
                                        tutPortal.Show(DialogWindows.UniversalRewardWindow.Special.Portal, null, null, tutPortalActivationText);
                                    }
                                }
                            }
                        }
                        if ((item != null) && (item.Settings != null))
                        {
                            GameAnalyticsTracker.SaleItem(item.Settings.Id, goldBefore);
                        }
                    }
                    else
                    {
                        UnblockGUI();
                    }
                };
            }

            // Blocking after the dialog is wired keeps the other controls inert until one of its
            // callbacks unblocks them.
            BlockGUI();
        }
        
        /// <summary>
        /// Opens the reforge window for the selected item and blocks until the window reports
        /// either a cancel or a reforged item.
        /// </summary>
        private void ReforgeSelectedItem()
        {
            if (areButtonsBlocked)
            {
                return;
            }

            var allItems = Local.PlayerProgress.Instance.Inventory.Slots;
            var slot = allItems[selectedSlotIndex];
            var item = slot.Item;

            if (item == null)
            {
                Debug.LogWarning("ReforgeSelectedItem failed : item is null");

                return;
            }

            window = Instantiate(WindowPrefabs.Instance.reforgeWindowPrefab);
            window.Build(item);
            window.ClosedAndCancelled += OnReforgeDone;
            window.ClosedAndReforgedItem += OnReforgeComplete;

            BlockGUI();
        }

        private Reforge.ReforgeEquipmentWindow window;

        private bool isSwitching = false;

        /// <summary>
        /// Fades the toner between opaque and clear over switchingTime. Showing activates the
        /// switchable objects first and fades from 1 to 0; hiding fades from 0 to 1 and then
        /// deactivates them. A second call waits until the running one ends. The loop runs until
        /// elapsed time passes switchingTime, Color.Lerp clamps the overshoot, and the end color is
        /// then set exactly.
        /// </summary>
        private IEnumerator SwitchScreen(bool isEnabled)
        {
            while (isSwitching)
            {
                yield return null;
            }

            isSwitching = true;
            tonerImage.enabled = true;
            if (isEnabled)
            {
                switchableObjects.SetActive(true);
            }

            float hidingTime = 0.0f;
            float startAlpha = isEnabled ? 1.0f : 0.0f;
            float endAlpha = 1.0f - startAlpha;
            var startColor = new Color(tonerImage.color.r, tonerImage.color.g, tonerImage.color.b, startAlpha);
            var endColor = new Color(tonerImage.color.r, tonerImage.color.g, tonerImage.color.b, endAlpha);
            while (hidingTime.CompareTo(switchingTime) <= 0)
            {
                hidingTime += Time.deltaTime;
                tonerImage.color = Color.Lerp(startColor, endColor, hidingTime / switchingTime);
                yield return null;
            }
            tonerImage.color = endColor;

            if (!isEnabled)
            {
                switchableObjects.SetActive(false);
            }
            tonerImage.enabled = false;
            isSwitching = false;
        }

        /// <summary>
        /// Puts the reforged item into the selected grid slot; a failure there is logged, so
        /// OnReforgeDone still unblocks the screen.
        /// </summary>
        private void OnReforgeComplete(Local.ItemProgress newItem)
        {
            try
            {
                allSlots[selectedSlotIndex].Build(this, newItem, selectedSlotIndex);
            }
            catch(Exception ex)
            {
                Debug.LogError("ReforgeSelectedItem failed: " + ex.Message);
            }

            OnReforgeDone();
        }

        /// <summary>
        /// Unblocking has to come first, since SelectItem returns early while blocked.
        /// </summary>
        private void OnReforgeDone()
        {
            UnblockGUI();
            SelectItem(lastSelectedItemIndex);
        }

        /// <summary>
        /// Refreshes from the inventory data, unblocks, then reselects the same index; if that slot
        /// is now empty, SelectItem falls back to a lower filled slot.
        /// </summary>
        private void OnItemSold()
        {
            Refresh();
            UnblockGUI();
            SelectItem(selectedSlotIndex);
		}

        /// <summary>
        /// Sets the block flag and forbids unlocking on every LockedSlots under
        /// collectionTransform, inactive ones included; UnblockGUI reverses both.
        /// </summary>
        public void BlockGUI()
        {
            areButtonsBlocked = true;
            foreach (var item in collectionTransform.GetComponentsInChildren<LockedSlots>(true))
            {
                item.IsUnlockingAllowed = false;
            }
        }

        private void UnblockGUI()
        {
            areButtonsBlocked = false;
            foreach (var item in collectionTransform.GetComponentsInChildren<LockedSlots>(true))
            {
                item.IsUnlockingAllowed = true;
            }
        }

        /// <summary>
        /// Buttons are wired once here rather than in Show, so repeated Show calls add no duplicate
        /// listeners.
        /// </summary>
        private void Start()
        {
            backButton.onClick.AddListener(Hide);
            sellButton.onClick.AddListener(SellSelectedItem);
            reforgeButton.onClick.AddListener(ReforgeSelectedItem);
            Localizer.LocalizeAndShow(sellButton.GetComponentInChildren<Text>(), "sell item");
            Localizer.LocalizeAndShow(reforgeButton.GetComponentInChildren<Text>(), "reforge item");
            Localizer.LocalizeAndShow(inventoryTitleText, "hub equips");
        }

        /// <summary>
        /// Rebuilds grids, slots and the info text after pages change.
        /// </summary>
        public void OnSlotsUnlocked()
        {
            Refresh();
        }

		/// <summary>
		/// Handles the purchase confirmation, pricing the first locked page in gold. If gold is
		/// short, it offers a coin pack, and on success it opens the purchase dialog again through
		/// BuySlotsInternal instead of buying directly.
		/// </summary>
		private void OnConfirm()
		{
			confirm.Confirm -= OnConfirm;
			var price = InventorySettings.Instance.GetPageCost(Local.PlayerProgress.Instance.Inventory.FirstLockedPageIndex);
		    if (Local.PlayerProgress.Instance.Gold < price)
		    {
		        DialogWindows.BuyCoinPackDialog.ShowForExpansiveAction(price, isOk =>
		        {
		            if (isOk)
		            {
		                BuySlotsInternal();
		            }
		        }, DialogWindows.BuyCoinPackDialog.ShowType.Other);
			}
			else
			{
				ApplyBuySlotsAction(price);
			}
		}

        /// <summary>
        /// The scroll and unlock animation run while the page is still locked, because
        /// StartShowLockAnimation looks for the first locked page; only then is gold taken, one
        /// page unlocked and progress saved. isUnlocking is set after the delay coroutine starts,
        /// which still comes before the coroutine clears it, since its first step waits two
        /// seconds.
        /// </summary>
        private void ApplyBuySlotsAction(int price)
        {
            SelectLastUnlockedPage();

            StartShowLockAnimation();

			Local.PlayerProgress.Instance.Gold -= price;
			Local.PlayerProgress.Instance.Inventory.UnlockPages(1);
			Local.PlayerProgress.Instance.Save();
			StartCoroutine(UnlockDelay());
			isUnlocking = true;
		}

        /// <summary>
        /// Plays the unlock animation on the overlay of the first locked page found in scroll page
        /// order, then stops; nothing plays when no page is locked.
        /// </summary>
        private void StartShowLockAnimation()
        {
            var inventory = Local.PlayerProgress.Instance.Inventory;

            for (int i = 0; i < screens.Count; i++)
            {
                for (int lockedIndex = 0; lockedIndex < pagesOnScreen; lockedIndex++)
                {
                    var pageIndex = i * pagesOnScreen + lockedIndex;
                    var page = inventory.Pages[pageIndex];

                    if (page.Locked)
                    {
                        var locker = screensRoots[i].GetComponentsInChildren<LockedSlots>().First(item => item.Index == lockedIndex);
                        locker.ShowUnlocking();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// After two seconds the purchase lock ends; the screen is refreshed only when an active
        /// locked overlay still exists.
        /// </summary>
        private IEnumerator UnlockDelay()
		{
			yield return new WaitForSeconds(2.0f);
			isUnlocking = false;
			var firstLocked = FirstLockedSlots;
            if (firstLocked != null)
            {
                OnSlotsUnlocked();
            }
        }

		/// <summary>
		/// Opens the page purchase dialog unless an unlock is still playing; an exception while
		/// creating it is logged and nothing else happens.
		/// </summary>
		public void BuySlotsInternal()
		{
			if (isUnlocking)
			{
				return;
			}

			try
			{
				confirm = Instantiate(WindowPrefabs.Instance.universalConfirmWindowPrefab);
				confirm.ShowInventorySlotBuy();
				confirm.Confirm += OnConfirm;
			    SoundClick.Play();
			}
			catch (Exception ex)
			{
				Debug.LogWarning("BuySlots failed: " + ex.Message);
				return;
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
			}
		}
    }
}
