/// <summary>
/// Marks a keyed registry (MultitonBehaviour); the settings loader clears every such registry through
/// its static Clear before a reload.
/// </summary>
public interface IMultitonBehaviour
{
}
