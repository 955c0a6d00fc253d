/*
 * Reads and builds the WS-Security header tree inside a SOAP envelope. A Security element keeps a
 * list of token objects, each wrapping one child DOM element. LoadFromXML walks existing children
 * and picks a token class by namespace and local name, while AddToken creates a fresh child
 * element for a new token. A Timestamp token holds optional Created and Expires children, whose
 * text TElXMLWSUDateTime converts to and from UTC DateTime. TElXMLSOAPHeaderBlock exposes the SOAP
 * attributes of a loaded header element. Every type also has a singleton MetaClass that builds
 * instances through @new overloads matching its constructors.
 */
#pragma warning disable CS1591

using System;

namespace SBXMLWSSCore {

public class TElXMLWSUTimestamp : TElXMLWSSEBaseToken {

protected internal TElXMLWSUDateTime FCreated;

protected internal TElXMLWSUDateTime FExpires;

/// <summary>
/// Returns DateTime.MinValue when there is no Created child, so that value cannot be told apart
/// from a Created that really holds MinValue.
/// </summary>
protected internal System.DateTime GetCreatedUTC() {
	System.DateTime result;
	if (FCreated != null) {
		result = FCreated.ValueUTC;
	} else {
		result = System.DateTime.MinValue;
	}
	return result;
}

protected internal System.DateTime GetExpiresUTC() {
	System.DateTime result;
	if (FExpires != null) {
		result = FExpires.ValueUTC;
	} else {
		result = System.DateTime.MinValue;
	}
	return result;
}

/// <summary>
/// Creates the Created child on first use. This needs XMLElement to be set, because the
/// TElXMLWSUDateTime constructor throws on a null parent. Children are appended in call order:
/// setting ExpiresUTC before CreatedUTC puts Expires first in the XML.
/// </summary>
protected internal void SetCreatedUTC(System.DateTime Value) {
	if (FCreated == null) {
		CreateCreated();
	}
	FCreated.ValueUTC = Value;
}

protected internal void SetExpiresUTC(System.DateTime Value) {
	if (FExpires == null) {
		CreateExpires();
	}
	FExpires.ValueUTC = Value;
}

public TElXMLWSUTimestamp() : this("Timestamp") {
}

/// <summary>
/// Only the name and the WS-Security utility namespace are set here. No DOM element exists until
/// one is created under a parent or loaded.
/// </summary>
public TElXMLWSUTimestamp(string AName) : base(AName) {
	FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
}

public TElXMLWSUTimestamp(SBXMLCore.TElXMLDOMElement ParentElement) : this(ParentElement, "Timestamp") {
}

/// <summary>
/// The element is created in the parent's owning document with this token's namespace and name,
/// then appended as the parent's last child.
/// </summary>
public TElXMLWSUTimestamp(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : this(AName) {
	if (ParentElement == null) {
		throw new EElXMLWSSError(725003, "No XML element available.");
	}
	FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
	ParentElement.AppendChild(FXMLElement);
}

public override void Destroy() {
	// The field goes through an object local because FreeAndNil takes ref object. The cast back
	// stores whatever the helper leaves in that local.
	object tempObject = FCreated;
	SBUtils.__Global.FreeAndNil(ref tempObject);
	FCreated = (TElXMLWSUDateTime) tempObject;
	tempObject = FExpires;
	SBUtils.__Global.FreeAndNil(ref tempObject);
	FExpires = (TElXMLWSUDateTime) tempObject;
	base.Destroy();
}

/// <summary>
/// Runs base.Clear first and then drops both child wrappers. Destroy uses the reverse order:
/// children first, base last.
/// </summary>
public override void Clear() {
	base.Clear();
	object tempObject = FCreated;
	SBUtils.__Global.FreeAndNil(ref tempObject);
	FCreated = (TElXMLWSUDateTime) tempObject;
	tempObject = FExpires;
	SBUtils.__Global.FreeAndNil(ref tempObject);
	FExpires = (TElXMLWSUDateTime) tempObject;
}

/// <summary>
/// Throws if a Created wrapper already exists, so each timestamp holds at most one.
/// </summary>
public void CreateCreated() {
	if (FCreated != null) {
		throw new EElXMLWSSError(729357, "Timestamp element already contains a Created element");
	}
	FCreated = new TElXMLWSUDateTime(this.XMLElement, "Created");
}

public void CreateExpires() {
	if (FExpires != null) {
		throw new EElXMLWSSError(729358, "Timestamp element already contains a Expires element");
	}
	FExpires = new TElXMLWSUDateTime(this.XMLElement, "Expires");
}

public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
	base.LoadFromXML(Element);
	// Each field is assigned only when a matching child is found in the utility namespace. The
	// wrapper is built without a parent, and LoadFromXML then attaches it to the existing element.
	SBXMLCore.TElXMLDOMElement tempElement = SBXMLUtils.__Global.FindChildElement(Element, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "");
	if (tempElement != null) {
		FCreated = new TElXMLWSUDateTime("Created");
		FCreated.LoadFromXML(tempElement);
	}
	tempElement = SBXMLUtils.__Global.FindChildElement(Element, "Expires", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "");
	if (tempElement != null) {
		FExpires = new TElXMLWSUDateTime("Expires");
		FExpires.LoadFromXML(tempElement);
	}
}

public TElXMLWSUDateTime Created {
	get {
		return FCreated;
	}
}

public System.DateTime CreatedUTC {
	get {
		return this.GetCreatedUTC();
	}
	set {
		this.SetCreatedUTC(value);
	}
}

public TElXMLWSUDateTime Expires {
	get {
		return FExpires;
	}
}

public System.DateTime ExpiresUTC {
	get {
		return this.GetExpiresUTC();
	}
	set {
		this.SetExpiresUTC(value);
	}
}

public override TElXMLWSSEElement.MetaClass GetMetaClass() {
	return TElXMLWSUTimestamp.MetaClass.Instance;
}


public class MetaClass : TElXMLWSSEBaseToken.MetaClass {
	
