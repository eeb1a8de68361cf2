/*
 * Two player controllers for a battle. PlayerControls links its input switch to the shared
 * IControls interface: input is turned on at the start of its turn and off when the enemy's turn
 * begins. In an offline session it also saves the local player's progress when the battle starts,
 * and it runs bot logic on each of its turns. PlayerControlsBot always drives its turns with a bot
 * coroutine. It aborts that coroutine when the enemy's turn begins.
 */
using Match3;
using Match3.Common;
using Match3.Field;
using Match3.Game.Interfaces;
using Match3.Game.Utils;
using Interface = Match3.Game.Interface;

namespace Game.Battle
{
  using Coroutiner = Match3.Game.Utils.Coroutiner;

  public class PlayerControls : Player
  {
    private BotLogic.BotInfo botInfo = null;

    /// <summary>
    /// Input starts off and is only turned on in YourTurn.
    /// </summary>
    public PlayerControls(Local.PlayerProgress player) : base(player)
    {
      IsInputEnabled = false;
      if (Session.Instance is GameOffline)
        Session.Instance.OnBattleStart += () =>
        {
          // Only the progress object that is the local player's own instance is saved, so an
          // opponent built from other progress data is not written.
          if (player == Local.PlayerProgress.Instance) player.Save();
        };

      if (Session.Instance is GameOffline)
      {
        botInfo = new BotLogic.BotInfo();
        botInfo.player = this;
        botInfo.logic = null;
        botInfo.selectedHero = null;
        botInfo.squad = Squad;
        botInfo.squadColor = HeroClass.None;
        // squadColor is the OR of every hero's class. For example, heroes of classes A and B with
        // one empty slot give A | B, because null slots are skipped.
        for (int i = 0, n = Squad.Length; i < n; i++)
        {
          var hero = Squad[i];
          if (hero != null)
            botInfo.squadColor |= hero.Class;
        }
      }
    }


    /// <summary>
    /// Reads and writes the one IControls instance, so any PlayerControls that sets this switches
    /// the same controls.
    /// </summary>
    public override bool IsInputEnabled
    {
      get => Interface.Get<IControls>().Enabled;
      set => Interface.Get<IControls>().Enabled = value;
    }
    public BotLogic.BotInfo BotInfo => botInfo;

    public void TapOnCell(Cell cell)
    {
      base.TapOnCell(cell);
    }

    public void TapOnHero(Hero hero)
    {
      base.TapOnHero(hero);
    }

    public override void YourTurn()
    {
      // Input is enabled before base.YourTurn runs.
      IsInputEnabled = true;
      base.YourTurn();

      if (botInfo != null)
        Coroutiner.Global.Start(BotLogic.SimpleLogic(botInfo,
          !Local.PlayerProgress.Instance.Tutorial.IsComplete, false));
    }

    public override void TurnOfTheEnemy()
    {
      base.TurnOfTheEnemy();
      IsInputEnabled = false;
    }
  }

  public class PlayerControlsBot : PlayerControls
  {
    /// <summary>
    /// This field hides the base class field, so the bot coroutine and the selected hero are
    /// tracked here, apart from the base's offline bot state.
    /// </summary>
    private BotLogic.BotInfo botInfo = null;

    public PlayerControlsBot(Local.PlayerProgress player) : base(player)
    {
      botInfo = new BotLogic.BotInfo();
      botInfo.player = this;
      botInfo.logic = null;
      botInfo.selectedHero = null;
      botInfo.squad = Squad;
      botInfo.squadColor = HeroClass.None;
      for (int i = 0, n = Squad.Length; i < n; i++)
      {
        var hero = Squad[i];
        if (hero != null)
          botInfo.squadColor |= hero.Class;
      }
    }

    public override void YourTurn()
    {
      base.YourTurn();
      // The coroutine is kept in botInfo.logic so that TurnOfTheEnemy can abort it.
      Coroutiner.Global.Start(botInfo.logic = BotLogic.SimpleLogic(botInfo, true, true));
    }

    public override void TurnOfTheEnemy()
    {
      base.TurnOfTheEnemy();
      // A hero the bot still has selected is tapped once more and then cleared, so it is not
      // carried into the next turn.
      if (botInfo.selectedHero != null)
      {
        TapOnHero(botInfo.selectedHero);
        botInfo.selectedHero = null;
      }
      if (botInfo.logic != null)
      {
        Coroutiner.Global.Abort(botInfo.logic);
        botInfo.logic = null;
      }
    }

    public new void TapOnCell(Cell cell)
    {
      base.TapOnCell(cell);
    }

    public new void TapOnHero(Hero hero)
    {
      base.TapOnHero(hero);
    }
  }
}
