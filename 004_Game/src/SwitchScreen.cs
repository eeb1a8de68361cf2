/*
 * Cross-fades between two full-screen captures during a state change. StartSwitch freezes time,
 * records the state and starts Postprocess, which at the next end of frame copies the screen into
 * screenEnd and turns off the cameras and the current state's canvas. PlayAnimation then requests
 * a capture of the new screen into screenStart and sets the fade's start time. DrawScreenShots
 * blends the two textures each frame until EndSwitch restores the cameras. The component's enabled
 * flag is the running flag of the coroutine loop, and Paused suspends drawing without stopping
 * that loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchScreen : SingletonMonoBehaviour<SwitchScreen>
{
    private const TextureFormat TEXTURE_FORMAT = TextureFormat.RGB24;
    private const float DEFAULT_ANIMATION_LENGTH = 0.5f;
    private const float EDGE_WIDTH = 34f;
    private const float TARGET_SCREEN_WIDTH = 1080f;

    [SerializeField]
    private AnimationCurve curve;

    private Texture2D screenStart;
    private Texture2D screenEnd;
    /// <summary>
    /// Cameras that SetCameraEnabled may toggle. Entries already in the requested state are set to
    /// null, so EndSwitch re-enables only the cameras this class turned off.
    /// </summary>
    private Camera[] allCameras;
    private Texture2D screenShot;
    private float animationTime;
    private bool direction = true;
    /// <summary>
    /// Stack of visited states, seeded with None in Awake. StartSwitch pushes a new state, or for a
    /// state already present drops every entry after it; for example, with [None, A, B] and state
    /// A, B is removed.
    /// </summary>
    private List<StateManager.State> states = new List<StateManager.State>(10);

    [SerializeField]
    private float animationLength = DEFAULT_ANIMATION_LENGTH;

    public bool Paused
    {
        get;
        set;
    }

    public void StartSwitch(StateManager.State state)
    {
        Paused = false;
        
        int i = states.IndexOf(state);
        if (i > -1)
        {
            direction = false;
            states.RemoveRange(i + 1, states.Count - i - 1);
        }
        else
        {
            direction = true;
            states.Add(state);
        }

        Time.timeScale = 0f;
        // Far below zero, so DrawScreenShots keeps progress clamped at 0 and the switch cannot end
        // until PlayAnimation sets a real start time.
        animationTime = -100500f;
        screenShot = screenEnd;

        enabled = true;

        Coroutiner.StartCoroutine(Postprocess());
    }

    public void PlayAnimation(bool isStatesEquals)
    {
        screenShot = screenStart;
        allCameras = Camera.allCameras;

        Time.timeScale = 1;
        
        // Equal states skip the fade: the first DrawScreenShots call finds animationTime past
        // animationLength and ends the switch. Otherwise -0.25 holds the blend at its start for
        // 0.25 s, and with the default 0.5 s length the switch ends about 0.75 s later.
        animationTime = isStatesEquals? (animationLength + 0.01f) : -0.25f;
    }
    
    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        enabled = false;
        CreateTexture(ref screenStart);
        CreateTexture(ref screenEnd);
        if (animationLength <= 0f)
        {
            animationLength = DEFAULT_ANIMATION_LENGTH;
        }
        if (curve == null)
        {
            curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }

        states.Add(StateManager.State.None);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();


		if (screenStart != null)
		{
			DestroyImmediate(screenStart);
		}
		if (screenEnd != null)
		{
			DestroyImmediate(screenEnd);
		}
    }
    #endregion

    #region Protected members

    private void CreateTexture(ref Texture2D texture)
    {
        texture = new Texture2D(Screen.width, Screen.height, TEXTURE_FORMAT, false)
        {
            filterMode = FilterMode.Bilinear,
            anisoLevel = 0,
            wrapMode = TextureWrapMode.Clamp
        };
    }

    private void EndSwitch()
    {
        enabled = false;
        SetCameraEnabled(true);
        allCameras = null;
    }

    private IEnumerator Postprocess()
    {
        var screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
        bool prevPaused = Paused;
        while (enabled)
        {
            // ReadPixels needs the finished frame, so capturing and drawing both wait for the end
            // of the frame.
            yield return new WaitForEndOfFrame();
            if (!Paused)
            {
                // On the first unpaused frame after a pause, the screen is captured into screenEnd
                // again.
                if (prevPaused)
                {
                    screenShot = screenEnd;
                }
            }
            if (screenShot != null)
            {
                MakeScreenShot(screenShot);
                screenShot = null;
                SetCameraEnabled(false);
            }

            if (!Paused && !prevPaused)
            {
                DrawScreenShots(screenRect);
            }
            prevPaused = Paused;            
        }


        if (!Paused)
        {
            yield return new WaitForEndOfFrame();
            DrawScreenShots(screenRect);
        }
    }

    private void DrawScreenShots(Rect screenRect)
    {
        #region Draw
        GL.Clear(false, true, Color.black);

        float a = animationTime = animationTime + Time.smoothDeltaTime;
        
        // Example with the default 0.5 s length: animationTime 0.2 gives 0.4 before the curve is
        // applied. Negative times clamp to 0 and times past the length clamp to 1.
        float progress = Mathf.Clamp01(a / animationLength);
        progress = curve.Evaluate(progress);

        float edgeWidth = (EDGE_WIDTH * screenRect.width) / (TARGET_SCREEN_WIDTH);
        
        float endTint = 1 - progress;
        float startTint = progress;
        
        // Halved because Graphics.DrawTexture treats 0.5 as the unmodulated colour. As a result,
        // screenStart rises from 0 to neutral while screenEnd falls from neutral to 0.
        endTint *= 0.5f;
        startTint *= 0.5f;
        Color endTexTint = new Color(endTint, endTint, endTint, endTint); 
        Color startTexTint = new Color(startTint, startTint, startTint, startTint);
        
        Draw(screenRect, screenEnd, endTexTint);
        Draw(screenRect, screenStart, startTexTint);

        // This compares the raw time, not the curved progress, so a time pushed past the length by
        // PlayAnimation finishes after one blended draw.
        if (animationTime >= animationLength)
        {
            EndSwitch();
        }
        #endregion
    }

    private void Draw(Rect rect, Texture2D texture)
    {
		if (texture != null)
		{
			Graphics.DrawTexture(rect, texture);
		}
    }

    private void Draw(Rect rect, Texture2D texture, Color color)
    {
        if (texture != null)
        {
            Rect uvRect = new Rect(0f, 0f, 1f, 1f);
            Graphics.DrawTexture(rect, texture, uvRect, 0, 0, 0, 0, color);
        }
    }

    private void SetCameraEnabled(bool enabled)
    {
        if (allCameras == null)
        {
            return;
        }
        for (int i = 0, count = allCameras.Length; i < count; i++)
        {
            Camera camera = allCameras[i];
            if (camera != null)
            {
                if (camera.enabled == enabled)
                {
                    allCameras[i] = null;
                }
                else
                {
                    camera.enabled = enabled;
                }
            }
        }

        var canvas = StateManager.Current == null ? null : StateManager.Current.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.enabled = enabled;            
        }
    }

    private void MakeScreenShot(Texture2D texture)
    {
        if (texture == null)
        {
            texture = new Texture2D(Screen.width, Screen.height, TEXTURE_FORMAT, false);
        }
        else if (texture.width != Screen.width || texture.height != Screen.height)
        {
            texture.Resize(Screen.width, Screen.height, TEXTURE_FORMAT, false);
        }

        texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, false);
        texture.Apply(false);
    }
    #endregion
}
