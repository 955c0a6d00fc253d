/*
 * Holds the settings of a SAML AuthnRequest as flat fields and moves them to and from a native
 * TElSAMLAuthnRequestElement. AssignNative reads a native element into the fields, turning
 * requester IDs and requested context references into CRLF-separated text and condition dates into
 * strings. ExportNative writes the fields back and creates the NameIDPolicy, Scoping, Conditions
 * and RequestedAuthnContext children only when the matching fields hold something. Negative
 * indexes and proxy count mean "not set", and a zero RefType means no requested context. CopyFrom
 * copies every field from another instance.
 */
using System;

namespace CadesSigning
{
	public  class SamlAuthnRequest : SettingsItem
	{
			
		/// <summary>
		/// Written to NameIDPolicy.Format on export. A non-empty value is one of the three triggers
		/// for creating a NameIDPolicy element.
		/// </summary>
		protected internal string RawNameIdFormat;
		
		/// <summary>
		/// CRLF-separated list of authentication context references. ExportNative adds one entry
		/// per line, but only when RefType is non-zero.
		/// </summary>
		protected internal string RawRequestedContextRefs;
		
		/// <summary>
		/// Exported as SPNameQualifier, and when non-empty it is also a trigger for creating a
		/// NameIDPolicy element.
		/// </summary>
		protected internal string RawSpNameQualifier;

		/// <summary>
		/// Starts at -1. A value of 0 or more is enough on its own to make ExportNative create a
		/// Scoping element.
		/// </summary>
		protected internal int RawProxyCount;
		
		/// <summary>
		/// Integer form of the requested context comparison, converted to and from the native value
		/// by BindingConverter.
		/// </summary>
		protected internal int RawComparison;

		/// <summary>
		/// Copied to and from the native element together with IsPassive, just as UseForceAuthn
		/// travels with ForceAuthn.
		/// </summary>
		protected internal bool RawUseIsPassive;

		protected internal string RawProtocolBinding;

		/// <summary>
		/// Exported to Scoping.IDPList.GetComplete, and read back only when the native element has
		/// a Scoping.
		/// </summary>
		protected internal string RawIdpGetComplete;

		protected internal string RawAssertionConsumerServiceUrl;

		protected internal bool RawForceAuthn;

		protected internal bool RawIsPassive;
		
		/// <summary>
		/// Starts at -1. ExportNative writes it only when it is 0 or more, so -1 leaves the native
		/// attribute as it was.
		/// </summary>
		protected internal int RawAttributeConsumingServiceIndex;
		
		protected internal string RawProviderName;
		
		/// <summary>
		/// When true, a NameIDPolicy element is created on export even if the format and SP name
		/// qualifier are empty.
		/// </summary>
		protected internal bool RawUseAllowCreate;
		
		/// <summary>
		/// Kept as text. ErrorUtils.StringToDate converts it on export and DateToString converts it
		/// on import, and the same holds for RawNotOnOrAfter.
		/// </summary>
		protected internal string RawNotBefore;
		
		/// <summary>
		/// Follows the same -1 rule as RawAttributeConsumingServiceIndex.
		/// </summary>
		protected internal int RawAssertionConsumerServiceIndex;
		
		protected internal bool RawAllowCreate;
		
		/// <summary>
		/// Integer form of the reference type. The value 0 makes ExportNative skip the
		/// RequestedAuthnContext element even when context references are listed.
		/// </summary>
		protected internal int RawRefType;

		protected internal string RawNotOnOrAfter;

		/// <summary>
		/// CRLF-separated requester IDs. A non-empty list makes ExportNative create a Scoping
		/// element even when ProxyCount is negative.
		/// </summary>
		protected internal string RawRequesterIds;

		protected internal bool RawUseForceAuthn;

		public override CadesSigning.SettingsItem CreateEmpty()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.SamlAuthnRequest();
			return result;
		}

