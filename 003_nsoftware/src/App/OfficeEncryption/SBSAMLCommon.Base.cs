/*
 * Converts between objects from the SBXMLSAMLCore/SBXMLSAMLProtocol library and flat records of
 * strings and integer codes that can be copied with CopyFrom. EntryItem holds a condition,
 * IdpEntry an identity-provider entry and SamlStatement a statement. On each record, AssignNative
 * reads a library element into the fields, and ExportNative builds a new element or fills a given
 * one. Multi-valued parts such as audiences, authorities and actions are stored as one string with
 * CRLF between entries, and ExportNative splits that string back into lines. The typed list
 * classes supply item and list factories to ItemCollectionBase and add a cast indexer for their
 * item type.
 */
using System;
using System.Collections.Generic;

#pragma warning disable CA1806
#pragma warning disable CA1822
#pragma warning disable CA1031

namespace App.OfficeEncryption {
/// <summary>
/// Condition record whose _conditionType code chooses the library class: 0 is an audience
/// restriction, 1 is one-time use, 2 is a proxy restriction. The constructor calls Reset, so a new
/// instance is type 0 with an empty value.
/// </summary>
public class EntryItem : CryptoKeyBase {
  
  // Fields
  protected internal int _conditionType;
  /// <summary>
  /// Text form depends on the type. Type 0 holds the audiences joined by CRLF. Type 1 is empty.
  /// Type 2 holds the proxy Count as decimal text on the first line and one audience per following
  /// line. Example: Count 2 with audiences a and b gives "2\r\na\r\nb".
  /// </summary>
  protected internal string _conditionValue;
  
  
  // Methods
  public override CryptoKeyBase CreateInstance() {
    CryptoKeyBase result = new EntryItem();
    return result;
  }
  
