/*
 * Holds one SAML condition as a kind code, a proxy count and a line-based audience list, and
 * converts it to and from the native condition elements. AssignNative reads a native element into
 * the fields, and ExportNative builds a new element from them. Kind picks the element type: 0 is
 * an audience restriction, 1 is one-time use and 2 is a proxy restriction. CopyFrom copies the
 * three fields between instances.
 */
using SBXMLSAMLCore;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a SAML audience restriction element.
	/// </summary>
	public class ConditionData : SettingsItem
	{
		/// <summary>
		/// AssignNative sets this kind code and ExportNative reads it; Reset leaves it unchanged.
		/// </summary>
		protected internal int KindValue;
		protected internal int ProxyCountValue;
		/// <summary>
		/// Each audience value is followed by CR LF, so two audiences a and b are held as
		/// "a\r\nb\r\n".
		/// </summary>
		protected internal string AudiencesValue;

		public override SettingsItem CreateEmpty()
		{
			SettingsItem Result;
			Result = new ConditionData();
			return Result;
		}

		/// <summary>
		/// Copies the record.
		/// </summary>
		/// <param name="Source">The record to copy from.</param>
		public override void CopyFrom(SettingsItem Source)
		{
			if (!(Source is ConditionData))
				ErrorUtils._OIc();
			// Reads through the source's properties, which return its fields unchanged.
			KindValue = ((ConditionData)Source).Kind;
			ProxyCountValue = ((ConditionData)Source).ProxyCount;
			AudiencesValue = ((ConditionData)Source).Audiences;
		}

		/// <summary>
		/// Copies data from the native TElSAMLConditionAbstractType object.
		/// </summary>
		public void AssignNative(TElSAMLConditionAbstractType Source)
		{
			ConditionData Self;
			int I;
			TElSAMLAudienceElement Audience;
			Self = this;
			if (!(Source is TElSAMLConditionAbstractType))
				ErrorUtils._OIc();
			// Clears the proxy count and audiences before appending, so audiences from an earlier
			// element do not pile up; Kind keeps its old value when the source matches none of the
			// three types.
			Self.Reset();
			if (Source is TElSAMLAudienceRestrictionElement)
			{
				KindValue = 0;
				for (I = 0; I <= ((Source as TElSAMLAudienceRestrictionElement).AudienceCount - 1); I++)
				{
					Audience = (Source as TElSAMLAudienceRestrictionElement)[I];
					// Appends each audience with a CR LF ending, which builds the same text that
					// ExportNative splits apart.
					AudiencesValue = AudiencesValue + Audience.Value + "\r\n";
				}
			}
			else if (Source is TElSAMLOneTimeUseElement)
				KindValue = 1;
			else if (Source is TElSAMLProxyRestrictionElement)
			{
				KindValue = 2;
				// Only the proxy restriction carries a count; the other kinds leave it at the
				// Reset value of 0.
				ProxyCountValue = (Source as TElSAMLProxyRestrictionElement).Count;
				for (I = 0; I <= ((Source as TElSAMLProxyRestrictionElement).AudienceCount - 1); I++)
				{
					Audience = (Source as TElSAMLProxyRestrictionElement)[I];
					AudiencesValue = AudiencesValue + Audience.Value + "\r\n";
				}
			}
		}

		/// <summary>
		/// Creates a native TElSAMLConditionAbstractType object from the data.
		/// </summary>
		public TElSAMLConditionAbstractType ExportNative()
		{
			TElSAMLConditionAbstractType Result;
			string[] TSp;
			int I;
			int siz;
			Result = null;
			if (KindValue == 0)
			{
				Result = new TElSAMLAudienceRestrictionElement();
				// Each entry of the split audience text becomes one added audience; a null result
				// adds none.
				TSp = BindingConverter._bO(AudiencesValue);
				if (!(TSp == null))
				{
					for (siz = 0; siz < TSp.Length; siz++)
					{
						I = (Result as TElSAMLAudienceRestrictionElement).AddAudience();
						(Result as TElSAMLAudienceRestrictionElement)[I].Value = TSp[siz];
					}
				}
			}
			else if (KindValue == 1)
				Result = new TElSAMLOneTimeUseElement();
			else if (KindValue == 2)
			{
				Result = new TElSAMLProxyRestrictionElement();
				(Result as TElSAMLProxyRestrictionElement).Count = ProxyCountValue;
				TSp = BindingConverter._bO(AudiencesValue);
				if (!(TSp == null))
				{
					for (siz = 0; siz < TSp.Length; siz++)
					{
						I = (Result as TElSAMLProxyRestrictionElement).AddAudience();
						(Result as TElSAMLProxyRestrictionElement)[I].Value = TSp[siz];
					}
				}
			}
			// Null when Kind is outside the range 0 to 2.
			return Result;
		}

		public override void Reset()
		{
			ProxyCountValue = 0;
			AudiencesValue = "";
		}

		public int GetKind()
		{
			int Result;
			Result = KindValue;
			return Result;
		}

		public void SetKind(int Value)
		{
			KindValue = Value;
		}

		public int GetProxyCount()
		{
			int Result;
			Result = ProxyCountValue;
			return Result;
		}

		public void SetProxyCount(int Value)
		{
			ProxyCountValue = Value;
		}

		public string GetAudiences()
		{
			string Result;
			Result = AudiencesValue;
			return Result;
		}

		public void SetAudiences(string Value)
		{
			AudiencesValue = Value;
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public ConditionData()
		{
			ConditionData Self;
			Self = this;
			Self.Reset();
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		public int Kind { get { return GetKind(); } set { SetKind(value); } } 
		public int ProxyCount { get { return GetProxyCount(); } set { SetProxyCount(value); } } 
		public string Audiences { get { return GetAudiences(); } set { SetAudiences(value); } } 
	}
}
