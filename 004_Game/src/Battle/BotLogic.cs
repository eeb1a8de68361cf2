/*
 * Drives a computer-controlled player in the match-3 battle through coroutines. SimpleLogic scores
 * the heroes on both sides, asks FindMoves for candidate swaps, and keeps either the best one by
 * weighted score or a random one. FindMoves tests each swap by briefly swapping runes on the live
 * game field and running combination detection, then swapping back. MoveInfo simulates what a swap
 * would destroy, including bonus chains and, on request, cascades on a copied field, and tallies
 * the result per hero class. The chosen move is either tapped at once or stored in
 * BotInfo.ComputedMove for the caller.
 */
using Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using Match3;
using Match3.Game.Interfaces;
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;
using Match3.Mechanics.Mechanics;
using Match3.Mechanics.Runes;

namespace Battle
{
  public static class BotLogic
  {
    /// <summary>
    /// Per-bot state shared between the caller and the coroutines: the player it acts for, its
    /// squad, the hero picked for a targeted ability, the running coroutine and the computed move.
    /// </summary>
    public sealed class BotInfo
    {
      public BotInfo()
      {
      }

      public Player player;
      public Hero[] squad;
      public HeroClass squadColor;
      /// <summary>
      /// Set only while ActivateAbilities waits to tap a target for a targeted ability, and cleared
      /// after that tap.
      /// </summary>
      public Hero selectedHero;
      /// <summary>
      /// Filled by SimpleLogic only when autoControl is false and a move was found. It is reset to
      /// null when each run starts, so null after a run means no move was found.
      /// </summary>
      public MoveInfo ComputedMove
      {
        get;
        internal set;
      }

      /// <summary>
      /// Holds the running bot coroutine. The coroutines set it to null when they find that
      /// Game.Instance is gone.
      /// </summary>
      public IEnumerator logic;

      /// <summary>
      /// Routes the tap through the IPlayer interface, as a human tap would be. It does nothing
      /// when no player is set.
      /// </summary>
      public void TapOnCell(Cell cell)
      {
        if(player != null)
        {
          (player as IPlayer).TapOnCell(cell);
        }
      }

      public void TapOnHero(Hero hero)
      {
        if(player != null)
        {
          Match3.Debug.MoveLog.Add("{0} tap on hero {1}", player, hero);
          (player as IPlayer).TapOnHero(hero);
        }
      }

      /// <summary>
      /// Public, read-only pair of cells handed back to callers. The scoring data stays in the
      /// private BotLogic.MoveInfo.
      /// </summary>
      public class MoveInfo
      {
        internal MoveInfo(Cell from, Cell to)
        {
          From = from;
          To = to;
        }

        public Cell From
        {
          get;
          private set;
        }

        public Cell To
        {
          get;
          private set;
        }
      }
    }

