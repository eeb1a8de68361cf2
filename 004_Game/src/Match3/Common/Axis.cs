namespace Match3.Common
{
	public enum Axis
	{
		None = 0,
		Horizontal = 1,
		Vertical,
		Both = 3
	}
}
