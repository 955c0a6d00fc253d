/*
 * Exposes a flat, name-keyed string interface over configuration that mostly lives in static
 * globals of the certificate, crypto, TLS, HTTP, ASN.1, cookie and logging namespaces, plus two
 * fields held per instance. GetSetting and SetSetting route each known name to a global or to a
 * helper, convert values through the shared SettingsFactory's Format and Parse methods, and hand
 * unknown names to ComponentHost. The logging helpers translate between comma-separated keyword
 * strings and the flags and enums of the global Dumper, and treat a null Dumper as nothing to read
 * or write. ExecuteWithParams parses a "name=value;..." string into an ActionParameterList and
 * passes it to the virtual ExecuteAction, which rejects every action in this class. Because most
 * settings are globals, a change made through one instance is seen by every other instance in the
 * process.
 */
using SBCertValidator;
using SBPublicKeyCrypto;
using SBRandom;
using SBSymmetricCrypto;
using SBSSLCommon;
using SBASN1Tree;
using SBSSLServer;
using SBHTTPSClient;
using SBHTTPSConstants;
using SBCookieMgr;
using SBDumper;
using SBOCSPClient;

namespace CadesSigning
{
	/// <summary>
	/// Settings that ComponentHost does not know are handled here, and GetFactory ties every
	/// instance to the single SettingsFactory.Instance for value conversion.
	/// </summary>
	public class ProviderSettings : ComponentHost
	{

		/// <summary>
		/// Cookie mode code read by SetupCookieCaching and GetCookieCaching: 0 is reported as
		/// "off", 1 as "local" and 2 as "global", and only 2 attaches the global cookie manager to
		/// a client. The constructor starts it at 0.
		/// </summary>
		protected internal int CookieCachingMode;
		/// <summary>
		/// Kept per instance and only stored and reported through the "ListDelimiter" setting;
		/// ExecuteWithParams splits on a literal ';' whatever this field holds. The constructor
		/// sets it to ";".
		/// </summary>
		protected internal string ListDelimiter;

		/// <summary>
		/// Only "off" (mode 0) and "global" (mode 2) are accepted here; any other text throws
		/// BlackboxException and leaves CookieCachingMode unchanged.
		/// </summary>
		protected internal virtual void SetCookieCaching( string value)
		{
			if ( SBStrUtils.__Global.StringEqualsIgnoreCase( value, "off")) {
				CookieCachingMode = 0;
			}
			else if ( SBStrUtils.__Global.StringEqualsIgnoreCase( value, "global")) {
				CookieCachingMode = 2;
			}
			else {
				throw new BlackboxException( 1048580, "Invalid value");
			}
		}

