/*
 * Defines the general protocol messages, each a Message subclass that Newtonsoft.Json writes and
 * reads through its attributed constructors and properties. Every message inherits an Id, a
 * RequestId and a NeedResponse flag, all zero or false until a subclass constructor or caller sets
 * them. DeliveryConfirmation stores the number it is built with in RequestId. ServerAddressQuery
 * asks for a response, and ServerAddress returns a list of Address entries. Code that handles a
 * message reports results back onto the object by calling Confirm with the responses or Sended
 * with a success flag, which raise the events that subscribers listen to.
 */
using System;

namespace Protocol
{
    public sealed class DeliveryConfirmation : Message
    {

        /// <summary>
        /// Stores the given request number in RequestId and clears NeedResponse, so the
        /// confirmation itself does not ask for a reply.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public DeliveryConfirmation(uint request)
        {
            RequestId = request;
            NeedResponse = false;
        }
    }

    public sealed class EngineeringWorks : Message
    {
    }
    
    public sealed class WrongMessage : Message
    {
        /// <summary>
        /// Newtonsoft matches the wrongMessageId parameter to the WrongMessageId property by name,
        /// so renaming either one breaks reading this message back.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public WrongMessage(uint wrongMessageId)
        {
            WrongMessageId = wrongMessageId;
        }

        [Newtonsoft.Json.JsonProperty]
        public uint WrongMessageId { get; private set; }
    }

    public sealed class WrongPacket : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public WrongPacket(string packet)
        {
            Packet = packet;
        }

