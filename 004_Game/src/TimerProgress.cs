/*
 * Each frame, drives the sibling MaskedSlider with the remaining share of the battle's game timer,
 * computed as one minus its normalized time.
 */
using UnityEngine;

[RequireComponent(typeof(MaskedSlider))]
public class TimerProgress : MonoBehaviour
{
    private MaskedSlider slider;

    void Awake()
    {
        slider = GetComponent<MaskedSlider>();
    }

    void LateUpdate()
    {
        if (Game.Battle.Session.Instance != null)
        {
            slider.Progress = 1.0f - Game.Battle.Session.Instance.GameTimer.NormalizedTime;
        }
    }
}
