/*
 * Runs an offline match against a bot, with most behaviour driven by the current battle info,
 * which may be null. The constructor applies even tutorial chances, fills the field, resets the
 * player's level-up and resource info, builds the bot, and starts the player's turn. Turn actions
 * wait until the animation queue is idle. A win completes the battle, grants and saves its reward,
 * may set the Portal flag, and may advance the tutorial. Any other result force-completes the
 * battle.
 */
using Match3.Common;
using System.Linq;

namespace Game.Battle
{
	public sealed class GameOffline : Session
	{
		/// <summary>
		/// Returned as Enemy and set to null by Halt, so Enemy is null after a halt.
		/// </summary>
		private PlayerBot bot;

		public GameOffline(bool useBot = false)
			: base(useBot)
		{
			if (Field != null)
			{
				// The chances are set before GenerateField so that the field is generated with
				// them.
				if (!Local.PlayerProgress.Instance.Tutorial.IsComplete)
				{ // для того, чтобы после обучения у игрока вся анимация выглядела одинаков, мы задаем одинаковый шанс
					Field.SetChances(MultitonBehaviour<HeroClass, Settings.RuneTutorialChances>.AllPairs.Select(pair => new System.Collections.Generic.KeyValuePair<HeroClass, int>(pair.Key, pair.Value.Chance)));
				}
				GenerateField();
			}
			
			Player.Info.SetEmptyLevelUpInfo();
			Player.Info.TakeReward(null); // задаем все дефолтные значения резурсам

			var info = Local.InstancesSystem.Instance.CurrentBattleInfo;
			// Without current battle info the opponent is random; otherwise the battle info
			// creates it.
			bot = new PlayerBot(info == null ? GetRandomPlayer() : info.CreatePlayer());
			// The bot gets the same manaAdditionRandom as this game.
			bot.ManaAdditionRandom = manaAdditionRandom;
			
			StartPlayerTurn();
		}

		protected override void OnGameEnd()
		{
			base.OnGameEnd();

			if (Status == GameStatus.PlayerWin)
			{
				var battleInfo = Local.InstancesSystem.Instance.CurrentBattleInfo;
				if (battleInfo != null)
				{
					// This is read before Complete runs, so it reflects whether the battle was
					// completed before this win.
					bool newBattle = !battleInfo.IsCompleted;
					battleInfo.Instance.Complete(battleInfo, PlayerTurnsCount);
					Local.PlayerProgress.Instance.TakeReward(battleInfo.GetReward());
					Local.Manager.SaveProfile(Local.PlayerProgress.Instance);

					if (newBattle && !GameActivities.Current.Portal)
					{
						Local.Area firstNotTutorialArea = null;
						// Areas are scanned in index order, and the first one that is not a
						// tutorial is used.
						for (int i = 0, count = Local.AreaSystem.Instance.Count; i < count; i++)
						{
							if (!Local.AreaSystem.Instance.GetByIndex(i).IsTutorial)
							{
								firstNotTutorialArea = Local.AreaSystem.Instance.GetByIndex(i);
								break;
							}
						}

						if (firstNotTutorialArea != null)
						{
							int completedLevels = 0;
							// Only the first entry of that area is counted.
							var localInstance = firstNotTutorialArea.GetPointByIndex(0).Instance;
							for (int i = 0, count = localInstance.Count; i < count; i++)
							{
								if (localInstance.GetBattleInfo(i).IsCompleted)
								{
									// Counting stops at 15, which is all the check below needs.
									// For example, 15 completed levels set Portal, while 14 do
									// not.
									if (++completedLevels > 14)
									{
										break;
									}
								}
							}
							if(completedLevels > 14)
							{
								GameActivities.Current.Portal = true;
							}
						}
					}

					switch (Local.PlayerProgress.Instance.Tutorial.CurrentState)
					{
						case Tutorial.State.FirstBattle:
						case Tutorial.State.SecondBattle:
							Local.PlayerProgress.Instance.Tutorial.NextStep();
							break;
					}
				}
			}
			else
			{
				var battleInfo = Local.InstancesSystem.Instance.CurrentBattleInfo;
				if (battleInfo != null)
				{
					// Losses and draws force-complete the battle.
					battleInfo.CompleteWithStars(0);
				}
			}
		}

		public override PlayerEnemy Enemy { get { return bot; } }

		public override void Halt()
		{
			base.Halt();
			bot = null;
		}

		protected override void OnTurn(System.Action action)
		{
			// After the game is over, actions are dropped.
			if (action == null || gameOver)
			{
				return;
			}

			if (global::Match3.Game.Interface.Get<global::Match3.Game.Interfaces.IAnimationsQueue>().AnimationsDone)
			{
				action();
			}
			else
			{
				// The timer is paused while the action is queued on OnAnimationsDone.
				timer.Stop();
				global::Match3.Game.Interface.Get<global::Match3.Game.Interfaces.IAnimationsQueue>().OnAnimationsDone += action;
			}
		}

		protected override void OnPlayerTurn()
		{
			base.OnPlayerTurn();
			timer.Start(OnPlayerTimeIsOver);
		}

		protected override void OnEnemyTurn()
		{
			base.OnEnemyTurn();
			timer.Start(OnEnemyTimeIsOver);
		}

		protected override float ExperienceMultiplier
		{
			get
			{
				var battleInfo = Local.InstancesSystem.Instance.CurrentBattleInfo;
				if (battleInfo == null)
				{
					return base.ExperienceMultiplier;
				}

				switch (Status)
				{
					case GameStatus.PlayerWin:
					case GameStatus.EnemyWin:
					case GameStatus.Draw:
						// Only final results are scaled. For example, with a base of 1 and a first
						// multiplier of 2, a first clear gives 2.
						return base.ExperienceMultiplier * (battleInfo.IsCompleted ? Settings.PvE.Instance.ExperienceRepeatMultiplier : Settings.PvE.Instance.ExperienceFirstMultiplier);
					default:
						return base.ExperienceMultiplier;
				}
			}
		}

		private void GenerateField()
		{
			var battleInfo = Local.InstancesSystem.Instance.CurrentBattleInfo;
			// A fixed layout is used only when battle info exists and RandomField is false.
			if (battleInfo != null && !battleInfo.RandomField)
			{
				Field.Generate(cell => battleInfo.CreateRune(cell.X, cell.Y, Field));
			}
			else
			{
				Field.Generate(false);
			}
		}
	}
}
