// Stand-in for the Adjust SDK for Unity 4.x (com.adjust.sdk): Adjust, AdjustConfig, AdjustEvent and
// AdjustLogLevel. AdjustEnvironment is in the tree. Calls are taken and nothing is sent anywhere.
namespace com.adjust.sdk
{
    public class Adjust
    {
        public static void start(AdjustConfig adjustConfig)
        {
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
        }
    }

    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }
    }

    public enum AdjustLogLevel
    {
        Info
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken)
        {
        }

        public void addCallbackParameter(string key, string value)
        {
        }

        public void setRevenue(double amount, string currency)
        {
        }

        public void setTransactionId(string transactionId)
        {
        }
    }
}
