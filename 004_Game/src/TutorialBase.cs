/*
 * Static helpers for skipping the tutorial and checking how much of it the player has seen.
 */
using System;
using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{
  /// <summary>
  /// Marks the tutorial completed, opens everything in player info and completes every tutorial
  /// area. It then runs each tutorial's own Skip and reports every analytics tutorial step.
  /// </summary>
  public static void Skip()
  {
    Local.PlayerProgress.Instance.Tutorial.CurrentState = Tutorial.State.Completed;
    Local.PlayerProgress.Instance.Info.OpenAll();

    for (int i = 0, count = SingletonBehaviour<Local.AreaSystem>.Instance.Count; i < count; i++)
    {
      var area = SingletonBehaviour<Local.AreaSystem>.Instance.GetByIndex(i);
      if (area.IsTutorial)
        area.Complete(1);
    }

    // Only direct subclasses of TutorialBase in this assembly are found. Their Skip must be a
    // non-public static method called with no arguments, and a type without one is passed over.
    foreach (var type in System.Reflection.Assembly.GetAssembly(typeof(TutorialBase)).GetTypes())
      if (type.BaseType == typeof(TutorialBase))
        Skip(type);

    //Что бы не пришлось проигрывать тутор еще раз при определенном условии
    foreach (GameAnalyticsTracker.TutorialSteps step in Enum.GetValues(typeof(GameAnalyticsTracker.TutorialSteps)))
    { //Эта дрянь пишет в локальный список пройденых шагов что он пройден.
      //Это может привезти к проблеме в момент когда игрок пойдет в
      //меню и выберит гайд для новичков и т.п. эта гадость - гадит ему там.
      GameAnalyticsTracker.TutorialStep(step);
    }
  }

  private static void Skip(Type tutorial)
  {
    var skipMethod = tutorial.GetMethod("Skip",
      System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

    if (skipMethod != null)
      skipMethod.Invoke(null, null);
  }

  /// <summary>
  /// Counts as partial once the PortalInfo trigger has been shown.
  /// </summary>
  public static bool IsTutorialPartiallyCompleted()
  {
    return TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.PortalInfo);
  }

  /// <summary>
  /// Requires every hero tutorial except SwipePages and every trigger type to have been shown, with
  /// the Hub trigger checked once per game activity. The first missing one is logged and makes the
  /// result false.
  /// </summary>
  public static bool IsTutorialFullyCompleted()
  {
    foreach (TutorialHeroes.TutorialType type in Enum.GetValues(typeof(TutorialHeroes.TutorialType)))
    {
      if (!TutorialHeroes.IsShowed(type))
      {
        if(type != TutorialHeroes.TutorialType.SwipePages)
        {
          Debug.LogWarning("Trigger not showed: " + type);
          return false;
        }
      }
    }

    foreach (TutorialTriggers.TutorialType type in Enum.GetValues(typeof(TutorialTriggers.TutorialType)))
    {
      if (type == TutorialTriggers.TutorialType.Hub)
      {
        foreach (Local.PlayerProgress.GameActivities.Activity activity in
          Enum.GetValues(typeof(Local.PlayerProgress.GameActivities.Activity)))
        {
          if (!TutorialTriggers.IsShowed(TutorialTriggers.TutorialType.Hub, activity))
          {
            Debug.LogWarning("Trigger not showed: " + activity);
            return false;
          }
        }        
      }
      else if (!TutorialTriggers.IsShowed(type))
      {
        Debug.LogWarning("Trigger not showed: " + type);
        return false;
      }
    }

    return true;
  }
}
