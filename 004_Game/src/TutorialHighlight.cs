/*
 * Dims the screen with a full-canvas black overlay and lifts one target object above it. Highlight
 * starts FadeIn, which gives the overlay sorting order 100 and the target 101. FadeIn fades the
 * overlay in, holds until Reset sets canEnd, and fades it out. It then restores or removes the
 * target's Canvas and calls the caller's onEnd. A new Highlight call stops and disposes the
 * coroutine it last started.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;


using UI;

public sealed class TutorialHighlight : SingletonMonoBehaviour<TutorialHighlight>
{
    private const float TONER_ALPHA = 0.7f;
    private const float ANIMATION_LENGTH = 0.5f;

    private GameObject obj;
    private Canvas canvas;

    private IEnumerator animation;
    
    private bool canEnd;

    private Image toner;

    /// <summary>
    /// A null canvas ends the current highlight instead of starting one. Disposing a suspended
    /// iterator runs its finally block if it was inside the try, cleaning up the earlier target,
    /// but that highlight's onEnd is not called.
    /// </summary>
    public void Highlight(GameObject obj, Canvas canvas, Action onEnd = null)
    {
        if (canvas == null)
        {
            Reset();
            return;
        }
        if (animation == null)
        {
            StartHighlight(obj, canvas, onEnd);
        }
        else
        {
            StopCoroutine(animation);
            ((IDisposable)animation).Dispose();
            StartHighlight(obj, canvas, onEnd);
        }
    }

    /// <summary>
    /// Only requests the fade-out, which the running coroutine notices through canEnd; clearing
    /// animation makes a later Highlight start a new coroutine rather than stop this one.
    /// </summary>
    public void Reset()
    {
        if (animation != null)
        {
            canEnd = true;
            animation = null;
        }
    }

    private void StartHighlight(GameObject obj, Canvas canvas, Action onEnd)
    {
        this.obj = obj;
        this.canvas = canvas;
        StartCoroutine(animation = FadeIn(onEnd));
    }

    private IEnumerator FadeIn(Action onEnd)
    {
        while (StateManager.IsSwitching)
        {
            yield return null;
        }
        if (canvas == null)
        {
            yield break;
        }
        canEnd = false;

        if (toner != null)
        {
            Destroy(toner.gameObject);
        }
        toner = new GameObject("tutorialToner").AddComponent<Image>();
        var canvasScaler = canvas.GetComponent<CanvasScaler>();
        toner.transform.SetParent(canvas.transform, false);
        toner.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        toner.rectTransform.localPosition = Vector3.zero;
        // Without a CanvasScaler the overlay falls back to a fixed size.
        toner.rectTransform.sizeDelta = canvasScaler != null ? canvasScaler.referenceResolution : new Vector2(1079f, 1919f);
        toner.color = new Color(0f, 0f, 0f, 0f);

        // Its own Canvas with override sorting and a GraphicRaycaster lets the overlay draw above
        // the UI and take raycasts aimed at what lies beneath.
        if (toner.gameObject.GetComponent<GraphicRaycaster>() == null)
        {
            toner.gameObject.AddComponent<GraphicRaycaster>();
        }

        Canvas tonerCanvas = toner.gameObject.GetComponent<Canvas>();
        if (tonerCanvas == null)
        {
            tonerCanvas = toner.gameObject.AddComponent<Canvas>();
        }
        tonerCanvas.overrideSorting = true;
        tonerCanvas.sortingOrder = 100;

        // Saved so the finally block can restore an existing Canvas or remove the one added here.
        bool objCanvasComponent = false;
        bool objOverrideSorting = false;
        int objSortingOrder = -1;

        if (obj != null)
        {
            Canvas objCanvas = obj.GetComponent<Canvas>();
            if (objCanvas != null)
            {
                objCanvasComponent = true;
                objOverrideSorting = objCanvas.overrideSorting;
                objSortingOrder = objCanvas.sortingOrder;
            }
            else
            {
                objCanvas = obj.AddComponent<Canvas>();
            }
            objCanvas.overrideSorting = true;
            objCanvas.sortingOrder = 101;
        }

        // The finally block also runs when a later Highlight disposes this coroutine.
        try
        {
            float time = 0f;
            // Fades in over 0.5 s of unscaled time, so a paused Time.timeScale does not stall it.
            while ((time += Time.unscaledDeltaTime) < ANIMATION_LENGTH)
            {
                yield return null;
                toner.color = new Color(0f, 0f, 0f, CalcTonerAlpha(time / ANIMATION_LENGTH));
            }
            toner.color = new Color(0f, 0f, 0f, TONER_ALPHA);
            while (!canEnd)
            {
                yield return null;
            }
            time = 0f;
            while ((time += Time.unscaledDeltaTime) < ANIMATION_LENGTH)
            {
                yield return null;
                // Stops fading early if the overlay has already been destroyed.
                if (toner == null)
                {
                    break;
                }
                toner.color = new Color(0f, 0f, 0f, CalcTonerAlpha(1f - time / ANIMATION_LENGTH));
            }
            if (toner != null)
            {
                toner.color = new Color(0f, 0f, 0f, 0f);
            }
        }
        finally
        {
            if (obj != null)
            {
                Canvas objCanvas = obj.GetComponent<Canvas>();
                if (!objCanvasComponent)
                {
                    objCanvas.overrideSorting = false;
                    Destroy(objCanvas);
                }
                else
                {
                    objCanvas.overrideSorting = objOverrideSorting;
                    objCanvas.sortingOrder = objSortingOrder;
                }
            }
            if (toner != null)
            {
                Destroy(toner.gameObject);
            }
        }
        // onEnd runs only on normal completion, after cleanup; an early exit or disposal skips it.
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// 0-1
    /// </summary>
    private float CalcTonerAlpha(float weight)
    {
        // Cosine ease from 0 to TONER_ALPHA on a weight clamped to 0–1: weight 0 gives 0, 0.5
        // gives 0.35 and 1 gives 0.7.
        return (1 - Mathf.Cos((float)(Mathf.Clamp01(weight) * System.Math.PI))) * 0.5f * TONER_ALPHA;
    }
}
