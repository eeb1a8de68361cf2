/*
 * Read-only view of four private fields. Description and Replica return "..." when their field is
 * null or empty, Hero is returned as stored, and Slot starts at -1.
 */
namespace Local
{
	public sealed class Info
	{
		#region Fields

		private string description;
		private string replica;
		private string hero;
		private int slot = -1;

		#endregion

		#region Ctor

		public Info()
		{
		}

		#endregion

		#region Properties

		public string Description
		{
			get { return !string.IsNullOrEmpty(description) ? description : "..."; }
		}

		public string Replica
		{
			get { return !string.IsNullOrEmpty(replica) ? replica : "..."; }
		}

		public string Hero
		{
			get { return hero; }
		}

		public int Slot
		{
			get { return slot; }
		}

		#endregion
	}
}
