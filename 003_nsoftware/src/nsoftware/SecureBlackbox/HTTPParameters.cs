/*
 * Exposes the request and response header settings of an HTTPS client as plain properties, and
 * turns library errors into one public exception type. HTTPRequestParameters and
 * HTTPResponseParameters are thin public wrappers. Each property forwards to a Core object and
 * rethrows any Core.SecureBlackboxErrorBase as SecureBlackboxException. RequestParameterStore, the
 * request backend, runs in one of two modes. With no client attached it keeps every value in its
 * own cached fields. Once constructed with a TElHTTPSClient it reads and writes that client's
 * RequestParameters directly, and the cached fields are then ignored. Date-typed headers cross
 * this layer as strings and are parsed or formatted on each access.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
// HTTPRequestParameters


public class HTTPRequestParameters : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
	/// <summary>
	/// The store that holds or forwards every request value. It is assigned in a constructor and
	/// set to null by Dispose, so no member may be used after Dispose.
	/// </summary>
	private Core.RequestParameterStore obj;
	/// <summary>
	/// A wrapper built this way owns a fresh, unbound store, so values set through it land in the
	/// store's cached fields rather than in any client.
	/// </summary>
	public HTTPRequestParameters() {
		obj = new Core.RequestParameterStore();
	}
	/// <summary>
	/// Wraps an existing store without copying it. Changes made through this wrapper and through
	/// any other holder of the same store are seen by both.
	/// </summary>
	internal HTTPRequestParameters(Core.RequestParameterStore obj) {
		this.obj = obj;
	}
	/// <summary>
	/// Returns the same store instance this wrapper holds, not a copy, so internal callers can bind
	/// or read it directly.
	/// </summary>
	internal Core.RequestParameterStore Unwrap() {
		return obj;
	}
	/// <summary>
	/// Each property below follows one pattern: the getter and setter call the matching Get/Set
	/// method on the store inside a try block. Only Core.SecureBlackboxErrorBase is caught and
	/// wrapped; any other exception passes through unchanged.
	/// </summary>
	[DefaultValue("")]
	public string Accept {
		get {
			try {
				return obj.GetAccept();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAccept(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string AcceptCharset {
		get {
			try {
				return obj.GetAcceptCharset();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAcceptCharset(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string AcceptLanguage {
		get {
			try {
				return obj.GetAcceptLanguage();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAcceptLanguage(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Both AcceptRange properties write to a single range on a bound client. Setting either one
	/// resets the client's range list to exactly one entry.
	/// </summary>
	[DefaultValue(0)]
	public long AcceptRangeEnd {
		get {
			try {
				return obj.GetAcceptRangeEnd();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAcceptRangeEnd(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Stored as a long. An unbound store starts at 0 because the long cached fields are never
	/// assigned in the store constructor.
	/// </summary>
	[DefaultValue(0)]
	public long AcceptRangeStart {
		get {
			try {
				return obj.GetAcceptRangeStart();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAcceptRangeStart(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Authorization {
		get {
			try {
				return obj.GetAuthorization();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetAuthorization(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Connection {
		get {
			try {
				return obj.GetConnection();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetConnection(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Unbound, this is only a stored number; bound, it is read from and written to the client's
	/// ContentLength on every access.
	/// </summary>
	[DefaultValue(0)]
	public long ContentLength {
		get {
			try {
				return obj.GetContentLength();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentLength(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue(0)]
	public long ContentRangeEnd {
		get {
			try {
				return obj.GetContentRangeEnd();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentRangeEnd(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue(0)]
	public long ContentRangeFullSize {
		get {
			try {
				return obj.GetContentRangeFullSize();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentRangeFullSize(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue(0)]
	public long ContentRangeStart {
		get {
			try {
				return obj.GetContentRangeStart();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentRangeStart(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string ContentType {
		get {
			try {
				return obj.GetContentType();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentType(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// A single string. When the store is bound, it is the text form of the client's cookie
	/// collection rather than a plain header value.
	/// </summary>
	[DefaultValue("")]
	public string Cookie {
		get {
			try {
				return obj.GetCookie();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetCookie(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Holds all custom headers as one text block. A bound store maps it onto the Text of the
	/// client's CustomHeaders collection.
	/// </summary>
	[DefaultValue("")]
	public string CustomHeaders {
		get {
			try {
				return obj.GetCustomHeaders();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetCustomHeaders(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Held as a DateTime inside the store. The string set here is parsed on the way in and
	/// formatted on the way out, so reading back may not give the exact text that was written.
	/// </summary>
	[DefaultValue("")]
	public string Date {
		get {
			try {
				return obj.GetDate();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetDate(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string From {
		get {
			try {
				return obj.GetFrom();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetFrom(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Host {
		get {
			try {
				return obj.GetHost();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetHost(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// The enum value is cast straight to and from the store's integer code. The store accepts only
	/// codes 0 and 1; any other code raises an error that this setter rewraps.
	/// </summary>
	[DefaultValue(HTTPVersions.chvHTTP11)]
	public HTTPVersions HTTPVersion {
		get {
			try {
				return (HTTPVersions)obj.GetHttpVersionCode();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetHttpVersionCode((int)value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string IfMatch {
		get {
			try {
				return obj.GetIfMatch();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetIfMatch(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Like Date, this crosses the store as a string but is kept as a DateTime, through the same
	/// parse and format steps.
	/// </summary>
	[DefaultValue("")]
	public string IfModifiedSince {
		get {
			try {
				return obj.GetIfModifiedSince();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetIfModifiedSince(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string IfNoneMatch {
		get {
			try {
				return obj.GetIfNoneMatch();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetIfNoneMatch(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string IfUnmodifiedSince {
		get {
			try {
				return obj.GetIfUnmodifiedSince();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetIfUnmodifiedSince(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// A value starting with oauth: is treated specially by a bound store, as described at
	/// SetPassword. An unbound store keeps the text as given, prefix included.
	/// </summary>
	[DefaultValue("")]
	public string Password {
		get {
			try {
				return obj.GetPassword();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetPassword(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Referer {
		get {
			try {
				return obj.GetReferer();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetReferer(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string UserAgent {
		get {
			try {
				return obj.GetUserAgent();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetUserAgent(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Username {
		get {
			try {
				return obj.GetUsername();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetUsername(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Disposes the store only if it implements IDisposable, then drops the reference. A second
	/// call finds obj null and does nothing more.
	/// </summary>
	public void Dispose() {
		if (obj != null && obj is IDisposable) 
			((IDisposable)obj).Dispose();
		obj = null;
	}
	/// <summary>
	/// Wraps the store's CloneObject result in a new wrapper. The cast assumes CloneObject returns
	/// a RequestParameterStore.
	/// </summary>
	public object Clone() {
		return new HTTPRequestParameters((Core.RequestParameterStore)obj.CloneObject());
	}
	/// <summary>
	/// Forwards to the store when it implements IDesignerProperties; otherwise returns an empty
	/// array rather than null.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is Core.IDesignerProperties) 
			return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
		return new string[]{};
	}
	/// <summary>
	/// Returns false when the store does not implement IDesignerProperties, so nothing is marked
	/// for serialization in that case.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (!(obj is Core.IDesignerProperties))
			return false;
		return ((Core.IDesignerProperties)obj).GetShouldSerialize();
	}
}
}namespace Core {
/// <summary>
/// Backs HTTPRequestParameters. Every Get/Set pair branches on FClient: when it is null the value
/// lives in the matching cached field, otherwise it lives in the client. Attributes and the numeric
/// argument are kept as they stand.
/// </summary>
[ParamInfo("HTTPRequestParameters", 770, "")]
public class RequestParameterStore : CloneableItem {
	/// <summary>
	/// Null for a standalone store. It is set only by the constructor that takes a client, and no
	/// shown code changes it afterwards, so a store stays in one mode for its lifetime.
	/// </summary>
	protected internal SBHTTPSClient.TElHTTPSClient FClient;
	/// <summary>
	/// These cached fields are the storage used only while FClient is null. Once a client is bound
	/// they are neither read nor updated.
	/// </summary>
	protected internal string cachedCookie;
	protected internal long cachedContentLength;
	protected internal long cachedContentRangeStart;
	protected internal long cachedContentRangeEnd;
	protected internal long cachedContentRangeFullSize;
	protected internal string cachedContentType;
	/// <summary>
	/// The three DateTime fields start as default(DateTime), since the constructor gives them no
	/// value.
	/// </summary>
	protected internal DateTime cachedDate;
	protected internal string cachedAccept;
	protected internal string cachedAcceptCharset;
	protected internal string cachedAcceptLanguage;
	protected internal string cachedAuthorization;
	protected internal string cachedConnection;
	protected internal string cachedFrom;
	protected internal string cachedHost;
	protected internal string cachedUsername;
	protected internal string cachedPassword;
	protected internal string cachedReferer;
	protected internal string cachedUserAgent;
	protected internal string cachedIfMatch;
	protected internal DateTime cachedIfModifiedSince;
	protected internal string cachedIfNoneMatch;
	protected internal DateTime cachedIfUnmodifiedSince;
	protected internal string cachedCustomHeaders;
	protected internal long cachedAcceptRangeStart;
	protected internal long cachedAcceptRangeEnd;
	/// <summary>
	/// Cached HTTP version for the unbound mode; the constructor sets it to HTTP 1.1.
	/// </summary>
	protected internal SBHTTPSConstants.TSBHTTPVersion FHTTPVersion;
	/// <summary>
	/// Copies each value from _Src by reading its public property and calling this store's setter.
	/// As a result, the source answers from its own mode, cached or client, and the destination
	/// writes into its own mode.
	/// </summary>
	public override void CopyFrom(CloneableItem _Src) {
		RequestParameterStore _dst = this;
		// Rejects any source that is not a RequestParameterStore before the cast-based reads
		// below, which would otherwise yield null and fail on first use.
		if (!(_Src is RequestParameterStore))
			ValueUtilities.ThrowInvalidObjectType();
		_dst.SetCookie((_Src as RequestParameterStore).Cookie);
		_dst.SetContentLength((_Src as RequestParameterStore).ContentLength);
		_dst.SetContentRangeStart((_Src as RequestParameterStore).ContentRangeStart);
		_dst.SetContentRangeEnd((_Src as RequestParameterStore).ContentRangeEnd);
		_dst.SetContentRangeFullSize((_Src as RequestParameterStore).ContentRangeFullSize);
		_dst.SetContentType((_Src as RequestParameterStore).ContentType);
		// The three dates travel as strings, so each one is formatted from the source and parsed
		// again into the destination.
		_dst.SetDate((_Src as RequestParameterStore).Date);
		_dst.SetAccept((_Src as RequestParameterStore).Accept);
		_dst.SetAcceptCharset((_Src as RequestParameterStore).AcceptCharset);
		_dst.SetAcceptLanguage((_Src as RequestParameterStore).AcceptLanguage);
		_dst.SetAuthorization((_Src as RequestParameterStore).Authorization);
		_dst.SetConnection((_Src as RequestParameterStore).Connection);
		_dst.SetFrom((_Src as RequestParameterStore).From);
		_dst.SetHost((_Src as RequestParameterStore).Host);
		_dst.SetUsername((_Src as RequestParameterStore).Username);
		// Copying into a bound store re-applies the oauth: check. A source holding oauth:abc while
		// unbound turns UseOAuth2 on in the destination client and stores abc.
		_dst.SetPassword((_Src as RequestParameterStore).Password);
		_dst.SetReferer((_Src as RequestParameterStore).Referer);
		_dst.SetUserAgent((_Src as RequestParameterStore).UserAgent);
		_dst.SetIfMatch((_Src as RequestParameterStore).IfMatch);
		_dst.SetIfModifiedSince((_Src as RequestParameterStore).IfModifiedSince);
		_dst.SetIfNoneMatch((_Src as RequestParameterStore).IfNoneMatch);
		_dst.SetIfUnmodifiedSince((_Src as RequestParameterStore).IfUnmodifiedSince);
		_dst.SetCustomHeaders((_Src as RequestParameterStore).CustomHeaders);
		_dst.SetAcceptRangeStart((_Src as RequestParameterStore).AcceptRangeStart);
		_dst.SetAcceptRangeEnd((_Src as RequestParameterStore).AcceptRangeEnd);
		// The integer code is copied, so a bound source reporting a version other than 1.0 or 1.1
		// arrives here as 0 and becomes HTTP 1.0.
		_dst.SetHttpVersionCode((_Src as RequestParameterStore).HttpVersionCode);
	}
	/// <summary>
	/// Bound mode returns the Text of the client's cookie collection, so the result reflects that
	/// collection's current contents, not just what was last set here.
	/// </summary>
	public string GetCookie() {
		string result;
		if (FClient == null)
			result = cachedCookie;
		else
			result = FClient.RequestParameters.Cookies.Text;
		return result;
	}
	/// <summary>
	/// Bound mode assigns to that collection's Text; unbound mode simply replaces the cached
	/// string.
	/// </summary>
	public void SetCookie(string value) {
		if (FClient == null)
			cachedCookie = value;
		else
			FClient.RequestParameters.Cookies.Text = value;
	}
	/// <summary>
	/// All numeric getters follow this shape: the cached field when unbound, the client's
	/// RequestParameters member when bound.
	/// </summary>
	public long GetContentLength() {
		long result;
		if (FClient == null)
			result = cachedContentLength;
		else
			result = FClient.RequestParameters.ContentLength;
		return result;
	}
	public void SetContentLength(long value) {
		if (FClient == null)
			cachedContentLength = value;
		else
			FClient.RequestParameters.ContentLength = value;
	}
	public long GetContentRangeStart() {
		long result;
		if (FClient == null)
			result = cachedContentRangeStart;
		else
			result = FClient.RequestParameters.ContentRangeStart;
		return result;
	}
	public void SetContentRangeStart(long value) {
		if (FClient == null)
			cachedContentRangeStart = value;
		else
			FClient.RequestParameters.ContentRangeStart = value;
	}
	public long GetContentRangeEnd() {
		long result;
		if (FClient == null)
			result = cachedContentRangeEnd;
		else
			result = FClient.RequestParameters.ContentRangeEnd;
		return result;
	}
	public void SetContentRangeEnd(long value) {
		if (FClient == null)
			cachedContentRangeEnd = value;
		else
			FClient.RequestParameters.ContentRangeEnd = value;
	}
	public long GetContentRangeFullSize() {
		long result;
		if (FClient == null)
			result = cachedContentRangeFullSize;
		else
			result = FClient.RequestParameters.ContentRangeFullSize;
		return result;
	}
	public void SetContentRangeFullSize(long value) {
		if (FClient == null)
			cachedContentRangeFullSize = value;
		else
			FClient.RequestParameters.ContentRangeFullSize = value;
	}
	public string GetContentType() {
		string result;
		if (FClient == null)
			result = cachedContentType;
		else
			result = FClient.RequestParameters.ContentType;
		return result;
	}
	public void SetContentType(string value) {
		if (FClient == null)
			cachedContentType = value;
		else
			FClient.RequestParameters.ContentType = value;
	}
	/// <summary>
	/// The stored DateTime is always formatted to text before returning, in both modes.
	/// </summary>
	public string GetDate() {
		string result;
		if (FClient == null)
			result = ValueUtilities.FormatDateTime(cachedDate);
		else
			result = ValueUtilities.FormatDateTime(FClient.RequestParameters.Date);
		return result;
	}
	/// <summary>
	/// The string is parsed in both modes before storing. Any error from parsing leaves the
	/// previous value in place, because the assignment never happens.
	/// </summary>
	public void SetDate(string value) {
		if (FClient == null)
			cachedDate = ValueUtilities.ParseDateTime(value);
		else
			FClient.RequestParameters.Date = ValueUtilities.ParseDateTime(value);
	}
	public string GetAccept() {
		string result;
		if (FClient == null)
			result = cachedAccept;
		else
			result = FClient.RequestParameters.Accept;
		return result;
	}
	public void SetAccept(string value) {
		if (FClient == null)
			cachedAccept = value;
		else
			FClient.RequestParameters.Accept = value;
	}
	public string GetAcceptCharset() {
		string result;
		if (FClient == null)
			result = cachedAcceptCharset;
		else
			result = FClient.RequestParameters.AcceptCharset;
		return result;
	}
	public void SetAcceptCharset(string value) {
		if (FClient == null)
			cachedAcceptCharset = value;
		else
			FClient.RequestParameters.AcceptCharset = value;
	}
	public string GetAcceptLanguage() {
		string result;
		if (FClient == null)
			result = cachedAcceptLanguage;
		else
			result = FClient.RequestParameters.AcceptLanguage;
		return result;
	}
	public void SetAcceptLanguage(string value) {
		if (FClient == null)
			cachedAcceptLanguage = value;
		else
			FClient.RequestParameters.AcceptLanguage = value;
	}
	public string GetAuthorization() {
		string result;
		if (FClient == null)
			result = cachedAuthorization;
		else
			result = FClient.RequestParameters.Authorization;
		return result;
	}
	public void SetAuthorization(string value) {
		if (FClient == null)
			cachedAuthorization = value;
		else
			FClient.RequestParameters.Authorization = value;
	}
	public string GetConnection() {
		string result;
		if (FClient == null)
			result = cachedConnection;
		else
			result = FClient.RequestParameters.Connection;
		return result;
	}
	public void SetConnection(string value) {
		if (FClient == null)
			cachedConnection = value;
		else
			FClient.RequestParameters.Connection = value;
	}
	public string GetFrom() {
		string result;
		if (FClient == null)
			result = cachedFrom;
		else
			result = FClient.RequestParameters.From;
		return result;
	}
	public void SetFrom(string value) {
		if (FClient == null)
			cachedFrom = value;
		else
			FClient.RequestParameters.From = value;
	}
	public string GetHost() {
		string result;
		if (FClient == null)
			result = cachedHost;
		else
			result = FClient.RequestParameters.Host;
		return result;
	}
	public void SetHost(string value) {
		if (FClient == null)
			cachedHost = value;
		else
			FClient.RequestParameters.Host = value;
	}
	public string GetUsername() {
		string result;
		if (FClient == null)
			result = cachedUsername;
		else
			result = FClient.RequestParameters.Username;
		return result;
	}
	public void SetUsername(string value) {
		if (FClient == null)
			cachedUsername = value;
		else
			FClient.RequestParameters.Username = value;
	}
	public string GetPassword() {
		string result;
		if (FClient == null)
			result = cachedPassword;
		else
			result = FClient.RequestParameters.Password;
		return result;
	}
	/// <summary>
	/// Unbound mode keeps the value as given. Bound mode checks for the oauth: prefix first.
	/// </summary>
	public void SetPassword(string value) {
		if (FClient == null)
			cachedPassword = value;
		else if (SBStrUtils.__Global.StringStartsWith(value, "oauth:", true)) {
			// Switching the client to OAuth2 comes before the password assignment. Nothing here
			// switches it back when a later password lacks the prefix.
			FClient.UseOAuth2 = true;
			// The offset adds 6, the length of oauth:, to what Zero() returns. The client
			// therefore receives only the text after the prefix: oauth:abc becomes abc, and
			// GetPassword later returns abc.
			FClient.RequestParameters.Password = SBStrUtils.__Global.StringSubstring(value, ValueUtilities.Zero() + 6);
		} else
			FClient.RequestParameters.Password = value;
	}
	public string GetReferer() {
		string result;
		if (FClient == null)
			result = cachedReferer;
		else
			result = FClient.RequestParameters.Referer;
		return result;
	}
	public void SetReferer(string value) {
		if (FClient == null)
			cachedReferer = value;
		else
			FClient.RequestParameters.Referer = value;
	}
	public string GetUserAgent() {
		string result;
		if (FClient == null)
			result = cachedUserAgent;
		else
			result = FClient.RequestParameters.UserAgent;
		return result;
	}
	public void SetUserAgent(string value) {
		if (FClient == null)
			cachedUserAgent = value;
		else
			FClient.RequestParameters.UserAgent = value;
	}
	public string GetIfMatch() {
		string result;
		if (FClient == null)
			result = cachedIfMatch;
		else
			result = FClient.RequestParameters.IfMatch;
		return result;
	}
	public void SetIfMatch(string value) {
		if (FClient == null)
			cachedIfMatch = value;
		else
			FClient.RequestParameters.IfMatch = value;
	}
	public string GetIfModifiedSince() {
		string result;
		if (FClient == null)
			result = ValueUtilities.FormatDateTime(cachedIfModifiedSince);
		else
			result = ValueUtilities.FormatDateTime(FClient.RequestParameters.IfModifiedSince);
		return result;
	}
	public void SetIfModifiedSince(string value) {
		if (FClient == null)
			cachedIfModifiedSince = ValueUtilities.ParseDateTime(value);
		else
			FClient.RequestParameters.IfModifiedSince = ValueUtilities.ParseDateTime(value);
	}
	public string GetIfNoneMatch() {
		string result;
		if (FClient == null)
			result = cachedIfNoneMatch;
		else
			result = FClient.RequestParameters.IfNoneMatch;
		return result;
	}
	public void SetIfNoneMatch(string value) {
		if (FClient == null)
			cachedIfNoneMatch = value;
		else
			FClient.RequestParameters.IfNoneMatch = value;
	}
	public string GetIfUnmodifiedSince() {
		string result;
		if (FClient == null)
			result = ValueUtilities.FormatDateTime(cachedIfUnmodifiedSince);
		else
			result = ValueUtilities.FormatDateTime(FClient.RequestParameters.IfUnmodifiedSince);
		return result;
	}
	public void SetIfUnmodifiedSince(string value) {
		if (FClient == null)
			cachedIfUnmodifiedSince = ValueUtilities.ParseDateTime(value);
		else
			FClient.RequestParameters.IfUnmodifiedSince = ValueUtilities.ParseDateTime(value);
	}
	/// <summary>
	/// Like cookies, bound mode returns the Text of the client's CustomHeaders collection.
	/// </summary>
	public string GetCustomHeaders() {
		string result;
		if (FClient == null)
			result = cachedCustomHeaders;
		else
			result = FClient.RequestParameters.CustomHeaders.Text;
		return result;
	}
	public void SetCustomHeaders(string value) {
		if (FClient == null)
			cachedCustomHeaders = value;
		else
			FClient.RequestParameters.CustomHeaders.Text = value;
	}
	/// <summary>
	/// Bound mode reads the start of the range at index 0 through get_RangeStart.
	/// </summary>
	public long GetAcceptRangeStart() {
		long result;
		if (FClient == null)
			result = cachedAcceptRangeStart;
		else
			result = FClient.RequestParameters.AcceptRanges.get_RangeStart(0);
		return result;
	}
	/// <summary>
	/// Bound mode writes the start of range 0 after forcing the list length.
	/// </summary>
	public void SetAcceptRangeStart(long value) {
		if (FClient == null)
			cachedAcceptRangeStart = value;
		else {
			// Sets the list to exactly one entry so that index 0 exists before it is written; any
			// further ranges the client held are not kept.
			FClient.RequestParameters.AcceptRanges.RangeCount = 1;
			FClient.RequestParameters.AcceptRanges.set_RangeStart(0, value);
		}
	}
	/// <summary>
	/// Bound mode reads through the AcceptRanges indexer at 0, unlike the start value, which uses
	/// get_RangeStart.
	/// </summary>
	public long GetAcceptRangeEnd() {
		long result;
		if (FClient == null)
			result = cachedAcceptRangeEnd;
		else
			result = FClient.RequestParameters.AcceptRanges[0];
		return result;
	}
	/// <summary>
	/// Mirrors SetAcceptRangeStart: the list length is forced to 1, then the value is written
	/// through the indexer at index 0.
	/// </summary>
	public void SetAcceptRangeEnd(long value) {
		if (FClient == null)
			cachedAcceptRangeEnd = value;
		else {
			FClient.RequestParameters.AcceptRanges.RangeCount = 1;
			FClient.RequestParameters.AcceptRanges[0] = value;
		}
	}
	/// <summary>
	/// Chooses the version from the cache or the client, then maps it to the public integer code.
	/// </summary>
	public int GetHttpVersionCode() {
		SBHTTPSConstants.TSBHTTPVersion _value;
		if (FClient == null)
			_value = FHTTPVersion;
		else
			_value = FClient.HTTPVersion;
		int result;
		// Mapping: HTTP 1.0 gives 0 and HTTP 1.1 gives 1.
		switch (_value) {
			case SBHTTPSConstants.TSBHTTPVersion.hvHTTP10: result = 0;break;
			case SBHTTPSConstants.TSBHTTPVersion.hvHTTP11: result = 1;break;
			// Any other version value reports 0, the same code as HTTP 1.0.
			default: result = 0;break;
		}
		return result;
	}
	/// <summary>
	/// Validates the code before it touches either storage, so a rejected code leaves the current
	/// version unchanged.
	/// </summary>
	public void SetHttpVersionCode([Label("HTTPVersionEnum")] int value) {
		// The initial value satisfies definite assignment for the switch below.
		SBHTTPSConstants.TSBHTTPVersion _value = SBHTTPSConstants.TSBHTTPVersion.hvHTTP10;
		int code = value;
		switch (code) {
			case 0: _value = SBHTTPSConstants.TSBHTTPVersion.hvHTTP10;break;
			case 1: _value = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;break;
			// Codes other than 0 and 1 are rejected with this code and message; for example, 2
			// fails here.
			default: ValueUtilities.ThrowWithCode(1048580, "Unsupported HTTP version");break;
		}
		// Only a validated value reaches this point, and it goes to the cache or the client
		// depending on the mode.
		if (FClient == null)
			FHTTPVersion = _value;
		else
			FClient.HTTPVersion = _value;
	}
	/// <summary>
	/// Builds an unbound store. The string fields start empty rather than null, so unbound getters
	/// return "" until they are set; the longs start at 0.
	/// </summary>
	public RequestParameterStore() {
		FClient = null;
		// HTTP 1.1 is the starting version, matching the chvHTTP11 default declared on the public
		// wrapper.
		FHTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
		cachedCookie = "";
		cachedContentType = "";
		cachedAccept = "";
		cachedAcceptCharset = "";
		cachedAcceptLanguage = "";
		cachedAuthorization = "";
		cachedConnection = "";
		cachedFrom = "";
		cachedHost = "";
		cachedUsername = "";
		cachedPassword = "";
		cachedReferer = "";
		cachedUserAgent = "";
		cachedIfMatch = "";
		cachedIfNoneMatch = "";
		cachedCustomHeaders = "";
	}
	/// <summary>
	/// Runs the parameterless constructor first, so the cache holds defaults, and then binds the
	/// client. Cached values are never pushed into the client.
	/// </summary>
	public RequestParameterStore(SBHTTPSClient.TElHTTPSClient Client) : this() {
		FClient = Client;
	}
	/// <summary>
	/// Does nothing beyond the base class. FClient is not disposed here.
	/// </summary>
	public override void DisposeManaged() {
		base.DisposeManaged();
	}
	/// <summary>
	/// The properties below only call the matching Get/Set methods, so CopyFrom and other callers
	/// get the same cached-or-client branching.
	/// </summary>
	public string Cookie {
		get {
			RequestParameterStore _this = this;
			return _this.GetCookie();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetCookie(value);
		}
	}
	public string ContentType {
		get {
			RequestParameterStore _this = this;
			return _this.GetContentType();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetContentType(value);
		}
	}
	public long ContentLength {
		get {
			RequestParameterStore _this = this;
			return _this.GetContentLength();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetContentLength(value);
		}
	}
	public long ContentRangeStart {
		get {
			RequestParameterStore _this = this;
			return _this.GetContentRangeStart();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetContentRangeStart(value);
		}
	}
	public long ContentRangeEnd {
		get {
			RequestParameterStore _this = this;
			return _this.GetContentRangeEnd();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetContentRangeEnd(value);
		}
	}
	public long ContentRangeFullSize {
		get {
			RequestParameterStore _this = this;
			return _this.GetContentRangeFullSize();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetContentRangeFullSize(value);
		}
	}
	public string Date {
		get {
			RequestParameterStore _this = this;
			return _this.GetDate();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetDate(value);
		}
	}
	public string Accept {
		get {
			RequestParameterStore _this = this;
			return _this.GetAccept();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAccept(value);
		}
	}
	public string AcceptCharset {
		get {
			RequestParameterStore _this = this;
			return _this.GetAcceptCharset();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAcceptCharset(value);
		}
	}
	public string AcceptLanguage {
		get {
			RequestParameterStore _this = this;
			return _this.GetAcceptLanguage();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAcceptLanguage(value);
		}
	}
	public string Authorization {
		get {
			RequestParameterStore _this = this;
			return _this.GetAuthorization();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAuthorization(value);
		}
	}
	public string Connection {
		get {
			RequestParameterStore _this = this;
			return _this.GetConnection();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetConnection(value);
		}
	}
	public string IfMatch {
		get {
			RequestParameterStore _this = this;
			return _this.GetIfMatch();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetIfMatch(value);
		}
	}
	public string IfModifiedSince {
		get {
			RequestParameterStore _this = this;
			return _this.GetIfModifiedSince();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetIfModifiedSince(value);
		}
	}
	public string IfNoneMatch {
		get {
			RequestParameterStore _this = this;
			return _this.GetIfNoneMatch();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetIfNoneMatch(value);
		}
	}
	public string IfUnmodifiedSince {
		get {
			RequestParameterStore _this = this;
			return _this.GetIfUnmodifiedSince();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetIfUnmodifiedSince(value);
		}
	}
	public string From {
		get {
			RequestParameterStore _this = this;
			return _this.GetFrom();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetFrom(value);
		}
	}
	public string Username {
		get {
			RequestParameterStore _this = this;
			return _this.GetUsername();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetUsername(value);
		}
	}
	public string Password {
		get {
			RequestParameterStore _this = this;
			return _this.GetPassword();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetPassword(value);
		}
	}
	public string Referer {
		get {
			RequestParameterStore _this = this;
			return _this.GetReferer();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetReferer(value);
		}
	}
	public string UserAgent {
		get {
			RequestParameterStore _this = this;
			return _this.GetUserAgent();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetUserAgent(value);
		}
	}
	public string Host {
		get {
			RequestParameterStore _this = this;
			return _this.GetHost();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetHost(value);
		}
	}
	public string CustomHeaders {
		get {
			RequestParameterStore _this = this;
			return _this.GetCustomHeaders();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetCustomHeaders(value);
		}
	}
	public long AcceptRangeStart {
		get {
			RequestParameterStore _this = this;
			return _this.GetAcceptRangeStart();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAcceptRangeStart(value);
		}
	}
	public long AcceptRangeEnd {
		get {
			RequestParameterStore _this = this;
			return _this.GetAcceptRangeEnd();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetAcceptRangeEnd(value);
		}
	}
	/// <summary>
	/// Carries the integer code used by the public HTTPVersion enum. Its setter validates in the
	/// same way as SetHttpVersionCode.
	/// </summary>
	[Label("HTTPVersionEnum")]
	public int HttpVersionCode {
		get {
			RequestParameterStore _this = this;
			return _this.GetHttpVersionCode();
		}
		set {
			RequestParameterStore _this = this;
			_this.SetHttpVersionCode(value);
		}
	}
}

}namespace nsoftware.SecureBlackbox {

// HTTPResponseParameters


public class HTTPResponseParameters : System.ICloneable, System.IDisposable, Core.IDesignerProperties {
	/// <summary>
	/// Backs the response wrapper. Like the request wrapper, it forwards every property and rewraps
	/// only Core.SecureBlackboxErrorBase.
	/// </summary>
	private Core.HttpResponseAdapter obj;
	/// <summary>
	/// A wrapper built this way owns a new adapter; the internal constructor below shares an
	/// existing one instead.
	/// </summary>
	public HTTPResponseParameters() {
		obj = new Core.HttpResponseAdapter();
	}
	internal HTTPResponseParameters(Core.HttpResponseAdapter obj) {
		this.obj = obj;
	}
	internal Core.HttpResponseAdapter Unwrap() {
		return obj;
	}
	/// <summary>
	/// Forwards to the adapter in both directions inside the same try/catch pattern as the request
	/// properties.
	/// </summary>
	[DefaultValue(0)]
	public long ContentLength {
		get {
			try {
				return obj.GetContentLength();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetContentLength(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string Date {
		get {
			try {
				return obj.GetDate();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetDate(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	[DefaultValue("")]
	public string ReasonPhrase {
		get {
			try {
				return obj.GetReasonPhrase();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetReasonPhrase(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// An integer passed through to the adapter unchanged; this wrapper applies no range check.
	/// </summary>
	[DefaultValue(0)]
	public int StatusCode {
		get {
			try {
				return obj.GetStatusCode();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				obj.SetStatusCode(value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}
	/// <summary>
	/// Same disposal pattern as the request wrapper: dispose if possible, then null the reference.
	/// </summary>
	public void Dispose() {
		if (obj != null && obj is IDisposable) 
			((IDisposable)obj).Dispose();
		obj = null;
	}
	/// <summary>
	/// Wraps the adapter's CloneObject result. The cast assumes it returns an HttpResponseAdapter.
	/// </summary>
	public object Clone() {
		return new HTTPResponseParameters((Core.HttpResponseAdapter)obj.CloneObject());
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (obj is Core.IDesignerProperties) 
			return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
		return new string[]{};
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		if (!(obj is Core.IDesignerProperties))
			return false;
		return ((Core.IDesignerProperties)obj).GetShouldSerialize();
	}
}
}
