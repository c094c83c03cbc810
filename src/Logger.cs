/*
 * Debug and Info discard their messages, while Warning and Error write to the Unity console. Error
 * and Exception also keep the latest message in lastError, and Exception appends the exception
 * type and stack trace to it.
 */
using System;

public class Logger {

    public static string lastError = string.Empty;
    
    public static void Debug(string message) {
	}

	public static void Info(string message, string textColor = "cyan") {
	}

	public static void Warning(string message) {
		UnityEngine.Debug.LogWarning(message);
	}

	public static void Error(string message) {
        lastError = message;
        UnityEngine.Debug.LogError(message);
	}
    
	public static void Exception (Exception e)
	{
		Error(e.Message);
		UnityEngine.Debug.LogException(e);
        lastError += "\n" + e.GetType() + "\n" + e.StackTrace;
	}
}
