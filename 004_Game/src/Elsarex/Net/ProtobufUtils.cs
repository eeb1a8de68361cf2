/*
 * Reads and writes protobuf-net messages through a caller-supplied TypeModel, either framed with a
 * 4-byte big-endian length prefix or as bare bytes, and renders messages or byte arrays as text
 * for logging. MessageToString walks public properties by reflection, recursing into lists and
 * nested objects under a shared static node budget.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Elsarex.Net
{
	public static class ProtobufUtils
	{
		private static int limit;

		/// <summary>
		/// A frame is a 4-byte big-endian length followed by the body; field number 0 writes no
		/// protobuf field header, and the read methods use the same prefix style.
		/// </summary>
		public static void WriteMessageWithLength(Stream output, object msg, TypeModel serializer)
		{
			serializer.SerializeWithLengthPrefix(output, msg, msg.GetType(), PrefixStyle.Fixed32BigEndian, 0);
		}

		public static T ReadMessageWithLength<T>(Stream input, TypeModel serializer) where T : class
		{
			// The as cast yields null when the decoded object is not a T.
			return serializer.DeserializeWithLengthPrefix(input, null, typeof(T), PrefixStyle.Fixed32BigEndian, 0) as T;
		}

		public static object ReadMessageWithLengthWithType(Stream input, Type requireType, TypeModel serializer)
		{
			return serializer.DeserializeWithLengthPrefix(input, null, requireType, PrefixStyle.Fixed32BigEndian, 0);
		}

		/// <summary>
		/// Expects the whole buffer to be one unprefixed message, as SerializeMessage produces, not
		/// the framed form.
		/// </summary>
		public static T ParseMessage<T>(byte[] data, TypeModel serializer) where T : class
		{
			Type type = typeof(T);
			T result;
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				result = (serializer.Deserialize(memoryStream, null, type) as T);
			}
			return result;
		}

		public static byte[] SerializeMessage(object message, TypeModel serializer)
		{
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				serializer.Serialize(memoryStream, message);
				result = memoryStream.ToArray();
			}
			return result;
		}

		public static string ByteArrayToString(byte[] data)
		{
			string text = string.Empty;
			foreach (byte b in data)
			{
				// Each byte becomes two uppercase hex digits plus a space, so {10, 255} gives
				// "0x0A 0xFF "; an empty array gives an empty string.
				text += string.Format("0x{0} ", b.ToString("X2"));
			}
			return text;
		}

		public static string MessageToString(object message)
		{
			// Resets the budget for each top-level call; every nested object or list item uses
			// one, and once it runs out that branch prints only a newline.
			ProtobufUtils.limit = 5000;
			return ProtobufUtils.MessageToStringInternal(message, string.Empty);
		}

		private static string MessageToStringInternal(object message, string parentTab)
		{
			if (ProtobufUtils.limit-- <= 0)
			{
				Match3.Debug.LogWarning("MessageToStringInternal: limit!");
				return "\n";
			}
			string tab = parentTab;
			string result = string.Concat(new object[]
			{
				tab,
				"type: ",
				message.GetType(),
				"\n"
			});
			tab += "    ";
			PropertyInfo[] properties = message.GetType().GetProperties();
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo propertyInfo = properties[i];
				result = result + tab + propertyInfo.Name + " ";
				try
				{
					object value = propertyInfo.GetValue(message, null);
					if (value == null)
					{
						result += "null\n";
					}
					else
					{
						Type type = value.GetType();
						string typeName = " (" + type.ToString() + ") ";
						if (type.IsPrimitive || type.IsEnum || value is string)
						{
							result = result + "= " + value + typeName + "\n";
						}
						else if (type.IsGenericType && value is IList)
						{
							result = string.Concat(new object[]
							{
								result,
								"= List",
								typeName,
								" count:",
								(value as IList).Count,
								" items:\n"
							});
							// Items are printed eight spaces deeper than the parent, one level
							// under the property line.
							foreach (object item in (value as IList))
							{
								result += ProtobufUtils.MessageToStringInternal(item, tab + "    ");
							}
						}
						else if (type.IsArray)
						{
							result = result + "= array " + typeName + "\n";
							// Byte arrays are shown as base64; other arrays show only their type.
							if (value is byte[])
							{
								result = result + tab + "    base64: " + Convert.ToBase64String(value as byte[]) + "\n";
							}
						}
						else if (type.IsClass)
						{
							result += "message ";
							result += ProtobufUtils.MessageToStringInternal(value, tab);
						}
					}
				}
				catch (Exception ex)
				{
					// A failing getter is logged and skipped, leaving that property's name with no
					// value or newline.
					Match3.Debug.LogWarning("MessageToString exception: " + ex.Message);
				}
			}
			return result;
		}
	}
}
