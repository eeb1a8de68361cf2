/*
 * Describes one map area: its title, prefab path, tutorial flag, star threshold, rewards and the
 * id of the next area, each read through a getter over a private field. Initialize resolves the
 * area's first instance point against InstancesSystem, links that Instance back to this area by
 * reflection and trims the point array to that single resolved entry. It then waits for
 * PlayerProgress to exist before migrating old PlayerPrefs keys. The open and completion checks
 * walk AreaSystem in index order and sum the stars of earlier areas' battles, so every area in
 * AreaSystem needs a resolved first point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Game.Settings;
using Match3;
using Match3.Game.Utils;
using UnityEngine;

namespace Local
{
	using PlayerPrefs = Match3.PlayerPrefs;

	public sealed class Area : IInitialization
	{
		/// <summary>
		/// Pairs an instance id with the Instance it resolves to; Initialize needs InstancesSystem
		/// to exist first and leaves instance null, with a warning, when the id is unknown.
		/// </summary>
		public sealed class InstancePoint : IInitialization
		{
			public bool IsValid
			{
				get { return instance != null && instance.IsValid; }
			}

			public Instance Instance
			{
				get { return instance; }
			}
			
			void IInitialization.Initialize()
			{
				if (InstancesSystem.Instance == null)
				{
					Debug.LogError("InstancesSystem must be created before Area deserialization");
					return;
				}
				instance = InstancesSystem.Instance.GetById(id);
				if (instance == null)
				{
					Debug.LogWarning("Area.InstancePoint.Id is not valid! (id = " + id + ")");
				}
			}

			/// <summary>
			/// Marked Ignore, unlike id; it is set at runtime by Initialize or by Area through
			/// reflection.
			/// </summary>
			[Ignore]
			private Instance instance;

			/// <summary>
			/// -1 means unset; Area reads this field by reflection under the name "id", so renaming
			/// it breaks that lookup.
			/// </summary>
			private int id = -1;
		}

		public bool IsValid
		{
			// An empty points array still passes; only a null array fails.
			get { return id > 0 && !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(texture) && instances != null; }
		}

		public bool IsTutorial
		{
			get { return tutorial; }
		}

		public string ProductId
		{
			get { return productId; }
		}

		public string AchievementId
		{
			get { return achievementId; }
		}

		public int Id
		{
			get { return id; }
		}

		public string Title
		{
			get { return title; }
		}

		public string PrefabPath
		{
			get { return texture; }
		}

		public Area Next
		{
			// Looks the area up again on each call; a negative next, such as the default -1, gives
			// null.
			get { return next < 0 ? null : AreaSystem.Instance.GetById(next); }
		}

		public int StarsCountToComplete
		{
			get { return stars; }
		}

		public InstancePoint GetPointByIndex(int index)
		{
			// Only index 0 is served; any other index, an empty array or a null array gives null.
			return index == 0 && instances != null && instances.Length > 0 ? instances[0] : null;
		}

		void IInitialization.Initialize()
		{
			if (string.IsNullOrEmpty(title))
				Debug.LogWarning("Area(id = " + id + ").title is null or empty");
			if (string.IsNullOrEmpty(texture))
				Debug.LogWarning("Area(id = " + id + ").texture is null or empty");
			if (instances == null || instances.Length < 1)
				Debug.LogWarning("Area(id = " + id + ").instances is empty");
			else if (instances[0] == null)
				Debug.LogWarning("Area(id = " + id + ").instances[" + 0 + "] is null");
			else
			{
				// This local list shadows the field and collects the points that are kept; only
				// index 0 is examined, so the field ends with at most one entry, and none when
				// that id does not resolve.
				var instances = new List<InstancePoint>();
				// The point's id and instance fields are private to InstancePoint, so they are
				// read and written by name through reflection.
				var metaId = ReflectionUtils.GetFieldValue(this.instances[0], "id");
				if (metaId == null)
				{
					Debug.LogWarning("Area(id = " + metaId + ").instances[" + 0 + "] has invalid settings");
					return;
				}

				var instance = InstancesSystem.Instance.GetById((int) metaId);
				if (instance != null)
				{
					ReflectionUtils.SetFieldValue(this.instances[0], "instance", instance);
					if (this.instances[0].IsValid)
					{
						// Gives the Instance a back-reference to this area through its field named
						// area.
						ReflectionUtils.SetFieldValue(instance, "area", this);
						instances.Add(this.instances[0]);
					}
				}

				this.instances = instances.ToArray();
				// PlayerProgress may not exist yet at this point, so the migration waits until it
				// is non-null, because OldPrefsDelete reads it directly.
				Coroutiner.InvokeAfter(() => PlayerProgress.Instance != null, OldPrefsDelete);
			}
		}

		private void OldPrefsDelete()
		{
			// For area id 7 the legacy keys are "zone_7" and "zone_7_reward_received"; the
			// deletions are postponed and then saved.
			var packedBattles = new[] {"zone_" + Id};
			foreach (var key in packedBattles.Where(PlayerPrefs.HasKey))
				PlayerPrefs.DeleteKeyPostoponed(key);
			var rewardKey = "zone_" + Id + "_reward_received";
			if (PlayerPrefs.HasKey(rewardKey))
			{
				var isRewardPicked = PlayerPrefs.GetInt(rewardKey, 0);
				PlayerPrefs.DeleteKeyPostoponed(rewardKey);
				// A positive legacy flag is carried over to AreaRewardTaken on the first
				// instance's progress before the key goes away.
				if (isRewardPicked > 0)
				{
					var prog = PlayerProgress.Instance.GetInstanceProgress(instances[0].Instance.Id);
					if (prog != null)
						prog.AreaRewardTaken = true;
				}
			}

			PlayerPrefs.Save();
			// A tutorial area whose tutorial is already complete gets all its battles completed
			// with 3 stars.
			if (IsTutorial && PlayerProgress.Instance.Tutorial.IsComplete)
				CompleteAllBattles(3);
		}

		public bool IsOpened(PlayerProgress player)
		{
			if (player == null)
				return false;
			// The area at index 0 is open unconditionally.
			if (this == AreaSystem.Instance.GetByIndex(0))
				return true;

			var starsCount = 0;
			// Sums the stars of every battle in the areas before this one; any earlier battle with
			// fewer than 1 star, or an instance with no progress, keeps this area closed. The sum
			// is compared with the previous area's threshold: two earlier areas with 10 battles at
			// 2 stars give 40.
			for (var i = 0; i < AreaSystem.Instance.Count; i++)
			{
				var area = AreaSystem.Instance.GetByIndex(i);
				if (area == this)
					return starsCount >= AreaSystem.Instance.GetByIndex(i - 1).StarsCountToComplete;
				var instance = area.instances[0].Instance;
				var prog = player.GetInstanceProgress(instance.Id);
				if (prog == null)
					return false;
				for (var j = 0; j < instance.Count; j++)
				{
					var stars = prog.GetStars(j);
					if (stars < 1)
						return false;
					starsCount += stars;
				}
			}

			// Reached when this area is not in AreaSystem.
			return false;
		}

		public bool IsCompleted(PlayerProgress player)
		{
			if (player == null)
				return false;
			// Unlike IsOpened, this includes the area's own battles and uses its own threshold.
			// Area 0 returns true once all its battles have a star. Otherwise area 0's stars are
			// dropped by the reset, so for an area at index 2 the stars of areas 1 and 2 are
			// compared with stars.
			var starsCount = 0;
			for (var i = 0; i < AreaSystem.Instance.Count; i++)
			{
				var area = AreaSystem.Instance.GetByIndex(i);
				var instance = area.instances[0].Instance;
				var prog = player.GetInstanceProgress(instance.Id);
				if (prog == null)
					return false;
				for (var j = 0; j < instance.Count; j++)
				{
					var stars = prog.GetStars(j);
					if (stars < 1)
						return false;
					starsCount += stars;
				}

				if (this == AreaSystem.Instance.GetByIndex(0))
					return true;
				if (i == 0)
					starsCount = 0;
				if (area == this)
					return starsCount >= StarsCountToComplete;
			}

			return false;
		}

		public int CompletedInstancesCount
		{
			// Counts points whose Instance resolved and is valid, not completed battles; this is
			// at most 1 once Initialize has trimmed the array.
			get { return instances.Count(t => t != null && t.IsValid); }
		}

		public bool IsOpenedArea
		{
			get { return IsOpened(PlayerProgress.Instance); }
		}

		public bool IsCompletedArea
		{
			get { return IsCompleted(PlayerProgress.Instance); }
		}

		public void Open(bool isInitialArea = false)
		{
			// Reports the analytics open event only for an area that was closed, is not a tutorial
			// and is not the initial area, then opens its first battle.
			if (IsCompletedArea)
				return;
			var wasOpened = IsOpenedArea;
			if (!wasOpened && !IsTutorial && !isInitialArea)
				GameAnalyticsTracker.OpenAreaPvE(AreaSystem.Instance.GetIndex(this), false);
			var instancePoint = GetPointByIndex(0);
			if (instancePoint != null && instancePoint.Instance != null)
				instancePoint.Instance.OpenFirstBattle();
		}

		public void CompleteAllBattles(int starsCount)
		{
			var instance = GetPointByIndex(0).Instance;
			if (instance == null)
				return;

			// Already completed battles keep their stars; the rest get starsCount.
			instance.OpenFirstBattle();
			for (var battle = 0; battle < instance.Count; battle++)
			{
				var info = instance.GetBattleInfo(battle);
				if (info == null || info.IsCompleted)
					continue;
				info.CompleteWithStars(starsCount, false);
			}
		}

		public bool IsAllBattlesCompleted()
		{
			var instance = GetFirstInstance();
			return instance != null && instance.AreAllBattlesCompleted();
		}
		
		public bool IsAllBattlesCompleted(int minimumStars)
		{
			// Compares each battle's stars rather than its completion flag: with minimumStars 3,
			// one 2-star battle gives false, and an empty battle list gives true.
			var battles = GetBattles();
			foreach (var b in battles)
			{
				if (b.Stars < minimumStars)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Set up 1st battle in 1st instance of the area
		/// </summary>
		public void CheckAndOpenFirstBattle()
		{
			var instance = GetFirstInstance();
			if (instance == null)
				return;
			var battle = instance.GetFirstBattleInfo();
			if (battle != null && !battle.IsOpened)
				instance.OpenFirstBattle();
		}

		public void Complete(int stars)
		{
			// Completes every battle of the first instance with the given stars, then opens the
			// next area if there is one.
			instances[0].Instance.CompleteAll(stars);
			if (Next != null)
				Next.Open(false);
		}

		public bool TryToComplete()
		{
			var allBtlsCompleted = instances[0].Instance.AreAllBattlesCompleted();
			
			// Needs all battles completed and the stars computed by StateAdventure to reach
			// StarsCountToComplete; it then passes 1 star to Complete.
			if (this == null || !allBtlsCompleted || StateAdventure.ComputeCollectedStarsCount(this) < StarsCountToComplete)
				return false;
			Complete(1);
			return true;
		}

		public BattleInfo[] GetBattles()
		{
			var instance = GetFirstInstance();
			return instance == null ? null : instance.GetBattles();
		}

		public int GetRewardsCount()
		{
			return rewards != null ? rewards.Length : 0;
		}

		public Reward GetRewardByIndex(int index)
		{
			Reward result = null;
			if (rewards != null && index >= 0 && index < rewards.Length)
				result = rewards[index];
			return result;
		}

		public Reward GetTotalReward(bool toTake)
		{
			var heroes = new LinkedList<HeroSettings>();
			var items = new LinkedList<ItemSettings>();
			var gold = 0;
			var diamond = 0;
			var glory = 0;
			// Every return uses 0 for the third amount and an empty chest array.
			if (rewards == null)
				return new Reward(gold, glory, 0, diamond, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);
			var progress = PlayerProgress.Instance.GetInstanceProgress(instances[0].Instance.Id);
			var wasTaken = progress != null && progress.AreaRewardTaken;
			var isTaken = false;
			// With toTake, the flag on the first instance's progress is set on the first call; a
			// later call returns an empty reward. With toTake false, the full sum is returned each
			// time.
			if (toTake && !wasTaken)
			{
				isTaken = true;
				if (progress != null)
					progress.AreaRewardTaken = true;
			}

			if (toTake && !isTaken) return new Reward(gold, glory, 0, diamond, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);

			// Adds up gold, glory and diamonds and keeps only non-null heroes and items.
			foreach (var reward in rewards)
			{
				gold += reward.Gold;
				glory += reward.Glory;
				diamond += reward.Diamond;

				foreach (var hero in reward.HeroesConverted.Where(h => h != null))
					heroes.AddLast(hero);

				foreach (var item in reward.Items.Where(item => item != null))
					items.AddLast(item);
			}

			return new Reward(gold, glory, 0, diamond, items.ToArray(), heroes.ToArray(), new TreasureChestSettings[0]);
		}

		private Instance GetFirstInstance()
		{
			Instance instance = null;
			var pnt = GetPointByIndex(0);
			if (pnt != null)
				instance = pnt.Instance;

			return instance;
		}

		/// <summary>
		/// No setter exists in this class; only Initialize writes instances.
		/// </summary>
		private string productId;
		private string achievementId;
		private string title;
		private string texture;
		private bool tutorial;
		private int stars;
		/// <summary>
		/// Methods read element 0, apart from CompletedInstancesCount.
		/// </summary>
		private InstancePoint[] instances;
		private Reward[] rewards;
		/// <summary>
		/// IsValid needs this to be positive; -1 marks unset.
		/// </summary>
		private int id = -1;
		/// <summary>
		/// Id of the following area; a negative value means none.
		/// </summary>
		private int next = -1;
	}
}
