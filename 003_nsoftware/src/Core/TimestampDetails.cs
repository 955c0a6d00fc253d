/*
 * Holds one timestamp's data and the outcome of validating it. AssignTSPInfo loads the token
 * fields from a TSP client result and clears any earlier validation. UpdateChainValidationResult
 * then records the chain result, appends the validator's log, gathers the certificates, CRLs and
 * OCSP responses the validator used, and decides ContainsLongTermInfo. When PolicyRef holds a
 * ValidationSession, that session handles trusted-list checking and the long-term check. ResetAll
 * and ResetValidation restore defaults at two levels, and the properties forward to the Get/Set
 * methods.
 */
using System;

namespace Core
{
 	[ParamInfoAttribute("TimestampInfo", 1798, "")]
	public class TimestampDetails : CloneableItem
	{
		/// <summary>
		/// Set through the Policy property; only a ValidationSession value changes behaviour,
		/// inside UpdateChainValidationResult.
		/// </summary>
		protected internal object PolicyRef;
		protected internal string EntityName;
		protected internal string ParentName;
		protected internal byte[] CmsBytes;
		protected internal string HashAlgorithmName;
		protected internal byte[] SerialNumberBytes;
		protected internal System.DateTime TimeValue;
		protected internal string TsaNameValue;
		/// <summary>
		/// Kept in microseconds as computed by AssignTSPInfo, and 0 when the token gives no
		/// accuracy.
		/// </summary>
		protected internal long AccuracyValue;
		/// <summary>
		/// Starts at 3 and returns to 3 on ResetValidation; UpdateChainValidationResult treats 3 as
		/// ruling out long-term info.
		/// </summary>
		protected internal int ChainValidationResult;
		protected internal int ChainDetails;
		protected internal int TimestampType;
		/// <summary>
		/// Starts at 1; only the value 0 lets ContainsLongTermInfo become true.
		/// </summary>
		protected internal int ValidationResult;
		protected internal string ValidationLogText;
		protected internal string IssuerRdn;
		protected internal byte[] SignerSerialNumber;
		protected internal byte[] SignerSubjectKeyId;
		protected internal bool ContainsLongTermInfo;
		/// <summary>
		/// Holds -1 when no certificate index is set; the constructor, ResetAll and AssignTSPInfo
		/// all use that value.
		/// </summary>
		protected internal int CertIndex;
		/// <summary>
		/// These lists are passed with the three collections to
		/// ValidationSession.ContainsAllRequired and are emptied on reset and on disposal.
		/// </summary>
		protected internal int[] ChainIndexList;
		protected internal int[] CrlIndexList;
		protected internal int[] OcspIndexList;
		/// <summary>
		/// Created once in the constructor; ResetValidation clears them but keeps the same objects,
		/// and DisposeManaged releases them.
		/// </summary>
		protected internal CertificateList2 CertificateItems;
		protected internal CrlList CrlItems;
		protected internal OcspResponseList OcspItems;

		/// <summary>
		/// A null source also fails the type test, so it takes the same path as a wrong type. Array
		/// fields are assigned by reference, so both objects share those arrays. PolicyRef, the
		/// index lists and the three collections are not copied, and base.CopyFrom runs after the
		/// fields.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if ( !( source is TimestampDetails) )
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			CmsBytes = ((TimestampDetails) source).CmsBytes;
			HashAlgorithmName = ((TimestampDetails) source).HashAlgorithmName;
			SerialNumberBytes = ((TimestampDetails) source).SerialNumberBytes;
			TimeValue = ((TimestampDetails) source).TimeValue;
			TsaNameValue = ((TimestampDetails) source).TsaNameValue;
			AccuracyValue = ((TimestampDetails) source).AccuracyValue;
			ChainDetails = ((TimestampDetails) source).ChainDetails;
			ChainValidationResult = ((TimestampDetails) source).ChainValidationResult;
			TimestampType = ((TimestampDetails) source).TimestampType;
			ValidationResult = ((TimestampDetails) source).ValidationResult;
			ValidationLogText = ((TimestampDetails) source).ValidationLogText;
			IssuerRdn = ((TimestampDetails) source).IssuerRdn;
			SignerSerialNumber = ((TimestampDetails) source).SignerSerialNumber;
			SignerSubjectKeyId = ((TimestampDetails) source).SignerSubjectKeyId;
			ContainsLongTermInfo = ((TimestampDetails) source).ContainsLongTermInfo;
			CertIndex = ((TimestampDetails) source).CertIndex;
			ParentName = ((TimestampDetails) source).ParentName;
			EntityName = ((TimestampDetails) source).EntityName;
			base.CopyFrom( source);
		}

