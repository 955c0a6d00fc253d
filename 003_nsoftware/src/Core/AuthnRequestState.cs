/*
 * Holds the settings of a SAML authentication request as plain fields and moves them to and from a
 * native TElSAMLAuthnRequestElement. AssignNative reads a parsed element into the fields.
 * ExportNative writes the fields back, creating the NameIDPolicy, Scoping, Conditions and
 * RequestedAuthnContext children only when there is data for them. Lists such as requester IDs and
 * context references travel as one CRLF-joined string. The Flags bits record which optional
 * booleans were present, so a false value can be told apart from an absent one. The constructor
 * calls ResetFields, and ExportNative treats its -1 and empty defaults as unset.
 */
using Core;
using System;
namespace Core
{
	/// <summary>
	/// Cloneable state object. Every public property is a Get/Set pair over the matching Raw field.
	/// </summary>
	public class AuthnRequestState : CloneableItem
	{
		protected internal string RawNameIdFormat;
		/// <summary>
		/// Requested context references, one per CRLF-separated line, as joined by AssignNative and
		/// split again by ExportNative.
		/// </summary>
		protected internal string RawAuthnContextRefs;
		protected internal string RawNameIdQualifier;
		/// <summary>
		/// -1 means no proxy count is set; only a value of zero or more makes ExportNative create
		/// Scoping on its own account.
		/// </summary>
		protected internal int RawProxyCount;
		/// <summary>
		/// -1 after reset; converted with PostModeShortToInt on load and PostModeIntToShort on
		/// export.
		/// </summary>
		protected internal int RawComparison;
		protected internal string RawProtocolBinding;
		protected internal string RawIdpGetComplete;
		protected internal string RawAssertionConsumerUrl;
		protected internal bool RawForceAuthn;
		protected internal bool RawIsPassive;
		/// <summary>
		/// -1 marks unset; ExportNative writes it to the element only when it is zero or more.
		/// </summary>
		protected internal int RawAttributeConsumingIndex;
		protected internal string RawProviderName;
		/// <summary>
		/// Same -1 convention as the attribute consuming index.
		/// </summary>
		protected internal int RawAssertionConsumerIndex;
		protected internal bool RawAllowCreate;
		protected internal int RawRefType;
		/// <summary>
		/// Requester IDs joined by CRLF, one per line, in the same form as the context references.
		/// </summary>
		protected internal string RawRequesterIds;
		/// <summary>
		/// Bit mask of which optional booleans are present: 1 AllowCreate, 2 ForceAuthn, 4
		/// IsPassive. For example, an element with UseForceAuthn and UseIsPassive set gives 2 | 4 =
		/// 6.
		/// </summary>
		protected internal int RawFlags;
		/// <summary>
		/// Creates a new object of this type, already in its ResetFields defaults through the
		/// constructor.
		/// </summary>
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new AuthnRequestState();
            return result;
      	}

