/*
 * Holds the options of a SAML authentication request as plain fields and copies them between an
 * SBXMLSAMLProtocol.TElSAMLAuthnRequestElement and this object. LoadFrom reads the element into
 * the fields. SaveTo writes the fields back, building the NameIDPolicy, Scoping, Conditions and
 * RequestedAuthnContext children only when the stored values call for them. The flags field
 * records which optional boolean attributes were present, so a load followed by a save marks the
 * same ones as used. Requester IDs and authentication context references are each kept as one
 * string, with entries joined by CR LF on load. Dv copies every field from another instance, and
 * aQ supplies a fresh instance for such copies.
 */
namespace talvilin
{
    using System;

    /// <summary>
    /// OT subclass that overrides aQ, Dv and av; the constructor calls Reset, so a new object
    /// starts from the defaults listed there.
    /// </summary>
    public class SamlAuthnRequestSettings : OT
    {
        protected internal string nameIDPolicyFormat;
        protected internal string authnContextRefs;
        protected internal string nameIDPolicySPNameQualifier;
        /// <summary>
        /// Reset sets this to -1, and SaveTo writes Scoping on account of it only when it is zero
        /// or more.
        /// </summary>
        protected internal int proxyCount;
        /// <summary>
        /// Converted from the request with IxI.E on load and back with IxI.l on save; it is -1
        /// after Reset.
        /// </summary>
        protected internal int authnContextComparison;
        protected internal string protocolBinding;
        protected internal string idpListGetComplete;
        protected internal string assertionConsumerServiceURL;
        protected internal bool forceAuthn;
        protected internal bool isPassive;
        /// <summary>
        /// It is -1 after Reset, and SaveTo copies it to the request only when it is zero or more.
        /// </summary>
        protected internal int attributeConsumingServiceIndex;
        protected internal string providerName;
        /// <summary>
        /// It is -1 after Reset, and SaveTo copies it to the request only when it is zero or more.
        /// </summary>
        protected internal int assertionConsumerServiceIndex;
        protected internal bool allowCreate;
        /// <summary>
        /// It is 0 after Reset, and SaveTo writes RequestedAuthnContext only when it is nonzero, so
        /// it must be set for authnContextRefs to reach the request.
        /// </summary>
        protected internal int authnContextRefType;
        /// <summary>
        /// Requester IDs held as one string; LoadFrom separates the entries with CR LF.
        /// </summary>
        protected internal string requesterIDs;
        /// <summary>
        /// Bit 1 marks AllowCreate as used, bit 2 UseForceAuthn and bit 4 UseIsPassive. For
        /// example, a request with UseForceAuthn and UseIsPassive but no NameIDPolicy loads as 2 +
        /// 4 = 6.
        /// </summary>
        protected internal int flags;

        /// <summary>
        /// Factory override that returns a new, reset instance of this type, which a caller can
        /// then fill with Dv.
        /// </summary>
        public override OT aQ() => new SamlAuthnRequestSettings();

        /// <summary>
        /// Sets strings to empty, booleans to false, proxy count, comparison and both indexes to
        /// -1, and reference type and flags to 0. SaveTo reads the negative indexes and proxy
        /// count, and the zero reference type, as values to leave out.
        /// </summary>
        public void Reset()
        {
            this.nameIDPolicyFormat = "";
            this.authnContextRefs = "";
            this.nameIDPolicySPNameQualifier = "";
            this.proxyCount = -1;
            this.authnContextComparison = -1;
            this.protocolBinding = "";
            this.idpListGetComplete = "";
            this.assertionConsumerServiceURL = "";
            this.forceAuthn = false;
            this.isPassive = false;
            this.attributeConsumingServiceIndex = -1;
            this.providerName = "";
            this.assertionConsumerServiceIndex = -1;
            this.allowCreate = false;
            this.authnContextRefType = 0;
            this.requesterIDs = "";
            this.flags = 0;
        }

