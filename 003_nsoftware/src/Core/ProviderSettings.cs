/*
 * Exposes process-wide settings of the library's modules as named string properties, plus a few
 * cache-reset actions. GetConfig and SetConfig match the setting name case-insensitively against a
 * fixed chain of names. They convert between text and bool, integer or string through the
 * converter that GetConverter returns, and read or write a global flag or a shared singleton such
 * as the dumper, cookie manager, RDN descriptor map or a cache. Only CookieCachingMode and
 * ListDelimiterValue live on the instance; ResetDefaults sets both, from the constructor and from
 * ClearState. Every other value is global state, so a change made through one instance is seen by
 * all of them. List-valued settings are read back as comma-joined keyword lists in a fixed order,
 * and are written by switching every flag off before the listed keywords are applied.
 */
using System;
using System.Security;
using System.IO;

namespace Core
{
/// <summary>
/// The component type registered through ProviderFactory, whose single Instance both creates these
/// objects and serves as their value converter.
/// </summary>
public class ProviderSettings: ComponentBase
{
	/*
	 * Public methods
	 */

	public ProviderSettings(object owner, object context): base(owner, context)
	{
		ProviderSettings settings = this;
		// A fresh instance starts with cookie caching off (mode 0) and ';' as its list delimiter;
		// none of the global settings are touched here.
		settings.ResetDefaults();
	}

