/*
 * Base of every state object that StateManager instantiates from a prefab: OnActivate runs after
 * the state is created, OnDeactivate before it is destroyed, BackButtonClicked on the back key
 * when no window is open. StateLayer is the object's layer at Awake, restored when a window that
 * hid the state closes.
 */
public abstract class StateAbstract : Elsarex.Framework.MonoCached
{
    public int StateLayer { get; private set; }

    /// <summary>
    /// Whether an update alert (new configs) may pop up over this state.
    /// </summary>
    public virtual bool IsCanShowUpdateAlert
    {
        get { return false; }
    }

    public virtual bool IsShowingTutorial
    {
        get { return false; }
    }

    /// <summary>
    /// False while the state must outlive the switch to the next one (loading screens that animate
    /// over the battle start).
    /// </summary>
    public virtual bool IsCanDestroy
    {
        get { return true; }
    }

    protected override void Awake()
    {
        base.Awake();
        StateLayer = gameObject.layer;
    }

    public abstract void OnActivate();

    public abstract void OnDeactivate();

    public virtual void BackButtonClicked()
    {
    }
}
