/*
 * Parses SAML name identifiers written as ';'-separated entries, such as "Format=...;Value=...",
 * into NameIdentity objects, reads single properties from such text, and compares two identifiers.
 * A nested accessor class has one shared instance, Instance13, created by its static constructor.
 * The static Lock, Unlock and ParseInto methods and GetFactory all go through that instance, and
 * the accessor in turn calls back into the static LockHandle, UnlockHandle and ParseIdFormat. The
 * accessor also builds SamlIdentifier instances from an owner and a handle.
 */
using System;

namespace CadesSigning
{
	public  class SamlIdentifier : ProviderSettings
	{
	
		public class SamlIdentifierAccessor : ProviderSettings.SettingsFactory
		{
		
			public static readonly CadesSigning.SamlIdentifier.SamlIdentifierAccessor Instance13;
			static SamlIdentifierAccessor()
			{
				Instance13 = new CadesSigning.SamlIdentifier.SamlIdentifierAccessor();
			}
			protected internal SamlIdentifierAccessor()
			{
			}
		
			public override Type GetManagedType()
			{
				return typeof(CadesSigning.SamlIdentifier);
			}
			
			public override void Lock()
			{
				CadesSigning.SamlIdentifier.LockHandle(this);
			}
			
			public override void Unlock()
			{
				CadesSigning.SamlIdentifier.UnlockHandle(this);
			}
			
			/// <summary>
			/// Virtual, and CompareIdentifiers reaches parsing through this method on the accessor
			/// that GetFactory returns.
			/// </summary>
			public virtual void Parse(string value, NameIdentity identity)
			{
				CadesSigning.SamlIdentifier.ParseIdFormat(this, value, identity);
			}
		
			public override object CreateInstance(object owner, object handle)
			{
				return new CadesSigning.SamlIdentifier(owner, handle);
			}
		
		}

		protected internal string RawValue;

		public static void Lock()
		{
			CadesSigning.SamlIdentifier.LockHandle((SamlIdentifier.SamlIdentifierAccessor.Instance13));
		}
		
		public static void Unlock()
		{
			CadesSigning.SamlIdentifier.UnlockHandle((SamlIdentifier.SamlIdentifierAccessor.Instance13));
		}
		
		public static void ParseInto(string value, NameIdentity identity)
		{
			CadesSigning.SamlIdentifier.ParseIdFormat((SamlIdentifier.SamlIdentifierAccessor.Instance13), value, identity);
		}

		public string GetRawValue()
		{
			string result = default(string);
			result = this.RawValue;
			return result;
		}
		
		public void SetRawValue(string value)
		{
			this.RawValue = value;
		}