	/// <summary>
	/// Splits parameters on ';' into name/value pairs before dispatching actionName to ResetCache.
	/// For example, "a=1;b" gives the pair ("a", "1") and the pair ("", "b"). Only the name is
	/// trimmed, and the value keeps any spaces after the '='. Exceptions of the library's own error
	/// type pass through unchanged, and any other exception is rethrown by
	/// StreamUtils.ThrowWithMessage under the message "Operation failed".
	/// </summary>
	public override string DoAction(string actionName, string parameters)
	{
		string result = default(string);
		try
		{
			StringNameValuePairCollection pairs = new StringNameValuePairCollection();
			try
			{
				if (!ValueUtilities.IsNullOrEmptyString(parameters))
				{
					string[] items = ValueUtilities.SplitByChar(parameters, ';', true);
					if (items != null)
					{
						for (int i = 0; i < items.Length; ++i)
						{
							string item = items[i];
							// Only the first '=' splits an item, so "k=a=b" yields name "k" and
							// value "a=b".
							int pos = ValueUtilities.IndexOfOrdinal(item, new string('=', 1));
							if (pos < ValueUtilities.Zero())
							{
								// An item with no '=' is kept as a pair with an empty name, not
								// dropped.
								pairs.AddPair(ValueUtilities.Empty(), item);
							}
							else
							{
								string name = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(item, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
								string value = ValueUtilities.SubstringFrom(item, pos + 1);
								pairs.AddPair(name, value);
							}
						}
					}
				}
				// The action name is trimmed before matching, so " ResetCRLCache " is accepted;
				// the returned string is whatever ResetCache produces.
				result = ResetCache(ValueUtilities.TrimOrEmpty(actionName), pairs);
			}
			finally
			{
				object pairsObject = pairs;
				// The pair collection is disposed in the finally block, so it is released even
				// when ResetCache throws for an unsupported action.
				ValueUtilities.DisposeAndNull(ref pairsObject);
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return result;
	}

	public override ComponentBase.ValueConverter GetConverter()
	{
		// The factory singleton doubles as the converter, so every Format* and Parse* call in
		// GetConfig and SetConfig goes through this one shared object.
		return ProviderSettings.ProviderFactory.Instance;
	}

	/*
	 * Internal methods
	 */

	protected internal override void ClearState()
	{
		ProviderSettings settings = this;
		// The base state is cleared first, then this class restores its two instance fields; the
		// global settings keep whatever values they had.
		base.ClearState();
		settings.ResetDefaults();
	}

	/// <summary>
	/// Returns the text form of one setting by trying each known name in turn. Most names must
	/// match exactly, ignoring case, but the two XMLRDNDescriptor names with an OID suffix are
	/// matched by prefix. The ReadContext carries this instance as Owner, because the static
	/// helpers such as GetCookieCaching can reach instance fields only through it.
	/// </summary>
	protected internal override string GetConfig(string name)
	{
		ProviderSettings.ReadContext context = new ProviderSettings.ReadContext();
		context.Owner = this;
		context.ConfigName = name;

		string result;
		/*UseSharedSystemStorages*/
		if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSharedSystemStorages"))
		{
			result = GetConverter().FormatBool(SBCertValidator.__Global.G_UseSharedSystemStorages);
		}
		/*IgnoreExpiredMSCTLSigningCert*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "IgnoreExpiredMSCTLSigningCert"))
		{
			result = GetConverter().FormatBool(SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert);
		}
		/*UseLegacyAdESValidation*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseLegacyAdESValidation"))
		{
			result = GetConverter().FormatBool(SBCertValidator.__Global.G_UseLegacyAdESValidation);
		}
		/*CheckKeyIntegrityBeforeUse*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "CheckKeyIntegrityBeforeUse"))
		{
			result = GetConverter().FormatBool(SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse);
		}
		/*UseSystemRandom*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSystemRandom"))
		{
			result = GetConverter().FormatBool(SBRandom.__Global.G_UseSystemRandom);
		}
		/*UseInternalRandom*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseInternalRandom"))
		{
			result = GetConverter().FormatBool(SBRandom.__Global.G_UseInternalRandom);
		}
		/*DefDeriveKeyIterations*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "DefDeriveKeyIterations"))
		{
			result = GetConverter().FormatLong(SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations);
		}
		/*EnableClientSideSSLFFDHE*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableClientSideSSLFFDHE"))
		{
			result = GetConverter().FormatBool(SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE);
		}
		/*MaxASN1BufferLength*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "MaxASN1BufferLength"))
		{
			result = GetConverter().FormatLong(SBASN1Tree.__Global.G_MaxASN1BufferLength);
		}
		/*MaxASN1TreeDepth*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "MaxASN1TreeDepth"))
		{
			result = GetConverter().FormatLong(SBASN1Tree.__Global.G_MaxASN1TreeDepth);
		}
		/*ASN1UseGlobalTagCache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ASN1UseGlobalTagCache"))
		{
			result = GetConverter().FormatBool(SBASN1Tree.__Global.G_ASN1UseGlobalTagCache);
		}
		/*ListDelimiter*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ListDelimiter"))
		{
			// ListDelimiter is the only value here read from this instance rather than from global
			// state.
			result = GetConverter().FormatString(ListDelimiterValue);
		}
		/*ServerSSLDHKeyLength*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ServerSSLDHKeyLength"))
		{
			result = GetConverter().FormatLong(SBSSLServer.__Global.G_SSLDHKeyLength);
		}
		/*HardwareCryptoUsePolicy*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HardwareCryptoUsePolicy"))
		{
			result = GetConverter().FormatString(GetHardwareCryptoUsePolicy(ref context));
		}
		/*HttpUserAgent*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HttpUserAgent"))
		{
			result = GetConverter().FormatString(SBHTTPSClient.__Global.HTTPGetUserAgent());
		}
		/*HttpVersion*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HttpVersion"))
		{
			// Any version other than HTTP/1.0 is reported as "1.1".
			if (SBHTTPSClient.__Global.HTTPGetVersion() == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
			{
				result = GetConverter().FormatString("1.0");
			}
			else
			{
				result = GetConverter().FormatString("1.1");
			}
		}
		/*CookieCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "CookieCaching"))
		{
			result = GetConverter().FormatString(GetCookieCaching(ref context));
		}
		/*GlobalCookies*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "GlobalCookies"))
		{
			result = GetConverter().FormatString(GetGlobalCookies(ref context));
		}
		/*LogFile*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFile"))
		{
			result = GetConverter().FormatString(SBDumper.__Global.Dumper().DumpFile);
		}
		/*LogDestination*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogDestination"))
		{
			result = GetConverter().FormatString(GetLogDestination(ref context));
		}
		/*LogDetails*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogDetails"))
		{
			result = GetConverter().FormatString(GetLogDetails(ref context));
		}
		/*LogLevel*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogLevel"))
		{
			result = GetConverter().FormatString(GetLogLevel(ref context));
		}
		/*LogRotationMode*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogRotationMode"))
		{
			result = GetConverter().FormatString(GetLogRotationMode(ref context));
		}
		/*LogFlushMode*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFlushMode"))
		{
			result = GetConverter().FormatString(GetLogFlushMode(ref context));
		}
		/*LogMaxEventCount*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogMaxEventCount"))
		{
			// When no dumper object exists the count is reported as 0 rather than read.
			if (SBDumper.__Global.Dumper() != null)
			{
				result = GetConverter().FormatLong(SBDumper.__Global.Dumper().MaxEventCount);
			}
			else
			{
				result = GetConverter().FormatLong(0);
			}
		}
		/*LogFilters*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFilters"))
		{
			result = GetConverter().FormatString(GetLogFilters(ref context));
		}
		/*OCSPHashAlgorithm*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "OCSPHashAlgorithm"))
		{
			result = GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(SBOCSPClient.__Global.GetOCSPHashAlgorithm()));
		}
		/*UseOwnDNSResolver*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseOwnDNSResolver"))
		{
			result = GetConverter().FormatBool(SBSocket.__Global.G_UseOwnDNSResolver);
		}
		/*ProductVersion*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ProductVersion"))
		{
			result = GetConverter().FormatString("24.0.9710.0");
		}
		/*OldClientSideRSAFallback*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "OldClientSideRSAFallback"))
		{
			result = GetConverter().FormatBool(SBSSHCommon.__Global.G_OldClientSideRSAFallback);
		}
		/*UseCRLObjectCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseCRLObjectCaching"))
		{
			result = GetConverter().FormatBool(SBCRL.__Global.CRLObjectFactory().UseObjectCaching);
		}
		/*UseOCSPResponseObjectCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseOCSPResponseObjectCaching"))
		{
			result = GetConverter().FormatBool(SBOCSPClient.__Global.OCSPResponseObjectFactory().UseObjectCaching);
		}
		/*XMLRDNDescriptorName*/
		else if (SBStrUtils.__Global.StringStartsWith(context.ConfigName, "XMLRDNDescriptorName", true))
		{
			// A prefix test is used because the full name carries an OID suffix that the helper
			// extracts. A name that only starts with this prefix gets past this branch but is
			// rejected inside the helper by its base-name check. ReverseOrder and Separator start
			// with "XMLRDNDescriptor" but not with "Name" or "Priority", so they fall through to
			// their own exact matches below.
			result = GetConverter().FormatString(GetXmlRdnDescriptorName(ref context));
		}
		/*XMLRDNDescriptorPriority*/
		else if (SBStrUtils.__Global.StringStartsWith(context.ConfigName, "XMLRDNDescriptorPriority", true))
		{
			// Returns the order that the RDN descriptor map holds for the OID given in the name
			// suffix.
			result = GetConverter().FormatLong(GetXmlRdnDescriptorPriority(ref context));
		}
		/*XMLRDNDescriptorReverseOrder*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "XMLRDNDescriptorReverseOrder"))
		{
			result = GetConverter().FormatBool(SBXMLSec.__Global.RDNDescriptorMap().ReverseOrder);
		}
		/*XMLRDNDescriptorSeparator*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "XMLRDNDescriptorSeparator"))
		{
			result = GetConverter().FormatString(SBXMLSec.__Global.RDNDescriptorMap().Separator);
		}
		/*PKICache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "PKICache"))
		{
			result = GetConverter().FormatString(GetPkiCache(ref context));
		}
		/*PKICachePath*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "PKICachePath"))
		{
			result = GetConverter().FormatString(SBPKICache.__Global.PKICache().CachePath);
		}
		/*UseSSLSessionCache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSSLSessionCache"))
		{
			result = GetConverter().FormatBool(SBSSLSessionCache.__Global.SSLSessionCache().Enabled);
		}
		/*EnforceLongOCSPsInOtherRevInfoFormat*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnforceLongOCSPsInOtherRevInfoFormat"))
		{
			result = GetConverter().FormatBool(SBPKCS7.__Global.G_EnforceLongOCSPsInOtherRevInfoFormat);
		}
		/*EnableTLSMLKEM*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableTLSMLKEM"))
		{
			result = GetConverter().FormatBool(SBSSLCommon.__Global.G_EnableTLSMLKEM);
		}
		/*EnableSSHMLKEM*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableSSHMLKEM"))
		{
			result = GetConverter().FormatBool(SBSSHCommon.__Global.G_EnableSSHMLKEM);
		}
		else
		{
			// Names not listed above are resolved by the base class.
			result = base.GetConfig(context.ConfigName);
		}
		return result;
	}

	/// <summary>
	/// The write-side counterpart of GetConfig, using the same name chain. Most settings are
	/// written directly into a global field or singleton property as soon as the value is parsed,
	/// so they take effect process-wide. ListDelimiter and CookieCaching change only this instance.
	/// </summary>
	protected internal override void SetConfig(string name, string value)
	{
		ProviderSettings.WriteContext context = new ProviderSettings.WriteContext();
		context.ConfigName = name;

		string version;
		/*UseSharedSystemStorages*/
		if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSharedSystemStorages"))
		{
			SBCertValidator.__Global.G_UseSharedSystemStorages = GetConverter().ParseBoolValue(value);
		}
		/*IgnoreExpiredMSCTLSigningCert*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "IgnoreExpiredMSCTLSigningCert"))
		{
			SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert = GetConverter().ParseBoolValue(value);
		}
		/*UseLegacyAdESValidation*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseLegacyAdESValidation"))
		{
			SBCertValidator.__Global.G_UseLegacyAdESValidation = GetConverter().ParseBoolValue(value);
		}
		/*CheckKeyIntegrityBeforeUse*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "CheckKeyIntegrityBeforeUse"))
		{
			SBPublicKeyCrypto.__Global.G_CheckKeyIntegrityBeforeUse = GetConverter().ParseBoolValue(value);
		}
		/*UseSystemRandom*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSystemRandom"))
		{
			SBRandom.__Global.G_UseSystemRandom = GetConverter().ParseBoolValue(value);
		}
		/*UseInternalRandom*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseInternalRandom"))
		{
			SBRandom.__Global.G_UseInternalRandom = GetConverter().ParseBoolValue(value);
		}
		/*DefDeriveKeyIterations*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "DefDeriveKeyIterations"))
		{
			// The integer setters here rely on ParseIntValue to reject text that is not a number
			// before any global value changes.
			SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations = GetConverter().ParseIntValue(value);
		}
		/*EnableClientSideSSLFFDHE*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableClientSideSSLFFDHE"))
		{
			SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE = GetConverter().ParseBoolValue(value);
		}
		/*MaxASN1BufferLength*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "MaxASN1BufferLength"))
		{
			SBASN1Tree.__Global.G_MaxASN1BufferLength = GetConverter().ParseIntValue(value);
		}
		/*MaxASN1TreeDepth*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "MaxASN1TreeDepth"))
		{
			SBASN1Tree.__Global.G_MaxASN1TreeDepth = GetConverter().ParseIntValue(value);
		}
		/*ASN1UseGlobalTagCache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ASN1UseGlobalTagCache"))
		{
			SBASN1Tree.__Global.G_ASN1UseGlobalTagCache = GetConverter().ParseBoolValue(value);
		}
		/*ListDelimiter*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ListDelimiter"))
		{
			// The new delimiter is stored only on this instance; nothing in this class splits
			// lists with it.
			ListDelimiterValue = GetConverter().FormatRaw(value);
		}
		/*ServerSSLDHKeyLength*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "ServerSSLDHKeyLength"))
		{
			SBSSLServer.__Global.G_SSLDHKeyLength = GetConverter().ParseIntValue(value);
		}
		/*HardwareCryptoUsePolicy*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HardwareCryptoUsePolicy"))
		{
			SetHardwareCryptoUsePolicy(ref context, GetConverter().FormatRaw(value));
		}
		/*HttpUserAgent*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HttpUserAgent"))
		{
			SBHTTPSClient.__Global.HTTPSetUserAgent(GetConverter().FormatRaw(value));
		}
		/*HttpVersion*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "HttpVersion"))
		{
			// Only "1.0" and "1.1" are accepted, ignoring case. Any other text throws, and the
			// current HTTP version is left unchanged.
			version = GetConverter().FormatRaw(value);
			if (ValueUtilities.EqualsIgnoreCase(version, "1.0"))
			{
				SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP10);
			}
			else if (ValueUtilities.EqualsIgnoreCase(version, "1.1"))
			{
				SBHTTPSClient.__Global.HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion.hvHTTP11);
			}
			else
			{
				throw new SecureBlackboxErrorBase(1048580, "Invalid value");
			}
		}
		/*CookieCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "CookieCaching"))
		{
			// This only records the mode on this instance; a client picks it up when
			// SetupCookieCaching is later called for it.
			SetCookieCaching(GetConverter().FormatRaw(value));
		}
		/*GlobalCookies*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "GlobalCookies"))
		{
			// The value is deserialized into the global cookie manager and replaces or extends its
			// contents according to LoadFromStream.
			SetGlobalCookies(ref context, GetConverter().FormatRaw(value));
		}
		/*LogFile*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFile"))
		{
			// The path is written directly to the global dumper object.
			SBDumper.__Global.Dumper().DumpFile = GetConverter().FormatRaw(value);
		}
		/*LogDestination*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogDestination"))
		{
			SetLogDestination(ref context, GetConverter().FormatRaw(value));
		}
		/*LogDetails*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogDetails"))
		{
			SetLogDetails(ref context, GetConverter().FormatRaw(value));
		}
		/*LogLevel*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogLevel"))
		{
			SetLogLevel(ref context, GetConverter().FormatRaw(value));
		}
		/*LogRotationMode*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogRotationMode"))
		{
			SetLogRotationMode(ref context, GetConverter().FormatRaw(value));
		}
		/*LogFlushMode*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFlushMode"))
		{
			SetLogFlushMode(ref context, GetConverter().FormatRaw(value));
		}
		/*LogMaxEventCount*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogMaxEventCount"))
		{
			// When no dumper object exists the value is neither parsed nor stored, so no error is
			// raised.
			if (SBDumper.__Global.Dumper() != null)
			{
				SBDumper.__Global.Dumper().MaxEventCount = GetConverter().ParseIntValue(value);
			}
		}
		/*LogFilters*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "LogFilters"))
		{
			SetLogFilters(ref context, GetConverter().FormatRaw(value));
		}
		/*OCSPHashAlgorithm*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "OCSPHashAlgorithm"))
		{
			// The algorithm name is turned into an identifier by CryptoHelpers before it is handed
			// to the OCSP client.
			SBOCSPClient.__Global.SetOCSPHashAlgorithm(CryptoHelpers.GetHashAlgorithmId(GetConverter().FormatRaw(value)));
		}
		/*UseOwnDNSResolver*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseOwnDNSResolver"))
		{
			SBSocket.__Global.G_UseOwnDNSResolver = GetConverter().ParseBoolValue(value);
		}
		/*OldClientSideRSAFallback*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "OldClientSideRSAFallback"))
		{
			SBSSHCommon.__Global.G_OldClientSideRSAFallback = GetConverter().ParseBoolValue(value);
		}
		/*UseCRLObjectCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseCRLObjectCaching"))
		{
			SBCRL.__Global.CRLObjectFactory().UseObjectCaching = GetConverter().ParseBoolValue(value);
		}
		/*UseOCSPResponseObjectCaching*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseOCSPResponseObjectCaching"))
		{
			SBOCSPClient.__Global.OCSPResponseObjectFactory().UseObjectCaching = GetConverter().ParseBoolValue(value);
		}
		/*XMLRDNDescriptorName*/
		else if (SBStrUtils.__Global.StringStartsWith(context.ConfigName, "XMLRDNDescriptorName", true))
		{
			// The OID in the name suffix selects which map entries the comma-separated descriptor
			// list replaces.
			SetXmlRdnDescriptorName(ref context, GetConverter().FormatRaw(value));
		}
		/*XMLRDNDescriptorPriority*/
		else if (SBStrUtils.__Global.StringStartsWith(context.ConfigName, "XMLRDNDescriptorPriority", true))
		{
			// The value is parsed as an integer before the helper parses the OID from the name, so
			// a bad number fails first.
			SetXmlRdnDescriptorPriority(ref context, GetConverter().ParseIntValue(value));
		}
		/*XMLRDNDescriptorReverseOrder*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "XMLRDNDescriptorReverseOrder"))
		{
			SBXMLSec.__Global.RDNDescriptorMap().ReverseOrder = GetConverter().ParseBoolValue(value);
		}
		/*XMLRDNDescriptorSeparator*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "XMLRDNDescriptorSeparator"))
		{
			SBXMLSec.__Global.RDNDescriptorMap().Separator = GetConverter().FormatRaw(value);
		}
		/*PKICache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "PKICache"))
		{
			SetPkiCache(ref context, GetConverter().FormatRaw(value));
		}
		/*PKICachePath*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "PKICachePath"))
		{
			SBPKICache.__Global.PKICache().CachePath = GetConverter().FormatRaw(value);
		}
		/*UseSSLSessionCache*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "UseSSLSessionCache"))
		{
			SBSSLSessionCache.__Global.SSLSessionCache().Enabled = GetConverter().ParseBoolValue(value);
		}
		/*EnforceLongOCSPsInOtherRevInfoFormat*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnforceLongOCSPsInOtherRevInfoFormat"))
		{
			SBPKCS7.__Global.G_EnforceLongOCSPsInOtherRevInfoFormat = GetConverter().ParseBoolValue(value);
		}
		/*EnableTLSMLKEM*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableTLSMLKEM"))
		{
			SBSSLCommon.__Global.G_EnableTLSMLKEM = GetConverter().ParseBoolValue(value);
		}
		/*EnableSSHMLKEM*/
		else if (ValueUtilities.EqualsIgnoreCase(context.ConfigName, "EnableSSHMLKEM"))
		{
			SBSSHCommon.__Global.G_EnableSSHMLKEM = GetConverter().ParseBoolValue(value);
		}
		else
		{
			// Names without a branch here go to the base class; ProductVersion is among them,
			// since only GetConfig handles it in this class.
			base.SetConfig(context.ConfigName, value);
		}
	}

	/// <summary>
	/// Attaches the process-wide cookie manager to the client only when CookieCachingMode is 2
	/// ("global"). Any other mode sets the client's CookieManager to null. A null client is
	/// ignored.
	/// </summary>
	protected internal virtual void SetupCookieCaching(SBHTTPSClient.TElHTTPSClient Client)
	{
		if (Client == null)
		{
			return;
		}
		if (CookieCachingMode == 2)
		{
			Client.CookieManager = SBCookieMgr.__Global.GlobalCookies();
		}
		else
		{
			Client.CookieManager = null;
		}
	}

	/// <summary>
	/// Clears one shared cache chosen by case-insensitive action name and returns null. An unknown
	/// name throws before anything is cleared.
	/// </summary>
	protected internal virtual string ResetCache(string actionName, StringNameValuePairCollection parameters)
	{
		/*ResetTrustedListCache*/
		if (ValueUtilities.EqualsIgnoreCase(actionName, "ResetTrustedListCache"))
		{
			SBTrustedList.__Global.TSLManager().Clear();
		}
		/*ResetCertificateCache*/
		else if (ValueUtilities.EqualsIgnoreCase(actionName, "ResetCertificateCache"))
		{
			SBCustomCertStorage.__Global.CertificateCache().Clear();
		}
		/*ResetCRLCache*/
		else if (ValueUtilities.EqualsIgnoreCase(actionName, "ResetCRLCache"))
		{
			SBCRLStorage.__Global.CRLManagerAddRef().CRLCache.Clear();
		}
		/*ResetOCSPResponseCache*/
		else if (ValueUtilities.EqualsIgnoreCase(actionName, "ResetOCSPResponseCache"))
		{
			SBOCSPStorage.__Global.OCSPResponseCache().Clear();
		}
		else
		{
			throw new SecureBlackboxErrorBase(1048577, "Unsupported action");
		}
		return null;
	}

	/// <summary>
	/// 0 means "off" and 2 means "global"; SetCookieCaching writes only these two values, and
	/// ResetDefaults writes 0.
	/// </summary>
	protected internal int CookieCachingMode;
	/// <summary>
	/// Defaults to ";" and is reported unchanged by GetConfig("ListDelimiter").
	/// </summary>
	protected internal string ListDelimiterValue;

	/// <summary>
	/// Called from the constructor and from ClearState, so both paths leave the instance in the
	/// same starting state.
	/// </summary>
	internal void ResetDefaults()
	{
		CookieCachingMode = 0;
		ListDelimiterValue = new string(';', 1);
	}

	/// <summary>
	/// Accepts "off" or "global", ignoring case; any other text throws, and the current mode is
	/// kept.
	/// </summary>
	protected internal virtual void SetCookieCaching(string value)
	{
		/*off*/
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "off"))
		{
			CookieCachingMode = 0;
		}
		/*global*/
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(value, "global"))
		{
			CookieCachingMode = 2;
		}
		else
		{
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		}
	}

