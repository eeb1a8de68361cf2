/*
 * A required pair of grid coordinates, used by rune moves, with each coordinate written as a plain
 * varint.
 */
using System;
namespace Elsarex.Net.Protocol
{    
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Position")]
    public class Position : global::ProtoBuf.IExtensible
    {
        public Position() { }
        
        /// <summary>
        /// Both coordinates are required, so protobuf-net writes them even when they are zero. With
        /// TwosComplement, a value from 0 to 127 takes one value byte, but a negative value takes
        /// ten.
        /// </summary>
        private int _x;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"x", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int x
        {
            get { return _x; }
            set { _x = value; }
        }
        private int _y;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"y", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int y
        {
            get { return _y; }
            set { _y = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
