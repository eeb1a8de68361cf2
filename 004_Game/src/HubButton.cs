/*
 * Drives one hub menu button. Setup picks the ButtonInfo for a ButtonType, decides from the
 * player's progress flags whether the button is enabled, shows only that type's icon and localizes
 * its label. SetUpForEvent and SetUpForPseudoEvent restyle the button from an event description
 * instead. The chosen type is kept in buttonType and exposed through Type, so OnClick listeners
 * can tell buttons apart. A click reaches OnClick, and plays the click sound, only when the
 * attached Button (if there is one) is interactable and at least one handler is subscribed.
 */
using System;
using System.Collections;
using System.Linq;
using Game;
using Game.Battle;
using Game.Settings;
using Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameEvent;


public class HubButton : MonoBehaviour, IPointerClickHandler
{
    public HubButton()
    {
        
    }
    
    /// <summary>
    /// Inspector-filled pair of the icon to reveal and the localization key used as the label text.
    /// The default title applies to the empty info that Setup creates in its default branch.
    /// </summary>
    [Serializable]
    public class ButtonInfo
    {
        public Image icon;
        public string title = "Unnamed";
    }
    
    /// <summary>
    /// Event (6) has no info field of its own; Setup maps it to infoBoss.
    /// </summary>
    public enum ButtonType : int
    {
        Unknown = 0,
        Heroes = 1,
        Inventory = 2,
        Portal = 3,
        Adventure = 4,
        PvP = 5,
        Event = 6,
        Bank = 7,
        Treasury = 8,
    }
    
    public ButtonType Type { get { return buttonType; } }
    public event UnityAction<HubButton> OnClick;


    [SerializeField] private ButtonInfo infoHeroes;
    [SerializeField] private ButtonInfo infoInventory;
    [SerializeField] private ButtonInfo infoPortal;
    [SerializeField] private ButtonInfo infoAdventure;
    [SerializeField] private ButtonInfo infoPvP;
    [SerializeField] private ButtonInfo infoBank;
    [SerializeField] private ButtonInfo infoBoss;
    [SerializeField] private ButtonInfo infoTreasury;
    /// <summary>
    /// Every icon the prefab carries. Setup hides them all and reactivates the chosen one, while
    /// SetUpForEvent matches icons by GameObject name.
    /// </summary>
    [SerializeField] private Image[] allIcons;
    /// <summary>
    /// These four fields form two visual variants, and SetUpButtonApperance shows only one
    /// background and label pair at a time.
    /// </summary>
    [SerializeField] private Image normalButtonBgImage;
    [SerializeField] private Image eventButtonBgImage;
    [SerializeField] private Text normalButtonLabel;
    [SerializeField] private Text eventButtonLabel;

    [SerializeField] private float waitAnimationTimeAfterClick = 0.1f;

    public GameEvent.EventHubButtonInfo EventInfo { get { return eventButtonInfo; } }

    // Private
    [NonSerialized] private ButtonInfo selfButtonInfo;
    /// <summary>
    /// Assigned only by SetUpForEvent, so EventInfo stays null on buttons configured only through
    /// Setup.
    /// </summary>
    [NonSerialized] private GameEvent.EventHubButtonInfo eventButtonInfo;
    private ButtonType buttonType;
    private bool waitingAnimation;

    /// <summary>
    /// Set in the Portal branch when the portal timer is missing or has run out, and read when
    /// choosing whether to localize the event label.
    /// </summary>
    private bool showFree;


    /// <summary>
    /// Must run before the button is used, since the icon, label and enabled state all come from
    /// here. The enabled MonoBehaviour flag is computed per type and then handed to
    /// DisableUI.SetEnabled for the GameObject.
    /// </summary>
    public void Setup(ButtonType type)
    {
        buttonType = type;
        eventButtonLabel.enabled = false;
        switch (buttonType)
        {
            case ButtonType.Heroes:
                selfButtonInfo = infoHeroes;
                enabled = Local.PlayerProgress.Instance.Info.HeroesCollection;
                break;
            case ButtonType.Inventory:
                selfButtonInfo = infoInventory;
                enabled = Local.PlayerProgress.Instance.Info.Inventory;
                break;
                
            case ButtonType.Portal:
                selfButtonInfo = infoPortal;
				enabled = Local.PlayerProgress.Instance.Info.Portal;
                
                // The portal counts as free when the server timer named portal is missing or its
                // Left is zero or below. For example, Left = 0 or Left = -5 both set showFree,
                // while a positive Left leaves it as it was.
                var portalTimer = ServerTimers.Get("portal");
                if (portalTimer == null) {
                    Debug.LogF("PORTALPORTALPORTAL TIME ONE "+portalTimer);
                    SetUpButtonApperance(false);
                    showFree = true;
                    eventButtonLabel.enabled = true;
                } else {
                    if (portalTimer.Left<=0) {
                        Debug.LogF("PORTALPORTALPORTAL TIME TWO "+portalTimer);
                        SetUpButtonApperance(false);
                        showFree = true;
                        eventButtonLabel.enabled = true;
                    }
                }

                break;
            case ButtonType.Adventure:
                selfButtonInfo = infoAdventure;
				enabled = Local.PlayerProgress.Instance.Info.PvE;
                break;
            case ButtonType.PvP:
                selfButtonInfo = infoPvP;
				enabled = Local.PlayerProgress.Instance.Info.PvP;
                // Only an enabled PvP button starts the watcher that can later turn it off.
                if (enabled)
                {
                    StartCoroutine(CheckPvPAvailable());
                }
                break;
            case ButtonType.Bank:
                selfButtonInfo = infoBank;
                enabled = true;
                break;
            case ButtonType.Event:
                selfButtonInfo = infoBoss;
                enabled = true;
                buttonType = ButtonType.Event;
                SetUpButtonApperance(false);
                break;
            case ButtonType.Treasury:
                selfButtonInfo = infoTreasury;
                // Treasury is gated by the same PvP progress flag as the PvP button.
                enabled = Local.PlayerProgress.Instance.Info.PvP;
                break;
            // Unknown, or any value without a case, gets an empty ButtonInfo with no icon and the
            // default title, and the button is disabled.
            default:
                selfButtonInfo = new ButtonInfo();
                enabled = false;
                break;
        }
        DisableUI.SetEnabled(gameObject, enabled);

        // Hiding every icon first keeps a button that is reconfigured from another type from
        // showing its old icon.
        foreach (Image icon in allIcons)
            icon.gameObject.SetActive(false);

        if (selfButtonInfo.icon != null)
            selfButtonInfo.icon.gameObject.SetActive(true);

        // Both branches restore the normal background and label. The free portal case also
        // localizes the event label with the hub portal key.
        if(showFree && buttonType == ButtonType.Portal) {
           
            SetUpButtonApperance(false);
            Localizer.LocalizeAndShow(eventButtonLabel, "hub portal");   
        } else {
            SetUpButtonApperance(false);           
        }
        
        Localizer.LocalizeAndShow(normalButtonLabel, selfButtonInfo.title);
    }


