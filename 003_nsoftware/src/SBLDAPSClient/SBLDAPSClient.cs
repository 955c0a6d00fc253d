/*
 * Shared LDAP client helpers and a text search-filter builder. __Global exposes enum values as
 * constants, the default LDAP port 389, a process-wide tick counter and a delimiter split.
 * TElLDAPSSearchFilter adds conditions one by one into an unfinished filter string under "&" or
 * "|". It wraps the string in a new group when the operator changes, and ToString closes the
 * string.
 */
using System;
using SBASN1Tree;
using SBLists;
using SBStrUtils;
using SBStringList;
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBTypes;
using SBX509;
using SBHTTPSClient;
using SBWinCertStorage;
using SBMIME;
using SBCustomCertStorage;
using SBMessages;
using SBDumper;
using SBLDAPSClient;
using SBLDAPSCore;
using SBPKCS7;
using SBSSLClient;
using SBSSLServer;

namespace SBLDAPSClient
{
	public class __Global
	{
		public const TSBLDAPAuthenticationType autSimple = SBLDAPSClient.TSBLDAPAuthenticationType.autSimple;
		public const TSBLDAPAuthenticationType autSASL = SBLDAPSClient.TSBLDAPAuthenticationType.autSASL;
		public const TSBLDAPSEquality leEqual = SBLDAPSClient.TSBLDAPSEquality.leEqual;
		public const TSBLDAPSEquality leNotEqual = SBLDAPSClient.TSBLDAPSEquality.leNotEqual;
		public const TSBLDAPSEquality leAny = SBLDAPSClient.TSBLDAPSEquality.leAny;
		public const TSBLDAPSEquality leContains = SBLDAPSClient.TSBLDAPSEquality.leContains;
		public const TSBLDAPSEquality leDoesNotContain = SBLDAPSClient.TSBLDAPSEquality.leDoesNotContain;
		public const TSBLDAPSEquality leLessOrEqual = SBLDAPSClient.TSBLDAPSEquality.leLessOrEqual;
		public const TSBLDAPSEquality leGreaterOrEqual = SBLDAPSClient.TSBLDAPSEquality.leGreaterOrEqual;
		public const TSBLDAPSEquality leApproximately = SBLDAPSClient.TSBLDAPSEquality.leApproximately;
		public const TSBLDAPSLogicalOperator loAnd = SBLDAPSClient.TSBLDAPSLogicalOperator.loAnd;
		public const TSBLDAPSLogicalOperator loOr = SBLDAPSClient.TSBLDAPSLogicalOperator.loOr;
		public const int SB_LDAP_PORT = 389;
		
		internal static long G_TickCounter = 0;
		
		
		internal static void TickCounter()
		{
			// Increment is not atomic, so concurrent callers can lose counts.
			G_TickCounter++;
		}
		
		
		/// <summary>
		/// Appends the fields of InStr split at Delim to List, dropping any character found in
		/// Skip. With "a,b,,c" and delimiter ',', the list gets "a", "b", "" and "c". A trailing
		/// delimiter does not add a final empty field, and a null InStr adds nothing.
		/// </summary>
		internal static void Split(string InStr, char Delim, char[] Skip, ref SBStringList.TElStringList List)
		{
			
			int I = 0;
			string T = "";
			int Len = (InStr != null) ? InStr.Length : 0;
			for (I = 0; I <= Len - 1; I++)
			{
				if (ContainsChar(InStr[I], Skip))
				{
				}
				else if (InStr[I] == Delim)
				{
					List.Add(T);
					T = "";
				}
				else
				{
					T += new string(InStr[I], 1);
					// Flushing at the last character and again after the loop covers both endings:
					// one ending in an ordinary character, and one ending in a skipped character
					// after a pending field.
					if (I == Len - 1)
					{
						List.Add(T);
						T = "";
					}
				}
			}
			if (T != "")
			{
				List.Add(T);
			}
		}
		
		/// <summary>
		/// Linear scan; a null array contains nothing.
		/// </summary>
		internal static bool ContainsChar(char C, char[] Arr)
		{
			int I = 0;
			bool Result = false;
			for (I = 0; I <= ((Arr != null) ? (((Array)Arr).Length - 1) : -1); I++)
			{
				if (Arr[I] == C)
				{
					Result = true;
					return Result;
				}
			}
			return Result;
		}
	}
	
	public class TElLDAPSSearchFilter : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Operator of the outermost group so far; a differing operator on the next condition
		/// triggers wrapping.
		/// </summary>
		internal TSBLDAPSLogicalOperator FLastOperator;
		
