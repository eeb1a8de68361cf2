/*
 * Routes incoming protocol messages to static handler methods found by reflection. The static
 * constructor scans every loaded assembly for classes tagged with Handle and records their first
 * static non-public method tagged with HandleMethod, along with which arguments it wants. Handle
 * looks up the handler by the message's exact runtime type and builds the arguments. It invokes
 * the handler, turns its return value into replies, and adds a DeliveryConfirmation when the
 * message needs a response and the handler returned nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace HAPClient
{
	[AttributeUsage(AttributeTargets.Class)]
	internal class HandleAttribute : Attribute
	{
		public HandleAttribute(Type messageType)
		{
			MessageType = messageType;
		}

		public Type MessageType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	internal class HandleMethodAttribute : Attribute
	{
		/// <summary>
		/// The order of the values must match the handler's parameter order, because Handle fills
		/// arguments position by position.
		/// </summary>
		public HandleMethodAttribute(params Parameter[] parameters)
		{
			Parameters = parameters;
		}

		public Parameter[] Parameters { get; private set; }

		public enum Parameter
		{
			Message,
			Client
		}
	}

	internal static class HandlersManager
	{
		private static Dictionary<Type, KeyValuePair<MethodInfo, HandleMethodAttribute.Parameter[]>> handlerMethods;

		/// <summary>
		/// Runs once, on first use of the class. If two classes claim one message type, whichever
		/// is found first keeps it and the other only logs a warning. A tagged class with no tagged
		/// static non-public method registers nothing.
		/// </summary>
		static HandlersManager()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			handlerMethods = new Dictionary<Type, KeyValuePair<MethodInfo, HandleMethodAttribute.Parameter[]>>();

			foreach (var assembly in assemblies)
			{
				foreach (var type in assembly.GetTypes())
				{
					var handlers = type.GetCustomAttributes(typeof(HandleAttribute), true) as HandleAttribute[];

					if (handlers != null && handlers.Length > 0)
					{
						var candidateMethods = type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic);
						foreach (var method in candidateMethods)
						{
							var attribute = method.GetCustomAttributes(typeof(HandleMethodAttribute), false) as HandleMethodAttribute[];

							if (attribute != null && attribute.Length > 0)
							{
								if (handlerMethods.ContainsKey(handlers[0].MessageType))
								{
									Logger.Warning("found many handlers for " + handlers[0].MessageType.FullName + " message-type");
								}
								else
								{
									// After this warning the handler is still registered.
									if (!handlers[0].MessageType.IsSubclassOf(typeof(Protocol.Message)))
									{
										Logger.Warning("found handler for \"" + handlers[0].MessageType.FullName + "\" that is not a message");
									}

									handlerMethods.Add(handlers[0].MessageType, new KeyValuePair<MethodInfo, HandleMethodAttribute.Parameter[]>(method, attribute[0].Parameters));
								}

								// Stops at the first tagged method, so any further tagged methods
								// in the class are ignored.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Lookup uses the exact runtime type, so a handler for a base message class does not
		/// receive subclasses. Exceptions from the handler are caught and logged, and response
		/// keeps whatever was in it before.
		/// </summary>
		public static void Handle(Protocol.Message message, ClientBase client, ref List<Protocol.Message> response)
		{
			if (message == null)
			{
				Logger.Error("incoming message is null");
				return;
			}

			try
			{
				var messageType = message.GetType();
				var info = default(KeyValuePair<MethodInfo, HandleMethodAttribute.Parameter[]>);
				if (!handlerMethods.TryGetValue(messageType, out info))
				{
					Logger.Error("client hasn't handler for " + message.GetType().FullName + " message-type");
					return;
				}

				// A handler tagged with no parameters gets a null argument array, which Invoke
				// accepts for a parameterless method.
				object[] parameters = (info.Value == null || info.Value.Length < 1) ? null : new object[info.Value.Length];
				if (parameters != null)
				{
					for (int i = 0, count = parameters.Length; i < count; i++)
					{
						switch (info.Value[i])
						{
							case HandleMethodAttribute.Parameter.Message: parameters[i] = message; break;
							case HandleMethodAttribute.Parameter.Client: parameters[i] = client; break;
							default: parameters[i] = null; break;
						}
					}
				}

				// Only reached after a successful lookup, so an unknown message type leaves a null
				// response list as null.
				if (response == null)
					response = new List<Protocol.Message>();
				
				var result = info.Key.Invoke(null, parameters);
				// Counted after the invoke but before replies are added, so the check below tells
				// whether this handler produced any reply.
				int lastResponseCount = response.Count;
				if (result != null)
				{
					// Any enumerable result, such as an array of messages, gives one reply per
					// element; any other object gives one reply.
					if (result is System.Collections.IEnumerable)
					{
						foreach (var item in result as System.Collections.IEnumerable)
						{
							AddResponce(message, item, response);
						}
					}
					else
					{
						AddResponce(message, result, response);
					}
				}

				// Example: a Ping with NeedResponse returns a Ping, the count goes from 0 to 1,
				// and no confirmation is added. A void handler leaves the count unchanged, so a
				// DeliveryConfirmation for message.Id is appended.
				if (message.NeedResponse && lastResponseCount >= response.Count)
				{
					var deliveryConfirmation = new Protocol.DeliveryConfirmation(message.Id);
					deliveryConfirmation.RequestId = message.Id;
					response.Add(deliveryConfirmation);
				}
			}
			catch (Exception e)
			{
				Logger.Error("Exception while handle message type = {0} instance = {1} on client = {2} trace: {3}",
					message != null ? message.GetType() : Type.Missing, message, client.GetType().Name, e.ToString());
			}
		}

		private static void AddResponce(Protocol.Message request, object response, List<Protocol.Message> responseList)
		{
			// Links each reply to its request by copying the request's Id into RequestId; anything
			// that isn't a Message is logged and dropped.
			if (response is Protocol.Message)
			{
				(response as Protocol.Message).RequestId = request.Id;
				responseList.Add(response as Protocol.Message);
			}
			else
			{
				Logger.Error("client response for " + request.GetType().FullName + " is " + (response == null ? "null" : response.GetType().FullName));
			}
		}
	}
}
