namespace HAPClient
{
	public interface ISystemMessagesReceiver
	{
		void ReceivedWrongMessage();

		void ReceivedWrongPacket();

		void ReceivedSayGoodbyeMessage();

		void ReceivedInvalidPlayerId();

		void ReceivedNewPlayerId(string playerId);

		void ReceivedEngineeringWorks();

		void ReceivedNewClientVersion(string newClientVersion);
	}
}
