/*
 * Defines the common base for analytics agents: each public method logs the call with the agent's
 * class name, then hands the same argument to a protected hook. Subclasses must implement the
 * initialization, event and user id hooks, while the conversion, payment, pause and destroy hooks
 * default to doing nothing, so an agent overrides only what its service supports. Log and Error
 * route every message through AnalyticsController.Instance.
 */
namespace Analytics
{
	/// <summary>
	/// Base agent class.
	/// Each Analytics agent is binding for track
	/// game event for specific Analytics services
	/// </summary>
	public abstract class AnalyticsAgentBase
	{
		/// <summary>
		/// Current analytics agent is available or not
		/// </summary>
		public abstract bool IsAvailable { get; }
		/// <summary>
		/// Agent type (Facebook, Unity, ...etc)
		/// </summary>
		public abstract AnalyticsService Service { get; }


		/// <summary>
		/// Initializate analytics agent with params
		/// </summary>
		/// <param name="appVersion">game version</param>
		/// <param name="platformName">platform</param> 
		public void Initialize(string appVersion, string platformName)
		{
			Log("Initialize with appVersion = {0} platformName = {1}", appVersion, platformName);
			// The log line is written before the hook runs, so it appears even when the hook
			// throws or does nothing.
			this.InitializeInternal(appVersion, platformName);
		}
		/// <summary>
		/// Track game event
		/// </summary>
		/// <param name="eventInfo">game event info</param>
		public void TrackEvent(AnalyticsEventInfo eventInfo)
		{
			// PrettyString is read before dispatch, so a null eventInfo throws
			// NullReferenceException here and no agent hook is reached.
			Log("Track event = {0}", eventInfo.PrettyString);
			this.TrackEventInternal(eventInfo);
		}
		/// <summary>
		/// Track user id
		/// </summary>
		/// <param name="userId">user id</param>
		public void TrackUserId(string userId)
		{
			Log("Track user id = {0}", userId);
			this.TrackUserIdInternal(userId);
		}
		/// <summary>
		/// Track payment
		/// </summary>
		/// <param name="paymentData">payment data</param>
		public void TrackPayment(AnalyticsController.PaymentData paymentData)
		{
			Log("Track payment transaction: " + paymentData);
			this.TrackPaymentInternal(paymentData);
		}
		/// <summary>
		/// Raises application pause.
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		public void OnApplicationPause(bool pause)
		{
			// This class is not a MonoBehaviour, so Unity does not send it pause or destroy
			// messages. Whatever owns the agent has to forward them to these methods.
			Log("Application state changed isPaused = {0}", pause);
			OnApplicationPauseInternal(pause);
		}
		/// <summary>
		/// Raises application destroy.
		/// </summary>
		public void OnDestroy()
		{
			Log("Application destroy");
			OnDestroyInternal();
		}
		/// <summary>
		/// Track conversion data
		/// </summary>
		/// <param name="data">data</param>
		public void TrackConversion(ConversionData data)
		{
			// ToString is called explicitly, so a null data throws here before
			// TrackConversionInternal runs.
			Log("Track Conversion: " + data.ToString());
			TrackConversionInternal(data);
		}


		/// <summary>
		/// Analytics agents init callback
		/// </summary>
		/// <param name="appVersion">game version</param>
		/// <param name="platformName">platform</param>
		protected abstract void InitializeInternal(string appVersion, string platformName);
		/// <summary>
		/// Analytics agents event callback
		/// </summary>
		/// <param name="eventInfo">event info</param>
		protected abstract void TrackEventInternal(AnalyticsEventInfo eventInfo);
		/// <summary>
		/// Analytics agents user id callback
		/// </summary>
		/// <param name="userId">user id</param>
		protected abstract void TrackUserIdInternal(string userId);
		/// <summary>
		/// Analytics agents conversion callback
		/// </summary>
		/// <param name="data">conversion data</param>
		protected virtual void TrackConversionInternal(ConversionData data) {}
		/// <summary>
		/// Analytics agents payment callback
		/// </summary>
		/// <param name="paymentData">payment data</param>
		protected virtual void TrackPaymentInternal(AnalyticsController.PaymentData paymentData) { }
		/// <summary>
		/// Raises application pause internal callback
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		protected virtual void OnApplicationPauseInternal(bool pause) { }
		/// <summary>
		/// Raises application destroy internal callback
		/// </summary>
		protected virtual void OnDestroyInternal() { }

		/// <summary>
		/// Debug log with agent name
		/// </summary>
		/// <param name="formattedMessage">format</param>
		/// <param name="args">arguments</param>
		protected void Log(string formattedMessage, params object[] args)
		{
			// GetType returns the runtime subclass, so the tag names the concrete agent, for
			// example [agent:AnalyticsAgentFacebook]. The color markup shows in Unity's rich-text
			// console.
			var logMessage = string.Format("<color=blue>[agent:{0}]</color>", this.GetType().Name) + formattedMessage;
			AnalyticsController.Instance.Log(logMessage, args);
		}

		protected void Error(string formattedMessage, params object[] args)
		{
			// Same tagging as Log, but in red and through the controller's Error method, so agent
			// failures stand apart from routine traces.
			var logMessage = string.Format("<color=red>[agent:{0}]</color>", this.GetType().Name) + formattedMessage;
			AnalyticsController.Instance.Error(logMessage, args);
		}
	}
}
