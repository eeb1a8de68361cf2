/*
 * Drives a toggle switch for the cloud-save flag kept in
 * Local.PlayerProgress.Instance.CloudSaveEnabled. Awake wires the button and caches child
 * localizers, including inactive ones. Start shows the saved state. Each click flips the flag,
 * fires an animator trigger, refreshes the cached localizers, and then asks ClientProgress to sync
 * locally and with the cloud.
 */
using UnityEngine;
using UnityEngine.UI;

class SaveEnableButton : MonoBehaviour
{
    [SerializeField]
    private Button switchButton;

    [SerializeField]
    private Animator switchAnimator;

    private const string ANIM_TRIGGER_TURN_ON = "turn_on";
    private const string ANIM_TRIGGER_TURN_OFF = "turn_off";

    private LocalizerTextComponent[] localizers;

    private void Awake()
    {
        if (switchButton != null)
        {
            switchButton.onClick.AddListener(OnClick);
        }

        localizers = this.GetComponentsInChildren<LocalizerTextComponent>(true);
    }

    private void Start()
    {
        ApplySettings(Local.PlayerProgress.Instance.CloudSaveEnabled);
    }

    private void ApplySettings(bool saveEnabled)
    {
        if (saveEnabled)
        {
            // Normalized time 1.0 on layer 0 jumps to the last frame of "on_off_button", so the
            // switch shows as on without playing the transition. When the flag is off, the
            // animator keeps its default state.
            switchAnimator.Play("on_off_button", 0, 1.0f);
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
        Local.PlayerProgress.Instance.CloudSaveEnabled = !Local.PlayerProgress.Instance.CloudSaveEnabled;
        ApplyAnimation(Local.PlayerProgress.Instance.CloudSaveEnabled);

        foreach (var item in localizers)
        {
            item.ApplyLocalization();
        }

        HAPClient.Progress.ClientProgress.Instance.SyncProgress();
        HAPClient.Progress.ClientProgress.Instance.SyncProgressWithCloud();
    }
}
