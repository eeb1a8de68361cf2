/*
 * Names and binding flags that reflection code uses to find settings types, their id and
 * effectType fields, and the multiton register, lookup and clear methods. The strings must match
 * member names exactly, because a string lookup does not follow a rename.
 */
using System;
using System.Reflection;

internal static class ReflectionConstants {    
    public const string BASE_NAMESPACE = "Game.Settings";
    public const string LOCAL_NAMESPACE = "Local";
    public const string BASE_CLASS_POSTFIX = "Settings";
    public const string LOCAL_CLASS_POSTFIX = "Progress";
    public const string INFO_TYPE = "Info";
    public const string FIELD_ID_NAME = "id";
    public const string FIELD_EFFECT_TYPE_NAME = "effectType";

    public const string MULTITON_TYPE = "MultitonBehaviour";
    public const string MULTITON_REGISTER_METHOD = "AddSelf";
    public const string MULTITON_GETINSTANCE_METHOD = "GetInstance";
    public const string MULTITON_CLEAR_METHOD = "Clear";
    public const string HASHSET_ADD_METHOD = "Add";
    

    /// <summary>
    /// Matches public and non-public instance members; static members are not found with these
    /// flags.
    /// </summary>
    public const BindingFlags SEARCH_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
}
