/*
 * Rebuilds every settings object in the Base namespace from a set of JSON assets while keeping the
 * player's progress. ReadDB saves progress as a string, has Parser rebuild all records, then
 * deserializes progress again. Parser maps each top-level JSON key to a Base class and clears
 * every multiton registry. It then builds objects through reflection, filling private fields by
 * name. Class-typed fields and array slots given as numeric ids are only recorded while parsing;
 * after the last asset they are set to the object registered under that id, so a record can refer
 * to one defined later or in another asset. Each top-level entry gets its own InternalParser,
 * which runs IInitializaion.Initialize on the objects it built once that entry's whole graph
 * exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Base;
using Local;
using Match3;
using MiniJSON;

namespace Base
{
    public static class Loader
    {
        /// <summary>
        /// Progress is captured before parsing and rebuilt afterwards, so the restored
        /// PlayerProgress is created after the new settings exist. If there is no instance, or
        /// serialization yields an empty string, nothing is restored.
        /// </summary>
        public static void ReadDB(string[] assets)
        {
            string localPlayerProgressString = null;
            if (PlayerProgress.Instance != null)
            {
                localPlayerProgressString = Manager.Serialize(PlayerProgress.Instance);
            }

            Parser.Parse(assets);

            if (!string.IsNullOrEmpty(localPlayerProgressString))
            {
                // Instance is cleared first and set again only inside the deserialize callback, so
                // it stays null until that callback runs.
                PlayerProgress.Instance = null;
                Manager.Deserialize<PlayerProgress>(localPlayerProgressString, player => { PlayerProgress.Instance = player; });
            }
        }

        /// <summary>
        /// All of its state is static and exists only during one Parse call, so Parse calls must
        /// not overlap.
        /// </summary>
        private class Parser
        {
            static Parser()
            {}

            /// <summary>
            /// Maps a simple class name to its class, for every class in the Base namespace.
            /// </summary>
            private static Dictionary<string, Type> allClasses;
            /// <summary>
            /// Maps each id to its object across all assets of one Parse call, so ids must be
            /// unique over the whole set.
            /// </summary>
            private static Dictionary<int, object> instances;
            /// <summary>
            /// Caches, for each abstract type, the map from a "type" string to its concrete
            /// subclass.
            /// </summary>
            private static Dictionary<Type, Dictionary<string, Type>> abstractInherits;
            /// <summary>
            /// Pending references: object, then field, then the id of the object to put in that
            /// field.
            /// </summary>
            private static Dictionary<object, Dictionary<FieldInfo, int>> references;
            /// <summary>
            /// Pending array references: array, then index, then the id of the object to put at
            /// that index.
            /// </summary>
            private static Dictionary<Array, Dictionary<int, int>> arrayReferences;

            public static object[] Parse(string[] json)
            {
                // A null asset array returns null without clearing anything; ReadDB ignores the
                // result either way.
                if (json == null)
                {
                    return null;
                }

                allClasses = Parser.GetClasses("Base");
                instances = new Dictionary<int, object>();
                abstractInherits = new Dictionary<Type, Dictionary<string, Type>>();
                references = new Dictionary<object, Dictionary<FieldInfo, int>>();
                arrayReferences = new Dictionary<Array, Dictionary<int, int>>();

                // Clearing before any asset is parsed means only records from this asset set
                // remain registered.
                ClearMultitons(allClasses);

                var result = new List<object>();
                foreach (var asset in json)
                {
                    // A null or empty asset string is skipped, because the single-asset Parse
                    // returns null for it.
                    var parsed = Parser.Parse(asset);
                    if (parsed != null)
                    {
                        result.AddRange(parsed);
                    }
                }
                // Runs only after every asset, which is what lets an id point forward or into
                // another asset.
                SetReferences();

                // Dropping the tables releases the parsed objects once parsing ends.
                allClasses = null;
                instances = null;
                abstractInherits = null;
                references = null;
                arrayReferences = null;

                return result.ToArray();
            }
    
            /// <summary>
            /// For each concrete class that implements IMultitonBehaviour, looks up a public static
            /// Clear. FlattenHierarchy lets it find a Clear inherited from a generic base, and the
            /// method is invoked with no arguments.
            /// </summary>
            private static void ClearMultitons(Dictionary<string, Type> allClasses)
            {
                var behaviourType = typeof(IMultitonBehaviour);
                foreach (var kvp in allClasses)
                {
                    if (!kvp.Value.IsAbstract && behaviourType.IsAssignableFrom(kvp.Value))
                    {
                        var clearMethod = kvp.Value.GetMethod("Clear", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        clearMethod.Invoke(null, null);
                    }
                }
            }

            private static void SetReferences()
            {
                foreach (var refer in references)
                {
                    foreach (var kvp in refer.Value)
                    {
                        // The indexer throws KeyNotFoundException if no parsed object has the
                        // recorded id.
                        kvp.Key.SetValue(refer.Key, instances[kvp.Value]);
                    }
                }

                foreach (var refer in arrayReferences)
                {
                    foreach (var kvp in refer.Value)
                    {
                        // Array.SetValue takes the value first and the index second.
                        refer.Key.SetValue(instances[kvp.Value], kvp.Key);
                    }
                }
            }

            /// <summary>
            /// The asset must be a JSON object whose keys name Base classes. Each value becomes one
            /// object, or an object array when it is a list, and is added to the result. Keys that
            /// match no class are logged and skipped.
            /// </summary>
            private static object[] Parse(string json)
            {
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }
                var list = new List<object>();
                var dic = Json.Deserialize(json) as Dictionary<string, object>;
                if (dic == null)
                {
                    Match3.Debug.LogError("json type = " + json.GetType() + " " + json);
                }

                foreach (var kvp in dic)
                {
                    Type type;
                    // The exact name is tried first, then the name with "Settings" appended. So
                    // "PvE" matches PvE, and "Hero" matches HeroSettings.
                    if (allClasses.TryGetValue(kvp.Key, out type) ||
                        allClasses.TryGetValue(kvp.Key + "Settings", out type))
                    {
                        // A new parser per key gives each top-level entry its own initializer list
                        // and type stack.
                        var parser = new InternalParser();
                        list.Add(parser.GetObjectWithInitialization(kvp.Value, type));
                    }
                    else
                    {
                        Match3.Debug.LogWarning("Неизвестный тип: " + kvp.Key);
                    }
                }

                return list.ToArray();
            }

            /// <summary>
            /// Only simple names are used as keys and the namespace must match exactly; each class
            /// is added under its own name.
            /// </summary>
            private static Dictionary<string, Type> GetClasses(string nameSpace)
            {
                var asm = Assembly.GetExecutingAssembly();
                var result = new Dictionary<string, Type>();
                foreach (var type in asm.GetTypes())
                    if (type.Namespace == nameSpace && type.IsClass)
                        result.Add(type.Name, type);
                return result;
            }

            /// <summary>
            /// debugTypesStack records the chain of types being parsed, so errors can show where in
            /// the data they happened.
            /// </summary>
            private class InternalParser
            {
                private Stack<Type> debugTypesStack = new Stack<Type>();
                private const string TYPE_FIELD = "type";

                private List<IInitializaion> initializators;

                /// <summary>
                /// An exception raised while building the object graph has already been logged and
                /// marked "Checked" by GetObject, so the type trace here is written only for
                /// exceptions from elsewhere, such as Initialize. Either way the exception is
                /// logged and rethrown. The trace is written before finally pops the type.
                /// </summary>
                public object GetObjectWithInitialization(object json, Type type)
                {
                    try
                    {
                        debugTypesStack.Push(type);
                        return GetObjectWithInitializationInternal(json, type);
                    }
                    catch(Exception e)
                    {
                        // инициируем исключение только для head объекта, чтобы исключить дублирование стек-трейсов, но получить всю информацию об объекте, где произошла ошибка.
                        if(e.Source != "Checked")
                        {
                            WriteTypesStackTrace();
                            e.Source = "Checked";
                        }
                        Match3.Debug.LogError(string.Format(e.ToString()));
                        throw;
                    }
                    finally
                    {
                        debugTypesStack.Pop();
                    }
                }

                /// <summary>
                /// A Stack enumerates from the top, so the innermost type is listed first.
                /// </summary>
                void WriteTypesStackTrace()
                {
                    var result = string.Empty;
                    foreach (var type in debugTypesStack)
                    {
                        result += "\tat ";
                        result += type;
                        result += "\r\n";
                    }
                    Match3.Debug.LogError("Exception happened while parsing" + "\r\n" + result);
                }

                /// <summary>
                /// Initializers are collected during the whole GetObject walk and called in the
                /// order they were added. Each object is added after its own fields, so nested
                /// objects initialize before the objects that contain them. SetReferences has not
                /// run yet, so fields given as ids are still unset during Initialize.
                /// </summary>
                public object GetObjectWithInitializationInternal(object json, Type type)
                {
                    initializators = new List<IInitializaion>();
                    var result = GetObject(json, type);
                    foreach(var initializator in initializators)
                    {
                        initializator.Initialize();
                    }
                    initializators = null;
                    return result;
                }

                /// <summary>
                /// Pushes the target type for error traces. The innermost frame that sees an
                /// exception logs it once and marks it, so outer frames only rethrow.
                /// </summary>
                private object GetObject(object json, Type type)
                {
                    try
                    {
                        debugTypesStack.Push(type);
                        return GetObjectInternal(json, type);
                    }
                    catch (Exception e)
                    {
                        // инициируем исключение только для head объекта, чтобы исключить дублирование стек-трейсов, но получить всю информацию об объекте, где произошла ошибка.
                        if (e.Source != "Checked")
                        {
                            Match3.Debug.LogError("Exception happened while parsing" + "\r\n" + e.ToString());
                            e.Source = "Checked";
                        }
                        throw;
                    }
                    finally
                    {
                        debugTypesStack.Pop();
                    }
                }

                /// <summary>
                /// The order of checks matters: numbers and enums come before reference types, and
                /// arrays come before plain lists. Fields declared as object are matched by the
                /// runtime type of the JSON value.
                /// </summary>
                private object GetObjectInternal(object json, Type type)
                {
                    if (json == null)
                    {
                        return null;
                    }

                    // Integers, and longs held in object fields, are read through Int64 and narrowed;
                    // a value beyond the int range makes Convert throw an overflow error.
                    if (CheckType(type, typeof (int), json) || (type != typeof (long) && CheckType(type, typeof (long), json)))
                    {
                        return ParseInt(json);
                    }
                    else if (type.IsEnum)
                    {
                        // A string is lowercased and matched to an enum name without regard to
                        // case. An empty string only logs a warning and returns a boxed int 0, not
                        // an enum value.
                        if (json is string)
                        {
                            string str = (json as string).ToLower();
                            if(string.IsNullOrEmpty(str))
                            {
                                Match3.Debug.LogWarning(string.Format("Invalid value for {0}.value == null_or_empty", type));
                                return 0;
                            }

                            // For example, "red" becomes "berserk" and "any" becomes "all" before
                            // parsing.
                            if (type == typeof(Match3.Mechanics.Common.HeroClass))
                            {
                                //HACK for old bases
                                str = str.Replace("any", "all").Replace("red", "berserk").Replace("yellow", "warrior").Replace("green", "ranger").Replace("blue", "wizard").Replace("violet", "thief");
                            }

                            try
                            {
                                return Enum.Parse(type, str, true);
                            }
                            catch (ArgumentException)
                            {
                                Match3.Debug.LogWarning(string.Format("Invalid enum value = {0}, type = {1}", str, type));
                                throw;
                            }
                        }
                        // Non-string values are parsed as integers, so JSON 2 yields a boxed int
                        // 2.
                        return GetObject(json, typeof(int));
                    }
                    else if (CheckType(type, typeof (float), json))
                    {
                        return ParseFloat(json);
                    }
                    else if (type == typeof (long))
                    {
                        return ParseInt64(json);
                    }
                    else if (CheckType(type, typeof (double), json))
                    {
                        return ParseDouble(json);
                    }
                    else if (CheckType(type, typeof (string), json))
                    {
                        return ParseString(json);
                    }
                    else if (CheckType(type, typeof (bool), json))
                    {
                        return ParseBool(json);
                    }
                    else if (type.IsArray)
                    {
                        return CreateArray(ParseArray(json), type);
                    }
                    else if (json is IList)
                    {
                        var result = new List<object>();
                        var sourceList = json as IList;
                        for (int i = 0, count = sourceList.Count; i < count; i++)
                        {
                            result.Add(CreateObject(sourceList[i], type));
                        }
                        return result.ToArray();
                    }
                    else
                    {
                        return CreateObject(json, type);
                    }
                }

                /// <summary>
                /// True when the declared type is the reference type itself, or when the declared
                /// type is object and the JSON value's runtime type equals the reference. For
                /// example, in an object field, MiniJSON's long for 3 matches long, and "x" matches
                /// string.
                /// </summary>
                private bool CheckType(Type type, Type reference, object json)
                {
                    return type == reference || typeof(object).Equals(type) && json.GetType().Equals(reference);
                }

                private object GetHashset(object json, Type type, Type elemenType)
                {
                    var instance = Activator.CreateInstance(type);
                    var array = CreateArrayByElementType(this.ParseArray(json), elemenType);
                    MethodInfo mi = type.GetMethod("Add", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    foreach (var item in array)
                    {
                        mi.Invoke(instance, new object[] {item});
                    }
                    return instance;
                }

                /// <summary>
                /// A dictionary is turned into a new instance. Other values are accepted only as
                /// integer ids, or as values whose runtime type equals or derives from the target
                /// type. Anything else throws ArgumentException.
                /// </summary>
                private object CreateObject(object json, Type type)
                {
                    var dic = json as Dictionary<string, object>;

                    if (dic == null)
                    {
                        if (json == null)
                        {
                            return null;
                        }

                        // An integer for a class-typed target comes back as an int, and the caller
                        // records it as a pending reference. For example, "damageFormula1": 7
                        // later resolves to the record whose id is 7.
                        if (json is int || json is long)
                        {
                            if (!type.Equals(typeof (object)))
                            {
                                return GetObject(json, typeof (int));
                            }
                        }

                        if (json.GetType().Equals(type) || json.GetType().IsSubclassOf(type))
                        {
                            return GetObject(json, json.GetType());
                        }

                        Match3.Debug.LogErrorF("json type = {0} but type = {1}", json.GetType().Name, type.Name);

                        throw new ArgumentException("Неверный формат файла конфигов Base");
                    }

                    // The concrete class is picked by the dictionary's "type" string, and the
                    // lookup map is cached for each abstract type. A dictionary without "type"
                    // throws before the try, because of the cast of the missing key's indexer.
                    if (type.IsAbstract)
                    {
                        if (!abstractInherits.ContainsKey(type))
                        {
                            abstractInherits.Add(type, ClassByTypeAttribute.GetEffectInherits(type));
                        }

                        // child type/subclasses with name == dic.TYPE
                        var types = abstractInherits[type];
                        var className = (string) dic[TYPE_FIELD];
                        try
                        {
                            type = types[className];
                        }
                        catch (Exception)
                        {
                            Match3.Debug.LogError(string.Format("Нет такого типа: {0}", className));
                            foreach (var kvp in types)
                            {
                                Match3.Debug.LogError(string.Format("Types contains: {0} - {1}", kvp.Key, kvp.Value));
                            }
                            throw;
                        }
                    }

                    // Non-public constructors are allowed, and field initializers run here, so
                    // they supply the values for missing keys.
                    var instance = Activator.CreateInstance(type, true);
                    // Walks from the concrete class up through its base classes, so private fields
                    // declared in a base, such as Info's id, are filled too.
                    for (Type t = instance.GetType(); t != null && t!= typeof(object); t = t.BaseType)
                    {
                        var fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        foreach (var fieldInfo in fields)
                        {
                            var attrs = fieldInfo.GetCustomAttributes(true);
                            bool ignore = false;
                            string customName = null;
                            // An ignore attribute skips the field, and a field-name attribute
                            // replaces the key used to look it up.
                            foreach (var attr in attrs)
                            {
                                if (attr is Local.IgnoreAttribute)
                                {
                                    ignore = true;
                                    break;
                                }

                                if (attr is Local.FieldNameAttribute)
                                {
                                    customName = (attr as Local.FieldNameAttribute).FieldName;
                                }
                            }

                            if (ignore)
                            {
                                continue;
                            }

                            var name = customName;
                            if (string.IsNullOrEmpty(name))
                            {
                                name = fieldInfo.Name;
                            }

                            if (dic == null)
                            {
                                Match3.Debug.LogWarning("Dic == null, type == " + type);
                            }

                            if (dic.ContainsKey(name))
                            {
                                var value = GetObject(dic[name], fieldInfo.FieldType);

                                // A class-typed field that receives an int, other than a field
                                // declared as object, is deferred for SetReferences instead of
                                // being set now.
                                if (fieldInfo.FieldType.IsClass && value is int && !typeof (object).Equals(fieldInfo.FieldType))
                                {
                                    if (!references.ContainsKey(instance))
                                    {
                                        references.Add(instance, new Dictionary<FieldInfo, int>());
                                    }

                                    references[instance].Add(fieldInfo, (int)value);
                                }
                                else
                                {
                                    fieldInfo.SetValue(instance, value);
                                }
                            }
                            else
                            {
                                // The missing-key warning is suppressed when the type's full name
                                // contains "mechanics" or "effect", in any case; the field keeps
                                // its initializer value.
                                var tn = type.ToString().ToLower();

                                if (!tn.Contains("mechanics") && !tn.Contains("effect"))
                                {
                                    var s = instance.GetType().Name + " не указанный ключ: " + fieldInfo.Name;
                                    Match3.Debug.LogWarning("!!! " + s);
                                }
                            }
                        }
                    }

                    // The instance is added after its fields are parsed, which gives the
                    // children-first initialization order.
                    if (instance is IInitializaion)
                    {
                        initializators.Add(instance as IInitializaion);
                    }

                    // A dictionary with an "id" registers its object under that id for reference
                    // resolution. A duplicate id logs the object already stored under it, and then
                    // Dictionary.Add throws ArgumentException.
                    if (dic.ContainsKey("id"))
                    {
                        var id = GetObject(dic["id"], typeof (int));
                        if (id != null)
                        {
                            if (instances.ContainsKey((int) id))
                            {
                                Match3.Debug.LogError("incorrect id = " + (int) id + " объект = " + instances[(int) id].GetType());
                            }

                            instances.Add((int) id, instance);
                        }
                    }

                    return instance;
                }

                /// <summary>
                /// When the type is not an array, the element type is null and Array.CreateInstance
                /// throws; GetObjectInternal calls this only for array types.
                /// </summary>
                private Array CreateArray(IList array, Type type)
                {
                    Type elementType;
                    if (type.IsArray)
                    {
                        elementType = type.GetElementType();
                    }
                    else
                    {
                        elementType = null;
                    }

                    return CreateArrayByElementType(array, elementType);
                }

                private Array CreateArrayByElementType(IList array, Type elementType)
                {
                    // Class-typed elements given as ints are deferred for each slot. For example,
                    // heroes: [3, 5] first yields two nulls, which are filled with the objects
                    // whose ids are 3 and 5 after every asset is parsed.
                    var result = Array.CreateInstance(elementType, array.Count);
                    for (int i = 0; i < result.Length; i++)
                    {
                        var value = GetObject(array[i], elementType);
                        if (elementType.IsClass && value is int && !typeof (object).Equals(elementType))
                        {
                            if (!arrayReferences.ContainsKey(result))
                            {
                                arrayReferences.Add(result, new Dictionary<int, int>());
                            }

                            arrayReferences[result].Add(i, (int) value);
                        }
                        else
                        {
                            result.SetValue(value, i);
                        }
                    }
                    return result;
                }

                private int ParseInt(object json)
                {
                    return Convert.ToInt32(ParseInt64(json));
                }

                private float ParseFloat(object json)
                {
                    // Floats are read as double and then narrowed to float.
                    return Convert.ToSingle(ParseDouble(json));
                }

                private long ParseInt64(object json)
                {
                    return Convert.ToInt64(json);
                }

                private double ParseDouble(object json)
                {
                    return Convert.ToDouble(json);
                }

                /// <summary>
                /// These are direct casts, so a JSON value of the wrong kind throws
                /// InvalidCastException.
                /// </summary>
                private string ParseString(object json)
                {
                    return (string) json;
                }

                private bool ParseBool(object json)
                {
                    return (bool) json;
                }

                private IList ParseArray(object json)
                {
                    return (IList) json;
                }
            }
        }
    }
}