		public override CloneableItem NewInstance()
		{
			CloneableItem result = new TimestampDetails();

			return result;
		}

		/// <summary>
		/// Combines ParentName and EntityName through TspHelpers.JoinWithSeparator, with the parent
		/// first.
		/// </summary>
		public string GetEntityLabel()
		{
			string result = TspHelpers.JoinWithSeparator( ParentName, EntityName);

			return result;
		}

		public string GetParentName()
		{
			string result = ParentName;

			return result;
		}

		public void SetParentName(string value)
		{
			ParentName = value;
		}

		public byte[] GetCmsBytes()
		{
			byte[] result = CmsBytes;

			return result;
		}

		/// <summary>
		/// Passes the value through CloneBytes, whereas AssignTSPInfo stores Info.CMS as it
		/// arrives; SetSerialNumber follows the same pattern.
		/// </summary>
		public void SetCmsBytes(byte[] value)
		{
			CmsBytes = ValueUtilities.CloneBytes( value);
		}

		public string GetHashAlgorithm()
		{
			string result = HashAlgorithmName;

			return result;
		}

		public void SetHashAlgorithm(string value)
		{
			HashAlgorithmName = value;
		}

		public byte[] GetSerialNumber()
		{
			byte[] result = SerialNumberBytes;

			return result;
		}

		public void SetSerialNumber(byte[] value)
		{
			SerialNumberBytes = ValueUtilities.CloneBytes( value);
		}

		public string GetTimeString()
		{
			string result = ValueUtilities.FormatDateTime( TimeValue);

			return result;
		}

		/// <summary>
		/// Parsed with ParseDateTime; GetTimeString formats the value back with FormatDateTime.
		/// </summary>
		public void SetTimeString(string value)
		{
			TimeValue = ValueUtilities.ParseDateTime( value);
		}

		public string GetTsaName()
		{
			string result = TsaNameValue;

			return result;
		}

		public void SetTsaName(string value)
		{
			TsaNameValue = value;
		}

		public long GetAccuracy()
		{
			long result = AccuracyValue;

			return result;
		}

		public void SetAccuracy(long value)
		{
			AccuracyValue = value;
		}

		public int GetTimestampType()
		{
			int result = TimestampType;

			return result;
		}

		public void SetTimestampType([LabelAttribute("TimestampTypeEnum")] int value)
		{
			TimestampType = value;
		}

		public int GetValidationResult()
		{
			int result = ValidationResult;

			return result;
		}

		public void SetValidationResult([LabelAttribute("SignatureValidity")] int value)
		{
			ValidationResult = value;
		}

		public int GetChainValidationResult()
		{
			int result = ChainValidationResult;

			return result;
		}

		public void SetChainValidationResult([LabelAttribute("ChainValidity")] int value)
		{
			ChainValidationResult = value;
		}

		public int GetChainValidationDetails()
		{
			int result = ChainDetails;

			return result;
		}

		public void SetChainValidationDetails(int value)
		{
			ChainDetails = value;
		}

		public string GetValidationLog()
		{
			string result = ValidationLogText;

			return result;
		}

		public void SetValidationLog(string value)
		{
			ValidationLogText = value;
		}

		public bool GetContainsLongTermInfo()
		{
			bool result = ContainsLongTermInfo;

			return result;
		}

		public int GetCertificateIndex()
		{
			int result = CertIndex;

			return result;
		}

		public void SetCertificateIndex(int value)
		{
			CertIndex = value;
		}

