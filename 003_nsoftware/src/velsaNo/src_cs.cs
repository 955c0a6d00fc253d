/*
 * Five classes derived from aw keep SAML data as flat strings, ints and byte arrays: an attribute
 * (JrJ), a statement (Jrf), an artifact (Jrd), the requested authentication context of a query
 * (Jre) and a manage-NameID request (Jrs). Each has xV to create a fresh instance and ES to copy
 * every field from another instance of the same class through its accessor aliases. Reader methods
 * pull a SAML element's contents into the fields and join repeated items into CRLF-separated text,
 * often as "Key=Value;Key=Value" lines. Writer methods rebuild elements by splitting that text
 * again, so reader output is in the shape the writers parse. Jrd only has a reader.
 */
using System;
using System.Runtime.CompilerServices;

namespace velsaNo
{
  /// <summary>
  /// Holds one SAML attribute. values keeps every attribute value as a "ContentType=...;Value=..."
  /// line, with lines separated by CRLF; U produces this text and f consumes it.
  /// </summary>
  public class JrJ : aw
  {
    protected internal int index;
    protected internal string friendlyName;
    protected internal string values;
    protected internal string nameFormat;
    protected internal string name;

    public override aw xV()
    {
      return new JrJ();
    }

    public override void ES(aw source)
    {
      // The type check runs before the casts below, and aT.c is called when source is some other
      // aw subclass.
      if (!(source is JrJ))
        aT.c();
      // Copying goes through the SpecialName aliases (X, R, Y, v, h), which return the same fields
      // as the plain getters.
      index = ((JrJ)source).X();
      friendlyName = ((JrJ)source).R();
      values = ((JrJ)source).Y();
      nameFormat = ((JrJ)source).v();
      name = ((JrJ)source).h();
    }

