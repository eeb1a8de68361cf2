/*
 * Describes one rune's part in a swap as a two-field message: the cell it starts from, as a nested
 * Position, and the direction it moves.
 */
using System;
using System.Text;
namespace Elsarex.Net.Protocol
{
    /// <summary>
    /// Represents a movement of a single Rune in the single swap by the player
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RuneMovement")]
    public class RuneMovement : global::ProtoBuf.IExtensible
    {
        public RuneMovement() { }
        
        private Position _position;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"position", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public Position position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// Direction uses tag 3, and no member of this class uses tag 2. The other side must match
        /// these numbers, not the order of the properties.
        /// </summary>
        private MoveDirection _direction;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"direction", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public MoveDirection direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