        /// <summary>
        /// Copies all seventeen fields from source through its parameterless accessor methods.
        /// </summary>
        public override void Dv(OT source)
        {
            // Ol.x() is called for any source that is not a SamlAuthnRequestSettings, before the
            // casts below run.
            if (!(source is SamlAuthnRequestSettings))
            {
                Ol.x();
            }
            this.nameIDPolicyFormat = (source as SamlAuthnRequestSettings).NameIDPolicyFormat();
            this.authnContextRefs = (source as SamlAuthnRequestSettings).AuthnContextRefs();
            this.nameIDPolicySPNameQualifier = (source as SamlAuthnRequestSettings).NameIDPolicySPNameQualifier();
            this.proxyCount = (source as SamlAuthnRequestSettings).ProxyCount();
            this.protocolBinding = (source as SamlAuthnRequestSettings).ProtocolBinding();
            this.idpListGetComplete = (source as SamlAuthnRequestSettings).IDPListGetComplete();
            this.assertionConsumerServiceURL = (source as SamlAuthnRequestSettings).AssertionConsumerServiceURL();
            this.forceAuthn = (source as SamlAuthnRequestSettings).ForceAuthn();
            this.isPassive = (source as SamlAuthnRequestSettings).IsPassive();
            this.authnContextRefType = (source as SamlAuthnRequestSettings).AuthnContextRefType();
            this.attributeConsumingServiceIndex = (source as SamlAuthnRequestSettings).AttributeConsumingServiceIndex();
            this.providerName = (source as SamlAuthnRequestSettings).ProviderName();
            this.authnContextComparison = (source as SamlAuthnRequestSettings).AuthnContextComparison();
            this.assertionConsumerServiceIndex = (source as SamlAuthnRequestSettings).AssertionConsumerServiceIndex();
            this.allowCreate = (source as SamlAuthnRequestSettings).AllowCreate();
            this.requesterIDs = (source as SamlAuthnRequestSettings).RequesterIDs();
            this.flags = (source as SamlAuthnRequestSettings).Flags();
        }