  /// <summary>
  /// The type check runs before either field is read, so a source of another record type never
  /// reaches the casts below.
  /// </summary>
  public override void CopyFrom(CryptoKeyBase source) {
    if (!(source is EntryItem)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    _conditionType = (source as EntryItem).ConditionType;
    _conditionValue = (source as EntryItem).ConditionValue;
  }
  
  /// <summary>
  /// Reads a library condition into the text form kept in _conditionValue, which ExportNative can
  /// turn back into an element.
  /// </summary>
  public void AssignNative(SBXMLSAMLCore.TElSAMLConditionAbstractType Source) {
    EntryItem self = this;
    // `is` is false for null, so a null Source is also sent to RaiseInvalidArgument.
    if (!(Source is SBXMLSAMLCore.TElSAMLConditionAbstractType)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    // Reset empties _conditionValue before anything is appended to it. Without it, audiences would
    // be added after the previous value. A one-time-use source also ends up with an empty value
    // this way.
    self.Reset();
    int index;
    SBXMLSAMLCore.TElSAMLAudienceElement audience;
    int lastIndex;
    if (Source is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement) {
      _conditionType = 0;
      lastIndex = (Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1;
      index = 0;
      // The loop visits indices 0 through AudienceCount-1 once each. lastIndex is raised by one so
      // the do-while stops after the last index. With zero audiences the guard skips the loop
      // entirely.
      if (index<=lastIndex) {
        lastIndex++;
        do {
            audience = (Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[index];
            _conditionValue += audience.Value;
            // The separator goes only between entries, so audiences x and y give "x\r\ny" with no
            // trailing CRLF.
            if (index < (Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1) {
              _conditionValue = _conditionValue + "\r\n";
            }
          index++;
        } while (index!=lastIndex);
      }
    } else 
    if (Source is SBXMLSAMLCore.TElSAMLOneTimeUseElement) {
      _conditionType = 1;
    } else 
    if (Source is SBXMLSAMLCore.TElSAMLProxyRestrictionElement) {
      _conditionType = 2;
      // Count is written first so it always sits on line one. ExportNative reads it back from
      // lines[0].
      _conditionValue = EncryptionHelpers.IntToStr((Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count);
      lastIndex = (Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AudienceCount - 1;
      index = 0;
      if (index<=lastIndex) {
        lastIndex++;
        do {
            audience = (Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[index];
            // Each audience is prefixed with CRLF rather than followed by one, because the count
            // already occupies the first line. With no audiences the value is just the count, for
            // example "3".
            _conditionValue = _conditionValue + "\r\n" + audience.Value;
          index++;
        } while (index!=lastIndex);
      }
    }
  }
  
  /// <summary>
  /// Builds a fresh library element from the stored code and text. A code other than 0, 1 or 2
  /// leaves the result null.
  /// </summary>
  public SBXMLSAMLCore.TElSAMLConditionAbstractType ExportNative() {
    string[] lines;
    int audienceIndex;
    int lineIndex;
    SBXMLSAMLCore.TElSAMLConditionAbstractType result = null;
    if (_conditionType == 0) {
      result = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
      // Each line returned by SplitLines becomes one audience in order. A null result gives an
      // audience restriction with no audiences.
      lines = SessionIndexParser.SplitLines(_conditionValue);
      if (lines != null) {
        lineIndex = 0;
        for (; lineIndex<lines.Length; lineIndex++) {
          audienceIndex = (result as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AddAudience();
          ((result as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[audienceIndex]).Value = lines[lineIndex];
        } // for
      } // if
    } else 
    if (_conditionType == 1) {
      result = new SBXMLSAMLCore.TElSAMLOneTimeUseElement();
    } else 
    if (_conditionType == 2) {
      result = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
      lines = SessionIndexParser.SplitLines(_conditionValue);
      // The proxy element keeps its default Count and gets no audiences unless at least one line
      // exists. Line one is parsed as a 64-bit integer, non-numeric text gives 0, and the value is
      // cast to int.
      if ((((lines!=null)? lines.Length : 0) > 0)) {
        (result as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count = (int)EncryptionHelpers.StrToInt64Def(lines[0], 0);
        int lastLine;
        lastLine = ((lines!=null)? lines.Length : 0) - 1;
        // Audience lines start at index 1 because lines[0] held the count. For "2\r\na\r\nb" the
        // loop runs for indices 1 and 2 and adds a and b.
        lineIndex = 1;
        if (lineIndex<=lastLine) {
          lastLine++;
          do {
              audienceIndex = (result as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AddAudience();
              ((result as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[audienceIndex]).Value = lines[lineIndex];
            lineIndex++;
          } while (lineIndex!=lastLine);
        }
      }
    }
    return result;
  }
  
  /// <summary>
  /// Puts the record back in its initial state: type 0, audience restriction, with an empty value.
  /// AssignNative calls this before reading a new source.
  /// </summary>
  public void Reset() {
    _conditionType = 0;
    _conditionValue = "";
  }
  
  public int GetConditionType() {
    int result = _conditionType;
    return result;
  }
  
  public void SetConditionType(int v) {
    _conditionType = v;
  }
  
  public string GetConditionValue() {
    string result = _conditionValue;
    return result;
  }
  
  public void SetConditionValue(string v) {
    _conditionValue = v;
  }
  
  // Constructors
  public EntryItem() : base() {
  {
    // A new EntryItem is therefore a type-0 condition with an empty value rather than holding a
    // null string.
    EntryItem self = this;
    self.Reset();
  }}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  // Properties
  public int ConditionType{
    get {
      EntryItem self = this;
      return self.GetConditionType();
    }
    set {
      EntryItem self = this;
      self.SetConditionType(value);
    }
  }
  
  public string ConditionValue{
    get {
      EntryItem self = this;
      return self.GetConditionValue();
    }
    set {
      EntryItem self = this;
      self.SetConditionValue(value);
    }
  }
}

/// <summary>
/// Typed collection of LogoutRequestState items. CreateItem supplies the item type and CreateNew
/// supplies the list type to the base collection's factories.
/// </summary>
public class LogoutRequestStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new LogoutRequestStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new LogoutRequestState();
    return result;
  }
  
  // Constructors
  public LogoutRequestStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  /// <summary>
  /// Copying is allowed only into another LogoutRequestStateList. The check runs before the base
  /// copy, so a destination of another list type is reported through RaiseInvalidArgument first.
  /// </summary>
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is LogoutRequestStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public LogoutRequestState GetLogoutRequest(int Index) {
    LogoutRequestStateList self = this;
    // The cast throws InvalidCastException if the slot holds an item of another type. Index range
    // handling is left to GetItemAt.
    LogoutRequestState result = (LogoutRequestState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("LogoutRequests")]
  public LogoutRequestState this[int index] {
    // Read-only indexer; the IndexerName attribute makes it appear as LogoutRequests to languages
    // that use named indexed properties.
    get {
      LogoutRequestStateList self = this;
      return self.GetLogoutRequest(index);
    }
  }
}

/// <summary>
/// Same factory, copy-check and cast-indexer arrangement as the other state lists, here for
/// ManageNameIdRequestState items.
/// </summary>
public class ManageNameIdRequestStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new ManageNameIdRequestStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new ManageNameIdRequestState();
    return result;
  }
  
  // Constructors
  public ManageNameIdRequestStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  /// <summary>
  /// Rejects destinations that are not ManageNameIdRequestStateList before the base class copies
  /// anything.
  /// </summary>
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is ManageNameIdRequestStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public ManageNameIdRequestState GetManageNameIdRequest(int Index) {
    ManageNameIdRequestStateList self = this;
    ManageNameIdRequestState result = (ManageNameIdRequestState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("ManageNameIdRequests")]
  public ManageNameIdRequestState this[int index] {
    get {
      ManageNameIdRequestStateList self = this;
      return self.GetManageNameIdRequest(index);
    }
  }
}

/// <summary>
/// State list for ResponseState items, with the same factories, copy check and typed indexer.
/// </summary>
public class ResponseStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new ResponseStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new ResponseState();
    return result;
  }
  
  // Constructors
  public ResponseStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  /// <summary>
  /// CopyTo accepts only a ResponseStateList destination.
  /// </summary>
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is ResponseStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public ResponseState GetResponse(int Index) {
    ResponseStateList self = this;
    ResponseState result = (ResponseState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("Responses")]
  public ResponseState this[int index] {
    get {
      ResponseStateList self = this;
      return self.GetResponse(index);
    }
  }
}

/// <summary>
/// State list for NameIdMappingRequestState items, built the same way.
/// </summary>
public class NameIdMappingRequestStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new NameIdMappingRequestStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new NameIdMappingRequestState();
    return result;
  }
  
  // Constructors
  public NameIdMappingRequestStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is NameIdMappingRequestStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public NameIdMappingRequestState GetNameIdMappingRequest(int Index) {
    NameIdMappingRequestStateList self = this;
    NameIdMappingRequestState result = (NameIdMappingRequestState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("NameIdMappingRequests")]
  public NameIdMappingRequestState this[int index] {
    get {
      NameIdMappingRequestStateList self = this;
      return self.GetNameIdMappingRequest(index);
    }
  }
}

/// <summary>
/// State list for AuthnRequestState items. CreateItem determines what the base collection creates
/// when it needs a new element.
/// </summary>
public class AuthnRequestStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new AuthnRequestStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new AuthnRequestState();
    return result;
  }
  
  // Constructors
  public AuthnRequestStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is AuthnRequestStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public AuthnRequestState GetAuthnRequest(int Index) {
    AuthnRequestStateList self = this;
    AuthnRequestState result = (AuthnRequestState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("AuthnRequests")]
  public AuthnRequestState this[int index] {
    get {
      AuthnRequestStateList self = this;
      return self.GetAuthnRequest(index);
    }
  }
}

/// <summary>
/// State list for AttributeQueryRequestState items, built the same way.
/// </summary>
public class AttributeQueryRequestStateList : ItemCollectionBase, System.Collections.IList {
  
  // Methods
  public override ItemCollectionBase CreateNew() {
    ItemCollectionBase result = new AttributeQueryRequestStateList();
    return result;
  }
  
  public override CryptoKeyBase CreateItem() {
    CryptoKeyBase result = new AttributeQueryRequestState();
    return result;
  }
  
  // Constructors
  public AttributeQueryRequestStateList() : base() {}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  /// <summary>
  /// CopyTo accepts only an AttributeQueryRequestStateList destination.
  /// </summary>
  public override void CopyTo(ItemCollectionBase dest) {
    if (!(dest is AttributeQueryRequestStateList)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    base.CopyTo(dest);
  }
  
  public AttributeQueryRequestState GetAttributeQueryRequest(int Index) {
    AttributeQueryRequestStateList self = this;
    AttributeQueryRequestState result = (AttributeQueryRequestState)(self.GetItemAt(Index));
    return result;
  }
  
  // Properties
  [System.Runtime.CompilerServices.IndexerName("AttributeQueryRequests")]
  public AttributeQueryRequestState this[int index] {
    get {
      AttributeQueryRequestStateList self = this;
      return self.GetAttributeQueryRequest(index);
    }
  }
}

/// <summary>
/// Identity-provider entry holding three strings that map directly onto ProviderID, Loc and Name of
/// the library's IdP entry element.
/// </summary>
public class IdpEntry : CryptoKeyBase {
  
  // Fields
  protected internal string _providerId;
  protected internal string _location;
  protected internal string _name;
  
  
  // Methods
  public override CryptoKeyBase CreateInstance() {
    CryptoKeyBase result = new IdpEntry();
    return result;
  }
  
  /// <summary>
  /// Copies through the source's public properties after the type check. All three strings are
  /// shared references, since strings are immutable.
  /// </summary>
  public override void CopyFrom(CryptoKeyBase source) {
    if (!(source is IdpEntry)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    _providerId = (source as IdpEntry).ProviderId;
    _location = (source as IdpEntry).Location;
    _name = (source as IdpEntry).Name;
  }
  
  /// <summary>
  /// The `is` test rejects a null Source through RaiseInvalidArgument. Loc in the library element
  /// maps to _location here.
  /// </summary>
  public void AssignNative(SBXMLSAMLProtocol.TElSAMLIDPEntryElement Source) {
    if (!(Source is SBXMLSAMLProtocol.TElSAMLIDPEntryElement)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    _providerId = Source.ProviderID;
    _location = Source.Loc;
    _name = Source.Name;
  }
  
  /// <summary>
  /// Writes into an element the caller already owns instead of creating one. Any values already in
  /// Dest for these three properties are overwritten.
  /// </summary>
  public void ExportNative(SBXMLSAMLProtocol.TElSAMLIDPEntryElement Dest) {
    Dest.ProviderID = _providerId;
    Dest.Loc = _location;
    Dest.Name = _name;
  }
  
  public string GetProviderId() {
    string result = _providerId;
    return result;
  }
  
  public void SetProviderId(string v) {
    _providerId = v;
  }
  
  public string GetLocation() {
    string result = _location;
    return result;
  }
  
  public void SetLocation(string v) {
    _location = v;
  }
  
  public string GetName() {
    string result = _name;
    return result;
  }
  
  public void SetName(string v) {
    _name = v;
  }
  
  // Constructors
  public IdpEntry() : base() {
    // All three fields start as empty strings, so ExportNative on a new entry writes empty strings
    // rather than null.
    _providerId = "";
    _location = "";
    _name = "";
  }

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  // Properties
  /// <summary>
  ///  URI of the IdP
  /// </summary>
  public string ProviderId{
    get {
      IdpEntry self = this;
      return self.GetProviderId();
    }
    set {
      IdpEntry self = this;
      self.SetProviderId(value);
    }
  }
  
  /// <summary>
  ///  An optional URL for accessing the authenticating authority’s authentication service.
  /// </summary>
  public string Location{
    get {
      IdpEntry self = this;
      return self.GetLocation();
    }
    set {
      IdpEntry self = this;
      self.SetLocation(value);
    }
  }
  
  /// <summary>
  ///  An optional human-readable name for the identity provider.
  /// </summary>
  public string Name{
    get {
      IdpEntry self = this;
      return self.GetName();
    }
    set {
      IdpEntry self = this;
      self.SetName(value);
    }
  }
}

/// <summary>
/// Statement record whose _statementType code chooses the library class: 0 is an authentication
/// statement, 1 is an attribute statement, 2 is an authorization decision statement. Only types 0
/// and 2 carry data in these fields.
/// </summary>
public class SamlStatement : CryptoKeyBase {
  
  // Fields
  protected internal string _sessionNotOnOrAfter;
  /// <summary>
  /// Authorities are stored joined by CRLF, for example "urn:a\r\nurn:b", and are split back into
  /// list entries by ExportNative.
  /// </summary>
  protected internal string _authenticatingAuthorities;
  protected internal string _authnInstant;
  protected internal string _contextClassRef;
  protected internal string _sessionIndex;
  protected internal string _dnsName;
  protected internal string _resource;
  protected internal string _evidence;
  protected internal string _contextDecl;
  /// <summary>
  /// Integer form of the library's decision enum, produced by SessionIndexParser.DecisionEnumToInt
  /// and turned back by DecisionIntToEnum. Reset does not clear it.
  /// </summary>
  protected internal int _decision;
  protected internal string _address;
  /// <summary>
  /// One action per line in the form "Namespace=&lt;ns&gt;;Value=&lt;value&gt;", for example
  /// "Namespace=urn:x;Value=read". ExportNative requires exactly this two-pair shape on every line.
  /// </summary>
  protected internal string _actions;
  /// <summary>
  /// Reset does not clear this code. AssignNative sets it only when the source is one of the three
  /// recognised statement classes.
  /// </summary>
  protected internal int _statementType;
  /// <summary>
  /// Holds "v1" or "v2" after AssignNative. On export, anything not equal to "v2" produces the v1
  /// context choice.
  /// </summary>
  protected internal string _contextChoice;
  protected internal string _contextDeclRef;
  
  
  // Methods
  public override CryptoKeyBase CreateInstance() {
    CryptoKeyBase result = new SamlStatement();
    return result;
  }
  
  /// <summary>
  /// Copies all fifteen fields through their public properties after checking the source type, so
  /// the copy matches field for field.
  /// </summary>
  public override void CopyFrom(CryptoKeyBase source) {
    if (!(source is SamlStatement)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    _sessionNotOnOrAfter = (source as SamlStatement).SessionNotOnOrAfter;
    _authenticatingAuthorities = (source as SamlStatement).AuthenticatingAuthorities;
    _authnInstant = (source as SamlStatement).AuthnInstant;
    _contextClassRef = (source as SamlStatement).ContextClassRef;
    _sessionIndex = (source as SamlStatement).SessionIndex;
    _dnsName = (source as SamlStatement).DnsName;
    _resource = (source as SamlStatement).Resource;
    _evidence = (source as SamlStatement).Evidence;
    _contextDecl = (source as SamlStatement).ContextDecl;
    _decision = (source as SamlStatement).Decision;
    _address = (source as SamlStatement).Address;
    _actions = (source as SamlStatement).Actions;
    _statementType = (source as SamlStatement).StatementType;
    _contextChoice = (source as SamlStatement).ContextChoice;
    _contextDeclRef = (source as SamlStatement).ContextDeclRef;
  }
  
  /// <summary>
  /// Reads a library statement into the flat fields. Dates become strings, and lists become
  /// CRLF-joined text.
  /// </summary>
  public void AssignNative(SBXMLSAMLCore.TElSAMLStatementAbstractType Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
    SamlStatement self = this;
    if (!(Source is SBXMLSAMLCore.TElSAMLStatementAbstractType)) {
      EncryptionHelpers.RaiseInvalidArgument();
    }
    // Reset empties every string field, so fields the branch below does not set, and the strings
    // that are appended to, start from "".
    self.Reset();
    SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement;
    SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzStatement;
    SBXMLSAMLCore.TElSAMLActionElement action;
    int index;
    int lastIndex;
    if (Source is SBXMLSAMLCore.TElSAMLAuthnStatementElement) {
      _statementType = 0;
      authnStatement = Source as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
      // Both instants go through DateTimeToString. ExportNative parses them back with
      // StringToDateTime.
      _authnInstant = EncryptionHelpers.DateTimeToString(authnStatement.AuthnInstant);
      _sessionIndex = authnStatement.SessionIndex;
      _sessionNotOnOrAfter = EncryptionHelpers.DateTimeToString(authnStatement.SessionNotOnOrAfter);
      // Locality is optional in the element. When it is absent, _address and _dnsName stay empty,
      // which also stops ExportNative from creating one.
      if (authnStatement.SubjectLocality!= null) {
        _address = authnStatement.SubjectLocality.Address;
        _dnsName = authnStatement.SubjectLocality.DNSName;
      }
      // Any choice other than sacV1 is recorded as "v2".
      if (authnStatement.AuthnContext.Choice == SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1) {
        _contextChoice = "v1";
      } else {
        _contextChoice = "v2";
      }
      _contextClassRef = authnStatement.AuthnContext.AuthnContextClassRef;
      _contextDeclRef = authnStatement.AuthnContext.AuthnContextDeclRef;
      _authenticatingAuthorities = "";
      // The declaration is optional; when absent, _contextDecl stays empty.
      if (authnStatement.AuthnContext.AuthnContextDecl!=null) {
        _contextDecl = authnStatement.AuthnContext.AuthnContextDecl.TextValue;
      }
      // Same bounded do-while as elsewhere: indices 0 through Count-1, skipped for an empty list,
      // with CRLF placed only between entries.
      lastIndex = authnStatement.AuthnContext.AuthenticatingAuthorities.Count - 1;
      index = 0;
      if (index<=lastIndex) {
        lastIndex++;
        do {
          _authenticatingAuthorities = _authenticatingAuthorities + authnStatement.AuthnContext.AuthenticatingAuthorities[index];
          if (index < authnStatement.AuthnContext.AuthenticatingAuthorities.Count - 1) {
            _authenticatingAuthorities = _authenticatingAuthorities + "\r\n";
          }
          index++;
        } while (index!=lastIndex);
      }
    } else 
    if (Source is SBXMLSAMLCore.TElSAMLAttributeStatementElement) {
      _statementType = 1;
    } else 
    if (Source is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement) {
      _statementType = 2;
      authzStatement = Source as SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement;
      _resource = authzStatement.Resource;
      // The decision enum is mapped to an integer by SessionIndexParser.DecisionEnumToInt.
      _decision = SessionIndexParser.DecisionEnumToInt(authzStatement.Decision);
      if (authzStatement.Evidence != null) {
        _evidence = authzStatement.Evidence.TextValue;
      }
      _actions = "";
      lastIndex = authzStatement.ActionCount - 1;
      index = 0;
      if (index<=lastIndex) {
        lastIndex++;
        do {
          action = (authzStatement)[index];
          // Each action becomes one line in the format ExportNative parses. Two actions give
          // "Namespace=n1;Value=v1\r\nNamespace=n2;Value=v2".
          _actions = _actions + "Namespace=" + action._Namespace + ";Value=" + action.Value;
          if (index < authzStatement.ActionCount - 1) {
            _actions = _actions + "\r\n";
          }
          index++;
        } while (index!=lastIndex);
      }
    }
  }
  
  /// <summary>
  /// Builds a new library statement from the fields; a code other than 0, 1 or 2 returns null.
  /// </summary>
  public SBXMLSAMLCore.TElSAMLStatementAbstractType ExportNative(SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
    SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement;
    SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzStatement;
    string[] lines;
    string[] parts;
    string[] pair;
    int lineIndex;
    int partIndex;
    int actionIndex;
    SBXMLSAMLCore.TElSAMLStatementAbstractType result = null;
    if (_statementType == 0) {
      authnStatement = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
      result = authnStatement;
      // An empty AuthnInstant means the statement is stamped with the current UTC time.
      if (EncryptionHelpers.IsEmptyString(_authnInstant)) {
        authnStatement.AuthnInstant = SBDateUtils.__Global.DateTimeUtcNow();
      } else {
        authnStatement.AuthnInstant = EncryptionHelpers.StringToDateTime(_authnInstant);
      }
      if (EncryptionHelpers.IsEmptyString(_sessionNotOnOrAfter)) {
        // An empty SessionNotOnOrAfter defaults to one hour after the current UTC time.
        authnStatement.SessionNotOnOrAfter = SBDateUtils.__Global.DateTimeAddHours(SBDateUtils.__Global.DateTimeUtcNow(), 1);
      } else {
        authnStatement.SessionNotOnOrAfter = EncryptionHelpers.StringToDateTime(_sessionNotOnOrAfter);
      }
      authnStatement.SessionIndex = _sessionIndex;
      // SubjectLocality is created only when at least one of address or DNS name is non-empty, so
      // an empty locality element is never emitted.
      if (!EncryptionHelpers.IsEmptyString(_address) || !EncryptionHelpers.IsEmptyString(_dnsName)) {
        authnStatement.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
        authnStatement.SubjectLocality.Address = _address;
        authnStatement.SubjectLocality.DNSName = _dnsName;
      }
      // Only a match to "v2" selects sacV2; an empty or unknown value falls back to sacV1.
      if (SBStrUtils.__Global.StringEquals(_contextChoice, "v2", true)) {
        authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
      } else {
        authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
      }
      authnStatement.AuthnContext.AuthnContextClassRef = _contextClassRef;
      authnStatement.AuthnContext.AuthnContextDeclRef = _contextDeclRef;
      // The declaration element is created only for non-empty text.
      if (!EncryptionHelpers.IsEmptyString(_contextDecl)) {
        authnStatement.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
        authnStatement.AuthnContext.AuthnContextDecl.TextValue = _contextDecl;
      }
      // The list is cleared before adding, so the exported authorities are exactly the stored
      // lines in order.
      authnStatement.AuthnContext.AuthenticatingAuthorities.Clear();
      lines = SessionIndexParser.SplitLines(_authenticatingAuthorities);
      if (lines != null) {
        lineIndex = 0;
        for (; lineIndex<lines.Length; lineIndex++) {
          authnStatement.AuthnContext.AuthenticatingAuthorities.Add(lines[lineIndex]);
        } // for
      } // if
    } else 
    if (_statementType == 1) {
      result = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
    } else 
    if (_statementType == 2) {
      authzStatement = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
      result = authzStatement;
      authzStatement.Resource = _resource;
      authzStatement.Decision = SessionIndexParser.DecisionIntToEnum(_decision);
      string evidence = _evidence;
      // Evidence is attached only when _evidence has at least one character.
      if ((((evidence!=null)? evidence.Length : 0) > 0)) {
        authzStatement.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
        authzStatement.Evidence.TextValue = _evidence;
      }
      // Every line yields one action. A null split result leaves the statement with no actions.
      lines = SessionIndexParser.SplitLines(_actions);
      if (lines != null) {
        lineIndex = 0;
        for (; lineIndex<lines.Length; lineIndex++) {
          // The action is added before its line is parsed, so a failed parse must remove it again
          // in the catch block below.
          actionIndex = authzStatement.AddAction();
          try {
            // A line must split into exactly two parts on ';'. "Namespace=a" alone or three parts
            // raises SamlException.
            parts = EncryptionHelpers.SplitString(lines[lineIndex], ';', true);
            if (((parts!=null)? parts.Length : 0) != 2) {
              throw new SamlException(0x00100004, "Invalid value");
            }
            partIndex = 0;
            for (; partIndex<2; partIndex++) {
              // Each part must split into exactly two pieces on '='. Because the key is
              // lower-cased before comparison, "NAMESPACE=a" is accepted. The two pairs may come
              // in either order. A repeated key, as in "Value=a;Value=b", overwrites the first
              // value and leaves the namespace unset.
              pair = EncryptionHelpers.SplitString(parts[partIndex], '=', true);
              if (((pair!=null)? pair.Length : 0) != 2) {
                throw new SamlException(0x00100004, "Invalid value");
              }
              if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0]))) {
                authzStatement[actionIndex]._Namespace = pair[1];
              } else 
              if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0]))) {
                authzStatement[actionIndex].Value = pair[1];
              } else {
                throw new SamlException(0x00100004, "Invalid value");
              }
            } // for
          } catch (Exception) {
            // Removes only the action for the failing line and rethrows. Actions from earlier
            // lines stay on the element, but the exception means ExportNative returns nothing to
            // the caller.
            authzStatement.RemoveAction(actionIndex);
            throw;
          }
        } // for
      } // if
    }
    return result;
  }
  
  /// <summary>
  /// Empties every string field. _decision and _statementType keep their values.
  /// </summary>
  public void Reset() {
    _sessionNotOnOrAfter = "";
    _authenticatingAuthorities = "";
    _authnInstant = "";
    _contextClassRef = "";
    _sessionIndex = "";
    _dnsName = "";
    _resource = "";
    _evidence = "";
    _contextDecl = "";
    _address = "";
    _actions = "";
    _contextChoice = "";
    _contextDeclRef = "";
  }
  
  public string GetSessionNotOnOrAfter() {
    string result = _sessionNotOnOrAfter;
    return result;
  }
  
  public void SetSessionNotOnOrAfter(string v) {
    _sessionNotOnOrAfter = v;
  }
  
  public string GetAuthenticatingAuthorities() {
    string result = _authenticatingAuthorities;
    return result;
  }
  
  public void SetAuthenticatingAuthorities(string v) {
    _authenticatingAuthorities = v;
  }
  
  public string GetAuthnInstant() {
    string result = _authnInstant;
    return result;
  }
  
  public void SetAuthnInstant(string v) {
    _authnInstant = v;
  }
  
  public string GetContextClassRef() {
    string result = _contextClassRef;
    return result;
  }
  
  public void SetContextClassRef(string v) {
    _contextClassRef = v;
  }
  
  public string GetSessionIndex() {
    string result = _sessionIndex;
    return result;
  }
  
  public void SetSessionIndex(string v) {
    _sessionIndex = v;
  }
  
  public string GetDnsName() {
    string result = _dnsName;
    return result;
  }
  
  public void SetDnsName(string v) {
    _dnsName = v;
  }
  
  public string GetResource() {
    string result = _resource;
    return result;
  }
  
  public void SetResource(string v) {
    _resource = v;
  }
  
  public string GetEvidence() {
    string result = _evidence;
    return result;
  }
  
  public void SetEvidence(string v) {
    _evidence = v;
  }
  
  public string GetContextDecl() {
    string result = _contextDecl;
    return result;
  }
  
  public void SetContextDecl(string v) {
    _contextDecl = v;
  }
  
  public int GetDecision() {
    int result = _decision;
    return result;
  }
  
  public void SetDecision(int v) {
    _decision = v;
  }
  
  public string GetAddress() {
    string result = _address;
    return result;
  }
  
  public void SetAddress(string v) {
    _address = v;
  }
  
  public string GetActions() {
    string result = _actions;
    return result;
  }
  
  public void SetActions(string v) {
    _actions = v;
  }
  
  public int GetStatementType() {
    int result = _statementType;
    return result;
  }
  
  public void SetStatementType(int v) {
    _statementType = v;
  }
  
  public string GetContextChoice() {
    string result = _contextChoice;
    return result;
  }
  
  public void SetContextChoice(string v) {
    _contextChoice = v;
  }
  
  public string GetContextDeclRef() {
    string result = _contextDeclRef;
    return result;
  }
  
  public void SetContextDeclRef(string v) {
    _contextDeclRef = v;
  }
  
  // Constructors
  public SamlStatement() : base() {
  {
    // Runs Reset so every string field starts as "" rather than null, which the IsEmptyString
    // checks and string appends in this class then operate on.
    SamlStatement self = this;
    self.Reset();
  }}

  // Cleanup
  public override void Cleanup() {
    base.Cleanup();
  }
  
  // Properties
  /// <summary>
  ///  The time at which the authentication session expires.
  /// </summary>
  public string SessionNotOnOrAfter{
    get {
      SamlStatement self = this;
      return self.GetSessionNotOnOrAfter();
    }
    set {
      SamlStatement self = this;
      self.SetSessionNotOnOrAfter(value);
    }
  }
  
  /// <summary>
  ///  The URIs identifying the authorities which were involved in authenticating the principal.
  /// </summary>
  public string AuthenticatingAuthorities{
    get {
      SamlStatement self = this;
      return self.GetAuthenticatingAuthorities();
    }
    set {
      SamlStatement self = this;
      self.SetAuthenticatingAuthorities(value);
    }
  }
  
  /// <summary>
  ///  The time at which the authentication took place. If not set, will be the time at which the statement is issued.
  /// </summary>
  public string AuthnInstant{
    get {
      SamlStatement self = this;
      return self.GetAuthnInstant();
    }
    set {
      SamlStatement self = this;
      self.SetAuthnInstant(value);
    }
  }
  
  /// <summary>
  ///  A URI reference specifying the authentication context class for the authentication event.
  /// </summary>
  public string ContextClassRef{
    get {
      SamlStatement self = this;
      return self.GetContextClassRef();
    }
    set {
      SamlStatement self = this;
      self.SetContextClassRef(value);
    }
  }
  
  /// <summary>
  ///  A string identifying a particular authentication session between the asserting party and the principal.
  /// </summary>
  public string SessionIndex{
    get {
      SamlStatement self = this;
      return self.GetSessionIndex();
    }
    set {
      SamlStatement self = this;
      self.SetSessionIndex(value);
    }
  }
  
  /// <summary>
  ///  The DNS domain name from which the authenticating party is accessing the asserting party.
  /// </summary>
  public string DnsName{
    get {
      SamlStatement self = this;
      return self.GetDnsName();
    }
    set {
      SamlStatement self = this;
      self.SetDnsName(value);
    }
  }
  
  /// <summary>
  ///  A URI reference to the resource to which access authorization is requested.
  /// </summary>
  public string Resource{
    get {
      SamlStatement self = this;
      return self.GetResource();
    }
    set {
      SamlStatement self = this;
      self.SetResource(value);
    }
  }
  
  /// <summary>
  ///  The evidence supporting the authorization decision.
  /// </summary>
  public string Evidence{
    get {
      SamlStatement self = this;
      return self.GetEvidence();
    }
    set {
      SamlStatement self = this;
      self.SetEvidence(value);
    }
  }
  
  /// <summary>
  ///  An XML fragment containing an authentication declaration.
  /// </summary>
  public string ContextDecl{
    get {
      SamlStatement self = this;
      return self.GetContextDecl();
    }
    set {
      SamlStatement self = this;
      self.SetContextDecl(value);
    }
  }
  
  /// <summary>
  ///  A type of decision rendered by the asserting party.
  /// </summary>
  public int Decision{
    get {
      SamlStatement self = this;
      return self.GetDecision();
    }
    set {
      SamlStatement self = this;
      self.SetDecision(value);
    }
  }
  
  /// <summary>
  ///  The network address of the principal.
  /// </summary>
  public string Address{
    get {
      SamlStatement self = this;
      return self.GetAddress();
    }
    set {
      SamlStatement self = this;
      self.SetAddress(value);
    }
  }
  
  /// <summary>
  ///  Specifies an action being authorized.
  /// </summary>
  public string Actions{
    get {
      SamlStatement self = this;
      return self.GetActions();
    }
    set {
      SamlStatement self = this;
      self.SetActions(value);
    }
  }
  
  /// <summary>
  ///  The type of the statement: authentication, attribute or authorization decision.
  /// </summary>
  public int StatementType{
    get {
      SamlStatement self = this;
      return self.GetStatementType();
    }
    set {
      SamlStatement self = this;
      self.SetStatementType(value);
    }
  }
  
  /// <summary>
  ///  The AuthnContext version, v1 or v2.
  /// </summary>
  public string ContextChoice{
    get {
      SamlStatement self = this;
      return self.GetContextChoice();
    }
    set {
      SamlStatement self = this;
      self.SetContextChoice(value);
    }
  }
  
  /// <summary>
  ///  A reference to an authentication declaration.
  /// </summary>
  public string ContextDeclRef{
    get {
      SamlStatement self = this;
      return self.GetContextDeclRef();
    }
    set {
      SamlStatement self = this;
      self.SetContextDeclRef(value);
    }
  }
}
}