        /// <summary>
        /// Restores the defaults: empty strings, false booleans, zero RefType and Flags, and -1 for
        /// the proxy count, comparison and both indices.
        /// </summary>
        public void ResetFields()
		{
			RawNameIdFormat = "";
            RawAuthnContextRefs = "";
            RawNameIdQualifier = "";
            RawProxyCount = -1;
            RawComparison = -1;
            RawProtocolBinding = "";
            RawIdpGetComplete = "";
            RawAssertionConsumerUrl = "";
            RawForceAuthn = false;
            RawIsPassive = false;
            RawAttributeConsumingIndex = -1;
            RawProviderName = "";
            RawAssertionConsumerIndex = -1;
            RawAllowCreate = false;
            RawRefType = 0;
            RawRequesterIds = "";
            RawFlags = 0;
        }
        /// <summary>
        /// Copies all seventeen fields from another AuthnRequestState by reading its public
        /// properties. A source of any other type is handed to ThrowInvalidObjectType before any
        /// cast.
        /// </summary>
        public override void CopyFrom(CloneableItem source)
		{
			if(!(source is AuthnRequestState)) 
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
            RawNameIdFormat = ((AuthnRequestState)source).NameIdFormat;
            RawAuthnContextRefs = ((AuthnRequestState)source).AuthnContextRefs;
            RawNameIdQualifier = ((AuthnRequestState)source).NameIdQualifier;
            RawProxyCount = ((AuthnRequestState)source).ProxyCount;
            RawProtocolBinding = ((AuthnRequestState)source).ProtocolBinding;
            RawIdpGetComplete = ((AuthnRequestState)source).IdpGetComplete;
            RawAssertionConsumerUrl = ((AuthnRequestState)source).AssertionConsumerUrl;
            RawForceAuthn = ((AuthnRequestState)source).ForceAuthn;
            RawIsPassive = ((AuthnRequestState)source).IsPassive;
            RawRefType = ((AuthnRequestState)source).RefType;
            RawAttributeConsumingIndex = ((AuthnRequestState)source).AttributeConsumingIndex;
            RawProviderName = ((AuthnRequestState)source).ProviderName;
            RawComparison = ((AuthnRequestState)source).Comparison;
            RawAssertionConsumerIndex = ((AuthnRequestState)source).AssertionConsumerIndex;
            RawAllowCreate = ((AuthnRequestState)source).AllowCreate;
            RawRequesterIds = ((AuthnRequestState)source).RequesterIds;
            RawFlags = ((AuthnRequestState)source).Flags;
        }
        /// <summary>
        /// Loads the fields from a native request element. Most fields are overwritten, but the
        /// three scoping fields keep their previous values when Scoping is null, and RefType and
        /// Comparison keep theirs when RequestedAuthnContext is null.
        /// </summary>
        public void AssignNative(ConditionCollection Conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Source)
        {
            // The parameter already has this type, so the test fails only for a null Source.
            if (!(Source is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            // Flags is rebuilt from zero so bits from an earlier load do not linger; each Use*
            // property of the element sets its own bit.
            RawFlags = 0;
            RawForceAuthn = Source.ForceAuthn;
            if(Source.UseForceAuthn)
            {
                RawFlags |= 2;
            }
            RawIsPassive = Source.IsPassive;
            if(Source.UseIsPassive)
            {
                RawFlags |= 4;
            }
            RawProtocolBinding = Source.ProtocolBinding;
            RawAssertionConsumerIndex = Source.AssertionConsumerServiceIndex;
            RawAssertionConsumerUrl = Source.AssertionConsumerServiceURL;
            RawAttributeConsumingIndex = Source.AttributeConsumingServiceIndex;
            RawProviderName = Source.ProviderName;
            // Without a NameIDPolicy the policy fields are cleared and bit 1 stays off.
            if(Source.NameIDPolicy != null)
            {
                RawNameIdFormat = Source.NameIDPolicy.Format;
                RawAllowCreate = Source.NameIDPolicy.AllowCreate;
                if(Source.NameIDPolicy.UseAllowCreate)
                {
                    RawFlags |= 1;
                }
                RawNameIdQualifier = Source.NameIDPolicy.SPNameQualifier;
            } 
            else 
            {
                RawNameIdFormat = "";
                RawAllowCreate = false;
                RawNameIdQualifier = "";
            }
            int i, ubound;
            if(Source.Scoping != null)
            {
                RawProxyCount = Source.Scoping.ProxyCount;
                RawIdpGetComplete = Source.Scoping.IDPList.GetComplete;
                RawRequesterIds = "";
                // Places CRLF between items but not after the last. Two IDs a and b give a, CRLF,
                // b, and an empty list gives an empty string.
                ubound = Source.Scoping.RequesterIDs.Count - 1;
                for(i = 0; i <= ubound; i++)
                {
                    RawRequesterIds += Source.Scoping.RequesterIDs[i];
                    if(i != Source.Scoping.RequesterIDs.Count - 1)
                    {
                        RawRequesterIds += "\r\n";
                    }
                }
            }
            // Cleared first, so an element without RequestedAuthnContext leaves no references from
            // a previous load.
            RawAuthnContextRefs = "";
            if(Source.RequestedAuthnContext != null)
            {
                ubound = Source.RequestedAuthnContext.List.Count - 1;
                for(i = 0; i <= ubound; i++)
                {
                    RawAuthnContextRefs += Source.RequestedAuthnContext.List[i];
                    if(i != Source.RequestedAuthnContext.List.Count - 1)
                    {
                        RawAuthnContextRefs += "\r\n";
                    }
                }
                // The converters turn the native short codes into this class's int codes;
                // ExportNative uses the inverse pair.
                RawRefType = SamlBindingConverters.DataTypeShortToInt(Source.RequestedAuthnContext.RefType);
                RawComparison = SamlBindingConverters.PostModeShortToInt(Source.RequestedAuthnContext.Comparison);
            } 
        }
        
        /// <summary>
        /// Writes the fields into Dest and adds children only when data calls for them. Children
        /// that already exist on Dest are reused, and their lists are cleared before refilling. The
        /// Flags bits decide the Use* properties, so ForceAuthn true with bit 2 off is exported as
        /// not used.
        /// </summary>
        public void ExportNative(ConditionCollection Conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Dest)
        {
            Dest.ForceAuthn = RawForceAuthn;
            Dest.UseForceAuthn = (RawFlags & 2) == 2;
            Dest.IsPassive = RawIsPassive;
            Dest.UseIsPassive = (RawFlags & 4) == 4;
            Dest.ProtocolBinding = RawProtocolBinding;
            Dest.AssertionConsumerServiceURL = RawAssertionConsumerUrl;
            Dest.ProviderName = RawProviderName;
            // An index of -1 leaves Dest's own index untouched rather than writing a negative
            // value.
            if(RawAssertionConsumerIndex >= 0)
            {
                Dest.AssertionConsumerServiceIndex = RawAssertionConsumerIndex;
            }
            if(RawAttributeConsumingIndex >= 0)
            {
                Dest.AttributeConsumingServiceIndex = RawAttributeConsumingIndex;
            }
            // A NameIDPolicy is needed if a format or qualifier is given or AllowCreate is marked
            // present. If both strings are empty and bit 1 is off, none is created.
            if(!ValueUtilities.IsNullOrEmptyString(RawNameIdFormat) || !ValueUtilities.IsNullOrEmptyString(RawNameIdQualifier) || (RawFlags & 1) == 1) 
            {
                if(Dest.NameIDPolicy == null) 
                {
                    Dest.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
                }
                Dest.NameIDPolicy.Format = RawNameIdFormat;
                Dest.NameIDPolicy.AllowCreate = RawAllowCreate;
                Dest.NameIDPolicy.UseAllowCreate = (RawFlags & 1) == 1;
                Dest.NameIDPolicy.SPNameQualifier = RawNameIdQualifier;
            }
            int i;
            // SplitLines may return null, and the checks below count that as zero IDs.
            string[] saValues = SamlBindingConverters.SplitLines(RawRequesterIds);
            // Scoping is written when the proxy count is zero or more or at least one requester ID
            // exists. For example, ProxyCount -1 with RequesterIds "a" still creates Scoping and
            // writes -1 as its proxy count.
            if(RawProxyCount >= 0 || (saValues != null? saValues.Length : 0) > 0)
            {
                if(Dest.Scoping == null)
                {
                    Dest.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                    // A new Scoping gets its IDPList here, because GetComplete is written on it
                    // just below.
                    Dest.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                }
                Dest.Scoping.ProxyCount = RawProxyCount;
                Dest.Scoping.IDPList.GetComplete = RawIdpGetComplete;
                // Cleared before refilling so that IDs already on an existing Scoping are
                // replaced, not appended to.
                Dest.Scoping.RequesterIDs.Clear();
                if(saValues != null)
                {
                    for(i = 0; i < saValues.Length; i++)
                    {
                        Dest.Scoping.RequesterIDs.Add(saValues[i]);
                    }
                }
            }
            // Conditions come from the caller's collection, not from this object's fields.
            if(Conditions.Count > 0) 
            {
                if(Dest.Conditions == null)
                {
                    Dest.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
                }
                int ubound = Conditions.Count - 1;
                for(i = 0; i <= ubound; i++)
                {
                    // Kind 3 and kind 4 entries become the NotBefore and NotOnOrAfter attributes,
                    // with ConditionValue parsed as a date-time. Every other kind is exported as
                    // its own condition element. If several entries share kind 3 or 4, the last
                    // one wins.
                    if(Conditions[i].ConditionKind == 3)
                    {
                        Dest.Conditions.NotBefore = ValueUtilities.ParseDateTime(Conditions[i].ConditionValue);
                    }
                    else if(Conditions[i].ConditionKind == 4)
                    {
                        Dest.Conditions.NotOnOrAfter = ValueUtilities.ParseDateTime(Conditions[i].ConditionValue);
                    }
                    else
                    {
                        Dest.Conditions.AddCondition(Conditions[i].ExportNative());
                    }
                }
            }
            saValues = SamlBindingConverters.SplitLines(RawAuthnContextRefs);
            // RequestedAuthnContext is written if RefType is nonzero or any reference exists. With
            // RefType 0 and no references, Dest keeps whatever it already had.
            if(RawRefType != 0 || (saValues != null? saValues.Length : 0) > 0)
            {
                if(Dest.RequestedAuthnContext == null) 
                {
                    Dest.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                }
                // Clearing first replaces any references already on an existing element.
                Dest.RequestedAuthnContext.List.Clear();
                if(saValues != null)
                {
                    for(i = 0; i < saValues.Length; i++)
                    {
                        Dest.RequestedAuthnContext.List.Add(saValues[i]);
                    }
                }
                Dest.RequestedAuthnContext.RefType = SamlBindingConverters.DataTypeIntToShort(RawRefType);
                Dest.RequestedAuthnContext.Comparison = SamlBindingConverters.PostModeIntToShort(RawComparison);
            }
        }

		/// <summary>
		/// The Get/Set pairs below store and return values without checks or conversion; the public
		/// properties further down forward to them.
		/// </summary>
		public string GetNameIdFormat()
		{
			string result = RawNameIdFormat;
            return result;
      	}
      
		public void SetNameIdFormat(string value)
		{
			RawNameIdFormat = value;
      	}
      
		public string GetAuthnContextRefs()
		{
			string result = RawAuthnContextRefs;
            return result;
      	}
      
		public void SetAuthnContextRefs(string value)
		{
			RawAuthnContextRefs = value;
      	}
      
		public string GetNameIdQualifier()
		{
			string result = RawNameIdQualifier;
            return result;
      	}
      
		public void SetNameIdQualifier(string value)
		{
			RawNameIdQualifier = value;
      	}
      
		public int GetProxyCount()
		{
			int result = RawProxyCount;
            return result;
      	}
      
		public void SetProxyCount(int value)
		{
			RawProxyCount = value;
      	}
      
		public int GetComparison()
		{
			int result = RawComparison;
            return result;
      	}
      
		public void SetComparison(int value)
		{
			RawComparison = value;
      	}
      
		public string GetProtocolBinding()
		{
			string result = RawProtocolBinding;
            return result;
      	}
      
		public void SetProtocolBinding(string value)
		{
			RawProtocolBinding = value;
      	}
      
		public string GetIdpGetComplete()
		{
			string result = RawIdpGetComplete;
            return result;
      	}
      
		public void SetIdpGetComplete(string value)
		{
			RawIdpGetComplete = value;
      	}
      
		public string GetAssertionConsumerUrl()
		{
			string result = RawAssertionConsumerUrl;
            return result;
      	}
      
		public void SetAssertionConsumerUrl(string value)
		{
			RawAssertionConsumerUrl = value;
      	}
      
		public bool GetForceAuthn()
		{
			bool result = RawForceAuthn;
            return result;
      	}
      
		public void SetForceAuthn(bool value)
		{
			RawForceAuthn = value;
      	}
      
		public bool GetIsPassive()
		{
			bool result = RawIsPassive;
            return result;
      	}
      
		public void SetIsPassive(bool value)
		{
			RawIsPassive = value;
      	}
      
		public int GetAttributeConsumingIndex()
		{
			int result = RawAttributeConsumingIndex;
            return result;
      	}
      
		public void SetAttributeConsumingIndex(int value)
		{
			RawAttributeConsumingIndex = value;
      	}
      
		public string GetProviderName()
		{
			string result = RawProviderName;
            return result;
      	}
      
		public void SetProviderName(string value)
		{
			RawProviderName = value;
      	}
      
		public int GetAssertionConsumerIndex()
		{
			int result = RawAssertionConsumerIndex;
            return result;
      	}
      
		public void SetAssertionConsumerIndex(int value)
		{
			RawAssertionConsumerIndex = value;
      	}
      
		public bool GetAllowCreate()
		{
			bool result = RawAllowCreate;
            return result;
      	}
      
		public void SetAllowCreate(bool value)
		{
			RawAllowCreate = value;
      	}
      
		public int GetRefType()
		{
			int result = RawRefType;
            return result;
      	}
      
		public void SetRefType(int value)
		{
			RawRefType = value;
      	}
      
		public string GetRequesterIds()
		{
			string result = RawRequesterIds;
            return result;
      	}
      
		public void SetRequesterIds(string value)
		{
			RawRequesterIds = value;
      	}
      
		public int GetFlags()
		{
			int result = RawFlags;
            return result;
      	}
      
		public void SetFlags(int value)
		{
			RawFlags = value;
      	}
	
        /// <summary>
        /// Starts from the ResetFields defaults, so a new object exports no optional children.
        /// </summary>
        public AuthnRequestState()
		{
			ResetFields();
      	}
      	
		/// <summary>
		/// This class has only string, int and bool fields, so only the base cleanup runs.
		/// </summary>
		public override void DisposeManaged()
		{
			base.DisposeManaged();
    	}
    	
	    /// <summary>
	    /// Each property forwards to its Get/Set method; CopyFrom reads the source through these
	    /// properties.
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
	    public string AuthnContextRefs 
	    { 
			get
			{
				return this.GetAuthnContextRefs(); 
			}
			set
			{
				this.SetAuthnContextRefs(value); 
			}
    	}
	    public string NameIdQualifier 
	    { 
			get
			{
				return this.GetNameIdQualifier(); 
			}
			set
			{
				this.SetNameIdQualifier(value); 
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
	    public string AssertionConsumerUrl 
	    { 
			get
			{
				return this.GetAssertionConsumerUrl(); 
			}
			set
			{
				this.SetAssertionConsumerUrl(value); 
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
	    public int AttributeConsumingIndex 
	    { 
			get
			{
				return this.GetAttributeConsumingIndex(); 
			}
			set
			{
				this.SetAttributeConsumingIndex(value); 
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
	    public int AssertionConsumerIndex 
	    { 
			get
			{
				return this.GetAssertionConsumerIndex(); 
			}
			set
			{
				this.SetAssertionConsumerIndex(value); 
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
	    public int Flags 
	    { 
			get
			{
				return this.GetFlags(); 
			}
			set
			{
				this.SetFlags(value); 
			}
    	}
   	}
}
