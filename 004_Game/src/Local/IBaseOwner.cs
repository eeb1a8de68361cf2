namespace Local
{
	public interface IBaseOwner
	{
		object BaseObject { get; }
	}
}
