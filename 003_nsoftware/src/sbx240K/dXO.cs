/*
 * Converts signature-validation results from the office security layer into small integer codes,
 * reads signature-line properties of an OpenXML document by configuration name, and reports a
 * document's format code and type string. It also defines TElKMIPObject, a copyable record of key
 * attributes. The static helpers in KMIPProps keep no state and do not call each other.
 * TElKMIPObject keeps its data in protected fields, and the SpecialName accessors and the
 * ObjectType property only forward to its Get/Set methods.
 */
using System;
using System.Runtime.CompilerServices;

namespace sbx240K
{
	internal sealed class KMIPProps
	{
		/// <summary>
		/// Error code used both when a signature-line index is out of range and when an unexpected
		/// exception is converted in GetSignatureAttribute.
		/// </summary>
		private const int ErrorInvalidValue = 1048580;

		/// <summary>
		/// All six ValidationStatus2Int overloads share one scale: 0 for success, 2 for any failed
		/// or invalid outcome, 3 for a missing certificate, and 4 for every status not listed. None
		/// of them returns 1.
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsSuccess:
					return 0;
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsFailed:
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsTimestampCertificateInvalid:
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsTimestampInvalid:
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsCertificateInvalid:
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsSignatureInvalid:
					return 2;
				case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.xsvsCertificateNotFound:
					return 3;
				default:
					return 4;
			}
		}

		/// <summary>
		/// Same scale as the OpenXML overload, applied to binary-format signature statuses. The
		/// timestamp and certificate problems count as failures (2), not as a missing certificate
		/// (3).
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsSuccess:
					return 0;
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsFailed:
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsTimestampCertificateInvalid:
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsTimestampInvalid:
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsCertificateInvalid:
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsSignatureInvalid:
					return 2;
				case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.bsvsCertificateNotFound:
					return 3;
				default:
					return 4;
			}
		}

		/// <summary>
		/// OpenDocument signatures have no timestamp statuses here; version-info and signature
		/// verification failures both map to the failure code 2.
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.osvsSuccess:
					return 0;
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.osvsFailed:
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.osvsVersionInfoVerificationFailed:
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.osvsSignatureVerificationFailed:
					return 2;
				case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.osvsCertificateNotFound:
					return 3;
				default:
					return 4;
			}
		}

		/// <summary>
		/// Part statuses have no certificate case, so only 0, 2 or 4 can come back. A missing,
		/// corrupted, excessive or unsupported part counts as a failure.
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.xpvsSuccess:
					return 0;
				case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.xpvsMissing:
				case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.xpvsCorrupted:
				case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.xpvsExcessive:
				case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.xpvsUnsupported:
					return 2;
				default:
					return 4;
			}
		}

		/// <summary>
		/// An extra entry (beaExtra) is sent to 4 explicitly, the same value as the default branch,
		/// rather than to the failure code 2.
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.beaSuccess:
					return 0;
				case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.beaMissing:
				case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.beaMismatch:
				case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.beaUnsupported:
					return 2;
				case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.beaExtra:
					return 4;
				default:
					return 4;
			}
		}

		/// <summary>
		/// OpenDocument entry statuses use the same split as binary entries: missing, mismatched or
		/// unsupported entries are failures and any other status lands on 4.
		/// </summary>
		public static int ValidationStatus2Int(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus pStatus)
		{
			switch (pStatus)
			{
				case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oeaSuccess:
					return 0;
				case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oeaMissing:
				case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oeaMismatch:
				case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.oeaUnsupported:
					return 2;
				default:
					return 4;
			}
		}

		/// <summary>
		/// Returns one signature-line property of an OpenXML document as a string formatted by the
		/// default TypeInfo. The name may carry an index that selects the signature line; without
		/// an index, the first line is used.
		/// </summary>
		public static string GetSignatureAttribute(SBOffice.TElOfficeDocument AODoc, string aName)
		{
			string Result = default(string);
			try
			{
				// SignatureLineCount is handled before any index parsing because it describes the
				// whole document. A null document, or one without an OpenXML part, reports 0
				// instead of failing.
				if (SBStrUtils.__Global.StringEquals(aName, "SignatureLineCount", true))
				{
					if ((Helpers.Assigned(AODoc) == false)	|| (Helpers.Assigned(AODoc.OpenXMLDocument) == false))
						Result = SBProps.TypeInfo.GetDefault().FormatValue((long)0);
					else
						Result = SBProps.TypeInfo.GetDefault().FormatValue((long)(AODoc.OpenXMLDocument.SignatureLineCount));
					return Result;
				}
				// Every other name needs a signature line, so without an OpenXML document the
				// result is the formatted empty string rather than an error, even for a name that
				// is not recognized.
				if ((Helpers.Assigned(AODoc) == false)	|| (Helpers.Assigned(AODoc.OpenXMLDocument) == false))
				{
					Result = SBProps.TypeInfo.GetDefault().FormatValue("");
					return Result;
				}
				string LPropNS;
				int LPropIndex;
				// An indexed name is split into its base name and its index, and only the base
				// name is compared below.
				if (Globals.IsIndexedName(aName) == true)
				{
					LPropNS = Globals.GetIndexedBaseName(aName);
					LPropIndex = Globals.GetIndexedIndex(aName);
				}
				else
				{
					LPropNS = aName;
					LPropIndex = 0;
				}
				// The index must lie in 0..SignatureLineCount-1. With 3 lines, index 2 is accepted
				// and index 3 raises; with no lines, even the default index 0 raises.
				if (LPropIndex < 0 || LPropIndex >= AODoc.OpenXMLDocument.SignatureLineCount)
					Globals.RaiseError(ErrorInvalidValue, "Property index out of bound");
				SBOffice.TElOfficeOpenXMLSignatureLine LSignatureLine = AODoc.OpenXMLDocument[LPropIndex];
				// Each recognized name formats one property of the selected line.
				// SignatureLineSigned reports whether a signature handler is attached. An
				// unrecognized name raises a configuration error that quotes the full name as
				// given, index included.
				if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineAllowComments", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.AllowComments);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineAdditionalSignatureInfo", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.AdditionalSignatureInfo);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineID", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.ID);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineImageData", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.ImageData);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSignatureProviderId", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SignatureProviderId);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSignatureProviderUrl", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SignatureProviderUrl);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineShowSignDate", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.ShowSignDate);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSigningInstructions", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SigningInstructions);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSuggestedSigner", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SuggestedSigner);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSuggestedSigner2", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SuggestedSigner2);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSuggestedSignerEmail", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(LSignatureLine.SuggestedSignerEmail);
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSigned", true))
					Result = SBProps.TypeInfo.GetDefault().FormatValue(Helpers.Assigned(LSignatureLine.SignatureHandler));
				else if (SBStrUtils.__Global.StringEquals(LPropNS, "SignatureLineSignatureIndex", true))
				{
					// -1 is the result when the line has no signature handler, or when its handler
					// is not found among the package's handlers. Otherwise the handler is matched
					// by reference identity, so the result is its position; for example, 1 when it
					// is the second handler.
					int LIndex = -1;
					if (Helpers.Assigned(LSignatureLine.SignatureHandler))
					{
						int LIdx;
						LIdx = 0;
						while (LIdx < AODoc.OpenXMLDocument.SignatureHandlerCount)
						{
							// The cast selects the package's indexer, which yields signature
							// handlers, instead of the indexer used above to get signature lines.
							if (object.ReferenceEquals(((SBOffice.TElOfficeOpenXMLPackage)AODoc.OpenXMLDocument)[LIdx], LSignatureLine.SignatureHandler))
							{
								LIndex = LIdx;
								break;
							}
							LIdx++;
						}
					}
					Result = SBProps.TypeInfo.GetDefault().FormatValue((long)(LIndex));
				}
				else
					Globals.RaiseConfigError("Unknown config property name: " + aName);
			}
			catch (ESBError)
			{
				// Library errors pass through unchanged so that their codes are kept; only other
				// exceptions are converted below.
				throw;
			}
			catch (Exception E)
			{
				// Any other exception, for example one thrown by a property getter, is converted
				// to an error with code ErrorInvalidValue.
				Helpers.ConvertError(E, ErrorInvalidValue, "Invalid value");
			}
			return Result;
		}

		/// <summary>
		/// Maps the document format to a numeric code: 0 for a null document or an unlisted format,
		/// 1 for binary, 2 for OpenXML, 3 for OpenXPS and 4 for OpenDocument.
		/// </summary>
		public static int GetDocumentFormat(SBOffice.TElOfficeDocument AODoc)
		{
			int Result;
			if (Helpers.Assigned(AODoc) == false)
			{
				Result = 0;
				return Result;
			}
			else if (AODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML)
				Result = 2;
			else if (AODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument)
				Result = 4;
			else if (AODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary)
				Result = 1;
			else if (AODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXPS)
				Result = 3;
			else
				Result = 0;
            return Result;
        }

        /// <summary>
        /// Sub-documents are tested in the order binary, OpenXML, OpenDocument, XPS, and the first
        /// one assigned decides the string. XPS has no type conversion and always reports "XPS".
        /// </summary>
        public static string GetActualDocumentTypeString(SBOffice.TElOfficeDocument AODoc)
        {
            string Result;
			if (Helpers.Assigned(AODoc) == false)
			{
				Result = "Unknown";
				return Result;
			}

        	if (Helpers.Assigned(AODoc.BinaryDocument))
				Result = SBOffice.__Global.BinaryDocumentTypeToString(AODoc.BinaryDocument.DocumentType);
			else if (Helpers.Assigned(AODoc.OpenXMLDocument))
				Result = SBOffice.__Global.OpenXMLDocumentTypeToString(AODoc.OpenXMLDocument.DocumentType);
			else if (Helpers.Assigned(AODoc.OpenDocument))
				Result = SBOffice.__Global.OpenDocumentTypeToString(AODoc.OpenDocument.DocumentType);
			else if (Helpers.Assigned(AODoc.OpenXPSDocument))
				Result = "XPS";
			else
				Result = "Unknown";
            return Result;
        }
	}

	/// <summary>
	/// Empty classes that only carry EnumType names. The EnumProperty attribute on
	/// TElKMIPObject.ObjectType refers to the KMIPObjectType name declared here.
	/// </summary>
	[EnumType("KMIPObjectType")]
	public class TKMIPObjectType
	{
	}
	
	
	[EnumType("KMIPObjectState")]
	public class TKMIPObjectState
	{
	}
	
	
	[EnumType("KMIPObjectStatus")]
	public class TKMIPObjectStatus
	{
	}
	
	
	[EnumType("KMIPEncoding")]
	public class TKMIPEncoding
	{
	}
	
	[EnumType("KMIPKeyUsage")]
	public class TKMIPKeyUsage
	{
	}
	

	/// <summary>
	/// Data record for a KMIP object. SetHash, SetVersion and Assign copy byte arrays on the way
	/// in, but GetHash and GetVersion return the stored array itself, so a caller that changes a
	/// returned array changes the object.
	/// </summary>
	[ObjectImpl("KMIPObject", 4865, "")]
	public class TElKMIPObject : TSBBaseObject
	{
		// Protected members
		protected string FID;
		protected int FObjectType;
		protected string FKeyAlgorithm;
		protected string FKeyFormat;
		protected string FName;
		protected int FKeyLength;
		protected int FState;
		protected string FValue;
		protected byte[] FHash;
		protected int FStatus;
		protected string FAdditionalInfo;
		protected bool FPublic;
		protected bool FPrivate;
		protected byte[] FVersion;
		
		/// <summary>
		/// Copies every field from another TElKMIPObject and clones the two byte arrays so that the
		/// two objects do not share them. A source of any other type is rejected through
		/// RaiseInvalidCast.
		/// </summary>
		public override void Assign(TSBBaseObject ASource)
		{
			if ((ASource is TElKMIPObject) == false)
				Globals.RaiseInvalidCast();
			FID = ((TElKMIPObject)ASource).FID;
			FObjectType = ((TElKMIPObject)ASource).FObjectType;
			FKeyAlgorithm = ((TElKMIPObject)ASource).FKeyAlgorithm;
			FKeyFormat = ((TElKMIPObject)ASource).FKeyFormat;
			FName = ((TElKMIPObject)ASource).FName;
			FKeyLength = ((TElKMIPObject)ASource).FKeyLength;
			FState = ((TElKMIPObject)ASource).FState;
			FValue = ((TElKMIPObject)ASource).FValue;
			FHash = Globals.CloneBytes(((TElKMIPObject)ASource).FHash);
			FStatus = ((TElKMIPObject)ASource).FStatus;
			FAdditionalInfo = ((TElKMIPObject)ASource).FAdditionalInfo;
			FPublic = ((TElKMIPObject)ASource).FPublic;
			FPrivate = ((TElKMIPObject)ASource).FPrivate;
			FVersion = Globals.CloneBytes(((TElKMIPObject)ASource).FVersion);
		}
		
		/// <summary>
		/// Used together with Assign to make copies; the new instance starts with the constructor
		/// defaults.
		/// </summary>
		public override TSBBaseObject CreateInstance()
		{
			return new TElKMIPObject();
		}
		
		public string GetID()
		{
			return FID;
		}

		public int GetObjectType()
		{
			return FObjectType;
		}
		public void SetObjectType(int AValue)
		{
			FObjectType = AValue;
		}
		
		public string GetKeyAlgorithm()
		{
			return FKeyAlgorithm;
		}
		public void SetKeyAlgorithm(string AValue)
		{
			FKeyAlgorithm = AValue;
		}
		
		public void SetKeyFormat(string AValue)
		{
			FKeyFormat = AValue;
		}

		public string GetName()
		{
			return FName;
		}
		public void SetName(string AValue)
		{
			FName = AValue;
		}

		public int GetKeyLength()
		{
			return FKeyLength;
		}
		
		public string GetValue()
		{
			return FValue;
		}
		public void SetValue(string AValue)
		{
			FValue = AValue;
		}
		
		public byte[] GetHash()
		{
			return FHash;
		}
		public void SetHash(byte[] AValue)
		{
			FHash = Globals.CloneBytes(AValue);
		}
		
		public int GetState()
		{
			return FState;
		}
		
		public int GetStatus()
		{
			return FStatus;
		}
		public void SetStatus(int AValue)
		{
			FStatus = AValue;
		}

		public string GetAdditionalInfo()
		{
			return FAdditionalInfo;
		}
		
		public bool GetPublic()
		{
			return FPublic;
		}
		public void SetPublic(bool AValue)
		{
			FPublic = AValue;
		}
		
		public bool GetPrivate()
		{
			return FPrivate;
		}
		public void SetPrivate(bool AValue)
		{
			FPrivate = AValue;
		}
		
		public byte[] GetVersion()
		{
			return FVersion;
		}
		public void SetVersion(byte[] AValue)
		{
			FVersion = Globals.CloneBytes(AValue);
		}
		
		
		/// <summary>
		/// KeyLength, State and AdditionalInfo have no individual setters in this class, so they
		/// are set together here. The third argument goes to FAdditionalInfo, not to FValue.
		/// </summary>
		public void SetCryptoParams(int AKeyLength, int AState, string AValue)
		{
			FKeyLength = AKeyLength;
			FState = AState;
			FAdditionalInfo = AValue;
		}
		
		/// <summary>
		/// Strings start empty, numbers and flags start at 0 or false, and the hash starts as an
		/// empty array.
		/// </summary>
		public TElKMIPObject() : base()
		{
			FID = "";
			FObjectType = 0;
			FKeyAlgorithm = "";
			FKeyFormat = "";
			FName = "";
			FKeyLength = 0;
			FState = 0;
			FValue = "";
			FHash = Globals.EmptyBytes();
			FStatus = 0;
			FAdditionalInfo = "";
			FPublic = false;
			FPrivate = false;
		}

        /// <summary>
        /// Runs the parameterless constructor for the defaults first, then sets the ID, which has
        /// no separate setter.
        /// </summary>
        [ExportedMethod("", true)]
        public TElKMIPObject(string AID) :this()
		{
			FID = AID;
		}
		
		// Public methods

		public override void Reset()
		{
			// Only base state is reset; the KMIP fields keep their values.
			base.Reset();
		}
		
		/// <summary>
		/// Accessor wrappers like this one copy this into a local and forward to the matching Get
		/// or Set method. Behaviour such as the cloning in SetHash therefore lives only in those
		/// methods.
		/// </summary>
		[SpecialName]
		public string get_ID()
		{
			TElKMIPObject __self = this;
			return __self.GetID();
		}

		/// <summary>
		/// Exposes the object type as an int tagged with the KMIPObjectType enum name; no range
		/// check is applied on set.
		/// </summary>
		[EnumProperty("KMIPObjectType")]
		public int ObjectType
		{
			get
			{
				TElKMIPObject __self = this;
				return __self.GetObjectType();
			}
			set
			{
				TElKMIPObject __self = this;
				__self.SetObjectType(value);
			}
		}
		

		[SpecialName]
		public void set_KeyAlgorithm(string AValue)
		{
			TElKMIPObject __self = this;
			__self.SetKeyAlgorithm(AValue);
		}
		

		[SpecialName]
		public void set_KeyFormat(string AValue)
		{
			TElKMIPObject __self = this;
			__self.SetKeyFormat(AValue);
		}
		

		[SpecialName]
		public void set_Name(string AValue)
		{
			TElKMIPObject __self = this;
			__self.SetName(AValue);
		}
		

		[SpecialName]
		public int get_KeyLength()
		{
			TElKMIPObject __self = this;
			return __self.GetKeyLength();
		}
		

		[SpecialName]
		public void set_Value(string AValue)
		{
			TElKMIPObject __self = this;
			__self.SetValue(AValue);
		}
		

		[SpecialName]
		public void set_Hash(byte[] AValue)
		{
			TElKMIPObject __self = this;
			__self.SetHash(AValue);
		}
		

		[SpecialName]
		public void set_Status(int AValue)
		{
			TElKMIPObject __self = this;
			__self.SetStatus(AValue);
		}


		[SpecialName]
		public void set_Version(byte[] AValue)
		{
			TElKMIPObject __self = this;
			__self.SetVersion(AValue);
		}
	}
}
