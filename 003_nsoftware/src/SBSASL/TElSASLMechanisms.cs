/*
 * Keeps the SASL mechanisms a client may use and picks one against the list a server offers. Each
 * mechanism is stored as a Name=Priority entry in a case-insensitive string list. A positive
 * priority means enabled; disabling flips the sign, so the magnitude survives and re-enabling
 * restores it. The Enabled indexer and the Priority accessors read and rewrite these entries, and
 * EnsureSupported checks that a client can be created for a mechanism before it is enabled or
 * given a priority.
 */
using SBBaseClasses;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBStringList;
using System;
using System.Text;
using System.Runtime.CompilerServices;
namespace SBSASL
{
	public class TElSASLMechanisms : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBStringList.TElStringList FList;
		
		/// <summary>
		/// Creates a client for the name only to test that one can be made, frees it at once, and
		/// throws 47706 when Required is set and no client was created.
		/// </summary>
		protected internal bool EnsureSupported(string Name, bool Required)
		{
			bool result;
			SBSASL.TElSASLClient client;
			client = SBSASL.__Global.CreateSASLClient(Name);
			result = client != null;
			object tempObject = client;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			client = (SBSASL.TElSASLClient) tempObject;
			if (Required && !result)
				throw new SBSASL.EElSASLError(47706, "Mechanism \"{0}\" is not supported", Name);
			return result;
		}
		
		/// <summary>
		/// Splits the entry at Index into its name and its signed priority.
		/// </summary>
		protected internal void GetAt(int Index, out string Name, out int Priority)
		{
			string s;
			SBStrUtils.__Global.StringSplitPV(FList[Index], out Name, out s);
			Priority = SBStrUtils.__Global.StrToInt(s);
		}
		
		protected internal bool GetEnabled(string Mechanism)
		{
			bool result;
			int Value;
			int i;
			i = FList.IndexOfName(Mechanism);
			if (i < 0)
			{
				result = false;
				return result;
			}
			
			// A value of zero, a negative value or a non-numeric value all count as disabled.
			Value = SBStrUtils.__Global.StrToIntDef(FList.Value(i), 0);
			result = Value > 0;
			return result;
		}
		
		protected internal bool GetEmpty()
		{
			bool result;
			result = FList.Count == 0;
			return result;
		}
		
		protected internal int GetPriority(string Mechanism)
		{
			int result;
			// The magnitude is returned whether or not the mechanism is enabled; a non-numeric
			// value gives 0.
			result = System.Math.Abs(SBStrUtils.__Global.StrToIntDef(FList.Value(Mechanism), 0));
			return result;
		}
		