    /// <summary>
    /// Restyles the button for an event. The icon shown is the one whose GameObject name equals the
    /// event type's ToString, so icon objects must be named after EventType values. Both labels get
    /// the event's localization key, and neither enabled nor DisableUI is touched here.
    /// </summary>
    public void SetUpForEvent(GameEvent.EventHubButtonInfo eventInfo)
    {
        buttonType = ButtonType.Event;
        eventButtonInfo = eventInfo;

        var buttonSpriteName = eventInfo.EventType.ToString();
        allIcons.ToList().ForEach(icon => icon.gameObject.SetActive(icon.name == buttonSpriteName));

        Localizer.LocalizeAndShow(eventButtonLabel, eventButtonInfo.LocKey);
        Localizer.LocalizeAndShow(normalButtonLabel, eventButtonInfo.LocKey);
        SetUpButtonApperance(false);
    }

    /// <summary>
    /// Applies the event styling, then overrides buttonType so clicks are handled as the matching
    /// regular type. PvP and BigBoss read the PvP progress flag. Bank, and any other event type,
    /// keeps the current enabled value; other types also stay Event.
    /// </summary>
    public void SetUpForPseudoEvent(EventHubButtonInfo eventInfo)
    {
        SetUpForEvent(eventInfo);
        switch (eventInfo.EventType)
        {
            case Game.Settings.EventType.PvP:
                buttonType = ButtonType.PvP;
                enabled = Local.PlayerProgress.Instance.Info.PvP;
                break;
            case Game.Settings.EventType.BigBoss:
                buttonType = ButtonType.Event;
                enabled = Local.PlayerProgress.Instance.Info.PvP;
                break;
            case Game.Settings.EventType.Bank:
                buttonType = ButtonType.Bank;
                break;
        }
        DisableUI.SetEnabled(gameObject, enabled);
    }

    /// <summary>
    /// false shows the normal background and label and hides the event pair; true does the reverse.
    /// </summary>
    private void SetUpButtonApperance(bool isEventButton)
    {
        normalButtonBgImage.enabled = !isEventButton;
        normalButtonLabel.enabled = !isEventButton;

        eventButtonBgImage.enabled = isEventButton;
        eventButtonLabel.enabled = isEventButton;
    }

    /// <summary>
    /// The Button component is optional: without one every click counts, and with one its
    /// interactable flag decides.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        var button = GetComponent<Button>();
        var canClick = true;
        if (button != null)
        {
            canClick = button.interactable;
        }
        if (canClick)
        {
         if (OnClick != null)
            {
                SoundClick.Play();
                OnClick(this); 
            }
            
        }
    }

    /// <summary>
    /// Same gating as OnPointerClick, but the Button's interactable state is read only after
    /// waitAnimationTimeAfterClick seconds (0.1 by default). waitingAnimation is cleared before
    /// OnClick fires.
    /// </summary>
    private IEnumerator WaitButtonAnimationBeforeClick()
    {
        yield return new WaitForSeconds(waitAnimationTimeAfterClick);
        var button = GetComponent<Button>();
        var canClick = true;
        if (button != null)
            canClick = button.interactable;

        waitingAnimation = false;
        if (canClick)
        {
            if (OnClick != null)
            {
                SoundClick.Play();
                OnClick(this);
            }
        }
    }

    /// <summary>
    /// Yields one frame at a time while the PvP flag stays true. Once the flag reads false, the
    /// button is disabled both as a MonoBehaviour and through DisableUI, and the coroutine ends.
    /// </summary>
    private IEnumerator CheckPvPAvailable()
    {
        while(Local.PlayerProgress.Instance.Info.PvP)
            yield return null;

        DisableUI.SetEnabled(gameObject, enabled = false);
    }
}
