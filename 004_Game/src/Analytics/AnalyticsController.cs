/*
 * Fans analytics calls out through a singleton controller to a fixed list of agents. Initialize
 * sets up each agent, then loads or creates a persistent user id and forwards it. Each public
 * tracking method checks its input and then goes through ForEach. ForEach skips null or
 * unavailable agents and logs any exception, so one failing agent does not stop the others.
 * Conversion data reaches the agents only while no conversion string is stored in PlayerPrefs.
 * Event info objects collect their values and send themselves through the controller's instance.
 */
using System;
using System.Collections.Generic;
using Analytics.Facebook;
using Game.Settings;
using MiniJSON;

namespace Analytics
{
	public class AnalyticsController : AbstractSingletonBehaviour<AnalyticsController, AnalyticsController>
	{
		public static string PREFS_APPSFLYER_CONVERSION = "apsflyrcnvrsindt";
		private const string PREFS_ANALYTICS_USER_ID = "anltcsusrid";

		public bool IsAvailable
		{
			get { return true; }
		}

		public bool IsInitialized { get; private set; }

		public string UsedUserId { get; private set; }

		/// <summary>
		/// The list order is the order in which agents receive every forwarded call.
		/// </summary>
		private List<AnalyticsAgentBase> availableAnalyticsServices = new List<AnalyticsAgentBase>
		{
			new AnalyticsAgentFacebook(),
			new AnalyticsAdjust.AnalyticsAgentAdjust()
		};

		public void Initialize()
		{
			if (IsInitialized)
				return;

			Game.Settings.ElsarexCustomAnalytics analyticsSettings = SingletonBehaviour<Game.Settings.ElsarexCustomAnalytics>.Instance;
			if (analyticsSettings != null && analyticsSettings.Tracking != Game.Settings.ElsarexCustomAnalytics.sendingSettings.NoTracking)
			{
			}

			// An agent that throws here is only logged by ForEach, so IsInitialized still becomes
			// true and Initialize will not run again.
			ForEach(agent => { agent.Initialize(Constants.BUILD_CONFIG.ClientVersionFull, Constants.PlatformName); });

			IsInitialized = true;

			// A stored id is reused across launches. A new Guid is created only when none is
			// stored, and TrackUserId then saves it.
			string analyticsUserId = PlayerPrefs.GetString(PREFS_ANALYTICS_USER_ID, string.Empty);
			if (string.IsNullOrEmpty(analyticsUserId))
			{
				Log("WARNING!!! set unique id for client");
				analyticsUserId = Guid.NewGuid().ToString();
			}

			TrackUserId(analyticsUserId);
		}

		public void TrackEvent(AnalyticsEventInfo eventInfo)
		{
			if (eventInfo == null || string.IsNullOrEmpty(eventInfo.Name))
				return;

			ForEach(agent => { agent.TrackEvent(eventInfo); });
		}

		public void TrackUserId(string userId)
		{
			// A repeated id returns early, so agents are not notified twice and PlayerPrefs is not
			// rewritten.
			if (string.IsNullOrEmpty(userId) || UsedUserId == userId)
				return;

			ForEach(agent => { agent.TrackUserId(userId); });

			UsedUserId = userId;
			// The id is saved only after all agents have been called.
			PlayerPrefs.SetString(PREFS_ANALYTICS_USER_ID, UsedUserId);
			PlayerPrefs.Save();
		}

		public void TrackPayment(PaymentData paymentData)
		{
			if (paymentData == null || string.IsNullOrEmpty(paymentData.ProductId))
				return;

			ForEach(agent => { agent.TrackPayment(paymentData); });
		}

		public void TrackConversion(ConversionData data)
		{
			if (data == null)
			{
				return;
			}
			// The stored value always starts with "?", so it is never empty once set. For example,
			// af_status "Non-organic" and media_source "x" with an empty campaign store
			// "?af_status=Non-organic&utm_source=x". Later calls then do nothing.
			string conversionData = PlayerPrefs.GetString(PREFS_APPSFLYER_CONVERSION, string.Empty);
			if (string.IsNullOrEmpty(conversionData))
			{
				PlayerPrefs.SetString(PREFS_APPSFLYER_CONVERSION, data.ToString("?", "&"));
				ForEach(agent => { agent.TrackConversion(data); });
			}
		}

		#region logging

		internal void Log(string formattedMessage, params object[] args) {
			Debug.LogF("<color=yellow>[AnalyticsManager]</color>" + formattedMessage, args);
		}

		internal void Error(string formattedMessage, params object[] args) {
			Debug.LogErrorF("<color=red>[AnalyticsManager]</color>" + formattedMessage, args);
		}
		#endregion

		#region MonoBehaviour
		protected override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			ForEach(agent => { agent.OnApplicationPause(pause); });
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ForEach(agent => { agent.OnDestroy(); });
		}
		#endregion

		#region Implementation

