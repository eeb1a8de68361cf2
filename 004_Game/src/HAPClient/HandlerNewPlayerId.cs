/*
 * Applies a player id sent by the server. The id is saved, passed to the client, and announced to
 * subscribers, and then event progress and treasury status are requested again for it.
 */
using System;
using System.Collections.Generic;

using Protocol;
using Protocol.Common;

namespace HAPClient
{
	[Handle(typeof(NewPlayerId))]
	internal class HandlerNewPlayerId
	{
		public delegate void OnNewPlayerId();
		/// <summary>
		/// A set, so the same delegate subscribed twice is registered once, and one Unsubscribe
		/// removes it.
		/// </summary>
		private static HashSet<OnNewPlayerId> onNewPlayerId = new HashSet<OnNewPlayerId>();

		[HandleMethod(HandleMethodAttribute.Parameter.Message, HandleMethodAttribute.Parameter.Client)]
		private static void Handle(NewPlayerId message, ISystemMessagesReceiver client)
		{
			ClientCredentialsStorage.UpdatePlayerId(message.PlayerId);

			if (client != null)
				client.ReceivedNewPlayerId(message.PlayerId);

			InvokeOnNewPlayerId();

			// Runs after the id is saved, so these requests go out under the new id.
			ClientBase<Progress.ClientProgress>.Instance.RequestProgressOfAllEvents();
            TreasuryController.Instance.InvalidateTreasuryCache();
            TreasuryController.Instance.RequestTreasuryStatus();
        }

		public static void Subscribe(OnNewPlayerId newPlayerIdListener)
		{
			onNewPlayerId.Add(newPlayerIdListener);
		}

		public static void Unsubscribe(OnNewPlayerId newPlayerIdListener)
		{
			onNewPlayerId.Remove(newPlayerIdListener);
		}

		private static void InvokeOnNewPlayerId()
		{
			// Iterates over a copy, so a listener may subscribe or unsubscribe during the call
			// without breaking the loop.
			HashSet<OnNewPlayerId> invocationList = new HashSet<OnNewPlayerId>(onNewPlayerId);

			com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");

			foreach (OnNewPlayerId listener in invocationList)
			{
				// Each listener has its own try block, so one that throws is logged and the rest
				// still run.
				try
				{
					if (listener != null) listener();
				}
				catch (Exception e)
				{
					Logger.Error("[HandlerNewPlayerId](InvokeOnNewPlayerId): Exception while invoke OnNewPlayerId listener: {0}", e.ToString());
				}
			}
		}
	}
}
