/*
 * Builds settings objects from JSON text by reflection: each top-level key names a class in the
 * Game.Settings namespace, and its value becomes an instance whose fields are filled by name. An
 * integer given where a class is expected is taken as an id and stored as a pending reference.
 * Pending references are resolved only after all input is parsed, against every object that
 * carried an "id" key. ReadDB starts from empty state and calls Clear on multiton classes first.
 * ReadAdditive keeps objects and pending references from earlier loads so new JSON can point at
 * them. Warnings and errors are counted per distinct message and printed once at the end of each
 * load.
 */
using Game.Common;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Game.Settings
{
    public static class Loader
    {
		/// <summary>
		/// Only classes declared in this namespace can be named by top-level JSON keys.
		/// </summary>
		public const string BASE_NAMESPACE = "Game.Settings";
		/// <summary>
		/// A top-level key may omit this suffix, so key Portal finds PortalSettings.
		/// </summary>
		public const string BASE_CLASS_POSTFIX = "Settings";
		public const string HASHSET_ADD_METHOD = "Add";
		public const string FIELD_ID_NAME = "id";
		/// <summary>
		/// Covers public and private instance members; CreateObject adds DeclaredOnly so each level
		/// of a class hierarchy is read separately.
		/// </summary>
		public const BindingFlags SEARCH_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

		/// <summary>
		/// Replaces all loaded settings with the contents of the given JSON texts; the parsed
		/// objects are not returned to the caller.
		/// </summary>
		public static void ReadDB(string[] assets)
		{
            Parser.Parse(assets);
		}

        /// <summary>
        /// Parses one more JSON text on top of what is already loaded and returns the object[] from
        /// Parse(string), or null for null or empty text.
        /// </summary>
        public static object ReadAdditive(string json)
        {
            return Parser.ParseAdditive(json);
        }

        /// <summary>
        /// Shared static state ties the steps together: instances maps concrete type to id to
        /// object, references and arrayReferences hold ids waiting to be resolved, and warnings and
        /// errors count messages for the current load.
        /// </summary>
        private class Parser
		{
			static Dictionary<System.Type, Dictionary<int, object>> instances;
			static Dictionary<System.Type, Dictionary<string, System.Type>> abstractInherits;
			/// <summary>
			/// For each object, the fields whose JSON held an id instead of an object, with that
			/// id.
			/// </summary>
			static Dictionary<object, Dictionary<FieldInfo, int>> references;
			static Dictionary<string, int> warnings;
			static Dictionary<string, int> errors;
			/// <summary>
			/// Keyed by array element type, then array, then slot index to id; those slots stay
			/// null until SetReferences fills them.
			/// </summary>
			static Dictionary<System.Type, Dictionary<Array, Dictionary<int, int>>> arrayReferences;
            /// <summary>
            /// Maps a simple class name to its type; it is rebuilt by each full load and reused by
            /// additive loads.
            /// </summary>
            static Dictionary<string, System.Type> allClasses = null;

            public static object ParseAdditive(string json)
            {
                if (json == null)
                {
                    return null;
                }
                // Null-coalescing keeps data from an earlier load, so ids registered before remain
                // resolvable here; only the log counters restart.
                allClasses = allClasses ?? GetClasses(BASE_NAMESPACE);
                instances = instances ?? new Dictionary<Type, Dictionary<int, object>>();
                abstractInherits = abstractInherits ?? new Dictionary<Type, Dictionary<string, Type>>();
                references = references ?? new Dictionary<object, Dictionary<FieldInfo, int>>();
                arrayReferences = arrayReferences ?? new Dictionary<Type, Dictionary<Array, Dictionary<int, int>>>();
                warnings = new Dictionary<string, int>();
                errors = new Dictionary<string, int>();
                var result = Parse(json);
                // Pending references from earlier loads are still in the dictionaries, so they are
                // resolved again together with the new ones.
                SetReferences();
                PrintLogs();
                return result;
            }

            public static object[] Parse(string[] json)
			{
				if (json == null)
				{
					return null;
				}

                // A full load discards all earlier objects, ids and pending references before
                // anything is parsed.
                allClasses = GetClasses(BASE_NAMESPACE);
				instances = new Dictionary<Type, Dictionary<int, object>>();
				abstractInherits = new Dictionary<Type, Dictionary<string, Type>>();
				references = new Dictionary<object, Dictionary<FieldInfo, int>>();
				arrayReferences = new Dictionary<Type, Dictionary<Array, Dictionary<int, int>>>();
				warnings = new Dictionary<string, int>();
				errors = new Dictionary<string, int>();

				// Clear runs before any file is parsed, so it acts on the state left by the
				// previous load.
				ClearMultitons(allClasses);
				var result = new List<object>();
				foreach(var file in json)
				{
					// Null or empty entries give null and are skipped; an exception while parsing
					// any file propagates and ends the whole load before references are resolved.
					var parsed = Parse(file);
					if (parsed != null)
					{
						result.AddRange(parsed);
					}
				}

				// Resolution waits until every file is parsed, so a field may refer to an object
				// defined later or in another file.
				SetReferences();
				PrintLogs();
				return result.ToArray();
			}

			/// <summary>
			/// Writes at most one warning log and one error log per load, each listing distinct
			/// messages. A message seen 3 times appears once as "(x3 times) text", and each line of
			/// a multi-line message gets its own tab-indented line.
			/// </summary>
			static void PrintLogs()
			{
				if (warnings.Count > 0)
				{
					var message = new StringBuilder();
					message.Append("Parsing warnings:");
					foreach (var pair in warnings)
					{
						message.Append("\n\t");
						if (pair.Value > 1)
						{
							message.Append("(x");
							message.Append(pair.Value);
							message.Append(" times) ");
						}

						var keys = pair.Key.Split('\n');
						for (int i = 0, count = keys.Length; i < count; i++)
						{
							if (i > 0)
							{
								message.Append("\n\t");
							}

							message.Append(keys[i]);
						}
					}

					Debug.LogWarning(message.ToString());
				}

				if (errors.Count > 0)
				{
					var message = new StringBuilder();
					message.Append("Parsing errors:");
					foreach (var pair in errors)
					{
						message.Append("\n\t");
						if (pair.Value > 1)
						{
							message.Append("(x");
							message.Append(pair.Value);
							message.Append(" times) ");
						}

						var keys = pair.Key.Split('\n');
						for (int i = 0, count = keys.Length; i < count; i++)
						{
							if (i > 0)
							{
								message.Append("\n\t");
							}

							message.Append(keys[i]);
						}
					}

					Debug.LogError(message.ToString());
				}
			}

			/// <summary>
			/// Each concrete IMultitonBehaviour class here needs a public static Clear, inherited
			/// ones included through FlattenHierarchy; if none is found, GetMethod returns null and
			/// the Invoke call throws NullReferenceException.
			/// </summary>
			static void ClearMultitons(Dictionary<string, System.Type> allClasses)
			{
				var multitonType = typeof(IMultitonBehaviour);
				foreach (var pair in allClasses)
				{
					if (!pair.Value.IsAbstract && multitonType.IsAssignableFrom(pair.Value))
					{
						var method = pair.Value.GetMethod("Clear", (BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy));
						method.Invoke(null, null);
					}
				}
			}

			/// <summary>
			/// Writes resolved objects into deferred fields first, then into deferred array slots.
			/// An id with no registered object throws KeyNotFoundException; for fields the id is
			/// added to the message.
			/// </summary>
			static void SetReferences()
			{
				foreach (var referencePair in references)
				{
					foreach (var field in referencePair.Value)
					{
						try
						{
							field.Key.SetValue(referencePair.Key, GetInstance(field.Key.FieldType, field.Value));
						}
						catch(KeyNotFoundException e)
						{
							throw new KeyNotFoundException("Key == " + field.Value, e);
						}
					}
				}

				foreach (var referencePair in arrayReferences)
				{
					foreach (var array in referencePair.Value)
					{
                        foreach (var index in array.Value)
						{
							array.Key.SetValue(GetInstance(referencePair.Key, index.Value), index.Key);
						}
					}
				}
			}

			// Instances are kept by their concrete type; a reference may be declared with a base type of it.
			static object GetInstance(System.Type type, int id)
			{
				// Scans every concrete type; if two types assignable to the requested one both
				// hold the id, the first in enumeration order wins.
				foreach (var pair in instances)
				{
					if (type.IsAssignableFrom(pair.Key) && pair.Value.ContainsKey(id))
					{
						return pair.Value[id];
					}
				}
				throw new KeyNotFoundException();
			}

			/// <summary>
			/// Counts repeats of identical text instead of storing duplicates; PrintLogs shows the
			/// count as a multiplier.
			/// </summary>
			static void LogError(string message)
			{
				if (errors.ContainsKey(message))
				{
					++errors[message];
				}
				else
				{
					errors.Add(message, 1);
				}
			}

			static void LogWarning(string message)
			{
				if (warnings.ContainsKey(message))
				{
					++warnings[message];
				}
				else
				{
					warnings.Add(message, 1);
				}
			}

			/// <summary>
			/// The top level must be a JSON object; any other JSON is logged as an error and gives
			/// an empty array.
			/// </summary>
			static object[] Parse(string json)
			{
				if (string.IsNullOrEmpty(json))
				{
					return null;
				}

                var result = new List<object>();
                var dic = Json.Deserialize(json) as Dictionary<string, object>;
				if (dic == null)
				{
					LogError("json type = " + json.GetType() + " " + json);
					return result.ToArray();
                }

                foreach (var pair in dic)
				{
					System.Type type;
					// The exact class name is tried first, then the name plus Settings, so key
					// Portal resolves to PortalSettings unless a class named Portal exists.
					if (allClasses.TryGetValue(pair.Key, out type) || allClasses.TryGetValue(pair.Key + BASE_CLASS_POSTFIX, out type))
					{
						// Each top-level value gets its own InternalParser, so its Initialize
						// calls run as soon as that value is complete.
						var parser = new InternalParser();
						result.Add(parser.GetObjectWithInitialization(pair.Value, type));
					}
					else
					{
						LogWarning("Неизвестный тип: " + pair.Key);
					}
				}
				return result.ToArray();
			}

			/// <summary>
			/// Names must be unique across all loaded assemblies: Dictionary.Add throws
			/// ArgumentException on a second class with the same simple name in the namespace.
			/// </summary>
			static Dictionary<string, System.Type> GetClasses(string nameSpace)
			{
				var result = new Dictionary<string, System.Type>();

				foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (var type in assembly.GetTypes())
					{
						// Compiler-made closure classes (<>c) share names across classes; they are no settings.
						if (type.Namespace == nameSpace && type.IsClass && !type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
						{
							result.Add(type.Name, type);
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Turns one JSON value into an object graph. debugTypesStack tracks the types being
			/// built for error reports, and initializators gathers IInitialization objects to run
			/// once the graph is complete.
			/// </summary>
			class InternalParser
			{
				private const string TYPE_FIELD = "type";

				private Stack<System.Type> debugTypesStack = new Stack<Type>();
				private List<IInitialization> initializators;

				/// <summary>
				/// Source is set to "Checked" as a marker so outer handlers know the exception was
				/// already reported. Failures from GetObject arrive already marked, so the type
				/// list is written here only for failures raised outside it, such as in Initialize.
				/// </summary>
				public object GetObjectWithInitialization(object json, System.Type type)
				{
					try
					{
						debugTypesStack.Push(type);
						return GetObjectWithInitializationInternal(json, type);
					}
					catch (Exception ex)
					{
						if (ex.Source != "Checked")
						{
							WriteTypesStackTrace();
							ex.Source = "Checked";
						}
						LogError(ex.ToString());
						throw;
					}
					finally
					{
						debugTypesStack.Pop();
					}
				}

				/// <summary>
				/// Enumerates the stack from the innermost type outwards, one "at" line per type.
				/// </summary>
				private void WriteTypesStackTrace()
				{
					string stackTrace = string.Empty;
					foreach(var type in debugTypesStack)
					{
						stackTrace += "\tat ";
						stackTrace += type.ToString();
						stackTrace += "\r\n";
					}

					LogError("Exception happened while parsing\r\n" + stackTrace);
				}

				/// <summary>
				/// Initialize runs only after the whole value is built, with children before the
				/// objects that contain them. It runs before SetReferences, so fields given as ids
				/// are still unset at that point.
				/// </summary>
				public object GetObjectWithInitializationInternal(object json, System.Type type)
				{
					initializators = new List<IInitialization>();
					var result = GetObject(json, type);
					foreach (var iter in initializators)
					{
						iter.Initialize();
					}
					initializators = null;
					return result;
				}

				private object GetObject(object json, System.Type type)
				{
					try
					{
                        debugTypesStack.Push(type);
						return GetObjectInternal(json, type);
					}
					catch(Exception e)
					{
						if (e.Source != "Checked")
						{
							LogError("Exception happened while parsing\r\n" + e.ToString());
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
				/// Picks a conversion by declared type in a fixed order: int, enum, float, long,
				/// double, string, bool, array, list of objects, single object. For a declared
				/// object type the JSON value's own type decides, so an object field with JSON
				/// "abc" gets a string.
				/// </summary>
				private object GetObjectInternal(object json, System.Type type)
				{
					//parse null
					if (json == null)
					{
						return null;
					}

					//parse tpe
					//int
					if (CheckType(type, typeof(int), json) || (CheckType(type, typeof(long), json) && type != typeof(long)))
					{
						return ParseInt(json);
					}
					else if (type.IsEnum)
					{
						if (json is string)
						{
							var enumStringValue = (json as string).ToLower();
							if (string.IsNullOrEmpty(enumStringValue))
							{
								// Empty text gives int 0 with a warning instead of a parsed enum
								// value.
								LogWarning("Invalid value for " + type + ".value == null_or_empty");
								return 0;
							}
							else if (type == typeof(Match3.Common.HeroClass))
							{
								enumStringValue = enumStringValue
									.Replace("any", "all")
									.Replace("red", "berserk")
									.Replace("yellow", "warrior")
									.Replace("green", "ranger")
									.Replace("blue", "wizard")
									.Replace("violet", "thief");
							}

							try
							{
								return Enum.Parse(type, enumStringValue, true);
							}
							catch(ArgumentException)
							{
								LogWarning(string.Format("Invalid enum value = {0}, type = {1}", enumStringValue, type));
								// An unknown name is logged and rethrown, which aborts the load.
								throw;
							}
						}
						else
						{
							// Non-string values are read as numbers.
							return GetObject(json, typeof(int));
						}

					}
					else if (CheckType(type, typeof(float), json))
					{
						return ParseFloat(json);
					}
					else if (type == typeof(long))
					{
						return ParseInt64(json);
					}
					else if (CheckType(type, typeof(double), json))
					{
						return ParseDouble(json);
					}
					else if (CheckType(type, typeof(string), json))
					{
						return ParseString(json);
					}
					else if (CheckType(type, typeof(bool), json))
					{
						return ParseBool(json);
					}
					else if (type.IsArray)
					{
						return CreateArray(ParseArray(json), type);
					}
					else if (json is System.Collections.IList)
					{
						//class array
						var result = new List<object>();
						var list = json as System.Collections.IList;
						for (int i = 0, count = list.Count; i < count; i++)
						{
							result.Add(CreateObject(list[i], type));
						}
						return result.ToArray();
					}
					else
					{
						return CreateObject(json, type);
					}
				}

				private bool CheckType(System.Type type, System.Type reference, object json)
				{
					return type == reference || (typeof(object).Equals(type) && json.GetType().Equals(reference));
				}

				private object GetHashset(object json, System.Type type, System.Type elemenType)
				{
					if (json == null)
					{
						return null;
					}

					var result = Activator.CreateInstance(type);
					var elementsArray = CreateArrayByElementType(ParseArray(json), elemenType);
					var addMethod = type.GetMethod(Loader.HASHSET_ADD_METHOD, Loader.SEARCH_FLAGS);
					foreach(var element in elementsArray)
					{
						addMethod.Invoke(result, new object[] { element });
					}
					return result;
				}

				/// <summary>
				/// Builds a class instance from a JSON object, or handles a bare value. An integer
				/// where a class is declared is returned as an int id for later resolution, so JSON
				/// 12 for a Reward field returns 12.
				/// </summary>
				private object CreateObject(object json, System.Type type)
				{
					var dic = json as Dictionary<string, object>;
					if (dic == null)
					{
						if (json == null)
						{
							return null;
						}

						if ((json is int || json is long) && !type.Equals(typeof(object)))
						{
							return GetObject(json, typeof(int));
						}


						// A value whose runtime type already fits is parsed as that runtime type;
						// anything else is logged and throws ArgumentException.
						if (json.GetType().Equals(type) || json.GetType().IsSubclassOf(type))
						{
							return GetObject(json, json.GetType());
						}
						else
						{
							LogError(string.Format("json type = {0} but type = {1}", json.GetType().Name, type.Name));
							throw new ArgumentException("Неверный формат файла конфигов Base");
						}
					}

					// An abstract declared type needs a "type" key whose string selects the
					// concrete class from ClassByTypeAttribute.GetEffectInherits; that map is
					// cached per abstract type in abstractInherits.
					if(type.IsAbstract)
					{
						if(dic == null)
						{
							LogWarning("Dic == null, type == " + type);
						}
						if (!abstractInherits.ContainsKey(type))
						{
							abstractInherits.Add(type, ClassByTypeAttribute.GetEffectInherits(type));
						}
						var effectTypes = abstractInherits[type];
						string effectType = (string)dic[TYPE_FIELD];
						try
						{
							type = effectTypes[effectType];
						}
						catch(Exception)
						{
							// An unknown name logs every known name before the exception is
							// rethrown.
							LogError(string.Format("Нет такого типа: {0}", effectType));
							foreach (var pair in effectTypes)
							{
								LogError(string.Format("Types contains: {0} - {1}", pair.Key, pair.Value));
							}
							throw;
						}
					}

					// Passing nonPublic true permits private parameterless constructors, as
					// PortalItem has; field initializers run, so any field absent from the JSON
					// keeps its default.
					object result = Activator.CreateInstance(type, true);
					// Walks from the concrete class up to, but not including, object, reading each
					// level's own fields so private fields of base classes are filled too.
					for (System.Type currentType = result.GetType(); currentType != null && currentType != typeof(object); currentType = currentType.BaseType)
					{
						var fields = currentType.GetFields(Loader.SEARCH_FLAGS | BindingFlags.DeclaredOnly);
                        //Field fields
                        foreach (var field in fields)
						{
							object[] attributes = field.GetCustomAttributes(true);
							bool skipField = false;
							string fieldName = null;
							// Ignore skips the field entirely; FieldName replaces the JSON key,
							// otherwise the key is the exact field name.
							foreach (var attribute in attributes)
							{
								if (attribute is IgnoreAttribute)
								{
									skipField = true;
									break;
                                }
								if (attribute is FieldNameAttribute)
								{
									fieldName = (attribute as FieldNameAttribute).FieldName;
                                }
							}
							if (skipField)
							{
								continue;
							}
							if (string.IsNullOrEmpty(fieldName))
							{
								fieldName = field.Name;
							}
                            if (dic == null)
							{
								LogWarning("Dic == null, type == " + type);
							}
							if (dic.ContainsKey(fieldName))
							{
                                var value = GetObject(dic[fieldName], field.FieldType);
								// Class-typed fields other than object that received an int are
								// deferred to SetReferences; all other values are written at once.
								if (field.FieldType.IsClass && value is int && !typeof(object).Equals(field.FieldType))
								{
									if (!references.ContainsKey(result))
									{
										references.Add(result, new Dictionary<FieldInfo, int>());
									}
									references[result].Add(field, (int)value);
								}
								else
								{
									field.SetValue(result, value);
								}
                            }
                            else
							{
								// Missing keys are warned about unless the lowercased full type
								// name contains mechanics or effect, so a type such as
								// PanelEffectsFormatSettings never reports them.
								var type_string = type.ToString().ToLower();
                                if (!type_string.Contains("mechanics") && !type_string.Contains("effect"))
                                {
                                    var text =  result.GetType().Name + " не указанный ключ: " + field.Name;
									LogWarning("!!! " + text);
                                }
							}
						}
					}

					// Registered after its fields are parsed, so nested objects enter the list
					// before their container.
					if (result is IInitialization)
					{
						initializators.Add(result as IInitialization);
					}

					// Objects with an id are registered under their concrete type for lookup by
					// SetReferences.
					if(dic.ContainsKey("id"))
					{
						object id = GetObject(dic["id"], typeof(int));
						if (id != null)
						{
							var resultType = result.GetType();
							if (!instances.ContainsKey(resultType))
							{
								instances[resultType] = new Dictionary<int, object>();
							}
							// On a duplicate id the error is logged, the Add below throws and the
							// exception is swallowed, so the first object keeps the id while the
							// duplicate is still returned.
							if (instances[resultType].ContainsKey((int)id))
							{
								LogError("incorrect id = " + (int)id + " объект = " + instances[resultType][(int)id].GetType());
							}

							try
							{
                                instances[resultType].Add((int)id, result);
							}
							catch
							{
							}
						}
					}

					return result;
				}

				private Array CreateArray(System.Collections.IList array, System.Type type)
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

				/// <summary>
				/// Slots whose element type is a class other than object and whose value is an int
				/// are left null and recorded by index. JSON [4, 7] for a Reward[] records slot 0
				/// with id 4 and slot 1 with id 7.
				/// </summary>
				private Array CreateArrayByElementType(System.Collections.IList array, System.Type elementType)
				{
					var result = Array.CreateInstance(elementType, array.Count);
					for (int i = 0; i < result.Length; i++)
					{
						var value = GetObject(array[i], elementType);
						if (elementType.IsClass && value is int && !typeof(object).Equals(elementType))
						{
							if (!arrayReferences.ContainsKey(elementType))
							{
								arrayReferences[elementType] = new Dictionary<Array, Dictionary<int, int>>();
							}
							if (!arrayReferences[elementType].ContainsKey(result))
							{
								arrayReferences[elementType].Add(result, new Dictionary<int, int>());
							}
							arrayReferences[elementType][result].Add(i, (int)value);
						}
						else
						{
							result.SetValue(value, i);
						}
					}

					return result;
				}

				/// <summary>
				/// Goes through Int64, so values beyond int range throw OverflowException;
				/// Convert.ToInt64 rounds fractions to the nearest even, so 2.5 gives 2.
				/// </summary>
				private int ParseInt(object json)
				{
					return Convert.ToInt32(ParseInt64(json));
				}

				private float ParseFloat(object json)
				{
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
				/// Plain casts here and in ParseBool: a JSON value of another type throws
				/// InvalidCastException.
				/// </summary>
				private string ParseString(object json)
				{
					return (string)json;
				}

				private bool ParseBool(object json)
				{
					return (bool)json;
				}

				private System.Collections.IList ParseArray(object json)
				{
					return (System.Collections.IList)json;
				}
			}
		}
	}
}
