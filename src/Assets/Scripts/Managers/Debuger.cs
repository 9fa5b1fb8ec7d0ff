/*
 * Wraps Unity's Debug logging behind a static switch: every overload does nothing unless EnableLog
 * is true, and the one-argument forms forward with a null context.
 */
using System;
using UnityEngine;

namespace MyDebuger
{
	public class Debuger 
	{
		/// <summary>
		/// Off by default, so all logging here stays silent until something sets it.
		/// </summary>
		public static bool EnableLog = false;
        public static void  LogWS(object message)
        {
            // Prepends a fixed tag and goes through the same switch.
            Log("dranolio log: " + message);
        }

		public static void Log (object message)
		{
			Log (message, null);
		}
		
		public static void Log(object message, UnityEngine.Object context)
		{
			if(EnableLog)
				Debug.Log(message, context);
		}
		
		public static void LogError(object message)
		{
			LogError(message, null);
		}
		
		public static void LogError(object message, UnityEngine.Object context)
		{
			if(EnableLog)
				Debug.LogError(message, context);
		}
		
		public static void LogWarning(object message)
		{
			LogWarning(message, null);
		}
		
		public static void LogWarning(object message, UnityEngine.Object context)
		{
			if(EnableLog)
				Debug.LogWarning(message, context);
		}
	}
}
