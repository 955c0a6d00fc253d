/*
 * Exposes one SAML assertion statement as flat string and enum properties, and converts it to and
 * from the SBXMLSAMLCore statement objects. The public SAMLAssertionStatement wrapper holds an
 * AssertionStatementState and forwards each property to that state's Get/Set pair.
 * AssertionStatementState keeps fields for three statement kinds in one object: authentication
 * (0), attribute (1) and authorization decision (2). AssignNative fills those fields from a parsed
 * statement. ExportNative builds a new statement from the fields of the current kind only,
 * rebuilding list values from text where AssignNative had joined them with CRLF.
 */
namespace nsoftware.SecureBlackbox {
using System;
using Core;
using System.ComponentModel;

public class SAMLAssertionStatement : ICloneable, IDisposable, IDesignerProperties {
  /// <summary>
  /// Every property reads and writes this state object. The wrapper stores nothing else, and
  /// Dispose sets this field to null.
  /// </summary>
  private AssertionStatementState obj;

  public SAMLAssertionStatement() {
    this.obj = new AssertionStatementState();
  }
    
  /// <summary>
  /// Adopts the given state object without copying it, so this wrapper and any other holder of that
  /// object see the same values.
  /// </summary>
  internal SAMLAssertionStatement(AssertionStatementState obj) {
    this.obj = obj;
  }

  /// <summary>
  /// Returns the live state object rather than a copy, so changes made through it show up in this
  /// wrapper's properties.
  /// </summary>
  internal AssertionStatementState Unwrap() {
    return this.obj;
  }