	public static readonly new TElXMLWSUTimestamp.MetaClass Instance;
	
	protected internal MetaClass() {
	}
	
	static MetaClass() {
		Instance = new TElXMLWSUTimestamp.MetaClass();
	}
	
	public override System.Type ActualType() {
		return typeof(TElXMLWSUTimestamp);
	}
	
	public new object @new() {
		return new TElXMLWSUTimestamp();
	}
	
	public override object @new(string AName) {
		return new TElXMLWSUTimestamp(AName);
	}
	
	public new object @new(SBXMLCore.TElXMLDOMElement ParentElement) {
		return new TElXMLWSUTimestamp(ParentElement);
	}
	
	public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) {
		return new TElXMLWSUTimestamp(ParentElement, AName);
	}
}

}

/// <summary>
/// Wraps the Security header element and owns the token objects loaded from it or added to it.
/// </summary>
public class TElXMLWSSESecurity : TElXMLWSSEElement {

protected internal SBXMLSOAPCore.TElXMLSOAPHeaderBlock FHeaderBlock;

protected internal SBLists.ArrayList FTokens;

/// <summary>
/// Frees each token and nulls its slot before emptying the list. For Count 3, stop becomes 2 and
/// then 3, so indexes 0, 1 and 2 are freed. When the list is empty the loop body is skipped.
/// </summary>
protected internal void ClearTokens() {
	int i = 0;
	int stop = FTokens.Count - 1;
	if (i <= stop) {
		stop++;
		do {
			(FTokens[i] as TElXMLWSSEBaseToken).Free();
			FTokens[i] = null;
			i++;
		} while (!(i == stop));
	}
	FTokens.Clear();
}

/// <summary>
/// Valid indexes run from 0 to Count - 1. Anything outside that range, including a negative index,
/// throws with the index in the message.
/// </summary>
protected internal TElXMLWSSEBaseToken GetToken(int Index) {
	TElXMLWSSEBaseToken result;
	if ((Index >= 0) && (Index < FTokens.Count)) {
		result = FTokens[Index] as TElXMLWSSEBaseToken;
	} else {
		throw new EElXMLWSSError(724995, "Index out of bounds ({0}).", Index);
	}
	return result;
}

protected internal int GetTokenCount() {
	int result = FTokens.Count;
	return result;
}

public TElXMLWSSESecurity() : this("Security") {
}

public TElXMLWSSESecurity(string AName) : base(AName) {
	FTokens = new SBLists.ArrayList();
}

public TElXMLWSSESecurity(SBXMLCore.TElXMLDOMElement ParentElement) : this(ParentElement, "Security") {
}

/// <summary>
/// Declares the wsse prefix for the secext namespace on the new element, so tokens placed under it
/// can use that prefix.
/// </summary>
public TElXMLWSSESecurity(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName) {
	SBXMLUtils.__Global.AddPrefixes(FXMLElement, "wsse", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
	FTokens = new SBLists.ArrayList();
}

/// <summary>
/// Tokens are freed before the list that holds them. The header block is only unlinked here, not
/// freed.
/// </summary>
public override void Destroy() {
	ClearTokens();
	object tempObject = FTokens;
	SBUtils.__Global.FreeAndNil(ref tempObject);
	FTokens = (SBLists.ArrayList) tempObject;
	FHeaderBlock = null;
	base.Destroy();
}

public override void Clear() {
	base.Clear();
	ClearTokens();
	FHeaderBlock = null;
}

public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
	base.LoadFromXML(Element);
	// Walks the direct children of the loaded element. NodeType 1 is the DOM element node type, so
	// text and comment nodes are skipped.
	for (SBXMLCore.TElXMLDOMNode n = FXMLElement.FirstChild; n != null; n = n.NextSibling) {
		if (n.NodeType == 1) {
			TElXMLWSSEBaseToken t = null;
			// Only UsernameToken and BinarySecurityToken in the secext namespace, and Timestamp in
			// the utility namespace, produce tokens. Any other element is left out of FTokens.
			if (n.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd") {
				if (n.LocalName == "UsernameToken") {
					t = new TElXMLWSSEUsernameToken();
				} else if (n.LocalName == "BinarySecurityToken") {
					t = new TElXMLWSSEBinarySecurityToken();
				}
			} else if (n.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd") {
				if (n.LocalName == "Timestamp") {
					t = new TElXMLWSUTimestamp();
				}
			}
			// Loaded tokens are appended to FTokens in document order. If one fails to load, that
			// token is freed and the exception is rethrown, while tokens added before it stay in
			// the list.
			if (t != null) {
				try {
					t.LoadFromXML((n as SBXMLCore.TElXMLDOMElement));
					FTokens.Add(t);
				} catch (System.Exception) {
					object tempObject = t;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					t = (TElXMLWSSEBaseToken) tempObject;
					throw;
				}
			}
		}
	}
}

/// <summary>
/// FHeaderBlock is assigned only after LoadFromXML succeeds, so a failed load keeps the previous
/// header block.
/// </summary>
public void LoadFromHeaderBlock(SBXMLSOAPCore.TElXMLSOAPHeaderBlock AHeaderBlock) {
	if (AHeaderBlock == null) {
		throw new EElXMLWSSError(729345, "No header block available.");
	}
	LoadFromXML(AHeaderBlock.XMLElement);
	FHeaderBlock = AHeaderBlock;
}

/// <summary>
/// The token must not have an XML element yet. Its element is created from the token's own
/// namespace and name and appended last. The return value is the token's index in FTokens, which is
/// the index the Tokens indexer expects.
/// </summary>
public int AddToken(TElXMLWSSEBaseToken AToken) {
	if (AToken.XMLElement != null) {
		throw new EElXMLWSSError(729351, "Cannot add/move token element");
	}
	AToken.XMLElement = FXMLElement.OwnerDocument.CreateElementNS(AToken.FNamespaceURI, AToken.FName);
	FXMLElement.AppendChild(AToken.XMLElement);
	int result = FTokens.Add(AToken);
	return result;
}

public SBXMLSOAPCore.TElXMLSOAPHeaderBlock HeaderBlock {
	get {
		return FHeaderBlock;
	}
	set {
		FHeaderBlock = value;
	}
}

public int TokenCount {
	get {
		return this.GetTokenCount();
	}
}

/// <summary>
/// Published under the name Tokens to callers that use indexer names.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Tokens")]
public TElXMLWSSEBaseToken this[int Index] {
	get {
		return this.GetToken(Index);
	}
}

public override TElXMLWSSEElement.MetaClass GetMetaClass() {
	return TElXMLWSSESecurity.MetaClass.Instance;
}


public class MetaClass : TElXMLWSSEElement.MetaClass {
	
