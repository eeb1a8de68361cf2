/*
 * One packet of the HAP protocol: flags and the messages it carries. On the wire it goes as the
 * frame [2][u32 big-endian length] followed by the packet bytes; ToByteArray returns that whole
 * frame, while the constructors from bytes take the packet bytes after the 5-byte frame header.
 * Packet bytes: [u16 big-endian flags][u32 big-endian body length][body]. The body is the UTF-8
 * JSON array [{"Type":"Protocol.Ping","Message":{...}}, ...], deflated when the flags hold
 * Zipped. The body length makes the packet self-delimiting, so trailing bytes of a reused receive
 * buffer are ignored. Only Protocol.* types derived from Message are read back; unknown types are
 * logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Protocol
{
    public sealed class Packet
    {
        public const byte VERSION = 2;
        public const int FRAME_HEADER_SIZE = 5;
        public const int HEADER_SIZE = 6;

        private static readonly JsonSerializer serializer = JsonSerializer.CreateDefault();
        private static readonly UTF8Encoding utf8 = new UTF8Encoding(false);

        private readonly byte[] bytes;



        public Packet(PacketFlags flags, Message[] messages, ILogger log)
        {
            Flags = flags;
            Messages = messages;

            try
            {
                var array = new JArray();
                foreach(var m in messages)
                    array.Add(new JObject { { "Type", m.GetType().FullName }, { "Message", JObject.FromObject(m, serializer) } });

                var body = utf8.GetBytes(array.ToString(Formatting.None));
                if((flags & PacketFlags.Zipped) != 0)
                    body = Deflate(body);

                bytes = new byte[FRAME_HEADER_SIZE + HEADER_SIZE + body.Length];
                bytes[0] = VERSION;
                WriteUInt32(bytes, 1, (uint)(HEADER_SIZE + body.Length));
                bytes[5] = (byte)((ushort)flags >> 8);
                bytes[6] = (byte)flags;
                WriteUInt32(bytes, 7, (uint)body.Length);
                Array.Copy(body, 0, bytes, FRAME_HEADER_SIZE + HEADER_SIZE, body.Length);

                IsValid = true;
            }
            catch(Exception e)
            {
                if(log != null)
                    log.Error("Can't write packet: " + e);
            }
        }

        public Packet(byte[] payload, ILogger log)
        {
            try
            {
                if(payload == null || payload.Length < HEADER_SIZE)
                    throw new InvalidDataException("packet is shorter than its header");

                Flags = (PacketFlags)(payload[0] << 8 | payload[1]);
                var length = ReadUInt32(payload, 2);
                if(length > payload.Length - HEADER_SIZE)
                    throw new InvalidDataException(string.Format("body length {0} exceeds the packet", length));

                var body = new byte[length];
                Array.Copy(payload, HEADER_SIZE, body, 0, length);
                if((Flags & PacketFlags.Zipped) != 0)
                    body = Inflate(body);

                var messages = new List<Message>();
                foreach(var token in JArray.Parse(utf8.GetString(body)))
                {
                    var typeName = (string)token["Type"];
                    var type = typeName != null && typeName.StartsWith("Protocol.") ? typeof(Message).Assembly.GetType(typeName) : null;
                    if(type == null || !type.IsSubclassOf(typeof(Message)) || type.IsAbstract)
                    {
                        if(log != null)
                            log.Warning("Unknown message type in packet: " + typeName);
                        continue;
                    }

                    messages.Add((Message)token["Message"].ToObject(type, serializer));
                }

                Messages = messages.ToArray();
                IsValid = true;
            }
            catch(Exception e)
            {
                if(log != null)
                    log.Error("Can't read packet: " + e);
            }
        }

        public Packet(byte[] payload) : this(payload, null)
        {
        }



        public bool IsValid { get; private set; }

        public PacketFlags Flags { get; private set; }

        public Message[] Messages { get; private set; }



        public byte[] ToByteArray()
        {
            if(bytes == null)
                throw new InvalidOperationException("Packet was read from bytes or is not valid");

            return bytes;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return (uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | buffer[offset + 3];
        }

        private static byte[] Deflate(byte[] data)
        {
            using(var output = new MemoryStream())
            {
                using(var deflate = new DeflateStream(output, CompressionLevel.Fastest))
                    deflate.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }

        private static byte[] Inflate(byte[] data)
        {
            using(var input = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using(var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
