/*
 * A tab button that, on a click, tells its listener so other tabs can be turned off, then marks
 * itself selected and shows its own child panel. Selection swaps which image groups are visible
 * and moves the button in its sibling order. Separately, the button shows or hides itself by
 * whether its child panel has content, in Start or when NeedRefresh is set, and reports that to
 * the listener, which must already be assigned by then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Tab
{
    public class UITabButton : Button
    {
        [SerializeField]
        public List<GameObject> activeImages;

        [SerializeField]
        public List<GameObject> inactiveImages;

        [SerializeField]
        public RectTransform childPanel;

        /// <summary>
        /// Set through NeedRefresh and consumed by Update, which clears it before calling
        /// RefreshTab so each request refreshes once.
        /// </summary>
        private bool needRefresh;
        private UITabListener listener;
        private bool isSelected;

        public bool NeedRefresh
        {
            get { return needRefresh; }
            set
            {
                needRefresh = value;

                // Update does not run while this tab is hidden, so refresh right away
                if (value && !gameObject.activeSelf)
                {
                    needRefresh = false;
                    RefreshTab();
                }
            }
        }

        public UITabListener Listener
        {
            get { return listener; }
            set { listener = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;

                if (value)
                {
                    // handle tab button
                    foreach (var panel in activeImages)
                    {
                        panel.gameObject.SetActive(value);
                    }

                    foreach (var panel in inactiveImages)
                    {
                        panel.SetActive(!value);
                    }

                    RectTransform tab = (RectTransform)transform;

                    // Moving the selected button to the last sibling makes Unity UI draw it above
                    // the other tabs; deselecting moves it to the front, behind them.
                    tab.SetAsLastSibling();
                }
                else
                {
                    // handle tab button
                    foreach (var panel in activeImages)
                    {
                        panel.SetActive(value);
                    }

                    foreach (var panel in inactiveImages)
                    {
                        panel.SetActive(!value);
                    }

                    RectTransform tab = (RectTransform)transform;

                    tab.SetAsFirstSibling();
                }
            }
        }

        protected override void Awake()
        {
        }

        protected override void Start()
        {
            RefreshTab();            
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Inactive or non-interactable buttons ignore the click, including the base click
            // handling.
            if (!IsActive() || !IsInteractable())
                return;

            EnableTab(true);

            base.OnPointerClick(eventData);
        }

        public void EnableTab(bool value)
        {
            // Notify tabController
            if (listener != null)
            {
                // The listener is told first because a controller answering true turns every tab
                // off, this one included; the lines after it then turn this tab back on, so the
                // order matters.
                listener.OnEnableTab(value);
            }

            // Update tab button get button click
            IsSelected = value;

            // Update child panel that get button click
            childPanel.gameObject.SetActive(value);
        }

        private void RefreshTab()
        {
            if (Application.isPlaying)
            {
                // The count includes childPanel's own RectTransform and inactive descendants, so
                // more than 2 means at least two descendants; a panel holding a single child gives
                // 2 and the tab is hidden.
                if (childPanel != null && childPanel.gameObject.GetComponentsInChildren<RectTransform>(true).Length > 2)
                {
                    this.gameObject.SetActive(true);
                    listener.OnActivateTab(this, true);
                }
                else
                {
                    this.gameObject.SetActive(false);
                    listener.OnActivateTab(this, false);
                }
            }
        }

        private void Update()
        {
            if (NeedRefresh)
            {
                this.NeedRefresh = false;

                RefreshTab();
            }
        }
    }
}
