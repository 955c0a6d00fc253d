/*
 * Converts strings into typed values: ISO 8601 text into a DateTime, quota-state and drive-type
 * words into enum members, and any object into its type name. Each converter returns true only for
 * a recognised value. Otherwise it returns false and still sets the out parameter to a fallback:
 * the empty date, or the enum's Unknown member.
 */
using System;

namespace SBOneDriveDataStorage
{
	public class __Global
	{
		internal static bool StrToDateTime(string V, out DateTime N)
		{
			// Empty input is turned away before parsing, so it yields the empty date and false
			// rather than an exception.
			if (SBStrUtils.__Global.StringIsEmpty(V))
			{
				N = SBDateUtils.__Global.EmptyDateTime();
				return false;
			}
			
			try
			{
				N = SBDateUtils.__Global.ISO8601TimeToDateTime(V);
				return true;
			}
			catch(Exception E)
			{
				// When DefaultExceptionHandler returns true, the original exception is rethrown.
				// Otherwise a parse failure is reported like empty input: false with the empty
				// date.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				
				N = SBDateUtils.__Global.EmptyDateTime();
				return false;
			}
		}
		
		internal static bool StrToQuotaState(string V, out TSBOneDriveQuotaState N)
		{
			if (SBStrUtils.__Global.StringEquals(V, "normal", true))
			{
				N = TSBOneDriveQuotaState.odqNormal;
				return true;
			}
			else
				if (SBStrUtils.__Global.StringEquals(V, "nearing", true))
				{
					N = TSBOneDriveQuotaState.odqNearing;
					return true;
				}
				else
					if (SBStrUtils.__Global.StringEquals(V, "critical", true))
					{
						N = TSBOneDriveQuotaState.odqCritical;
						return true;
					}
					else
						if (SBStrUtils.__Global.StringEquals(V, "exceeded", true))
						{
							N = TSBOneDriveQuotaState.odqExceeded;
							return true;
						}
						else
						{
							// Any string not listed above, including an empty one, ends here and
							// gives odqUnknown with false.
							N = TSBOneDriveQuotaState.odqUnknown;
							return false;
						}
		}
		
		internal static bool StrToDriveType(string V, out TSBOneDriveDriveType N)
		{
			if (SBStrUtils.__Global.StringEquals(V, "personal", true))
			{
				N = TSBOneDriveDriveType.odtPersonal;
				return true;
			}
			else
				if (SBStrUtils.__Global.StringEquals(V, "business", true))
				{
					N = TSBOneDriveDriveType.odtBusiness;
					return true;
				}
				else
					if (SBStrUtils.__Global.StringEquals(V, "documentLibrary", true))
					{
						N = TSBOneDriveDriveType.odtDocumentLibrary;
						return true;
					}
					else
					{
						// As with quota states, an unmatched string gives the Unknown member, so
						// callers can tell it apart from a real drive type by the false result.
						N = TSBOneDriveDriveType.odtUnknown;
						return false;
					}
		}
		
		internal static string ClassNameOf(object V)
		{
			// A null object yields the text "NULL" instead of a NullReferenceException from
			// GetType.
			if (V == null)
				return "NULL";
			else
				return V.GetType().FullName;
		}
	}
	
	public class Unit : __Global
	{
	}
}
