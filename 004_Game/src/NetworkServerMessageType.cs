/*
 * Wraps one protobuf Type, set at construction and read-only afterwards.
 */
using System;

public class NetworkServerMessageType
{
    public Type ProtobufType { get; private set; }

    public NetworkServerMessageType(Type protobufType)
    {
        this.ProtobufType = protobufType;
    }
}
