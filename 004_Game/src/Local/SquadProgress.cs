/*
 * Player squad slots, kept in step with the PlayerProgress.Instance.AllHeroes pool: a hero placed
 * from the pool leaves it, and a removed hero goes back to it. Settings are taken from the
 * SquadSettings singleton when the squad is constructed. Every change to slots, and initialization
 * after loading, recomputes CollectedSet from PlayerProgress.Instance.SetsOfHeroes. Empty slots
 * are null entries.
 */
using Game.Common;
using Game.Settings;
using System;
using System.Linq;

namespace Local
{
	// ReSharper disable once InconsistentNaming
	public class SquadProgress : IBaseOwner, IInitialization
	{
		private HeroProgress[] heroes;

		[Ignore]
		private SquadSettings baseSquad;

		public SquadProgress()
		{
			baseSquad = SingletonBehaviour<SquadSettings>.Instance;
		}

		public SquadProgress(HeroProgress[] heroes) : this()
		{
			this.heroes = heroes;
		}

		object IBaseOwner.BaseObject => Settings;

		public SquadSettings Settings => baseSquad;

		public HeroProgress[] Heroes
		{
			// Example: with BaseSquadSize 3, a two-hero array is padded to three, with a null
			// third slot; an array longer than MaxSquadSize throws.
			get => heroes;
			private set
			{
				if (value.Length < Settings.BaseSquadSize)
				{
					Array.Resize(ref value, Settings.BaseSquadSize);
				}
				else if (value.Length > Settings.MaxSquadSize)
				{
					throw new ArgumentException("Слишком большой размер отряда");
				}

				heroes = value;
			}
		}

		/// <summary>
		/// Four cases: the same hero is a no-op; null empties the slot; a hero from the pool sends
		/// the occupant back to the pool and takes the slot; any other hero must already sit in
		/// some slot and swaps places with the occupant.
		/// </summary>
		public void SetHero(HeroProgress hero, int slot)
		{
			if (slot < 0 || slot >= heroes.Length)
			{
				throw new ArgumentException("Неверный индекс слота при добавлении героя в отряд");
			}

			if (hero == heroes[slot])
			{
				return;
			}

			if (hero == null)
			{
				RemoveHero(slot);
				return;
			}

			var fromAllHeroes = PlayerProgress.Instance.AllHeroes.Contains(hero);
			if (fromAllHeroes)
			{
				if (heroes[slot] != null)
				{
					RemoveHero(slot);
				}

				heroes[slot] = hero;
				// heroes[slot] is now hero, so this takes the placed hero out of the pool.
				PlayerProgress.Instance.AllHeroes.Remove(heroes[slot]);
			}
			else
			{
				var index = -1;
				for (int i = 0; i < heroes.Length; i++)
				{
					var h = heroes[i];
					if (h == hero)
					{
						index = i;
						break;
					}
				}

				// Example: slots [A, B, null] and SetHero(A, 2) give [null, B, A].
				heroes[index] = heroes[slot];
				heroes[slot] = hero;
			}

			CheckForCollectedSet();
		}

		public bool IsHeroInParty(HeroProgress hero)
		{
			return heroes.Any(t => t == hero);
		}

		/// <summary>
		/// Returns the first slot whose hero has the given settings Id, or -1 when none does.
		/// </summary>
		public int GetSquadSlot(int id)
		{
			for (var i = 0; i < heroes.Length; i++)
			{
				var hero = heroes[i];
				if (hero != null && hero.Settings.Id == id)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Each slot goes back to the pool in turn, and the collected set is recomputed after every
		/// removal.
		/// </summary>
		public void RemoveAllHeroes()
		{
			for (int i = 0, count = heroes.Length; i < count; i++)
			{
				RemoveHero(i);
			}
		}

		public void RemoveHero(int slot)
		{
			if (heroes[slot] != null)
			{
				// Only a real hero is returned to the pool; an empty slot is cleared without
				// adding null.
				PlayerProgress.Instance.AllHeroes.Add(heroes[slot]);
			}
			heroes[slot] = null;
			CheckForCollectedSet();
		}

		/// <summary>
		/// A count of 0 is allowed and changes nothing; new slots are null, and tutorial triggers
		/// fire only when slots were really added and IsSlotJustRewared is false.
		/// </summary>
		public void AddSlots(int count)
		{
			if (count < 0)
			{
				throw new ArgumentException("Нельзя уменьшать слоты в отряде");
			}

			if (heroes.Length + count > Settings.MaxSquadSize)
			{
				throw new ArgumentException("Нельзя уменьшать слоты в отряде");
			}

			Array.Resize(ref heroes, heroes.Length + count);
			if (count > 0 && !TutorialHeroes.IsSlotJustRewared)
			{
				SetSomeTutorialTriggers();
			}
		}

		private void SetSomeTutorialTriggers()
		{
			PlayerProgress.SetSomeTutorialTriggers();
		}

		/// <summary>
		/// Runs after loading so CollectedSet reflects the loaded slots.
		/// </summary>
		void IInitialization.Initialize()
		{
			CheckForCollectedSet();
		}

		#region Collected set of heroes

		public PlayerProgress.SetOfHeroes CollectedSet { get; private set; }

		/// <summary>
		/// The first set, in SetsOfHeroes order, whose every hero id is in some slot wins. Example:
		/// with slots holding ids 5 and 7, a set {5, 7} matches but {5, 9} does not. A set with no
		/// heroes always matches.
		/// </summary>
		private void CheckForCollectedSet()
		{
			CollectedSet = null;
			foreach (var set in PlayerProgress.Instance.SetsOfHeroes)
			{
				if (set.Heroes.All(heroId => heroes.Any(h => h != null && h.Settings.Id == heroId)))
				{
					CollectedSet = set;
					break;
				}
			}
		}
		#endregion
	}
}
