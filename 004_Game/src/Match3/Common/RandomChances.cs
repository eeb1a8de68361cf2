/*
 * Weighted random picker in which each element has an integer chance and a Position equal to the
 * sum of the chances before it, in insertion order. maxChance holds the total. GetElement throws a
 * dart in [0, maxChance) and returns the element whose span contains it. AddOrChange and Remove
 * keep the spans contiguous, and the dictionary gives direct access to each element's node.
 */
using System;
using System.Collections.Generic;

namespace Match3.Common
{
	internal sealed class RandomChances<Type>
	{
		private int maxChance;
		private LinkedList<Record> records = new LinkedList<Record>();
		private Dictionary<Type, LinkedListNode<Record>> elements = new Dictionary<Type, LinkedListNode<Record>>();
		
		public RandomChances()
		{
		}
		
		public bool IsEmpty
		{
			get { return elements.Count < 1; }
		}
		
		public Type GetElement(GameRandom gameRandom)
		{
			// Example with A(2) at 0, B(3) at 2 and C(5) at 5, total 10: dart 4 first meets C's
			// Position 5 and returns B, while dart 7 passes every node and falls to C. The first
			// node sits at 0 and the dart is never negative, so Previous is never read from the
			// first node.
			float dart = gameRandom.Range(0, maxChance);
			for (LinkedListNode<Record> node = records.First; node != null; node = node.Next)
			{
				if (dart < node.Value.Position)
				{
					return node.Previous.Value.Element;
				}
			}
			return records.Last.Value.Element;
		}
		
		public void Clear()
		{
			records.Clear();
			elements.Clear();
			maxChance = 0;
		}
		
		public void AddOrChange(int chance, Type element)
		{
			if (!elements.ContainsKey(element))
			{
				LinkedListNode<Record> cur = records.AddLast(new Record(chance, element));
				LinkedListNode<Record> pre = cur.Previous;
				cur.Value.Position = pre != null ? pre.Value.Position + pre.Value.Chance : 0;
				elements.Add(element, cur);
				maxChance += chance;
			} 
			else 
			{
				LinkedListNode<Record> cur = elements[element];
				LinkedListNode<Record> next = cur;
				// Changing a chance adjusts the total by the difference and recomputes every later
				// Position. Changing B from 3 to 1 moves C to 3 and the total to 8.
				maxChance += chance - cur.Value.Chance;
				cur.Value.Chance = chance;
				while ((next = next.Next) != null)
				{
					next.Value.Position = cur.Value.Position + cur.Value.Chance;
					cur = next;
				}
			}
		}
		
		public void Remove(Type element)
		{
			if (elements.ContainsKey(element))
			{
				// Removing the only element resets everything through Clear.
				if (elements.Count < 2) {
					Clear();
					return;
				}
				LinkedListNode<Record> del = elements[element];
				LinkedListNode<Record> next = del;
				int chance = del.Value.Chance;
				// Later spans shift down by the removed chance so the positions stay contiguous.
				while ((next = next.Next) != null)
				{
					next.Value.Position -= chance;
				}
				maxChance -= chance;
				records.Remove(del);
				elements.Remove(element);
			}
		}
		
		private sealed class Record
		{
			private int position;
			private int chance = 1;
			private Type element;
			
			public Record(int chance, Type element)
			{
				this.chance = chance;
				this.element = element;
			}
			
			public int Position
			{
				get { return position; }
				set { position = value; }
			}
			
			public int Chance
			{
				get { return chance; }
				set { chance = value; }
			}

			public Type Element
			{
				get { return element; }
			}
		}
	}
}
