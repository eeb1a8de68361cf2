/*
 * Shows a single tutorial speech panel that slides to a position clear of a target UI object,
 * pages through localized descriptions on each click, and limits clicks to the target's area. The
 * static Show and ShowBottom calls create or reuse the one shared instance, remember the windows
 * that contain the target, close every other window, then set the panel's move, callbacks, text,
 * hero portrait and first analytics step. Update eases the panel along that move with unscaled
 * time, blending into a newer move if one arrives mid-way. Once the panel settles it builds copies
 * of the target's colliders plus invisible tap zones and may spawn a pointing finger. Clicks then
 * run onTap, onEnd and the next description, in that order. Hide clears the shared instance at
 * once, while Hided runs onHide and destroys the object later.
 */
using Game;
using Game.Settings;
using Localization;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Receives pointer clicks for the panel; the one instance in use is reachable through the static
/// instance field.
/// </summary>
public sealed class TutorialPanel : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// One movement of the panel between two local positions; time is the seconds elapsed, compared
    /// against ANIMATION_LENGTH in Update.
    /// </summary>
    private class Path
    {
        public float time = 0f;
        public Vector3 from = Vector3.zero;
        public Vector3 to = Vector3.zero;

        public Path()
        {
        }
    }

    /// <summary>
    /// Registered with BaseWindow once, by RememberWindowsOfTargetObject, so that a closed window
    /// leaves the static remembered set.
    /// </summary>
    private class WindowsStatesListener : BaseWindow.IWindowsStateListener
    {
        public WindowsStatesListener()
        {
        }

        void BaseWindow.IWindowsStateListener.NewWindowOpened(BaseWindow window)
        {
        }

		void BaseWindow.IWindowsStateListener.WindowClosed(BaseWindow window)
		{
			// Only windows remembered for a tutorial target are dropped; the closing of any other
			// window is ignored.
			if (window != null && TutorialPanel.tutorialTargetWindows.Contains(window))
			{
				Debug.LogWarningF("[TUTORIAL] forget tutorial window: {0}", (object)window);
				TutorialPanel.tutorialTargetWindows.Remove(window);
			}
		}
	}

	[UnityEngine.SerializeField]
	private RectTransform panel;
	[UnityEngine.SerializeField]
	private Text desc1;
	[UnityEngine.SerializeField]
	private GameObject tapToContinue;
	[UnityEngine.SerializeField]
	private Animator animator;
	[UnityEngine.SerializeField]
	private float showLength = 1f;
	[UnityEngine.SerializeField]
	private float hideLength = 1f;
	[UnityEngine.SerializeField]
	private TutorialFinger fingerPrefab;
	[UnityEngine.SerializeField]
	private float fingerHeight = 400f;

	[UnityEngine.SerializeField]
	public List<string> descList;

	[UnityEngine.SerializeField]
	public Text heroName;
	[UnityEngine.SerializeField]
	private Image heroIcon;

	public List<GameAnalyticsTracker.TutorialSteps> analyticsList;

    /// <summary>
    /// Duration in seconds of each panel move; Path.time divided by this value is the easing input.
    /// </summary>
    private const float ANIMATION_LENGTH = 0.49f;

	/// <summary>
	/// Index into descList of the text on screen; SwitchTapToContinue advances it.
	/// </summary>
	public int      currentDescIndex;
	/// <summary>
	/// True once the last description is shown; the next click then runs onEnd, and Update uses it
	/// to snap the panel into place.
	/// </summary>
	public bool     readyToEnd;

    /// <summary>
    /// Shared by all static calls; Hide sets it to null before the object is destroyed, so IsShowed
    /// turns false immediately.
    /// </summary>
    private static TutorialPanel                          instance             = null;
	private static TutorialPanel.WindowsStatesListener    windowsListener = null;
	/// <summary>
	/// Windows that contain a tutorial target, kept across panel instances;
	/// CloseAllNonTutorialWindows spares only these.
	/// </summary>
	private static HashSet<BaseWindow>                    tutorialTargetWindows = new HashSet<BaseWindow>();

    /// <summary>
    /// currentPath is the move in progress; newPath is a later move blended in over swapLength
    /// seconds, with swapTime counting up to that length.
    /// </summary>
    private Path    currentPath;
    private Path    newPath;
    private float   swapTime;
    private float   swapLength;

    private Vector3 startPos = Vector3.zero;
    /// <summary>
    /// Full-canvas transparent zone created in Awake; SetCollider disables it while target tap
    /// zones exist, and ResetCollider enables it again.
    /// </summary>
    private Image   box;

    private Action onTap;
    private Action onHide;
    private Action onEnd;

    /// <summary>
    /// Set once Update has snapped the panel and frozen the animator; that branch then never runs
    /// again for this object.
    /// </summary>
    private bool    showed;
    /// <summary>
    /// Game state when the panel woke; Update destroys the panel once the state differs.
    /// </summary>
    private StateManager.State    currentState;

    /// <summary>
    /// Target whose colliders are copied once the panel settles; cleared after a copy succeeds.
    /// </summary>
    private GameObject  targetCollider;
    /// <summary>
    /// Becomes true only in the delayed callback started from Update, so onTap cannot fire before
    /// then.
    /// </summary>
    private bool        waitTap;
    private bool        useFinger;
    private TutorialFinger  finger;

    private Transform       fingerTarget;

    /// <summary>
    /// Colliders added to this object as copies of the target's; SetCollider and ResetCollider
    /// destroy and clear them.
    /// </summary>
    private List<Collider2D>    tempCollider    = new List<Collider2D>();
    /// <summary>
    /// Parent of the invisible tap-zone images; ResetCollider destroys its children.
    /// </summary>
    private RectTransform       tapZonesRoot;


    public static bool IsShowed
    {
        get { return instance != null; }
    }

	/// <summary>
	/// The target's windows must be remembered before the rest are closed, or the window holding
	/// the target would be closed too. A reused instance keeps the callbacks of other action types
	/// and, when waitForTapOnTarget is false, its previous finger settings. descList[0] is read
	/// unconditionally, so at least one entry is needed.
	/// </summary>
	public static void Show(GameObject target, Action onAction, List<string> descList, List<GameAnalyticsTracker.TutorialSteps> analyticsList, bool waitForTapOnTarget = false, TutorialActionType actionType = TutorialActionType.onEnd, HeroSettings hero = null)
	{
		TutorialPanel.RememberWindowsOfTargetObject(target);

		TutorialPanel.CloseAllNonTutorialWindows();

        instance = instance ?? Instantiate(WindowPrefabs.Instance.tutorialPanel);
        if (instance == null)
        {
            return;
        }
		instance.currentDescIndex = 0;
		instance.descList = descList;
		instance.analyticsList = analyticsList;
		// With several descriptions the tap prompt stays hidden until SwitchTapToContinue reaches
		// the last one; with one or none the panel is ready to end at once.
		if (descList != null && descList.Count > 1)
		{
			instance.readyToEnd = false;
			instance.tapToContinue.SetActive(false);
		}
		else
		{
			instance.readyToEnd = true;
			instance.tapToContinue.SetActive(true);
		}

		// Half the panel height, that is, the distance from the panel's centre to its top or
		// bottom edge.
		float moveOffset = instance.panel.sizeDelta.y * 0.5f;

		Vector3 newPos = Vector3.zero;

		// x and y are the lowest and highest canvas-space y of the target and its Image/Text
		// children; a null or non-RectTransform target gives zero, which leaves the panel centred.
		Vector2 movementPair = target != null && target.transform is RectTransform ? GetMinMax(target.transform as RectTransform, Camera.main, (instance.gameObject.FindRootCanvas().transform as RectTransform)) : Vector2.zero;

		if (movementPair != Vector2.zero)
        {
            float topOffset = 0;
            float bottomOffset = 0;

			if (waitForTapOnTarget)
			{
				movementPair.x -= instance.fingerHeight;
			}

			// The panel moves only when the target's vertical range overlaps the band the panel
			// covers when centred. Example: a panel height of 400 gives moveOffset 200; a target
			// range of (-100, 150) overlaps, so topOffset is 350 and bottomOffset is -300.
			if ((moveOffset > movementPair.y && movementPair.y > -moveOffset) || (movementPair.y > moveOffset && moveOffset > movementPair.x))
			{
				topOffset = movementPair.y + moveOffset;
				bottomOffset = movementPair.x - moveOffset;
			}

            // Picks whichever candidate is closer to the centre, treating zero as unset; in the
            // example |-300| < |350|, so the panel centre goes to -300, just below the target.
            newPos.y = topOffset == 0 ? bottomOffset : (bottomOffset == 0 ? topOffset : (Mathf.Abs(topOffset) < Mathf.Abs(bottomOffset) ? topOffset : bottomOffset));
		}

        // A first move starts from the current position. Otherwise the new move is blended in over
        // swapLength, which is at most 0.1225 seconds and no longer than the current move has
        // left; for example, a time of 0.4 gives min(0.09, 0.1225) = 0.09.
        if (instance.currentPath == null)
        {
            instance.currentPath =  new Path
            {
                from = instance.panel.localPosition,
                to = newPos,
                time = 0f
            };
		}
        else
        {
            instance.swapTime = 0f;
            instance.swapLength = Mathf.Min(ANIMATION_LENGTH - instance.currentPath.time, 0.1225f);
            instance.newPath =  new Path
            {
                from = instance.panel.localPosition,
                to = newPos,
                time = 0f
            };
        }

		if (waitForTapOnTarget)
		{
			instance.targetCollider = target;
			instance.fingerTarget = target.transform;
			instance.useFinger = true;
		}

		// Destroys the colliders and tap zones of any earlier target and re-enables the
		// full-screen zone until the panel settles.
		instance.ResetCollider();

		instance.desc1.gameObject.SetActive(true);

		// Only the callback for the chosen action type is replaced; the other two keep any earlier
		// values.
		switch (actionType)
		{
		case TutorialActionType.onTap:
			instance.onTap = onAction;
			break;
		case TutorialActionType.onHide:
			instance.onHide = onAction;
			break;
		case TutorialActionType.onEnd:
			instance.onEnd = onAction;
			break;
		}
			
		string text1 = descList[0];

        Localizer.LocalizeAndShow(instance.desc1, text1);

		// The first analytics step is sent only when more than one step is given.
		if (analyticsList != null && analyticsList.Count > 1)
		{
			GameAnalyticsTracker.TutorialStep(analyticsList[0]);
		}

		// Without a hero, the portrait falls back to the hero settings for id 105 from player
		// progress; if that is also null, the icon and name keep their previous values.
		if (hero == null)
		{
			hero = Local.PlayerProgress.Instance.GetHeroSettings(105);
		}

		if (hero != null)
		{
			instance.heroIcon.sprite = GameObjectsImagesUtils.LoadHeroIcon(hero);
			Localizer.LocalizeAndShow(instance.heroName, hero.ItemName);
		}
    }

	/// <summary>
	/// Same flow as Show, except that the panel is always placed at the bottom of the canvas,
	/// raised by yOffset, instead of being moved around the target.
	/// </summary>
	public static void ShowBottom(GameObject target, Action onAction, List<string> descList, List<GameAnalyticsTracker.TutorialSteps> analyticsList, bool waitForTapOnTarget = false, float yOffset = 0, TutorialActionType actionType = TutorialActionType.onEnd, HeroSettings hero = null)
	{
		TutorialPanel.RememberWindowsOfTargetObject(target);

		TutorialPanel.CloseAllNonTutorialWindows();

        instance = instance ?? Instantiate(WindowPrefabs.Instance.tutorialPanel);
		if (instance.panel == null)
        {
            return;
        }
		instance.currentDescIndex = 0;
		instance.descList = descList;
		instance.analyticsList = analyticsList;
		if (descList != null && descList.Count > 1)
		{
			instance.readyToEnd = false;
			instance.tapToContinue.SetActive(false);
		}
		else
		{
			instance.readyToEnd = true;
			instance.tapToContinue.SetActive(true);
		}

		float moveOffset = instance.panel.sizeDelta.y * 0.5f;
		Vector3 newPos = Vector3.zero;
		// Puts the panel's bottom edge on the canvas reference bottom: a reference height of 1920
		// and a panel height of 400 give 200 - 960 = -760, and yOffset is then added.
		newPos.y = moveOffset - instance.gameObject.FindRootCanvas().GetComponent<CanvasScaler>().referenceResolution.y * 0.5f + yOffset;

		if (instance.currentPath == null)
		{
			instance.currentPath =  new Path
			{
				from = instance.panel.localPosition,
				to = newPos,
				time = 0f
			};
		}
		else
		{
			instance.swapTime = 0f;
			instance.swapLength = Mathf.Min(ANIMATION_LENGTH - instance.currentPath.time, 0.1225f);
			instance.newPath =  new Path
			{
				from = instance.panel.localPosition,
				to = newPos,
				time = 0f
			};
		}

		if (waitForTapOnTarget)
		{
			instance.targetCollider = target;
			instance.fingerTarget = target.transform;
			instance.useFinger = true;
		}

		instance.ResetCollider();

		instance.desc1.gameObject.SetActive(true);

		switch (actionType)
		{
		case TutorialActionType.onTap:
			instance.onTap = onAction;
			break;
		case TutorialActionType.onHide:
			instance.onHide = onAction;
			break;
		case TutorialActionType.onEnd:
			instance.onEnd = onAction;
			break;
		}

		string text1 = descList[0];

		Localizer.LocalizeAndShow(instance.desc1, text1);

		if (analyticsList != null && analyticsList.Count > 1)
		{
			GameAnalyticsTracker.TutorialStep(analyticsList[0]);
		}

		if (hero == null)
		{
			hero = Local.PlayerProgress.Instance.GetHeroSettings(105);
		}

		if (hero != null)
		{
			instance.heroIcon.sprite = GameObjectsImagesUtils.LoadHeroIcon(hero);
			Localizer.LocalizeAndShow(instance.heroName, hero.ItemName);
		}
	}

	/// <summary>
	/// Bottom panel with no target: no windows are remembered, so every open window is closed, the
	/// finger is turned off, a sound plays, and the tap prompt follows showTapToContinue rather
	/// than the description count.
	/// </summary>
	public static void ShowBottom(Action onAction, List<string> descList, List<GameAnalyticsTracker.TutorialSteps> analyticsList, bool showTapToContinue = true, TutorialActionType actionType = TutorialActionType.onEnd, HeroSettings hero = null)
	{
		TutorialPanel.CloseAllNonTutorialWindows();

        instance = instance ?? Instantiate(WindowPrefabs.Instance.tutorialPanel);
		if (instance.panel == null)
        {
            return;
        }
		instance.currentDescIndex = 0;
		instance.descList = descList;
		instance.analyticsList = analyticsList;
		if (descList != null && descList.Count > 1)
		{
			instance.readyToEnd = false;
			instance.tapToContinue.SetActive(false);
		}
		else
		{
			instance.readyToEnd = true;
			instance.tapToContinue.SetActive(true);
		}

		float moveOffset = instance.panel.sizeDelta.y * 0.5f;
		Vector3 newPos = Vector3.zero;
		newPos.y = moveOffset - instance.gameObject.FindRootCanvas().GetComponent<CanvasScaler>().referenceResolution.y * 0.5f;

		if (instance.currentPath == null)
		{
			instance.currentPath =  new Path
			{
				from = instance.panel.localPosition,
				to = newPos,
				time = 0f
			};
		}
		else
		{
			instance.swapTime = 0f;
			instance.swapLength = Mathf.Min(ANIMATION_LENGTH - instance.currentPath.time, 0.1225f);
			instance.newPath =  new Path
			{
				from = instance.panel.localPosition,
				to = newPos,
				time = 0f
			};
		}

		// Clears finger use so that a previous targeted call on the reused instance does not spawn
		// a finger.
		instance.useFinger = false;

		instance.ResetCollider();

		instance.desc1.gameObject.SetActive(true);

		if (showTapToContinue)
		{
			instance.tapToContinue.SetActive(true);
		}
		else
		{
			instance.tapToContinue.SetActive(false);
		}

		Sounds.PlaySound("window_open");

		switch (actionType)
		{
		case TutorialActionType.onTap:
			instance.onTap = onAction;
			break;
		case TutorialActionType.onHide:
			instance.onHide = onAction;
			break;
		case TutorialActionType.onEnd:
			instance.onEnd = onAction;
			break;
		}

		string text1 = descList[0];

		Localizer.LocalizeAndShow(instance.desc1, text1);

		if (analyticsList != null && analyticsList.Count > 1)
		{
			GameAnalyticsTracker.TutorialStep(analyticsList[0]);
		}

		if (hero == null)
		{
			hero = Local.PlayerProgress.Instance.GetHeroSettings(105);
		}

		if (hero != null)
		{
			instance.heroIcon.sprite = GameObjectsImagesUtils.LoadHeroIcon(hero);
			Localizer.LocalizeAndShow(instance.heroName, hero.ItemName);
		}
	}

	/// <summary>
	/// Starts the hide animation and drops the shared reference immediately; the object stays alive
	/// until Hided destroys it. The passed callback replaces any onHide set by Show, even when it
	/// is null. With no instance, the call only sets instance to null again.
	/// </summary>
	public static void Hide(Action onHide = null)
    {
        if (instance != null)
        {
            instance.animator.SetTrigger("hide");
            instance.onHide = onHide;
            instance.targetCollider = null;
            instance.ResetCollider();
			Sounds.PlaySound("window_close");
        }
        instance = null;
    }

    public static void DisableInput()
    {
    }

    /// <summary>
    /// Lets clicks pass the full-canvas zone; ResetCollider turns it back on.
    /// </summary>
    public static void TurnOffFullScreenBlocker()
    {
        if (instance != null && instance.box != null)
        {
            instance.box.enabled = false;
        }
    }

	/// <summary>
	/// Adds every BaseWindow found on the target, its children and its parents to the static set. A
	/// local set is filled first, so each window is logged once per call, and the close listener is
	/// registered lazily on the first call with a target.
	/// </summary>
	private static void RememberWindowsOfTargetObject(GameObject targetObject)
	{
		if (targetObject == null)
		{
			return;
		}

		if (TutorialPanel.windowsListener == null)
		{
			TutorialPanel.windowsListener = new TutorialPanel.WindowsStatesListener();
			BaseWindow.AddWindowsStateListener(TutorialPanel.windowsListener);
		}

		HashSet<BaseWindow> windowSet = new HashSet<BaseWindow>();

		BaseWindow[] descendantWindows = targetObject.GetComponentsInChildren<BaseWindow>();
		foreach (BaseWindow window in descendantWindows)
		{
			if (window != null)
			{
				windowSet.Add(window);
			}
		}

		BaseWindow[] parentWindows = targetObject.GetComponentsInParent<BaseWindow>();
		foreach (BaseWindow window in parentWindows)
		{
			if (window != null)
			{
				windowSet.Add(window);
			}
		}

		foreach (BaseWindow window in windowSet)
		{
			Debug.LogWarningF("[TUTORIAL] remember tutorial window: {0}", window);

			TutorialPanel.tutorialTargetWindows.Add(window);
		}
	}

	/// <summary>
	/// Closes every BaseWindow found under any loaded Canvas unless it is in the remembered set.
	/// </summary>
	private static void CloseAllNonTutorialWindows()
	{
		Canvas[] canvases = FindObjectsOfType<Canvas>();

		foreach (Canvas canvas in canvases)
		{
			BaseWindow[] windows = canvas.GetComponentsInChildren<BaseWindow>();

			foreach (BaseWindow window in windows)
			{
				if (!TutorialPanel.tutorialTargetWindows.Contains(window))
				{
					Debug.LogWarningF("[TUTORIAL] closed window {0} because non tutorial window.", window);

					window.Close();
				}
			}
		}
	}

	/// <summary>
	/// Returns the lowest (x) and highest (y) y of the rect's corners in canvas units measured from
	/// the canvas centre, widened by every Image or Text child recursively; the corners array is
	/// reused through the recursion. Example: a viewport y of 0.75 on a canvas 1920 high maps to
	/// (0.75 - 0.5) * 1920 = 480.
	/// </summary>
	private static Vector2 GetMinMax(RectTransform rect, Camera camera, RectTransform canvas, Vector3[] corners = null)
	{
		corners = corners ?? new Vector3[4];
		rect.GetWorldCorners(corners);

		for (int i = 0; i < 4; ++i)
		{
			corners[i] = new Vector3(0, (camera.WorldToViewportPoint(corners[i]).y - 0.5f) * canvas.sizeDelta.y);
		}

		Vector2 pair = new Vector2(corners[0].y, corners[0].y);

		for (int i = 1; i < 4; ++i)
		{
			pair.x = Mathf.Min(pair.x, corners[i].y);
			pair.y = Mathf.Max(pair.y, corners[i].y);
		}

		foreach (Transform child in rect)
		{
			if (child.GetComponent<Image>() != null || child.GetComponent<Text>() != null)
			{
				Vector2 childPair = GetMinMax(child as RectTransform, camera, canvas, corners);

				pair.x = Mathf.Min(pair.x, childPair.x);
				pair.y = Mathf.Max(pair.y, childPair.y);
			}
		}

		return pair;
	}

	/// <summary>
	/// Same as GetMinMax on both axes: x and y hold the min and max canvas x, while z and w hold
	/// the min and max canvas y, so SetCollider can take a centre and size from them.
	/// </summary>
	private static Vector4 GetMinMaxXY(RectTransform rect, Camera camera, RectTransform canvas, Vector3[] corners = null)
	{
		corners = corners ?? new Vector3[4];
		rect.GetWorldCorners(corners);

		for (int i = 0; i < 4; ++i)
		{
			var point = camera.WorldToViewportPoint(corners[i]);
			corners[i] = new Vector3((point.x - 0.5f) * canvas.sizeDelta.x, (point.y - 0.5f) * canvas.sizeDelta.y);
		}

		Vector4 pair = new Vector4(corners[0].x, corners[0].x, corners[0].y, corners[0].y);

		for (int i = 1; i < 4; ++i)
		{
			pair.x = Mathf.Min(pair.x, corners[i].x);
			pair.y = Mathf.Max(pair.y, corners[i].x);
			pair.z = Mathf.Min(pair.z, corners[i].y);
			pair.w = Mathf.Max(pair.w, corners[i].y);
		}

		foreach (Transform child in rect)
		{
			if (child.GetComponent<Image>() != null || child.GetComponent<Text>() != null)
			{
				Vector4 childPair = GetMinMaxXY(child as RectTransform, camera, canvas, corners);

				pair.x = Mathf.Min(pair.x, childPair.x);
				pair.y = Mathf.Max(pair.y, childPair.y);
				pair.z = Mathf.Min(pair.z, childPair.z);
				pair.w = Mathf.Max(pair.w, childPair.w);
			}
		}

		return pair;
	}

    /// <summary>
    /// Runs onHide, then destroys the panel object; Hide has already cleared the shared instance.
    /// </summary>
    public void Hided()
    {
        if (onHide != null)
        {
            onHide();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Runs onEnd without clearing it, so a second call runs it again.
    /// </summary>
    public void Ended()
    {
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// Replaces the previous copies with colliders on this object that mirror the target's
    /// BoxCollider2D and CircleCollider2D children, plus a matching invisible tap zone for each,
    /// and disables the full-screen zone. With no such colliders it falls back to the target's
    /// RectTransform bounds; with no RectTransform either, it re-enables the full-screen zone. It
    /// returns false, after ResetCollider, when a created collider reports a negative shapeCount,
    /// and true otherwise.
    /// </summary>
    private bool SetCollider(GameObject target)
    {
        box.enabled = false;

        foreach (Collider2D cd in tempCollider)
        {
            Destroy(cd);
        }
        tempCollider.Clear();

        Camera cam = Camera.main;
        var canvasRect = gameObject.FindRootCanvas().transform as RectTransform;
        var cs = canvasRect.GetComponent<CanvasScaler>().referenceResolution;
        var screen = new Vector2(Screen.width, Screen.height);

        // Canvas size scaled to the screen's aspect with the height fixed at the reference height,
        // so width = refHeight * screenWidth / screenHeight; a 1920 reference height on a
        // 1080x2160 screen gives 960 x 1920.
        Vector2 sizeOfCollider = new Vector2(cs.x * (cs.y / cs.x) / (screen.y / screen.x), cs.y);

		// Repeats the window bookkeeping for the target at the moment of copying, and forces a
		// canvas update so the target's positions read below reflect the current layout.
		RememberWindowsOfTargetObject(target);
		CloseAllNonTutorialWindows();
		Canvas.ForceUpdateCanvases();

        foreach (Collider2D childCollider in target.GetComponentsInChildren<Collider2D>())
        {
            if (childCollider is BoxCollider2D)
            {
                var childBox = childCollider as BoxCollider2D;

                // Maps the collider centre, and the points one width and one height away from it,
                // to viewport space; the canvas distances between the mapped points become the
                // copy's width and height.
                Vector3 worldPos = cam.WorldToViewportPoint(childBox.transform.TransformPoint(childBox.offset));
                Vector3 worldSize = cam.WorldToViewportPoint(childBox.transform.TransformPoint(childBox.offset + new Vector2(childBox.size.x, 0)));
                Vector3 worldSizeY = cam.WorldToViewportPoint(childBox.transform.TransformPoint(childBox.offset + new Vector2(0, childBox.size.y)));

                var newBoxCollider = gameObject.AddComponent<BoxCollider2D>();
                newBoxCollider.offset = new Vector2((worldPos.x - 0.5f) * sizeOfCollider.x, (worldPos.y - 0.5f) * sizeOfCollider.y);
                newBoxCollider.size = new Vector2(Vector2.Distance(newBoxCollider.offset, new Vector2((worldSize.x - 0.5f) * sizeOfCollider.x, (worldSize.y - 0.5f) * sizeOfCollider.y)),
                                                    Vector2.Distance(newBoxCollider.offset, new Vector2((worldSizeY.x - 0.5f) * sizeOfCollider.x, (worldSizeY.y - 0.5f) * sizeOfCollider.y)));

                Debug.LogWarning("Tutorial panel update box collider by target collider data. position: " + newBoxCollider.offset + " size: " + newBoxCollider.size);

                if (newBoxCollider.shapeCount < 0)
                {
                    ResetCollider();
                    return false;
                }

                AddTapZone(newBoxCollider.offset.x, newBoxCollider.offset.y, newBoxCollider.size.x, newBoxCollider.size.y);

                tempCollider.Add(newBoxCollider);
            }
            else if (childCollider is CircleCollider2D)
            {
                var childCircle = childCollider as CircleCollider2D;

                // The radius becomes the canvas distance from the mapped centre to the mapped
                // point one radius to the right of it.
                Vector3 worldPos = cam.WorldToViewportPoint(childCircle.transform.TransformPoint(childCircle.offset));
                Vector3 worldSize = cam.WorldToViewportPoint(childCircle.transform.TransformPoint(childCircle.offset + new Vector2(childCircle.radius, 0)));

                var newCircleCollider = gameObject.AddComponent<CircleCollider2D>();
                newCircleCollider.offset = new Vector2((worldPos.x - 0.5f) * sizeOfCollider.x, (worldPos.y - 0.5f) * sizeOfCollider.y);
                newCircleCollider.radius = Vector2.Distance(newCircleCollider.offset, new Vector2((worldSize.x - 0.5f) * sizeOfCollider.x, (worldSize.y - 0.5f) * sizeOfCollider.y));

                Debug.LogWarning("Tutorial panel update circle collider by target collider data. position: " + newCircleCollider.offset + " size: " + newCircleCollider.radius);

                if (newCircleCollider.shapeCount < 0)
                {
                    ResetCollider();
                    return false;
                }

                AddTapZone(newCircleCollider.offset.x, newCircleCollider.offset.y, newCircleCollider.radius, newCircleCollider.radius);

                tempCollider.Add(newCircleCollider);
            }
        }

        // When no collider was copied, this uses the rectangle bounds of the target and its
        // Image/Text children, with the centre at their midpoints and the size at their spans.
        if (tempCollider.Count < 1)
        {
            var targetRt = target.GetComponent<RectTransform>();
            if (targetRt == null)
            {
                box.enabled = true;
                return true;
            }

            var boxCollider = gameObject.AddComponent<BoxCollider2D>();
            tempCollider.Add(boxCollider);
            Vector4 rectSize = GetMinMaxXY(targetRt, cam, canvasRect, null);

            boxCollider.offset = new Vector2((rectSize.x + rectSize.y) * 0.5f, (rectSize.z + rectSize.w) * 0.5f);
            boxCollider.size = new Vector2(rectSize.y - rectSize.x, rectSize.w - rectSize.z);
            AddTapZone(boxCollider.offset.x, boxCollider.offset.y, boxCollider.size.x, boxCollider.size.y);

            Debug.LogWarning("Tutorial panel update box collider by rect transform data. position: " + boxCollider.offset + " size: " + boxCollider.size);
        }

        return true;
    }

    /// <summary>
    /// Creates a centre-anchored child of tapZonesRoot at (x, y) with the given size and an alpha
    /// of 0, so the Image is invisible on the canvas.
    /// </summary>
    private Image AddTapZone(float x, float y, float width, float height)
    {
        var image = new GameObject("zone").AddComponent<Image>();
        var rt = image.rectTransform;
        rt.SetParent(tapZonesRoot);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.anchorMax = rt.anchorMin = rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(width, height);
        var c = image.color;
        c.a = 0;
        image.color = c;

        return image;
    }

    /// <summary>
    /// The static calls and Hide also call this, which relies on Awake having created box and
    /// tapZonesRoot.
    /// </summary>
    private void ResetCollider()
    {
        box.enabled = true;

        foreach (Collider2D cd in tempCollider)
        {
            Destroy(cd);
        }
        tempCollider.Clear();

        foreach (RectTransform rt in tapZonesRoot)
        {
            if (rt != null)
            {
                Destroy(rt.gameObject);
            }
        }
    }

    /// <summary>
    /// Example with three descriptions: the first click moves the index from 0 to 1 and shows entry
    /// 1 with the prompt hidden; the second moves it to 2, shows the last entry and the prompt, and
    /// sets readyToEnd. An analytics step is sent for an index only when the list reaches that
    /// index.
    /// </summary>
    private void SwitchTapToContinue()
    {
        // Text visibility follows whether a target still waits to be copied; the prompt is then
        // set again below according to the description reached.
        if (targetCollider != null)
        {
            desc1.gameObject.SetActive(false);
            tapToContinue.SetActive(false);
        }
        else
        {
            desc1.gameObject.SetActive(true);
            tapToContinue.SetActive(true);
        }

		currentDescIndex++;
		if(descList != null && descList.Count > 0)
		{
			if(currentDescIndex < descList.Count - 1)
			{
                Localizer.LocalizeAndShow(desc1, descList[currentDescIndex]);
                tapToContinue.SetActive(false);
				if(analyticsList != null  && currentDescIndex < analyticsList.Count)
				{
					GameAnalyticsTracker.TutorialStep(analyticsList[currentDescIndex]);
				}
			}
			else
			{
                Localizer.LocalizeAndShow(desc1, descList[descList.Count - 1]);
                tapToContinue.SetActive(true);
				readyToEnd = true;
				if(analyticsList != null && analyticsList.Count >= descList.Count)
				{
					GameAnalyticsTracker.TutorialStep(analyticsList[descList.Count - 1]);
				}
			}
		}

		Sounds.PlaySound("window_open");
    }

    /// <summary>
    /// Captures the game state, the panel's start position and the camera, then builds the
    /// full-canvas zone directly under the root canvas and the tap-zone root under this object;
    /// Show relies on both existing.
    /// </summary>
    private void Awake()
    {
        currentState = StateManager.CurrentState;

        startPos = panel.localPosition;
        Canvas canvas = gameObject.FindRootCanvas();
        // During a battle tutorial, the canvas uses that tutorial's camera and the whole panel
        // hierarchy moves to its layer.
        if (TutorialInBattle.Instance == null)
        {
            canvas.worldCamera = Camera.main;
        }
        else
        {
            canvas.worldCamera = TutorialInBattle.Instance.Camera;
            SetLayer(gameObject, TutorialInBattle.Instance.Layer);
        }

        Vector2 canvasSize = canvas.GetComponent<CanvasScaler>().referenceResolution;
        box = AddTapZone(0, 0, canvasSize.x, canvasSize.y);
        box.transform.SetParent(canvas.transform);
        box.transform.localPosition = Vector3.zero;
        box.transform.localScale = Vector3.one;

        tapZonesRoot = new GameObject("tapZones").AddComponent<RectTransform>();
        tapZonesRoot.SetParent(transform);
        tapZonesRoot.localScale = Vector3.one;
        tapZonesRoot.localPosition = Vector3.zero;
        tapZonesRoot.pivot = new Vector2(0.5f, 0.5f);
        tapZonesRoot.anchorMin = tapZonesRoot.anchorMin = new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Recursive, so every descendant gets the layer.
    /// </summary>
    private void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;

        foreach (Transform tr in go.transform)
        {
            SetLayer(tr.gameObject, layer);
        }
    }

    /// <summary>
    /// On the first frame after readyToEnd, this snaps the panel to the end of its move, replaces
    /// the move with any pending one, and freezes the animator. On the next frame the speed is
    /// zero, so it schedules the collider and finger setup after showLength and resumes the
    /// animator.
    /// </summary>
    private void Update()
    {
        if (instance == null)
        {
            return;
        }

        if (!showed && instance.readyToEnd)
        {
            showed = true;
            if (currentPath != null)
            {
                panel.localPosition = currentPath.to;
            }
            currentPath = newPath;
            newPath = null;
            swapTime = 0f;
            swapLength = 0f;
            animator.Update(0f);
            animator.speed = 0f;
            return;
        }

        if (StateManager.IsSwitching)
        {
            return;
        }

        if (StateManager.CurrentState != currentState)
        {
            Destroy(gameObject);
        }

        if (animator.speed == 0f)
        {
            // Scheduled only once per panel, because the branch above, which runs once, is the
            // only place that zeroes the speed, and the speed is set back to 1 below.
            Coroutiner.InvokeAfterDelay(showLength, () =>
            {
                if (targetCollider != null && SetCollider(targetCollider))
                {
                    targetCollider = null;
                }
                waitTap = true;

                if (finger != null)
                {
                    finger.Hide();
                    finger = null;
                }

                if (useFinger && fingerPrefab != null && fingerTarget != null)
                {
                    finger = Instantiate(fingerPrefab);
                    finger.transform.SetParent(transform, false);

                    // For a RectTransform target, the point is shifted by the pivot offset times
                    // the size times 0.01; a pivot of (0, 0.5) and a width of 200 raise x by 1.
                    RectTransform rt = fingerTarget as RectTransform;
                    if (rt != null)
                    {
                        Vector2 fingerPosition = rt.position;
                        Vector2 pivotDiff = rt.pivot - new Vector2(0.5f, 0.5f);
                        fingerPosition.x -= pivotDiff.x * rt.sizeDelta.x * 0.01f;
                        fingerPosition.y -= pivotDiff.y * rt.sizeDelta.y * 0.01f;

                        finger.Tap(fingerPosition, true);
                    }
                    else
                    {
                        finger.Tap(fingerTarget.position, true);
                    }
                }
            });
            animator.speed = 1f;
        }

        if (currentPath != null)
        {
            // Unscaled time keeps the move going when the time scale changes; CalcWeight eases the
            // 0..1 progress.
            Vector3 resultLocation = Mathf.LerpClamp(currentPath.from, currentPath.to, CalcWeight((currentPath.time += Time.unscaledDeltaTime) / ANIMATION_LENGTH));

            if (newPath != null)
            {
                Vector3 newLocation = Mathf.LerpClamp(newPath.from, newPath.to, CalcWeight((newPath.time += Time.unscaledDeltaTime) / ANIMATION_LENGTH));
                // Blends from the old move's position toward the new move's over swapLength; when
                // the blend ends, the new move takes over with the time it has already run.
                resultLocation = Mathf.LerpClamp(resultLocation, newLocation, CalcWeight((swapTime += Time.unscaledDeltaTime) / swapLength));

                if (swapTime >= swapLength)
                {
                    currentPath = newPath;
                    newPath = null;
                    swapTime = 0f;
                    swapLength = 0f;
                }
            }

            // Finishing a move promotes any pending move, then copies the target's colliders,
            // hides the old finger and spawns a new one at the target's position.
            if (currentPath.time >= ANIMATION_LENGTH)
            {
                resultLocation = currentPath.to;
                currentPath = newPath;
                newPath = null;
                swapTime = 0f;
                swapLength = 0f;

                if (targetCollider != null)
                {
                    SetCollider(targetCollider);
                    targetCollider = null;
                }

                if (finger != null)
                {
                    finger.Hide();
                    finger = null;
                }

                if (useFinger && fingerPrefab != null && fingerTarget != null)
                {
                    finger = Instantiate(fingerPrefab);
                    finger.transform.SetParent(transform, false);

                    finger.Tap(fingerTarget.position, true);

                }

            }

            panel.localPosition = resultLocation;
        }
    }

    /// <summary>
    /// Cosine ease-in-out clamped to 0..1: inputs of 0, 0.5 and 1 give 0, 0.5 and 1, and anything
    /// past 1 gives 1.
    /// </summary>
    private float CalcWeight(float weight)
    {
        return ((1f - Mathf.Cos(Mathf.Clamp01(weight) * Mathf.PI)) * 0.5f);
    }

    /// <summary>
    /// onTap fires only after the delayed setup has set waitTap and while no move is running; it is
    /// then cleared, so it fires once.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!StateManager.IsSwitching && onTap != null && currentPath == null && waitTap)
        {
            if (finger != null)
            {
                finger.Hide();
                finger = null;
            }
			
            onTap();
            onTap = null;
            SoundClick.Play();
        }

        // The end callback runs once and is cleared before the description advances.
        if (readyToEnd && onEnd != null)
        {
            readyToEnd = false;
            onEnd();
            onEnd = null;
        }

        // this != null uses Unity's check for a destroyed object, in case a callback above
        // destroyed the panel.
        if (this != null && descList != null && currentDescIndex < descList.Count)
        {
            SwitchTapToContinue();
        }
    }

    /// <summary>
    /// Chooses which callback slot the Show methods fill with their action.
    /// </summary>
    public enum TutorialActionType
    {
        onTap,
        onHide,
        onEnd,
    }
}
