/*
 * Keeps a bonus as two non-negative parts, and its net value, positive minus negative, is read
 * through the implicit int conversion. The Modify helpers combine a flat and a percentage modifier
 * to adjust a value, and Synchronize overwrites the parts with server values. Only the property
 * setters raise OnChange; CopyFrom, Reset and Synchronize write the fields without notifying.
 */
using System;
using System.Text;
using Protocol.PvP;

namespace Game.Battle
{
	public sealed class Modifier
	{
		private int positive;
		private int negative;

		public Modifier() {}

		public Modifier(string name) { Name = name; }

		/// <summary> Which hero's or player's modifier this is, e.g. "PlayerBot.modifierAttack". </summary>
		public string Name { get; private set; }

		private Action<Modifier> onChange;
		public event Action<Modifier> OnChange
		{
			add { onChange += value; }
			remove { onChange -= value; }
		}

		public int Positive
		{
			get { return positive; }
			set {
				// Negative input clamps to zero, and OnChange fires only when the stored value
				// actually changes.
				value = value <= 0 ? 0 : value;
				if (positive != value) {
					positive = value;
					if (onChange != null)
						onChange(this);
				}
			}
		}

		public int Negative
		{
			get { return negative; }
			set {
				value = value <= 0 ? 0 : value;
				if (negative != value) {
					negative = value;
					if (onChange != null)
						onChange(this);
				}
			}
		}

		/// <summary>
		/// Copies both parts into a fresh instance that has no OnChange subscribers.
		/// </summary>
		public Modifier Clone {
			get {
				Modifier modifier = new Modifier();
				modifier.positive = this.positive;
				modifier.negative = this.negative;
				return modifier;
			}
		}

		public void CopyFrom(Modifier modifier)
		{
			if (modifier != null) {
				this.positive = modifier.positive;
				this.negative = modifier.negative;
			}
		}

		public void Reset()
		{
			positive = negative = 0;
		}

		/// <summary>
		/// Server values win for each part that differs; a log line is appended only when both log
		/// and logName are given, and server values are taken without the zero clamp. Returns
		/// whether any part differed.
		/// </summary>
		public bool Synchronize(GameState.ModifierState server, string logName, StringBuilder log)
		{
			if (server == null)
				return false;

			bool differs = server.Positive != this.positive || server.Negative != this.negative;
			if (server.Positive != this.positive) {
				if (log != null && !string.IsNullOrEmpty(logName)) {
					log.Append("Modifier ");
					log.Append(logName);
					log.Append(" are different positive-component: ");
					log.Append("client = ");
					log.Append(this.positive);
					log.Append("; server = ");
					log.Append(server.Positive);
					log.Append('\n');
				}
				this.positive = server.Positive;
			}
			
			if (server.Negative != this.negative) {
				if (log != null && !string.IsNullOrEmpty(logName)) {
					log.Append("Modifier ");
					log.Append(logName);
					log.Append(" are different negative-component: ");
					log.Append("client = ");
					log.Append(this.negative);
					log.Append("; server = ");
					log.Append(server.Negative);
					log.Append('\n');
				}
				this.negative = server.Negative;
			}
			return differs;
		}

		public static int Modify(int value, Modifier modifier, Modifier modifierPersent)
		{
			// The percent is taken of the value's magnitude: value 200, flat net 10 and percent
			// net 5 give 10 + 5 * 0.01 * 200 = 20, so the result is 220.
			float modify = modifier + modifierPersent * 0.01f * Match3.Mathf.Abs(value);
			return Match3.Mathf.RoundToInt(value + MinMax(modify));
		}

		/// <summary>
		/// Акромя модифицирует обычный модифер, с точностью наоборот.
		/// </summary>
		/// <returns>The inverse.</returns>
		/// <param name="value">Value.</param>
		/// <param name="modifier">Modifier.</param>
		/// <param name="modifierPersent">Modifier persent.</param>
		public static int ModifyInverse(int value, Modifier modifier, Modifier modifierPersent)
		{
			float modify = modifier + modifierPersent * 0.01f * Match3.Mathf.Abs(value);
			// Same total as Modify but subtracted, so those numbers give 200 - 20 = 180.
			return Match3.Mathf.RoundToInt(value - MinMax(modify));
		}

		private static float MinMax(float modify)
		{
			// Any nonzero total smaller than one in size becomes 1 or -1, e.g. 3 percent of 10 is
			// 0.3 and becomes 1.
			return modify != 0
				? modify > 0 ? Match3.Mathf.Max(1f, modify) : Match3.Mathf.Min(modify, -1f)
				: 0;
		}

		public static implicit operator int(Modifier modifier)
		{
			return modifier.positive - modifier.negative;
		}

		public static implicit operator float(Modifier modifier)
		{
			return (int) modifier;
		}
	}
}
