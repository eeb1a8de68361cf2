/*
 * Lets a switch turn the global sound or music flag in Sounds on and off, picked by
 * controlledSoundModule. Awake hooks the button's click and caches every child localizer. Start
 * reads the current flag and, when it is on, snaps the switch animation to its on pose. Each click
 * flips the flag, fires an animator trigger and then re-applies every cached localizer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundEnableButton : MonoBehaviour
{
    public enum SoundModuleType
    {
        GlobalSound,
        GlobalMusic
    }
    [SerializeField] private SoundModuleType controlledSoundModule;
    [SerializeField] private Button switchButton;
    
    [SerializeField] private Animator switchAnimator;

    private const string ANIM_TRIGGER_TURN_ON = "turn_on";
    private const string ANIM_TRIGGER_TURN_OFF = "turn_off";
    
    private LocalizerTextComponent[] localizers;
    
    void Awake ()
    {
        if (switchButton != null)
        {
            switchButton.onClick.AddListener (OnClick);
        }
        // Passing true also collects localizers on inactive children, so hidden texts are
        // refreshed too.
        localizers = GetComponentsInChildren<LocalizerTextComponent>(true);
    }

    private void Start()
    {
        bool isEnabled = false;
        
        switch (controlledSoundModule)
        {
            case SoundModuleType.GlobalSound:
                isEnabled = Sounds.SoundEnabled;
                break;
            case SoundModuleType.GlobalMusic:
                isEnabled = Sounds.MusicEnabled;
                break;
        }
        
        ApplySettings(isEnabled);
    }

    private void ApplySettings(bool soundEnabled)
    {
        if (soundEnabled)
        {
            // A normalized time of 1 starts the clip at its end, so the switch shows its on pose
            // without animating. Nothing is played for the off case.
            switchAnimator.Play("on_off_button", 0, 1f);
        }
    }
    
    private void ApplyAnimation(bool value, bool forceStateToEnd = false)
    {
        if (switchAnimator != null)
        {
            switchAnimator.SetTrigger(value ? ANIM_TRIGGER_TURN_OFF : ANIM_TRIGGER_TURN_ON);
        }
    }
    
    private void OnClick()
    {
        bool soundEnabled = false;
        switch (controlledSoundModule)
        {
            case SoundModuleType.GlobalSound:
                // The flag is flipped, written back to Sounds, and its new value is kept. For
                // example, if SoundEnabled was true, it becomes false and soundEnabled is false.
                soundEnabled = Sounds.SoundEnabled = !Sounds.SoundEnabled;
                break;
            case SoundModuleType.GlobalMusic:
                soundEnabled = Sounds.MusicEnabled = !Sounds.MusicEnabled;
                break;
        }
        
        ApplyAnimation(soundEnabled);
        
        // Runs after the flag has changed, so each child text is re-applied with the new setting
        // in place.
        foreach (var localizer in localizers)
        {
            localizer.ApplyLocalization();
        }
    }
}
