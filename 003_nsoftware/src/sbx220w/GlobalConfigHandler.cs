/*
 * Exposes process-wide library settings as named string properties and runs named actions, on top
 * of the base class zp. km reads a setting by name and z writes one. Each matches the name through
 * zE.K against a fixed list, hands unknown names to the base implementation, and converts values
 * through the shared Info object that Ly returns. Most settings live in static globals of the
 * certificate, crypto, ASN.1, TLS, HTTP, OCSP, socket and logging modules, so a change made
 * through one handler is seen by every user of those modules. Only the cookie caching mode and the
 * list delimiter are kept per instance. kA splits a parameter string into key/value pairs and
 * passes them to the overridable ExecuteAction.
 */
using System;
using SBStrUtils;
using SBCertValidator;
using SBPublicKeyCrypto;
using SBRandom;
using SBSymmetricCrypto;
using SBSSLCommon;
using SBASN1Tree;
using SBSSLServer;
using SBHTTPSClient;
using SBHTTPSConstants;
using SBCryptoProvBuiltInEx;
using SBDumper;
using SBCookieMgr;
using SBStreams;
using SBUtils;
using SBSharedResource;
using SBOCSPClient;
using SBSocket;

namespace sbx220w
{
	public class GlobalConfigHandler : zp
	{
		/// <summary>
		/// Descriptor for this handler type: Lr reports GlobalConfigHandler as its type, and kF
		/// builds a new handler from an owner and a context.
		/// </summary>
		public class Info : GL
		{
			/// <summary>
			/// One instance shared by every handler, so all LB, S, M and R calls made in km and z
			/// go through this single object.
			/// </summary>
			internal static readonly GlobalConfigHandler.Info Instance = new GlobalConfigHandler.Info();

			public Info() : base()
			{
			}

			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type Lr()
			{
				return typeof(GlobalConfigHandler);
			}

			public override Object kF(Object owner, Object context)
			{
				return new GlobalConfigHandler(owner, context);
			}
		}

		/// <summary>
		/// Holds 0 after construction. SetCookieCaching stores 0 for off and 2 for global, and
		/// GetCookieCaching maps 0, 1 and 2 to names. ApplyCookieManager treats only 2 as a request
		/// for the global cookie store.
		/// </summary>
		protected int cookieCachingMode;
		/// <summary>
		/// Starts as ";" and, in the code here, is only read back or replaced through the
		/// ListDelimiter setting.
		/// </summary>
		protected string listDelimiter;

