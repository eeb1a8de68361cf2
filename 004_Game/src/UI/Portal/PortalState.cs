namespace UI.Portal
{
	public enum PortalState
	{
		Switching,
		Static,
		HeroReceiving,
		ItemReceiving,
		SoulReceiving
	}
}
