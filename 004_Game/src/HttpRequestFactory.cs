/*
 * Creates HttpRequest instances for IWWW: Send with ten-minute socket timeouts, SendFast with
 * twenty-second ones.
 */
using Match3.Game.Interfaces;

public sealed class HttpRequestFactory : IWWW
{
    IHttpRequest IWWW.Send(string url, byte[] data)
    {
        return new HttpRequest(url, data, false);
    }
        
    IHttpRequest IWWW.SendFast(string url, byte[] data)
    {
        return new HttpRequest(url, data, true);
    }
}
