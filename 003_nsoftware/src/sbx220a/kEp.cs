/*
 * Exposes process-wide library settings as named string settings: certificate validation, random
 * source, ASN.1 limits, HTTP client defaults, cookies, logging through the global dumper, OCSP
 * hash and DNS resolver. vI reads a setting by name and z writes one, and each converts text
 * through the helper that oc returns; any name not matched falls through to the base class. Most
 * settings live in static globals, so a write through one instance changes them for every user.
 * Only the cookie caching mode and the list delimiter are kept per instance. vD parses a
 * "name=value;..." parameter string into a kEk list and hands it, with the operation, to the vS
 * hook.
 */
using System;
using System.IO;
using SBUtils;
using SBConstants;
using sbx220a;
using SBArrayList;
using SBStrUtils;
using SBX509;
using SBSocket;
using SBPEM;
using SBSSLCommon;
using SBSSLServer;
using SBSSLClient;
using SBPKCS7;
namespace sbx220a
{
	public class kEp : xR
	{
		/// <summary>
		/// Cookie caching mode: 0 reads as "off", 1 as "local", 2 as "global" (see
		/// GetCookieCaching); ov uses it to choose a client's cookie manager.
		/// </summary>
		protected int ekn;

		/// <summary>
		/// List delimiter; starts as ";" and is read and written only through the "ListDelimiter"
		/// setting.
		/// </summary>
		protected string eko;