		/// <summary>
		/// IsAvailable always returns true here, so only a null action or agent-level checks stop
		/// dispatch.
		/// </summary>
		private void ForEach(Action<AnalyticsAgentBase> action)
		{
			if (!IsAvailable)
				return;

			if (action != null)
			{
				foreach (AnalyticsAgentBase agent in availableAnalyticsServices)
				{
					if (agent != null && agent.IsAvailable)
					{
						try
						{
							action.Invoke(agent);
						}
						catch (Exception exception)
						{
							Debug.LogErrorF("Exception while ForEach analytics agents: agent = {0} exception = {1}",
								agent.GetType().Name, exception.ToString());
						}
					}
				}
			}
		}

		#endregion

		#region Data containers

		public class PaymentData
		{
			public string ProductId { get; private set; }
			public decimal Price { get; private set; }
			public string Currency { get; private set; }
			public string Receipt { get; private set; }
			public string Signature { get; private set; }
			public int ValidationStatus { get; private set; }
			public string OriginalDataFromStore { get; private set; }
			public string OrderID { get; private set; }

			public PaymentData(string productId, decimal price, string currency, string receipt, string signature, int validationStatus, string originalData, string orderID)
			{
				ProductId = productId;
				Price = price;
				Currency = currency;
				Receipt = receipt;
				Signature = signature;
				ValidationStatus = validationStatus;
				OriginalDataFromStore = originalData;
				OrderID = orderID;
			}

			public override string ToString()
			{
				return "productId: " + ProductId +
				       " price: " + Price + 
				       " currency: " + Currency +
				       " validationStatus: " + ValidationStatus +
					   " receipt: " + Receipt + 
					   " signature: " + Signature;
			}
		}

		#endregion
	}

	public class ConversionData
	{
		public string af_status = string.Empty;
		public string media_source = string.Empty;
		public string campaign = string.Empty;

		public ConversionData(string data)
		{
			// Input that is not a JSON object leaves all three fields empty. A key whose value is
			// not a string sets that field to null through the as cast.
			var dic = Json.Deserialize(data) as Dictionary<string, object>;
			if (dic != null)
			{
				if (dic.ContainsKey("af_status"))
				{
					af_status = dic["af_status"] as string;
				}
				if (dic.ContainsKey("media_source"))
				{
					media_source = dic["media_source"] as string;
				}
				if (dic.ContainsKey("campaign"))
				{
					campaign = dic["campaign"] as string;
				}
			}
		}

		/// <summary>
		/// Renames media_source to utm_source and campaign to utm_campaign, and drops null or empty
		/// values. For example, prefix "?" with separator "&amp;" and only campaign "c" gives
		/// "?utm_campaign=c". All-empty fields give just the prefix.
		/// </summary>
		public string ToString(string prefix, string separator)
		{
			var dic = new Dictionary<string, string>();
			dic.Add("af_status", af_status);
			dic.Add("utm_source", media_source);
			dic.Add("utm_campaign", campaign);
			var list = new List<string>();
			foreach (var pair in dic)
			{
				if (!string.IsNullOrEmpty(pair.Value))
				{
					list.Add(string.Format("{0}={1}", pair.Key, pair.Value));
				}
			}
			return prefix + string.Join(separator, list.ToArray());
		}

		public override string ToString()
		{
			return ToString(string.Empty, ",");
		}
	}

	public class AnalyticsEventInfo
	{
		public AnalyticsEventInfo(string eventName)
			: this(eventName, null)
		{
		}

		public AnalyticsEventInfo(string eventName, Dictionary<string, object> eventValues)
		{
			Name = eventName;
			Values = eventValues;
		}

		#region Properties

		public string Name { get; private set; }

		public Dictionary<string, object> Values { get; private set; }

		/// <summary>
		/// Lists each pair as "key = value; ", or "empty" when Values is null or has no entries.
		/// </summary>
		public string PrettyString
		{
			get
			{
				string outString = string.Format("eventName: {0} eventValues: ", Name);
				if (Values == null || Values.Count < 1)
				{
					outString += "empty";
				}
				else
				{
					foreach (KeyValuePair<string, object> pair in Values)
					{
						outString += string.Format("{0} = {1}; ", pair.Key, pair.Value);
					}
				}
				
				return outString;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the dictionary on first use, overwrites an existing key, and returns this so
		/// calls can be chained.
		/// </summary>
		public AnalyticsEventInfo AddValue(string key, object value)
		{
			if (Values == null)
			{
				Values = new Dictionary<string, object>();
			}

			Values[key] = value;
			return this;
		}

		/// <summary>
		/// Logs, then forwards to the controller. An event with a null or empty name is logged but
		/// dropped by TrackEvent.
		/// </summary>
		public void Track()
		{
			Debug.Log("[A]" + PrettyString);
			AnalyticsController.Instance.TrackEvent(this);
		}

		#endregion
	}
}