		/// Retrieves value of the specified attribute.
		protected internal override string GetSetting( string name)
		{
			// The first matching name wins, and every branch formats through GetFactory(), so the
			// text form of booleans and integers is whatever SettingsFactory produces. Names with
			// no branch fall through to the base class.
			string result;
			if ( ErrorUtils.SameText( name, "UseSharedSystemStorages")) {
				// This branch and most of those below read process-wide statics, so the value
				// returned does not depend on which instance is asked.
				result = GetFactory().FormatBool( SBCertValidator.__Global.G_UseSharedSystemStorages);
			}
			else if ( ErrorUtils.SameText( name, "IgnoreExpiredMSCTLSigningCert")) {
				result = GetFactory().FormatBool( SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
			}
			else if ( ErrorUtils.SameText( name, "UseLegacyAdESValidation")) {
				result = GetFactory().FormatBool( SBCertValidator.__Global.G_UseLegacyAdESValidation);
			}
			else if ( ErrorUtils.SameText( name, "CheckKeyIntegrityBeforeUse")) {
				result = GetFactory().FormatBool( SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
			}
			else if ( ErrorUtils.SameText( name, "UseSystemRandom")) {
				result = GetFactory().FormatBool( SBRandom.__Global.G_UseSystemRandom);
			}
			else if ( ErrorUtils.SameText( name, "UseInternalRandom")) {
				result = GetFactory().FormatBool( SBRandom.__Global.G_UseInternalRandom);
			}
			else if ( ErrorUtils.SameText( name, "DefDeriveKeyIterations")) {
				// Integer globals are widened to long because FormatInt takes a long.
				result = GetFactory().FormatInt( (long)(SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations));
			}
			else if ( ErrorUtils.SameText( name, "EnableClientSideSSLFFDHE")) {
				// Unlike its neighbours, this reads a property of the object returned by
				// SSLEnvironment() rather than a static field.
				result = GetFactory().FormatBool( SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
			}
			else if ( ErrorUtils.SameText( name, "MaxASN1BufferLength")) {
				result = GetFactory().FormatInt( (long)(SBASN1Tree.__Global.G_MaxASN1BufferLength));
			}
			else if ( ErrorUtils.SameText( name, "MaxASN1TreeDepth")) {
				result = GetFactory().FormatInt( (long)(SBASN1Tree.__Global.G_MaxASN1TreeDepth));
			}
			else if ( ErrorUtils.SameText( name, "ASN1UseGlobalTagCache")) {
				result = GetFactory().FormatBool( SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
			}
			else if ( ErrorUtils.SameText( name, "ListDelimiter")) {
				// One of the two settings held on this instance rather than in a global.
				result = GetFactory().FormatString( ListDelimiter);
			}
			else if ( ErrorUtils.SameText( name, "ServerSSLDHKeyLength")) {
				result = GetFactory().FormatInt( (long)(SBSSLServer.__Global.G_SSLDHKeyLength));
			}
			else if ( ErrorUtils.SameText( name, "HardwareCryptoUsePolicy")) {
				result = GetFactory().FormatString( GetHardwareCryptoUsePolicy());
			}
			else if ( ErrorUtils.SameText( name, "HttpUserAgent")) {
				result = GetFactory().FormatString( SBHTTPSClient.__Global.HTTPGetUserAgent());
			}
			else if ( ErrorUtils.SameText( name, "HttpVersion")) {
				// Any version other than HTTP 1.0 is reported as "1.1".
				if ( SBHTTPSClient.__Global.HTTPGetVersion() == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10) {
					result = GetFactory().FormatString( "1.0");
				}
				else 
					result = GetFactory().FormatString( "1.1");
			}
			else if ( ErrorUtils.SameText( name, "CookieCaching")) {
				result = GetFactory().FormatString( GetCookieCaching());
			}
			else if ( ErrorUtils.SameText( name, "GlobalCookies")) {
				result = GetFactory().FormatString( GetGlobalCookies());
			}
			else if ( ErrorUtils.SameText( name, "LogFile")) {
				// With no global Dumper the log file is reported as an empty string rather than
				// failing on the null.
				result = GetFactory().FormatString( SBDumper.__Global.Dumper != null ? SBDumper.__Global.Dumper.DumpFile : "");
			}
			else if ( ErrorUtils.SameText( name, "LogDestination")) {
				result = GetFactory().FormatString( GetLogDestination());
			}
			else if ( ErrorUtils.SameText( name, "LogDetails")) {
				result = GetFactory().FormatString( GetLogDetails());
			}
			else if ( ErrorUtils.SameText( name, "LogLevel")) {
				result = GetFactory().FormatString( GetLogLevel());
			}
			else if ( ErrorUtils.SameText( name, "LogRotationMode")) {
				result = GetFactory().FormatString( GetLogRotationMode());
			}
			else if ( ErrorUtils.SameText( name, "LogFlushMode")) {
				result = GetFactory().FormatString( GetLogFlushMode());
			}
			else if ( ErrorUtils.SameText( name, "LogMaxEventCount")) {
				// With no Dumper the count is reported as 0.
				if ( SBDumper.__Global.Dumper != null) {
					result = GetFactory().FormatInt( (long)(SBDumper.__Global.Dumper.MaxEventCount));
				}
				else 
					result = GetFactory().FormatInt( 0L);
			}
			else if ( ErrorUtils.SameText( name, "LogFilters")) {
				result = GetFactory().FormatString( GetLogFilters());
			}
			else if ( ErrorUtils.SameText( name, "OCSPHashAlgorithm")) {
				// The OCSP hash algorithm is stored as a value and turned into its text name by
				// AlgorithmMapper; SetSetting uses the reverse mapping.
				result = GetFactory().FormatString( AlgorithmMapper.HashAlgorithmToName( SBOCSPClient.__Global.GetOCSPHashAlgorithm()));
			}
			else if ( ErrorUtils.SameText( name, "UseOwnDNSResolver")) {
				result = GetFactory().FormatBool( SBSocket.__Global.G_UseOwnDNSResolver);
			}
			else if ( ErrorUtils.SameText( name, "ProductVersion")) {
				// A fixed string; SetSetting has no "ProductVersion" branch, so a write to this
				// name goes to the base class.
				result = GetFactory().FormatString( "22.0.8710.0");
			}
			else 
				result = base.GetSetting( name);
			return result;
		}

		/// Sets new value of the specified attribute.
		protected internal override void SetSetting( string name, string value)
		{
			// Mirrors GetSetting name by name. Most writes go straight into globals, so they
			// affect all instances and any other code that reads those globals.
			if ( ErrorUtils.SameText( name, "UseSharedSystemStorages")) {
				SBCertValidator.__Global.G_UseSharedSystemStorages = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "IgnoreExpiredMSCTLSigningCert")) {
				SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "UseLegacyAdESValidation")) {
				SBCertValidator.__Global.G_UseLegacyAdESValidation = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "CheckKeyIntegrityBeforeUse")) {
				SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "UseSystemRandom")) {
				SBRandom.__Global.G_UseSystemRandom = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "UseInternalRandom")) {
				SBRandom.__Global.G_UseInternalRandom = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "DefDeriveKeyIterations")) {
				// ParseInt returns a long, which is narrowed to int by a cast before it is stored.
				SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations = (int)(GetFactory().ParseInt( value));
			}
			else if ( ErrorUtils.SameText( name, "EnableClientSideSSLFFDHE")) {
				SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "MaxASN1BufferLength")) {
				SBASN1Tree.__Global.G_MaxASN1BufferLength = (int)(GetFactory().ParseInt( value));
			}
			else if ( ErrorUtils.SameText( name, "MaxASN1TreeDepth")) {
				SBASN1Tree.__Global.G_MaxASN1TreeDepth = (int)(GetFactory().ParseInt( value));
			}
			else if ( ErrorUtils.SameText( name, "ASN1UseGlobalTagCache")) {
				SBASN1Tree.__Global.G_ASN1UseGlobalTagCache = GetFactory().ParseBool( value);
			}
			else if ( ErrorUtils.SameText( name, "ListDelimiter")) {
				// Only this instance changes; the delimiter is not used by the parsing in
				// ExecuteWithParams.
				ListDelimiter = GetFactory().ParseString( value);
			}
			else if ( ErrorUtils.SameText( name, "ServerSSLDHKeyLength")) {
				SBSSLServer.__Global.G_SSLDHKeyLength = (int)(GetFactory().ParseInt( value));
			}
			else if ( ErrorUtils.SameText( name, "HardwareCryptoUsePolicy")) {
				SetHardwareCryptoUsePolicy( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "HttpUserAgent")) {
				SBHTTPSClient.__Global.HTTPSetUserAgent( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "HttpVersion")) {
				// Only "1.0" and "1.1" are accepted; anything else throws BlackboxException before
				// the HTTP version is changed.
				var version = GetFactory().ParseString( value);
				if ( ErrorUtils.SameText( version, "1.0")) {
					SBHTTPSClient.__Global.HTTPSetVersion( SBHTTPSConstants.TSBHTTPVersion.hvHTTP10);
				}
				else if ( ErrorUtils.SameText( version, "1.1")) {
					SBHTTPSClient.__Global.HTTPSetVersion( SBHTTPSConstants.TSBHTTPVersion.hvHTTP11);
				}
				else 
					throw new BlackboxException( 1048580, "Invalid value");
			}
			else if ( ErrorUtils.SameText( name, "CookieCaching")) {
				// Delegates to SetCookieCaching, which accepts "off" and "global" only.
				SetCookieCaching( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "GlobalCookies")) {
				SetGlobalCookies( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogFile")) {
				// With no global Dumper, a new log file name is dropped without error.
				if ( SBDumper.__Global.Dumper != null) {
					SBDumper.__Global.Dumper.DumpFile = GetFactory().ParseString( value);
				}
			}
			else if ( ErrorUtils.SameText( name, "LogDestination")) {
				SetLogDestination( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogDetails")) {
				SetLogDetails( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogLevel")) {
				SetLogLevel( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogRotationMode")) {
				SetLogRotationMode( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogFlushMode")) {
				SetLogFlushMode( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "LogMaxEventCount")) {
				// As with LogFile, the value is ignored when no Dumper exists.
				if ( SBDumper.__Global.Dumper != null) {
					SBDumper.__Global.Dumper.MaxEventCount = (int)(GetFactory().ParseInt( value));
				}
			}
			else if ( ErrorUtils.SameText( name, "LogFilters")) {
				SetLogFilters( GetFactory().ParseString( value));
			}
			else if ( ErrorUtils.SameText( name, "OCSPHashAlgorithm")) {
				// The text name is mapped back to an algorithm value by AlgorithmMapper before it
				// is stored globally.
				SBOCSPClient.__Global.SetOCSPHashAlgorithm( AlgorithmMapper.NameToHashAlgorithm( GetFactory().ParseString( value)));
			}
			else if ( ErrorUtils.SameText( name, "UseOwnDNSResolver")) {
				SBSocket.__Global.G_UseOwnDNSResolver = GetFactory().ParseBool( value);
			}
			else 
				base.SetSetting( name, value);
		}

		/// <summary>
		/// Applies CookieCachingMode to one HTTP client. Mode 2 shares the process-wide
		/// GlobalCookies manager. Any other mode, including 1, leaves the client with no cookie
		/// manager at all. A null client is a no-op.
		/// </summary>
		protected internal virtual void SetupCookieCaching( SBHTTPSClient.TElHTTPSClient Client)
		{
			if ( Client == null) {
				return;
			}
			if ( CookieCachingMode == 2) {
				Client.CookieManager = SBCookieMgr.__Global.GlobalCookies;
			}
			else 
				Client.CookieManager = null;
		}

		/// <summary>
		/// The base implementation rejects every action; overrides handle their own action names
		/// and return the string that ExecuteWithParams passes back to its caller.
		/// </summary>
		protected internal virtual string ExecuteAction( string action, ActionParameterList parameters)
		{
			// Unknown action
			throw new BlackboxException( 1048577, "Unsupported action");
		}

		/// <summary>
		/// Starts with cookie caching off and ";" as the list delimiter; everything else this class
		/// exposes lives in globals and keeps its current value.
		/// </summary>
		public ProviderSettings( object owner, object context)
			:base( owner, context)
		{
			CookieCachingMode = 0;
			ListDelimiter = new string( ';', 1);
		}

		/// <summary>
		/// Turns paramString into named parameters and runs ExecuteAction. For "a=1;flag" the pairs
		/// are "a=1" and "flag": the first gives name "a" and value "1", and the second has no '='
		/// and is added with an empty name and the whole pair as its value. An empty paramString
		/// yields an empty parameter list.
		/// </summary>
		public override string ExecuteWithParams( string action, string paramString)
		{
			// This one-element placeholder is replaced by the split result and is only read when
			// paramString is not empty.
			var pairs = new string[1];
			ActionParameterList parameters = null;
			int index = 0;
			int separatorPos = 0;
			string pair = null;
			string paramName = null;
			string paramValue = null;
			string result = null;
			try {
				parameters = new ActionParameterList();
				try {
					if ( ! ErrorUtils.IsEmpty( paramString)) {
						pairs = ErrorUtils.SplitString( paramString, ';', true);
						if ( pairs != null) {
							for(index = 0; index < pairs.Length; index++) {
								pair = pairs[index];
								separatorPos = ErrorUtils.IndexOf( pair, new string( '=', 1));
								// An '=' position before the first index means none was found, so
								// the whole pair becomes an unnamed value.
								if ( separatorPos < ErrorUtils.FirstIndex()) {
									parameters.AddParameter( ErrorUtils.EmptyString(), pair);
								}
								else {
									// The name is trimmed, but the value is everything after the
									// '=' as it stands. For "mode= fast" the value keeps its
									// leading space.
									paramName = ErrorUtils.Trim( ErrorUtils.Copy( pair, ErrorUtils.FirstIndex(), separatorPos - ErrorUtils.FirstIndex()));
									paramValue = ErrorUtils.CopyFrom( pair, separatorPos + 1);
									parameters.AddParameter( paramName, paramValue);
								}
							}
						}
					}
					// The action name is trimmed before dispatch, so surrounding spaces do not
					// affect which action matches.
					result = ExecuteAction( ErrorUtils.Trim( action), parameters);
				}
				finally {
					// The list is freed in a finally block, so it is released even when
					// ExecuteAction throws. The object local is needed because a ref argument must
					// have exactly the parameter's type.
					object obj = parameters;
					ErrorUtils.FreeAndNil( ref obj);
					parameters = (ActionParameterList)obj;
				}
			}
			// A known exception - simply pass it upward
			catch ( BlackboxException) {
				// BlackboxException passes through unchanged, keeping its type and code for the
				// caller.
				throw;
			}
			catch ( System.Exception ex) {
				// Any other exception is handed to ErrorLogger.RaiseFailure with a generic message
				// instead of escaping in its original form.
				ErrorLogger.RaiseFailure( ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Every instance shares the same SettingsFactory singleton for parsing and formatting
		/// values.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory()
		{
			return ProviderSettings.SettingsFactory.Instance;
		}

		/// <summary>
		/// Lists the enabled destinations in a fixed order (file, console, systemlog, debugger),
		/// joined by commas. With file and debugger on, the result is "file,debugger". With no
		/// Dumper or no destination the result is empty. The keywords are those SetLogDestination
		/// accepts, so a value read here can be written back.
		/// </summary>
		internal string GetLogDestination()
		{
			string result = "";
			if ( SBDumper.__Global.Dumper == null) {
				return result;
			}
			if ( SBDumper.__Global.Dumper.DumpToFile) {
				result = "file";
			}
			if ( SBDumper.__Global.Dumper.DumpToConsole) {
				// A comma is added only once something is already in the result, so there is never
				// a leading comma.
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "console";
			}
			if ( SBDumper.__Global.Dumper.DumpToSystemLog) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "systemlog";
			}
			if ( SBDumper.__Global.Dumper.DumpToDebugger) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "debugger";
			}
			return result;
		}

		/// <summary>
		/// Uses the same join pattern over ten flags, in the order time, level, package, module,
		/// class, method, threadid, objectid, contenttype, content. "all" is never returned; when
		/// every flag is on, all ten names are listed.
		/// </summary>
		internal string GetLogDetails()
		{
			string result = "";
			if ( SBDumper.__Global.Dumper == null) {
				return result;
			}
			if ( SBDumper.__Global.Dumper.IncludeTime) {
				result = "time";
			}
			if ( SBDumper.__Global.Dumper.IncludeLevel) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "level";
			}
			if ( SBDumper.__Global.Dumper.IncludePackage) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "package";
			}
			if ( SBDumper.__Global.Dumper.IncludeModule) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "module";
			}
			if ( SBDumper.__Global.Dumper.IncludeClass) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "class";
			}
			if ( SBDumper.__Global.Dumper.IncludeMethod) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "method";
			}
			if ( SBDumper.__Global.Dumper.IncludeThreadID) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "threadid";
			}
			if ( SBDumper.__Global.Dumper.IncludeObjectID) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "objectid";
			}
			if ( SBDumper.__Global.Dumper.IncludeContentType) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "contenttype";
			}
			if ( SBDumper.__Global.Dumper.IncludeContent) {
				if ( ! ErrorUtils.IsEmpty( result)) {
					result += ",";
				}
				result += "content";
			}
			return result;
		}

		/// <summary>
		/// Joins the Dumper's filter list with commas. For filters ["a","b","c"]: filters starts as
		/// "a", last is 2, the guard 1 &lt;= 2 holds, last becomes 3, then "b" and "c" are appended
		/// and index reaches 3, giving "a,b,c".
		/// </summary>
		internal string GetLogFilters()
		{
			int index = 0;
			string filters = null;
			// A missing Dumper and an empty filter list both give an empty string, so Filters[0]
			// below is only read when at least one filter exists.
			if ( SBDumper.__Global.Dumper != null ? SBDumper.__Global.Dumper.Filters.Count == 0 : true) {
				filters = "";
				return filters;
			}
			filters = SBDumper.__Global.Dumper.Filters[0];
			int last = SBDumper.__Global.Dumper.Filters.Count - 1;
			index = 1;
			if ( index <= last) {
				// last is raised to Count so the loop stops right after the final element is
				// appended. With a single filter the guard fails and that filter alone is
				// returned.
				last ++;
				for(;;) {
					filters = filters + "," + SBDumper.__Global.Dumper.Filters[index];
					index ++;
					if ( index == last)
						break;
				}
			}
			return filters;
		}

		/// <summary>
		/// Maps the Dumper level to the keyword SetLogLevel accepts. A missing Dumper and any level
		/// not listed, such as ddlNone, both report "none".
		/// </summary>
		internal string GetLogLevel()
		{
			string level = null;
			if ( SBDumper.__Global.Dumper == null) {
				level = "none";
				return level;
			}
			switch (SBDumper.__Global.Dumper.Level) {
				case SBDumper.TSBDumperDetailLevel.ddlFatal :
				level = "fatal";
				break;
				case SBDumper.TSBDumperDetailLevel.ddlError :
				level = "error";
				break;
				case SBDumper.TSBDumperDetailLevel.ddlWarning :
				level = "warning";
				break;
				case SBDumper.TSBDumperDetailLevel.ddlInfo :
				level = "info";
				break;
				case SBDumper.TSBDumperDetailLevel.ddlDebug :
				level = "debug";
				break;
				case SBDumper.TSBDumperDetailLevel.ddlTrace :
				level = "trace";
				break;
				default:
				level = "none";
				break;
			}
			return level;
		}

		/// <summary>
		/// A missing Dumper and any mode other than the two listed, including the drmNoRotation
		/// stored for "none", report "none".
		/// </summary>
		internal string GetLogRotationMode()
		{
			string mode = null;
			if ( SBDumper.__Global.Dumper == null) {
				mode = "none";
				return mode;
			}
			switch (SBDumper.__Global.Dumper.RotationMode) {
				case SBDumper.TSBDumperRotationMode.drmDeleteOlder :
				mode = "deleteolder";
				break;
				case SBDumper.TSBDumperRotationMode.drmKeepOlder :
				mode = "keepolder";
				break;
				default:
				mode = "none";
				break;
			}
			return mode;
		}

		/// <summary>
		/// dfmManual, which SetLogFlushMode stores for "none", falls to the default branch and
		/// reports "none", so the value round-trips.
		/// </summary>
		internal string GetLogFlushMode()
		{
			string mode = null;
			if ( SBDumper.__Global.Dumper == null) {
				mode = "none";
				return mode;
			}
			switch (SBDumper.__Global.Dumper.FlushMode) {
				case SBDumper.TSBDumperFlushMode.dfmImmediateFlush :
				mode = "immediate";
				break;
				case SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount :
				mode = "maxcount";
				break;
				default:
				mode = "none";
				break;
			}
			return mode;
		}

		/// <summary>
		/// Reverse of the mode codes; a code outside 0 to 2 yields an empty string.
		/// </summary>
		internal string GetCookieCaching()
		{
			string mode = null;
			switch (CookieCachingMode) {
				case 0 :
				mode = "off";
				break;
				case 1 :
				mode = "local";
				break;
				case 2 :
				mode = "global";
				break;
				default:
				mode = ErrorUtils.EmptyString();
				break;
			}
			return mode;
		}

		/// <summary>
		/// Serialises the global cookie manager into a memory stream and turns the bytes into a
		/// string with StringOfBytes. SetGlobalCookies reverses this with BytesOfString and
		/// LoadFromStream. With no global manager the result is empty.
		/// </summary>
		internal string GetGlobalCookies()
		{
			System.IO.MemoryStream stream = null;
			byte[] data = null;
			string result = ErrorUtils.EmptyString();
			if ( SBCookieMgr.__Global.GlobalCookies == null) {
				return result;
			}
			stream = new System.IO.MemoryStream();
			try {
				SBCookieMgr.__Global.GlobalCookies.SaveToStream( stream);
				data = SBStreams.__Global.StreamReadAll( stream);
			}
			finally {
				// Same ref-through-object pattern as ExecuteWithParams; the stream is released
				// even if saving or reading fails.
				object obj = stream;
				ErrorUtils.FreeAndNil( ref obj);
				stream = (System.IO.MemoryStream)obj;
			}
			result = SBUtils.__Global.StringOfBytes( data);
			return result;
		}

		/// <summary>
		/// Reads the policy from the built-in crypto provider's options; a policy other than the
		/// three listed is reported as an empty string.
		/// </summary>
		internal string GetHardwareCryptoUsePolicy()
		{
			string policy = null;
			var options = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
			switch (options.HardwareCryptoUsePolicy) {
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto :
				policy = "auto";
				break;
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable :
				policy = "enable";
				break;
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable :
				policy = "disable";
				break;
				default:
				policy = "";
				break;
			}
			return policy;
		}

		/// <summary>
		/// Replaces, rather than adds to, the set of log destinations. The separators ';' and ','
		/// are both accepted, and the value is trimmed and lowercased first.
		/// </summary>
		internal static void SetLogDestination( string destination)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			try {
				string[] parts = null;
				string value = ErrorUtils.LowerCase( ErrorUtils.Trim( SBStrUtils.__Global.StringReplace( destination, new string( ';', 1), new string( ',', 1))));
				// All four destinations are cleared before parsing, so only the names listed in
				// the new value end up on.
				SBDumper.__Global.Dumper.DumpToFile = false;
				SBDumper.__Global.Dumper.DumpToConsole = false;
				SBDumper.__Global.Dumper.DumpToSystemLog = false;
				SBDumper.__Global.Dumper.DumpToDebugger = false;
				// An empty value or "none" stops here with every destination off.
				if ( ! ErrorUtils.IsEmpty( value) ? SBStrUtils.__Global.StringEquals( value, "none", true) : true) {
					return;
				}
				parts = SBStrUtils.__Global.StringSplit( value, ',', true);
				if ( parts != null) {
					for(int index = 0; index < parts.Length; index ++) {
						value = ErrorUtils.Trim( parts[index]);
						if ( SBStrUtils.__Global.StringEquals( value, "file", true)) {
							SBDumper.__Global.Dumper.DumpToFile = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "console", true)) {
							SBDumper.__Global.Dumper.DumpToConsole = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "systemlog", true)) {
							SBDumper.__Global.Dumper.DumpToSystemLog = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "debugger", true)) {
							SBDumper.__Global.Dumper.DumpToDebugger = true;
						}
						else {
							// This throw is caught by the handler below, so flags set by earlier
							// tokens stay on and later tokens are skipped. For
							// "file;bogus;console", only DumpToFile ends up true.
							throw new BlackboxException( 1048580, "Invalid value");
						}
					}
				}
			}
			catch ( System.Exception ex) {
				ErrorLogger.HandleException( ex);
			}
		}

		/// <summary>
		/// Works like SetLogDestination over the ten detail flags, with "all" as an extra keyword
		/// that turns every flag on.
		/// </summary>
		internal static void SetLogDetails( string details)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			try {
				string[] parts = null;
				string value = ErrorUtils.LowerCase( ErrorUtils.Trim( SBStrUtils.__Global.StringReplace( details, new string( ';', 1), new string( ',', 1))));
				SBDumper.__Global.Dumper.IncludeTime = false;
				SBDumper.__Global.Dumper.IncludeLevel = false;
				SBDumper.__Global.Dumper.IncludePackage = false;
				SBDumper.__Global.Dumper.IncludeModule = false;
				SBDumper.__Global.Dumper.IncludeClass = false;
				SBDumper.__Global.Dumper.IncludeMethod = false;
				SBDumper.__Global.Dumper.IncludeThreadID = false;
				SBDumper.__Global.Dumper.IncludeObjectID = false;
				SBDumper.__Global.Dumper.IncludeContentType = false;
				SBDumper.__Global.Dumper.IncludeContent = false;
				// An empty value or "none" leaves every detail flag off.
				if ( ! ErrorUtils.IsEmpty( value) ? SBStrUtils.__Global.StringEquals( value, "none") : true) {
					return;
				}
				// "all" counts only as the whole value. Mixed with other names, as in "time,all",
				// it reaches the loop as an unknown token and throws after "time" has been set.
				if ( SBStrUtils.__Global.StringEquals( value, "all")) {
					SBDumper.__Global.Dumper.IncludeTime = true;
					SBDumper.__Global.Dumper.IncludeLevel = true;
					SBDumper.__Global.Dumper.IncludePackage = true;
					SBDumper.__Global.Dumper.IncludeModule = true;
					SBDumper.__Global.Dumper.IncludeClass = true;
					SBDumper.__Global.Dumper.IncludeMethod = true;
					SBDumper.__Global.Dumper.IncludeThreadID = true;
					SBDumper.__Global.Dumper.IncludeObjectID = true;
					SBDumper.__Global.Dumper.IncludeContentType = true;
					SBDumper.__Global.Dumper.IncludeContent = true;
					return;
				}
				parts = SBStrUtils.__Global.StringSplit( value, ',', true);
				if ( parts != null) {
					for(int index = 0; index < parts.Length; index ++) {
						value = ErrorUtils.Trim( parts[index]);
						if ( SBStrUtils.__Global.StringEquals( value, "time", true)) {
							SBDumper.__Global.Dumper.IncludeTime = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "level", true)) {
							SBDumper.__Global.Dumper.IncludeLevel = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "package", true)) {
							SBDumper.__Global.Dumper.IncludePackage = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "module", true)) {
							SBDumper.__Global.Dumper.IncludeModule = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "class", true)) {
							SBDumper.__Global.Dumper.IncludeClass = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "method", true)) {
							SBDumper.__Global.Dumper.IncludeMethod = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "threadid", true)) {
							SBDumper.__Global.Dumper.IncludeThreadID = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "objectid", true)) {
							SBDumper.__Global.Dumper.IncludeObjectID = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "contenttype", true)) {
							SBDumper.__Global.Dumper.IncludeContentType = true;
						}
						else if ( SBStrUtils.__Global.StringEquals( value, "content", true)) {
							SBDumper.__Global.Dumper.IncludeContent = true;
						}
						else {
							// As in SetLogDestination, the error is caught below, and the flags
							// already set by earlier tokens stay set.
							throw new BlackboxException( 1048580, "Invalid value");
						}
					}
				}
			}
			catch ( System.Exception ex) {
				ErrorLogger.HandleException( ex);
			}
		}

		/// <summary>
		/// Replaces the filter list with the trimmed, lowercased tokens of the new value; tokens
		/// are not checked against any known set. An empty value just clears the list.
		/// </summary>
		internal static void SetLogFilters( string filters)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			try {
				string[] parts = null;
				string value = ErrorUtils.LowerCase( ErrorUtils.Trim( SBStrUtils.__Global.StringReplace( filters, new string( ';', 1), new string( ',', 1))));
				SBDumper.__Global.Dumper.Filters.Clear();
				if ( ErrorUtils.IsEmpty( value)) {
					return;
				}
				parts = SBStrUtils.__Global.StringSplit( value, ',', true);
				if ( parts != null) {
					for(int index = 0; index < parts.Length; index ++) {
						value = ErrorUtils.Trim( parts[index]);
						SBDumper.__Global.Dumper.Filters.Add( value);
					}
				}
			}
			catch ( System.Exception ex) {
				ErrorLogger.HandleException( ex);
			}
		}

		/// <summary>
		/// Unlike the list setters, this has no try block, so an unknown level throws out to
		/// SetSetting's caller and the current level stays. An empty value or "none" selects
		/// ddlNone.
		/// </summary>
		internal static void SetLogLevel( string level)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			string value = ErrorUtils.LowerCase( ErrorUtils.Trim( level));
			if ( ! ErrorUtils.IsEmpty( value) ? SBStrUtils.__Global.StringEquals( value, "none", true) : true) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlNone;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "fatal", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlFatal;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "error", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlError;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "warning", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlWarning;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "info", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlInfo;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "debug", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlDebug;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "trace", true)) {
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlTrace;
			}
			else {
				throw new BlackboxException( 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// An empty value or "none" selects drmNoRotation; an unknown mode throws to the caller
		/// with the current mode unchanged.
		/// </summary>
		internal static void SetLogRotationMode( string mode)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			string value = ErrorUtils.LowerCase( ErrorUtils.Trim( mode));
			if ( ! ErrorUtils.IsEmpty( value) ? SBStrUtils.__Global.StringEquals( value, "none", true) : true) {
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmNoRotation;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "deleteolder", true)) {
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmDeleteOlder;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "keepolder", true)) {
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmKeepOlder;
			}
			else {
				throw new BlackboxException( 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// An empty value or "none" selects dfmManual, which GetLogFlushMode reports back as
		/// "none"; an unknown mode throws to the caller.
		/// </summary>
		internal static void SetLogFlushMode( string mode)
		{
			if ( SBDumper.__Global.Dumper == null) {
				return;
			}
			string value = ErrorUtils.LowerCase( ErrorUtils.Trim( mode));
			if ( ! ErrorUtils.IsEmpty( value) ? SBStrUtils.__Global.StringEquals( value, "none", true) : true) {
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmManual;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "immediate", true)) {
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmImmediateFlush;
			}
			else if ( SBStrUtils.__Global.StringEquals( value, "maxcount", true)) {
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount;
			}
			else {
				throw new BlackboxException( 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Loads the global cookie manager from the string produced by GetGlobalCookies. If the
		/// global manager is null, nothing happens.
		/// </summary>
		internal static void SetGlobalCookies( string cookies)
		{
			if ( SBCookieMgr.__Global.GlobalCookies == null) {
				return;
			}
			byte[] data = SBUtils.__Global.BytesOfString( cookies);
			var stream = new System.IO.MemoryStream();
			try {
				SBStreams.__Global.StreamWrite( stream, data);
				// The stream is rewound after writing so LoadFromStream reads from the first byte
				// rather than from the end.
				SBStreams.__Global.SetStreamPosition( stream, 0L);
				try {
					SBCookieMgr.__Global.GlobalCookies.LoadFromStream( stream);
				}
				catch ( System.Exception ex) {
					// Load errors are handed to ErrorLogger.HandleException; the outer finally
					// still frees the stream.
					ErrorLogger.HandleException( ex);
				}
			}
			finally {
				object obj = stream;
				ErrorUtils.FreeAndNil( ref obj);
				stream = (System.IO.MemoryStream)obj;
			}
		}

		/// <summary>
		/// A policy other than the three listed is ignored, and the current policy stays as it was.
		/// </summary>
		internal static void SetHardwareCryptoUsePolicy( string policy)
		{
			if ( SBStrUtils.__Global.StringEquals( policy, "auto", true)) {
				var options = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				options.HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto;
			}
			else if ( SBStrUtils.__Global.StringEquals( policy, "enable", true)) {
				var options = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				options.HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable;
			}
			else if ( SBStrUtils.__Global.StringEquals( policy, "disable", true)) {
				var options = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
				options.HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable;
			}
		}

		/// <summary>
		/// Converter and factory for ProviderSettings; its protected constructor means outside code
		/// reaches it only through Instance.
		/// </summary>
		public class SettingsFactory : ComponentHost.ValueConverter
		{
			public static readonly ProviderSettings.SettingsFactory Instance;
			protected internal SettingsFactory()
			{
			}

			/// <summary>
			/// The static constructor runs once, before Instance is first used, so every caller of
			/// GetFactory gets the same object.
			/// </summary>
			static SettingsFactory()
			{
				Instance = new ProviderSettings.SettingsFactory();
			}

			public override System.Type GetManagedType()
			{
				return typeof(ProviderSettings);
			}

			/// <summary>
			/// Creates a new ProviderSettings for the given owner and context; the new instance
			/// starts with its own default delimiter and cookie mode but shares all global
			/// settings.
			/// </summary>
			public override object CreateInstance(  object owner,  object context)
			{
				return new ProviderSettings( owner, context);
			}
		}
	}
}