		public override void CopyFrom(SettingsItem source)
		{
			// Every field of the class is copied, read through the source's public properties.
			if (!(source is CadesSigning.SamlAuthnRequest))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawNameIdFormat = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).NameIdFormat;
			this.RawRequestedContextRefs = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).RequestedContextRefs;
			this.RawSpNameQualifier = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).SpNameQualifier;
			this.RawProxyCount = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).ProxyCount;
			this.RawUseIsPassive = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).UseIsPassive;
			this.RawProtocolBinding = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).ProtocolBinding;
			this.RawIdpGetComplete = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).IdpGetComplete;
			this.RawAssertionConsumerServiceUrl = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).AssertionConsumerServiceUrl;
			this.RawForceAuthn = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).ForceAuthn;
			this.RawIsPassive = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).IsPassive;
			this.RawRefType = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).RefType;
			this.RawAttributeConsumingServiceIndex = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).AttributeConsumingServiceIndex;
			this.RawProviderName = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).ProviderName;
			this.RawComparison = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).Comparison;
			this.RawUseAllowCreate = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).UseAllowCreate;
			this.RawNotBefore = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).NotBefore;
			this.RawAssertionConsumerServiceIndex = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).AssertionConsumerServiceIndex;
			this.RawAllowCreate = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).AllowCreate;
			this.RawNotOnOrAfter = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).NotOnOrAfter;
			this.RawRequesterIds = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).RequesterIds;
			this.RawUseForceAuthn = ((CadesSigning.SamlAuthnRequest)(((SettingsItem)(source)))).UseForceAuthn;
		}

		public void AssignNative(SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Source)
		{
			// Source is statically a TElSAMLAuthnRequestElement, so this test fails only for null.
			if (!(Source is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawForceAuthn = Source.ForceAuthn;
			this.RawUseForceAuthn = Source.UseForceAuthn;
			this.RawIsPassive = Source.IsPassive;
			this.RawUseIsPassive = Source.UseIsPassive;
			this.RawProtocolBinding = Source.ProtocolBinding;
			this.RawAssertionConsumerServiceIndex = Source.AssertionConsumerServiceIndex;
			this.RawAssertionConsumerServiceUrl = Source.AssertionConsumerServiceURL;
			this.RawAttributeConsumingServiceIndex = Source.AttributeConsumingServiceIndex;
			this.RawProviderName = Source.ProviderName;
			// These four policy values land in the same fields that ExportNative checks when it
			// decides whether to build a NameIDPolicy.
			this.RawNameIdFormat = Source.NameIDPolicy.Format;
			this.RawAllowCreate = Source.NameIDPolicy.AllowCreate;
			this.RawUseAllowCreate = Source.NameIDPolicy.UseAllowCreate;
			this.RawSpNameQualifier = Source.NameIDPolicy.SPNameQualifier;
			// Without a Scoping element, ProxyCount, IdpGetComplete and RequesterIds keep whatever
			// values they already had, because they are not reset here.
			if (Source.Scoping != null)
			{
				this.RawProxyCount = Source.Scoping.ProxyCount;
				this.RawIdpGetComplete = Source.Scoping.IDPList.GetComplete;
				this.RawRequesterIds = "";
				int i = 0;
				int last = default(int);
				// Runs RequesterIDs.Count times, so the IDs "sp1" and "sp2" give the text
				// "sp1\r\nsp2\r\n", and an empty collection leaves "".
				last = Source.Scoping.RequesterIDs.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;

					do
					{
						this.RawRequesterIds = (this.RawRequesterIds + Source.Scoping.RequesterIDs[i] + "\r\n");
						i++;
					}
					while (!(i == last));
				}
			}

			// Without Conditions, both date strings likewise keep their previous values.
			if (Source.Conditions != null)
			{
				this.RawNotBefore = CadesSigning.ErrorUtils.DateToString(Source.Conditions.NotBefore);
				this.RawNotOnOrAfter = CadesSigning.ErrorUtils.DateToString(Source.Conditions.NotOnOrAfter);
			}

			// Unlike the Scoping fields, the context references are cleared before the check. A
			// source without RequestedAuthnContext therefore leaves them empty, while RefType and
			// Comparison keep their previous values.
			this.RawRequestedContextRefs = "";
			if (Source.RequestedAuthnContext != null)
			{
				int i = 0;
				int last = default(int);
				last = Source.RequestedAuthnContext.List.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;

					do
					{
						this.RawRequestedContextRefs = (this.RawRequestedContextRefs + Source.RequestedAuthnContext.List[i] + "\r\n");
						i++;
					}
					while (!(i == last));
				}
				this.RawRefType = BindingConverter.RefTypeToInt(Source.RequestedAuthnContext.RefType);
				this.RawComparison = BindingConverter.ComparisonToInt(Source.RequestedAuthnContext.Comparison);
			}
		}
		
		/// <summary>
		/// Conditions is used only for its Count here. A non-empty list forces a Conditions element
		/// even when both date strings are empty.
		/// </summary>
		public void ExportNative(SamlConditionList Conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Dest)
		{
			Dest.ForceAuthn = this.RawForceAuthn;
			Dest.UseForceAuthn = this.RawUseForceAuthn;
			Dest.IsPassive = this.RawIsPassive;
			Dest.UseIsPassive = this.RawUseIsPassive;
			Dest.ProtocolBinding = this.RawProtocolBinding;
			Dest.AssertionConsumerServiceURL = this.RawAssertionConsumerServiceUrl;
			Dest.ProviderName = this.RawProviderName;
			// Negative indexes mean "not set", so the constructor's -1 leaves these attributes as
			// Dest already had them.
			if (this.RawAssertionConsumerServiceIndex >= 0)
			{
				Dest.AssertionConsumerServiceIndex = this.RawAssertionConsumerServiceIndex;
			}
			if (this.RawAttributeConsumingServiceIndex >= 0)
			{
				Dest.AttributeConsumingServiceIndex = this.RawAttributeConsumingServiceIndex;
			}
			// A new NameIDPolicy replaces any that Dest already has whenever the format or SP name
			// qualifier is non-empty or UseAllowCreate is true. With all three unset, nothing
			// about the policy is written.
			if (((!CadesSigning.ErrorUtils.IsEmptyString(this.RawNameIdFormat) | !CadesSigning.ErrorUtils.IsEmptyString(this.RawSpNameQualifier)) | this.RawUseAllowCreate))
			{
				Dest.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
				Dest.NameIDPolicy.Format = this.RawNameIdFormat;
				Dest.NameIDPolicy.AllowCreate = this.RawAllowCreate;
				Dest.NameIDPolicy.UseAllowCreate = this.RawUseAllowCreate;
				Dest.NameIDPolicy.SPNameQualifier = this.RawSpNameQualifier;
			}

			int i = 0;
			string[] items = BindingConverter.SplitLines(this.RawRequesterIds);
			// Scoping is needed when ProxyCount is 0 or more, or when at least one requester ID is
			// listed. With the defaults (-1 and empty text) it is skipped. With ProxyCount -1 and
			// RequesterIds "sp1", it is built and -1 is still written as ProxyCount.
			if ((this.RawProxyCount >= 0 || ((items != null ? ((Array)(items)).Length : 0) > 0)))
			{
				// An existing Scoping and its IDPList are reused, and the requester IDs are
				// appended after any it already holds.
				if (Dest.Scoping == null)
				{
					Dest.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
					Dest.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
				}

				Dest.Scoping.ProxyCount = this.RawProxyCount;
				Dest.Scoping.IDPList.GetComplete = this.RawIdpGetComplete;
				if (items != null)
				{
					for (i = 0; (i < items.Length); i++)
					{
						Dest.Scoping.RequesterIDs.Add(items[i]);
					}
				}
			}

			// Both dates are converted even when only one is set or only the list is non-empty,
			// and a fresh Conditions element replaces any earlier one.
			if (((Conditions.Count > 0) | (!CadesSigning.ErrorUtils.IsEmptyString(this.RawNotBefore) | !CadesSigning.ErrorUtils.IsEmptyString(this.RawNotOnOrAfter))))
			{
				Dest.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
				Dest.Conditions.NotBefore = CadesSigning.ErrorUtils.StringToDate(this.RawNotBefore);
				Dest.Conditions.NotOnOrAfter = CadesSigning.ErrorUtils.StringToDate(this.RawNotOnOrAfter);
			}

			items = BindingConverter.SplitLines(this.RawRequestedContextRefs);
			// Both tests must pass. A non-zero RefType with no references exports no requested
			// context, and neither do references with RefType 0.
			if ((((this.RawRefType != 0) & ((items != null ? ((Array)(items)).Length : 0) > 0))))
			{
				Dest.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
				if (items != null)
				{
					for (i = 0; (i < items.Length); i++)
					{
						Dest.RequestedAuthnContext.List.Add(items[i]);
					}
				}
				// These calls mirror RefTypeToInt and ComparisonToInt in AssignNative, turning the
				// stored integers back into native values.
				Dest.RequestedAuthnContext.RefType = BindingConverter.IntToRefType(this.RawRefType);
				Dest.RequestedAuthnContext.Comparison = BindingConverter.IntToComparison(this.RawComparison);
			}
		}
		
		/// <summary>
		/// The Get and Set methods below read and write one field each with no validation. The only
		/// checks on these values are the ones in ExportNative.
		/// </summary>
		public string GetNameIdFormat()
		{
			string result = default(string);
			result = this.RawNameIdFormat;
			return result;
		}
		
		public void SetNameIdFormat(string value)
		{
			this.RawNameIdFormat = value;
		}
		
		public string GetRequestedContextRefs()
		{
			string result = default(string);
			result = this.RawRequestedContextRefs;
			return result;
		}
		
		public void SetRequestedContextRefs(string value)
		{
			this.RawRequestedContextRefs = value;
		}
		
		public string GetSpNameQualifier()
		{
			string result = default(string);
			result = this.RawSpNameQualifier;
			return result;
		}
		
		public void SetSpNameQualifier(string value)
		{
			this.RawSpNameQualifier = value;
		}
		
		public int GetProxyCount()
		{
			int result = default(int);
			result = this.RawProxyCount;
			return result;
		}
		
		public void SetProxyCount(int value)
		{
			this.RawProxyCount = value;
		}
		
		public int GetComparison()
		{
			int result = default(int);
			result = this.RawComparison;
			return result;
		}
		
		public void SetComparison(int value)
		{
			this.RawComparison = value;
		}
		
		public bool GetUseIsPassive()
		{
			bool result = default(bool);
			result = this.RawUseIsPassive;
			return result;
		}
		
		public void SetUseIsPassive(bool value)
		{
			this.RawUseIsPassive = value;
		}
		
		public string GetProtocolBinding()
		{
			string result = default(string);
			result = this.RawProtocolBinding;
			return result;
		}
		
		public void SetProtocolBinding(string value)
		{
			this.RawProtocolBinding = value;
		}
		
		public string GetIdpGetComplete()
		{
			string result = default(string);
			result = this.RawIdpGetComplete;
			return result;
		}
		
		public void SetIdpGetComplete(string value)
		{
			this.RawIdpGetComplete = value;
		}
		
		public string GetAssertionConsumerServiceUrl()
		{
			string result = default(string);
			result = this.RawAssertionConsumerServiceUrl;
			return result;
		}
		
		public void SetAssertionConsumerServiceUrl(string value)
		{
			this.RawAssertionConsumerServiceUrl = value;
		}
		
		public bool GetForceAuthn()
		{
			bool result = default(bool);
			result = this.RawForceAuthn;
			return result;
		}
		
		public void SetForceAuthn(bool value)
		{
			this.RawForceAuthn = value;
		}
		
		public bool GetIsPassive()
		{
			bool result = default(bool);
			result = this.RawIsPassive;
			return result;
		}
		
		public void SetIsPassive(bool value)
		{
			this.RawIsPassive = value;
		}
		
		public int GetAttributeConsumingServiceIndex()
		{
			int result = default(int);
			result = this.RawAttributeConsumingServiceIndex;
			return result;
		}
		
		public void SetAttributeConsumingServiceIndex(int value)
		{
			this.RawAttributeConsumingServiceIndex = value;
		}
		
		public string GetProviderName()
		{
			string result = default(string);
			result = this.RawProviderName;
			return result;
		}
		
		public void SetProviderName(string value)
		{
			this.RawProviderName = value;
		}
		
		public bool GetUseAllowCreate()
		{
			bool result = default(bool);
			result = this.RawUseAllowCreate;
			return result;
		}
		
		public void SetUseAllowCreate(bool value)
		{
			this.RawUseAllowCreate = value;
		}
		
		public string GetNotBefore()
		{
			string result = default(string);
			result = this.RawNotBefore;
			return result;
		}
		
		public void SetNotBefore(string value)
		{
			this.RawNotBefore = value;
		}
		
		public int GetAssertionConsumerServiceIndex()
		{
			int result = default(int);
			result = this.RawAssertionConsumerServiceIndex;
			return result;
		}
		
		public void SetAssertionConsumerServiceIndex(int value)
		{
			this.RawAssertionConsumerServiceIndex = value;
		}
		
		public bool GetAllowCreate()
		{
			bool result = default(bool);
			result = this.RawAllowCreate;
			return result;
		}
		
		public void SetAllowCreate(bool value)
		{
			this.RawAllowCreate = value;
		}
		
		public int GetRefType()
		{
			int result = default(int);
			result = this.RawRefType;
			return result;
		}
		
		public void SetRefType(int value)
		{
			this.RawRefType = value;
		}
		
		public string GetNotOnOrAfter()
		{
			string result = default(string);
			result = this.RawNotOnOrAfter;
			return result;
		}
		
		public void SetNotOnOrAfter(string value)
		{
			this.RawNotOnOrAfter = value;
		}
		
		public string GetRequesterIds()
		{
			string result = default(string);
			result = this.RawRequesterIds;
			return result;
		}
		
		public void SetRequesterIds(string value)
		{
			this.RawRequesterIds = value;
		}
		
		public bool GetUseForceAuthn()
		{
			bool result = default(bool);
			result = this.RawUseForceAuthn;
			return result;
		}
		
		public void SetUseForceAuthn(bool value)
		{
			this.RawUseForceAuthn = value;
		}

		/// <summary>
		/// The defaults give an empty request: empty strings, false flags, and -1 for ProxyCount
		/// and both service indexes so that ExportNative leaves them out. RefType and Comparison
		/// stay 0.
		/// </summary>
		public SamlAuthnRequest() : base()
		{
			this.RawNameIdFormat = "";
			this.RawRequestedContextRefs = "";
			this.RawSpNameQualifier = "";
			this.RawProxyCount = -1;
			this.RawUseIsPassive = false;
			this.RawProtocolBinding = "";
			this.RawIdpGetComplete = "";
			this.RawAssertionConsumerServiceUrl = "";
			this.RawForceAuthn = false;
			this.RawIsPassive = false;
			this.RawAttributeConsumingServiceIndex = -1;
			this.RawProviderName = "";
			this.RawUseAllowCreate = false;
			this.RawNotBefore = "";
			this.RawAssertionConsumerServiceIndex = -1;
			this.RawAllowCreate = false;
			this.RawNotOnOrAfter = "";
			this.RawRequesterIds = "";
			this.RawUseForceAuthn = false;
		}
		
		/// <summary>
		/// Clears an object's data and releases all resources allocated by it.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}
		
		/// <summary>
		/// Each property forwards to its Get or Set method, and CopyFrom reads the source through
		/// these properties.
		/// </summary>
		public string NameIdFormat
		{
			get
			{
				return this.GetNameIdFormat();
			}
			set
			{
				this.SetNameIdFormat(value);
			}
		}
		
		public string RequestedContextRefs
		{
			get
			{
				return this.GetRequestedContextRefs();
			}
			set
			{
				this.SetRequestedContextRefs(value);
			}
		}
		
		public string SpNameQualifier
		{
			get
			{
				return this.GetSpNameQualifier();
			}
			set
			{
				this.SetSpNameQualifier(value);
			}
		}
		
		public int ProxyCount
		{
			get
			{
				return this.GetProxyCount();
			}
			set
			{
				this.SetProxyCount(value);
			}
		}
		
		public int Comparison
		{
			get
			{
				return this.GetComparison();
			}
			set
			{
				this.SetComparison(value);
			}
		}

		public bool UseIsPassive
		{
			get
			{
				return this.GetUseIsPassive();
			}
			set
			{
				this.SetUseIsPassive(value);
			}
		}

		public string ProtocolBinding
		{
			get
			{
				return this.GetProtocolBinding();
			}
			set
			{
				this.SetProtocolBinding(value);
			}
		}

		public string IdpGetComplete
		{
			get
			{
				return this.GetIdpGetComplete();
			}
			set
			{
				this.SetIdpGetComplete(value);
			}
		}

		public string AssertionConsumerServiceUrl
		{
			get
			{
				return this.GetAssertionConsumerServiceUrl();
			}
			set
			{
				this.SetAssertionConsumerServiceUrl(value);
			}
		}

		public bool ForceAuthn
		{
			get
			{
				return this.GetForceAuthn();
			}
			set
			{
				this.SetForceAuthn(value);
			}
		}

		public bool IsPassive
		{
			get
			{
				return this.GetIsPassive();
			}
			set
			{
				this.SetIsPassive(value);
			}
		}
		
		public int AttributeConsumingServiceIndex
		{
			get
			{
				return this.GetAttributeConsumingServiceIndex();
			}
			set
			{
				this.SetAttributeConsumingServiceIndex(value);
			}
		}
		
		public string ProviderName
		{
			get
			{
				return this.GetProviderName();
			}
			set
			{
				this.SetProviderName(value);
			}
		}
		
		public bool UseAllowCreate
		{
			get
			{
				return this.GetUseAllowCreate();
			}
			set
			{
				this.SetUseAllowCreate(value);
			}
		}
		
		public string NotBefore
		{
			get
			{
				return this.GetNotBefore();
			}
			set
			{
				this.SetNotBefore(value);
			}
		}
		
		public int AssertionConsumerServiceIndex
		{
			get
			{
				return this.GetAssertionConsumerServiceIndex();
			}
			set
			{
				this.SetAssertionConsumerServiceIndex(value);
			}
		}
		
		public bool AllowCreate
		{
			get
			{
				return this.GetAllowCreate();
			}
			set
			{
				this.SetAllowCreate(value);
			}
		}
		
		public int RefType
		{
			get
			{
				return this.GetRefType();
			}
			set
			{
				this.SetRefType(value);
			}
		}
		
		public string NotOnOrAfter
		{
			get
			{
				return this.GetNotOnOrAfter();
			}
			set
			{
				this.SetNotOnOrAfter(value);
			}
		}

		public string RequesterIds
		{
			get
			{
				return this.GetRequesterIds();
			}
			set
			{
				this.SetRequesterIds(value);
			}
		}

		public bool UseForceAuthn
		{
			get
			{
				return this.GetUseForceAuthn();
			}
			set
			{
				this.SetUseForceAuthn(value);
			}
		}
	}
}