  /// <summary>
  /// Every property in this class follows one pattern: call the state's getter or setter and
  /// rethrow any SecureBlackboxErrorBase as a SecureBlackboxException. This one holds the
  /// authorities as a single string with one entry per line. AssignNative joins them with CRLF, for
  /// example "a", "b" gives "a\r\nb", and ExportNative splits them back with
  /// SamlBindingConverters.SplitLines.
  /// </summary>
  [DefaultValue("")]
  public String AuthnContextAuthenticatingAuthorities {
    get {
      try {
        return obj.GetAuthenticatingAuthorities();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthenticatingAuthorities(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// After AssignNative this is "v1" for sacV1 and "v2" for any other choice. On export, a value
  /// that StringEquals accepts as "v2" gives sacV2, and anything else, including the default "",
  /// gives sacV1.
  /// </summary>
  [DefaultValue("")]
  public String AuthnContextChoice {
    get {
      try {
        return obj.GetAuthnContextChoice();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthnContextChoice(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthnContextClassRef {
    get {
      try {
        return obj.GetAuthnContextClassRef();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthnContextClassRef(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthnContextDecl {
    get {
      try {
        return obj.GetAuthnContextDecl();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthnContextDecl(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthnContextDeclRef {
    get {
      try {
        return obj.GetAuthnContextDeclRef();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthnContextDeclRef(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Kept as text made by ValueUtilities.FormatDateTime. When it is empty at export, the current
  /// UTC time is used instead of parsing.
  /// </summary>
  [DefaultValue("")]
  public String AuthnInstant {
    get {
      try {
        return obj.GetAuthnInstant();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetAuthnInstant(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthnSessionIndex {
    get {
      try {
        return obj.GetSessionIndex();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetSessionIndex(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// When this is empty at export, the session end is set to the current UTC time plus one hour. An
  /// instant of 10:00 UTC therefore gives 11:00.
  /// </summary>
  [DefaultValue("")]
  public String AuthnSessionNotOnOrAfter {
    get {
      try {
        return obj.GetSessionNotOnOrAfter();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetSessionNotOnOrAfter(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// A SubjectLocality element is exported only when this value or the DNS name is non-empty. With
  /// both empty, none is created.
  /// </summary>
  [DefaultValue("")]
  public String AuthnSubjectLocalityAddress {
    get {
      try {
        return obj.GetSubjectLocalityAddress();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetSubjectLocalityAddress(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthnSubjectLocalityDNSName {
    get {
      try {
        return obj.GetSubjectLocalityDnsName();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetSubjectLocalityDnsName(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Holds one action per CRLF-separated line, in the form "Namespace=&lt;ns&gt;;Value=&lt;v&gt;".
  /// Export rejects any line that does not split into exactly these two key=value parts.
  /// </summary>
  [DefaultValue("")]
  public String AuthzActions {
    get {
      try {
        return obj.GetActions();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetActions(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// The enum is cast to and from a plain int with no range check.
  /// SamlBindingConverters.DecisionIntToEnum maps the stored int back when exporting.
  /// </summary>
  [DefaultValue(SAMLDecisions.csadnPermit)]
  public SAMLDecisions AuthzDecision {
    get {
      try {
        return (SAMLDecisions)(obj.GetDecision());
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetDecision((int)(value));
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthzDecisionEvidence {
    get {
      try {
        return obj.GetEvidence();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetEvidence(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  [DefaultValue("")]
  public String AuthzDecisionResource {
    get {
      try {
        return obj.GetResource();
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetResource(value);
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Chooses which group of fields ExportNative reads and which statement type it builds. Fields of
  /// the other kinds are kept but ignored.
  /// </summary>
  [DefaultValue(SAMLAssertionStatementTypes.csastAuthn)]
  public SAMLAssertionStatementTypes StatementType {
    get {
      try {
        return (SAMLAssertionStatementTypes)(obj.GetStatementKind());
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetStatementKind((int)(value));
      } catch (SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Disposes the state and drops the reference. Calling Dispose a second time does nothing,
  /// because of the null check.
  /// </summary>
  public void Dispose() {
    if (this.obj != null) {
      ((IDisposable)this.obj).Dispose();
    }
    this.obj = null;
  }

  /// <summary>
  /// Wraps the state's CloneObject result in a new wrapper through the internal constructor.
  /// </summary>
  public Object Clone() {
    return new SAMLAssertionStatement((AssertionStatementState)this.obj.CloneObject());
  }

  /// <summary>
  /// Returns an empty array when the state does not implement IDesignerProperties.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    if ((object)obj is IDesignerProperties) {
      return ((IDesignerProperties)(object)obj).GetDescriptiveProps();
    }
      
    return new string[]{};
  }

  /// <summary>
  /// Returns false unless the state implements IDesignerProperties and itself reports true.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    return (object)obj is IDesignerProperties && ((IDesignerProperties)(object)obj).GetShouldSerialize();
  }
}
}

namespace Core {
using System;

/// <summary>
/// Keeps the values of one statement in string fields, plus two int fields for the decision and the
/// statement kind. AssignNative and ExportNative are the only places where the strings are parsed
/// or produced.
/// </summary>
public class AssertionStatementState : CloneableItem {
  protected internal string SessionNotOnOrAfter;
  protected internal string AuthenticatingAuthorities;
  protected internal string AuthnInstant;
  protected internal string AuthnContextClassRef;
  protected internal string SessionIndex;
  protected internal string SubjectLocalityDnsName;
  protected internal string Resource;
  protected internal string Evidence;
  protected internal string AuthnContextDecl;
  protected internal int Decision;
  protected internal string SubjectLocalityAddress;
  protected internal string Actions;
  protected internal int StatementKind;
  protected internal string AuthnContextChoice;
  protected internal string AuthnContextDeclRef;

  /// <summary>
  /// Creates a blank instance whose strings are all "" through the constructor. CopyFrom then fills
  /// it.
  /// </summary>
  public override CloneableItem NewInstance() {
    CloneableItem result = new AssertionStatementState();
    return result;
  }

  /// <summary>
  /// Calls ValueUtilities.ThrowInvalidObjectType for a source of another type. Otherwise it copies
  /// all fifteen values, including the two ints, through the source's Value properties.
  /// </summary>
  public override void CopyFrom(CloneableItem source) {
    if (!(source is AssertionStatementState)) {
      ValueUtilities.ThrowInvalidObjectType();
    }
    this.SessionNotOnOrAfter = (source as AssertionStatementState).SessionNotOnOrAfterValue;
    this.AuthenticatingAuthorities = (source as AssertionStatementState).AuthenticatingAuthoritiesValue;
    this.AuthnInstant = (source as AssertionStatementState).AuthnInstantValue;
    this.AuthnContextClassRef = (source as AssertionStatementState).AuthnContextClassRefValue;
    this.SessionIndex = (source as AssertionStatementState).SessionIndexValue;
    this.SubjectLocalityDnsName = (source as AssertionStatementState).SubjectLocalityDnsNameValue;
    this.Resource = (source as AssertionStatementState).ResourceValue;
    this.Evidence = (source as AssertionStatementState).EvidenceValue;
    this.AuthnContextDecl = (source as AssertionStatementState).AuthnContextDeclValue;
    this.Decision = (source as AssertionStatementState).DecisionValue;
    this.SubjectLocalityAddress = (source as AssertionStatementState).SubjectLocalityAddressValue;
    this.Actions = (source as AssertionStatementState).ActionsValue;
    this.StatementKind = (source as AssertionStatementState).StatementKindValue;
    this.AuthnContextChoice = (source as AssertionStatementState).AuthnContextChoiceValue;
    this.AuthnContextDeclRef = (source as AssertionStatementState).AuthnContextDeclRefValue;
  }

  /// <summary>
  /// Replaces this object's values with those of a parsed statement. The branch taken depends on
  /// the runtime type of Source.
  /// </summary>
  public void AssignNative(SBXMLSAMLCore.TElSAMLStatementAbstractType Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
    AssertionStatementState self = this;
    if (!(Source is SBXMLSAMLCore.TElSAMLStatementAbstractType)) {
      ValueUtilities.ThrowInvalidObjectType();
    }
    // Resets every string to "" so that values from an earlier statement of another kind do not
    // survive. Decision and StatementKind are not reset here, so a source of none of the three
    // known types keeps their previous values.
    self.ClearFields();
    int i;
    int last;
    if (Source is SBXMLSAMLCore.TElSAMLAuthnStatementElement) {
      this.StatementKind = 0;
      SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement = Source as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
      this.AuthnInstant = ValueUtilities.FormatDateTime(authnStatement.AuthnInstant);
      this.SessionIndex = authnStatement.SessionIndex;
      this.SessionNotOnOrAfter = ValueUtilities.FormatDateTime(authnStatement.SessionNotOnOrAfter);
      // Without a SubjectLocality element, both locality fields stay "" from ClearFields.
      if (authnStatement.SubjectLocality != null) {
        this.SubjectLocalityAddress = authnStatement.SubjectLocality.Address;
        this.SubjectLocalityDnsName = authnStatement.SubjectLocality.DNSName;
      }
      if (authnStatement.AuthnContext.Choice == SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1) {
        this.AuthnContextChoice = "v1";
      }
      else {
        this.AuthnContextChoice = "v2";
      }
      this.AuthnContextClassRef = authnStatement.AuthnContext.AuthnContextClassRef;
      this.AuthnContextDeclRef = authnStatement.AuthnContext.AuthnContextDeclRef;
      this.AuthenticatingAuthorities = "";
      // A missing AuthnContextDecl element leaves the field "". Otherwise only its TextValue is
      // kept.
      if (authnStatement.AuthnContext.AuthnContextDecl != null) {
        this.AuthnContextDecl = authnStatement.AuthnContext.AuthnContextDecl.TextValue;
      }
      // The loop visits indexes 0 to Count-1. A separator is added only between entries, so three
      // authorities give "a\r\nb\r\nc" with no trailing CRLF. With Count 0, last is -1, the body
      // is skipped and the field stays "".
      last = (authnStatement.AuthnContext.AuthenticatingAuthorities.Count - 1);
      i = 0;
      if (i <= last) {
        last++;
        do {
          this.AuthenticatingAuthorities += authnStatement.AuthnContext.AuthenticatingAuthorities[i];
          if (i < (authnStatement.AuthnContext.AuthenticatingAuthorities.Count - 1)) {
            this.AuthenticatingAuthorities += "\r\n";
          }
          i++;
        } while (!(i == last));
      }
    }
    else {
      // An attribute statement only sets the kind. None of its content is copied into this object.
      if (Source is SBXMLSAMLCore.TElSAMLAttributeStatementElement) {
        this.StatementKind = 1;
      }
      else {
        if (Source is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement) {
          this.StatementKind = 2;
          SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzStatement = Source as SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement;
          this.Resource = authzStatement.Resource;
          // Stores the decision as an int using SamlBindingConverters. ExportNative applies the
          // reverse mapping.
          this.Decision = SamlBindingConverters.DecisionEnumToInt(authzStatement.Decision);
          if (authzStatement.Evidence != null) {
            this.Evidence = authzStatement.Evidence.TextValue;
          }
          this.Actions = "";
          // Each action becomes "Namespace=<ns>;Value=<v>", joined by CRLF in the same way as the
          // authorities. Two actions give two lines, and zero actions give "".
          last = (authzStatement.ActionCount - 1);
          i = 0;
          if (i <= last) {
            last++;
            do {
              SBXMLSAMLCore.TElSAMLActionElement action = authzStatement[i];
              this.Actions = this.Actions + "Namespace=" + action._Namespace + ";Value=" + action.Value;
              if (i < (authzStatement.ActionCount - 1)) {
                this.Actions += "\r\n";
              }

              i++;
            } while (!(i == last));
          }
        }
      }
    }
  }

  /// <summary>
  /// Builds a new statement of the type selected by StatementKind. A StatementKind other than 0, 1
  /// or 2 returns null. Date strings are parsed with ValueUtilities.ParseDateTime.
  /// </summary>
  public SBXMLSAMLCore.TElSAMLStatementAbstractType ExportNative(SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
    SBXMLSAMLCore.TElSAMLStatementAbstractType result = null;
    if (this.StatementKind == 0) {
      SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
      result = authnStatement;
      if (ValueUtilities.IsNullOrEmptyString(this.AuthnInstant)) {
        authnStatement.AuthnInstant = SBDateUtils.__Global.DateTimeUtcNow();
      }
      else {
        authnStatement.AuthnInstant = ValueUtilities.ParseDateTime(this.AuthnInstant);
      }
      if (ValueUtilities.IsNullOrEmptyString(this.SessionNotOnOrAfter)) {
        authnStatement.SessionNotOnOrAfter = SBDateUtils.__Global.DateTimeAddHours(SBDateUtils.__Global.DateTimeUtcNow(), 1);
      }
      else {
        authnStatement.SessionNotOnOrAfter = ValueUtilities.ParseDateTime(this.SessionNotOnOrAfter);
      }
      authnStatement.SessionIndex = this.SessionIndex;
      // The locality element is created only when at least one of its two values is non-empty, and
      // both values are then copied as they are.
      if (!ValueUtilities.IsNullOrEmptyString(this.SubjectLocalityAddress) || !ValueUtilities.IsNullOrEmptyString(this.SubjectLocalityDnsName)) {
        authnStatement.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
        authnStatement.SubjectLocality.Address = this.SubjectLocalityAddress;
        authnStatement.SubjectLocality.DNSName = this.SubjectLocalityDnsName;
      }
      if (SBStrUtils.__Global.StringEquals(this.AuthnContextChoice, "v2", true)) {
        authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
      }
      else {
        authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
      }
      authnStatement.AuthnContext.AuthnContextClassRef = this.AuthnContextClassRef;
      authnStatement.AuthnContext.AuthnContextDeclRef = this.AuthnContextDeclRef;
      // An empty declaration produces no AuthnContextDecl element.
      if (!ValueUtilities.IsNullOrEmptyString(this.AuthnContextDecl)) {
        authnStatement.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
        authnStatement.AuthnContext.AuthnContextDecl.TextValue = this.AuthnContextDecl;
      }
      // The authorities list is cleared first, then filled with one entry per line. A null result
      // from SplitLines adds nothing.
      authnStatement.AuthnContext.AuthenticatingAuthorities.Clear();
      String[] lines = SamlBindingConverters.SplitLines(this.AuthenticatingAuthorities);
      if (lines != null) {
        int i = 0;
        while (i < ((lines != null) ? lines.Length : 0)) {
          authnStatement.AuthnContext.AuthenticatingAuthorities.Add(lines[i]);
          i++;
        }
      }
    }
    else {
      // An attribute statement is returned empty, matching AssignNative, which copies nothing from
      // one.
      if (this.StatementKind == 1) {
        result = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
      }
      else {
        if (this.StatementKind == 2) {
          SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzStatement = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
          result = authzStatement;
          authzStatement.Resource = this.Resource;
          authzStatement.Decision = SamlBindingConverters.DecisionIntToEnum(this.Decision);
          // An Evidence element is created only for a non-empty string. A null or "" value leaves
          // it unset.
          if ((Evidence != null ? Evidence.Length : 0) > 0) {
            authzStatement.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
            authzStatement.Evidence.TextValue = this.Evidence;
          }
          String[] lines = SamlBindingConverters.SplitLines(this.Actions);
          if (lines != null) {
            int i = 0;
            while (i < ((lines != null) ? lines.Length : 0)) {
              // The action is added before parsing so that its index can be filled through the
              // indexer. The catch block below removes it again when its line is rejected.
              int actionIndex = authzStatement.AddAction();
              try {
                // The line must split on ';' into exactly two parts. Each part must split on '='
                // into a key and a value. Keys are lower-cased before they are compared, so their
                // order and case do not matter. "Value=read;NAMESPACE=urn:a" sets Value "read" and
                // namespace "urn:a". If both parts use the same key, the second one wins.
                String[] pairs = ValueUtilities.SplitByChar(lines[i], ';', true);
                if ((pairs != null ? pairs.Length : 0) != 2) {
                  throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
                String[] keyValue = ValueUtilities.SplitByChar(pairs[0], '=', true);
                if ((keyValue != null ? keyValue.Length : 0) != 2) {
                  throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
                if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(keyValue[0]))) {
                  authzStatement[actionIndex]._Namespace = keyValue[1];
                }
                else {
                  if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(keyValue[0]))) {
                    authzStatement[actionIndex].Value = keyValue[1];
                  }
                  else {
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                  }
                }

                keyValue = ValueUtilities.SplitByChar(pairs[1], '=', true);
                if ((keyValue != null ? keyValue.Length : 0) != 2) {
                  throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                }
                if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(keyValue[0]))) {
                  authzStatement[actionIndex]._Namespace = keyValue[1];
                }
                else {
                  if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(keyValue[0]))) {
                    authzStatement[actionIndex].Value = keyValue[1];
                  }
                  else {
                    throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                  }
                }
              }
              catch (Exception) {
                authzStatement.RemoveAction(actionIndex);
                throw;
              }

              i++;
            }
          }
        }
      }
    }

    return result;
  }

  /// <summary>
  /// Resets the thirteen string fields to "" so that getters and the export checks see empty
  /// strings instead of null. The two int fields are left unchanged.
  /// </summary>
  public void ClearFields() {
    this.SessionNotOnOrAfter = "";
    this.AuthenticatingAuthorities = "";
    this.AuthnInstant = "";
    this.AuthnContextClassRef = "";
    this.SessionIndex = "";
    this.SubjectLocalityDnsName = "";
    this.Resource = "";
    this.Evidence = "";
    this.AuthnContextDecl = "";
    this.SubjectLocalityAddress = "";
    this.Actions = "";
    this.AuthnContextChoice = "";
    this.AuthnContextDeclRef = "";
  }

  /// <summary>
  /// The Get/Set pairs below read and write their fields directly, with no validation. Checks
  /// happen only in ExportNative.
  /// </summary>
  public String GetSessionNotOnOrAfter() {
    String result = this.SessionNotOnOrAfter;
    return result;
  }

  public void SetSessionNotOnOrAfter(string value) {
    this.SessionNotOnOrAfter = value;
  }

  public String GetAuthenticatingAuthorities() {
    String result = this.AuthenticatingAuthorities;
    return result;
  }

  public void SetAuthenticatingAuthorities(string value) {
    this.AuthenticatingAuthorities = value;
  }

  public String GetAuthnInstant() {
    String result = this.AuthnInstant;
    return result;
  }

  public void SetAuthnInstant(string value) {
    this.AuthnInstant = value;
  }

  public String GetAuthnContextClassRef() {
    String result = this.AuthnContextClassRef;
    return result;
  }

  public void SetAuthnContextClassRef(string value) {
    this.AuthnContextClassRef = value;
  }

  public String GetSessionIndex() {
    String result = this.SessionIndex;
    return result;
  }

  public void SetSessionIndex(string value) {
    this.SessionIndex = value;
  }

  public String GetSubjectLocalityDnsName() {
    String result = this.SubjectLocalityDnsName;
    return result;
  }

  public void SetSubjectLocalityDnsName(string value) {
    this.SubjectLocalityDnsName = value;
  }

  public String GetResource() {
    String result = this.Resource;
    return result;
  }

  public void SetResource(string value) {
    this.Resource = value;
  }

  public String GetEvidence() {
    String result = this.Evidence;
    return result;
  }

  public void SetEvidence(string value) {
    this.Evidence = value;
  }

  public String GetAuthnContextDecl() {
    String result = this.AuthnContextDecl;
    return result;
  }

  public void SetAuthnContextDecl(string value) {
    this.AuthnContextDecl = value;
  }

  public int GetDecision() {
    int result = this.Decision;
    return result;
  }

  public void SetDecision(int value) {
    this.Decision = value;
  }

  public String GetSubjectLocalityAddress() {
    String result = this.SubjectLocalityAddress;
    return result;
  }

  public void SetSubjectLocalityAddress(string value) {
    this.SubjectLocalityAddress = value;
  }

  public String GetActions() {
    String result = this.Actions;
    return result;
  }

  public void SetActions(string value) {
    this.Actions = value;
  }

  public int GetStatementKind() {
    int result = this.StatementKind;
    return result;
  }

  public void SetStatementKind(int value) {
    this.StatementKind = value;
  }
  
  public String GetAuthnContextChoice() {
    String result = this.AuthnContextChoice;
    return result;
  }

  public void SetAuthnContextChoice(string value) {
    this.AuthnContextChoice = value;
  }

  public String GetAuthnContextDeclRef() {
    String result = this.AuthnContextDeclRef;
    return result;
  }

  public void SetAuthnContextDeclRef(string value) {
    this.AuthnContextDeclRef = value;
  }

  /// <summary>
  /// Starts every string at "" through ClearFields. Decision and StatementKind start at 0, which
  /// ExportNative treats as an authentication statement.
  /// </summary>
  public AssertionStatementState() {
    AssertionStatementState self = this;
    self.ClearFields();
  }

  public override void DisposeManaged() {
    base.DisposeManaged();
  }

  /// <summary>
  /// The Value properties only forward to the Get/Set methods. CopyFrom reads the source through
  /// them.
  /// </summary>
  public String SessionNotOnOrAfterValue {
    get {
      AssertionStatementState self = this;
      return self.GetSessionNotOnOrAfter();
    }
    set {
      AssertionStatementState self = this;
      self.SetSessionNotOnOrAfter(value);
    }
  }
  public String AuthenticatingAuthoritiesValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthenticatingAuthorities();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthenticatingAuthorities(value);
    }
  }
  public String AuthnInstantValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthnInstant();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthnInstant(value);
    }
  }
  public String AuthnContextClassRefValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthnContextClassRef();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthnContextClassRef(value);
    }
  }
  public String SessionIndexValue {
    get {
      AssertionStatementState self = this;
      return self.GetSessionIndex();
    }
    set {
      AssertionStatementState self = this;
      self.SetSessionIndex(value);
    }
  }
  public String SubjectLocalityDnsNameValue {
    get {
      AssertionStatementState self = this;
      return self.GetSubjectLocalityDnsName();
    }
    set {
      AssertionStatementState self = this;
      self.SetSubjectLocalityDnsName(value);
    }
  }
  public String ResourceValue {
    get {
      AssertionStatementState self = this;
      return self.GetResource();
    }
    set {
      AssertionStatementState self = this;
      self.SetResource(value);
    }
  }
  public String EvidenceValue {
    get {
      AssertionStatementState self = this;
      return self.GetEvidence();
    }
    set {
      AssertionStatementState self = this;
      self.SetEvidence(value);
    }
  }
  public String AuthnContextDeclValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthnContextDecl();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthnContextDecl(value);
    }
  }
  public int DecisionValue {
    get {
      AssertionStatementState self = this;
      return self.GetDecision();
    }
    set {
      AssertionStatementState self = this;
      self.SetDecision(value);
    }
  }
  public String SubjectLocalityAddressValue {
    get {
      AssertionStatementState self = this;
      return self.GetSubjectLocalityAddress();
    }
    set {
      AssertionStatementState self = this;
      self.SetSubjectLocalityAddress(value);
    }
  }
  public String ActionsValue {
    get {
      AssertionStatementState self = this;
      return self.GetActions();
    }
    set {
      AssertionStatementState self = this;
      self.SetActions(value);
    }
  }
  public int StatementKindValue {
    get {
      AssertionStatementState self = this;
      return self.GetStatementKind();
    }
    set {
      AssertionStatementState self = this;
      self.SetStatementKind(value);
    }
  }
  public String AuthnContextChoiceValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthnContextChoice();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthnContextChoice(value);
    }
  }
  public String AuthnContextDeclRefValue {
    get {
      AssertionStatementState self = this;
      return self.GetAuthnContextDeclRef();
    }
    set {
      AssertionStatementState self = this;
      self.SetAuthnContextDeclRef(value);
    }
  }
}
}