		/// <summary>
		/// Any value other than off or global raises zi with code 1048580 and leaves the mode
		/// unchanged; this includes local, even though the getter has a name for it.
		/// </summary>
		protected virtual void SetCookieCaching(string value)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "off"))
				cookieCachingMode = 0;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "global"))
				cookieCachingMode = 2;
			else
				throw new zi(1048580, "Invalid value");
		}

		/// <summary>
		/// The first name that zE.K matches wins. Numeric globals are widened to long before being
		/// passed to LB, and any unmatched name goes to base.km.
		/// </summary>
		protected override string km(string name)
		{
			if (zE.K(name, "UseSharedSystemStorages"))
				return Ly().LB(SBCertValidator.__Global.G_UseSharedSystemStorages);
			else if (zE.K(name, "IgnoreExpiredMSCTLSigningCert"))
				return Ly().LB(SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
			else if (zE.K(name, "UseLegacyAdESValidation"))
				return Ly().LB(SBCertValidator.__Global.G_UseLegacyAdESValidation);
			else if (zE.K(name, "CheckKeyIntegrityBeforeUse"))
				return Ly().LB(SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
			else if (zE.K(name, "UseSystemRandom"))
				return Ly().LB(SBRandom.__Global.G_UseSystemRandom);
			else if (zE.K(name, "UseInternalRandom"))
				return Ly().LB(SBRandom.__Global.G_UseInternalRandom);
			else if (zE.K(name, "DefDeriveKeyIterations"))
				return Ly().LB((long) SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations);
			else if (zE.K(name, "EnableClientSideSSLFFDHE"))
				return Ly().LB(SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
			else if (zE.K(name, "MaxASN1BufferLength"))
				return Ly().LB((long) SBASN1Tree.__Global.G_MaxASN1BufferLength);
			else if (zE.K(name, "MaxASN1TreeDepth"))
				return Ly().LB((long) SBASN1Tree.__Global.G_MaxASN1TreeDepth);
			else if (zE.K(name, "ASN1UseGlobalTagCache"))
				return Ly().LB(SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
			else if (zE.K(name, "ListDelimiter"))
				return Ly().LB(listDelimiter);
			else if (zE.K(name, "ServerSSLDHKeyLength"))
				return Ly().LB((long) SBSSLServer.__Global.G_SSLDHKeyLength);
			else if (zE.K(name, "HardwareCryptoUsePolicy"))
				return Ly().LB(GetHardwareCryptoUsePolicy());
			else if (zE.K(name, "HttpUserAgent"))
				return Ly().LB(SBHTTPSClient.__Global.HTTPGetUserAgent());
			else if (zE.K(name, "HttpVersion"))
			{
				// Any version other than hvHTTP10 is reported as "1.1".
				if (SBHTTPSClient.__Global.HTTPGetVersion() == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
					return Ly().LB("1.0");
				else
					return Ly().LB("1.1");
			}
			else if (zE.K(name, "CookieCaching"))
				return Ly().LB(GetCookieCaching());
			else if (zE.K(name, "GlobalCookies"))
				return Ly().LB(GetGlobalCookies());
			else if (zE.K(name, "LogFile"))
				return Ly().LB(SBDumper.__Global.Dumper != null ? SBDumper.__Global.Dumper.DumpFile : "");
			else if (zE.K(name, "LogDestination"))
				return Ly().LB(GetLogDestination());
			else if (zE.K(name, "LogDetails"))
				return Ly().LB(GetLogDetails());
			else if (zE.K(name, "LogLevel"))
				return Ly().LB(GetLogLevel());
			else if (zE.K(name, "LogRotationMode"))
				return Ly().LB(GetLogRotationMode());
			else if (zE.K(name, "LogFlushMode"))
				return Ly().LB(GetLogFlushMode());
			else if (zE.K(name, "LogMaxEventCount"))
			{
				// Without a global dumper the event count reads as 0, just as LogFile reads as an
				// empty string above.
				if (SBDumper.__Global.Dumper != null)
					return Ly().LB((long) SBDumper.__Global.Dumper.MaxEventCount);
				else
					return Ly().LB(0L);
			}
			else if (zE.K(name, "LogFilters"))
				return Ly().LB(GetLogFilters());
			else if (zE.K(name, "OCSPHashAlgorithm"))
				return Ly().LB(QOG.Yq(SBOCSPClient.__Global.GetOCSPHashAlgorithm()));
			else if (zE.K(name, "UseOwnDNSResolver"))
				return Ly().LB(SBSocket.__Global.G_UseOwnDNSResolver);
			else if (zE.K(name, "ProductVersion"))
				return Ly().LB("22.0.8874.0");
			else
				return base.km(name);
		}

		/// <summary>
		/// Setter counterpart of km, using the same names in the same order. ProductVersion has no
		/// branch here, so writing it falls through to base.z. Globals are assigned from Ly().S or
		/// Ly().M results, while enumerated and list settings pass Ly().R(value) to a helper
		/// parser.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (zE.K(name, "UseSharedSystemStorages"))
				SBCertValidator.__Global.G_UseSharedSystemStorages = Ly().S(value);
			else if (zE.K(name, "IgnoreExpiredMSCTLSigningCert"))
				SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert = Ly().S(value);
			else if (zE.K(name, "UseLegacyAdESValidation"))
				SBCertValidator.__Global.G_UseLegacyAdESValidation = Ly().S(value);
			else if (zE.K(name, "CheckKeyIntegrityBeforeUse"))
				SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse = Ly().S(value);
			else if (zE.K(name, "UseSystemRandom"))
				SBRandom.__Global.G_UseSystemRandom = Ly().S(value);
			else if (zE.K(name, "UseInternalRandom"))
				SBRandom.__Global.G_UseInternalRandom = Ly().S(value);
			else if (zE.K(name, "DefDeriveKeyIterations"))
				SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations = Ly().M(value);
			else if (zE.K(name, "EnableClientSideSSLFFDHE"))
				SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE = Ly().S(value);
			else if (zE.K(name, "MaxASN1BufferLength"))
				SBASN1Tree.__Global.G_MaxASN1BufferLength = Ly().M(value);
			else if (zE.K(name, "MaxASN1TreeDepth"))
				SBASN1Tree.__Global.G_MaxASN1TreeDepth = Ly().M(value);
			else if (zE.K(name, "ASN1UseGlobalTagCache"))
				SBASN1Tree.__Global.G_ASN1UseGlobalTagCache = Ly().S(value);
			else if (zE.K(name, "ListDelimiter"))
				listDelimiter = Ly().R(value);
			else if (zE.K(name, "ServerSSLDHKeyLength"))
				SBSSLServer.__Global.G_SSLDHKeyLength = Ly().M(value);
			else if (zE.K(name, "HardwareCryptoUsePolicy"))
				SetHardwareCryptoUsePolicy(Ly().R(value));
			else if (zE.K(name, "HttpUserAgent"))
				SBHTTPSClient.__Global.HTTPSetUserAgent(Ly().R(value));
			else if (zE.K(name, "HttpVersion"))
			{
				// Only values that zE.K matches against "1.0" or "1.1" are accepted. Anything
				// else, such as "2", raises zi 1048580 and leaves the HTTP version as it was.
				string version = Ly().R(value);
				if (zE.K(version, "1.0"))
					SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP10);
				else if (zE.K(version, "1.1"))
					SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP11);
				else
					throw new zi(1048580, "Invalid value");
			}
			else if (zE.K(name, "CookieCaching"))
				SetCookieCaching(Ly().R(value));
			else if (zE.K(name, "GlobalCookies"))
				SetGlobalCookies(Ly().R(value));
			else if (zE.K(name, "LogFile"))
			{
				// With no global dumper, writes to LogFile and LogMaxEventCount are dropped
				// without any error.
				if (SBDumper.__Global.Dumper != null)
					SBDumper.__Global.Dumper.DumpFile = Ly().R(value);
			}
			else if (zE.K(name, "LogDestination"))
				SetLogDestination(Ly().R(value));
			else if (zE.K(name, "LogDetails"))
				SetLogDetails(Ly().R(value));
			else if (zE.K(name, "LogLevel"))
				SetLogLevel(Ly().R(value));
			else if (zE.K(name, "LogRotationMode"))
				SetLogRotationMode(Ly().R(value));
			else if (zE.K(name, "LogFlushMode"))
				SetLogFlushMode(Ly().R(value));
			else if (zE.K(name, "LogMaxEventCount"))
			{
				if (SBDumper.__Global.Dumper != null)
					SBDumper.__Global.Dumper.MaxEventCount = Ly().M(value);
			}
			else if (zE.K(name, "LogFilters"))
				SetLogFilters(Ly().R(value));
			else if (zE.K(name, "OCSPHashAlgorithm"))
				SBOCSPClient.__Global.SetOCSPHashAlgorithm(QOG.Ys(Ly().R(value)));
			else if (zE.K(name, "UseOwnDNSResolver"))
				SBSocket.__Global.G_UseOwnDNSResolver = Ly().S(value);
			else
				base.z(name, value);
		}

		/// <summary>
		/// Attaches the global cookie store to the client only when the mode is 2. Modes 0 and 1
		/// both set the client's CookieManager to null, and a null client is ignored.
		/// </summary>
		protected virtual void ApplyCookieManager(SBHTTPSClient.TElHTTPSClient client)
		{
			if (client == null)
				return;
			if (cookieCachingMode == 2)
				client.CookieManager = SBCookieMgr.__Global.GlobalCookies;
			else
				client.CookieManager = null;
		}

		/// <summary>
		/// The base implementation rejects every action with zi 1048577. kA calls it with the
		/// action passed through zE.Y and the parsed pairs, so subclasses override it to support
		/// actions.
		/// </summary>
		protected virtual string ExecuteAction(string action, Qyi parameters) => throw new zi(1048577, "Unsupported action");

		/// <summary>
		/// Defaults are cookie caching off (mode 0) and ";" as the list delimiter.
		/// </summary>
		public GlobalConfigHandler(object owner, object context) : base(owner, context)
		{
			cookieCachingMode = 0;
			listDelimiter = ";";
		}

		/// <summary>
		/// Parses parameters into a Qyi list, runs ExecuteAction with it, and passes the list to
		/// zE.J in the finally block, even when the action throws.
		/// </summary>
		public override string kA(string action, string parameters)
		{
			Qyi list;
			string[] pairs;
			int last, index;
			string pair;
			int separator;
			string key, value, result = default;
			try
			{
				list = new Qyi();
				try
				{
					// When zE.l(parameters) holds, no pairs are parsed and ExecuteAction receives
					// an empty list.
					if (!zE.l(parameters))
					{
						pairs = zE.o(parameters, ';', true);
						// last starts at count-1 and is bumped to count before the do-while. With
						// 3 pairs the body runs for index 0, 1 and 2. With no pairs, or a null
						// array, last is -1 and the body never runs.
						last = (pairs == null ? 0 : pairs.Length) - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								pair = pairs[index];
								separator = zE.E(pair, "=");
								// A pair whose separator position is below zE.S() is added whole
								// under the key zE.f(). Otherwise the text before the separator,
								// passed through zE.Y, becomes the key and the text after it
								// becomes the value.
								if (separator < zE.S())
									list.Q(zE.f(), pair);
								else
								{
									key = zE.Y(zE.M(pair, zE.S(), separator - zE.S()));
									value = zE.O(pair, separator + 1);
									list.Q(key, value);
								}
								index++;
							}
							while (index != last);
						}
					}
					// The action name is passed through zE.Y before dispatch.
					result = ExecuteAction(zE.Y(action), list);
				}
				finally
				{
					// zE.J takes the list by reference through an object local, and the result is
					// cast back to Qyi.
					object holder = list;
					zE.J(ref holder);
					list = (Qyi) holder;
				}
			}
			catch (zi)
			{
				// zi errors, including the unsupported-action error, reach the caller unchanged.
				// Any other exception is passed to Qys.H with "Operation failed".
				throw;
			}
			catch (Exception ex)
			{
				Qys.H(ex, "Operation failed");
			}
			// Unless ExecuteAction completed, result still holds its default value here.
			return result;
		}

		/// <summary>
		/// Returns the shared Info singleton rather than a new descriptor on each call.
		/// </summary>
		public override zp.GL Ly() => GlobalConfigHandler.Info.Instance;

		/// <summary>
		/// Joins enabled targets in the fixed order file, console, systemlog, debugger, adding a
		/// comma only when zE.l(result) is false. For example, file and debugger enabled gives
		/// "file,debugger". With no dumper or no enabled target, the result stays empty.
		/// </summary>
		private string GetLogDestination()
		{
			string result = "";
			if (SBDumper.__Global.Dumper == null)
				return result;
			if (SBDumper.__Global.Dumper.DumpToFile)
				result = "file";
			if (SBDumper.__Global.Dumper.DumpToConsole)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "console";
			}
			if (SBDumper.__Global.Dumper.DumpToSystemLog)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "systemlog";
			}
			if (SBDumper.__Global.Dumper.DumpToDebugger)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "debugger";
			}
			return result;
		}

		/// <summary>
		/// Uses the same joining scheme over ten flags in the fixed order time, level, package,
		/// module, class, method, threadid, objectid, contenttype, content. For example, only level
		/// and content set gives "level,content".
		/// </summary>
		private string GetLogDetails()
		{
			string result = "";
			if (SBDumper.__Global.Dumper == null)
				return result;
			if (SBDumper.__Global.Dumper.IncludeTime)
				result = "time";
			if (SBDumper.__Global.Dumper.IncludeLevel)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "level";
			}
			if (SBDumper.__Global.Dumper.IncludePackage)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "package";
			}
			if (SBDumper.__Global.Dumper.IncludeModule)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "module";
			}
			if (SBDumper.__Global.Dumper.IncludeClass)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "class";
			}
			if (SBDumper.__Global.Dumper.IncludeMethod)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "method";
			}
			if (SBDumper.__Global.Dumper.IncludeThreadID)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "threadid";
			}
			if (SBDumper.__Global.Dumper.IncludeObjectID)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "objectid";
			}
			if (SBDumper.__Global.Dumper.IncludeContentType)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "contenttype";
			}
			if (SBDumper.__Global.Dumper.IncludeContent)
			{
				if (!zE.l(result))
					result = result + ",";
				result += "content";
			}
			return result;
		}

		/// <summary>
		/// Joins the dumper's filters with commas, starting from the first; filters a, b and c give
		/// "a,b,c". With no dumper or an empty filter list, the result is an empty string.
		/// </summary>
		private string GetLogFilters()
		{
			string result;
			if (SBDumper.__Global.Dumper == null || SBDumper.__Global.Dumper.Filters.Count == 0)
			{
				result = "";
				return result;
			}
			result = SBDumper.__Global.Dumper.Filters[0];
			int last = SBDumper.__Global.Dumper.Filters.Count - 1;
			// The loop starts at index 1 because the first filter is already in result. With
			// exactly one filter, last is 0 and the loop is skipped.
			int index = 1;
			if (index <= last)
			{
				last++;
				do
				{
					result = result + "," + SBDumper.__Global.Dumper.Filters[index];
					index++;
				}
				while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Maps the dumper level to its lowercase name. A missing dumper and any level not listed,
		/// ddlNone among them, read as "none", which SetLogLevel maps back to ddlNone.
		/// </summary>
		private string GetLogLevel()
		{
			string result;
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}
			switch (SBDumper.__Global.Dumper.Level)
			{
				case SBDumper.TSBDumperDetailLevel.ddlFatal:
					result = "fatal";
					break;
				case SBDumper.TSBDumperDetailLevel.ddlError:
					result = "error";
					break;
				case SBDumper.TSBDumperDetailLevel.ddlWarning:
					result = "warning";
					break;
				case SBDumper.TSBDumperDetailLevel.ddlInfo:
					result = "info";
					break;
				case SBDumper.TSBDumperDetailLevel.ddlDebug:
					result = "debug";
					break;
				case SBDumper.TSBDumperDetailLevel.ddlTrace:
					result = "trace";
					break;
				default:
					result = "none";
					break;
			}
			return result;
		}

		/// <summary>
		/// drmNoRotation and any unlisted mode fall to "none", which SetLogRotationMode turns back
		/// into drmNoRotation.
		/// </summary>
		private string GetLogRotationMode()
		{
			string result;
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}
			switch (SBDumper.__Global.Dumper.RotationMode)
			{
				case SBDumper.TSBDumperRotationMode.drmDeleteOlder:
					result = "deleteolder";
					break;
				case SBDumper.TSBDumperRotationMode.drmKeepOlder:
					result = "keepolder";
					break;
				default:
					result = "none";
					break;
			}
			return result;
		}

		/// <summary>
		/// dfmManual falls to the default "none", which SetLogFlushMode turns back into dfmManual.
		/// </summary>
		private string GetLogFlushMode()
		{
			string result;
			if (SBDumper.__Global.Dumper == null)
			{
				result = "none";
				return result;
			}
			switch (SBDumper.__Global.Dumper.FlushMode)
			{
				case SBDumper.TSBDumperFlushMode.dfmImmediateFlush:
					result = "immediate";
					break;
				case SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount:
					result = "maxcount";
					break;
				default:
					result = "none";
					break;
			}
			return result;
		}

		/// <summary>
		/// 1 maps to "local", but SetCookieCaching stores only 0 or 2, so 1 appears only if the
		/// field is set directly. Any other mode returns zE.f().
		/// </summary>
		private string GetCookieCaching()
		{
			switch (cookieCachingMode)
			{
				case 0:
					return "off";
				case 1:
					return "local";
				case 2:
					return "global";
				default:
					return zE.f();
			}
		}

		/// <summary>
		/// Serialises the global cookie store with SaveToStream into a MemoryStream, reads the
		/// bytes with StreamReadAll, and converts them with StringOfBytes. The stream is handed to
		/// zE.J in the finally block. With no global store the result is zE.f().
		/// </summary>
		private string GetGlobalCookies()
		{
			string result = zE.f();
			if (SBCookieMgr.__Global.GlobalCookies == null)
				return result;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			byte[] bytes;
			try
			{
				SBCookieMgr.__Global.GlobalCookies.SaveToStream(stream);
				bytes = SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				object holder = stream;
				zE.J(ref holder);
				stream = (System.IO.MemoryStream) holder;
			}
			return SBUtils.__Global.StringOfBytes(bytes);
		}

		/// <summary>
		/// Reads the policy from the built-in crypto provider's options, cast to
		/// TElBuiltInCryptoProviderOptions. A policy other than auto, enable or disable reads as an
		/// empty string.
		/// </summary>
		private string GetHardwareCryptoUsePolicy()
		{
			switch (((object) SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy)
			{
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto:
					return "auto";
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable:
					return "enable";
				case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable:
					return "disable";
				default:
					return "";
			}
		}

		/// <summary>
		/// Replaces the target set rather than extending it. ';' is turned into ',' so that both
		/// separators work, all four targets are switched off, and an empty value or "none" leaves
		/// them all off.
		/// </summary>
		private void SetLogDestination(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			try
			{
				string text = zE.Gr(zE.Y(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				SBDumper.__Global.Dumper.DumpToFile = false;
				SBDumper.__Global.Dumper.DumpToConsole = false;
				SBDumper.__Global.Dumper.DumpToSystemLog = false;
				SBDumper.__Global.Dumper.DumpToDebugger = false;
				if (zE.l(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
					return;
				string[] parts = SBStrUtils.__Global.StringSplit(text, ',', true);
				int last = (parts == null ? 0 : parts.Length) - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						text = zE.Y(parts[index]);
						// An unknown token raises zi, which the catch below passes to Qys.Pm.
						// Targets set by earlier tokens stay on, so "file,bogus" leaves only file
						// logging enabled.
						if (SBStrUtils.__Global.StringEquals(text, "file", true))
							SBDumper.__Global.Dumper.DumpToFile = true;
						else if (SBStrUtils.__Global.StringEquals(text, "console", true))
							SBDumper.__Global.Dumper.DumpToConsole = true;
						else if (SBStrUtils.__Global.StringEquals(text, "systemlog", true))
							SBDumper.__Global.Dumper.DumpToSystemLog = true;
						else if (SBStrUtils.__Global.StringEquals(text, "debugger", true))
							SBDumper.__Global.Dumper.DumpToDebugger = true;
						else
							throw new zi(1048580, "Invalid value");
						index++;
					}
					while (index != last);
				}
			}
			catch (Exception ex)
			{
				// Every failure in this method, invalid tokens included, goes to Qys.Pm instead of
				// leaving the method directly.
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Clears all ten detail flags first. "none" or an empty value leaves them cleared, and
		/// "all" sets every one. These two words are compared with the two-argument StringEquals,
		/// while individual tokens use the three-argument form.
		/// </summary>
		private void SetLogDetails(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			try
			{
				string text = zE.Gr(zE.Y(SBStrUtils.__Global.StringReplace(value, ";", ",")));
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
				if (zE.l(text) || SBStrUtils.__Global.StringEquals(text, "none"))
					return;
				else if (SBStrUtils.__Global.StringEquals(text, "all"))
				{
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
				else
				{
					string[] parts = SBStrUtils.__Global.StringSplit(text, ',', true);
					int last = (parts == null ? 0 : parts.Length) - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							// Unknown tokens raise zi, which is caught below and passed to Qys.Pm.
							// Flags set by earlier tokens are kept, so "time,foo" leaves only time
							// on.
							text = zE.Y(parts[index]);
							if (SBStrUtils.__Global.StringEquals(text, "time", true))
								SBDumper.__Global.Dumper.IncludeTime = true;
							else if (SBStrUtils.__Global.StringEquals(text, "level", true))
								SBDumper.__Global.Dumper.IncludeLevel = true;
							else if (SBStrUtils.__Global.StringEquals(text, "package", true))
								SBDumper.__Global.Dumper.IncludePackage = true;
							else if (SBStrUtils.__Global.StringEquals(text, "module", true))
								SBDumper.__Global.Dumper.IncludeModule = true;
							else if (SBStrUtils.__Global.StringEquals(text, "class", true))
								SBDumper.__Global.Dumper.IncludeClass = true;
							else if (SBStrUtils.__Global.StringEquals(text, "method", true))
								SBDumper.__Global.Dumper.IncludeMethod = true;
							else if (SBStrUtils.__Global.StringEquals(text, "threadid", true))
								SBDumper.__Global.Dumper.IncludeThreadID = true;
							else if (SBStrUtils.__Global.StringEquals(text, "objectid", true))
								SBDumper.__Global.Dumper.IncludeObjectID = true;
							else if (SBStrUtils.__Global.StringEquals(text, "contenttype", true))
								SBDumper.__Global.Dumper.IncludeContentType = true;
							else if (SBStrUtils.__Global.StringEquals(text, "content", true))
								SBDumper.__Global.Dumper.IncludeContent = true;
							else
								throw new zi(1048580, "Invalid value");
							index++;
						}
						while (index != last);
						return;
					}
				}
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Clears the filter list, then adds each comma- or semicolon-separated token after zE.Y
		/// without checking its content. An empty value leaves the list empty.
		/// </summary>
		private void SetLogFilters(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			try
			{
				string text = zE.Gr(zE.Y(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				SBDumper.__Global.Dumper.Filters.Clear();
				if (zE.l(text))
					return;
				string[] parts = SBStrUtils.__Global.StringSplit(text, ',', true);
				int last = (parts == null ? 0 : parts.Length) - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						text = zE.Y(parts[index]);
						SBDumper.__Global.Dumper.Filters.Add(text);
						index++;
					}
					while (index != last);
				}
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Unlike the list setters, this method has no catch, so an invalid name raises zi to the
		/// caller of z and the current level is left unchanged. Empty or "none" selects ddlNone.
		/// Without a dumper the call does nothing.
		/// </summary>
		private void SetLogLevel(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			string text = zE.Gr(zE.Y(value));
			if (zE.l(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlNone;
			else if (SBStrUtils.__Global.StringEquals(text, "fatal", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlFatal;
			else if (SBStrUtils.__Global.StringEquals(text, "error", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlError;
			else if (SBStrUtils.__Global.StringEquals(text, "warning", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlWarning;
			else if (SBStrUtils.__Global.StringEquals(text, "info", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlInfo;
			else if (SBStrUtils.__Global.StringEquals(text, "debug", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlDebug;
			else if (SBStrUtils.__Global.StringEquals(text, "trace", true))
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlTrace;
			else
				throw new zi(1048580, "Invalid value");
		}

		/// <summary>
		/// Empty or "none" selects drmNoRotation. Unknown names raise zi without changing the mode,
		/// and the call does nothing when no dumper exists.
		/// </summary>
		private void SetLogRotationMode(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			string text = zE.Gr(zE.Y(value));
			if (zE.l(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmNoRotation;
			else if (SBStrUtils.__Global.StringEquals(text, "deleteolder", true))
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmDeleteOlder;
			else if (SBStrUtils.__Global.StringEquals(text, "keepolder", true))
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmKeepOlder;
			else
				throw new zi(1048580, "Invalid value");
		}

		/// <summary>
		/// Empty or "none" selects dfmManual. Unknown names raise zi without changing the mode.
		/// </summary>
		private void SetLogFlushMode(string value)
		{
			if (SBDumper.__Global.Dumper == null)
				return;
			string text = zE.Gr(zE.Y(value));
			if (zE.l(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmManual;
			else if (SBStrUtils.__Global.StringEquals(text, "immediate", true))
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmImmediateFlush;
			else if (SBStrUtils.__Global.StringEquals(text, "maxcount", true))
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount;
			else
				throw new zi(1048580, "Invalid value");
		}

		/// <summary>
		/// Inverse of GetGlobalCookies: the string is turned into bytes with BytesOfString, written
		/// to a MemoryStream and loaded into the global store. Nothing happens when no global store
		/// exists.
		/// </summary>
		private void SetGlobalCookies(string value)
		{
			if (SBCookieMgr.__Global.GlobalCookies == null)
				return;
			byte[] bytes = SBUtils.__Global.BytesOfString(value);
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(stream, bytes);
				// Rewinds after writing, so LoadFromStream reads from the first byte instead of
				// from the end of the stream.
				SBStreams.__Global.SetStreamPosition(stream, 0L);
				try
				{
					SBCookieMgr.__Global.GlobalCookies.LoadFromStream(stream);
				}
				catch (Exception ex)
				{
					// Load failures go to Qys.Pm, and the outer finally still hands the stream to
					// zE.J.
					Qys.Pm(ex);
				}
			}
			finally
			{
				object holder = stream;
				zE.J(ref holder);
				stream = (System.IO.MemoryStream) holder;
			}
		}

		/// <summary>
		/// Accepts auto, enable or disable. Any other value is ignored without error and leaves the
		/// current policy unchanged.
		/// </summary>
		private void SetHardwareCryptoUsePolicy(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "auto", true))
				((object) SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto;
			else if (SBStrUtils.__Global.StringEquals(value, "enable", true))
				((object) SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable;
			else if (SBStrUtils.__Global.StringEquals(value, "disable", true))
				((object) SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable;
		}
	}
}
