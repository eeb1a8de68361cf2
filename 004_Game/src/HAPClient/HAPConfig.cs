using Protocol;

namespace HAPClient
{
	public static class HAPConfig
	{
		public static string ClientVersion
		{
			get
			{
				return (string)Constants.BUILD_CONFIG.ClientVersion;
			}
		}

#if UNITY_EDITOR
		public const int WRONG_MESSAGES_NUMBER_THRESHOLD = 20;
		public const int WRONG_PACKETS_NUMBER_THRESHOLD = 10;
#else
		public const int WRONG_MESSAGES_NUMBER_THRESHOLD = 20;
		public const int WRONG_PACKETS_NUMBER_THRESHOLD = 10;
#endif


		public const string BALANCER_HOST_NAME = "balancer.game.example";
		public const int BALANCER_PORT = 18010;

		public const string AUTH_ADDRESS = "http://auth.game.example/auth.php";

		public const string CUSTOM_ANALYTICS_ADDRESS = "http://analytics.game.example";

		public const bool NET_DEBUG = false;

		public static readonly PacketFlags PACKET_FLAGS = PacketFlags.Zipped | PacketFlags.Android;
	}
}
