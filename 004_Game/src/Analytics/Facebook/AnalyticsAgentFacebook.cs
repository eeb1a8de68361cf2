/*
 * Logs game events and valid purchases to Facebook app events. Until the Facebook SDK reports it
 * is initialized, calls are appended to two queues in arrival order. InitializeInternal registers
 * a handler on SocialController.OnFacebookInitialized that drains both queues, events first and
 * then payments, by calling the same hooks again. The user id is never sent.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Socials;

namespace Analytics.Facebook
{
	/// <summary>
	/// Agent for track event with Facebook Analytics
	/// </summary>
	public class AnalyticsAgentFacebook : AnalyticsAgentBase
	{
		/// <summary>
		/// These lists have no size limit and hold everything tracked before Facebook is ready.
		/// </summary>
		private LinkedList<AnalyticsEventInfo> eventsQueue = new LinkedList<AnalyticsEventInfo>();
		private LinkedList<AnalyticsController.PaymentData> paymentsQueue = new LinkedList<AnalyticsController.PaymentData>();


		public override bool IsAvailable { get { return true; } }

		public override AnalyticsService Service
		{
			get { return AnalyticsService.Facebook; }
		}

		/// <summary>
		/// Initializate Facebook analytics agent with params
		/// </summary>
		/// <param name="appVersion">game version</param>
		/// <param name="platformName">platform</param>
		protected override void InitializeInternal(string appVersion, string platformName)
		{
			Socials.SocialController.OnFacebookInitialized +=
				() =>
				{
					var events = this.eventsQueue;
					// The field is replaced before the replay. An item deferred again during the
					// replay then goes to the new list instead of changing the one being
					// enumerated, which would throw InvalidOperationException.
					eventsQueue = new LinkedList<AnalyticsEventInfo>();
					foreach (var eventInfo in events)
					{
						this.Log("Track deferred event for Facebook: {0}", eventInfo.Name);
						TrackEventInternal(eventInfo);
					}

					var payments = this.paymentsQueue;
					paymentsQueue = new LinkedList<AnalyticsController.PaymentData>();
					foreach (var paymentData in payments)
					{
						this.Log("Track deferred payment for Facebook: {0}", paymentData.ProductId);
						TrackPaymentInternal(paymentData);
					}
				};
		}
		/// <summary>
		/// Track game event
		/// </summary>
		/// <param name="eventInfo">event info</param>
		protected override void TrackEventInternal(AnalyticsEventInfo eventInfo)
		{
			if (global::Facebook.Unity.FB.IsInitialized)
			{
				string name = eventInfo.Name;
				Dictionary<string, object> params_ = eventInfo.Values;
				// Null is passed as the value to sum, so events carry only their name and
				// parameters.
				global::Facebook.Unity.FB.LogAppEvent(name, null, params_);
			}
			else
			{
				this.Log("Defer event for Facebook.");
				this.eventsQueue.AddLast(eventInfo);
			}
		}



		/// <summary>
		/// Track user id
		/// </summary>
		/// <param name="userId">user id</param>
		protected override void TrackUserIdInternal(string userId)
		{
			//Facebook doesn't track user id
		}
		/// <summary>
		/// Track payment
		/// </summary>
		/// <param name="paymentData">payment data</param>
		protected override void TrackPaymentInternal(AnalyticsController.PaymentData paymentData)
		{
			// Purchases that are not Valid are dropped here, neither logged nor queued.
			if (paymentData.ValidationStatus == (int)GameAnalyticsTracker.InAppStatus.ValidPurchase)
			{
				if (global::Facebook.Unity.FB.IsInitialized)
				{
					var parameters = new Dictionary<string, object>();
					parameters.Add("sku", paymentData.ProductId);
					parameters.Add("validation", paymentData.ValidationStatus);
					// Price is cast to float, the amount type LogPurchase takes.
					global::Facebook.Unity.FB.LogPurchase((float)paymentData.Price, paymentData.Currency, parameters);
				}
				else
				{
					this.Log("Defer payment for Facebook.");
					this.paymentsQueue.AddLast(paymentData);
				}
			}
		}
	}
}