		/// <summary>
		/// Joins the raw entries with single spaces, for example PLAIN=1 LOGIN=-2. An empty list
		/// gives an empty string.
		/// </summary>
		protected internal string GetText()
		{
			string result;
			int i;
			StringBuilder SB;
			result = SBStrUtils.__Global.EmptyString;
			if (FList.Count == 0)
				return result;
			
			SB = new StringBuilder();
			var last = FList.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (i != 0)
						SB.Append(' ');
					SB.Append(FList[i]);
					i++;
				}
				while (i != last);
			}
			result = SB.ToString();
			return result;
		}
		
		protected internal void SetEnabled(string Mechanism, bool Value)
		{
			int i;
			int Priority;
			i = FList.IndexOfName(Mechanism);
			// An absent mechanism is added, enabled with priority 1, only when enabling; disabling
			// an absent one does nothing.
			if (i < 0)
			{
				if (Value)
				{
					EnsureSupported(Mechanism, true);
					FList.Add(Mechanism + "=1");
				}
			}
			else
			{
				Priority = SBStrUtils.__Global.StrToIntDef(FList.Value(i), 0);
				// The mechanism is already in the requested state, so its entry is left untouched.
				if (((Priority > 0) && Value) || ((Priority < 0) && !Value))
					return;
				
				// The entry is removed and re-added at the end with its sign flipped, so the order
				// in Text changes. A value that parses as 0 matches neither branch and stays
				// removed.
				FList.RemoveAt(i);
				if ((Priority > 0) && ! Value)
					FList.Add(Mechanism + "=" + SBStrUtils.__Global.IntToStr(- Priority));
				else if ((Priority < 0) && Value)
				{
					EnsureSupported(Mechanism, true);
					FList.Add(Mechanism + "=" + SBStrUtils.__Global.IntToStr(System.Math.Abs(Priority)));
				}
			}
		}
		
		protected internal void SetPriority(string Mechanism, int Value)
		{
			int i;
			int j;
			if (! EnsureSupported(Mechanism, false))
				return;
			
			// This check comes after the support check, so an unsupported mechanism returns
			// quietly even when the value is invalid.
			if (Value <= 0)
				throw new SBSASL.EElSASLError(47707, "Mechanism priority must be greater than 0");
			i = FList.IndexOfName(Mechanism);
			// A mechanism not yet listed is added as enabled.
			if (i < 0)
				FList.Add(Mechanism + "=" + SBStrUtils.__Global.IntToStr(Value));
			else
			{
				j = SBStrUtils.__Global.StrToIntDef(FList.Value(i), 0);
				if (j == Value)
					return;
				FList.RemoveAt(i);
				// The stored sign is kept, so setting the priority of a disabled mechanism does
				// not enable it; a stored 0 is treated as disabled.
				if (j > 0)
				{
					FList.Add(Mechanism + "=" + SBStrUtils.__Global.IntToStr(Value));
				}
				else
				{
					FList.Add(Mechanism + "=" + SBStrUtils.__Global.IntToStr(- Value));
				}
			}
		}
		
		public TElSASLMechanisms()
		{
			FList = new SBStringList.TElStringList();
			// Case-insensitive, so name lookups match whatever case a caller uses.
			FList.CaseSensitive = false;
		}
		
		public override void Destroy()
		{
			object tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (SBStringList.TElStringList) tempObject;
			base.Destroy();
		}
		
		public void Clear()
		{
			FList.Clear();
		}
		
		/// <summary>
		/// Returns the enabled mechanism with the highest priority that the server also lists; ties
		/// go to the one the server lists first, and an empty string means no match. Example: with
		/// entries PLAIN=1, CRAM-MD5=5, LOGIN=5 and a server list of LOGIN, PLAIN, CRAM-MD5, the
		/// choice goes PLAIN, then CRAM-MD5, then LOGIN, because index 0 beats index 2.
		/// </summary>
		public string GetSuitable(string[] ServerSupported)
		{
			string result = default;
			SupportedServers servers;
			int I, Priority, j, bestPriority;
			string Name;
			int index, last;
			servers = default(SupportedServers);
			servers.ServerSupported = ServerSupported;
			if ((FList.Count == 0) || ((servers.ServerSupported != null ? servers.ServerSupported.Length : 0) == 0))
			{
				SBUtils.__Global.SetLength(ref result, 0);
				return result;
			}
			
			I = 1;
			bestPriority = (servers.ServerSupported != null ? servers.ServerSupported.Length : 0);
			result = SBStrUtils.__Global.EmptyString;
			last = FList.Count - 1;
			for (index = 0; index <= last; index++)
			{
				GetAt(index, out Name, out Priority);
				if (Priority < I)
					continue;
				j = FindSupportedIndex(ref servers, Name);
				if (j < 0)
					continue;
				if (Priority > I)
				{
					result = Name;
					I = Priority;
					bestPriority = j;
				}
				else if ((Priority == I) && (j < bestPriority))
				{
					result = Name;
					bestPriority = j;
				}
			}
			return result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Enabled")]
		public bool this[string Mechanism]
		{
			get
			{
				bool result;
				result = GetEnabled(Mechanism);
				return result;
			}
			set
			{
				SetEnabled(Mechanism, value);
			}
		}
		
		public bool Empty
		{
			get
			{
				bool result;
				result = GetEmpty();
				return result;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int get_Priority(string Mechanism)
		{
			int result;
			result = GetPriority(Mechanism);
			return result;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_Priority(string Mechanism, int value)
		{
			SetPriority(Mechanism, value);
		}
		
		public string Text
		{
			get
			{
				string result;
				result = GetText();
				return result;
			}
		}
		
		/// <summary>
		/// Linear, case-insensitive search that returns the first index of Name in the server list,
		/// or -1 if it is not there.
		/// </summary>
		internal static int FindSupportedIndex(ref SupportedServers servers, string Name)
		{
			int I;
			var last = (servers.ServerSupported != null ? servers.ServerSupported.Length : 0) - 1;
			I = 0;
			if (I <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, servers.ServerSupported[I]))
						return I;
					I++;
				}
				while (I != last);
			}
			I = -1;
			return I;
		}
		internal struct SupportedServers
		{
			public string[] ServerSupported;
		}
	}
}
