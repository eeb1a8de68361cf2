/*
 * Combines two special runes into one mixture rune placed at the second rune's cell and applies a
 * combined effect. The overloaded Mix methods first order the pair and then pick the effect by
 * type. Two supers destroy all runes. A super with a bomb or a line converts runes of the bonus's
 * class into bombs or lines. Two bombs destroy with their summed radius. A bomb with a line clears
 * both axes with the bomb's radius. Two lines clear both axes. An unsupported or null pair only
 * sets IsValid false and leaves the field untouched.
 */
using System;
using Match3.Mechanics.Events;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes
{
	public sealed class RuneMixture : Rune
	{
		public Rune First {get; private set;}
		public Rune Second {get; private set;}
		internal bool IsValid {get; private set;}
		private Cell TargetCell {get; set;}

		internal RuneMixture(Rune first, Rune second, Field.Field field) : base(field)
		{
			this.IsValid = true;
			// Captured before Mix runs, because the parameterless Mix clears Second.Cell before
			// spawning the mixture there.
			this.TargetCell = second.Cell;
			var tmp = (this.First = first);
			this.Second = second;
			this.Mix(tmp, second);
		}

		private void Mix(Rune a, Rune b)
		{
			if(a == null || b == null)
			{
				this.IsValid = false;
				return;
			}
			// Puts the super first when a bonus was swapped onto it, so the checks below only need
			// super-first pairs.
			if(b is RuneSuper && a is RuneBonus)
			{
				Rune tmp = a;
				a = b;
				b = tmp;
			}
			// A super paired with a plain rune that is not a bonus falls to invalid.
			if(a as RuneSuper != null)
			{
				if(b as RuneSuper != null)
					this.Mix(a as RuneSuper, b as RuneSuper);
				else if(b as RuneBonus != null)
					this.Mix(a as RuneSuper, b as RuneBonus);
				else
					this.IsValid = false;
			}
			else if(a as RuneBonus != null && b as RuneBonus != null)
				this.Mix(a as RuneBonus, b as RuneBonus);
			else
				this.IsValid = false;
		}
		private void Mix(RuneBonus a, RuneBonus b)
		{
			if(a as RuneBonusBomb != null)
			{
				if(b as RuneBonusBomb != null)
					this.Mix(a as RuneBonusBomb, b as RuneBonusBomb);
				else if(b as RuneBonusLine != null)
					this.Mix(a as RuneBonusBomb, b as RuneBonusLine);
				else
					this.IsValid = false;
			}
			else if(a as RuneBonusLine != null)
			{
				// Swaps the arguments so a line-then-bomb pair reuses the bomb-and-line effect.
				if(b as RuneBonusBomb != null)
					this.Mix(b as RuneBonusBomb, a as RuneBonusLine);
				else if(b as RuneBonusLine != null)
					this.Mix(a as RuneBonusLine, b as RuneBonusLine);
				else
					this.IsValid = false;
			}
			else
				this.IsValid = false;
		}
		private void Mix(RuneSuper a, RuneBonus b)
		{
			if(b as RuneBonusBomb != null)
				this.Mix(a, b as RuneBonusBomb);
			else if(b as RuneBonusLine != null)
				this.Mix(a, b as RuneBonusLine);
			else
				this.IsValid = false;
		}
		/// <summary>
		/// Every effect below calls Mix() first, so it works from the cell the mixture was spawned
		/// into.
		/// </summary>
		private void Mix(RuneSuper a, RuneSuper b)
		{
			this.Mix();
			this.Field.DestroyAll(this.Cell, false);
		}
		private void Mix(RuneSuper a, RuneBonusBomb b)
		{
			this.Mix();
			this.Field.Convert(this.Cell, true, true, b.Class, cell => new RuneBonusBomb(b.Radius, b.Class, this.Field));
		}
		private void Mix(RuneSuper a, RuneBonusLine b)
		{
			this.Mix();
			// Each converted rune rolls its own axis, so the new lines come out with mixed
			// orientations.
			this.Field.Convert(this.Cell, true, true, b.Class, cell => new RuneBonusLine(this.Field.Random.Range(0, 2) == 0 ? Common.Axis.Horizontal : Common.Axis.Vertical, b.Class, this.Field));
		}
		private void Mix(RuneBonusBomb a, RuneBonusBomb b)
		{
			this.Mix();
			// Bombs of radius 1 and 2 give a blast of radius 3.
			this.Field.Destroy(this.Cell, false, (Common.Axis)0, a.Radius + b.Radius);
		}
		private void Mix(RuneBonusBomb a, RuneBonusLine b)
		{
			this.Mix();
			this.Field.Destroy(this.Cell, false, Common.Axis.Both, a.Radius);
		}
		private void Mix(RuneBonusLine a, RuneBonusLine b)
		{
			this.Mix();
			this.Field.Destroy(this.Cell, false, Common.Axis.Both, 0);
		}

		/// <summary>
		/// Both source runes are taken off the field and stop activating on destroy, so their own
		/// effects do not fire as well. Only then is the mixture spawned at the freed target cell
		/// and the Conversion event sent with both sources.
		/// </summary>
		private void Mix()
		{
			if(this.First != null)
			{
				this.First.Cell.Rune = null;
				this.First.Cell = null;
				if(this.First as IRuneActivatable != null)
					(this.First as IRuneActivatable).ActivateOnDestroy = false;
			}
			if(this.Second != null)
			{
				this.Second.Cell.Rune = null;
				this.Second.Cell = null;
				if(this.Second as IRuneActivatable != null)
					(this.Second as IRuneActivatable).ActivateOnDestroy = false;
			}

			this.Field.SpawnRune(this, this.TargetCell, true);

			this.Field.Events.Send(new Conversion(this.Cell, true, new [] {First, Second}));
		}

		public override string ToString()
		{
			// Invalid mixtures are not described by their parts.
			return !this.IsValid
				? $"Mixture (Invalid)"
				: $"Mixture ({this.First.ToString()} + {this.Second.ToString()})";
		}
	}
}