	public static readonly new TElXMLWSSESecurity.MetaClass Instance;
	
	protected internal MetaClass() {
	}
	
	static MetaClass() {
		Instance = new TElXMLWSSESecurity.MetaClass();
	}
	
	public override System.Type ActualType() {
		return typeof(TElXMLWSSESecurity);
	}
	
	public new object @new() {
		return new TElXMLWSSESecurity();
	}
	
	public override object @new(string AName) {
		return new TElXMLWSSESecurity(AName);
	}
	
	public new object @new(SBXMLCore.TElXMLDOMElement ParentElement) {
		return new TElXMLWSSESecurity(ParentElement);
	}
	
	public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) {
		return new TElXMLWSSESecurity(ParentElement, AName);
	}
}

}
}

namespace SBXMLSOAPCore {

/// <summary>
/// Exposes the SOAP attributes of an existing header element, read in the namespace given to the
/// constructor. Every accessor throws until LoadFromXML has set the element.
/// </summary>
public class TElXMLSOAPHeaderBlock : SBXMLCore.TElXMLCustomElement {

internal string FSOAPNamespaceURI;

internal string GetActor() {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	// The attribute is looked up in FSOAPNamespaceURI, so the same class serves whichever SOAP
	// namespace URI the caller passes in.
	string result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "actor");
	return result;
}

internal string GetEncodingStyle() {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	string result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "encodingStyle");
	return result;
}

