/*
 * Builds one snapshot of a battle from three nested messages: the player's state, the opponent's
 * state and the field. protobuf-net writes each one length-prefixed under its own tag. The other
 * side must agree on tags 1 to 3, because the Name strings in the attributes do not change the
 * wire format.
 */
using System;
namespace Elsarex.Net.Protocol
{
    /// <summary>
    ///Immutable persistent state of the game session that is exchanged between player and server 
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"GameState")]
    public class GameState : global::ProtoBuf.IExtensible
    {
        public GameState() { }
        
        private PlayerState _playerState;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"playerState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerState playerState
        {
            get { return _playerState; }
            set { _playerState = value; }
        }
        /// <summary>
        /// enemyState has the same type as playerState, so any change to PlayerState changes both
        /// halves of the snapshot at once.
        /// </summary>
        private PlayerState _enemyState;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"enemyState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PlayerState enemyState
        {
            get { return _enemyState; }
            set { _enemyState = value; }
        }
        private GameField _fieldState;
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"fieldState", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public GameField fieldState
        {
            get { return _fieldState; }
            set { _fieldState = value; }
        }
        /// <summary>
        /// Unknown fields read from the other side are held here, so they survive being read and
        /// written again.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
}
