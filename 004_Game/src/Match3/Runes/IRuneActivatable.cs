namespace Match3.Runes
{
	public interface IRuneActivatable
	{
		bool ActivateOnDestroy { get; set; }
	}
}