internal string GetMustUnderstand() {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	string result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "mustUnderstand");
	return result;
}

internal string GetRelay() {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	string result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "relay");
	return result;
}

internal string GetRole() {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	string result = FXMLElement.GetAttributeNS(FSOAPNamespaceURI, "role");
	return result;
}

internal void SetActor(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "actor", Value);
}

internal void SetEncodingStyle(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "encodingStyle", Value);
}

internal void SetMustUnderstand(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "mustUnderstand", Value);
}

internal void SetRelay(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "relay", Value);
}

internal void SetRole(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLSOAPError(729104, "Header block is not loaded");
	}
	FXMLElement.SetAttributeNS(FSOAPNamespaceURI, "role", Value);
}

public TElXMLSOAPHeaderBlock(string ASOAPNamespaceURI) {
	FSOAPNamespaceURI = ASOAPNamespaceURI;
}

public override void Destroy() {
	SBUtils.__Global.ReleaseString(ref FSOAPNamespaceURI);
	base.Destroy();
}

/// <summary>
/// Clear runs before the null check, so passing null still resets the block before the exception.
/// The element is kept by reference and not copied.
/// </summary>
public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element) {
	Clear();
	if (Element == null) {
		throw new EElXMLSOAPError(725003, "No XML element available.");
	}
	FXMLElement = Element;
}

/// <summary>
/// Always throws: this class only wraps elements that already exist.
/// </summary>
public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter) {
	throw new EElXMLSOAPError(729093, "This operation is not supported");
}

public string Actor {
	get {
		return this.GetActor();
	}
	set {
		this.SetActor(value);
	}
}

public string EncodingStyle {
	get {
		return this.GetEncodingStyle();
	}
	set {
		this.SetEncodingStyle(value);
	}
}

public string Role {
	get {
		return this.GetRole();
	}
	set {
		this.SetRole(value);
	}
}

public string MustUnderstand {
	get {
		return this.GetMustUnderstand();
	}
	set {
		this.SetMustUnderstand(value);
	}
}

public string Relay {
	get {
		return this.GetRelay();
	}
	set {
		this.SetRelay(value);
	}
}

public string SOAPNamespaceURI {
	get {
		return FSOAPNamespaceURI;
	}
}
}
}

namespace SBXMLWSSCore {

public class TElXMLWSSEBaseToken : TElXMLWSSEElement {

/// <summary>
/// The ID is read from and written to the token's own element through the WSU helpers. Both
/// directions throw until an element exists.
/// </summary>
protected internal string GetID() {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729346, "Token is not loaded");
	}
	string result = __Global.WSUGetElementId(FXMLElement);
	return result;
}

protected internal void SetID(string Value) {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729346, "Token is not loaded");
	}
	__Global.WSUSetElementId(FXMLElement, Value);
}

public string ID {
	get {
		return this.GetID();
	}
	set {
		this.SetID(value);
	}
}

public override TElXMLWSSEElement.MetaClass GetMetaClass() {
	return TElXMLWSSEBaseToken.MetaClass.Instance;
}


public class MetaClass : TElXMLWSSEElement.MetaClass {
	
	public static readonly TElXMLWSSEBaseToken.MetaClass Instance;
	
	protected internal MetaClass() {
	}
	
	static MetaClass() {
		Instance = new TElXMLWSSEBaseToken.MetaClass();
	}
	
	public override System.Type ActualType() {
		return typeof(TElXMLWSSEBaseToken);
	}
	
	public override object @new() {
		return new TElXMLWSSEBaseToken();
	}
	
	public override object @new(string AName) {
		return new TElXMLWSSEBaseToken(AName);
	}
	
	public override object @new(SBXMLCore.TElXMLDOMElement ParentElement) {
		return new TElXMLWSSEBaseToken(ParentElement);
	}
	
	public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) {
		return new TElXMLWSSEBaseToken(ParentElement, AName);
	}
}