    /// <summary>
    /// Reads attribute into this object, replacing friendlyName, nameFormat, name and values.
    /// </summary>
    public void U(SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
    {
      if (!(attribute is SBXMLSAMLCore.TElSAMLAttributeElement))
        aT.c();
      // An encrypted attribute first gets handler attached to its encrypted element and is then
      // decrypted, so the name and value reads below see the decrypted content.
      if (attribute is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)
      {
        ((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)attribute).EncryptedElement.Handler = handler;
        ((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)attribute).Decrypt();
      }
      friendlyName = attribute.FriendlyName;
      nameFormat = attribute.NameFormat;
      name = attribute.Name;
      values = aT.e();
      // last is the index of the final value. The pos <= last test skips the loop when ValueCount
      // is zero, and last is then raised by one so the do-while stops after index ValueCount - 1.
      // Every loop in these classes uses this pattern.
      int last = attribute.ValueCount - 1;
      int pos = 0;
      if (pos <= last)
      {
        last = last + 1;
        do
        {
          SBXMLSAMLCore.TElSAMLAttributeValue value = attribute[pos];
          values = values + "ContentType=" + value.ContentType + ";" + "Value=" + value.Value;
          // The separator is written only between values, so there is no trailing CRLF. Two
          // xs:string values "a" and "b" give
          // "ContentType=xs:string;Value=a\r\nContentType=xs:string;Value=b". With no values,
          // values stays as aT.e returned it.
          if (pos < attribute.ValueCount - 1)
            values = values + "\r\n";
          pos = pos + 1;
        }
        while (pos != last);
      }
    }

    /// <summary>
    /// Writes the fields into attribute. The three names are copied, then one attribute value is
    /// appended with AddValue for each entry that JPl.R returns for values. Nothing on attribute is
    /// cleared first.
    /// </summary>
    public void f(SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
    {
      // parts is reused across entries; aT.Ei supplies its two slots each time a separator is
      // found.
      string[] parts = null;
      attribute.FriendlyName = friendlyName;
      attribute.NameFormat = nameFormat;
      attribute.Name = name;
      string[] lines = JPl.R(values);
      int last = (lines != null ? lines.Length : 0) - 1;
      int pos = 0;
      if (pos <= last)
      {
        last = last + 1;
        do
        {
          int valueIndex = attribute.AddValue();
          try
          {
            bool parsed = true;
            // parts[0] takes the text from position aT.f() up to the separator, and parts[1] takes
            // the text after the separator.
            int separator = aT.EZ(lines[pos], ";");
            if (!(separator < aT.f()))
            {
              parts = aT.Ei(parts, 2);
              parts[0] = aT.p(lines[pos], aT.f(), separator - aT.f());
              parts[1] = aT.xJ(lines[pos], separator + 1);
            }
            else parsed = false;
            // Each half must split on '=' into exactly two pieces, and its key, once lowercased,
            // must be "contenttype" or "value". The halves can come in either order, so
            // "Value=1;ContentType=xs:int" is accepted just like the form U writes.
            if (parsed)
            {
              string[] pair = aT.H(parts[0], '=', true);
              if ((pair != null ? pair.Length : 0) == 2)
                if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
                  attribute[valueIndex].ContentType = pair[1];
                else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
                  attribute[valueIndex].Value = pair[1];
                else
                  parsed = false;
              else
                parsed = false;
              // The second half is examined only when the first half was accepted.
              if (parsed)
              {
                pair = aT.H(parts[1], '=', true);
                if ((pair != null ? pair.Length : 0) == 2)
                  if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
                    attribute[valueIndex].ContentType = pair[1];
                  else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
                    attribute[valueIndex].Value = pair[1];
                  else
                    parsed = false;
                else
                  parsed = false;
              }
            }
            // Any failed check turns the whole entry into a plain string. "hello" has no ';' and
            // becomes ContentType "xs:string" with Value "hello". This also overwrites a field
            // that the first half had already set.
            if (!parsed)
            {
              attribute[valueIndex].ContentType = "xs:string";
              attribute[valueIndex].Value = lines[pos];
            }
          }
          catch (Exception)
          {
            // The value added for this entry is removed before the exception is passed on, so a
            // failure leaves no half-filled value. Values added for earlier entries stay.
            attribute.RemoveValue(valueIndex);
            throw;
          }
          pos = pos + 1;
        }
        while (pos != last);
      }
    }

    public int M()
    {
      return this.index;
    }

    public void K(int value)
    {
      this.index = value;
    }

    public string o()
    {
      return this.friendlyName;
    }

    public void q(string value)
    {
      this.friendlyName = value;
    }

    public string b()
    {
      return this.values;
    }

    public void R(string value)
    {
      this.values = value;
    }

    public string P()
    {
      return this.nameFormat;
    }

    public void M(string value)
    {
      this.nameFormat = value;
    }

    public string n()
    {
      return this.name;
    }

    public void s(string value)
    {
      this.name = value;
    }

    /// <summary>
    /// Defaults are index -1 and every string empty.
    /// </summary>
    public JrJ()
    {
      this.index = -1;
      this.friendlyName = "";
      this.values = "";
      this.nameFormat = "";
      this.name = "";
    }

    public override void xC()
    {
      base.xC();
    }

    /// <summary>
    /// The SpecialName methods forward to the plain getters and setters, and ES reads the source
    /// through the getter forms.
    /// </summary>
    [SpecialName]
    public int X()
    {
      JrJ self = this;
      return self.M();
    }

    [SpecialName]
    public void I(int value)
    {
      JrJ self = this;
      self.K(value);
    }

    [SpecialName]
    public string R()
    {
      JrJ self = this;
      return self.o();
    }

    [SpecialName]
    public string Y()
    {
      JrJ self = this;
      return self.b();
    }

    [SpecialName]
    public void Y(string value)
    {
      this.R(value);
    }

    [SpecialName]
    public string v()
    {
      JrJ self = this;
      return self.P();
    }

    [SpecialName]
    public void X(string value)
    {
      this.M(value);
    }

    [SpecialName]
    public string h()
    {
      JrJ self = this;
      return self.n();
    }

    [SpecialName]
    public void t(string value)
    {
      this.s(value);
    }
  }

  /// <summary>
  /// Holds one SAML statement, and statementType selects which fields apply. 0 is authentication
  /// (instants, session, locality, context, authorities), 1 is an attribute statement with no data
  /// here, and 2 is an authorization decision (resource, decision, evidence, actions).
  /// </summary>
  public class Jrf : aw
  {
    protected internal string sessionNotOnOrAfter;
    protected internal string authorities;
    protected internal string authnInstant;
    protected internal string authnContextClassRef;
    protected internal string sessionIndex;
    protected internal string dnsName;
    protected internal string resource;
    protected internal string evidence;
    protected internal string authnContextDecl;
    /// <summary>
    /// decision and statementType are not cleared by e. decision holds the int that JPl.a maps from
    /// the SAML decision, and U maps it back with JPl.K.
    /// </summary>
    protected internal int decision;
    protected internal string address;
    protected internal string actions;
    protected internal int statementType;
    protected internal string authnContextVersion;
    protected internal string authnContextDeclRef;

    public override aw xV()
    {
      return new Jrf();
    }

    public override void ES(aw source)
    {
      if (!(source is Jrf))
        aT.c();
      sessionNotOnOrAfter = ((Jrf)source).lk();
      authorities = ((Jrf)source).lo();
      authnInstant = ((Jrf)source).lI();
      authnContextClassRef = ((Jrf)source).lj();
      sessionIndex = ((Jrf)source).lS();
      dnsName = ((Jrf)source).lq();
      resource = ((Jrf)source).ld();
      evidence = ((Jrf)source).ly();
      authnContextDecl = ((Jrf)source).lC();
      decision = ((Jrf)source).lN();
      address = ((Jrf)source).lh();
      actions = ((Jrf)source).lV();
      statementType = ((Jrf)source).lM();
      authnContextVersion = ((Jrf)source).lu();
      authnContextDeclRef = ((Jrf)source).lG();
    }

    /// <summary>
    /// Reads statement into the fields after clearing every string with e.
    /// </summary>
    public void b(SBXMLSAMLCore.TElSAMLStatementAbstractType statement, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
    {
      if (!(statement is SBXMLSAMLCore.TElSAMLStatementAbstractType))
        aT.c();
      // e does not touch statementType or decision, so a statement of none of the three handled
      // kinds leaves both with their previous values.
      this.e();
      SBXMLSAMLCore.TElSAMLAuthnStatementElement authn;
      int last;
      int pos;
      if (statement is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
      {
        this.statementType = 0;
        authn = (SBXMLSAMLCore.TElSAMLAuthnStatementElement)statement;
        // Both instants are turned into strings with aT.U, and U converts them back with aT.e.
        this.authnInstant = aT.U(authn.AuthnInstant);
        this.sessionIndex = authn.SessionIndex;
        this.sessionNotOnOrAfter = aT.U(authn.SessionNotOnOrAfter);
        // Address and DNS name are read only when a SubjectLocality exists; otherwise they stay
        // empty from e.
        if (authn.SubjectLocality != null)
        {
          this.address = authn.SubjectLocality.Address;
          this.dnsName = authn.SubjectLocality.DNSName;
        }
        // Every choice other than sacV1 is recorded as "v2".
        if (authn.AuthnContext.Choice == SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1)
          this.authnContextVersion = "v1";
        else
          this.authnContextVersion = "v2";
        this.authnContextClassRef = authn.AuthnContext.AuthnContextClassRef;
        this.authnContextDeclRef = authn.AuthnContext.AuthnContextDeclRef;
        this.authorities = "";
        // Only the declaration element's text is kept.
        if (authn.AuthnContext.AuthnContextDecl != null)
          this.authnContextDecl = authn.AuthnContext.AuthnContextDecl.TextValue;
        last = authn.AuthnContext.AuthenticatingAuthorities.Count - 1;
        pos = 0;
        if (pos <= last)
        {
          last = last + 1;
          do
          {
            // Authorities are joined one per line with CRLF and no trailing separator, which is
            // the form U splits again.
            this.authorities = this.authorities + authn.AuthnContext.AuthenticatingAuthorities[pos];
            if (pos < authn.AuthnContext.AuthenticatingAuthorities.Count - 1)
              this.authorities = this.authorities + "\r\n";
            pos = pos + 1;
          }
          while (pos != last);
        }
      }
      else if (statement is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
        this.statementType = 1;
      else if (statement is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)
      {
        this.statementType = 2;
        SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authz = (SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)statement;
        this.resource = authz.Resource;
        this.decision = JPl.a(authz.Decision);
        // Evidence is optional and is only read when present. When building, Evidence is only
        // created if the text is non-empty.
        if (authz.Evidence != null)
          this.evidence = authz.Evidence.TextValue;
        // Each action becomes "Namespace=...;Value=..." and the actions are joined by CRLF. U
        // requires exactly this two-part shape.
        this.actions = "";
        last = authz.ActionCount - 1;
        pos = 0;
        if (pos <= last)
        {
          last = last + 1;
          do
          {
            SBXMLSAMLCore.TElSAMLActionElement action = authz[pos];
            this.actions = this.actions + "Namespace=" + action._Namespace + ";Value=" + action.Value;
            if (pos < authz.ActionCount - 1)
              this.actions = this.actions + "\r\n";
            pos = pos + 1;
          }
          while (pos != last);
        }
      }
    }

    /// <summary>
    /// Builds a new statement element from the fields according to statementType. Any value other
    /// than 0, 1 or 2 returns null.
    /// </summary>
    public SBXMLSAMLCore.TElSAMLStatementAbstractType U(SBXMLSAMLCore.TElSAMLSecurityHandler handler)
    {
      SBXMLSAMLCore.TElSAMLStatementAbstractType result = null;
      SBXMLSAMLCore.TElSAMLAuthnStatementElement authn;
      if (this.statementType == 0)
      {
        authn = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
        result = authn;
        // Empty-looking instants get defaults. When aT.a is true for authnInstant, the current UTC
        // time is used; when it is true for sessionNotOnOrAfter, the current UTC time plus one
        // hour is used, so at 10:00 UTC the session ends at 11:00 UTC.
        if (aT.a(this.authnInstant))
          authn.AuthnInstant = SBDateUtils.__Global.DateTimeUtcNow();
        else
          authn.AuthnInstant = aT.e(this.authnInstant);
        if (aT.a(this.sessionNotOnOrAfter))
          authn.SessionNotOnOrAfter = SBDateUtils.__Global.DateTimeAddHours(SBDateUtils.__Global.DateTimeUtcNow(), 1);
        else
          authn.SessionNotOnOrAfter = aT.e(this.sessionNotOnOrAfter);
        authn.SessionIndex = this.sessionIndex;
        // SubjectLocality is created when either address or dnsName has content. Both fields are
        // then assigned, even when only one has content.
        if (!aT.a(this.address) || !aT.a(this.dnsName))
        {
          authn.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
          authn.SubjectLocality.Address = this.address;
          authn.SubjectLocality.DNSName = this.dnsName;
        }
        // Only a match for "v2" selects sacV2. An empty or unknown version, as well as "v1", gives
        // sacV1.
        if (SBStrUtils.__Global.StringEquals(this.authnContextVersion, "v2", true))
          authn.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
        else
          authn.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
        authn.AuthnContext.AuthnContextClassRef = this.authnContextClassRef;
        authn.AuthnContext.AuthnContextDeclRef = this.authnContextDeclRef;
        // The declaration element is created only when there is text for it.
        if (!aT.a(this.authnContextDecl))
        {
          authn.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
          authn.AuthnContext.AuthnContextDecl.TextValue = this.authnContextDecl;
        }
        // The list is cleared first, so each entry from authorities appears exactly once, in
        // order.
        authn.AuthnContext.AuthenticatingAuthorities.Clear();
        string[] lines = JPl.R(this.authorities);
        int last = (lines != null ? lines.Length : 0) - 1;
        int pos = 0;
        if (pos <= last)
        {
          last = last + 1;
          do
          {
            authn.AuthnContext.AuthenticatingAuthorities.Add(lines[pos]);
            pos = pos + 1;
          }
          while (pos != last);
        }
      }
      else if (this.statementType == 1)
        result = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
      else if (this.statementType == 2)
      {
        SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authz = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
        result = authz;
        authz.Resource = this.resource;
        authz.Decision = JPl.K(this.decision);
        if (!string.IsNullOrEmpty(this.evidence))
        {
          authz.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
          authz.Evidence.TextValue = this.evidence;
        }
        // A malformed action raises aY(1048580, "Invalid value"), unlike JrJ.f, which falls back
        // to a plain string.
        string[] lines = JPl.R(this.actions);
        int last = (lines != null ? lines.Length : 0) - 1;
        int pos = 0;
        if (pos <= last)
        {
          last = last + 1;
          do
          {
            int actionIndex = authz.AddAction();
            try
            {
              // The line must split on ';' into exactly two parts, and each part must split on '='
              // into exactly two pieces whose key, once lowercased, is "namespace" or "value".
              // Either order works, so "Value=read;Namespace=urn:x" is accepted.
              string[] parts = aT.H(lines[pos], ';', true);
              if ((parts != null ? parts.Length : 0) != 2)
                throw new aY(1048580, "Invalid value");
              string[] pair = aT.H(parts[0], '=', true);
              if ((pair != null ? pair.Length : 0) != 2)
                throw new aY(1048580, "Invalid value");
              if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
                authz[actionIndex]._Namespace = pair[1];
              else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
                authz[actionIndex].Value = pair[1];
              else
                throw new aY(1048580, "Invalid value");
              pair = aT.H(parts[1], '=', true);
              if ((pair != null ? pair.Length : 0) != 2)
                throw new aY(1048580, "Invalid value");
              if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
                authz[actionIndex]._Namespace = pair[1];
              else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
                authz[actionIndex].Value = pair[1];
              else
                throw new aY(1048580, "Invalid value");
            }
            catch (Exception)
            {
              // The action just added is removed before rethrowing, so the element keeps only the
              // actions fully parsed from earlier lines.
              authz.RemoveAction(actionIndex);
              throw;
            }
            pos = pos + 1;
          }
          while (pos != last);
        }
      }
      return result;
    }

    /// <summary>
    /// Clears every string field to "" but leaves decision and statementType unchanged. The
    /// constructor also calls it.
    /// </summary>
    public void e()
    {
      this.sessionNotOnOrAfter = "";
      this.authorities = "";
      this.authnInstant = "";
      this.authnContextClassRef = "";
      this.sessionIndex = "";
      this.dnsName = "";
      this.resource = "";
      this.evidence = "";
      this.authnContextDecl = "";
      this.address = "";
      this.actions = "";
      this.authnContextVersion = "";
      this.authnContextDeclRef = "";
    }

    public string o()
    {
      return this.sessionNotOnOrAfter;
    }

    public void X(string value)
    {
      this.sessionNotOnOrAfter = value;
    }

    public string I()
    {
      return this.authorities;
    }

    public void e(string value)
    {
      this.authorities = value;
    }

    public string j()
    {
      return this.authnInstant;
    }

    public void h(string value)
    {
      this.authnInstant = value;
    }

    public string q()
    {
      return this.authnContextClassRef;
    }

    public void f(string value)
    {
      this.authnContextClassRef = value;
    }

    public string h()
    {
      return this.sessionIndex;
    }

    public void v(string value)
    {
      this.sessionIndex = value;
    }

    public string M()
    {
      return this.dnsName;
    }

    public void c(string value)
    {
      this.dnsName = value;
    }

    public string G()
    {
      return this.resource;
    }

    public void P(string value)
    {
      this.resource = value;
    }

    public string a()
    {
      return this.evidence;
    }

    public void s(string value)
    {
      this.evidence = value;
    }

    public string X()
    {
      return this.authnContextDecl;
    }

    public void R(string value)
    {
      this.authnContextDecl = value;
    }

    public int R()
    {
      return this.decision;
    }

    public void Y(int value)
    {
      this.decision = value;
    }

    public string w()
    {
      return this.address;
    }

    public void o(string value)
    {
      this.address = value;
    }

    public string b()
    {
      return this.actions;
    }

    public void z(string value)
    {
      this.actions = value;
    }

    public int lp()
    {
      return this.statementType;
    }

    public void UJ(int value)
    {
      this.statementType = value;
    }

    public string ll()
    {
      return this.authnContextVersion;
    }

    public void UU(string value)
    {
      this.authnContextVersion = value;
    }

    public string le()
    {
      return this.authnContextDeclRef;
    }

    public void UX(string value)
    {
      this.authnContextDeclRef = value;
    }

    /// <summary>
    /// decision and statementType start at the int default of 0, so a new instance describes an
    /// authentication statement.
    /// </summary>
    public Jrf()
    {
      this.e();
    }

    public override void xC()
    {
      base.xC();
    }

    /// <summary>
    /// These forward to the plain accessors as in JrJ, and ES reads the source through them.
    /// </summary>
    [SpecialName]
    public string lk()
    {
      Jrf self = this;
      return self.o();
    }

    [SpecialName]
    public void UW(string value)
    {
      this.X(value);
    }

    [SpecialName]
    public string lo()
    {
      Jrf self = this;
      return self.I();
    }

    [SpecialName]
    public string lI()
    {
      Jrf self = this;
      return self.j();
    }

    [SpecialName]
    public void Ue(string value)
    {
      this.h(value);
    }

    [SpecialName]
    public string lj()
    {
      Jrf self = this;
      return self.q();
    }

    [SpecialName]
    public void Ul(string value)
    {
      this.f(value);
    }

    [SpecialName]
    public string lS()
    {
      Jrf self = this;
      return self.h();
    }

    [SpecialName]
    public void Uh(string value)
    {
      this.v(value);
    }

    [SpecialName]
    public string lq()
    {
      Jrf self = this;
      return self.M();
    }

    [SpecialName]
    public string ld()
    {
      Jrf self = this;
      return self.G();
    }

    [SpecialName]
    public void Uf(string value)
    {
      this.P(value);
    }

    [SpecialName]
    public string ly()
    {
      Jrf self = this;
      return self.a();
    }

    [SpecialName]
    public void UQ(string value)
    {
      this.s(value);
    }

    [SpecialName]
    public string lC()
    {
      Jrf self = this;
      return self.X();
    }

    [SpecialName]
    public int lN()
    {
      Jrf self = this;
      return self.R();
    }

    [SpecialName]
    public void UT(int value)
    {
      this.Y(value);
    }

    [SpecialName]
    public string lh()
    {
      Jrf self = this;
      return self.w();
    }

    [SpecialName]
    public string lV()
    {
      Jrf self = this;
      return self.b();
    }

    [SpecialName]
    public void UN(string value)
    {
      this.z(value);
    }

    [SpecialName]
    public int lM()
    {
      Jrf self = this;
      return self.lp();
    }

    [SpecialName]
    public void Uv(int value)
    {
      this.UJ(value);
    }

    [SpecialName]
    public string lu()
    {
      Jrf self = this;
      return self.ll();
    }

    [SpecialName]
    public string lG()
    {
      Jrf self = this;
      return self.le();
    }
  }

  /// <summary>
  /// Holds the parts of a SAML artifact: type code, endpoint index, source ID, message handle and
  /// remaining bytes. It also holds artifactText, which a does not fill from the artifact.
  /// </summary>
  public class Jrd : aw
  {
    protected internal int endpointIndex;
    protected internal byte[] messageHandle;
    protected internal int typeCode;
    protected internal byte[] remainingArtifact;
    protected internal byte[] sourceId;
    protected internal string artifactText;

    public override aw xV()
    {
      return new Jrd();
    }

    /// <summary>
    /// Resets to type code 4, endpoint index 0, and the empty values returned by aT.P and aT.e.
    /// Both the constructor and a call it.
    /// </summary>
    public void f()
    {
      this.typeCode = 4;
      this.endpointIndex = 0;
      this.sourceId = aT.P();
      this.messageHandle = aT.P();
      this.remainingArtifact = aT.P();
      this.artifactText = aT.e();
    }

    public override void ES(aw source)
    {
      if (!(source is Jrd))
        aT.c();
      this.endpointIndex = ((Jrd)source).M();
      this.messageHandle = aT.qd(((Jrd)source).c());
      this.typeCode = ((Jrd)source).L();
      this.remainingArtifact = aT.qd(((Jrd)source).X());
      this.sourceId = aT.qd(((Jrd)source).h());
      this.artifactText = ((Jrd)source).v();
    }

    /// <summary>
    /// Loads the fields from artifact. Because f runs first, artifactText ends up as aT.e returns
    /// it.
    /// </summary>
    public void a(SBXMLSAMLBind.TElSAMLArtifact artifact)
    {
      if (!(artifact is SBXMLSAMLBind.TElSAMLArtifact))
        aT.c();
      this.f();
      this.typeCode = artifact.TypeCode;
      this.endpointIndex = artifact.EndPointIndex;
      // sourceId and messageHandle are stored from CloneArray results, while remainingArtifact is
      // assigned straight from the property.
      this.sourceId = SBBufferUtils.__Global.CloneArray(artifact.SourceID);
      this.messageHandle = SBBufferUtils.__Global.CloneArray(artifact.MessageHandle);
      this.remainingArtifact = artifact.RemainingArtifact;
    }

    public int s()
    {
      return this.endpointIndex;
    }

    public void q(int value)
    {
      this.endpointIndex = value;
    }

    public byte[] e()
    {
      return this.messageHandle;
    }

    public void R(byte[] value)
    {
      this.messageHandle = value;
    }

    public int P()
    {
      return this.typeCode;
    }

    public void U(int value)
    {
      this.typeCode = value;
    }

    public byte[] a()
    {
      return this.remainingArtifact;
    }

    public byte[] U()
    {
      return this.sourceId;
    }

    public void e(byte[] value)
    {
      this.sourceId = value;
    }

    public string j()
    {
      return this.artifactText;
    }

    public void j(string value)
    {
      this.artifactText = value;
    }

    public Jrd()
    {
      this.f();
    }

    public override void xC()
    {
      base.xC();
    }

    [SpecialName]
    public int M()
    {
      Jrd self = this;
      return self.s();
    }

    [SpecialName]
    public byte[] c()
    {
      Jrd self = this;
      return self.e();
    }

    [SpecialName]
    public int L()
    {
      Jrd self = this;
      return self.P();
    }

    [SpecialName]
    public byte[] X()
    {
      Jrd self = this;
      return self.a();
    }

    [SpecialName]
    public byte[] h()
    {
      Jrd self = this;
      return self.U();
    }

    [SpecialName]
    public string v()
    {
      Jrd self = this;
      return self.j();
    }
  }

  /// <summary>
  /// Holds the requested authentication context of a SAML authentication query along with its
  /// session index. contexts keeps one list entry per CRLF-separated line.
  /// </summary>
  public class Jre : aw
  {
    protected internal int refType;
    protected internal string contexts;
    protected internal int comparison;
    protected internal string sessionIndex;

    public override aw xV()
    {
      return new Jre();
    }

    /// <summary>
    /// Clears only the two strings. refType and comparison keep their values, and they start at 0
    /// in a new instance.
    /// </summary>
    public void L()
    {
      this.contexts = "";
      this.sessionIndex = "";
    }

    public override void ES(aw source)
    {
      if (!(source is Jre))
        aT.c();
      this.refType = ((Jre)source).K();
      this.contexts = ((Jre)source).a();
      this.comparison = ((Jre)source).w();
      this.sessionIndex = ((Jre)source).G();
    }

    /// <summary>
    /// Reads query into the fields, joining the list entries with CRLF and no trailing separator.
    /// </summary>
    public void e(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query)
    {
      this.sessionIndex = query.SessionIndex;
      this.contexts = aT.e();
      int last = query.RequestedAuthnContext.List.Count - 1;
      int pos = 0;
      if (pos <= last)
      {
        last = last + 1;
        do
        {
          this.contexts = this.contexts + query.RequestedAuthnContext.List[pos];
          if (pos != query.RequestedAuthnContext.List.Count - 1)
            this.contexts = this.contexts + "\r\n";
          pos = pos + 1;
        }
        while (pos != last);
      }
      // RefType and Comparison are stored as ints mapped by JPl.Y and JPl.b, and o maps them back
      // with JPl.D and JPl.c.
      this.refType = JPl.Y(query.RequestedAuthnContext.RefType);
      this.comparison = JPl.b(query.RequestedAuthnContext.Comparison);
    }

    /// <summary>
    /// Writes the fields into query; the session index is always assigned.
    /// </summary>
    public void o(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query)
    {
      query.SessionIndex = this.sessionIndex;
      string[] lines = JPl.R(this.contexts);
      int count = lines != null ? lines.Length : 0;
      // A new RequestedAuthnContext replaces the query's own only when there is at least one
      // context line or comparison is non-zero. With no lines and comparison 0, the query's
      // existing value is left as it was and refType is not written.
      if (count > 0 || this.comparison != 0)
      {
        query.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
        int last = count - 1;
        int pos = 0;
        if (pos <= last)
        {
          last = last + 1;
          do
          {
            query.RequestedAuthnContext.List.Add(lines[pos]);
            pos = pos + 1;
          }
          while (pos != last);
        }
        query.RequestedAuthnContext.RefType = JPl.D(this.refType);
        query.RequestedAuthnContext.Comparison = JPl.c(this.comparison);
      }
    }

    public int q()
    {
      return this.refType;
    }

    public void I(int value)
    {
      this.refType = value;
    }

    public string I()
    {
      return this.contexts;
    }

    public void j(string value)
    {
      this.contexts = value;
    }

    public int Y()
    {
      return this.comparison;
    }

    public void q(int value)
    {
      this.comparison = value;
    }

    public string b()
    {
      return this.sessionIndex;
    }

    public void h(string value)
    {
      this.sessionIndex = value;
    }

    public Jre()
    {
      this.L();
    }

    public override void xC()
    {
      base.xC();
    }

    [SpecialName]
    public int K()
    {
      Jre self = this;
      return self.q();
    }

    [SpecialName]
    public string a()
    {
      Jre self = this;
      return self.I();
    }

    [SpecialName]
    public int w()
    {
      Jre self = this;
      return self.Y();
    }

    [SpecialName]
    public string G()
    {
      Jre self = this;
      return self.b();
    }
  }

  /// <summary>
  /// Holds a SAML ManageNameID request: the NameID in an owned JrN, plus newId, newEncryptedId and
  /// terminate. R writes at most one of these three.
  /// </summary>
  public class Jrs : aw
  {
    protected internal string newId;
    protected internal JrN nameId;
    protected internal string newEncryptedId;
    protected internal string terminate;

    public override aw xV()
    {
      return new Jrs();
    }

    /// <summary>
    /// Requires nameId to exist, which is why the constructor creates it before calling f.
    /// </summary>
    public void f()
    {
      this.nameId.f();
      this.newId = "";
      this.newEncryptedId = "";
      this.terminate = "";
    }

    public override void ES(aw source)
    {
      if (!(source is Jrs))
        aT.c();
      // The NameID is copied into this object's own JrN through its ES, rather than by taking the
      // source's instance.
      this.nameId.ES((aw)((Jrs)source).nameId);
      this.newId = ((Jrs)source).U();
      this.newEncryptedId = ((Jrs)source).j();
      this.terminate = ((Jrs)source).M();
    }

    public void I(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
    {
      if (!(request is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement))
        aT.c();
      // The NameID is read through JrN.K using handler.
      this.nameId.K(request.NameID, handler);
      this.newId = request.NewID;
      // NewEncryptedID and Terminate are optional elements. When an element is absent, its field
      // is left empty.
      this.newEncryptedId = "";
      this.terminate = "";
      if (request.NewEncryptedID != null)
        this.newEncryptedId = request.NewEncryptedID.TextValue;
      if (request.Terminate != null)
        this.terminate = request.Terminate.TextValue;
    }

    /// <summary>
    /// Builds request from the fields. A fresh NameID element is filled by JrN.q, then one of three
    /// optional branches is chosen by priority.
    /// </summary>
    public void R(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler, bool allowEmpty)
    {
      request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
      this.nameId.q(request.NameID, handler);
      // newId takes priority over newEncryptedId, which takes priority over terminate. With newId
      // "" and terminate "x", only a Terminate element with text "x" is added. When all three are
      // empty, aY(1048580, "Invalid value") is thrown unless allowEmpty is true.
      if (!string.IsNullOrEmpty(this.newId))
        request.NewID = this.newId;
      else if (!string.IsNullOrEmpty(this.newEncryptedId))
      {
        request.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
        request.NewEncryptedID.TextValue = this.newEncryptedId;
      }
      else if (!string.IsNullOrEmpty(this.terminate))
      {
        request.Terminate = new SBXMLSAMLCore.TElSAMLElement();
        request.Terminate.TextValue = this.terminate;
      }
      else
      {
        if (!allowEmpty)
          throw new aY(1048580, "Invalid value");
      }
    }

    public string s()
    {
      return this.newId;
    }

    public void a(string value)
    {
      this.newId = value;
    }

    /// <summary>
    /// Returns the NameID as text through JrN.ToString. The setter q passes text and nameId to
    /// JMM.HG.L().U.
    /// </summary>
    public string e()
    {
      return this.nameId.ToString();
    }

    public void q(string value)
    {
      JMM.HG.L().U(value, this.nameId);
    }

    public string P()
    {
      return this.newEncryptedId;
    }

    public void R(string value)
    {
      this.newEncryptedId = value;
    }

    public string a()
    {
      return this.terminate;
    }

    public void U(string value)
    {
      this.terminate = value;
    }

    public Jrs()
    {
      this.nameId = new JrN();
      this.f();
    }

    /// <summary>
    /// nameId is passed by reference to aT.j, and whatever aT.j leaves is stored back before the
    /// base class's xC runs.
    /// </summary>
    public override void xC()
    {
      object holder = this.nameId;
      aT.j(ref holder);
      this.nameId = (JrN)holder;
      base.xC();
    }

    [SpecialName]
    public string U()
    {
      Jrs self = this;
      return self.s();
    }

    [SpecialName]
    public string j()
    {
      Jrs self = this;
      return self.P();
    }

    [SpecialName]
    public string M()
    {
      Jrs self = this;
      return self.a();
    }
  }
}
