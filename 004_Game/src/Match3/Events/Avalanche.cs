namespace Match3.Events
{
	public enum Avalanche
	{
		AvalancheStart,
		AvalancheEnd
	}
}