		/// <summary>
		/// The defaults equal those of ResetAll followed by ResetValidation, except that the
		/// collections are created here rather than cleared. The index lists start out null and are
		/// sized to zero by ResizeInts.
		/// </summary>
		public TimestampDetails()
		{
			PolicyRef = null;
			CmsBytes = ValueUtilities.EmptyBytes();
			HashAlgorithmName = "";
			SerialNumberBytes = ValueUtilities.EmptyBytes();
			TimeValue = ValueUtilities.ZeroDate();
			TsaNameValue = "";
			AccuracyValue = 0L;
			ChainValidationResult = 3;
			ChainDetails = 0;
			TimestampType = 0;
			ValidationResult = 1;
			ValidationLogText = "";
			IssuerRdn = "";
			SignerSerialNumber = ValueUtilities.EmptyBytes();
			SignerSubjectKeyId = ValueUtilities.EmptyBytes();
			ContainsLongTermInfo = false;
			CertIndex = -1;
			ParentName = "";
			EntityName = "";
			ChainIndexList = ValueUtilities.ResizeInts(ChainIndexList, 0);
			CrlIndexList = ValueUtilities.ResizeInts(CrlIndexList, 0);
			OcspIndexList = ValueUtilities.ResizeInts(OcspIndexList, 0);
			CertificateItems = new CertificateList2();
			CrlItems = new CrlList();
			OcspItems = new OcspResponseList();
		}

		/// <summary>
		/// Empties the index lists, then releases each collection through an object variable,
		/// because DisposeAndNull takes an object by reference. base.DisposeManaged runs last.
		/// </summary>
		public override void DisposeManaged()
		{
			ChainIndexList = ValueUtilities.ResizeInts(ChainIndexList, 0);
			CrlIndexList = ValueUtilities.ResizeInts(CrlIndexList, 0);
			OcspIndexList = ValueUtilities.ResizeInts(OcspIndexList, 0);
			object item = CertificateItems;
			ValueUtilities.DisposeAndNull( ref item);
			CertificateItems = (CertificateList2) item;
			item = CrlItems;
			ValueUtilities.DisposeAndNull( ref item);
			CrlItems = (CrlList) item;
			item = OcspItems;
			ValueUtilities.DisposeAndNull( ref item);
			OcspItems = (OcspResponseList) item;
			base.DisposeManaged();
		}

		/// <summary>
		/// Clears the token fields and index lists, then lets ResetValidation clear the validation
		/// state. PolicyRef and the collection objects themselves are kept.
		/// </summary>
		public void ResetAll()
		{
			TimestampDetails __this = this;

			CmsBytes = ValueUtilities.EmptyBytes();
			HashAlgorithmName = "";
			SerialNumberBytes = ValueUtilities.EmptyBytes();
			TimeValue = ValueUtilities.ZeroDate();
			TsaNameValue = "";
			AccuracyValue = 0L;
			TimestampType = 0;
			IssuerRdn = "";
			SignerSerialNumber = ValueUtilities.EmptyBytes();
			SignerSubjectKeyId = ValueUtilities.EmptyBytes();
			ParentName = "";
			EntityName = "";
			CertIndex = -1;
			ChainIndexList = ValueUtilities.ResizeInts(ChainIndexList, 0);
			CrlIndexList = ValueUtilities.ResizeInts(CrlIndexList, 0);
			OcspIndexList = ValueUtilities.ResizeInts(OcspIndexList, 0);
			__this.ResetValidation();
		}

		/// <summary>
		/// Clears the collections' contents instead of replacing them, so references already handed
		/// out by Certificates, Crls and Ocsps remain the same objects, now empty.
		/// </summary>
		public void ResetValidation()
		{
			ValidationLogText = "";
			ChainValidationResult = 3;
			ChainDetails = 0;
			ValidationResult = 1;
			ContainsLongTermInfo = false;
			CertificateItems.Clear();
			CrlItems.Clear();
			OcspItems.Clear();
		}

