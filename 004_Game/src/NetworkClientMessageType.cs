/*
 * Pairs a protobuf Type with a ClientEnvelope whose Create can wrap a decoded packet; both are
 * fixed at construction.
 */
using System;

public class NetworkClientMessageType
{
    public Type ProtobufType { get; private set; }

    public ClientEnvelope EnvelopeBuilder { get; private set; }


    public NetworkClientMessageType(Type protobufType, ClientEnvelope envelopeBuilder)
    {
        this.ProtobufType = protobufType;
        this.EnvelopeBuilder = envelopeBuilder;
    }
}
