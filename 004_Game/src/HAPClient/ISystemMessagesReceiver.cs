namespace HAPClient
{
	// Token: 0x020000A9 RID: 169
	public interface ISystemMessagesReceiver
	{
		// Token: 0x06000489 RID: 1161
		void ReceivedWrongMessage();

		// Token: 0x0600048A RID: 1162
		void ReceivedWrongPacket();

		// Token: 0x0600048B RID: 1163
		void ReceivedSayGoodbyeMessage();

		// Token: 0x0600048C RID: 1164
		void ReceivedInvalidPlayerId();

		// Token: 0x0600048D RID: 1165
		void ReceivedNewPlayerId(string playerId);

		// Token: 0x0600048E RID: 1166
		void ReceivedEngineeringWorks();

		// Token: 0x0600048F RID: 1167
		void ReceivedNewClientVersion(string newClientVersion);
	}
}