		/// <summary>
		/// Returns the named property from a key=value list, or an empty string when the list is
		/// empty or the property is absent.
		/// </summary>
		public string GetPropertyFromValue(string value, string propertyName)
		{
			string result = default(string);
			string[] parts = default(string[]);
			string[] pair = default(string[]);
			int i = 0;
			int separatorPos = 0;
			result = CadesSigning.ErrorUtils.EmptyString();
			// Only the six keys that ParseIdFormat understands are accepted, compared ignoring
			// case. Any other name throws BlackboxException 1048580 before the value is looked at.
			if (((!SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Format") && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "NameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "IDType") && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPNameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPProvidedID"))) && !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value"))
			{
				throw new BlackboxException(1048580, "Invalid property name");
			}
			parts = CadesSigning.ErrorUtils.SplitString(value, ';', true);
			if (((parts != null ? ((Array)(parts)).Length : 0) == 0))
			{
				return result;
			}
			if ((parts != null))
			{
				for (i = 0; (i < parts.Length); i++)
				{
					// Entries are split as in ParseIdFormat: only the first '=' splits, and an
					// entry with no '=' is taken as the Value.
					separatorPos = CadesSigning.ErrorUtils.IndexOf(parts[i], new string('=', 1));
					if ((separatorPos >= ErrorUtils.StringStartIndex()))
					{
						pair = new string[] { CadesSigning.ErrorUtils.Substring(parts[i], CadesSigning.ErrorUtils.StringStartIndex(), (separatorPos - CadesSigning.ErrorUtils.StringStartIndex())), CadesSigning.ErrorUtils.SubstringFrom(parts[i], separatorPos + 1) };
					}
					else
					{
						pair = new string[] { "Value", parts[i] };
					}
					// The first matching entry wins, unlike ParseIdFormat, where a later entry
					// overwrites an earlier one. Entries with unknown keys are skipped here rather
					// than rejected. For "Value=a;Value=b", asking for "value" returns "a".
					if ((SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, pair[0])))
					{
						result = pair[1];
						return result;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Parses both strings into fresh NameIdentity objects and compares them with IsEqualTo.
		/// The nested finally blocks free both objects even when parsing throws on an unknown key.
		/// </summary>
		public bool CompareIdentifiers(string first, string second)
		{
			bool result = default(bool);
			NameIdentity firstId = default(NameIdentity);
			NameIdentity secondId = default(NameIdentity);
			firstId = new CadesSigning.NameIdentity();
			try
			{
				secondId = new CadesSigning.NameIdentity();
				try
				{
					((SamlIdentifier.SamlIdentifierAccessor)(this.GetFactory())).Parse(first, firstId);
					((SamlIdentifier.SamlIdentifierAccessor)(this.GetFactory())).Parse(second, secondId);
					result = firstId.IsEqualTo(secondId);
					return result;
				}
				finally
				{
					{
						object instance = secondId;
						CadesSigning.ErrorUtils.FreeAndNil(ref instance);
						secondId = ((CadesSigning.NameIdentity)(instance));
					}
				}
			}
			finally
			{
				{
					object instance = firstId;
					CadesSigning.ErrorUtils.FreeAndNil(ref instance);
					firstId = ((CadesSigning.NameIdentity)(instance));
				}
			}
		}

		public override ComponentHost.ValueConverter GetFactory()
		{
			ComponentHost.ValueConverter result = default(ComponentHost.ValueConverter);
			result = (CadesSigning.SamlIdentifier.SamlIdentifierAccessor.Instance13);
			return result;
		}
		
		public SamlIdentifier(object owner, object handle) : base(owner, handle)
		{
		}
		
		/// <summary>
		/// The accessor argument is not used. Locking always goes to the shared
		/// ProviderSettings.SettingsFactory instance, and UnlockHandle below does the same.
		/// </summary>
		public static void LockHandle(ComponentHost.ValueConverter accessor)
		{
			CadesSigning.ProviderSettings.SettingsFactory.Instance.Lock();
		}
		
		public static void UnlockHandle(ComponentHost.ValueConverter accessor)
		{
			CadesSigning.ProviderSettings.SettingsFactory.Instance.Unlock();
		}
		
		public static void ParseIdFormat(SamlIdentifier.SamlIdentifierAccessor accessor, string value, NameIdentity identity)
		{
			string[] entries = default(string[]);
			string[] pair = default(string[]);
			int i = 0;
			int separatorPos = 0;
			entries = CadesSigning.ErrorUtils.SplitString(value, ';', true);
			// An empty list returns before Clear, so identity keeps its earlier contents.
			if (((entries != null ? ((Array)(entries)).Length : 0) == 0))
			{
				return;
			}
			identity.Clear();
			// pair is a two-slot buffer reused for every entry.
			pair = CadesSigning.ErrorUtils.ResizeArray(pair, 2);
			if ((entries != null))
			{
				for (i = 0; (i < entries.Length); i++)
				{
					// Only the first '=' splits an entry, so "Value=a=b" gives key "Value" and
					// value "a=b". An entry without '=' is taken whole as the Value, so
					// "Format=f;alice" sets Format to "f" and Value to "alice".
					separatorPos = CadesSigning.ErrorUtils.IndexOf(entries[i], new string('=', 1));
					if ((separatorPos >= ErrorUtils.StringStartIndex()))
					{
						pair[0] = CadesSigning.ErrorUtils.Substring(entries[i], CadesSigning.ErrorUtils.StringStartIndex(), (separatorPos - CadesSigning.ErrorUtils.StringStartIndex()));
						pair[1] = CadesSigning.ErrorUtils.SubstringFrom(entries[i], separatorPos + 1);
					}
					else
					{
						pair[0] = "Value";
						pair[1] = entries[i];
					}

					// Keys match ignoring case, and a repeated key overwrites the earlier value.
					// An unknown key throws BlackboxException 1048580, after the fields set by
					// earlier entries have already changed.
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Format"))
					{
						identity.Format = pair[1];
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "NameQualifier"))
					{
						identity.NameQualifier = pair[1];
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "IDType"))
					{
						identity.IdType = pair[1];
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPNameQualifier"))
					{
						identity.SpNameQualifier = pair[1];
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPProvidedID"))
					{
						identity.SpProvidedId = pair[1];
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Value"))
					{
						identity.Value = pair[1];
					}
					else
					{
						throw new BlackboxException(1048580, "Invalid SAML ID format");
					}
				}
			}
		}
	}
}
