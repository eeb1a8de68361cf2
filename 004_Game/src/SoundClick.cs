/*
 * Plays the button sound whenever a UI pointer click reaches this object. Code can call Play
 * directly as well.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Elsarex.Framework;

public class SoundClick : MonoBehaviour, IPointerClickHandler
{
    public static void Play()
    {
        Sounds.PlaySound("button", 0f, 0.35f, null);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        Play();
    }
}
