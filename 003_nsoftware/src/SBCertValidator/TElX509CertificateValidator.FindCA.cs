/*
 * Finds the issuing CA certificates for a certificate, checks whether a certificate is blocked,
 * and evaluates Apple system trust for it. The main FindCA fills a TElX509CACertificateList by
 * walking certificate sources in a fixed order. Those sources are caller storages, the shared
 * certificate cache, environment and per-validator trusted and known lists, trusted lists,
 * acquired certificates and system stores, then online issuer locations, then certificate trust
 * lists. The boolean FindCA overload turns that list into one answer. CertificateIsBlocked and
 * IntCheckAppleSystemTrust share FLastEvResult and FLastEvResultStr with the Apple store
 * evaluation, resetting them before each call and polling until FLastEvResult changes.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBDateUtils;
using SBLists;
using SBStringList;
using SBBaseClasses;
using SBX509;
using SBX509Ext;
using SBRDN;
using SBCustomCertStorage;
using SBCertRetriever;
using SBCryptoProv;
using SBAppleCertStorage;
using SBDumper;

#pragma warning disable 1558, 1591

namespace SBCertValidator
{

public partial class TElX509CertificateValidator : TSBControlBase
{
/// <summary>
/// Collects every candidate issuer through the list-filling overload and picks one. The first
/// candidate marked Trusted wins; otherwise the first candidate in list order is taken. With no
/// candidates it returns null, Trusted false and an empty CertifiedTime. The temporary list is
/// freed in the finally block, so callers only ever get the certificate reference, never the list.
/// </summary>
protected internal TElX509Certificate FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, DateTime ValidityMoment, ArrayList ValidationStack, ref bool Trusted, ref DateTime CertifiedTime)
{
	TElX509CertificateValidator _this = this;
	TElX509CACertificateList _Certs;
	int i;
	object _obj;
	TElX509Certificate _Result = default(TElX509Certificate);
	_Certs = new TElX509CACertificateList();
	try
	{
		// Candidate order decides the pick, because the loop below takes the earliest trusted
		// entry.
		_this.FindCA(AdditionalCertificates, Certificate, ValidityMoment, ValidationStack, _Certs);
		if (_Certs.Count > 0)
		{
			{
				var _To = (int)_Certs.Count - 1;
				i = 0;
				if (i <= _To)
					do
					{
						if (_Certs[i].Trusted)
						{
							_Result = _Certs[i].Certificate;
							Trusted = _Certs[i].Trusted;
							CertifiedTime = _Certs[i].CertifiedTime;
							return _Result;
						}

						i++;
					}
					while (i != _To + 1);
			}

			// No trusted candidate was found, so the first entry is used with its own (untrusted)
			// flag and time.
			if (!SBUtils.__Global.IsAlive(_Result))
			{
				_Result = _Certs[0].Certificate;
				Trusted = _Certs[0].Trusted;
				CertifiedTime = _Certs[0].CertifiedTime;
				return _Result;
			}
		}

		_Result = null;
		Trusted = false;
		CertifiedTime = SBDateUtils.__Global.EmptyDateTime();

		return _Result;
	}
	finally
	{
		_obj = _Certs;
		SBUtils.__Global.FreeAndNil(ref _obj);
		_Certs = (TElX509CACertificateList)_obj;
	}
}

/// <summary>
/// Clears Res and appends issuer candidates from many sources, in priority order, using the code
/// passed with each add. After each source, the csvsNoCrossCertification strategy stops the search
/// as soon as Res is non-empty; any other strategy keeps gathering from every local source. Online
/// issuer locations are tried only if nothing was found locally, and certificate trust lists only
/// after that. Res is caller-owned and is cleared here, so earlier contents are lost.
/// </summary>
protected internal void FindCA(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, DateTime ValidityMoment, ArrayList ValidationStack, TElX509CACertificateList Res)
{
	TElX509CertificateValidator _this = this;
	CaListSearchState _paramRecord;
	int i, j, k;
	TElAccessDescription Chosen;
	TElGeneralName Location;
	string LocationStr;
	TElCustomCertificateRetriever Retriever, _Retriever;
	TElRDNConverter _rdnConverter;
	TElMemoryCertStorage _CertCache;
	TElX509CertificateValidationResult _Result;
	TElX509CachedCertificate _CachedResult;
	ArrayList _CACert;
	ArrayList _CertCollection;
	TElX509Certificate _CA;
	bool _Trusted;
	TElStringList _CTLs;
	TElMemoryCertStorage _PinnedMSCTLCert;
	int _TotalStoragesUsed;
	object _obj;
	CaListSearchState _par;
	_par = default(CaListSearchState);
	_paramRecord = _par;
	_paramRecord.Validator = this;
	_paramRecord.Certificate = Certificate;
	_paramRecord.Res = Res;
	_paramRecord.Res.Clear();
	_this.GetDefaultLogger().AddLogEntry((("Looking for CAs for the certificate (" + __Global.GetCertIdentifierForLogger(_paramRecord.Certificate, false))
		+ ")"));
	_TotalStoragesUsed = 0;
	_this.GetDefaultLogger().AddLogEntry("  Considering the following local certificate locations: ");
	_CACert = new ArrayList();
	try
	{
		_this.GetDefaultLogger().AddLogEntry(("    - additional certificates (trusted: no): "
			+ SBStrUtils.__Global.IntToStr((int)AdditionalCertificates.Count)));
		// Caller-supplied certificates come first and are never treated as trusted.
		AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)AdditionalCertificates, false, (short)3);
		_TotalStoragesUsed += AdditionalCertificates.Count;
		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		_CertCache = __Global.GetCertificateCache();
		_CertCache.BeginRead();
		try
		{
			_CertCache.GetIssuerCertificates(_paramRecord.Certificate, _CACert, true);
			{
				var _To = (int)_CACert.Count - 1;
				i = 0;
				if (i <= _To)
					do
					{
						_CachedResult = _CACert[i] as TElX509CachedCertificate;
						// Cached validation results are reused only when one matches
						// ValidityMoment within FCacheValidityTime and reports cvOk with a zero
						// Reason.
						_Result = _CachedResult.FindResultByValidityMoment(ValidityMoment, FCacheValidityTime);
						if (SBUtils.__Global.IsAlive(_Result) && _Result.Validity == TSBCertificateValidity.cvOk)
						{
							if (_Result.Reason == 0)
							{
								_paramRecord.Res.Add((TElX509Certificate)_CachedResult, false, SBDateUtils.__Global.EmptyDateTime(), (short)4,
									true);
							}
						}

						i++;
					}
					while (i != _To + 1);
			}
		}
		finally
		{
			_CertCache.EndRead();
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// A write lock is held because matches may also be registered in FCachedCACertificates.
		// Issuer key-ID matching is turned off when FIgnoreCertIssuerKeyID is set.
		SBCustomCertStorage.__Global.CertificateCache().BeginWrite();
		try
		{
			_CACert.Clear();
			SBCustomCertStorage.__Global.CertificateCache().GetIssuerCertificates(_paramRecord.Certificate, !FIgnoreCertIssuerKeyID, _CACert);
			{
				var _To = (int)_CACert.Count - 1;
				i = 0;
				if (i <= _To)
					do
					{
						// The entry held by FCachedCACertificates is the one added to Res, so
						// repeated lookups reuse one list entry per certificate.
						j = FCachedCACertificates.IndexOf(_CACert[i] as TElX509Certificate);
						if (j < 0)
						{
							j = FCachedCACertificates.Count;
							FCachedCACertificates.Add(_CACert[i] as TElX509Certificate, false, (TElCustomCryptoProvider)null);
						}

						_paramRecord.Res.Add(FCachedCACertificates[j], false, SBDateUtils.__Global.EmptyDateTime(), (short)0, true);
						i++;
					}
					while (i != _To + 1);
			}
		}
		finally
		{
			SBCustomCertStorage.__Global.CertificateCache().EndWrite();
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		_this.GetDefaultLogger().AddLogEntry(("    - identified chain certificates (trusted: no): "
			+ SBStrUtils.__Global.IntToStr((int)FChainCertificates.Count)));
		AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)FChainCertificates, false, (short)3);
		_TotalStoragesUsed += FChainCertificates.Count;
		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// Environment storages are read under their own read locks. Trusted ones are added with
		// trusted = true, known ones with false.
		if (FUseEnvStorages)
		{
			__Global.GetEnvTrustedCertificates().BeginRead();
			try
			{
				_this.GetDefaultLogger().AddLogEntry(("    - explicitly global trusted certificates provided by the caller (trusted: yes): "
					+ SBStrUtils.__Global.IntToStr((int)__Global.GetEnvTrustedCertificates().Count)));
				AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)__Global.GetEnvTrustedCertificates(), true, (short)3);
				_TotalStoragesUsed += __Global.GetEnvTrustedCertificates().Count;
			}
			finally
			{
				__Global.GetEnvTrustedCertificates().EndRead();
			}

			__Global.GetEnvKnownCertificates().BeginRead();
			try
			{
				_this.GetDefaultLogger().AddLogEntry(("    - global known certificates provided by the caller (trusted: no): "
					+ SBStrUtils.__Global.IntToStr((int)__Global.GetEnvKnownCertificates().Count)));
				AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)__Global.GetEnvKnownCertificates(), false, (short)3);
				_TotalStoragesUsed += __Global.GetEnvKnownCertificates().Count;
			}
			finally
			{
				__Global.GetEnvKnownCertificates().EndRead();
			}
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		{
			// Each storage in FTrustedCertificates contributes candidates marked trusted.
			var _To = (int)FTrustedCertificates.Count - 1;
			i = 0;
			if (i <= _To)
				do
				{
					_this.GetDefaultLogger().AddLogEntry(("    - explicitly trusted certificates provided by the caller (trusted: yes): "
						+ SBStrUtils.__Global.IntToStr((int)(FTrustedCertificates[i] as TElCustomCertStorage).Count)));
					AddIssuerCertificates(ref _paramRecord, FTrustedCertificates[i] as TElCustomCertStorage, true, (short)3);
					_TotalStoragesUsed += (FTrustedCertificates[i] as TElCustomCertStorage).Count;
					i++;
				}
				while (i != _To + 1);
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// A failure in the trusted-list lookup is swallowed unless DefaultExceptionHandler asks
		// for a rethrow, so the search goes on to the next source.
		if (FCheckTrustedLists)
		{
			try
			{
				_Trusted = false;
				_CA = SBTrustedList.__Global.TSLManager().FindCACertificate(_paramRecord.Certificate, FUseDefaultTrustedLists, FCustomTrustedLists, FOfflineMode, null,
					null, ValidityMoment, ref _Trusted);
				if (SBUtils.__Global.IsAlive(_CA))
				{
					_paramRecord.Res.Add(_CA, _Trusted, SBDateUtils.__Global.EmptyDateTime(), (short)5, true);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _this.InternalObjectID))
				{
					throw;
				}
			}
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		{
			var _To = (int)FKnownCertificates.Count - 1;
			i = 0;
			if (i <= _To)
				do
				{
					_this.GetDefaultLogger().AddLogEntry(("    - known certificates provided by the caller (trusted: no): "
						+ SBStrUtils.__Global.IntToStr((int)(FKnownCertificates[i] as TElCustomCertStorage).Count)));
					// FKnownCertificatesCertifiedTime is read at the same index, so it must have
					// at least as many entries as FKnownCertificates.
					AddIssuerCertificates(ref _paramRecord, FKnownCertificates[i] as TElCustomCertStorage, false, FKnownCertificatesCertifiedTime[i], (short)3);
					_TotalStoragesUsed += (FKnownCertificates[i] as TElCustomCertStorage).Count;
					i++;
				}
				while (i != _To + 1);
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		_this.GetDefaultLogger().AddLogEntry(("    - cached CA certificates (trusted: no): "
			+ SBStrUtils.__Global.IntToStr((int)FCachedCACertificates.Count)));
		AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)FCachedCACertificates, false, (short)0);
		_TotalStoragesUsed += FCachedCACertificates.Count;
		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		_this.GetDefaultLogger().AddLogEntry(("    - acquired trusted certificates (trusted: yes): "
			+ SBStrUtils.__Global.IntToStr((int)FAcquiredTrustedCertificates.Count)));
		// This store also receives certificates found through trust lists further below, which
		// lets later searches find them here as trusted.
		AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)FAcquiredTrustedCertificates, true, (short)5);
		_TotalStoragesUsed += FAcquiredTrustedCertificates.Count;
		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// Bit 1 of FSystemStoreFlags gates the Windows stores. Their trust flag follows
		// FIgnoreSystemTrust, while the CA store is always untrusted.
		if ((FUseSystemStorages) ? (FSystemStoreFlags & 1) == 1 : false)
		{
			_this.GetDefaultLogger().AddLogEntry(("    - Windows trusted certificates (trusted: " + SBUtils.__Global.SBBoolToYesNo(!FIgnoreSystemTrust)
				+ "): "
				+ SBStrUtils.__Global.IntToStr((int)FWinStorageTrust.Count)));
			AddIssuerCertificates(ref _paramRecord, (TElCustomCertStorage)FWinStorageTrust, !FIgnoreSystemTrust, (short)4);
			_TotalStoragesUsed += FWinStorageTrust.Count;
			_this.GetDefaultLogger().AddLogEntry(("    - Windows CA certificates (trusted: no): "
				+ SBStrUtils.__Global.IntToStr((int)FWinStorageCA.Count)));
			AddIssuerCertificates(ref _paramRecord, FWinStorageCA, false, (short)4);
			_TotalStoragesUsed += FWinStorageCA.Count;
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// Bit 2 gates the Apple stores, and the Apple CA store is skipped when
		// IntIsAppleKeychainIOS reports true.
		if ((FUseSystemStorages) ? (FSystemStoreFlags & 2) == 2 : false)
		{
			_this.GetDefaultLogger().AddLogEntry(("    - Apple trusted certificates (trusted: " + SBUtils.__Global.SBBoolToYesNo(!FIgnoreSystemTrust)
				+ "): "
				+ SBStrUtils.__Global.IntToStr((int)FAppleStorageTrust.Count)));
			AddIssuerCertificates(ref _paramRecord, FAppleStorageTrust, !FIgnoreSystemTrust, (short)4);
			_TotalStoragesUsed += FAppleStorageTrust.Count;
			if (!_this.IntIsAppleKeychainIOS())
			{
				_this.GetDefaultLogger().AddLogEntry(("    - Apple CA certificates (trusted: no): "
					+ SBStrUtils.__Global.IntToStr((int)FAppleStorageCA.Count)));
				AddIssuerCertificates(ref _paramRecord, FAppleStorageCA, false, (short)4);
				_TotalStoragesUsed += FAppleStorageCA.Count;
			}
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		if (FUseSystemStorages)
		{
			_this.GetDefaultLogger().AddLogEntry(("    - .NET Standard trusted certificates (trusted: " + SBUtils.__Global.SBBoolToYesNo(!FIgnoreSystemTrust)
				+ "): "
				+ SBStrUtils.__Global.IntToStr((int)FNetStdStorageTrust.Count)));
			AddIssuerCertificates(ref _paramRecord, FNetStdStorageTrust, !FIgnoreSystemTrust, (short)4);
			_TotalStoragesUsed += FNetStdStorageTrust.Count;
			_this.GetDefaultLogger().AddLogEntry(("    - .NET Standard CA certificates (trusted: no): "
				+ SBStrUtils.__Global.IntToStr((int)FNetStdStorageCA.Count)));
			AddIssuerCertificates(ref _paramRecord, FNetStdStorageCA, false, (short)4);
			_TotalStoragesUsed += FNetStdStorageCA.Count;
		}

		if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification ? _paramRecord.Res.Count
			> 0 : false)
		{
			return;
		}

		// The total only feeds the log line. It adds storage sizes, so a certificate held in
		// several storages counts more than once.
		_this.GetDefaultLogger().AddLogEntry(("  Total local certificates processed (duplicates possible): "
			+ SBStrUtils.__Global.IntToStr((int)_TotalStoragesUsed)));
		// Any local candidate ends the search here, whatever the cross-certification strategy is.
		if (_paramRecord.Res.Count > 0)
		{
			return;
		}

		_this.GetDefaultLogger().AddLogEntry("Failed to find any CA certificates locally, checking for its availability online");
		// Issuer access entries are read only when bit 8192 of Extensions.Included is set.
		if ((8192 & _paramRecord.Certificate.Extensions.Included) == 8192)
		{
			k = _paramRecord.Certificate.Extensions.AuthorityInformationAccess.Count;
			if (k > 0)
			{
				{
					var _To = k - 1;
					i = 0;
					if (i <= _To)
						do
						{
							Chosen = _paramRecord.Certificate.Extensions.AuthorityInformationAccess[i];
							// Only entries whose access method matches the CA-issuers OID constant
							// are considered. Others are passed over.
							if (SBBufferUtils.__Global.CompareContent(Chosen.AccessMethod, SBConstants.__Global.SB_OID_ACCESS_METHOD_CAISSUER))
							{
								Location = Chosen.AccessLocation;
								if (SBUtils.__Global.IsAlive(Location))
								{
									switch (Location.NameType)
									{
										case TSBGeneralName.gnUniformResourceIdentifier:
										{
											LocationStr = Location.UniformResourceIdentifier;
											break;
										}

										// A directory name is turned into a comma-separated DN
										// string with no leading separator, for example
										// "CN=Root,O=Example".
										case TSBGeneralName.gnDirectoryName:
										{
											_rdnConverter = new TElRDNConverter();
											_rdnConverter.Separator = ",";
											_rdnConverter.InsertSeparatorPrefix = false;
											try
											{
												LocationStr = _rdnConverter.SaveToDNString(Location.DirectoryName);
											}
											finally
											{
												_obj = _rdnConverter;
												SBUtils.__Global.FreeAndNil(ref _obj);
												_rdnConverter = (TElRDNConverter)_obj;
											}

											break;
										}

										// Other name types get an empty location, which makes the
										// retrieval step below skip the entry.
										default:
										{
											LocationStr = "";
											break;
										}
									}

									_this.GetDefaultLogger().AddLogEntry(("Online CA distribution point found: "
										+ LocationStr));
									// Locations listed in FIgnoredCAURLList are blanked out, so
									// they are logged but never fetched.
									if (FIgnoredCAURLList.IndexOf(LocationStr) >= 0)
									{
										_this.GetDefaultLogger().AddLogEntry("The point is included in the ignored locations list, skipping it");
										LocationStr = "";
									}

									if (LocationStr != "")
									{
										_CA = null;
										// The event may replace or clear _Retriever. The finally
										// block returns the original Retriever to
										// FCertificateRetrievers, not the replacement.
										Retriever = TakeCertificateRetriever(ref _paramRecord, Location.NameType, LocationStr);
										try
										{
											_Retriever = Retriever;
											_this.TriggerBeforeCertificateRetrieverUse(_paramRecord.Certificate, Location.NameType, LocationStr, ref _Retriever);
											if (SBUtils.__Global.IsAlive(_Retriever))
											{
												_this.GetDefaultLogger().AddLogEntry(("Retrieving CA certificate from " + LocationStr));
												try
												{
													// FCurrentValidationStack is set only for the length
													// of the retrieval call and is reset to null in the
													// finally block.
													FCurrentValidationStack = ValidationStack;
													try
													{
														_CA = _Retriever.RetrieveCertificate(_paramRecord.Certificate, Location.NameType, LocationStr);
														if (SBUtils.__Global.IsAlive(_CA))
														{
															try
															{
																_this.GetDefaultLogger().AddLogEntry(("CA certificate (" + __Global.GetCertIdentifierForLogger(_CA, false))
																	+ ") retrieved successfully from the distribution point "
																	+ LocationStr);
																_this.TriggerCACertificateRetrieved(_paramRecord.Certificate, Location.NameType, LocationStr, _CA);
																j = FCachedCACertificates.IndexOf(_CA);
																if (j < 0)
																{
																	j = FCachedCACertificates.Count;
																	FCachedCACertificates.Add(_CA, false, (TElCustomCryptoProvider)null);
																}

																// Res gets the FCachedCACertificates entry, not _CA,
																// which is released in the finally block below.
																_paramRecord.Res.Add(FCachedCACertificates[j], false, SBDateUtils.__Global.EmptyDateTime(), (short)5,
																	true);
																// The first location that yields a certificate ends
																// the search; later access entries are not tried.
																return;
															}
															finally
															{
																_obj = _CA;
																SBUtils.__Global.FreeAndNil(ref _obj);
																_CA = (TElX509Certificate)_obj;
															}
														}
													}
													finally
													{
														FCurrentValidationStack = null;
													}
												}
												catch (Exception E)
												{
													// A failed download is logged, and the loop goes on
													// to the next access entry unless the handler asks
													// for a rethrow.
													_this.GetDefaultLogger().AddLogEntry(("Failed to retrieve CA certificate due to exception: " + E.Message));
													if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _this.InternalObjectID))
													{
														throw;
													}
												}
											}
											else
											{
												_this.GetDefaultLogger().AddLogEntry("Could not find a proper retriever for location type, CA certificate can't be retrieved");
											}
										}
										finally
										{
											if (SBUtils.__Global.IsAlive(Retriever))
											{
												FCertificateRetrievers.Add(Retriever);
											}
										}
									}
								}
							}

							i++;
						}
						while (i != _To + 1);
				}
			}
		}

		if (_paramRecord.Res.Count > 0)
		{
			return;
		}

		// Stops when neither the Microsoft list nor any FKnownCTLs are set, or when FOfflineMode
		// is on, since trust lists are fetched online.
		if (!FUseMicrosoftCTL ? FKnownCTLs.Count == 0 : false)
		{
			return;
		}

		if (FOfflineMode)
		{
			return;
		}

		_this.GetDefaultLogger().AddLogEntry("Failed to find any CA certificates locally and online, trying the configured trust lists:");
		_CTLs = new TElStringList();
		try
		{
			// Builds a local copy of the list URLs, so adding the Microsoft URL leaves FKnownCTLs
			// unchanged. The pinned certificate is passed only along with that URL.
			_CTLs.Assign(FKnownCTLs);
			if (FUseMicrosoftCTL)
			{
				_CTLs.Add("http://ctldl.windowsupdate.com/msdownload/update/v3/static/trustedr/en/");
				_PinnedMSCTLCert = FPinnedMSCTLCert;
			}
			else
			{
				_PinnedMSCTLCert = null;
			}

			{
				var _To = (int)_CTLs.Count - 1;
				i = 0;
				if (i <= _To)
					do
					{
						_this.GetDefaultLogger().AddLogEntry(("- " + _CTLs[i]));
						i++;
					}
					while (i != _To + 1);
			}

			_CertCollection = new ArrayList();
			try
			{
				__Global.GetCTLManager().FindCACertificate(_CTLs, _paramRecord.Certificate, _CertCollection, _this, _PinnedMSCTLCert);
				{
					var _To = (int)_CertCollection.Count - 1;
					i = 0;
					if (i <= _To)
						do
						{
							_CA = _CertCollection[i] as TElX509Certificate;
							// Certificates found through trust lists are added as trusted. They
							// are also stored in FAcquiredTrustedCertificates unless IndexOf
							// already finds them.
							_paramRecord.Res.Add(_CA, true, SBDateUtils.__Global.EmptyDateTime(), (short)5, true);
							if (FAcquiredTrustedCertificates.IndexOf(_CA) < 0)
							{
								FAcquiredTrustedCertificates.Add(_CA, false);
							}

							i++;
						}
						while (i != _To + 1);
				}
			}
			finally
			{
				_obj = _CertCollection;
				SBUtils.__Global.FreeAndNil(ref _obj);
				_CertCollection = (ArrayList)_obj;
			}
		}
		finally
		{
			_obj = _CTLs;
			SBUtils.__Global.FreeAndNil(ref _obj);
			_CTLs = (TElStringList)_obj;
		}
	}
	finally
	{
		_obj = _CACert;
		SBUtils.__Global.FreeAndNil(ref _obj);
		_CACert = (ArrayList)_obj;
	}
}

/// <summary>
/// Linear search using Certificate.Equals. It returns the first matching index, or -1 for no match
/// or an empty storage. It takes no lock, so callers lock shared storages themselves, as
/// CertificateIsBlocked does for the environment list.
/// </summary>
protected internal int FindCertificateInStorage(TElX509Certificate Certificate, TElCustomCertStorage Storage)
{
	int i;
	int _Result = -1;
	{
		var _To = Storage.Count - 1;
		i = 0;
		if (i <= _To)
			do
			{
				if (Certificate.Equals(Storage[i]))
				{
					_Result = i;
					return _Result;
				}

				i++;
			}
			while (i != _To + 1);
	}

	return _Result;
}

/// <summary>
/// Like FindCertificateInStorage, but it takes the storage read lock itself and compares against
/// CertificateList entries. It returns the index, or -1.
/// </summary>
protected internal int FindCertificateInCache(TElX509Certificate Certificate, TElMemoryCertStorage Storage)
{
	int _Result = -1;
	Storage.BeginRead();
	try
	{
		var _To = Storage.Count - 1;
		for (int i = 0; i <= _To; i++)
		{
			if (Certificate.Equals(Storage.CertificateList[i] as TElX509Certificate))
			{
				_Result = i;
				return _Result;
			}
		}
	}
	finally
	{
		Storage.EndRead();
	}

	return _Result;
}

/// <summary>
/// Answers an OCSP certificate request through FindCertificate, using the current UTC time and no
/// additional storage. The trust flag and certified time it returns are dropped.
/// </summary>
protected internal void HandleOCSPCertNeeded(object Sender, TElCertificateLookup Lookup, ref TElX509Certificate Cert)
{
	TElX509CertificateValidator _this = this;
	bool _Trusted;
	DateTime _CertifiedTime;
	_CertifiedTime = default(DateTime);
	_Trusted = false;
	Cert = _this.FindCertificate(null, Lookup, SBDateUtils.__Global.DateTimeUtcNow(), ref _Trusted, ref _CertifiedTime);
}

/// <summary>
/// Checks blocked lists in order and returns true at the first hit: environment blocked
/// certificates, then each FBlockedCertificates storage, then the Windows blocked store when bit 1
/// is set. Apple stores are checked last, only with bit 2 set, system storages on and
/// IntIsAppleKeychainIOS false. There the answer comes from trust evaluation, not from plain
/// presence.
/// </summary>
protected internal bool CertificateIsBlocked(TElX509Certificate Certificate, DateTime ValidityMoment)
{
	TElX509CertificateValidator _this = this;
	TElAppleCertStorage _AppleTrustStore, _AppleCAStore;
	TElX509CertificateValidator _g;
	int k, n;
	bool _Result = false;
	if (FUseEnvStorages)
	{
		__Global.GetEnvBlockedCertificates().BeginRead();
		try
		{
			if (_this.FindCertificateInStorage(Certificate, __Global.GetEnvBlockedCertificates()) != -1)
			{
				_Result = true;
				return _Result;
			}
		}
		finally
		{
			__Global.GetEnvBlockedCertificates().EndRead();
		}
	}

	{
		var _To = FBlockedCertificates.Count - 1;
		n = 0;
		if (n <= _To)
			do
			{
				if (_this.FindCertificateInStorage(Certificate, FBlockedCertificates[n] as TElCustomCertStorage) != -1)
				{
					_Result = true;
					return _Result;
				}

				n++;
			}
			while (n != _To + 1);
	}

	// Unlike the Apple branch, this check does not look at FUseSystemStorages, only at whether the
	// store exists and at bit 1.
	if ((SBUtils.__Global.IsAlive(FWinStorageBlocked)) && (FSystemStoreFlags & 1) == 1)
	{
		if (_this.FindCertificateInStorage(Certificate, FWinStorageBlocked) != -1)
		{
			_Result = true;
			return _Result;
		}
	}

	if ((FSystemStoreFlags & 2) == 2)
	{
		if ((FUseSystemStorages) ? !_this.IntIsAppleKeychainIOS() : false)
		{
			_AppleTrustStore = null;
			_AppleCAStore = null;
			if (FAppleStorageTrust is TElAppleCertStorage)
			{
				_AppleTrustStore = FAppleStorageTrust as TElAppleCertStorage;
			}

			if (FAppleStorageCA is TElAppleCertStorage)
			{
				_AppleCAStore = FAppleStorageCA as TElAppleCertStorage;
			}

			// With shared system storages, Apple stores missing here are borrowed from the
			// template validator, unless that template is this same instance.
			if (__Global.G_UseSharedSystemStorages ? (!SBUtils.__Global.IsAlive(_AppleTrustStore)) || !SBUtils.__Global.IsAlive(_AppleCAStore) : false)
			{
				_g = __Global.GetCertificateValidatorTpl();
				if ((object)_g != (object)_this)
				{
					if ((!SBUtils.__Global.IsAlive(_AppleTrustStore)) && _g.FAppleStorageTrust is TElAppleCertStorage)
					{
						_AppleTrustStore = _g.FAppleStorageTrust as TElAppleCertStorage;
					}

					if ((!SBUtils.__Global.IsAlive(_AppleCAStore)) && _g.FAppleStorageCA is TElAppleCertStorage)
					{
						_AppleCAStore = _g.FAppleStorageCA as TElAppleCertStorage;
					}
				}
			}

			if (SBUtils.__Global.IsAlive(_AppleTrustStore))
			{
				k = _this.FindCertificateInStorage(Certificate, _AppleTrustStore);
				if (k != -1)
				{
					FLastEvResult = -1;
					FLastEvResultStr = "";
					// Polls every millisecond until FLastEvResult leaves -1. This method never
					// sets it, so it relies on the AppleStorageEvResult handler it passes in, or
					// other code, to do so. If EvaluateTrust returns false there is no wait and
					// the result stays false.
					if (_AppleTrustStore.EvaluateTrust(k, ValidityMoment, false, AppleStorageEvResult))
					do
					{
						global::System.Threading.Thread.Sleep(1);
					}
					while (FLastEvResult == -1);
					// An evaluation result of 1 means not blocked and 0 means blocked. Any other
					// value leaves the result false. Finding the certificate in the trust store
					// returns at once, so the CA store is checked only when the trust store has no
					// match.
					if (FLastEvResult == 1)
					{
						_Result = false;
					}
					else if (FLastEvResult == 0)
					{
						_Result = true;
					}

					return _Result;
				}
			}

			if (SBUtils.__Global.IsAlive(_AppleCAStore))
			{
				k = _this.FindCertificateInStorage(Certificate, _AppleCAStore);
				if (k != -1)
				{
					FLastEvResult = -1;
					FLastEvResultStr = "";
					if (_AppleCAStore.EvaluateTrust(k, ValidityMoment, false, AppleStorageEvResult))
					do
					{
						global::System.Threading.Thread.Sleep(1);
					}
					while (FLastEvResult == -1);
					if (FLastEvResult == 1)
					{
						_Result = false;
					}
					else if (FLastEvResult == 0)
					{
						_Result = true;
					}

					return _Result;
				}
			}
		}
	}

	return _Result;
}

/// <summary>
/// Caches the platform check in FIsAppleKeychainIOSFlag: 0 means not yet checked, 1 non-iOS, 2 iOS.
/// Only the first call queries SBAppleCommon.
/// </summary>
protected internal bool IntIsAppleKeychainIOS()
{
	TElX509CertificateValidator _this = this;
	if (FIsAppleKeychainIOSFlag == 0)
	{
		if (SBAppleCommon.__Global.IsAppleKeychainIOS())
		{
			if (SBDumper.__Global.Dumper() != null ? SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone : false)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator",
					"IntIsAppleKeychainIOS", "iOS");
			}

			FIsAppleKeychainIOSFlag = 2;
		}
		else
		{
			if (SBDumper.__Global.Dumper() != null ? SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone : false)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator",
					"IntIsAppleKeychainIOS", "Non-iOS");
			}

			FIsAppleKeychainIOSFlag = 1;
		}
	}

	// Any flag value other than 1 yields true.
	bool _Result = !(FIsAppleKeychainIOSFlag == 1);
	return _Result;
}

/// <summary>
/// Returns true only when Apple system trust evaluation reports 1. It returns false when bit 2 of
/// FSystemStoreFlags is clear, when no Apple trust store is available, or when evaluation cannot
/// start.
/// </summary>
protected internal bool IntCheckAppleSystemTrust(TElX509Certificate Certificate, DateTime ValidityMoment)
{
	TElX509CertificateValidator _this = this;
	TElX509CertificateValidator _g;
	TElAppleCertStorage AppleStore;
	bool _Result = false;
	if ((FSystemStoreFlags & 2) != 2)
	{
		return _Result;
	}

	AppleStore = null;
	if (FAppleStorageTrust is TElAppleCertStorage)
	{
		AppleStore = FAppleStorageTrust as TElAppleCertStorage;
	}

	// With shared system storages, a missing own trust store falls back to the template
	// validator's store, as in CertificateIsBlocked.
	if (__Global.G_UseSharedSystemStorages ? AppleStore == null : false)
	{
		_g = __Global.GetCertificateValidatorTpl();
		if (_g.FAppleStorageTrust is TElAppleCertStorage)
		{
			AppleStore = _g.FAppleStorageTrust as TElAppleCertStorage;
		}
	}

	if (AppleStore == null)
	{
		if (SBDumper.__Global.Dumper() != null ? SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone : false)
		{
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlError, _this.InternalObjectID, "Base", "SBCertValidator", "TElX509CertificateValidator",
				"IntCheckAppleSystemTrust", "FAppleStorageTrust is not TElAppleCertStorage instance");
		}

		return _Result;
	}

	FLastEvResult = -1;
	FLastEvResultStr = "";
	_this.GetDefaultLogger().AddLogEntry("Starting system trust evaluation");
	// The same polling rule applies as in CertificateIsBlocked. FLastEvResultStr is logged once
	// the wait ends.
	if (AppleStore.EvaluateTrust(Certificate, ValidityMoment, false, AppleStorageEvResult))
	{
		do
		{
			global::System.Threading.Thread.Sleep(1);
		}
		while (FLastEvResult == -1);
		_Result = FLastEvResult == 1;
		_this.GetDefaultLogger().AddLogEntry(FLastEvResultStr);
	}
	else
	{
		_this.GetDefaultLogger().AddLogEntry("System trust evaluation start failed");
	}

	return _Result;
}
}

}
