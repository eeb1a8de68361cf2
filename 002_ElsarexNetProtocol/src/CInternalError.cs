/*
 * Sends a single required boolean, tryLater, as the whole body of an error message. A freshly
 * built instance encodes to two bytes: one key byte and one value byte, and false is written too
 * because the field is required.
 */
using System;
namespace Elsarex.Net.Protocol {
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CInternalError")]
    /// <summary>
    ///Analogue of the 500 http error code: internal server error. Can be optionally sent by the server prior 
    ///to terminating the HTTP connection for whatever server-related reason
    /// </summary>
    public class CInternalError : global::ProtoBuf.IExtensible
    {
        public CInternalError() {}
        
        private bool _tryLater;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"tryLater", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool tryLater
        {
            get { return _tryLater; }
            set { _tryLater = value; }
        }
        /// <summary>
        /// Unknown fields that arrive with the error are held here and written back out if the
        /// object is serialised again.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
}