		/// <summary>
		/// The validity goes through ConvertCertificateValidity and the reason through
		/// PassThroughInt. ValidationResult is read below but not set here, so the signature result
		/// must be stored before this call. With the default value 1, ContainsLongTermInfo ends
		/// false.
		/// </summary>
		public void UpdateChainValidationResult(SBCertValidator.TElX509CertificateValidator ACertValidator, SBX509.TSBCertificateValidity AValidity, int AReason)
		{
			ChainValidationResult = CryptoHelpers.ConvertCertificateValidity( AValidity);
			ChainDetails = CryptoHelpers.PassThroughInt( AReason);
			// With a validator, its log text is appended to ValidationLogText, so repeated calls
			// build the text up. Its logger is then reset, and the certificates, CRLs and OCSP
			// responses it used are copied into this object's collections.
			if ( StreamUtils.IsNotNull( ACertValidator) )
			{
				ValidationLogText += ACertValidator.InternalLogger.Log.Text;
				ACertValidator.InternalLogger.Reset();
				StorageCopier.CopyCertificates( ( (SBCustomCertStorage.TElCustomCertStorage)(ACertValidator.UsedCertificates) ), CertificateItems, false);
				StorageCopier.CopyCRLs( ( (SBCRLStorage.TElCustomCRLStorage)(ACertValidator.UsedCRLs) ), CrlItems, false, false);
				StorageCopier.CopyOCSPs( ACertValidator.UsedOCSPResponses, OcspItems, false, false);
			}
			int _i, _lastIndex;
			// When the policy is a ValidationSession with TrustedListCheck set, each collected
			// certificate is handed to AddEmbeddedCertificate.
			if ( ( (PolicyRef is ValidationSession) && ( (PolicyRef as ValidationSession).TrustedListCheck) ) )
			{
				// The loop covers indexes 0 to Count-1. With 3 certificates, _lastIndex is 2 and
				// is raised to 3, so the body runs for 0, 1 and 2; with none, _lastIndex is -1 and
				// the body is skipped.
				_lastIndex = CertificateItems.Count - 1;
				_i = 0;
				if (_i <= _lastIndex)
				{
					_lastIndex = _lastIndex + 1;
					do
					{
						(PolicyRef as ValidationSession).AddEmbeddedCertificate( CertificateItems.GetItem2( _i) );
						_i = _i + 1;
					} while (!(_i == _lastIndex));
				}
			}
			// Long-term info needs ValidationResult 0 and a chain result other than 3; failing
			// either ends the method here.
			ContainsLongTermInfo = ValidationResult == 0 && !(ChainValidationResult == 3);
			if ( !(ContainsLongTermInfo) )
			{
				return;
			}
			// A ValidationSession judges the collections together with the index lists.
			if ( PolicyRef is ValidationSession )
			{
				ContainsLongTermInfo = ( (PolicyRef as ValidationSession).ContainsAllRequired(CertificateItems, ChainIndexList, CrlItems, CrlIndexList, OcspItems, OcspIndexList) );
			}
			else
			{
				// Without a session, every certificate, CRL and OCSP response must have a source
				// value of 1 or 2. The first one that does not sets the flag false and returns.
				// Empty collections pass, so the flag stays true when nothing was collected.
				_lastIndex = CertificateItems.Count - 1;
				_i = 0;
				if (_i <= _lastIndex)
				{
					_lastIndex = _lastIndex + 1;
					do
					{
						if ( !(CertificateItems.GetItem2( _i) .SourceOrigin == 1) && !(CertificateItems.GetItem2( _i) .SourceOrigin == 2) )
						{
							ContainsLongTermInfo = false;
							return;
						}
						_i = _i + 1;
					} while (!(_i == _lastIndex));
				}
				_lastIndex = CrlItems.Count - 1;
				_i = 0;
				if (_i <= _lastIndex)
				{
					_lastIndex = _lastIndex + 1;
					do
					{
						if ( !(CrlItems.GetCrl( _i) .Source == 1) && !(CrlItems.GetCrl( _i) .Source == 2) )
						{
							ContainsLongTermInfo = false;
							return;
						}
						_i = _i + 1;
					} while (!(_i == _lastIndex));
				}
				_lastIndex = OcspItems.Count - 1;
				_i = 0;
				if (_i <= _lastIndex)
				{
					_lastIndex = _lastIndex + 1;
					do
					{
						if ( !(OcspItems.GetResponse( _i) .GetSource() == 1) && !(OcspItems.GetResponse( _i) .GetSource() == 2) )
						{
							ContainsLongTermInfo = false;
							return;
						}
						_i = _i + 1;
					} while (!(_i == _lastIndex));
				}
			}
		}

