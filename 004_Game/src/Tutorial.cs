/*
 * Tracks tutorial progress in memory as a State that advances FirstBattle, SecondBattle,
 * FinalWords, then Completed. Reading CurrentState checks a string saved under PREFS_KEY, matches
 * it case-insensitively to a State name, adopts it and schedules the key for deletion. Nothing
 * here writes a state back to prefs.
 */
using System;
using Match3;
using Match3.Common;
using Game.Common;

public class Tutorial
{
    private const string PREFS_KEY = "TUTORIAL_STATE";
    
    /// <summary>
    /// The numeric values do not follow step order, because FinalWords (3) comes before Completed
    /// (2). Do not compare states by number.
    /// </summary>
    public enum State 
    {
        FirstBattle = 0,
        SecondBattle = 1, 
        Completed = 2,
        FinalWords = 3
    }


    private State state;


    public State CurrentState
    {
        get
        {
            // A saved string that matches no State leaves state unchanged, but the key is still
            // scheduled for deletion.
            var saveState = PlayerPrefs.GetString(PREFS_KEY, string.Empty).ToLower();
            if (!string.IsNullOrEmpty(saveState))
            {
                foreach (State s in Enum.GetValues(typeof(State)) as State[])
                {
                    if (s.ToString().ToLower().Equals(saveState))
                    {
                        state = s;
                        break;
                    }
                }
                Match3.PlayerPrefs.DeleteKeyPostoponed(PREFS_KEY);
            }
            return state;
        }
        set { state = value; }
    }
    
    public bool IsComplete
    {
        get { return CurrentState == State.Completed; }
    }

    public void SetComplete()
    {
        CurrentState = State.Completed;
    }
    
    /// <summary>
    /// Each call moves one step forward. Completed is terminal, so further calls do nothing.
    /// </summary>
    public void NextStep()
    {
        if (IsComplete)
            return;

        if (CurrentState == State.FirstBattle)
            CurrentState = State.SecondBattle;

        else if (CurrentState == State.SecondBattle)
            CurrentState = State.FinalWords;

        else if (CurrentState == State.FinalWords)
            CurrentState = State.Completed;
    }

    public void Skip()
    {
        CurrentState = State.Completed;
    }
}
