/*
 * Maps three kinds of SAML condition to a type number plus a CRLF-separated text of values, and
 * back again. Type 0 is an audience restriction whose lines are its audiences. Type 1 is a
 * one-time-use condition with no values. Type 2 is a proxy restriction whose first line is the
 * proxy count and whose remaining lines are its audiences. AssignNative fills the record from a
 * native condition, and ExportNative builds a new native condition from the record.
 */
using System;

using SBXMLSAMLCore;

namespace App.Items
{
	public class ConditionRecord : CryptoKeyBase
	{
		protected internal int conditionType;

		protected internal string values;

		public override CryptoKeyBase Clone()
		{
			ConditionRecord result = new ConditionRecord();
			result.Assign(this);
			return result;
		}

		public override void Assign(CryptoKeyBase a)
		{
			if (!(a is ConditionRecord))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			ConditionRecord source = a as ConditionRecord;
			conditionType = source.ConditionType;
			values = source.Values;
		}

		public void AssignNative(TElSAMLConditionAbstractType Source)
		{
			if (!(Source is TElSAMLConditionAbstractType))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			// Resets first, so a condition of any other kind ends up as type 0 with empty values.
			Reset();
			if (Source is TElSAMLAudienceRestrictionElement)
			{
				TElSAMLAudienceRestrictionElement restriction = (TElSAMLAudienceRestrictionElement)Source;
				conditionType = 0;
				int count = restriction.AudienceCount;
				for (int i = 0; i < count; i++)
				{
					TElSAMLAudienceElement audience = restriction[i];
					values += audience.Value;
					if (i < restriction.AudienceCount - 1)
					{
						values += "\r\n";
					}
				}
			}
			else if (Source is TElSAMLOneTimeUseElement)
			{
				conditionType = 1;
			}
			else if (Source is TElSAMLProxyRestrictionElement)
			{
				TElSAMLProxyRestrictionElement proxy = (TElSAMLProxyRestrictionElement)Source;
				conditionType = 2;
				// Example: a count of 3 with audiences A and B gives "3\r\nA\r\nB". With no
				// audiences the text is just "3".
				values = ApiHelper.IntToStr(proxy.Count);
				int count = proxy.AudienceCount;
				for (int i = 0; i < count; i++)
				{
					TElSAMLAudienceElement audience = proxy[i];
					values = values + "\r\n" + audience.Value;
				}
			}
		}

		public TElSAMLConditionAbstractType ExportNative()
		{
			TElSAMLConditionAbstractType result = null;
			string[] lines;
			// For a type other than 0, 1 or 2 no branch runs and the method returns null.
			if (conditionType == 0)
			{
				TElSAMLAudienceRestrictionElement restriction = new TElSAMLAudienceRestrictionElement();
				lines = BindingConverter.SplitLines(values);
				if (lines != null)
				{
					for (int i = 0; i < lines.Length; i++)
					{
						int index = restriction.AddAudience();
						restriction[index].Value = lines[i];
					}
				}
				result = restriction;
			}
			else if (conditionType == 1)
			{
				result = new TElSAMLOneTimeUseElement();
			}
			else if (conditionType == 2)
			{
				TElSAMLProxyRestrictionElement proxy = new TElSAMLProxyRestrictionElement();
				lines = BindingConverter.SplitLines(values);
				if (lines != null && lines.Length > 0)
				{
					// The first line is read as the count, with 0 as the default, and then
					// narrowed to int. Each following line becomes one audience.
					proxy.Count = (int)ApiHelper.StrToInt64Def(lines[0], 0L);
					for (int i = 1; i < lines.Length; i++)
					{
						int index = proxy.AddAudience();
						proxy[index].Value = lines[i];
					}
				}
				result = proxy;
			}
			return result;
		}

		/// <summary>
		/// The constructor also calls this, so a new record is an empty audience restriction.
		/// </summary>
		public void Reset()
		{
			conditionType = 0;
			values = "";
		}

		public int GetConditionType()
		{
			return conditionType;
		}

		public void SetConditionType(int a)
		{
			conditionType = a;
		}

		public string GetValues()
		{
			return values;
		}

		public void SetValues(string a)
		{
			values = a;
		}

		public ConditionRecord()
		{
			Reset();
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public int ConditionType
		{
			get
			{
				return GetConditionType();
			}
			set
			{
				SetConditionType(value);
			}
		}

		public string Values
		{
			get
			{
				return GetValues();
			}
			set
			{
				SetValues(value);
			}
		}
	}
}
