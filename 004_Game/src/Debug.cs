/*
 * Replaces UnityEngine.Debug for code that does not qualify the name. Log calls gain a UTC
 * timestamp prefix, context arguments are dropped, and the line-drawing and break calls do
 * nothing. A nested MoveLog collects text lines in memory.
 */
using System;
using System.Text;
using UnityEngine;

public static class Debug
{    
    private static string Timestamp
    {
        get
        {
            DateTime clock = DateTime.UtcNow;
            // Example: 09:05:03 and 42 ms give "09:05:03:0042 :: ", with milliseconds padded to
            // four digits.
            return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D4} :: ", clock.Hour, clock.Minute, clock.Second, clock.Millisecond);
        }
    }

	public static void Log ( string message )
	{
		UnityEngine.Debug.Log(Timestamp + message);
	}
    public static void LogF(string format, params object[] args)
    {
		Log(string.Format(format, args));
    }

	public static void LogError ( string message )
	{
		UnityEngine.Debug.LogError(Timestamp + message);
	}
	public static void LogErrorF (string format, params object[] args)
	{
		LogError(string.Format(format, args));
	}
	
	public static void LogWarning ( string message )
	{
		UnityEngine.Debug.LogWarning(Timestamp + message);
	}
	public static void LogWarningF (string format, params object[] args)
	{
		LogWarning(string.Format(format, args));
	}



	/// <summary>
	/// The context is ignored, and the message is logged as by the one-argument overload.
	/// </summary>
	public static void Log ( string message , UnityEngine.Object context )
	{
		Log(message);
	}
	public static void LogError ( string message, UnityEngine.Object context )
	{
		LogError(message);
	}	
	public static void LogWarning ( string message, UnityEngine.Object context )
	{
		LogWarning(message);
	}


	public static void	DrawLine( Vector3 a, Vector3 b) { }
	public static void	DrawLine( Vector3 a, Vector3 b, Color color ) { }
	
	public static void	DrawLine( Vector2 a, Vector2 b) { }
	public static void	DrawLine( Vector2 a, Vector2 b, Color color ) { }
    
    

    public static void Break()
    {
    }
    public static void Break(string message)
    {
    }
    public static void Break(string message, UnityEngine.Object context)
    {
    }
    public static void BreakF(string format, params object[] args)
    {
    }

    /// <summary>
    /// A single static buffer for the whole app. Add skips null or empty moves, and Get returns
    /// everything added since the last Clear.
    /// </summary>
    public static class MoveLog
    {
        static StringBuilder log = new StringBuilder();

        public static void Add(string move)
        {
            if (!string.IsNullOrEmpty(move))
                log.AppendLine(move);
        }

        public static string Get()
        {
            return log.ToString();
        }

        public static void Clear()
        {
            // Setting Length to 0 empties the builder while keeping its allocated capacity.
            log.Length = 0;
        }
    }
}
