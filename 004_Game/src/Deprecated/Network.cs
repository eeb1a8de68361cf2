/*
 * Static network settings: a debug flag, a read-only server address, a retry count, a string key
 * and a fixed first-packet session key.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ProtoBuf;
using ElsaRex.Connection;

namespace Deprecated
{
    public class Network
	{
		public static bool DEBUG = false;

		private static string SERVER_ADDRESS = string.Empty;
		public static string ServerAddress
		{
			get
			{
				return SERVER_ADDRESS;
			}
		}
		private const int RETRY_COUNT = 3;
		private const string PREFS_PLAYER_SECURE = "netPlayerSecure";

		/// <summary>
		/// The literal is widened to long and byte-swapped to network order. GetBytes below then
		/// lays it out in machine order.
		/// </summary>
		public static readonly ulong FIRST_PACKET_SESSION_KEY = (ulong)IPAddress.HostToNetworkOrder((long) 0xCAFEBABE);
		private static readonly byte[] FIRST_REQUEST_SESSION_KEY = BitConverter.GetBytes(FIRST_PACKET_SESSION_KEY);
	}
}
