/*
 * Shows a RawImage background whose texture holds two halves side by side, choosing the half from
 * the current StateManager state, and can swap it for a flat half-transparent black fill.
 * SetEnabledImmediately applies everything at once. SetEnabled runs the Enable coroutine, which
 * waits for a RawImage and then applies whatever IsEnabled holds at that moment. tonerTexture
 * keeps the texture so flat mode can clear it and later restore it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BackgroundStub : MonoBehaviour
{
    bool isEnabled = false;

    public bool IsEnabled
    {
        set { SetEnabledImmediately(value); }
        get { return isEnabled; }
    }

    bool isFlatTransparent = false;

    public bool IsFlatTransparent
    {
        get { return isFlatTransparent; }
        set
        {
            // Flat mode tints black at half alpha and removes the texture; turning it off restores
            // a white tint and the saved texture, falling back to the image's current texture when
            // none is saved yet.
            isFlatTransparent = value;

            image.color = isFlatTransparent ? new Color(0f, 0f, 0f, 0.5f) : Color.white;
            var tonerTexture = (image.texture != null) && (this.tonerTexture == null)
                ? image.texture : this.tonerTexture;
            image.texture = isFlatTransparent ? null : tonerTexture;
        }
    }

    RawImage image;
    Texture tonerTexture;

    public void SetEnabled(System.Action onImageLoaded = null)
    {
        isEnabled = true;
        Coroutiner.StartCoroutine(Enable(onImageLoaded));
    }

    public void SetEnabledImmediately(bool enabled)
    {
        isEnabled = enabled;
        image = image ?? GetComponent<RawImage>();
        if (image.texture != null) tonerTexture = image.texture;
        image.enabled = isEnabled;

        if (isEnabled)
        {
            switch (StateManager.CurrentState)
            {
                case StateManager.State.BattleReward:
                case StateManager.State.Portal:
                case StateManager.State.Inventory:
				case StateManager.State.BattleRewardPvP:
				case StateManager.State.BattleRewardEventPvP:
                    image.uvRect = Rect.MinMaxRect(0.5f, 0f, 1f, 1f);
                    break;

                default:
                    image.uvRect = Rect.MinMaxRect(0f, 0f, 0.5f, 1f);
                    break;
            }
        }
    }

    IEnumerator Enable(System.Action onImageLoaded = null)
    {
        image = image ?? GetComponent<RawImage>();
        while (image == null)
        {
            // Stops if the component is destroyed while waiting; otherwise it retries once per
            // frame.
            if (this == null)
            {
                yield break;
            }

            image = GetComponent<RawImage>();
            yield return null;
        }

        SetEnabledImmediately(IsEnabled);

        if (onImageLoaded != null)
        {
            onImageLoaded();
        }
    }
}
