/*
 * Publishers deliver event data to subscribers through mediator structs. One mediator wraps an
 * ISubscriber that also receives a stored event id, and the other wraps an ISubscriberDataOnly.
 * PublisherMass serves many subscribers keyed by the subscriber object and keeps order when a send
 * triggers further sends or removals. The MultiType classes route by an event-type key to one
 * PublisherMass per type, either fixed at construction or created on first Add. PublisherSingle
 * and PublisherSingleMultiType hold one subscriber that each Add replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Elsarex.Framework
{
	public abstract class Publisher
	{
		protected Publisher()
		{
		}

		/// <summary>
		/// Keeps the eventID given at Add and passes it back with every event, so one subscriber
		/// can tell its subscriptions apart.
		/// </summary>
		protected struct SubscriberMediator<L, E> : ISubscriberMediator<L>
		{
			public SubscriberMediator(ISubscriber<L, E> subscriber, E eventID)
			{
				this.subscriber = subscriber;
				this.eventID = eventID;
			}

			public void Send(L eventData)
			{
				this.subscriber.Event(eventData, eventID);
			}

			ISubscriber<L, E> subscriber;
			E eventID;
		}

		protected struct SubscriberMediatorDataOnly<L> : ISubscriberMediator<L>
		{
			public SubscriberMediatorDataOnly(ISubscriberDataOnly<L> subscriber)
			{
				this.subscriber = subscriber;
			}

			public void Send(L eventData)
			{
				this.subscriber.Event(eventData);
			}

			ISubscriberDataOnly<L> subscriber;
		}

		/// <summary>
		/// Lets one collection hold both mediator kinds.
		/// </summary>
		protected interface ISubscriberMediator<L>
		{
			void Send(L eventData);
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class PublisherMass<T> : Publisher
	{
		/// <summary>
		/// Keyed by the subscriber object, which is also what Remove takes.
		/// </summary>
		LpDictinary<object, ISubscriberMediator<T>> subscriberCollection;
		bool onSend;
		/// <summary>
		/// Holds subscribers removed during a send. The key list being iterated is a cached
		/// snapshot that still contains them, so this set makes the loop skip them.
		/// </summary>
		HashSet<object> removedSubscriberSet;
		Queue<T> eventQueue;
		
		public PublisherMass()
		{
			this.subscriberCollection = new LpDictinary<object, ISubscriberMediator<T>>();
			this.removedSubscriberSet = new HashSet<object>();
			this.eventQueue = new Queue<T>();
		}
		
		/// <summary>
		/// A subscriber already present keeps its first mediator and eventID, so adding it again
		/// changes nothing.
		/// </summary>
		public void Add<E>(ISubscriber<T, E> subscriber, E eventID)
		{
			if (subscriberCollection.ContainsKey(subscriber) == false)
			{
				subscriberCollection.Add(subscriber, new SubscriberMediator<T, E>(subscriber, eventID));
			}
		}

		public void Add(ISubscriberDataOnly<T> subscriber)
		{
			if (subscriberCollection.ContainsKey(subscriber) == false)
			{
				subscriberCollection.Add(subscriber, new SubscriberMediatorDataOnly<T>(subscriber));
			}
		}
		
		public void Remove(object eventSubscriber)
		{
			subscriberCollection.Remove(eventSubscriber);

			// Needed only mid-send; otherwise the next Keys read rebuilds the list without the
			// entry.
			if (onSend)
			{
				removedSubscriberSet.Add(eventSubscriber);
			}
		}

		/// <summary>
		/// A Send made by a subscriber during delivery is queued, not nested. If handling X sends
		/// Y, every subscriber gets X before any gets Y, and queued events go out in arrival order.
		/// </summary>
		public virtual void Send(T eventData)
		{
			if (onSend)
			{
				eventQueue.Enqueue(eventData);
			}
			else
			{
				onSend = true;

				SendToSubscribers(eventData);
				while (eventQueue.Count > 0)
				{
					SendToSubscribers(eventData = eventQueue.Dequeue());
				}

				onSend = false;
			}
		}
		
		public void Clear()
		{
			this.subscriberCollection.Clear();
		}

		void SendToSubscribers(T eventData)
		{
			bool needRemoveNulls = false;

			// Both lists are rebuilt together from one dictionary state, so index i pairs a key
			// with its mediator. Neither list is rebuilt during this loop, because nested Sends
			// only queue.
			List<object> subscribers = subscriberCollection.Keys;
			List<ISubscriberMediator<T>> mediators = subscriberCollection.Values;
			for (int i = 0, n = subscribers.Count; i < n; i++)
			{
				object subscriber = subscribers[i];
				if (subscriber != null && removedSubscriberSet.Contains(subscriber) == false)
				{
					mediators[i].Send(eventData);
				}
				else
				{
					needRemoveNulls = true;
				}
			}

			// Cleared after each pass: Remove already marked the caches stale, so the next pass
			// reads a rebuilt key list without those subscribers.
			removedSubscriberSet.Clear();
			if (needRemoveNulls)
			{
				// Runs when the pass met a null or removed key, and rebuilds the dictionary
				// without null keys.
				subscriberCollection.RemoveNulls();
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class PublisherMassMultiType<O, T>
	{
		/// <summary>
		/// One PublisherMass per event type, all created in the constructor. A type not listed
		/// there makes Add, Remove and Send throw KeyNotFoundException.
		/// </summary>
		Dictionary<O, PublisherMass<T>> containerDic;
		Queue<EventDataContainer> eventDataQueue;

		struct EventDataContainer
		{
			public O type;
			public T data;
		}
		/// <summary>
		/// Shared across types, so a Send of any type made during delivery is queued and delivered
		/// after the current one, in order.
		/// </summary>
		bool onSend; 

		public PublisherMassMultiType(O[] eventType)
		{
			this.containerDic = new Dictionary<O, PublisherMass<T>>();
			this.eventDataQueue = new Queue<EventDataContainer>();
			for (int i = 0, n = eventType.Length; i < n; i++)
			{
				containerDic.Add(eventType[i], new PublisherMass<T>());
			}
		}

		public void Add<E>(O eventType, ISubscriber<T, E> subscriber, E eventID)
		{
			this.containerDic[eventType].Add(subscriber, eventID);
		}

		public void Add(O eventType, ISubscriberDataOnly<T> subscriber)
		{
			this.containerDic[eventType].Add(subscriber);
		}

		/// <summary>
		/// Subscribes to every type given at construction.
		/// </summary>
		public void Add(ISubscriberDataOnly<T> subscriber)
		{
			foreach (KeyValuePair<O, PublisherMass<T>> pair in this.containerDic)
			{
				pair.Value.Add(subscriber);
			}
		}

		public void Remove(O eventType, object subscriber)
		{
			this.containerDic[eventType].Remove(subscriber);
		}

		public void Send(O eventType, T eventData)
		{
			if (onSend)
			{
				EventDataContainer container = new EventDataContainer();
				container.type = eventType;
				container.data = eventData;
				eventDataQueue.Enqueue(container);
			}
			else
			{
				onSend = true;

				containerDic[eventType].Send(eventData);
				while (eventDataQueue.Count > 0)
				{
					EventDataContainer container = eventDataQueue.Dequeue();
					containerDic[container.type].Send(container.data);
				}

				onSend =  false;
			}
		}

		/// <summary>
		/// Keeps the per-type publishers and drops only their subscribers.
		/// </summary>
		public void Clear()
		{
			foreach (KeyValuePair<O, PublisherMass<T>> pair in this.containerDic)
			{
				pair.Value.Clear();
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class PublisherMassMultiTypeDyna<O, T>
	{
		/// <summary>
		/// A per-type publisher appears on the first Add for its type and is removed only through
		/// RemoveKey.
		/// </summary>
		Dictionary<O, PublisherMass<T>> containerDic = new Dictionary<O, PublisherMass<T>>();
		Queue<EventDataContainer> eventDataQueue = new Queue<EventDataContainer>();

		struct EventDataContainer
		{
			public O type;
			public T data;
		}
		bool onSend; 

		public void Add<E>(O eventType, ISubscriber<T, E> subscriber, E eventID)
		{
			PublisherMass<T> container;
			if (!this.containerDic.TryGetValue(eventType, out container))
			{
				container = new PublisherMass<T>();
				this.containerDic.Add(eventType, container);
			}

			container.Add(subscriber, eventID);
		}

		public void Add(O eventType, ISubscriberDataOnly<T> subscriber)
		{
			PublisherMass<T> container;
			if (!this.containerDic.TryGetValue(eventType, out container))
			{
				container = new PublisherMass<T>();
				this.containerDic.Add(eventType, container);
			}

			container.Add(subscriber);
		}

		public void Remove(O eventType, object subscriber)
		{
			PublisherMass<T> container;
			if (!this.containerDic.TryGetValue(eventType, out container))
			{
				container = new PublisherMass<T>();
			}
			container.Remove(subscriber);
		}

		public void RemoveKey(O eventType)
		{
			// Drops the type's publisher along with its subscribers, so a later Send of that type
			// does nothing until another Add.
			this.containerDic.Remove(eventType);
		}

		/// <summary>
		/// A Send for a type with no publisher is dropped without being queued.
		/// </summary>
		public void Send(O eventType, T eventData)
		{
			if (this.containerDic.ContainsKey(eventType))
			{
				if (onSend)
				{
					EventDataContainer container = new EventDataContainer();
					container.type = eventType;
					container.data = eventData;
					eventDataQueue.Enqueue(container);
				}
				else
				{
					onSend = true;

					containerDic[eventType].Send(eventData);
					while (eventDataQueue.Count > 0)
					{
						EventDataContainer container = eventDataQueue.Dequeue();
						containerDic[container.type].Send(container.data);
					}

					onSend =  false;
				}
			}
		}

		public void Clear()
		{
			foreach (KeyValuePair<O, PublisherMass<T>> pair in this.containerDic)
			{
				pair.Value.Clear();
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class PublisherSingle<T> : Publisher
	{
		/// <summary>
		/// Holds at most one subscriber; each Add replaces the previous one.
		/// </summary>
		ISubscriberMediator<T> subscriber;
		
		public void Add<E>(ISubscriber<T, E> subscriber, E eventID)
		{
			this.subscriber = new SubscriberMediator<T, E>(subscriber, eventID);
		}

		public void Add(ISubscriberDataOnly<T> subscriber)
		{
			this.subscriber = new SubscriberMediatorDataOnly<T>(subscriber);
		}

		public virtual void Send(T eventData)
		{
			// Send with no subscriber does nothing.
			if (this.subscriber != null)
			{
				this.subscriber.Send(eventData);
			}
		}

		public void Remove()
		{
			subscriber = null;
		}

		public void Clear()
		{
			this.subscriber = null;
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class PublisherSingleMultiType<O, T> : Publisher
	{
		/// <summary>
		/// Event types the single subscriber accepts. Each Add merges its types into this set while
		/// replacing the subscriber.
		/// </summary>
		HashSet<O> container = new HashSet<O>();
		ISubscriberMediator<T> subscriber;
		
		public void Add<E>(O eventType, ISubscriber<T, E> subscriber, E eventID)
		{
			this.container.Add(eventType);
			this.subscriber = new SubscriberMediator<T, E>(subscriber, eventID);
		}

		public void Add<E>(O[] eventType, ISubscriber<T, E> subscriber, E eventID)
		{
			for (int i = 0, n = eventType.Length; i < n; i++)
			{
				this.container.Add(eventType[i]);
			}
			this.subscriber = new SubscriberMediator<T, E>(subscriber, eventID);
		}

		/// <summary>
		/// Delivers only types still in the set, all to the same subscriber.
		/// </summary>
		public void Send(O eventType, T eventData)
		{
			if (this.subscriber != null && this.container.Contains(eventType))
			{
				this.subscriber.Send(eventData);
			}
		}

		/// <summary>
		/// Removing the last type clears the subscriber. After an Add with A and B, Remove(A) still
		/// lets B through, and Remove(B) leaves nothing.
		/// </summary>
		public void Remove(O eventType)
		{
			this.container.Remove(eventType);
			if (this.container.Count == 0)
			{
				Clear();
			}
		}

		public void Clear()
		{
			this.container.Clear();
			this.subscriber = null;
		}
	}
}
