/*
 * Holds one session's start and end times and the client's platform details, for statistics. All
 * three fields are required.
 */
using System;
namespace Elsarex.Net.Protocol {
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"StatisticsSessionInfo")]

    /// <summary>
    ///Represents a general information about a player session for the needs of statistics.
    ///Can be sent on player logoff as a separate request.
    /// </summary>
    public class StatisticsSessionInfo : global::ProtoBuf.IExtensible {
        public StatisticsSessionInfo() {}
        
        /// <summary>
        /// Start and end are plain 64-bit varints whose unit this type does not fix. Nothing checks
        /// that the end comes after the start, so sessionEndTime minus sessionStartTime can come
        /// out negative.
        /// </summary>
        private long _sessionStartTime;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"sessionStartTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long sessionStartTime
        {
            get { return _sessionStartTime; }
            set { _sessionStartTime = value; }
        }
        private long _sessionEndTime;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"sessionEndTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long sessionEndTime
        {
            get { return _sessionEndTime; }
            set { _sessionEndTime = value; }
        }
        /// <summary>
        /// A nested message whose type is also carried by the logon replies.
        /// </summary>
        private ClientPlatformInfo _clientInfo;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"clientInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public ClientPlatformInfo clientInfo
        {
            get { return _clientInfo; }
            set { _clientInfo = value; }
        }  
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
