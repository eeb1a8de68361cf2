/*
 * Defines messages for signing in with a Facebook account, binding one and choosing between
 * accounts. SFacebookPlayer, SBindFacebook and SSelectProfile each carry a required user access
 * token and an optional app id. CFacebookPlayer and CBindFacebook carry PlayerInfo, an ok flag,
 * existing PlayerData or an optional user code. An optional string is absent while its backing
 * field is null: the getter then reads empty, the Specified flag tells the cases apart, and
 * ShouldSerialize keeps absent values off the wire. This pattern is copied into four classes, so
 * any change to it has to be made in each one.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Elsarex.Net.Protocol
{
    [Serializable, ProtoContract(Name = "SFacebookPlayer")]
    public class SFacebookPlayer : IExtensible
    {
        public SFacebookPlayer() {}

        /// <summary>
        /// SFacebookPlayer, SBindFacebook and SSelectProfile all put the token at tag 1 and the app
        /// id at tag 2, so their first two fields look the same on the wire.
        /// </summary>
        private string _userAccessToken;
        [ProtoMember(1, IsRequired = true, Name = "userAccessToken",DataFormat = DataFormat.Default)]
        public string userAccessToken
        {
            get { return _userAccessToken; }
            set { _userAccessToken = value; }
        }
        private string _appId;
        /// <summary>
        /// Stays null until it is assigned, so it is left out of the output unless set.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "appId", DataFormat = DataFormat.Default)]
        public string appId
        {
            // Reads as empty when absent. Assigning null through the setter clears it again, just
            // like setting appIdSpecified to false.
            get { return _appId ?? string.Empty; }
            set { _appId = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool appIdSpecified
        {
            get { return _appId != null; }
            // On an unset field, true stores the getter's empty string, so an empty app id is
            // sent. On a set field, false nulls it. Setting the flag to its current value changes
            // nothing.
            set
            {
                if (value == (_appId == null))
                {
                    _appId = value ? this.appId : null;
                }
            }
        }

        /// <summary>
        /// protobuf-net finds these by name, so they must keep the exact property name after any
        /// rename.
        /// </summary>
        private bool ShouldSerializeappId() { return appIdSpecified; }
        private void ResetappId() { appIdSpecified = false; }
        private LocaleInfo _localeInfo;
        /// <summary>
        /// Optional here, though the logon replies require their locale. A null locale is not
        /// written and reads back as null.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "localeInfo", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public LocaleInfo localeInfo
        {
            get { return _localeInfo; }
            set { _localeInfo = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    [Serializable, ProtoContract(Name = "CFacebookPlayer")]
    public class CFacebookPlayer : IExtensible
    {
        public CFacebookPlayer() {}

        private PlayerInfo _playerInfo;
        [ProtoMember(1, IsRequired = true, Name = "playerInfo",  DataFormat = DataFormat.Default)]
        public PlayerInfo playerInfo
        {
            get { return _playerInfo; }
            set { _playerInfo = value; }
        }
        /// <summary>
        /// CBindFacebook carries the same optional user code, but at tag 3 instead of 2.
        /// </summary>
        private string _facebookUserCode;
        [ProtoMember(2, IsRequired = false, Name = "facebookUserCode", DataFormat = DataFormat.Default)]
        public string facebookUserCode
        {
            get { return _facebookUserCode ?? string.Empty; }
            set { _facebookUserCode = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool facebookUserCodeSpecified
        {
            get { return _facebookUserCode != null; }
            set
            {
                if (value == (_facebookUserCode == null))
                {
                    _facebookUserCode = value ? this.facebookUserCode : null;
                }
            }
        }

        private bool ShouldSerializefacebookUserCode() { return facebookUserCodeSpecified; }
        private void ResetfacebookUserCode() { facebookUserCodeSpecified = false; }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Matches tags 1 and 2 of SFacebookPlayer but has no tag 3. A locale sent at tag 3 would land
    /// in the extension store when read as this type.
    /// </summary>
    [Serializable, ProtoContract(Name = "SBindFacebook")]
    public class SBindFacebook : IExtensible
    {
        public SBindFacebook() {}

        private string _userAccessToken;
        [ProtoMember(1, IsRequired = true, Name = "userAccessToken",  DataFormat = DataFormat.Default)]
        public string userAccessToken
        {
            get { return _userAccessToken; }
            set { _userAccessToken = value; }
        }
        private string _appId;
        [ProtoMember(2, IsRequired = false, Name = "appId", DataFormat = DataFormat.Default)]
        public string appId
        {
            get { return _appId ?? string.Empty; }
            set { _appId = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool appIdSpecified
        {
            get { return _appId != null; }
            set
            {
                if (value == (_appId == null))
                {
                    _appId = value ? this.appId : null;
                }
            }
        }

        private bool ShouldSerializeappId() { return appIdSpecified; }
        private void ResetappId() { appIdSpecified = false; }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    [Serializable, ProtoContract(Name = "CBindFacebook")]
    public class CBindFacebook : IExtensible
    {
        public CBindFacebook() {}

        private bool _ok;
        /// <summary>
        /// Required, so false is still written explicitly.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = "ok",DataFormat = DataFormat.Default)]
        public bool ok
        {
            get { return _ok; }
            set { _ok = value; }
        }
        private PlayerData _existingPlayerData;
        /// <summary>
        /// Optional nested message. It is left out when null, and a receiver sees null when it was
        /// not sent, so check for null before using it.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = "existingPlayerData", DataFormat = DataFormat.Default)]
        [DefaultValue(null)]
        public PlayerData existingPlayerData
        {
            get { return _existingPlayerData; }
            set { _existingPlayerData = value; }
        }
        private string _facebookUserCode;
        /// <summary>
        /// Same optional-string pattern as in CFacebookPlayer: it reads empty when unset, and
        /// facebookUserCodeSpecified tells an absent code from an empty one.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = "facebookUserCode",  DataFormat = DataFormat.Default)]
        public string facebookUserCode
        {
            get { return _facebookUserCode ?? string.Empty; }
            set { _facebookUserCode = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool facebookUserCodeSpecified
        {
            get { return _facebookUserCode != null; }
            set
            {
                if (value == (_facebookUserCode == null))
                {
                    _facebookUserCode = value ? this.facebookUserCode : null;
                }
            }
        }

        private bool ShouldSerializefacebookUserCode() { return facebookUserCodeSpecified; }
        private void ResetfacebookUserCode() { facebookUserCodeSpecified = false; }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// Tag 3 here is a required choice written as a varint, while tag 3 in SFacebookPlayer is a
    /// length-prefixed locale message. The two bodies therefore differ from their third field on.
    /// </summary>
    [Serializable, ProtoContract(Name = "SSelectProfile")]
    public class SSelectProfile : IExtensible
    {
        public SSelectProfile() {}

        private string _userAccessToken;
        [ProtoMember(1, IsRequired = true, Name = "userAccessToken", DataFormat = DataFormat.Default)]
        public string userAccessToken
        {
            get { return _userAccessToken; }
            set { _userAccessToken = value; }
        }
        private string _appId;
        [ProtoMember(2, IsRequired = false, Name = "appId", DataFormat = DataFormat.Default)]
        public string appId
        {
            get { return _appId ?? string.Empty; }
            set { _appId = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        public bool appIdSpecified
        {
            get { return _appId != null; }
            set
            {
                if (value == (_appId == null))
                {
                    _appId = value ? this.appId : null;
                }
            }
        }

        private bool ShouldSerializeappId() { return appIdSpecified; }
        private void ResetappId() { appIdSpecified = false; }
        private AccountChoice _choice;
        [ProtoMember(3, IsRequired = true, Name = "choice",DataFormat = DataFormat.TwosComplement)]
        public AccountChoice choice
        {
            get { return _choice; }
            set { _choice = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