	/// <summary>
	/// Passed by ref to the static getters; Owner gives them access to this instance's fields, and
	/// ConfigName lets the XML RDN getters extract the OID suffix.
	/// </summary>
	internal struct ReadContext
	{
		public ProviderSettings Owner;
		public string ConfigName;
	}

	/// <summary>
	/// Creates ProviderSettings components and, being a ValueConverter, also formats and parses
	/// their setting values.
	/// </summary>
	public class ProviderFactory: ComponentBase.ValueConverter
	{
		public override Type GetComponentType()
		{
			return typeof(ProviderSettings);
		}

		public override object CreateComponent(object owner, object context)
		{
			return new ProviderSettings(owner, context);
		}

		protected internal ProviderFactory()
		{
		}

		/// <summary>
		/// Set by the static constructor below before any static member of the factory is first
		/// used, so GetConverter never sees the initial null.
		/// </summary>
		public static readonly ProviderFactory Instance = null;
		static ProviderFactory()
		{
			Instance = new ProviderSettings.ProviderFactory();
		}
	}

	/// <summary>
	/// Carries only the setting name, since the setters work on global state and need no owner.
	/// </summary>
	internal struct WriteContext
	{
		public string ConfigName;
	}

	/// <summary>
	/// Builds the destination list in the fixed order file, console, systemlog, debugger. For
	/// example, with DumpToFile and DumpToDebugger set the result is "file,debugger". With no flag
	/// set the result is "", which SetLogDestination accepts and turns back into all flags off.
	/// </summary>
	internal static string GetLogDestination(ref ProviderSettings.ReadContext context)
	{
		string result = "";
		if (SBDumper.__Global.Dumper().DumpToFile)
		{
			result = "file";
		}
		if (SBDumper.__Global.Dumper().DumpToConsole)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "console";
		}
		if (SBDumper.__Global.Dumper().DumpToSystemLog)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "systemlog";
		}
		if (SBDumper.__Global.Dumper().DumpToDebugger)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "debugger";
		}
		return result;
	}
	/// <summary>
	/// Lists the enabled detail flags in a fixed order, from time through content, joined by
	/// commas. Even when every flag is set the result is the full list, never the "all" keyword
	/// that SetLogDetails accepts.
	/// </summary>
	internal static string GetLogDetails(ref ProviderSettings.ReadContext context)
	{
		string result = "";
		if (SBDumper.__Global.Dumper().IncludeTime)
		{
			result = "time";
		}
		if (SBDumper.__Global.Dumper().IncludeLevel)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "level";
		}
		if (SBDumper.__Global.Dumper().IncludePackage)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "package";
		}
		if (SBDumper.__Global.Dumper().IncludeModule)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "module";
		}
		if (SBDumper.__Global.Dumper().IncludeClass)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "class";
		}
		if (SBDumper.__Global.Dumper().IncludeMethod)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "method";
		}
		if (SBDumper.__Global.Dumper().IncludeThreadID)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "threadid";
		}
		if (SBDumper.__Global.Dumper().IncludeObjectID)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "objectid";
		}
		if (SBDumper.__Global.Dumper().IncludeContentType)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "contenttype";
		}
		if (SBDumper.__Global.Dumper().IncludeContent)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "content";
		}
		return result;
	}
	/// <summary>
	/// Joins the dumper's filters with commas. For example, the filters ["tls", "http"] give
	/// "tls,http", and an empty list gives "".
	/// </summary>
	internal static string GetLogFilters(ref ProviderSettings.ReadContext context)
	{
		string result;
		if (SBDumper.__Global.Dumper().Filters.Count == 0)
		{
			result = "";
			return result;
		}
		result = SBDumper.__Global.Dumper().Filters[0];
		for (int i = 1; i < SBDumper.__Global.
Dumper().Filters.Count; ++i)
		{
			result = result + "," + SBDumper.__Global.Dumper().Filters[i];
		}
		return result;
	}
	/// <summary>
	/// Any level outside the six listed, including ddlNone, reads back as "none"; SetLogLevel maps
	/// "none" to ddlNone, so the value round-trips.
	/// </summary>
	internal static string GetLogLevel(ref ProviderSettings.ReadContext context)
	{
		string result;
		switch (SBDumper.__Global.Dumper().Level)
		{
		case SBDumper.TSBDumperDetailLevel.ddlFatal:   result = "fatal";   break;
		case SBDumper.TSBDumperDetailLevel.ddlError:   result = "error";   break;
		case SBDumper.TSBDumperDetailLevel.ddlWarning: result = "warning"; break;
		case SBDumper.TSBDumperDetailLevel.ddlInfo:    result = "info";    break;
		case SBDumper.TSBDumperDetailLevel.ddlDebug:   result = "debug";   break;
		case SBDumper.TSBDumperDetailLevel.ddlTrace:   result = "trace";   break;
		default:                                                result = "none";    break;
		}
		return result;
	}
	/// <summary>
	/// drmNoRotation and any other unlisted mode read back as "none", which SetLogRotationMode
	/// turns into drmNoRotation.
	/// </summary>
	internal static string GetLogRotationMode(ref ProviderSettings.ReadContext context)
	{
		string result;
		switch (SBDumper.__Global.Dumper().RotationMode)
		{
		case SBDumper.TSBDumperRotationMode.drmDeleteOlder: result = "deleteolder"; break;
		case SBDumper.TSBDumperRotationMode.drmKeepOlder:   result = "keepolder";   break;
		default:                                                     result = "none";        break;
		}
		return result;
	}
	/// <summary>
	/// dfmManual and any other unlisted mode read back as "none", which SetLogFlushMode turns into
	/// dfmManual.
	/// </summary>
	internal static string GetLogFlushMode(ref ProviderSettings.ReadContext context)
	{
		string result;
		switch (SBDumper.__Global.Dumper().FlushMode)
		{
		case SBDumper.TSBDumperFlushMode.dfmImmediateFlush:   result = "immediate"; break;
		case SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount: result = "maxcount";   break;
		default:                                                       result = "none";       break;
		}
		return result;
	}
	/// <summary>
	/// Maps the owner's numeric mode to text: 0 gives "off", 1 gives "local", 2 gives "global", and
	/// any other number gives an empty string.
	/// </summary>
	internal static string GetCookieCaching(ref ProviderSettings.ReadContext context)
	{
		string result;
		switch (context.Owner.CookieCachingMode)
		{
		case 0: result = "off"; break;
		case 1: result = "local";  break;
		case 2: result = "global";   break;
		default:         result = ValueUtilities.Empty();  break;
		}
		return result;
	}
	/// <summary>
	/// Serializes the global cookie manager with SaveToStream into a memory stream, reads all of
	/// its bytes and converts them to a string. When no global manager exists the empty value is
	/// returned. The stream is disposed in the finally block even when saving fails.
	/// </summary>
	internal static string GetGlobalCookies(ref ProviderSettings.ReadContext context)
	{
		string result = ValueUtilities.Empty();
		if (SBCookieMgr.__Global.GlobalCookies() == null)
		{
			return result;
		}
		MemoryStream stream = new MemoryStream();
		try
		{
			SBCookieMgr.__Global.GlobalCookies().SaveToStream(stream);
			byte[] data = SBStreams.__Global.StreamReadAll(stream);
			result = SBUtils.__Global.StringOfBytes(data);
		}
		finally
		{
			object streamObject = stream;
			ValueUtilities.DisposeAndNull(ref streamObject);
		}
		return result;
	}
	/// <summary>
	/// Reads the policy from the built-in crypto provider's options and maps auto, enable and
	/// disable to text; any other value gives "".
	/// </summary>
	internal static string GetHardwareCryptoUsePolicy(ref ProviderSettings.ReadContext context)
	{
		string result;
		switch ((SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy)
		{
		case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto: result = "auto"; break;
		case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable: result = "enable"; break;
		case SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable: result = "disable"; break;
		default: result = ""; break;
		}
		return result;
	}

	/// <summary>
	/// Looks up every descriptor registered for the OID that follows the base name in ConfigName.
	/// The name must carry a non-empty OID suffix, its base must be "XMLRDNDescriptorName", and the
	/// OID text must parse; otherwise an error is thrown. Matching descriptors are joined by commas
	/// in map order, so two entries for the OID, "CN" and "commonName", give "CN,commonName". An
	/// OID with no entries gives "".
	/// </summary>
	internal static string GetXmlRdnDescriptorName(ref ProviderSettings.ReadContext context)
	{
		string result = "";
		byte[] oid = null;
		try
		{
			string baseName;
			string oidText;
			if (ValueUtilities.HasBracketIndex(context.ConfigName))
			{
				baseName = ValueUtilities.ExtractBaseName(context.ConfigName);
				oidText = ValueUtilities.ExtractBracketValue(context.ConfigName, true);
			}
			else
			{
				baseName = context.ConfigName;
				oidText = "";
			}
			if (ValueUtilities.IsNullOrEmptyString(oidText))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			/*XMLRDNDescriptorName*/
			if (!ValueUtilities.EqualsIgnoreCase(baseName, "XMLRDNDescriptorName"))
			{
				ValueUtilities.ThrowError("Unknown config property name: " + context.ConfigName);
			}
			try
			{
				oid = SBStrUtils.__Global.StrToOID(oidText);
			}
			catch (Exception)
			{
				// Any parse failure is replaced by the library's own error, so the outer handler
				// rethrows it as is instead of wrapping it a second time.
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			int count = SBXMLSec.__Global.
RDNDescriptorMap().Count;
			for (int i = 0; i < count; ++i)
			{
				// Each map entry's OID bytes are compared by content with the parsed OID, since
				// the arrays are different objects.
				if (SBBufferUtils.__Global.CompareContent(SBXMLSec.__Global.RDNDescriptorMap()[i], oid))
				{
					if (!ValueUtilities.IsNullOrEmptyString(result))
					{
						result = result + ",";
					}
					result = result + SBXMLSec.__Global.RDNDescriptorMap().get_Descriptor(i);
				}
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			// Errors of the library's own type are rethrown above; any other exception is wrapped
			// with the same code used for invalid values.
			StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
		}
		return result;
	}

	/// <summary>
	/// Applies the same name and OID checks as GetXmlRdnDescriptorName, then returns the order that
	/// the descriptor map holds for that OID.
	/// </summary>
	internal static int GetXmlRdnDescriptorPriority(ref ProviderSettings.ReadContext context)
	{
		int result = -1;
		byte[] oid = null;
		try
		{
			string baseName;
			string oidText;
			if (ValueUtilities.HasBracketIndex(context.ConfigName))
			{
				baseName = ValueUtilities.ExtractBaseName(context.ConfigName);
				oidText = ValueUtilities.ExtractBracketValue(context.ConfigName, true);
			}
			else
			{
				baseName = context.ConfigName;
				oidText = "";
			}
			if (ValueUtilities.IsNullOrEmptyString(oidText))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			/*XMLRDNDescriptorPriority*/
			if (!ValueUtilities.EqualsIgnoreCase(baseName, "XMLRDNDescriptorPriority"))
			{
				ValueUtilities.ThrowError("Unknown config property name: " + context.ConfigName);
			}
			try
			{
				oid = SBStrUtils.__Global.StrToOID(oidText);
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			result = SBXMLSec.__Global.RDNDescriptorMap().GetOrder(oid);
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
		}
		return result;
	}

	/// <summary>
	/// Lists the enabled shared caches in the order certificate, crl, ocsp. For example, with only
	/// the CRL and OCSP caches on the result is "crl,ocsp", and with none on it is "".
	/// </summary>
	internal static string GetPkiCache(ref ProviderSettings.ReadContext context)
	{
		string result = "";
		if (SBCustomCertStorage.__Global.CertificateCache().Enabled)
		{
			result = "certificate";
		}
		if (SBCRLStorage.__Global.CRLManagerAddRef().CRLCache.Enabled)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "crl";
		}
		if (SBOCSPStorage.__Global.OCSPResponseCache().Enabled)
		{
			if (!ValueUtilities.IsNullOrEmptyString(result))
			{
				result = result + ",";
			}
			result = result + "ocsp";
		}
		return result;
	}

	/// <summary>
	/// Replaces the whole set of log destinations. ';' is treated like ',', and the text is trimmed
	/// and lowercased first. All four flags are cleared before any keyword is applied, so only the
	/// listed destinations end up on. An empty value or "none" leaves every destination off. An
	/// unknown keyword throws after the keywords before it were already applied, so "file,bogus"
	/// leaves DumpToFile set.
	/// </summary>
	internal static void SetLogDestination(ref ProviderSettings.WriteContext context, string value)
	{
		try
		{
			value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringReplace(value, new string(';',1), new string(',',1))));
			SBDumper.__Global.Dumper().DumpToFile = false;
			SBDumper.__Global.Dumper().DumpToConsole = false;
			SBDumper.__Global.Dumper().DumpToSystemLog = false;
			SBDumper.__Global.Dumper().DumpToDebugger = false;
			if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
			{
				return ;
			}
			string[] parts = SBStrUtils.__Global.StringSplit(value, ',', true);
			if (parts != null)
			{
				for (int i = 0; i < parts.Length; ++i)
				{
					// Each token is trimmed, so "file , console" gives the same result as
					// "file,console".
					value = ValueUtilities.TrimOrEmpty(parts[i]);
					/*file*/
					if (SBStrUtils.__Global.StringEquals(value, "file", true))
					{
						SBDumper.__Global.Dumper().DumpToFile = true;
					}
					/*console*/
					else if (SBStrUtils.__Global.StringEquals(value, "console", true))
					{
						SBDumper.__Global.Dumper().DumpToConsole = true;
					}
					/*systemlog*/
					else if (SBStrUtils.__Global.StringEquals(value, "systemlog", true))
					{
						SBDumper.__Global.Dumper().DumpToSystemLog = true;
					}
					/*debugger*/
					else if (SBStrUtils.__Global.StringEquals(value, "debugger", true))
					{
						SBDumper.__Global.Dumper().DumpToDebugger = true;
					}
					else
					{
						throw new SecureBlackboxErrorBase(1048580, "Invalid value");
					}
				}
			}
		}
		catch (Exception ex)
		{
			StreamUtils.RethrowIfError(ex);
		}
	}
	/// <summary>
	/// Works like SetLogDestination but for the ten detail flags: every flag is cleared, then
	/// "none" or empty keeps them all off and "all" sets every one. Otherwise each comma- or
	/// semicolon-separated keyword sets its flag. An unknown keyword throws after the flags for
	/// earlier keywords were already set.
	/// </summary>
	internal static void SetLogDetails(ref ProviderSettings.WriteContext context, string value)
	{
		try
		{
			value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringReplace(value, new string(';',1), new string(',',1))));
			SBDumper.__Global.Dumper().IncludeTime = false;
			SBDumper.__Global.Dumper().IncludeLevel = false;
			SBDumper.__Global.Dumper().IncludePackage = false;
			SBDumper.__Global.Dumper().IncludeModule = false;
			SBDumper.__Global.Dumper().IncludeClass = false;
			SBDumper.__Global.Dumper().IncludeMethod = false;
			SBDumper.__Global.Dumper().IncludeThreadID = false;
			SBDumper.__Global.Dumper().IncludeObjectID = false;
			SBDumper.__Global.Dumper().IncludeContentType = false;
			SBDumper.__Global.Dumper().IncludeContent = false;
			if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none"))
			{
				return ;
			}
			// "all" is recognized only as the whole value, so "all,time" reaches the loop and
			// throws on the token "all".
			if (SBStrUtils.__Global.StringEquals(value, "all"))
			{
				SBDumper.__Global.Dumper().IncludeTime = true;
				SBDumper.__Global.Dumper().IncludeLevel = true;
				SBDumper.__Global.Dumper().IncludePackage = true;
				SBDumper.__Global.Dumper().IncludeModule = true;
				SBDumper.__Global.Dumper().IncludeClass = true;
				SBDumper.__Global.Dumper().IncludeMethod = true;
				SBDumper.__Global.Dumper().IncludeThreadID = true;
				SBDumper.__Global.Dumper().IncludeObjectID = true;
				SBDumper.__Global.Dumper().IncludeContentType = true;
				SBDumper.__Global.Dumper().IncludeContent = true;
				return ;
			}
			string[] parts = SBStrUtils.__Global.StringSplit(value, ',', true);
			if (parts != null)
			{
				for (int i = 0; i < parts.Length; ++i)
				{
					value = ValueUtilities.TrimOrEmpty(parts[i]);
					/*time*/
					if (SBStrUtils.__Global.StringEquals(value, "time", true))
					{
						SBDumper.__Global.Dumper().IncludeTime = true;
					}
					/*level*/
					else if (SBStrUtils.__Global.StringEquals(value, "level", true))
					{
						SBDumper.__Global.Dumper().IncludeLevel = true;
					}
					/*package*/
					else if (SBStrUtils.__Global.StringEquals(value, "package", true))
					{
						SBDumper.__Global.Dumper().IncludePackage = true;
					}
					/*module*/
					else if (SBStrUtils.__Global.StringEquals(value, "module", true))
					{
						SBDumper.__Global.Dumper().IncludeModule = true;
					}
					/*class*/
					else if (SBStrUtils.__Global.StringEquals(value, "class", true))
					{
						SBDumper.__Global.Dumper().IncludeClass = true;
					}
					/*method*/
					else if (SBStrUtils.__Global.StringEquals(value, "method", true))
					{
						SBDumper.__Global.Dumper().IncludeMethod = true;
					}
					/*threadid*/
					else if (SBStrUtils.__Global.StringEquals(value, "threadid", true))
					{
						SBDumper.__Global.Dumper().IncludeThreadID = true;
					}
					/*objectid*/
					else if (SBStrUtils.__Global.StringEquals(value, "objectid", true))
					{
						SBDumper.__Global.Dumper().IncludeObjectID = true;
					}
					/*contenttype*/
					else if (SBStrUtils.__Global.StringEquals(value, "contenttype", true))
					{
						SBDumper.__Global.Dumper().IncludeContentType = true;
					}
					/*content*/
					else if (SBStrUtils.__Global.StringEquals(value, "content", true))
					{
						SBDumper.__Global.Dumper().IncludeContent = true;
					}
					else
					{
						throw new SecureBlackboxErrorBase(1048580, "Invalid value");
					}
				}
			}
		}
		catch (Exception ex)
		{
			StreamUtils.RethrowIfError(ex);
		}
	}
	/// <summary>
	/// Replaces the dumper's filter list with the comma- or semicolon-separated tokens of the
	/// value. Each token is lowercased and trimmed, so "TLS; Http" is stored as ["tls", "http"]. An
	/// empty value just leaves the list cleared. Tokens are stored without any check against a set
	/// of known names.
	/// </summary>
	internal static void SetLogFilters(ref ProviderSettings.WriteContext context, string value)
	{
		try
		{
			value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(SBStrUtils.__Global.StringReplace(value, new string(';',1), new string(',',1))));
			SBDumper.__Global.Dumper().Filters.Clear();
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				return ;
			}
			string[] parts = SBStrUtils.__Global.StringSplit(value, ',', true);
			if (parts != null)
			{
				for (int i = 0; i < parts.Length; ++i)
				{
					value = ValueUtilities.TrimOrEmpty(parts[i]);
					SBDumper.__Global.Dumper().Filters.Add(value);
				}
			}
		}
		catch (Exception ex)
		{
			StreamUtils.RethrowIfError(ex);
		}
	}
	/// <summary>
	/// Maps a level keyword, trimmed and lowercased, to the dumper's detail level; an empty value
	/// and "none" both select ddlNone. Unknown text throws, and the current level is kept.
	/// </summary>
	internal static void SetLogLevel(ref ProviderSettings.WriteContext context, string value)
	{
		value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
		if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlNone;
		}
		/*fatal*/
		else if (SBStrUtils.__Global.StringEquals(value, "fatal", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlFatal;
		}
		/*error*/
		else if (SBStrUtils.__Global.StringEquals(value, "error", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlError;
		}
		/*warning*/
		else if (SBStrUtils.__Global.StringEquals(value, "warning", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlWarning;
		}
		/*info*/
		else if (SBStrUtils.__Global.StringEquals(value, "info", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlInfo;
		}
		/*debug*/
		else if (SBStrUtils.__Global.StringEquals(value, "debug", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlDebug;
		}
		/*trace*/
		else if (SBStrUtils.__Global.StringEquals(value, "trace", true))
		{
			SBDumper.__Global.Dumper().Level = SBDumper.TSBDumperDetailLevel.ddlTrace;
		}
		else
		{
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		}
	}
	/// <summary>
	/// An empty value and "none" select drmNoRotation; deleteolder and keepolder select their
	/// modes, and any other text throws without changing the mode.
	/// </summary>
	internal static void SetLogRotationMode(ref ProviderSettings.WriteContext context, string value)
	{
		value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
		if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
		{
			SBDumper.__Global.Dumper().RotationMode = SBDumper.TSBDumperRotationMode.drmNoRotation;
		}
		/*deleteolder*/
		else if (SBStrUtils.__Global.StringEquals(value, "deleteolder", true))
		{
			SBDumper.__Global.Dumper().RotationMode = SBDumper.TSBDumperRotationMode.drmDeleteOlder;
		}
		/*keepolder*/
		else if (SBStrUtils.__Global.StringEquals(value, "keepolder", true))
		{
			SBDumper.__Global.Dumper().RotationMode = SBDumper.TSBDumperRotationMode.drmKeepOlder;
		}
		else
		{
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		}
	}
	/// <summary>
	/// An empty value and "none" select manual flushing; "immediate" and "maxcount" select their
	/// modes, and any other text throws without changing the mode.
	/// </summary>
	internal static void SetLogFlushMode(ref ProviderSettings.WriteContext context, string value)
	{
		value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
		if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
		{
			SBDumper.__Global.Dumper().FlushMode = SBDumper.TSBDumperFlushMode.dfmManual;
		}
		/*immediate*/
		else if (SBStrUtils.__Global.StringEquals(value, "immediate", true))
		{
			SBDumper.__Global.Dumper().FlushMode = SBDumper.TSBDumperFlushMode.dfmImmediateFlush;
		}
		/*maxcount*/
		else if (SBStrUtils.__Global.StringEquals(value, "maxcount", true))
		{
			SBDumper.__Global.Dumper().FlushMode = SBDumper.TSBDumperFlushMode.dfmUponReachingMaxCount;
		}
		else
		{
			throw new SecureBlackboxErrorBase(1048580, "Invalid value");
		}
	}
	/// <summary>
	/// The inverse of GetGlobalCookies: the string is turned back into bytes, written to a memory
	/// stream and loaded into the global cookie manager. When no global manager exists the value is
	/// ignored. Load errors go through StreamUtils.RethrowIfError, and the stream is disposed in
	/// the finally block either way.
	/// </summary>
	internal static void SetGlobalCookies(ref ProviderSettings.WriteContext context, string value)
	{
		if (SBCookieMgr.__Global.GlobalCookies() == null)
		{
			return ;
		}
		MemoryStream stream = new MemoryStream();
		try
		{
			byte[] bytes = SBUtils.__Global.BytesOfString(value);
			SBStreams.__Global.StreamWrite((Stream)stream, bytes);
			// Writing leaves the position at the end of the data, so it is reset to 0 for
			// LoadFromStream to read from the first byte.
			SBStreams.__Global.SetStreamPosition(stream, 0);
			try
			{
				SBCookieMgr.__Global.GlobalCookies().LoadFromStream(stream);
			}
			catch (Exception ex)
			{
				StreamUtils.RethrowIfError(ex);
			}
		}
		finally
		{
			object streamObject = stream;
			ValueUtilities.DisposeAndNull(ref streamObject);
		}
	}
	/// <summary>
	/// Accepts auto, enable and disable, ignoring case, and writes the matching policy into the
	/// built-in provider's options. Any other value matches no branch, so the policy keeps its
	/// current value and no error is raised.
	/// </summary>
	internal static void SetHardwareCryptoUsePolicy(ref ProviderSettings.WriteContext context, string value)
	{
		if (SBStrUtils.__Global.StringEquals(value, "auto", true))
		{
			(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = 
			SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto;
		}
		else if (SBStrUtils.__Global.StringEquals(value, "enable", true))
		{
			(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = 
			SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupEnable;
		}
		else if (SBStrUtils.__Global.StringEquals(value, "disable", true))
		{
			(SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx().Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy = 
			SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable;
		}
	}

	/// <summary>
	/// Replaces the descriptors registered for the OID in the name suffix with the comma-separated
	/// names in value. The name and OID checks match those in GetXmlRdnDescriptorName. For example,
	/// "CN, commonName" first clears the OID's entries, then adds "CN" and "commonName" in that
	/// order. An empty value only clears the OID's entries.
	/// </summary>
	internal static void SetXmlRdnDescriptorName(ref ProviderSettings.WriteContext context, string value)
	{
		string baseName;
		string oidText;
		string remaining;
		byte[] oid = null;
		try
		{
			if (ValueUtilities.HasBracketIndex(context.ConfigName))
			{
				baseName = ValueUtilities.ExtractBaseName(context.ConfigName);
				oidText = ValueUtilities.ExtractBracketValue(context.ConfigName, true);
			}
			else
			{
				baseName = context.ConfigName;
				oidText = "";
			}
			if (ValueUtilities.IsNullOrEmptyString(oidText))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			/*XMLRDNDescriptorName*/
			if (!ValueUtilities.EqualsIgnoreCase(baseName, "XMLRDNDescriptorName"))
			{
				ValueUtilities.ThrowError("Unknown config property name: " + context.ConfigName);
			}
			try
			{
				oid = SBStrUtils.__Global.StrToOID(oidText);
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			// Clearing the OID's entries before adding new ones makes each write a replacement
			// rather than an append.
			SBXMLSec.__Global.RDNDescriptorMap().ClearOID(oid);
			remaining = ValueUtilities.TrimOrEmpty(value);
			while (!ValueUtilities.IsNullOrEmptyString(remaining))
			{
				string token;
				// The text is consumed one token at a time: the part before the first comma is
				// trimmed and added, and the trimmed rest is parsed again. With a trailing comma
				// the rest trims to "", which ends the loop.
				int pos = ValueUtilities.IndexOfOrdinal(remaining, new string(',' ,1));
				if (pos >= ValueUtilities.Zero())
				{
					token = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(remaining, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
					remaining = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(remaining, pos + 1));
				}
				else
				{
					token = remaining;
					remaining = "";
				}
				SBXMLSec.__Global.RDNDescriptorMap().Add(oid, token);
			}
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
		}
	}

	/// <summary>
	/// After the same name and OID checks as the other XML RDN helpers, sets the order that the
	/// descriptor map holds for the OID to value.
	/// </summary>
	internal static void SetXmlRdnDescriptorPriority(ref ProviderSettings.WriteContext context, int value)
	{
		string baseName;
		string oidText;
		byte[] oid = null;
		try
		{
			if (ValueUtilities.HasBracketIndex(context.ConfigName))
			{
				baseName = ValueUtilities.ExtractBaseName(context.ConfigName);
				oidText = ValueUtilities.ExtractBracketValue(context.ConfigName, true);
			}
			else
			{
				baseName = context.ConfigName;
				oidText = "";
			}
			if (ValueUtilities.IsNullOrEmptyString(oidText))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			/*XMLRDNDescriptorPriority*/
			if (!ValueUtilities.EqualsIgnoreCase(baseName, "XMLRDNDescriptorPriority"))
			{
				ValueUtilities.ThrowError("Unknown config property name: " + context.ConfigName);
			}
			try
			{
				oid = SBStrUtils.__Global.StrToOID(oidText);
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid object identifier (OID)");
			}
			SBXMLSec.__Global.RDNDescriptorMap().SetOrder(value, oid);
		}
		catch (SecureBlackboxErrorBase)
		{
			throw;
		}
		catch (Exception ex)
		{
			StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
		}
	}

	/// <summary>
	/// Replaces the set of enabled caches. All three are switched off first, then each
	/// comma-separated keyword (certificate, crl or ocsp) switches its cache back on. For example,
	/// "certificate, ocsp" leaves the CRL cache off. An empty value or "none" leaves all three off.
	/// An unknown keyword throws after the keywords before it were already applied.
	/// </summary>
	internal static void SetPkiCache(ref ProviderSettings.WriteContext context, string value)
	{
		SBCustomCertStorage.__Global.CertificateCache().Enabled = false;
		SBCRLStorage.__Global.CRLManagerAddRef().CRLCache.Enabled = false;
		SBOCSPStorage.__Global.OCSPResponseCache().Enabled = false;
		value = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(value));
		if (ValueUtilities.IsNullOrEmptyString(value) || SBStrUtils.__Global.StringEquals(value, "none", true))
		{
			return ;
		}
		while (!ValueUtilities.IsNullOrEmptyString(value))
		{
			string token;
			// Unlike the log setters, ';' is not treated as a separator here, so "crl;ocsp" is one
			// token and throws.
			int pos = ValueUtilities.IndexOfOrdinal(value, new string(',' ,1));
			if (pos >= ValueUtilities.Zero())
			{
				token = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(value, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
				value = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(value, pos + 1));
			}
			else
			{
				token = value;
				value = "";
			}
			/*certificate*/
			if (SBStrUtils.__Global.StringEquals(token, "certificate", true))
			{
				SBCustomCertStorage.__Global.CertificateCache().Enabled = true;
			}
			/*crl*/
			else if (SBStrUtils.__Global.StringEquals(token, "crl", true))
			{
				SBCRLStorage.__Global.CRLManagerAddRef().CRLCache.Enabled = true;
			}
			/*ocsp*/
			else if (SBStrUtils.__Global.StringEquals(token, "ocsp", true))
			{
				SBOCSPStorage.__Global.OCSPResponseCache().Enabled = true;
			}
			else
			{
				throw new SecureBlackboxErrorBase(1048580, "Invalid value");
			}
		}
	}
}
}