public TElXMLWSSEBaseToken() : base() {
}

public TElXMLWSSEBaseToken(string AName) : base(AName) {
}

public TElXMLWSSEBaseToken(SBXMLCore.TElXMLDOMElement ParentElement) : base(ParentElement) {
}

public TElXMLWSSEBaseToken(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName) {
}
}

/// <summary>
/// Wraps one WS-Security utility date-time element, such as Created or Expires. The text holds the
/// value and an optional ValueType attribute.
/// </summary>
public class TElXMLWSUDateTime : TElXMLWSSEElement {

protected internal string GetValue() {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729356, "DateTime is not loaded");
	}
	string result = SBXMLUtils.__Global.GetTextFromXMLElement(FXMLElement);
	return result;
}

protected internal string GetValueType() {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729356, "DateTime is not loaded");
	}
	string result = FXMLElement["ValueType"];
	return result;
}

/// <summary>
/// Goes through the Value property, so it throws when no element is loaded, just like the string
/// accessors.
/// </summary>
protected internal System.DateTime GetValueUTC() {
	System.DateTime result = SBXMLUtils.__Global.XMLStringToDateTime(this.Value);
	return result;
}

protected internal void SetValue(string AValue) {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729356, "DateTime is not loaded");
	}
	FXMLElement.TextContent = AValue;
}

protected internal void SetValueType(string AValue) {
	if (FXMLElement == null) {
		throw new EElXMLWSSError(729356, "DateTime is not loaded");
	}
	// Null and empty both count as length 0. Either one removes the ValueType attribute instead of
	// writing an empty one.
	int tempLength;
	if (AValue == null) {
		tempLength = 0;
	} else {
		tempLength = AValue.Length;
	}
	if (tempLength > 0) {
		FXMLElement["ValueType"] = AValue;
	} else {
		FXMLElement.RemoveAttribute("ValueType");
	}
}

/// <summary>
/// Writes the XML date-time text and then removes ValueType. Setting ValueType to the empty string
/// deletes the attribute.
/// </summary>
protected internal void SetValueUTC(System.DateTime AValue) {
	this.Value = SBXMLUtils.__Global.DateTimeToXMLString(AValue);
	this.ValueType = "";
}

/// <summary>
/// Uses EmptyXMLString as the element name. A later LoadFromXML attaches the element this wrapper
/// reads.
/// </summary>
public TElXMLWSUDateTime() : this(SBXMLDefs.__Global.EmptyXMLString) {
}

public TElXMLWSUDateTime(string AName) : base(AName) {
	FNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
}

/// <summary>
/// The base constructor runs first, and then this overload always throws. A parent must be given
/// together with a name.
/// </summary>
public TElXMLWSUDateTime(SBXMLCore.TElXMLDOMElement ParentElement) : base(ParentElement) {
	throw new EElXMLWSSError(729093, "This operation is not supported");
}

public TElXMLWSUDateTime(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : this(AName) {
	if (ParentElement == null) {
		throw new EElXMLWSSError(725003, "No XML element available.");
	}
	FXMLElement = ParentElement.OwnerDocument.CreateElementNS(FNamespaceURI, FName);
	ParentElement.AppendChild(FXMLElement);
}

public string Value {
	get {
		return this.GetValue();
	}
	set {
		this.SetValue(value);
	}
}

public string ValueType {
	get {
		return this.GetValueType();
	}
	set {
		this.SetValueType(value);
	}
}

public System.DateTime ValueUTC {
	get {
		return this.GetValueUTC();
	}
	set {
		this.SetValueUTC(value);
	}
}


public class MetaClass : TElXMLWSSEElement.MetaClass {
	
	public static readonly TElXMLWSUDateTime.MetaClass Instance;
	
	protected internal MetaClass() {
	}
	
	static MetaClass() {
		Instance = new TElXMLWSUDateTime.MetaClass();
	}
	
	public override System.Type ActualType() {
		return typeof(TElXMLWSUDateTime);
	}
	
	public new object @new() {
		return new TElXMLWSUDateTime();
	}
	
	public override object @new(string AName) {
		return new TElXMLWSUDateTime(AName);
	}
	
	public new object @new(SBXMLCore.TElXMLDOMElement ParentElement) {
		return new TElXMLWSUDateTime(ParentElement);
	}
	
	public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) {
		return new TElXMLWSUDateTime(ParentElement, AName);
	}
}

public override TElXMLWSSEElement.MetaClass GetMetaClass() {
	return TElXMLWSUDateTime.MetaClass.Instance;
}
}
}