        /// <summary>
        /// Fills this object from request; conditions is not read here. Fields are overwritten one
        /// by one rather than through Reset. Without a Scoping child, proxy count, IDP list and
        /// requester IDs keep their previous values. Without a RequestedAuthnContext child,
        /// reference type and comparison keep theirs.
        /// </summary>
        public void LoadFrom(IjT conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request)
        {
            if (!(request is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement))
            {
                Ol.x();
            }
            // Flags are rebuilt from zero, so bits from an earlier load or a SetFlags call do not
            // survive.
            this.flags = 0;
            this.forceAuthn = request.ForceAuthn;
            // The value and its Use marker are stored separately: ForceAuthn can be false yet
            // present, and only bit 2 records that.
            if (request.UseForceAuthn)
            {
                this.flags |= 2;
            }
            this.isPassive = request.IsPassive;
            if (request.UseIsPassive)
            {
                this.flags |= 4;
            }
            this.protocolBinding = request.ProtocolBinding;
            this.assertionConsumerServiceIndex = request.AssertionConsumerServiceIndex;
            this.assertionConsumerServiceURL = request.AssertionConsumerServiceURL;
            this.attributeConsumingServiceIndex = request.AttributeConsumingServiceIndex;
            this.providerName = request.ProviderName;
            // Without a NameIDPolicy child the policy fields return to their reset values and bit
            // 1 stays clear.
            if (request.NameIDPolicy != null)
            {
                this.nameIDPolicyFormat = request.NameIDPolicy.Format;
                this.allowCreate = request.NameIDPolicy.AllowCreate;
                if (request.NameIDPolicy.UseAllowCreate)
                {
                    this.flags |= 1;
                }
                this.nameIDPolicySPNameQualifier = request.NameIDPolicy.SPNameQualifier;
            }
            else
            {
                this.nameIDPolicyFormat = "";
                this.allowCreate = false;
                this.nameIDPolicySPNameQualifier = "";
            }
            if (request.Scoping != null)
            {
                this.proxyCount = request.Scoping.ProxyCount;
                this.idpListGetComplete = request.Scoping.IDPList.GetComplete;
                this.requesterIDs = "";
                // count starts as the last index and is then raised to the item count, so the
                // do-while visits 0 to Count-1 and is skipped entirely for an empty list.
                int count = request.Scoping.RequesterIDs.Count - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        this.requesterIDs = this.requesterIDs + request.Scoping.RequesterIDs[index];
                        // A separator follows every entry except the last: IDs a, b and c become
                        // a, CR LF, b, CR LF, c, with no trailing break.
                        if (index != (request.Scoping.RequesterIDs.Count - 1))
                        {
                            this.requesterIDs = this.requesterIDs + "\r\n";
                        }
                        index++;
                    }
                    while (index != count);
                }
            }
            // Cleared before the check, so a request without RequestedAuthnContext leaves no
            // references here.
            this.authnContextRefs = "";
            if (request.RequestedAuthnContext != null)
            {
                int count = request.RequestedAuthnContext.List.Count - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        this.authnContextRefs = this.authnContextRefs + request.RequestedAuthnContext.List[index];
                        if (index != (request.RequestedAuthnContext.List.Count - 1))
                        {
                            this.authnContextRefs = this.authnContextRefs + "\r\n";
                        }
                        index++;
                    }
                    while (index != count);
                }
                // RefType and Comparison are turned into this class's integer codes by IxI.g and
                // IxI.E; SaveTo converts them back with IxI.i and IxI.l.
                this.authnContextRefType = IxI.g(request.RequestedAuthnContext.RefType);
                this.authnContextComparison = IxI.E(request.RequestedAuthnContext.Comparison);
            }
        }

        /// <summary>
        /// Writes the stored settings into request, reusing its child elements where present and
        /// creating them when needed; conditions supplies extra Conditions entries. Optional parts
        /// are written only when the checks below pass. No existing child is set to null, so an
        /// unset value leaves the request's child as it was.
        /// </summary>
        public void SaveTo(IjT conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request)
        {
            request.ForceAuthn = this.forceAuthn;
            // Use markers come from flags, not from the boolean values, so a true ForceAuthn with
            // bit 2 clear is stored but marked unused.
            request.UseForceAuthn = (this.flags & 2) == 2;
            request.IsPassive = this.isPassive;
            request.UseIsPassive = (this.flags & 4) == 4;
            request.ProtocolBinding = this.protocolBinding;
            request.AssertionConsumerServiceURL = this.assertionConsumerServiceURL;
            request.ProviderName = this.providerName;
            // The -1 set by Reset counts as unset, and the request's own index is left unchanged.
            if (this.assertionConsumerServiceIndex >= 0)
            {
                request.AssertionConsumerServiceIndex = this.assertionConsumerServiceIndex;
            }
            if (this.attributeConsumingServiceIndex >= 0)
            {
                request.AttributeConsumingServiceIndex = this.attributeConsumingServiceIndex;
            }
            // NameIDPolicy is written unless Ol.h is true for both the format and the SP name
            // qualifier. Even in that case it is still written when flag bit 1 asks for
            // AllowCreate.
            if (!(Ol.h(this.nameIDPolicyFormat) ? !Ol.h(this.nameIDPolicySPNameQualifier) : true) ? (this.flags & 1) == 1 : true)
            {
                // An existing policy element is updated in place; a new one is created only when
                // the request has none.
                if (request.NameIDPolicy == null)
                {
                    request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
                }
                request.NameIDPolicy.Format = this.nameIDPolicyFormat;
                request.NameIDPolicy.AllowCreate = this.allowCreate;
                request.NameIDPolicy.UseAllowCreate = (this.flags & 1) == 1;
                request.NameIDPolicy.SPNameQualifier = this.nameIDPolicySPNameQualifier;
            }
            // requesterIDs is passed through IxI.r. Scoping is built when the returned array has
            // elements or when proxyCount is zero or more.
            string[] lines = IxI.r(this.requesterIDs);
            bool flag = this.proxyCount >= 0 || ((long) (lines != null ? lines.Length : 0)) > 0;
            if (flag)
            {
                if (request.Scoping == null)
                {
                    request.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                    // A newly created Scoping also gets an IDPList, because the lines after the
                    // block write to Scoping.IDPList.
                    request.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                }
                // ProxyCount is copied as stored, so it can be -1 when only requester IDs
                // triggered this block.
                request.Scoping.ProxyCount = this.proxyCount;
                request.Scoping.IDPList.GetComplete = this.idpListGetComplete;
                // Cleared first, so the saved IDs replace those already in the request instead of
                // being appended.
                request.Scoping.RequesterIDs.Clear();
                int count = (lines != null ? lines.Length : 0) - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        request.Scoping.RequesterIDs.Add(lines[index]);
                        index++;
                    }
                    while (index != count);
                }
            }
            // Entries from conditions are added to whatever request.Conditions already holds;
            // nothing here clears it first.
            if (conditions.get_Count() > 0)
            {
                if (request.Conditions == null)
                {
                    request.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
                }
                int count = conditions.get_Count() - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        // Each entry's f() picks the route. A 3 sets NotBefore and a 4 sets
                        // NotOnOrAfter from Ol.E of its T(), and a later entry with the same code
                        // overwrites an earlier one. Any other code adds its B() as a condition.
                        if (conditions.i(index).f() == 3)
                        {
                            request.Conditions.NotBefore = Ol.E(conditions.i(index).T());
                        }
                        else if (conditions.i(index).f() == 4)
                        {
                            request.Conditions.NotOnOrAfter = Ol.E(conditions.i(index).T());
                        }
                        else
                        {
                            request.Conditions.AddCondition(conditions.i(index).B());
                        }
                        index++;
                    }
                    while (index != count);
                }
            }
            // lines is reused here for the authentication context references.
            lines = IxI.r(this.authnContextRefs);
            // Both a nonzero reference type and at least one reference are required. After Reset
            // the type is 0, so references alone write nothing.
            flag = (this.authnContextRefType != 0) && (((long) (lines != null ? lines.Length : 0)) > 0);
            if (flag)
            {
                if (request.RequestedAuthnContext == null)
                {
                    request.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                }
                // Cleared so the saved references replace those already in the request.
                request.RequestedAuthnContext.List.Clear();
                int count = (lines != null ? lines.Length : 0) - 1;
                int index = 0;
                if (index <= count)
                {
                    count++;
                    do
                    {
                        request.RequestedAuthnContext.List.Add(lines[index]);
                        index++;
                    }
                    while (index != count);
                }
                request.RequestedAuthnContext.RefType = IxI.i(this.authnContextRefType);
                request.RequestedAuthnContext.Comparison = IxI.l(this.authnContextComparison);
            }
        }
        
        /// <summary>
        /// The Get/Set pairs below each read or write one field with no checks or conversion.
        /// </summary>
        public string GetNameIDPolicyFormat() => 
            this.nameIDPolicyFormat;

        public void SetNameIDPolicyFormat(string value)
        {
            this.nameIDPolicyFormat = value;
        }

        public string GetAuthnContextRefs() => 
            this.authnContextRefs;

        public void SetAuthnContextRefs(string value)
        {
            this.authnContextRefs = value;
        }

        public string GetNameIDPolicySPNameQualifier() => 
            this.nameIDPolicySPNameQualifier;

        public void SetNameIDPolicySPNameQualifier(string value)
        {
            this.nameIDPolicySPNameQualifier = value;
        }

        public int GetProxyCount() => 
            this.proxyCount;

        public void SetProxyCount(int value)
        {
            this.proxyCount = value;
        }

        public int GetAuthnContextComparison() => 
            this.authnContextComparison;

        public void SetAuthnContextComparison(int value)
        {
            this.authnContextComparison = value;
        }

        public string GetProtocolBinding() => 
            this.protocolBinding;

        public void SetProtocolBinding(string value)
        {
            this.protocolBinding = value;
        }

        public string GetIDPListGetComplete() => 
            this.idpListGetComplete;

        public void SetIDPListGetComplete(string value)
        {
            this.idpListGetComplete = value;
        }

        public string GetAssertionConsumerServiceURL() => 
            this.assertionConsumerServiceURL;

        public void SetAssertionConsumerServiceURL(string value)
        {
            this.assertionConsumerServiceURL = value;
        }

        public bool GetForceAuthn() => 
            this.forceAuthn;

        public void SetForceAuthn(bool value)
        {
            this.forceAuthn = value;
        }

        public bool GetIsPassive() => 
            this.isPassive;

        public void SetIsPassive(bool value)
        {
            this.isPassive = value;
        }

        public int GetAttributeConsumingServiceIndex() => 
            this.attributeConsumingServiceIndex;

        public void SetAttributeConsumingServiceIndex(int value)
        {
            this.attributeConsumingServiceIndex = value;
        }

        public string GetProviderName() => 
            this.providerName;

        public void SetProviderName(string value)
        {
            this.providerName = value;
        }

        public int GetAssertionConsumerServiceIndex() => 
            this.assertionConsumerServiceIndex;

        public void SetAssertionConsumerServiceIndex(int value)
        {
            this.assertionConsumerServiceIndex = value;
        }

        public bool GetAllowCreate() => 
            this.allowCreate;

        public void SetAllowCreate(bool value)
        {
            this.allowCreate = value;
        }

        public int GetAuthnContextRefType() => 
            this.authnContextRefType;

        public void SetAuthnContextRefType(int value)
        {
            this.authnContextRefType = value;
        }

        public string GetRequesterIDs() => 
            this.requesterIDs;

        public void SetRequesterIDs(string value)
        {
            this.requesterIDs = value;
        }

        public int GetFlags() => 
            this.flags;

        public void SetFlags(int value)
        {
            this.flags = value;
        }

        /// <summary>
        /// Reset runs at construction, so a fresh object carries the -1 and 0 defaults that SaveTo
        /// reads as unset.
        /// </summary>
        public SamlAuthnRequestSettings()
        {
            SamlAuthnRequestSettings self = this;
            self.Reset();
        }

        /// <summary>
        /// Adds nothing to the base behaviour; it only calls base.av().
        /// </summary>
        public override void av()
        {
            base.av();
        }

        /// <summary>
        /// These parameterless methods return the same values as the matching Get methods; Dv reads
        /// the source through them.
        /// </summary>
        public string NameIDPolicyFormat()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetNameIDPolicyFormat();
        }

        public string AuthnContextRefs()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAuthnContextRefs();
        }

        public string NameIDPolicySPNameQualifier()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetNameIDPolicySPNameQualifier();
        }

        public int ProxyCount()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetProxyCount();
        }

        public int AuthnContextComparison()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAuthnContextComparison();
        }

        public string ProtocolBinding()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetProtocolBinding();
        }

        public string IDPListGetComplete()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetIDPListGetComplete();
        }

        public string AssertionConsumerServiceURL()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAssertionConsumerServiceURL();
        }

        public bool ForceAuthn()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetForceAuthn();
        }

        public bool IsPassive()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetIsPassive();
        }

        public int AttributeConsumingServiceIndex()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAttributeConsumingServiceIndex();
        }

        public string ProviderName()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetProviderName();
        }

        public int AssertionConsumerServiceIndex()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAssertionConsumerServiceIndex();
        }

        public bool AllowCreate()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAllowCreate();
        }

        public int AuthnContextRefType()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetAuthnContextRefType();
        }

        public string RequesterIDs()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetRequesterIDs();
        }

        public int Flags()
        {
            SamlAuthnRequestSettings self = this;
            return self.GetFlags();
        }
    }
}