    /// <summary>
    /// One bot turn as a coroutine. It yields null between the candidate moves, so the search is
    /// spread over frames. findBestMove chooses between weighted best and random choice.
    /// autoControl chooses between tapping the move (with waits and surrender) and only storing it.
    /// Cascade simulation runs only when autoControl is false.
    /// </summary>
    public static IEnumerator SimpleLogic(BotInfo info, bool findBestMove = true, bool autoControl = true)
    {
      info.ComputedMove = null;
      // Bitwise union of all classes in the enemy squad, later used as the third-tier weight in
      // IsBetterThan.
      HeroClass enemyColor = HeroClass.None;
      Player enemy = Game.Instance.GetEnemyOf(info.player);
      if(enemy != null)
      {
        foreach(var hero in enemy.Squad)
        {
          if(hero != null)
          {
            enemyColor |= hero.Class;
          }
        }
      }
      IAnimationsQueue animQueue = Interface.Get<IAnimationsQueue>();
      if(autoControl)
      {
        yield return Wait(1.5f);
      }
      // Only heroes that still lack mana for their active ability count. Damage abilities go to
      // classPriority and all others go to classes.
      HeroClass classPriority = HeroClass.None;
      HeroClass classes = HeroClass.None;
      foreach(var hero in info.squad)
      {
        if(hero != null && hero.AbilityActive != null && hero.AbilityActive.ManaCost > hero.Mana)
        {
          if(hero.AbilityActive.IsDamage)
          {
            classPriority |= hero.Class;
          }
          else
          {
            classes |= hero.Class;
          }
        }
      }
      // If no non-damage hero needs mana, the damage heroes are moved down to the plain tier. A
      // lone needy group is then weighted 3, not 4.
      if(classes == HeroClass.None)
      {
        classes = classPriority;
        classPriority = HeroClass.None;
      }
      MoveInfo move = null;
      // Number of squad heroes per class, with every enum value preset to 0, so that MoveInfo can
      // multiply gains by hero count without missing keys.
      Dictionary<HeroClass, int> heroes = new Dictionary<HeroClass, int>();
      foreach(var type in Enum.GetValues(typeof(HeroClass)) as HeroClass[])
      {
        heroes.Add(type, 0);
      }
      foreach(var hero in info.squad)
      {
        if(hero != null)
        {
          heroes[hero.Class]++;
        }
      }
      // Avalanche (cascade) simulation is turned on only when the bot is not tapping the move
      // itself.
      var findMoves = FindMoves(classPriority | classes, heroes, !autoControl);
      if(findBestMove)
      {
        while(findMoves.MoveNext())
        {
          MoveInfo anotherMove = findMoves.Current as MoveInfo;
          // Strict comparison, so on a full tie the first move found, scanning bottom row first
          // and left to right, is kept.
          if(anotherMove != null && anotherMove.IsBetterThan(move, classPriority, classes, enemyColor))
          {
            move = anotherMove;
          }
          yield return null;
        }
      }
      else
      {
        // Random mode: once any beneficial move is seen, the earlier non-beneficial ones are
        // dropped and later ones are ignored. The pick is then uniform among beneficial moves if
        // any exist, otherwise among all moves.
        List<MoveInfo> moves = new List<MoveInfo>(50);
        bool beneficial = false;
        while(findMoves.MoveNext())
        {
          MoveInfo anotherMove = findMoves.Current as MoveInfo;
          if(anotherMove != null)
          {
            if(anotherMove.Beneficial)
            {
              if(!beneficial)
              {
                beneficial = true;
                moves.Clear();
              }
              moves.Add(anotherMove);
            }
            else if(!beneficial)
            {
              moves.Add(anotherMove);
            }
          }
          yield return null;
        }
        if(moves.Count > 0)
        {
          // Match3.Random.Range is used with the list count as the upper bound, the usual
          // exclusive-end pattern for picking an index.
          move = moves[Match3.Random.Range(0, moves.Count)];
        }
      }
      if(autoControl)
      {
        // The tap waits until running animations finish, so the move is not made on a field that
        // is still changing.
        while(!animQueue.AnimationsDone)
        {
          yield return null;
        }
      }
      if(Game.Instance == null)
      { // Для случая, если Игры уже нет, а бот всё ещё продолжает работу через короутину
        info.logic = null;
        yield break;
      }
      // The battle may have ended while the search ran over several frames. In that case the bot
      // stops without acting.
      if(Game.Instance == null || Game.Instance.Status != Game.GameStatus.Battle)
      {
        info.logic = null;
        yield break;
      }
      if(autoControl)
      {
        if(move != null)
        {
          try
          {
            // A swap is made as two taps: select the source cell, then the target cell.
            info.TapOnCell(move.From);
            info.TapOnCell(move.To);
          }
          catch(Exception e)
          {
            Match3.Debug.LogErrorF("Произошла ошибка при попытке сделать ход:\n{0}\nход из {1} в {2}\n{3}", e.ToString(), move.From, move.To, Game.Instance.Field);
          }
        }
        else
        {
          // With autoControl on, a field with no move at all makes the bot give up the battle.
          Game.Instance.PlayerSurrendered(info.player);
        }
      }
      else
      {
        if(move != null)
        {
          // A public BotInfo.MoveInfo is built from the private scored move, so callers see only
          // the two cells.
          info.ComputedMove = new BotInfo.MoveInfo(move.From, move.To);
        }
      }
    }