		/// <summary>
		/// A null Info leaves the object unchanged. The CMS and serial number arrays are stored as
		/// Info returns them. Entity names and index lists are cleared, and ResetValidation drops
		/// any earlier validation result and collected items.
		/// </summary>
		public void AssignTSPInfo(SBTSPClient.TElClientTSPInfo Info)
		{
 			TimestampDetails __this = this;

			if ( !StreamUtils.IsNotNull (Info) )
			{
				return;
			}
			CmsBytes = Info.CMS;
			HashAlgorithmName = CryptoHelpers.GetHashAlgorithmName( Info.HashAlgorithm);
			SerialNumberBytes = Info.SerialNumber;
			TimeValue = Info.Time;
			// The TSA name is kept only when it is set, not empty and of the URI kind; any other
			// name form yields an empty string.
			if ( Info.TSANameSet && !(Info.TSAName.IsEmpty) )
			{
				if ( Info.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier )
				{
					TsaNameValue = Info.TSAName.UniformResourceIdentifier;
				}
				else
				{
					TsaNameValue = "";
				}
			}
			else
			{
				TsaNameValue = "";
			}
			if ( Info.AccuracySet )
			{
				// Converts to microseconds: 1 s, 500 ms and 20 µs give 1,000,000 + 500,000 + 20 =
				// 1,500,020.
				AccuracyValue = Info.AccuracySec * 1000000 + Info.AccuracyMilli * 1000 + Info.AccuracyMicro;
			}
			else
			{
				AccuracyValue = 0L;
			}
			IssuerRdn = Info.GetSignerIssuerRDN();
			SignerSerialNumber = Info.GetSignerSerialNumber();
			SignerSubjectKeyId = Info.GetSignerSubjectKeyIdentifier();
			ParentName = "";
			EntityName = "";
			CertIndex = -1;
			ChainIndexList = ValueUtilities.ResizeInts(ChainIndexList, 0);
			CrlIndexList = ValueUtilities.ResizeInts(CrlIndexList, 0);
			OcspIndexList = ValueUtilities.ResizeInts(OcspIndexList, 0);
			__this.ResetValidation();
		}

		public void SetTime(System.DateTime value)
		{
			TimeValue = value;
		}

		/// <summary>
		/// Maps the native type to this class's codes: content identifier 3, content reference 4,
		/// ESS signing time 5, CMS auth timestamp 6, signature timestamp v1 7, v2 8 and ESC
		/// timestamp v1 9. Any other value gives 0.
		/// </summary>
		public void SetNativeTimestampType(SBCMS.TSBCMSTimestampType NativeValue)
		{
			SBCMS.TSBCMSTimestampType nativeType = SBCMS.TSBCMSTimestampType.cttIetfContentIdentifier;
			nativeType = NativeValue;
			if ( nativeType == SBCMS.TSBCMSTimestampType.cttIetfContentIdentifier )
			{
				TimestampType = 3;
			}
			else
			{
				if ( nativeType == SBCMS.TSBCMSTimestampType.cttIetfContentReference )
				{
					TimestampType = 4;
				}
				else
				{
					if ( nativeType == SBCMS.TSBCMSTimestampType.cttCMSAuthTimestamp )
					{
						TimestampType = 6;
					}
					else
					{
						if ( nativeType == SBCMS.TSBCMSTimestampType.cttCMSSigTimestampV1 )
						{
							TimestampType = 7;
						}
						else
						{
							if ( nativeType == SBCMS.TSBCMSTimestampType.cttCMSSigTimestampV2 )
							{
								TimestampType = 8;
							}
							else
							{
								if ( nativeType == SBCMS.TSBCMSTimestampType.cttEscTimeStampV1 )
								{
									TimestampType = 9;
								}
								else
								{
									if ( nativeType == SBCMS.TSBCMSTimestampType.cttESSSigningTime )
									{
										TimestampType = 5;
									}
									else
									{
										TimestampType = 0;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Searches by subject key identifier when a non-empty one is stored, and otherwise by
		/// issuer RDN and serial number. It returns the first match from KnownCerts, or null when
		/// FindFirst gives -1. The finally block releases the lookup object even when the search
		/// throws.
		/// </summary>
		public SBX509.TElX509Certificate FindNativeSignerCertificate(SBCustomCertStorage.TElCustomCertStorage KnownCerts)
		{
			SBCustomCertStorage.TElCertificateLookup lookup;
			int index;
			SBX509.TElX509Certificate result = null;
			lookup = new SBCustomCertStorage.TElCertificateLookup(null);
			try
			{
				lookup.Criteria = 0;
				lookup.Options = 0;
				if ( ( (SignerSubjectKeyId != null) && ( ((System.Array) SignerSubjectKeyId).Length > 0) ) )
				{
					lookup.SubjectKeyIdentifier = SignerSubjectKeyId;
					lookup.Criteria = 128;
				}
				else
				{
					lookup.IssuerRDN.LoadFromDNString( IssuerRdn, true);
					lookup.SerialNumber = SignerSerialNumber;
					lookup.Criteria = 1025;
					lookup.Options = 3;
				}
				index = KnownCerts.FindFirst(lookup);
				if ( index != -1 )
				{
					result = KnownCerts[index];
				}
			}
			finally
			{
				object lookupObject = lookup;
				ValueUtilities.DisposeAndNull( ref lookupObject);
				lookup = (SBCustomCertStorage.TElCertificateLookup) lookupObject;
			}
			return result;
		}

		/// <summary>
		/// Compares only the CMS bytes, through CompareMem; no other field takes part.
		/// </summary>
		public bool SameTimestamp(SBTSPClient.TElClientTSPInfo Info)
		{
			bool result = SBBufferUtils.__Global.CompareMem( Info.CMS, CmsBytes);

			return result;
		}

		/// <summary>
		/// These properties forward to the Get/Set methods, so the CloneBytes copying in the byte
		/// setters and the parsing in the Time setter apply through them too.
		/// </summary>
		public long Accuracy
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetAccuracy();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetAccuracy(value);
			}
		}


		public byte[] Bytes
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetCmsBytes();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetCmsBytes(value);
			}
		}


		public int CertificateIndex
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetCertificateIndex();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetCertificateIndex(value);
			}
		}


		/// <summary>
		/// Read-only: only UpdateChainValidationResult sets it true, and resets clear it.
		/// </summary>
		public bool LongTermInfo
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetContainsLongTermInfo();
			}
		}


