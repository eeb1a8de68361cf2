/*
 * Plugs Unity Analytics into the agent base, but every hook is empty. Initialization, events, user
 * ids and payments passed to this agent produce no calls and no output beyond the base class log
 * lines.
 */
namespace Analytics.Unity
{
	/// <summary>
	/// Agent for track event with Unity cloud
	/// </summary>
	public class AnalyticsAgentUnityCloud : AnalyticsAgentBase
	{
		/// <summary>
		/// API Key for project
		/// </summary>
		private const string API_KEY_DEV = "YOUR_UNITY_ANALYTICS_API_KEY_DEV";
		private const string API_KEY_RELEASE = "YOUR_UNITY_ANALYTICS_API_KEY_RELEASE";
		


		/// <summary>
		/// Returns false regardless of state, unlike the other agents here, which all return true.
		/// </summary>
		public override bool IsAvailable { get { return false; } }

		public override AnalyticsService Service
		{
			get { return AnalyticsService.UnityCloud; }
		}

		/// <summary>
		/// Initializate Unity analytics agent with params
		/// </summary>
		/// <param name="appVersion">game version</param>
		/// <param name="platformName">platform</param>
		protected override void InitializeInternal(string appVersion, string platformName)
		{
		}
		/// <summary>
		/// Track game event
		/// </summary>
		/// <param name="eventInfo">event info</param>
		protected override void TrackEventInternal(AnalyticsEventInfo eventInfo)
		{
		}
		/// <summary>
		/// Track user id
		/// </summary>
		/// <param name="userId">user id</param>
		protected override void TrackUserIdInternal(string userId)
		{
		}
		/// <summary>
		/// Track payment
		/// </summary>
		/// <param name="paymentData">payment data</param>
		protected override void TrackPaymentInternal(AnalyticsController.PaymentData paymentData)
		{
		}
	}
}