    /// <summary>
    /// Repeatedly fires the squad's ready active abilities in random order until none are left.
    /// Each hero is used at most twice per run of this coroutine. Nothing is used once 3 seconds or
    /// less remain on the game timer.
    /// </summary>
    private static IEnumerator ActivateAbilities(BotInfo info)
    {
      IAnimationsQueue animQueue = Interface.Get<IAnimationsQueue>();
      List<Hero> heroes = new List<Hero>(info.squad.Length);
      Dictionary<Hero, int> activations = new Dictionary<Hero, int>(heroes.Capacity);
      while(true)
      {
        heroes.Clear();
        if(Game.Instance.GameTimer.Duration - Game.Instance.GameTimer.Time > 3f)
        {
          for(int i = 0, l = info.squad.Length; i < l; i++)
          {
            Hero hero = info.squad[i];
            // Ready means the mana covers the cost and the mechanics are neither on cooldown nor
            // blocked.
            if(hero != null && hero.AbilityActive != null && hero.AbilityActive.Mechanics != null && hero.Mana >= hero.AbilityActive.ManaCost &&
            !hero.AbilityActive.Mechanics.OnCoolDown && !hero.AbilityActive.Mechanics.OnBlock)
            {
              if(!activations.ContainsKey(hero))
              {
                activations.Add(hero, 0);
              }
              // The per-hero counter caps use at two activations. Setting it to 2 elsewhere
              // removes a hero from the candidates for the rest of the run.
              if(activations[hero] < 2)
              {
                heroes.Add(hero);
              }
            }
          }
        }
        if(heroes.Count <= 0)
        {
          break;
        }
        // Orders the candidates by comparing fresh random values, so the hero at index 0 is picked
        // at random.
        heroes.Sort((Hero a, Hero b) => Match3.Random.value.CompareTo(Match3.Random.value));
        if(Game.Instance == null)
        {
          info.logic = null;
          yield break;
        }
        Player enemy = Game.Instance.GetEnemyOf(info.player);
        var hero = heroes[0];
        // A targeted ability needs a living enemy. Without one the hero is marked as used up, and
        // the loop picks again without waiting.
        if(hero.IsActiveAbilityParametrized)
        {
          bool target = false;
          for(int i = 0; i < enemy.Squad.Length; i++)
          {
            if(enemy.Squad[i] != null)
            {
              target = true;
              break;
            }
          }
          if(!target)
          {
            // Marking the hero as used up also ensures the loop ends, because otherwise this hero
            // would be chosen again forever.
            activations[hero] = 2;
            continue;
          }
        }
        while(!animQueue.AnimationsDone)
        {
          yield return null;
        }
        if(Game.Instance == null)
        {
          info.logic = null;
          yield break;
        }
        if(Game.Instance.Status != Game.GameStatus.Battle)
        {
          yield break;
        }
        info.TapOnHero(hero);
        if(hero.IsActiveAbilityParametrized)
        {
          // Publishing the selected hero during the pause lets other code see that the bot is
          // aiming. After 0.75 s a random non-null enemy is tapped as the target.
          info.selectedHero = hero;
          yield return Wait(0.75f);
          if(Game.Instance == null)
          {
            info.logic = null;
            yield break;
          }
          Hero parameter = null;
          // Ends because the check above found at least one non-null enemy slot.
          while(parameter == null)
          {
            parameter = enemy.Squad[Match3.Random.Range(0, enemy.Squad.Length)];
          }
          if(Game.Instance.Status != Game.GameStatus.Battle)
          {
            yield break;
          }
          info.TapOnHero(parameter);
          info.selectedHero = null;
          yield return WaitForAbilities();
        }
        // Counts the activation even for untargeted abilities, which get no extra wait before the
        // next pick.
        activations[hero]++;
      }
    }

    /// <summary>
    /// Visits every non-empty cell, bottom row first and left to right, and tests swapping it with
    /// the cell above and with the cell to the right, so each adjacent pair is tried once. Moves
    /// are yielded one by one. An exception in one direction is logged, and only that direction's
    /// moves are dropped.
    /// </summary>
    private static IEnumerator FindMoves(HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
    {
      Field field = Game.Instance.Field;
      foreach(int y in field.FromBottomToTop)
      {
        foreach(int x in field.FromLeftToRight)
        {
          Cell from = field.GetCell(x, y);
          if(from == null || from.IsEmpty)
          {
            continue;
          }
          List<MoveInfo> moves = new List<MoveInfo>();
          try
          {
            if(from.Above != null && !from.Above.IsEmpty)
            {
              GetMoves(from, from.Above, ref moves, classes, heroes, avalance);
            }
          }
          catch(Exception e)
          {
            Match3.Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e.ToString(), from, from.Above, field);
            moves.Clear();
          }
          foreach(var move in moves)
          {
            yield return move;
          }
          moves.Clear();
          try
          {
            if(from.Right != null && !from.Right.IsEmpty)
            {
              GetMoves(from, from.Right, ref moves, classes, heroes, avalance);
            }
          }
          catch(Exception e)
          {
            Match3.Debug.LogErrorF("Произошла ошибка в логике бота при рассчете хода:\n{0}\nХод из {1} в {2}\n{3}", e.ToString(), from, from.Right, field);
            moves.Clear();
          }
          foreach(var move in moves)
          {
            yield return move;
          }
        }
      }
    }

