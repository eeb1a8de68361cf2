/// <summary>
/// Fixed network settings: the protocol name, parallel arrays of server hosts and ports indexed
/// together, and two compile-time flags.
/// </summary>
public static class NetworkConfig
{
    public const bool DISABLE_OLD_NETWORK = false;

    public const bool DEBUG = false;
    public const string PROTOCOL = "http";
    public static readonly string[] SERVER_IP = new string[] {
        "localhost"
    };
    public static readonly string[] SERVER_PORT = new string[] {
        "19012"
    };
}