		public object Policy
		{
			get
			{
				return this.PolicyRef;
			}
			set
			{
				this.PolicyRef = value;
			}
		}


		public string EntityLabel
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetEntityLabel();
			}
		}


		public string ParentEntity
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetParentName();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetParentName(value);
			}
		}


		public string HashAlgorithm
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetHashAlgorithm();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetHashAlgorithm(value);
			}
		}


		public byte[] SerialNumber
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetSerialNumber();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetSerialNumber(value);
			}
		}


		public string Time
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetTimeString();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetTimeString(value);
			}
		}


		public string TsaName
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetTsaName();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetTsaName(value);
			}
		}

		/// <summary>
		/// These expose the signer identifiers that AssignTSPInfo stores and
		/// FindNativeSignerCertificate searches with, and have no setters.
		/// </summary>
		public string SignerIssuerRdn
		{
			get
			{
				return this.IssuerRdn;
			}
		}

		public byte[] SignerSerialNumber2
		{
			get
			{
				return this.SignerSerialNumber;
			}
		}

		public byte[] SignerKeyId
		{
			get
			{
				return this.SignerSubjectKeyId;
			}
		}


		[LabelAttribute("TimestampTypeEnum")]
		public int TimestampTypeCode
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetTimestampType();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetTimestampType(value);
			}
		}


		[LabelAttribute("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetValidationResult();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetValidationResult(value);
			}
		}


		[LabelAttribute("ChainValidity")]
		public int ChainValidityCode
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetChainValidationResult();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetChainValidationResult(value);
			}
		}


		public int ChainValidationDetails
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetChainValidationDetails();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetChainValidationDetails(value);
			}
		}


		public string ValidationLog
		{
			get
			{
				TimestampDetails __this = this;
				return __this.GetValidationLog();
			}
			set
			{
				TimestampDetails __this = this;
				__this.SetValidationLog(value);
			}
		}


		/// <summary>
		/// The setters store the caller's array itself, so later changes by the caller are seen
		/// here and by ContainsAllRequired.
		/// </summary>
		public int[] ChainIndexes
		{
			get
			{
				return this.ChainIndexList;
			}
			set
			{
				this.ChainIndexList = value;
			}
		}


		public int[] CrlIndexes
		{
			get
			{
				return this.CrlIndexList;
			}
			set
			{
				this.CrlIndexList = value;
			}
		}


		public int[] OcspIndexes
		{
			get
			{
				return this.OcspIndexList;
			}
			set
			{
				this.OcspIndexList = value;
			}
		}


		/// <summary>
		/// Returns the live collection, whose contents change when UpdateChainValidationResult or
		/// ResetValidation runs.
		/// </summary>
		public CertificateList2 Certificates
		{
			get
			{
				return this.CertificateItems;
			}
		}


		public CrlList Crls
		{
			get
			{
				return this.CrlItems;
			}
		}


		public OcspResponseList Ocsps
		{
			get
			{
				return this.OcspItems;
			}
		}


	}

}