    /// <summary>
    /// Adds zero, one or two MoveInfo entries for swapping from with to. Swaps involving a super or
    /// bonus rune always count as moves in both directions, with no detection. Plain swaps count
    /// only if detection finds a combination.
    /// </summary>
    private static void GetMoves(Cell from, Cell to, ref List<MoveInfo> moves, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
    {
      if(Game.Instance == null)
      { // Для случая когда Игры уже нет, но ход продолжает рассчитываться через короутину
        return;
      }
      if(from.IsSuper || from.IsBonus || to.IsSuper || to.IsBonus)
      {
        moves.Add(new MoveInfo(from, to, classes, heroes, avalance));
        moves.Add(new MoveInfo(to, from, classes, heroes, avalance));
      }
      else
      {
        // The live game field is changed here and must be swapped back below. The try/catch
        // ensures that the wild reset and the swap back still run if Detect throws.
        Game.Instance.Field.SwapRunes(from, to);
        // Wild runes are set to class All for detection so they can complete a combination of any
        // colour. They are set to None again afterwards.
        if(from.Rune is RuneWild)
        {
          ((from.Rune) as RuneWild).Class = HeroClass.All;
        }
        if(to.Rune is RuneWild)
        {
          ((to.Rune) as RuneWild).Class = HeroClass.All;
        }
        try
        {
          List<Combination> combinations;
          List<Cell> sentencedCells;
          if(Game.Instance.Match3.Detect(out combinations, out sentencedCells))
          {
            moves.Add(new MoveInfo(from, to, combinations, sentencedCells, classes, heroes, avalance));
          }
        }
        catch(Exception e)
        {
          Match3.Debug.LogWarningF("Произошла ошибка в логике бота при определении комбинаций:{0}", e);
        }
        if(from.Rune is RuneWild)
        {
          ((from.Rune) as RuneWild).Class = HeroClass.None;
        }
        if(to.Rune is RuneWild)
        {
          ((to.Rune) as RuneWild).Class = HeroClass.None;
        }

        // Swapping the same pair again restores the original layout, so the field is unchanged
        // after the test.
        Game.Instance.Field.SwapRunes(from, to);
      }
    }

    private static WaitForSeconds WaitForAbilities()
    {
      return Wait();
    }

    /// <summary>
    /// Offline delay is 2.5 + r·2·(1 − 2t) seconds, with r random in [0,1] and t the normalized
    /// timer. At t = 0 it is 2.5–4.5 s, at t = 0.5 exactly 2.5 s, and at t = 0.75 it is 1.5–2.5 s.
    /// Online games always wait 1 s.
    /// </summary>
    private static WaitForSeconds Wait()
    {
      bool isOnline = Game.Instance is GameOnline;
      float time = !isOnline ? Match3.Random.value * 2f * (1f - (Game.Instance.GameTimer.NormalizedTime * 2f)) + 2.5f : 1f;
      return new WaitForSeconds(time);
    }

    private static WaitForSeconds Wait(float time)
    {
      return new WaitForSeconds(time);
    }

    /// <summary>
    /// Yield-able wait that keeps the coroutine suspended while func returns false. It finishes as
    /// soon as func returns true, or at once if func is null.
    /// </summary>
    internal class WaitEnumerator : IEnumerator
    {
      object IEnumerator.Current
      {
        get { return false; }
      }

      private Func<bool> func;

      public WaitEnumerator(Func<bool> func)
      {
        this.func = func;
      }

      bool IEnumerator.MoveNext()
      {
        return func != null && !func();
      }

      void IEnumerator.Reset()
      {
      }
    }

    /// <summary>
    /// Scored simulation of one swap. Destroyed holds a per-class gain built by AddDestroyed and
    /// the special rules, TotalDestroyed holds the raw count of destroyed cells, and Beneficial
    /// marks a move that makes a combination of a class the bot needs.
    /// </summary>
    private sealed class MoveInfo
    {
      /// <summary>
      /// Constructor for ordinary swaps that detection says make combinations. The destruction sets
      /// are filled first so that the optional cascade can start from them.
      /// </summary>
      public MoveInfo(Cell from, Cell to, List<Combination> combinations, List<Cell> sentencedCells, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
      {
        Initialize(from, to, classes, heroes);
        HashSet<Cell> destroyed;
        HashSet<Cell> ignoreMana;
        CalculateDestruction(Game.Instance.Field, combinations, sentencedCells, out destroyed, out ignoreMana);
        foreach(Combination combination in combinations)
        {
          // Any single combination of a needed class makes the move beneficial, whatever else it
          // destroys.
          if(classes.Contains(combination.Class))
          {
            Beneficial = true;
            break;
          }
        }
        if(avalance)
        {
          CalculateAvalance(Game.Instance.Field, destroyed, ignoreMana);
        }
      }

      /// <summary>
      /// Constructor for swaps involving a super or bonus rune. Beneficial stays false, so in
      /// random mode these compete only when no beneficial move exists.
      /// </summary>
      public MoveInfo(Cell from, Cell to, HeroClass classes, Dictionary<HeroClass, int> heroes, bool avalance)
      {
        Initialize(from, to, classes, heroes);
        HashSet<Cell> destroyed;
        HashSet<Cell> ignoreMana;
        CalculateDestruction(Game.Instance.Field, from, to, out destroyed, out ignoreMana);
        if(avalance)
        {
          CalculateAvalance(Game.Instance.Field, destroyed, ignoreMana);
        }
      }

      public Cell From
      {
        get;
        private set;
      }

      public Cell To
      {
        get;
        private set;
      }

      /// <summary>
      /// Keyed by every HeroClass value, including None and All, so IsBetterThan can index it for
      /// each enum value.
      /// </summary>
      public Dictionary<HeroClass, int> Destroyed
      {
        get;
        private set;
      }

      public int TotalDestroyed
      {
        get;
        private set;
      }

      public bool Beneficial
      {
        get;
        private set;
      }

      private HeroClass Classes
      {
        get;
        set;
      }

      private Dictionary<HeroClass, int> Heroes
      {
        get;
        set;
      }

      /// <summary>
      /// Weights each class's gain by 4 for priority classes, 3 for other needed classes, 2 for
      /// enemy classes and 1 otherwise. For example, 15 gain in a priority class (60) beats 25 in
      /// an unrelated class (25). Equal weights fall back to the larger TotalDestroyed, and a null
      /// rival always loses.
      /// </summary>
      public bool IsBetterThan(MoveInfo another, HeroClass classPriority, HeroClass classes, HeroClass enemyClasses)
      {
        if(another == null)
        {
          return true;
        }
        int weightCurrent = 0;
        int weightAnother = 0;
        foreach(var heroClass in Enum.GetValues(typeof(HeroClass)) as HeroClass[])
        {
          if(classPriority.Contains(heroClass))
          {
            weightCurrent += Destroyed[heroClass] * 4;
            weightAnother += another.Destroyed[heroClass] * 4;
          }
          else if(classes.Contains(heroClass))
          {
            weightCurrent += Destroyed[heroClass] * 3;
            weightAnother += another.Destroyed[heroClass] * 3;
          }
          else if(enemyClasses.Contains(heroClass))
          {
            weightCurrent += Destroyed[heroClass] * 2;
            weightAnother += another.Destroyed[heroClass] * 2;
          }
          else
          {
            weightCurrent += Destroyed[heroClass];
            weightAnother += another.Destroyed[heroClass];
          }
        }
        if(weightCurrent == weightAnother)
        {
          return TotalDestroyed > another.TotalDestroyed;
        }
        return weightCurrent > weightAnother;
      }

      /// <summary>
      /// Presets a 0 entry for every enum value, because AddDestroyed and the mana rule use += on
      /// keys that must already exist.
      /// </summary>
      private void Initialize(Cell from, Cell to, HeroClass classes, Dictionary<HeroClass, int> heroes)
      {
        From = from;
        To = to;
        Destroyed = new Dictionary<HeroClass, int>();
        TotalDestroyed = 0;
        Classes = classes;
        Heroes = heroes;
        foreach(var type in Enum.GetValues(typeof(HeroClass)) as HeroClass[])
        {
          Destroyed.Add(type, 0);
        }
      }

      #region Destruction
      /// <summary>
      /// Two passes over the combinations. The first adds the gain for off-class matches and
      /// reserves the centres of new specials. The second destroys cells and fires the specials.
      /// Sentenced cells are then destroyed as well.
      /// </summary>
      private void CalculateDestruction(Field field, List<Combination> combinations, List<Cell> sentencedCells, out HashSet<Cell> destroyed, out HashSet<Cell> ignoreMana)
      {
        destroyed = new HashSet<Cell>();
        ignoreMana = new HashSet<Cell>();
        for(int i = 0, l = combinations.Count; i < l; i++)
        {
          Combination combination = combinations[i];
          if(combination == null)
          {
            continue;
          }
          // A combination sharing no bit with the needed classes gives each non-needed class
          // (except All) the configured NonColorCombinationMana for each hero of that class. Its
          // cells go into ignoreMana, so they add no per-cell gain on top.
          if((Classes & combination.Class) == 0)
          {
            foreach(var type in Enum.GetValues(typeof(HeroClass)) as HeroClass[])
            {
              if((Classes & type) == 0 && type != HeroClass.All)
              {
                Destroyed[type] += SingletonBehaviour<Base.PlayerSettings>.Instance.NonColorCombinationMana * Heroes[type];
              }
            }
            foreach(var cell in combination.Cells)
            {
              if(cell != null && !cell.IsEmpty && !ignoreMana.Contains(cell))
              {
                ignoreMana.Add(cell);
              }
            }
          }
          switch(combination.Type)
          {
            case CombinationType.BonusLine:
            case CombinationType.BonusBomb:
            case CombinationType.Super:
              // Adding the centre in advance makes the per-cell pass skip it, so the special rune
              // being formed is neither counted nor fired as an ordinary cell.
              destroyed.Add(combination.Center);
              break;
          }
        }
        for(int i = 0, l = combinations.Count; i < l; i++)
        {
          Combination combination = combinations[i];
          if(combination == null)
          {
            continue;
          }
          foreach(var c in combination.Cells)
          {
            if(c != null && !c.IsEmpty)
            {
              CalculateDestruction(field, c, destroyed, ignoreMana);
            }
          }
          CalculateDestruction(field, combination.Center, destroyed, ignoreMana);
          switch(combination.Type)
          {
            // The centre is released again and then destroyed only through the special's own
            // effect. For a super, that effect is every rune of the combination's class.
            case CombinationType.Super:
              destroyed.Remove(combination.Center);
              CalculateDestructionForSuper(field, combination.Center, destroyed, combination.Class, ignoreMana);
              break;
            case CombinationType.BonusLine:
              destroyed.Remove(combination.Center);
              // A horizontal line combination fires a vertical line and the reverse. The centre
              // lies on that line, so it is counted there.
              if(combination.Axis == Axis.Horizontal)
              {
                CalculateDestructionForVertical(field, combination.Center, destroyed, ignoreMana);
              }
              else
              {
                CalculateDestructionForHorizontal(field, combination.Center, destroyed, ignoreMana);
              }
              break;
            case CombinationType.BonusBomb:
              destroyed.Remove(combination.Center);
              CalculateDestructionForBomb(field, combination.Center, destroyed, ignoreMana);
              break;
          }
        }
        // Sentenced cells come from detection, and they are destroyed through the same memoized
        // path, so they are never counted twice.
        if(sentencedCells != null)
        {
          for(int i = 0, l = sentencedCells.Count; i < l; i++)
          {
            CalculateDestruction(field, sentencedCells[i], destroyed, ignoreMana);
          }
        }
      }

      /// <summary>
      /// Scores a swap involving special runes by which pair it is: super+super, super+bonus,
      /// bonus+bonus, or super with a coloured rune. Any other pair, such as a bonus with a plain
      /// rune, leaves both sets empty and scores zero here.
      /// </summary>
      private void CalculateDestruction(Field field, Cell from, Cell to, out HashSet<Cell> destroyed, out HashSet<Cell> ignoreMana)
      {
        destroyed = new HashSet<Cell>();
        ignoreMana = new HashSet<Cell>();
        if(from.IsSuper && to.IsSuper)
        {
          CalculateDestructionSuperCombo(field, from, to, destroyed, ignoreMana);
        }
        else if(from.IsSuper && to.IsBonus || from.IsBonus && to.IsSuper)
        {
          CalculateDestructionSuperBonusCombo(field, !from.IsSuper ? to : from, !from.IsSuper ? from : to, destroyed, ignoreMana);
        }
        else if(from.IsBonus && to.IsBonus)
        {
          CalculateDestructionBonusCombo(field, from, to, destroyed, ignoreMana);
        }
        else if(from.IsSuper && to.HasColor || from.HasColor && to.IsSuper)
        {
          // The super destroys all runes of the class of the coloured cell it was swapped with.
          CalculateDestructionForSuper(field, !from.IsSuper ? to : from, destroyed, !from.IsSuper ? from.Class : to.Class, ignoreMana);
        }
      }

      /// <summary>
      /// Both supers count as None gain, then every non-empty cell is destroyed with bonus
      /// activation off, so bonuses on the board add nothing extra.
      /// </summary>
      private void CalculateDestructionSuperCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        destroyed.Add(from);
        destroyed.Add(to);
        AddDestroyed(HeroClass.None);
        AddDestroyed(HeroClass.None);
        TotalDestroyed += 2;
        field.ForEachNotEmptyCell(cell => CalculateDestruction(field, cell, destroyed, ignoreMana, false));
      }

      /// <summary>
      /// The caller passes the super as from and the bonus as to. The bonus's class then selects
      /// which coloured runes act as bombs or lines.
      /// </summary>
      private void CalculateDestructionSuperBonusCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        destroyed.Add(from);
        destroyed.Add(to);
        AddDestroyed(HeroClass.None);
        AddDestroyed(to.Class);
        TotalDestroyed += 2;
        if(to.Rune is RuneBonusBomb)
        {
          field.ForEachRune<RuneColored>(rune => CalculateDestructionForBomb(field, rune.Cell, destroyed, ignoreMana), to.Class);
        }
        else
        {
          // Alternates line direction over the matching runes: the 1st, 3rd and so on get a
          // vertical line, and the 2nd, 4th and so on a horizontal line.
          int counter = 0;
          field.ForEachRune<RuneColored>(rune =>
          {
            if((++counter) % 2 == 0)
            {
              CalculateDestructionForHorizontal(field, rune.Cell, destroyed, ignoreMana);
            }
            else
            {
              CalculateDestructionForVertical(field, rune.Cell, destroyed, ignoreMana);
            }
          }, to.Class);
        }
      }

      /// <summary>
      /// Two bonuses combine. Two bombs add their radii. A bomb with a line uses the bomb's radius
      /// on both axes. Two lines use both axes with radius 0. Any other pair keeps axis 0 and
      /// radius 0. The area is centred on to.
      /// </summary>
      private void CalculateDestructionBonusCombo(Field field, Cell from, Cell to, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        destroyed.Add(from);
        destroyed.Add(to);
        AddDestroyed(from.Class);
        AddDestroyed(to.Class);
        TotalDestroyed += 2;
        Axis axis = 0;
        int radius = 0;
        if(from.Rune is RuneBonusBomb)
        {
          if(to.Rune is RuneBonusBomb)
          {
            radius = ((from.Rune as RuneBonusBomb).Radius + (to.Rune as RuneBonusBomb).Radius);
          }
          else if(to.Rune is RuneBonusLine)
          {
            radius = (from.Rune as RuneBonusBomb).Radius;
            axis = Axis.Both;
          }
        }
        else if(from.Rune is RuneBonusLine)
        {
          if(to.Rune is RuneBonusBomb)
          {
            radius = (to.Rune as RuneBonusBomb).Radius;
            axis = Axis.Both;
          }
          else if(to.Rune is RuneBonusLine)
          {
            axis = Axis.Both;
          }
        }
        field.ForEachRune(to, axis, radius, rune =>
        {
          CalculateDestruction(field, rune.Cell, destroyed, ignoreMana);
        });
      }

      /// <summary>
      /// Memoized core: returns at once if the cell is already in destroyed. It adds the cell
      /// before firing any bonus, so chains of bonuses that reach each other end. Per-class gain is
      /// skipped for cells in ignoreMana, but TotalDestroyed always grows by one.
      /// </summary>
      private void CalculateDestruction(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana, bool allowBonusActivation = true)
      {
        if(destroyed.Contains(cell))
        {
          return;
        }
        destroyed.Add(cell);
        if(allowBonusActivation && cell.IsBonus)
        {
          if(cell.Rune is RuneBonusLine)
          {
            if((cell.Rune as RuneBonusLine).Axis == Axis.Horizontal)
            {
              CalculateDestructionForHorizontal(field, cell, destroyed, ignoreMana);
            }
            else
            {
              CalculateDestructionForVertical(field, cell, destroyed, ignoreMana);
            }
          }
          else if(cell.Rune is RuneBonusBomb)
          {
            CalculateDestructionForBomb(field, cell, destroyed, ignoreMana);
          }
        }
        if(!ignoreMana.Contains(cell))
        {
          AddDestroyed(cell.Class);
        }
        TotalDestroyed++;
      }

      /// <summary>
      /// Walks the whole row of the cell. A super met on the way destroys the class of the line's
      /// source cell instead of being handled as a plain cell.
      /// </summary>
      private void CalculateDestructionForHorizontal(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        for(int i = 0, l = field.Width; i < l; i++)
        {
          Cell other = field.GetCell(i, cell.Y);
          if(other == null || other.IsEmpty)
          {
            continue;
          }
          if(other.IsSuper)
          {
            CalculateDestructionForSuper(field, other, destroyed, cell.Class, ignoreMana);
          }
          else
          {
            CalculateDestruction(field, other, destroyed, ignoreMana);
          }
        }
      }

      private void CalculateDestructionForVertical(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        for(int i = 0, l = field.Height; i < l; i++)
        {
          Cell other = field.GetCell(cell.X, i);
          if(other == null || other.IsEmpty)
          {
            continue;
          }
          if(other.IsSuper)
          {
            CalculateDestructionForSuper(field, other, destroyed, cell.Class, ignoreMana);
          }
          else
          {
            CalculateDestruction(field, other, destroyed, ignoreMana);
          }
        }
      }

      /// <summary>
      /// Uses the cell's own bomb radius when it holds a bomb rune. Otherwise, for example at a
      /// combination centre where the bomb is only being formed, it uses the radius from the shared
      /// RuneBonusBomb settings.
      /// </summary>
      private void CalculateDestructionForBomb(Field field, Cell cell, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        int radius = cell.Rune is RuneBonusBomb ? (cell.Rune as RuneBonusBomb).Radius : SingletonBehaviour<Base.RuneBonusBomb>.Instance.Radius;
        field.ForEachRune(cell, Axis.None, radius, rune =>
        {
          if(rune is RuneSuper)
          {
            CalculateDestructionForSuper(field, rune.Cell, destroyed, cell.Class, ignoreMana);
          }
          else
          {
            CalculateDestruction(field, rune.Cell, destroyed, ignoreMana);
          }
        });
      }

      /// <summary>
      /// The super counts toward TotalDestroyed but adds no class gain itself. Every coloured rune
      /// of the given class is then destroyed through the memoized path.
      /// </summary>
      private void CalculateDestructionForSuper(Field field, Cell cell, HashSet<Cell> destroyed, HeroClass @class, HashSet<Cell> ignoreMana)
      {
        if(destroyed.Contains(cell))
        {
          return;
        }
        destroyed.Add(cell);
        TotalDestroyed++;
        // For class All, the class with the middle rune count is chosen. Equal counts are moved up
        // to the next free key: counts 5, 5 and 3 become keys 5, 6 and 3. With three keys, index
        // 3/2 = 1 takes key 5.
        if(@class == HeroClass.All)
        {
          SortedList<int, HeroClass> classes = new SortedList<int, HeroClass>();
          foreach(var type in Enum.GetValues(typeof(HeroClass)) as HeroClass[])
          {
            if(type != HeroClass.All && type != HeroClass.None)
            {
              int count = field.RunesCount(type, false);
              while(classes.ContainsKey(count))
              {
                ++count;
              }
              classes.Add(count, type);
            }
          }
          @class = classes[classes.Keys[classes.Count / 2]];
        }
        field.ForEachRune<RuneColored>(rune => CalculateDestruction(field, rune.Cell, destroyed, ignoreMana), @class);
      }
      #endregion

      /// <summary>
      /// Simulates cascades on a copied field. It removes the destroyed cells, drops each empty
      /// cell's nearest rune above into it, detects again, and recurses while combinations appear.
      /// Each level adds to the same Destroyed and TotalDestroyed, so a chain's gains add up.
      /// </summary>
      private void CalculateAvalance(Field gameField, HashSet<Cell> destroyed, HashSet<Cell> ignoreMana)
      {
        Field field = new Field(gameField.Width, gameField.Height, gameField.Tutorial);
        field.Generate(gameField);
        // Only cells that belong to the source field are mirrored onto the copy by coordinates.
        // Cells from any other field are skipped.
        foreach(Cell cell in destroyed)
        {
          if(cell.Field == gameField)
          {
            field.Destroy(field.GetCell(cell.X, cell.Y));
          }
        }
        foreach(Cell cell in field.Cells)
        {
          if(cell.IsEmpty)
          {
            for(Cell other = cell.Above; other != null; other = other.Above)
            {
              if(!other.IsEmpty)
              {
                field.SwapRunes(cell, other);
                break;
              }
            }
          }
        }
        List<Combination> combinations;
        List<Cell> sentencedCells;
        field.Mechanics.Detect(out combinations, out sentencedCells);
        if(combinations.Count > 0)
        {
          // The out parameters are reused for this level's results, which then become the input of
          // the next recursive level.
          CalculateDestruction(field, combinations, sentencedCells, out destroyed, out ignoreMana);
          CalculateAvalance(field, destroyed, ignoreMana);
        }
      }

      /// <summary>
      /// Gain rule: a None cell adds 1 to the None bucket, and a cell whose class intersects the
      /// needed classes adds 5, so a three-rune match of a needed class gives 15. Cells of other
      /// classes add nothing here.
      /// </summary>
      private void AddDestroyed(HeroClass @class)
      {
        if(@class == HeroClass.None)
        {
          Destroyed[HeroClass.None]++;
        }
        else if(Classes.Intersects(@class))
        {
          Destroyed[@class] += 5;
        }
      }
    }
  }
}
