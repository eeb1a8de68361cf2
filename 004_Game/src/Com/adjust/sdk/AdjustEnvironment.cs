namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
}
