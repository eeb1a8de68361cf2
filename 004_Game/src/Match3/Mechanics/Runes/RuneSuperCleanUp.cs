/*
 * Super rune whose effect destroys runes of one class, centred on its own cell. Without an
 * explicit partner it targets the nearest colored rune. A wild partner is destroyed and replaced
 * by a class drawn from the runes on the field.
 */
using System;
using System.Collections.Generic;
using Match3.Mechanics.Common;
using Match3.Mechanics.Events;
using Match3.Mechanics.Field;

namespace Match3.Mechanics.Runes
{
	public sealed class RuneSuperCleanUp : RuneSuper
	{
		internal RuneSuperCleanUp(Field.Field field) : base(field)
		{

		}

		protected override Rune ChooseActivationRune()
		{
			var list = new List<Cell>(this.Field.Width * this.Field.Height);
			this.Field.ForEachRune<RuneColored>(rune => list.Add(rune.Cell), true);
			int x = this.Cell.X, y = this.Cell.Y;
			// Manhattan distance: from (2,2), a rune at (1,2) (distance 1) beats (3,3) (distance
			// 2). Ties keep no fixed order, since List.Sort is unstable.
			list.Sort((a, b) => (Math.Abs(a.X - x) + Math.Abs(a.Y - y)).CompareTo(Math.Abs(b.X - x) + Math.Abs(b.Y - y)));
			return list.Count > 0 ? list[0].Rune : null;
		}

		protected override void OnActivate()
		{
			var @class = this.ActivationRune.Class;
			if(this.ActivationRune as RuneWild != null)
			{
				this.Field.Destroy(this.ActivationRune.Cell);
				// Wild runes carry no class of their own, so a random one is drawn instead.
				@class = this.RandomClass;
			}
			this.Field.Destroy(this.Cell, true, @class);
		}

		private HeroClass RandomClass
		{
			get
			{
				var list = new List<Cell>(this.Field.Width * this.Field.Height);
				this.Field.ForEachRune<RuneColored>(rune => { if(rune.Class != HeroClass.None) list.Add(rune.Cell); }, true);
				// Drawing a cell, not a class, weights each class by how many runes have it; an
				// empty field gives HeroClass.None.
				return list.Count > 0 ? list[this.Field.Random.Range(0, list.Count)].Class : HeroClass.None;
			}
		}
	}
}
