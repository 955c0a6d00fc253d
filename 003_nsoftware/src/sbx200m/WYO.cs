/*
 * Static converters between the representations WYG and related code use for SAML settings. w
 * parses a list of binding names into a flag set, and H renders a flag set back. c and m convert
 * between a 0–5 index and a single binding flag. The other pairs map small integers to SAML enum
 * values and back. On an unknown input, each converter calls lj.H with an error code and returns a
 * fallback value. a splits text into lines through a string list.
 */
using System;
using System.Security;

using SBStringList;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;

namespace sbx200m
{
	public class WYO
	{
		#region Constants
		#endregion

		#region Variables
		#endregion

		#region Class Constructor, Destructor and Methods
		public WYO()
		{
		}
		public static short w(String bindings)
		{
			short result = 0;
			// Commas are turned into semicolons and the text is upper-cased, so "Post,redirect"
			// and "POST;REDIRECT" both give 16 | 8 = 24.
			String name = SBStrUtils.__Global.StringReplace(bindings, ",", ";");
			name = SBStrUtils.__Global.StringToUpper(name);
			String[] parts = SBStrUtils.__Global.StringSplit(name, ';', true);
			int count;
			if (parts != null)
				count = parts.Length;
			else
			{
				count = 0;
			}
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				do
				{
					name = parts[index];
					Boolean include = true;
					// A '-' at position lj.J() marks the name for removal. Either sign character
					// is stripped before the name is matched.
					if (name[lj.J()] == '-')
						include = false;
					if (name[lj.J()] == '-' ||
						name[lj.J()] == '+')
						name = SBStrUtils.__Global.StringRemove(name, lj.J(), 1);
					// Parts are applied from left to right, and each mask clears only its own
					// flag. So "SOAP,-SOAP" gives 0, while "-SOAP,SOAP" gives 2.
					if (name == "SOAP")
						if (include)
							result |= 2;
						else
							result = (short)(result & 65533);
					else
						if (name == "PAOS")
						if (include)
							result |= 4;
						else
							result = (short)(result & 65531);
					else
							if (name == "REDIRECT")
						if (include)
							result |= 8;
						else
							result = (short)(result & 65527);
					else
								if (name == "POST")
						if (include)
							result |= 16;
						else
							result = (short)(result & 65519);
					else
									if (name == "ARTIFACT")
						if (include)
							result |= 32;
						else
							result = (short)(result & 65503);
					else
					{
						// An unrecognised name goes to lj.H with an error code; the result itself
						// is not changed here.
						lj.H(30408705, "Invalid binding name: " + name);
					}
					index++;
				} while (index != last + 1);
			}
			return result;
		}
		/// <summary>
		/// For bindings 18 (2 | 16), the text appended to lj.I() is
		/// "+SOAP,-PAOS,-Redirect,+POST,-Artifact," before the final lj.H call on length - 1.
		/// </summary>
		public static String H(short bindings)
		{
			String result = lj.I();
			result = result + BindingSign((short)2, bindings) + "SOAP,";
			result = result + BindingSign((short)4, bindings) + "PAOS,";
			result = result + BindingSign((short)8, bindings) + "Redirect,";
			result = result + BindingSign((short)16, bindings) + "POST,";
			result = result + BindingSign((short)32, bindings) + "Artifact,";
			int length;
			if (result != null)
				length = result.Length;
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				result = lj.H(result, lj.J(), length - 1);
			}
			return result;
		}
		/// <summary>
		/// Index n in 0–5 maps to the flag 1 shifted left by n; for example, 3 gives 8. Any other
		/// index gives 1, and lj.H is called.
		/// </summary>
		public static short c(int value)
		{
			short result;
			if (value == 0)
				result = 1;
			else
				if (value == 1)
				result = 2;
			else
					if (value == 2)
				result = 4;
			else
						if (value == 3)
				result = 8;
			else
							if (value == 4)
				result = 16;
			else
								if (value == 5)
				result = 32;
			else
			{
				result = 1;
				lj.H(30408706, "Invalid SAML binding type: " + lj.DD(value));
			}
			return result;
		}
		/// <summary>
		/// Inverse of c. A value with several flags, such as 24, matches no case, so it gives 0 and
		/// lj.H is called.
		/// </summary>
		public static int m(short value)
		{
			int result;
			if (value == 1)
				result = 0;
			else
				if (value == 2)
				result = 1;
			else
					if (value == 4)
				result = 2;
			else
						if (value == 8)
				result = 3;
			else
							if (value == 16)
				result = 4;
			else
								if (value == 32)
				result = 5;
			else
			{
				result = 0;
				lj.H(30408706, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Request, response and assertion map to 0, 1 and 2; any other data type gives 0 after
		/// lj.H.
		/// </summary>
		public static int f(SBXMLSAMLBind.TSBSAMLDataType value)
		{
			int result;
			if (value == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
				result = 0;
			else
				if (value == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
				result = 1;
			else
					if (value == SBXMLSAMLBind.TSBSAMLDataType.sdtAssertion)
				result = 2;
			else
			{
				result = 0;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Accepts only 0 to 2 and returns the same number, with fallback 0.
		/// </summary>
		public static short q(int value)
		{
			short result;
			if (value == 0)
				result = 0;
			else
				if (value == 1)
				result = 1;
			else
					if (value == 2)
				result = 2;
			else
			{
				result = 0;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Same range as q, also with fallback 0.
		/// </summary>
		public static int v(short value)
		{
			int result;
			if (value == 0)
				result = 0;
			else
				if (value == 1)
				result = 1;
			else
					if (value == 2)
				result = 2;
			else
			{
				result = 0;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Accepts only 0 to 4 and returns the same number, with fallback 0.
		/// </summary>
		public static short U(int value)
		{
			short result;
			if (value == 0)
				result = 0;
			else
				if (value == 1)
				result = 1;
			else
					if (value == 2)
				result = 2;
			else
						if (value == 3)
				result = 3;
			else
							if (value == 4)
				result = 4;
			else
			{
				result = 0;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Same range as U, but the fallback is -1, unlike v.
		/// </summary>
		public static int r(short value)
		{
			int result;
			if (value == 0)
				result = 0;
			else
				if (value == 1)
				result = 1;
			else
					if (value == 2)
				result = 2;
			else
						if (value == 3)
				result = 3;
			else
							if (value == 4)
				result = 4;
			else
			{
				result = -1;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// 0 selects client mode and 1 selects server mode; any other value gives client mode after
		/// lj.H.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode I(int value)
		{
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if (value == 0)
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			else
				if (value == 1)
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			else
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// The text is assigned to the list, and each of its lines is copied into an array sized to
		/// the list's count. The list goes through lj.MY in the finally block, including when an
		/// exception occurs.
		/// </summary>
		public static String[] a(String text)
		{
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			String[] lines = default(String[]);
			try
			{
				list.Text = text;
				lines = lj.J(lines, list.Count);
				int last = list.Count - 1;
				int index = 0;
				if (index <= last)
				{
					do
					{
						lines[index] = list[index];
						index++;
					} while (index != last + 1);
				}
			}
			finally
			{
				Object ptr = list;
				lj.MY(ref ptr);
				list = ptr as SBStringList.TElStringList;
			}
			return lines;
		}
		/// <summary>
		/// 0, 1 and 2 map to permit, deny and indeterminate; any other value gives permit after
		/// lj.H.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLDecision K(int value)
		{
			SBXMLSAMLCore.TSBSAMLDecision result;
			if (value == 0)
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			else
				if (value == 1)
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			else
					if (value == 2)
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			else
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Inverse of K, with -1 after lj.H for any other decision.
		/// </summary>
		public static int b(SBXMLSAMLCore.TSBSAMLDecision value)
		{
			int result;
			if (value == SBXMLSAMLCore.TSBSAMLDecision.sadnPermit)
				result = 0;
			else
				if (value == SBXMLSAMLCore.TSBSAMLDecision.sadnDeny)
				result = 1;
			else
					if (value == SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate)
				result = 2;
			else
			{
				result = -1;
				lj.H(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Returns '+' when the flag's bit is set in bindings and '-' otherwise; H calls it once
		/// for each of the five flags.
		/// </summary>
		private static char BindingSign(short flag, short bindings)
		{
			if ((bindings & flag) > 0)
				return '+';
			else
				return '-';
		}
		#endregion

		#region Events
		#endregion
	}
}
