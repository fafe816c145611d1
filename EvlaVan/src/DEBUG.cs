/*
 * Sends diagnostic text to the Windows debug output and an ETW log, but only when
 * MAIN._EnableFileLogging is exactly 1.
 */
using System;

namespace EvlaVan
{
	internal class DEBUG
	{
		static int[] levels = { };

		public static void SET_LEVELS(int[] array)
		{
			levels = array;
		}

		public static void SET_LEVELS_ALL()
		{
			levels = new int[] { 101, 102, 106, 107, 108, 109, 110, 111, 112, 113, 114, 200 };
		}

		public static void DEBUG_OUT(int level, String message)
		{
			if (1 == MAIN._EnableFileLogging)
			{
				// A message that already starts with DbgHdr, as LogException builds it, is sent
				// unchanged so the header is not doubled.
				if (message.StartsWith(MAIN.DbgHdr))
				{
					NativeMethods.OutputDebugString(message);
					ETWLogger.Log.Message(message);
				}
				else
				{
					NativeMethods.OutputDebugString(MAIN.DbgHdr + message);
					ETWLogger.Log.Message(MAIN.DbgHdr + message);
				}
			}
		}

		public static void LogException(String prefix, System.Exception e)
		{
			DEBUG_OUT(102, MAIN.DbgHdr + prefix + " EXCEPTION - " + e.Message + "\n");
		}
	}
}
