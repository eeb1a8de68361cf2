using System;

namespace Protocol
{
	public enum ServerType
	{
		Unknown = 0,
		Balancer = 1,
		Progress = 2,
		Matchmaking = 4,
		PvP = 8,
		Statistics = 16,
		Rating = 32
	}
}
