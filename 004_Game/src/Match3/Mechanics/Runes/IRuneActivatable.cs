/*
 * Contract requiring implementers to expose one read-write flag, ActivateOnDestroy.
 */
namespace Match3.Mechanics.Runes
{
    public interface IRuneActivatable
    {
        bool ActivateOnDestroy { get; set; }
    }
}
