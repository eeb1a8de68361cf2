/*
 * Sends events and purchases to Adjust. InitializeInternal starts the SDK, events are mapped to
 * tokens by reading the a_ fields of AdjustTokens through reflection, and purchases go out under
 * the InApp token with revenue. The user id is only stored, then attached as PlayerID to later
 * purchases, so TrackUserId has to come first or PlayerID is sent empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Analytics;
using com.adjust.sdk;


namespace Analytics.AnalyticsAdjust
{
	public class AnalyticsAgentAdjust : AnalyticsAgentBase
	{
		private const string API_KEY_ANDROID = "YOUR_ADJUST_APP_TOKEN_ANDROID";
		private const string API_KEY_IOS = "YOUR_ADJUST_APP_TOKEN_IOS";

		private string playerId = string.Empty;


		public override bool IsAvailable { get { return true; } }

		public override AnalyticsService Service
		{
			get { return AnalyticsService.Adjust; }
		}

		public AnalyticsAgentAdjust()
		{
		}


		protected override void InitializeInternal(string appVersion, string platformName)
		{
			Debug.Log("[DEBUG]: AnalyticsAgentAdjust::InitializeInternal - platformName = " + platformName);

			string api_key = string.Empty;
			AdjustEnvironment env = AdjustEnvironment.Sandbox;

			{
				// This bare block always runs, so the Android token and the Production environment
				// are used whatever platformName is passed.
				api_key = API_KEY_ANDROID;
				env = AdjustEnvironment.Production;
			}

			AdjustConfig adjConfig = new AdjustConfig(api_key, env, true);
			adjConfig.setLogLevel(AdjustLogLevel.Info);
			Adjust.start(adjConfig);
		}

		protected override void TrackEventInternal(AnalyticsEventInfo eventInfo)
		{
			Debug.Log("[DEBUG]: AnalyticsAgentAdjust::TrackEventInternal - event = " + eventInfo.Name);

			string prefix = string.Empty;
			prefix = "a_";

			// For an event named OpenMap this reads AdjustTokens.a_OpenMap. A name with no
			// matching field makes GetField return null and GetValue throw NullReferenceException.
			System.Object var = typeof(AdjustTokens).GetField(prefix + eventInfo.Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null);
			AdjustEvent evt = new AdjustEvent(var.ToString());

			foreach (KeyValuePair<string, object> pair in eventInfo.Values)
			{
				// Every value is sent as text through ToString, so a null value in Values throws
				// here.
				evt.addCallbackParameter(pair.Key, pair.Value.ToString());
				Debug.Log("[DEBUG]: AnalyticsAgentAdjust::TrackEventInternal - parameter: " + pair.Key + ", value: " + pair.Value.ToString());
			}

			Adjust.trackEvent(evt);
		}

		protected override void TrackUserIdInternal(string userId)
		{
			Debug.Log("[DEBUG]: AnalyticsAgentAdjust::TrackUserIdInternal - user = " + userId);

			playerId = userId;
		}

		protected override void TrackPaymentInternal(AnalyticsController.PaymentData paymentData)
		{
			Debug.Log("[DEBUG]: AnalyticsAgentAdjust::TrackPaymentInternal - productId = " + paymentData.ProductId);

			string prefix = string.Empty;
			prefix = "a_";

			System.Object var = typeof(AdjustTokens).GetField(prefix + "InApp", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null);
			AdjustEvent evt = new AdjustEvent(var.ToString());

			evt.addCallbackParameter("PlayerID", playerId);
			evt.addCallbackParameter("sku", paymentData.ProductId);
			evt.addCallbackParameter("validation", paymentData.ValidationStatus.ToString());

			evt.setRevenue(System.Convert.ToDouble(paymentData.Price), paymentData.Currency);

			Adjust.trackEvent(evt);
		}
	}
}