        [Newtonsoft.Json.JsonProperty]
        public string Packet { get; private set; }
    }

    public sealed class InternalError : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public InternalError(string error)
        {
            Error = error;
        }

        [Newtonsoft.Json.JsonProperty]
        public string Error { get; private set; }
    }

    public sealed class InvalidPlayerId : Message
    {
    }

    public abstract class Message
    {
        public const ushort PROTOCOL_VERSION = 1;
        public const uint INVALID_ID = 0;



        /// <summary>
        /// Each event starts with an empty handler, so Confirm and Sended can raise it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event OnConfirmDelegate OnConfirm = (Message a, Message[] b) => { };
        public event OnSendedDelegate OnSended = (Message a, bool b) => { };

        /// <summary>
        /// INVALID_ID is 0, so a fresh message has neither an Id nor a RequestId and asks for no
        /// response until a subclass or caller changes that.
        /// </summary>
        public Message()
        {
            Id = INVALID_ID;
            RequestId = INVALID_ID;
            NeedResponse = false;
        }

		/// <summary>
		/// These three are public, settable and marked for JSON, so every message writes them. On
		/// reading, a value present in the JSON is assigned after the subclass constructor runs,
		/// which can override a NeedResponse that the constructor set.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
        public uint Id { get; set; }

		[Newtonsoft.Json.JsonProperty]
        public uint RequestId { get; set; }

		[Newtonsoft.Json.JsonProperty]
        public bool NeedResponse { get; set; }

        /// <summary>
        /// Raises OnConfirm with this message as the first argument and passes the responses array
        /// on unchanged, null included.
        /// </summary>
        public void Confirm(Message[] responses)
        {
            OnConfirm(this, responses);
        }

        /// <summary>
        /// Raises OnSended with this message and the success flag; the message itself records
        /// nothing about the outcome.
        /// </summary>
        public void Sended(bool successfull)
        {
            OnSended(this, successfull);
        }


        public delegate void OnConfirmDelegate(Message message, Message[] responses);
        public delegate void OnSendedDelegate(Message message, bool successfull);
    }

    public sealed class NewVersionAvailable : Message
    {

        [Newtonsoft.Json.JsonConstructor]
        public NewVersionAvailable(string version, string releaseNotes)
        {
            Version = version;
            ReleaseNotes = releaseNotes;
        }

        [Newtonsoft.Json.JsonProperty]
        public string Version { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public string ReleaseNotes { get; private set; }
    }

    public sealed class Ping : Message
    {
        [Newtonsoft.Json.JsonConstructor]
        public Ping(string version)
        {
            Version = version;
        }

        /// <summary>
        /// Only the one-argument constructor is used for JSON, so this overload matters only for
        /// code that builds a Ping directly.
        /// </summary>
        public Ping(string version, bool needResponse) : this(version)
        {
            NeedResponse = needResponse;
        }

        [Newtonsoft.Json.JsonProperty]
        public string Version { get; private set; }
    }
    
    public sealed class SayGoodbye : Message
    {

    }

    public sealed class ServerAddressQuery : Message
    {
        /// <summary>
        /// Sets NeedResponse to true, so the query always expects a reply when it is built in code.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ServerAddressQuery(string version, string allConfigsSha1, ServerType servers)
        {
            Version = version;
            AllConfigsSha1 = allConfigsSha1;
            Servers = servers;
            NeedResponse = true;
        }

        [Newtonsoft.Json.JsonProperty]
        public string Version { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public string AllConfigsSha1 { get; private set; }

        [Newtonsoft.Json.JsonProperty]
        public ServerType Servers { get; private set; }
    }

    public sealed class ServerAddress : Message
    {

        [Newtonsoft.Json.JsonConstructor]
        public ServerAddress(Address[] servers)
        {
            Servers = servers;
        }

        [Newtonsoft.Json.JsonProperty]
        public Address[] Servers { get; private set; }

        [Newtonsoft.Json.JsonObject]
        public struct Address
        {
            /// <summary>
            /// As flags, statuses combine: Available | NewConfigs is 1 + 8 = 9. NotAvailable is 0,
            /// so a bitwise AND or HasFlag cannot detect it, because HasFlag of zero is true for
            /// any value; compare the whole value with it instead.
            /// </summary>
            [Flags]
            public enum StatusType
            {
                NotAvailable = 0,
                Available = 1,
                EngineeringWorks = 2,
                OldConfigs = 4,
                NewConfigs = 8,
                NewVersion = 16
            }

            [Newtonsoft.Json.JsonConstructor]
            public Address(ServerType serverType, Address.StatusType status, string version, string host, int port)
            {
                this.serverType = serverType;
                this.status = status;
                this.version = version;
                this.host = host;
                this.port = port;
            }

            /// <summary>
            /// The data lives in private fields marked for JSON, while the read-only properties
            /// below are ignored. Each value therefore appears once in the output and cannot be
            /// changed from outside after construction.
            /// </summary>
            [Newtonsoft.Json.JsonProperty]
            private ServerType serverType;

            [Newtonsoft.Json.JsonProperty]
            private Address.StatusType status;

            [Newtonsoft.Json.JsonProperty]
            private string version;

            [Newtonsoft.Json.JsonProperty]
            private string host;

            [Newtonsoft.Json.JsonProperty]
            private int port;

            [Newtonsoft.Json.JsonIgnore]
            public ServerType ServerType
            {
                get
                {
                    return serverType;
                }
            }

            [Newtonsoft.Json.JsonIgnore]
            public Address.StatusType Status
            {
                get
                {
                    return status;
                }
            }

            [Newtonsoft.Json.JsonIgnore]
            public string Version
            {
                get
                {
                    return version;
                }
            }

            [Newtonsoft.Json.JsonIgnore]
            public string Host
            {
                get
                {
                    return host;
                }
            }

            [Newtonsoft.Json.JsonIgnore]
            public int Port
            {
                get
                {
                    return port;
                }
            }
        }
    }

    public sealed class ServerDateTime : Message
    {
        /// <summary>
        /// A long is needed here: an int tops out at 2,147,483,647 milliseconds, about 24.8 days.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ServerDateTime(long currentTimeMillis)
        {
            CurrentTimeMillis = currentTimeMillis;
        }

        [Newtonsoft.Json.JsonProperty]
        public long CurrentTimeMillis { get; private set; }
    }
}