		/// <summary>
		/// Kept without its final ")" until ToString, so that conditions can still be appended.
		/// </summary>
		internal string FFilter;
		
		internal int FCount;
		
		
		internal bool GetEmpty()
		{
			bool Result = FCount == 0;
			return Result;
		}
		
		
		public TElLDAPSSearchFilter() : base()
		{
			FCount = 0;
		}
		
		public TElLDAPSSearchFilter(TSBLDAPSLogicalOperator LogicalOperator, string Attribute, TSBLDAPSEquality Equality, string Value) : base()
		{
			FCount = 0;
			AddCondition(LogicalOperator, Attribute, Equality, Value);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public bool IsEmpty
		{
			get { return GetEmpty(); }
		}
		
		public override string ToString()
		{
			string Result;
			// With no conditions the result is empty text. With one condition, "(&(cn=x)" of
			// length 8 loses its two-character prefix and gives "(cn=x)". With more conditions,
			// the closing ")" is appended.
			if (FCount == 0)
			{
				Result = "";
			}
			else
			{
				if (FCount == 1)
				{
					Result = SBStrUtils.__Global.StringSubstring(FFilter, 2, ((FFilter != null) ? FFilter.Length : 0) - 2);
				}
				else
				{
					Result = this.FFilter + ")";
				}
			}
			return Result;
		}
		
		public void AddCondition(TSBLDAPSLogicalOperator LogicalOperator, string Attribute, TSBLDAPSEquality Equality, string Value = "")
		{
			if (FCount == 0)
			{
				FFilter = "(" + LogicalOperatorSymbol(LogicalOperator);
				FLastOperator = LogicalOperator;
			}
			
			// The earlier group is nested inside the new one. Adding a=1 and b=2 with AND, then
			// c=3 with OR, gives "(|(&(a=1)(b=2))" plus "(c=3)", and ToString returns
			// "(|(&(a=1)(b=2))(c=3))".
			if ((FCount > 0) && (FLastOperator != LogicalOperator))
			{
				FFilter = "(" + LogicalOperatorSymbol(LogicalOperator) + FFilter + ")";
				FLastOperator = LogicalOperator;
			}
			
			// The value is escaped as RFC 4515 asks, so its special characters stay part of the value.
			Value = Value?.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
			
			// A null Value stays null and concatenates as empty text. leAny ignores Value
			// entirely.
			switch (Equality)
			{
				case TSBLDAPSEquality.leEqual:
				{
					FFilter = FFilter + "(" + Attribute + "=" + Value + ")";
					break;
				}
				
				case TSBLDAPSEquality.leNotEqual:
				{
					FFilter = FFilter + "(!(" + Attribute + "=" + Value + "))";
					break;
				}
				
				case TSBLDAPSEquality.leAny:
				{
					FFilter = FFilter + "(" + Attribute + "=*)";
					break;
				}
				
				case TSBLDAPSEquality.leContains:
				{
					FFilter = FFilter + "(" + Attribute + "=*" + Value + "*)";
					break;
				}
				
				case TSBLDAPSEquality.leDoesNotContain:
				{
					FFilter = FFilter + "(!(" + Attribute + "=*" + Value + "*))";
					break;
				}
				
				case TSBLDAPSEquality.leLessOrEqual:
				{
					FFilter = FFilter + "(" + Attribute + "<=" + Value + ")";
					break;
				}
				
				case TSBLDAPSEquality.leGreaterOrEqual:
				{
					FFilter = FFilter + "(" + Attribute + ">=" + Value + ")";
					break;
				}
				
				case TSBLDAPSEquality.leApproximately:
				{
					FFilter = FFilter + "(" + Attribute + "~=" + Value + ")";
					break;
				}
			}
			
			FCount++;
		}
		
		/// <summary>
		/// Returns "&amp;" or "|"; any other operator value yields null.
		/// </summary>
		internal static string LogicalOperatorSymbol(SBLDAPSClient.TSBLDAPSLogicalOperator LogicalOperator)
		{
			string Result = default(string);
			switch (LogicalOperator)
			{
				case SBLDAPSClient.TSBLDAPSLogicalOperator.loAnd:
				{
					Result = new string('&', 1);
					break;
				}
				
				case SBLDAPSClient.TSBLDAPSLogicalOperator.loOr:
				{
					Result = new string('|', 1);
					break;
				}
			}
			return Result;
		}
	}
}