		/// <summary>
		/// Accepts "off" or "global" in any letter case and stores 0 or 2; any other text,
		/// including "local", throws.
		/// </summary>
		protected virtual void oX(string value)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "off"))
			{
				this.ekn = 0;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "global"))
			{
				this.ekn = 2;
			}
			else
			{
				throw new zk(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Reads one setting by name. Each branch reads the current global or instance value and
		/// turns it into text with oc().oa, so the result reflects the live state and not a value
		/// cached here.
		/// </summary>
		protected override string vI(string name)
		{
			if (xx.B(name, "UseSharedSystemStorages"))
			{
				return this.oc().oa(SBCertValidator.__Global.G_UseSharedSystemStorages);
			}
			else if (xx.B(name, "IgnoreExpiredMSCTLSigningCert"))
			{
				return this.oc().oa(SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
			}
			else if (xx.B(name, "CheckKeyIntegrityBeforeUse"))
			{
				return this.oc().oa(SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
			}
			else if (xx.B(name, "UseSystemRandom"))
			{
				return this.oc().oa(SBRandom.__Global.G_UseSystemRandom);
			}
			else if (xx.B(name, "UseInternalRandom"))
			{
				return this.oc().oa(SBRandom.__Global.G_UseInternalRandom);
			}
			else if (xx.B(name, "DefDeriveKeyIterations"))
			{
				// Integer globals are widened to long before formatting, the same as the other
				// numeric settings below.
				return this.oc().oa((long)SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations);
			}
			else if (xx.B(name, "EnableClientSideSSLFFDHE"))
			{
				return this.oc().oa(SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
			}
			else if (xx.B(name, "MaxASN1BufferLength"))
			{
				return this.oc().oa((long)SBASN1Tree.__Global.G_MaxASN1BufferLength);
			}
			else if (xx.B(name, "MaxASN1TreeDepth"))
			{
				return this.oc().oa((long)SBASN1Tree.__Global.G_MaxASN1TreeDepth);
			}
			else if (xx.B(name, "ASN1UseGlobalTagCache"))
			{
				return this.oc().oa(SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
			}
			else if (xx.B(name, "ListDelimiter"))
			{
				return this.oc().oa(this.eko);
			}
			else if (xx.B(name, "ServerSSLDHKeyLength"))
			{
				return this.oc().oa((long)SBSSLServer.__Global.G_SSLDHKeyLength);
			}
			else if (xx.B(name, "HardwareCryptoUsePolicy"))
			{
				return this.oc().oa(this.GetHardwareCryptoUsePolicy());
			}
			else if (xx.B(name, "HttpUserAgent"))
			{
				return this.oc().oa(SBHTTPSClient.__Global.HTTPGetUserAgent());
			}
			else if (xx.B(name, "HttpVersion"))
			{
				// Any HTTP version other than 1.0 is reported as "1.1".
				if (SBHTTPSClient.__Global.HTTPGetVersion() == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
				{
					return this.oc().oa("1.0");
				}
				else
				{
					return this.oc().oa("1.1");
				}
			}
			else if (xx.B(name, "CookieCaching"))
			{
				return this.oc().oa(this.GetCookieCaching());
			}
			else if (xx.B(name, "GlobalCookies"))
			{
				return this.oc().oa(this.GetGlobalCookies());
			}
			else if (xx.B(name, "LogFile"))
			{
				// With no dumper, the file name reads as empty, like the other log settings.
				return this.oc().oa(SBDumper.__Global.Dumper != null ? SBDumper.__Global.Dumper.DumpFile : "");
			}
			else if (xx.B(name, "LogDestination"))
			{
				return this.oc().oa(this.GetLogDestination());
			}
			else if (xx.B(name, "LogDetails"))
			{
				return this.oc().oa(this.GetLogDetails());
			}
			else if (xx.B(name, "LogLevel"))
			{
				return this.oc().oa(this.GetLogLevel());
			}
			else if (xx.B(name, "LogRotationMode"))
			{
				return this.oc().oa(this.GetLogRotationMode());
			}
			else if (xx.B(name, "LogFlushMode"))
			{
				return this.oc().oa(this.GetLogFlushMode());
			}
			else if (xx.B(name, "LogMaxEventCount"))
			{
				// With no dumper installed, the count reads as 0.
				if (SBDumper.__Global.Dumper != null)
				{
					return this.oc().oa((long)SBDumper.__Global.Dumper.MaxEventCount);
				}
				else
				{
					return this.oc().oa(0L);
				}
			}
			else if (xx.B(name, "LogFilters"))
			{
				return this.oc().oa(this.GetLogFilters());
			}
			else if (xx.B(name, "OCSPHashAlgorithm"))
			{
				return this.oc().oa(kNJ.ka(SBOCSPClient.__Global.GetOCSPHashAlgorithm()));
			}
			else if (xx.B(name, "UseOwnDNSResolver"))
			{
				return this.oc().oa(SBSocket.__Global.G_UseOwnDNSResolver);
			}
			else if (xx.B(name, "ProductVersion"))
			{
				return this.oc().oa("22.0.8605.0");
			}
			else
			{
				// Names not handled here are passed to the base class, so a subclass or the base
				// can add settings without changing this chain.
				return base.vI(name);
			}
		}

		/// <summary>
		/// Writes one setting by name. The text is converted with the oc() helper (h for flags, R
		/// for numbers, B for strings) and stored straight into the global or instance field. It
		/// therefore takes effect for every later operation in the process.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (xx.B(name, "UseSharedSystemStorages"))
			{
				SBCertValidator.__Global.G_UseSharedSystemStorages = this.oc().h(value);
			}
			else if (xx.B(name, "IgnoreExpiredMSCTLSigningCert"))
			{
				SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert = this.oc().h(value);
			}
			else if (xx.B(name, "CheckKeyIntegrityBeforeUse"))
			{
				SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse = this.oc().h(value);
			}
			else if (xx.B(name, "UseSystemRandom"))
			{
				SBRandom.__Global.G_UseSystemRandom = this.oc().h(value);
			}
			else if (xx.B(name, "UseInternalRandom"))
			{
				SBRandom.__Global.G_UseInternalRandom = this.oc().h(value);
			}
			else if (xx.B(name, "DefDeriveKeyIterations"))
			{
				SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations = this.oc().R(value);
			}
			else if (xx.B(name, "EnableClientSideSSLFFDHE"))
			{
				SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE = this.oc().h(value);
			}
			else if (xx.B(name, "MaxASN1BufferLength"))
			{
				SBASN1Tree.__Global.G_MaxASN1BufferLength = this.oc().R(value);
			}
			else if (xx.B(name, "MaxASN1TreeDepth"))
			{
				SBASN1Tree.__Global.G_MaxASN1TreeDepth = this.oc().R(value);
			}
			else if (xx.B(name, "ASN1UseGlobalTagCache"))
			{
				SBASN1Tree.__Global.G_ASN1UseGlobalTagCache = this.oc().h(value);
			}
			else if (xx.B(name, "ListDelimiter"))
			{
				// Only the stored delimiter changes here; vD below still splits parameters on a
				// literal ';'.
				this.eko = this.oc().B(value);
			}
			else if (xx.B(name, "ServerSSLDHKeyLength"))
			{
				SBSSLServer.__Global.G_SSLDHKeyLength = this.oc().R(value);
			}
			else if (xx.B(name, "HardwareCryptoUsePolicy"))
			{
				this.SetHardwareCryptoUsePolicy(this.oc().B(value));
			}
			else if (xx.B(name, "HttpUserAgent"))
			{
				SBHTTPSClient.__Global.HTTPSetUserAgent(this.oc().B(value));
			}
			else if (xx.B(name, "HttpVersion"))
			{
				// Only the exact strings "1.0" and "1.1" are accepted; anything else throws and
				// leaves the current version as it was.
				string version = this.oc().B(value);
				if (xx.B(version, "1.0"))
				{
					SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP10);
				}
				else if (xx.B(version, "1.1"))
				{
					SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP11);
				}
				else
				{
					throw new zk(1048580, "Invalid value");
				}
			}
			else if (xx.B(name, "CookieCaching"))
			{
				// Sets only this instance's caching mode; ov applies it to a client later.
				this.oX(this.oc().B(value));
			}
			else if (xx.B(name, "GlobalCookies"))
			{
				this.SetGlobalCookies(this.oc().B(value));
			}
			else if (xx.B(name, "LogFile"))
			{
				// When no dumper exists, LogFile and LogMaxEventCount writes are silently dropped
				// rather than rejected.
				if (SBDumper.__Global.Dumper != null)
				{
					SBDumper.__Global.Dumper.DumpFile = this.oc().B(value);
				}
			}
			else if (xx.B(name, "LogDestination"))
			{
				this.SetLogDestination(this.oc().B(value));
			}
			else if (xx.B(name, "LogDetails"))
			{
				this.SetLogDetails(this.oc().B(value));
			}
			else if (xx.B(name, "LogLevel"))
			{
				this.SetLogLevel(this.oc().B(value));
			}
			else if (xx.B(name, "LogRotationMode"))
			{
				this.SetLogRotationMode(this.oc().B(value));
			}
			else if (xx.B(name, "LogFlushMode"))
			{
				this.SetLogFlushMode(this.oc().B(value));
			}
			else if (xx.B(name, "LogMaxEventCount"))
			{
				if (SBDumper.__Global.Dumper != null)
				{
					SBDumper.__Global.Dumper.MaxEventCount = this.oc().R(value);
				}
			}
			else if (xx.B(name, "LogFilters"))
			{
				this.SetLogFilters(this.oc().B(value));
			}
			else if (xx.B(name, "OCSPHashAlgorithm"))
			{
				SBOCSPClient.__Global.SetOCSPHashAlgorithm(kNJ.kG(this.oc().B(value)));
			}
			else if (xx.B(name, "UseOwnDNSResolver"))
			{
				SBSocket.__Global.G_UseOwnDNSResolver = this.oc().h(value);
			}
			else
			{
				// Unknown names go to the base class, which decides whether they are valid.
				base.z(name, value);
			}
		}

		/// <summary>
		/// Mode 2 attaches the process-wide cookie store to the client; every other mode detaches
		/// any manager. A null client is ignored.
		/// </summary>
		protected virtual void ov(SBHTTPSClient.TElHTTPSClient client)
		{
			if (client == null)
			{
				return;
			}
			if (this.ekn == 2)
			{
				client.CookieManager = SBCookieMgr.__Global.GlobalCookies;
			}
			else
			{
				client.CookieManager = null;
			}
		}

		/// <summary>
		/// Hook for running a named operation with parsed parameters; here it always returns null,
		/// so vD returns null unless a subclass overrides it.
		/// </summary>
		protected virtual string vS(string operation, kEk parameters)
		{
			return null;
		}

		/// <summary>
		/// New instances start with cookie caching off (0) and ";" as the list delimiter.
		/// </summary>
		public kEp(object owner, object context)
			: base(owner, context)
		{
			this.ekn = 0;
			this.eko = ";";
		}

		/// <summary>
		/// Splits parameters on ';' into name=value pairs, runs vS on the operation and disposes
		/// the pair list afterwards. For example "a=1;b" yields the pair ("a", "1") and a pair
		/// whose value is the whole item "b". Errors of type zk pass through unchanged; any other
		/// exception goes to zH.vn with "Operation failed". If that call returns, the method
		/// returns null.
		/// </summary>
		public override string vD(string operation, string parameters)
		{
			string result = null;
			try
			{
				kEk pairs = new kEk();
				try
				{
					// An empty parameter string skips parsing, so vS still runs, with an empty
					// list.
					if (!xx.K(parameters))
					{
						string[] items = xx.B(parameters, ';', true);
						int count = items != null ? items.Length : 0;
						for (int index = 0; index < count; index++)
						{
							string item = items[index];
							// An item with no '=' gets the name from xx.L() and keeps the whole
							// item as its value.
							int separator = xx.O(item, "=");
							if (separator < xx.h())
							{
								pairs.i(xx.L(), item);
							}
							else
							{
								// The name is the text before '=' passed through xx.B, and the
								// value is everything after '='. Further '=' signs stay inside the
								// value, so "k=a=b" gives name "k" and value "a=b".
								string pairName = xx.B(xx.u(item, xx.h(), separator - xx.h()));
								string pairValue = xx.E(item, separator + 1);
								pairs.i(pairName, pairValue);
							}
						}
					}
					result = this.vS(xx.B(operation), pairs);
				}
				finally
				{
					// Disposing in finally frees the pair list even when vS throws.
					object disposable = pairs;
					xx.C(ref disposable);
				}
			}
			catch (zk)
			{
				// Library errors are rethrown as they are, so callers see their original code and
				// are not rewrapped below.
				throw;
			}
			catch (System.Exception error)
			{
				zH.vn(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Every instance shares the one Fi converter, which does the string conversions in vI and
		/// z.
		/// </summary>
		public override xR.rz oc()
		{
			return kEp.Fi.Instance;
		}

		/// <summary>
		/// Lists the active destinations in a fixed order (file, console, systemlog, debugger),
		/// comma-separated. With file and debugger on the result is "file,debugger"; with no dumper
		/// or no destination it is an empty string.
		/// </summary>
		private string GetLogDestination()
		{
			string result = "";
			if (SBDumper.__Global.Dumper == null)
			{
				return result;
			}
			// Each later flag adds a comma only when something is already in the result, so the
			// list never starts with a comma.
			if (SBDumper.__Global.Dumper.DumpToFile)
			{
				result = "file";
			}
			if (SBDumper.__Global.Dumper.DumpToConsole)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "console";
			}
			if (SBDumper.__Global.Dumper.DumpToSystemLog)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "systemlog";
			}
			if (SBDumper.__Global.Dumper.DumpToDebugger)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "debugger";
			}
			return result;
		}

		/// <summary>
		/// Builds a comma-separated list in the same way as GetLogDestination, from the ten Include
		/// flags in a fixed order. With only time and threadid set the result is "time,threadid".
		/// </summary>
		private string GetLogDetails()
		{
			string result = "";
			if (SBDumper.__Global.Dumper == null)
			{
				return result;
			}
			if (SBDumper.__Global.Dumper.IncludeTime)
			{
				result = "time";
			}
			if (SBDumper.__Global.Dumper.IncludeLevel)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "level";
			}
			if (SBDumper.__Global.Dumper.IncludePackage)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "package";
			}
			if (SBDumper.__Global.Dumper.IncludeModule)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "module";
			}
			if (SBDumper.__Global.Dumper.IncludeClass)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "class";
			}
			if (SBDumper.__Global.Dumper.IncludeMethod)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "method";
			}
			if (SBDumper.__Global.Dumper.IncludeThreadID)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "threadid";
			}
			if (SBDumper.__Global.Dumper.IncludeObjectID)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "objectid";
			}
			if (SBDumper.__Global.Dumper.IncludeContentType)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "contenttype";
			}
			if (SBDumper.__Global.Dumper.IncludeContent)
			{
				if (!xx.K(result))
				{
					result += ",";
				}
				result += "content";
			}
			return result;
		}

		/// <summary>
		/// Joins the dumper's filters with commas, starting from the first entry so that no leading
		/// comma appears. Filters "a" and "b" give "a,b"; with no dumper or no filters the result
		/// is empty.
		/// </summary>
		private string GetLogFilters()
		{
			if (SBDumper.__Global.Dumper == null || SBDumper.__Global.Dumper.Filters.Count == 0)
			{
				return "";
			}
			string result = SBDumper.__Global.Dumper.Filters[0];
			int count = SBDumper.__Global.Dumper.Filters.Count;
			for (int index = 1; index < count; index++)
			{
				result = result + "," + SBDumper.__Global.Dumper.Filters[index];
			}
			return result;
		}

		/// <summary>
		/// Maps the dumper level to its keyword; no dumper, or any level not listed, reads as
		/// "none".
		/// </summary>
		private string GetLogLevel()
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return "none";
			}
			switch (SBDumper.__Global.Dumper.Level)
			{
				case SBDumper.TSBDumperDetailLevel.ddlFatal:
					return "fatal";

				case SBDumper.TSBDumperDetailLevel.ddlError:
					return "error";

				case SBDumper.TSBDumperDetailLevel.ddlWarning:
					return "warning";

				case SBDumper.TSBDumperDetailLevel.ddlInfo:
					return "info";

				case SBDumper.TSBDumperDetailLevel.ddlDebug:
					return "debug";

				case SBDumper.TSBDumperDetailLevel.ddlTrace:
					return "trace";

				default:
					return "none";
			}
		}

		/// <summary>
		/// No dumper, or any mode other than the two listed, reads as "none".
		/// </summary>
		private string GetLogRotationMode()
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return "none";
			}
			switch (SBDumper.__Global.Dumper.RotationMode)
			{
				case SBDumper.TSBDumperRotationMode.drmDeleteOlder:
					return "deleteolder";

				case SBDumper.TSBDumperRotationMode.drmKeepOlder:
					return "keepolder";

				default:
					return "none";
			}
		}

		/// <summary>
		/// No dumper, or any mode other than the two listed, reads as "none"; SetLogFlushMode maps
		/// "none" back to manual flushing.
		/// </summary>
		private string GetLogFlushMode()
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return "none";
			}
			switch (SBDumper.__Global.Dumper.FlushMode)
			{
				case SBDumper.TSBDumperFlushMode.dfmImmediateFlush:
					return "immediate";

				case SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount:
					return "maxcount";

				default:
					return "none";
			}
		}

		/// <summary>
		/// Value 1 has a keyword here, but oX never stores it, so it can only appear if a subclass
		/// sets ekn directly.
		/// </summary>
		private string GetCookieCaching()
		{
			switch (this.ekn)
			{
				case 0:
					return "off";

				case 1:
					return "local";

				case 2:
					return "global";

				default:
					return xx.L();
			}
		}

		/// <summary>
		/// Saves the global cookie store to a memory stream and returns those bytes as a string, so
		/// that SetGlobalCookies can load the same text back. With no global store the result is
		/// xx.L().
		/// </summary>
		private string GetGlobalCookies()
		{
			string result = xx.L();
			if (SBCookieMgr.__Global.GlobalCookies == null)
			{
				return result;
			}
			// The stream is disposed in finally even if saving or reading fails.
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			byte[] data;
			try
			{
				SBCookieMgr.__Global.GlobalCookies.SaveToStream(stream);
				data = SBStreams.__Global.StreamReadAll(stream);
			}
			finally
			{
				object disposable = stream;
				xx.C(ref disposable);
			}
			return SBUtils.__Global.StringOfBytes(data);
		}

		/// <summary>
		/// Reads the policy from the built-in crypto provider's options; a policy other than the
		/// three listed reads as an empty string.
		/// </summary>
		private string GetHardwareCryptoUsePolicy()
		{
			switch ((SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy)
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
		/// Replaces the whole destination set and does not add to it. Both ';' and ',' separate
		/// entries, so "file;console" turns on file and console output only.
		/// </summary>
		private void SetLogDestination(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			try
			{
				string normalized = xx.gU(xx.B(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				// All flags are cleared first, so any destination not named in value ends up off.
				SBDumper.__Global.Dumper.DumpToFile = false;
				SBDumper.__Global.Dumper.DumpToConsole = false;
				SBDumper.__Global.Dumper.DumpToSystemLog = false;
				SBDumper.__Global.Dumper.DumpToDebugger = false;
				// Empty text or "none" leaves every destination off.
				if (xx.K(normalized) || SBStrUtils.__Global.StringEquals(normalized, "none", true))
				{
					return;
				}
				string[] items = SBStrUtils.__Global.StringSplit(normalized, ',', true);
				int count = items != null ? items.Length : 0;
				for (int index = 0; index < count; index++)
				{
					string item = xx.B(items[index]);
					if (SBStrUtils.__Global.StringEquals(item, "file", true))
					{
						SBDumper.__Global.Dumper.DumpToFile = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "console", true))
					{
						SBDumper.__Global.Dumper.DumpToConsole = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "systemlog", true))
					{
						SBDumper.__Global.Dumper.DumpToSystemLog = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "debugger", true))
					{
						SBDumper.__Global.Dumper.DumpToDebugger = true;
					}
					else
					{
						// An unknown entry stops the loop. Flags set by earlier entries stay on,
						// and the error is passed to zH.rv.
						throw new zk(1048580, "Invalid value");
					}
				}
			}
			catch (System.Exception error)
			{
				zH.rv(error);
			}
		}

		/// <summary>
		/// Replaces the set of Include flags in the same way as SetLogDestination. "all" turns
		/// every flag on and "none" or empty text turns them all off; otherwise only the named
		/// parts are enabled.
		/// </summary>
		private void SetLogDetails(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			try
			{
				string normalized = xx.gU(xx.B(SBStrUtils.__Global.StringReplace(value, ";", ",")));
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
				// These two checks call StringEquals without the third argument that the per-item
				// checks below pass.
				if (xx.K(normalized) || SBStrUtils.__Global.StringEquals(normalized, "none"))
				{
					return;
				}
				if (SBStrUtils.__Global.StringEquals(normalized, "all"))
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
				string[] items = SBStrUtils.__Global.StringSplit(normalized, ',', true);
				int count = items != null ? items.Length : 0;
				for (int index = 0; index < count; index++)
				{
					string item = xx.B(items[index]);
					if (SBStrUtils.__Global.StringEquals(item, "time", true))
					{
						SBDumper.__Global.Dumper.IncludeTime = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "level", true))
					{
						SBDumper.__Global.Dumper.IncludeLevel = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "package", true))
					{
						SBDumper.__Global.Dumper.IncludePackage = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "module", true))
					{
						SBDumper.__Global.Dumper.IncludeModule = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "class", true))
					{
						SBDumper.__Global.Dumper.IncludeClass = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "method", true))
					{
						SBDumper.__Global.Dumper.IncludeMethod = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "threadid", true))
					{
						SBDumper.__Global.Dumper.IncludeThreadID = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "objectid", true))
					{
						SBDumper.__Global.Dumper.IncludeObjectID = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "contenttype", true))
					{
						SBDumper.__Global.Dumper.IncludeContentType = true;
					}
					else if (SBStrUtils.__Global.StringEquals(item, "content", true))
					{
						SBDumper.__Global.Dumper.IncludeContent = true;
					}
					else
					{
						throw new zk(1048580, "Invalid value");
					}
				}
			}
			catch (System.Exception error)
			{
				zH.rv(error);
			}
		}

		/// <summary>
		/// Clears the filter list and then adds each entry separated by ',' or ';', passed through
		/// xx.B, in order. Empty text leaves the list empty, and errors go to zH.rv.
		/// </summary>
		private void SetLogFilters(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			try
			{
				string normalized = xx.gU(xx.B(SBStrUtils.__Global.StringReplace(value, ";", ",")));
				SBDumper.__Global.Dumper.Filters.Clear();
				if (xx.K(normalized))
				{
					return;
				}
				string[] items = SBStrUtils.__Global.StringSplit(normalized, ',', true);
				int count = items != null ? items.Length : 0;
				for (int index = 0; index < count; index++)
				{
					string item = xx.B(items[index]);
					SBDumper.__Global.Dumper.Filters.Add(item);
				}
			}
			catch (System.Exception error)
			{
				zH.rv(error);
			}
		}

		/// <summary>
		/// Sets the dumper level from a keyword; empty text or "none" turns logging off (ddlNone).
		/// With no dumper, the call does nothing.
		/// </summary>
		private void SetLogLevel(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			string level = xx.gU(xx.B(value));
			if (xx.K(level) || SBStrUtils.__Global.StringEquals(level, "none", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlNone;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "fatal", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlFatal;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "error", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlError;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "warning", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlWarning;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "info", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlInfo;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "debug", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlDebug;
			}
			else if (SBStrUtils.__Global.StringEquals(level, "trace", true))
			{
				SBDumper.__Global.Dumper.Level = SBDumper.TSBDumperDetailLevel.ddlTrace;
			}
			else
			{
				// Unlike the destination and details setters, this method has no catch, so the
				// error reaches the caller of z.
				throw new zk(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Empty text or "none" selects no rotation; an unknown mode throws to the caller. With no
		/// dumper the call does nothing.
		/// </summary>
		private void SetLogRotationMode(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			string mode = xx.gU(xx.B(value));
			if (xx.K(mode) || SBStrUtils.__Global.StringEquals(mode, "none", true))
			{
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmNoRotation;
			}
			else if (SBStrUtils.__Global.StringEquals(mode, "deleteolder", true))
			{
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmDeleteOlder;
			}
			else if (SBStrUtils.__Global.StringEquals(mode, "keepolder", true))
			{
				SBDumper.__Global.Dumper.RotationMode = SBDumper.TSBDumperRotationMode.drmKeepOlder;
			}
			else
			{
				throw new zk(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Empty text or "none" selects manual flushing; an unknown mode throws to the caller. With
		/// no dumper the call does nothing.
		/// </summary>
		private void SetLogFlushMode(string value)
		{
			if (SBDumper.__Global.Dumper == null)
			{
				return;
			}
			string mode = xx.gU(xx.B(value));
			if (xx.K(mode) || SBStrUtils.__Global.StringEquals(mode, "none", true))
			{
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmManual;
			}
			else if (SBStrUtils.__Global.StringEquals(mode, "immediate", true))
			{
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmImmediateFlush;
			}
			else if (SBStrUtils.__Global.StringEquals(mode, "maxcount", true))
			{
				SBDumper.__Global.Dumper.FlushMode = SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount;
			}
			else
			{
				throw new zk(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Reverses GetGlobalCookies: turns the string back into bytes and loads them into the
		/// global cookie store. With no global store the call does nothing.
		/// </summary>
		private void SetGlobalCookies(string value)
		{
			if (SBCookieMgr.__Global.GlobalCookies == null)
			{
				return;
			}
			byte[] data = SBUtils.__Global.BytesOfString(value);
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(stream, data);
				// Rewinds to the start after writing, so LoadFromStream reads the bytes just
				// written and does not begin at the end of the stream.
				SBStreams.__Global.SetStreamPosition(stream, 0L);
				try
				{
					SBCookieMgr.__Global.GlobalCookies.LoadFromStream(stream);
				}
				catch (System.Exception error)
				{
					// Load failures go to zH.rv, and the stream is still disposed by the outer
					// finally.
					zH.rv(error);
				}
			}
			finally
			{
				object disposable = stream;
				xx.C(ref disposable);
			}
		}

		/// <summary>
		/// Accepts "auto", "enable" or "disable"; any other text leaves the provider's current
		/// policy unchanged and raises no error.
		/// </summary>
		private void SetHardwareCryptoUsePolicy(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "auto", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "enable", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "disable", true))
			{
				(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable;
			}
		}

		/// <summary>
		/// Factory and converter for kEp: ol reports the type it builds, vX creates an instance,
		/// and the same object serves as the string converter that oc returns.
		/// </summary>
		public class Fi : xR.rz
		{
			internal static readonly kEp.Fi Instance;

			public Fi()
				: base()
			{
			}

			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type ol()
			{
				return typeof(kEp);
			}

			/// <summary>
			/// The static constructor creates Instance once, before Fi is first used.
			/// </summary>
			static Fi()
			{
				Instance = new kEp.Fi();
			}

			public override object vX(object owner, object context)
			{
				return new kEp(owner, context);
			}
		}
	}
}
