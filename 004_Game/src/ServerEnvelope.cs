/*
 * Base for wrappers that pass themselves to Network.Send, optionally flagged fast, and record
 * completion through Done.
 */
using Elsarex.Net.Protocol;

public abstract class ServerEnvelope
{
    public abstract ServerMessageType PacketType { get; }


    protected ServerEnvelope()
    {
    }

    public object Packet { get; protected set; }

    public bool IsDone { get; private set; }

    protected bool Fast { get; private set; }

    public virtual void Send()
    {
        Network.Send(this, this.Fast);
    }

    public void SendFast()
    {
        // Fast is never cleared, so later Send calls on this envelope also pass true.
        this.Fast = true;
        this.Send();
    }

    public virtual void Done()
    {
        this.IsDone = true;
    }
}
