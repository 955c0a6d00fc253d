/*
 * Provides two internal helpers: one parses ISO 8601 text into a DateTime, reporting empty or
 * unparsable input through a false result and the empty date, and one returns an object's full
 * type name.
 */
using System;

using SBDataStorage;
using SBGoogleOAuth;
using SBStrUtils;
using SBHTTPConsts;
using SBJSON;
using SBDateUtils;

namespace SBOneDriveDataStorageV1 {
	/// <summary>
	/// __Global class.
	/// </summary>
	public class __Global {
		internal static bool TryParseISO8601Time(string value, out DateTime result)
		{
			if (SBStrUtils.__Global.StringIsEmpty(value))
			{
				result = SBDateUtils.__Global.EmptyDateTime();
				return false;
			}

			try
			{
				result = SBDateUtils.__Global.ISO8601TimeToDateTime(value);
				return true;
			}
			catch (Exception E)
			{
				// When DefaultExceptionHandler returns true, the caught exception is rethrown with
				// its stack intact.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				else
				{
					result = SBDateUtils.__Global.EmptyDateTime();
					return false;
				}
			}
		}

		internal static string GetTypeName(object value)
		{
			// Null input gives the literal text NULL rather than throwing.
			if (value == null)
				return "NULL";
			else
				 return value.GetType().FullName;
		}
	}

	/// <summary>
	/// Unit class.
	/// </summary>
	public class Unit : __Global
	{
	}
}
