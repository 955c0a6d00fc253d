/*
 * Loads an Office document from a file, a caller stream or a byte array, and answers string-keyed
 * property requests about its signature lines; it also defines record and list types for
 * per-signature and per-signed-part results. OfficeServer.Prepare checks the input settings and
 * opens the document into FOffice. HE sends SignatureLine names to GetSignatureLineConfig, which
 * reads from that open document. Cleanup closes the document and releases any stream Prepare
 * built, so Prepare must run before property reads return line data, and Cleanup after them.
 * OfficeSignature.Load and the OfficeSignedPart loaders each reset their fields and then copy
 * values from one handler or part object, and the two list classes create and cast those items.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace sbx200N
{
	/// <summary>
	/// Server object that loads an office document and exposes its signature line properties.
	/// </summary>
	public class OfficeServer : sT
	{
		/// <summary>
		/// The office document to handle.
		/// </summary>
		protected SBOffice.TElOfficeDocument FOffice = null;
		/// <summary>
		/// The stream the document was opened from when no input file is given. If it was
		/// created from the byte array in Prepare(), it is released in Cleanup().
		/// </summary>
		protected Stream FFreshStream = null;
		/// <summary>
		/// The name of the file to sign or verify
		/// </summary>
		protected string FInputFile = "";
		/// <summary>
		/// If the FInputFile and FInputData are not specified, this can specify the byte array containing the input
		/// doc.
		/// </summary>
		protected byte[] FInputArray = null;
		/// <summary>
		/// The input stream to read the document from. Used only if the input file is not specified.
		/// </summary>
		protected Stream FInputData = null;
		/// <summary>
		/// The temporary path.
		/// </summary>
		protected string FTempPath = "";

		/// <summary>
		/// Loads the input document.
		/// </summary>
		/// 
		protected void Prepare()
		{
			// Three input sources are checked: file name, caller stream and byte array. This call
			// is reached only when fc.t holds for the file name, no stream is set and the array is
			// null or empty, so a zero-length array counts as no input.
			if (fc.t(FInputFile) && (FInputData == null) && ((FInputArray == null) || (FInputArray.Length == 0)))
				fc.y(1048578, "Neither input filename nor an input stream have been provided");
			// A file name together with a stream is rejected. The byte array is not part of this
			// test, so a file name plus an array passes, and the file wins in the open step below.
			if (!fc.t(FInputFile) && (FInputData != null))
				fc.y(1048578, "Either input filename or input stream should be specified, but not both");

			// Checked only when a file name is given; stream and array input skip it.
			if (!fc.t(FInputFile) && !File.Exists(FInputFile))
				fc.y(24117249, "The input file does not exist");

			// The document object is created only after all checks, so a rejected configuration
			// leaves FOffice untouched.
			FOffice = new SBOffice.TElOfficeDocument();
			try
			{
				if (!fc.t(FInputFile))
					FOffice.Open(FInputFile, true);
				else
				{
					// The caller's stream takes priority over the byte array when both are set.
					// FFreshStream records whichever stream is opened, so Cleanup can tell a
					// stream built here from the caller's by comparing references.
					if (FInputData == null)
						FFreshStream = sr.B(FInputArray);
					else
						FFreshStream = FInputData;

					FOffice.Open(FFreshStream, false, true);
				}
			}
			catch (Exception E)
			{
				// On a failed open, the half-built document goes through fc.Q and the field is
				// reassigned from the ref result, the same pattern Cleanup uses.
				object Obj = FOffice;
				fc.Q(ref Obj);
				FOffice = (SBOffice.TElOfficeDocument)Obj;

				// Only a stream built from the byte array is passed to fc.Q here; the caller's
				// FInputData stream is left for its owner.
				if ((FFreshStream != null) && (FFreshStream != FInputData))
				{
					Obj = FFreshStream;
					fc.Q(ref Obj);
					FFreshStream = (Stream)Obj;
					FFreshStream = null;
				}
				// The original exception is handed to sr.B with a load-failure message after the
				// state above has been reset.
				sr.B(E, "Failed to load the Office file");
			}
		}

		/// <summary>
		/// Cleans up the temporary data.
		/// </summary>
		/// 
		protected void Cleanup()
		{
			try
			{
				// Close runs inside try, so the finally block still passes the document and any
				// array-built stream through fc.Q even if Close throws.
				FOffice.Close();
			}
			finally
			{
				object Obj = FOffice;
				fc.Q(ref Obj);
				FOffice = (SBOffice.TElOfficeDocument)Obj;

				// The ownership rule from Prepare applies: a stream equal to FInputData belongs to
				// the caller, is not handed to fc.Q, and FFreshStream keeps pointing to it.
				if ((FFreshStream != null) && (FFreshStream != FInputData))
				{
					Obj = FFreshStream;
					fc.Q(ref Obj);
					FFreshStream = (Stream)Obj;
					FFreshStream = null;
				}
			}
		}

		/// <summary>
		/// Answers one signature-line property as a string produced by Ml().Mq. The count is
		/// answered first, so it works with no document loaded. Every other name needs an open
		/// OpenXML document, picks a signature line by index and reads one field from it. Example:
		/// with two lines, index 1 reads the second line, while index 2 fails the bound check.
		/// </summary>
		protected string GetSignatureLineConfig(string PropName)
		{
			string Result = null;
			try
			{
				string PropNameActual;
				int Index;

				// SignatureLineCount yields 0 instead of an error when Prepare has not run or the
				// document has no OpenXML part.
				if (SBStrUtils.__Global.StringEquals(PropName, ("SignatureLineCount"), true))
				{
					if ((FOffice == null) || (FOffice.OpenXMLDocument == null))
						Result = Ml().Mq(0L);
					else
						Result = Ml().Mq((Int64)FOffice.OpenXMLDocument.SignatureLineCount);

					return Result;
				}

				// For per-line names with no OpenXML document, the answer is an empty value
				// instead of an index error.
				if ((FOffice == null) || (FOffice.OpenXMLDocument == null))
				{
					Result = Ml().Mq("");
					return Result;
				}

				if (fc.B(PropName))
				{
					PropNameActual = fc.p(PropName);
					Index = fc.G(PropName);
				}
				else
				{
					PropNameActual = PropName;
					Index = 0;
				}

				// Valid indexes run from 0 to SignatureLineCount - 1. A negative index, or any
				// index when the document has no lines, goes to fc.y.
				if ((Index < 0) || (Index >= FOffice.OpenXMLDocument.SignatureLineCount))
					fc.y(1048580, "Property index out of bound");

				SBOffice.TElOfficeOpenXMLSignatureLine SignatureLine =
				  FOffice.OpenXMLDocument.get_SignatureLine(Index);

				// The bare name picks which field of the chosen line is returned.
				// SignatureLineSigned is derived: it is true when the line has a signature handler
				// attached. A name matching none of these goes to fc.J with the full original
				// name.
				if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineAllowComments"), true))
					Result = Ml().Mq(SignatureLine.AllowComments);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineAdditionalSignatureInfo"), true))
					Result = Ml().Mq(SignatureLine.AdditionalSignatureInfo);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineID"), true))
					Result = Ml().Mq(SignatureLine.ID);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineImageData"), true))
					Result = Ml().Mq(SignatureLine.ImageData);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSignatureProviderId"), true))
					Result = Ml().Mq(SignatureLine.SignatureProviderId);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSignatureProviderUrl"), true))
					Result = Ml().Mq(SignatureLine.SignatureProviderUrl);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineShowSignDate"), true))
					Result = Ml().Mq(SignatureLine.ShowSignDate);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSigningInstructions"), true))
					Result = Ml().Mq(SignatureLine.SigningInstructions);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSuggestedSigner"), true))
					Result = Ml().Mq(SignatureLine.SuggestedSigner);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSuggestedSigner2"), true))
					Result = Ml().Mq(SignatureLine.SuggestedSigner2);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSuggestedSignerEmail"), true))
					Result = Ml().Mq(SignatureLine.SuggestedSignerEmail);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSigned"), true))
					Result = Ml().Mq(SignatureLine.SignatureHandler != null);
				else if (SBStrUtils.__Global.StringEquals(PropNameActual, ("SignatureLineSignatureIndex"), true))
				{
					// SignatureLineSignatureIndex reports where the line's handler sits in the
					// document's handler list, or -1 when the line is unsigned or its handler is
					// not found.
					Int32 N = -1;

					if (SignatureLine.SignatureHandler != null)
					{
						// stop__7 is the last valid handler index; with no handlers it is -1 and
						// the guard skips the loop. Example: with handlers [A, B, C] and the line
						// holding B, stop__7 is 2, the loop matches at I = 1, and N becomes 1.
						Int32 stop__7 = FOffice.OpenXMLDocument.SignatureHandlerCount - 1;
						Int32 I = 0;
						if (I <= stop__7)
							do
							{
								// Handlers are matched by reference identity, not by content.
								if ((object)FOffice.OpenXMLDocument.get_SignatureHandler(I) == (object)SignatureLine.SignatureHandler)
								{
									N = I;
									break;
								}
							++I;
							}
							while (I != stop__7 + 1);
					}

					Result = Ml().Mq((Int64)N);
				}
				else
					fc.J("Unknown config property name: " + PropName);
			}
			catch (fm)
			{
				// Exceptions of type fm are rethrown as they are; any other exception is passed to
				// sr.o with an invalid-value message.
				throw;
			}
			catch (Exception E)
			{
				sr.o(E, 1048580, "Invalid value");
			}
			return Result;
		}

		public string GetInputFile() { return FInputFile; }
		public void SetInputFile(string Value) { FInputFile = Value; }

		/// <summary>
		/// Prepare uses this stream only when no file name is set, and neither Prepare nor Cleanup
		/// passes it to fc.Q.
		/// </summary>
		public Stream GetInputStream() { return FInputData; }
		public void SetInputStream(Stream Value) { FInputData = Value; }

		public byte[] GetInputBytes() { return FInputArray; }
		/// <summary>
		/// The array goes through fc.OA before it is stored; Prepare later builds a stream from the
		/// stored value.
		/// </summary>
		public void SetInputBytes(byte[] Value) { FInputArray = fc.OA(Value); }

		public string GetTempPath() { return FTempPath; }
		public void SetTempPath(string Value) { FTempPath = Value; }

		/// <summary>
		/// Passes document formats 1 to 4 through unchanged, and maps an unloaded document or any
		/// other format value to 0. Example: format 3 gives 3, format 7 gives 0.
		/// </summary>
		public int GetInputFormat()
		{
			int Result;
			if (FOffice == null)
			{
				Result = 0;
				return Result;
			}

			if ((int)FOffice.DocumentFormat == 1)
				Result = 1;
			else if ((int)FOffice.DocumentFormat == 2)
				Result = 2;
			else if ((int)FOffice.DocumentFormat == 3)
				Result = 3;
			else if ((int)FOffice.DocumentFormat == 4)
				Result = 4;
			else
				Result = 0;

			return Result;
		}

		/// <summary>
		/// Property read hook. Every name starting with SignatureLine, including
		/// SignatureLineCount, goes to GetSignatureLineConfig. TempPath is formatted via Ml().Mq,
		/// and all other names fall through to the base class.
		/// </summary>
		protected override string HE(string PropName)
		{
			if (SBStrUtils.__Global.StringStartsWith(PropName, "SignatureLine", true))
				return GetSignatureLineConfig(PropName);
			else if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
				return Ml().Mq(TempPath);
			else
				return base.HE(PropName);
		}

		/// <summary>
		/// Property write hook. Only TempPath is handled here, with its value converted by Ml().D;
		/// every other name goes to the base class, so signature-line properties have no setter in
		/// this class.
		/// </summary>
		protected override void T(string PropName, string Value)
		{
			if (SBStrUtils.__Global.StringEquals(PropName, "TempPath", true))
				TempPath = Ml().D(Value);
			else
				base.T(PropName, Value);
		}

		/// <summary>
		/// Fields are set to their empty values explicitly, and SBOfficeSecurity is initialized
		/// before this instance can open any document.
		/// </summary>
		public OfficeServer(object AOwner, object ABridge) : base(AOwner, ABridge)
		{
			FOffice = null;
			FFreshStream = null;
			FInputFile = "";
			FInputData = null;
			FTempPath = "";
			SBOfficeSecurity.__Global.Initialize();
		}

		public override void MP()
		{
			// The document goes through the same fc.Q step as in Cleanup before base.MP runs;
			// streams are not touched here.
			object Obj = FOffice;
			fc.Q(ref Obj);
			FOffice = (SBOffice.TElOfficeDocument)Obj;
			base.MP();
		}

		/// <summary>
		/// Protected wrapper over GetTempPath and SetTempPath, read and written by HE and T for the
		/// TempPath name.
		/// </summary>
		[fK]
		protected string TempPath
		{
			get {return GetTempPath();}
			set {SetTempPath(value); }
		}

		[fO("OfficeDocumentFormat")]
		public int InputFormat
		{
			get {return GetInputFormat();}
		}

		/// <summary>
		/// Every instance returns the one static descriptor, so all Ml() calls in this class share
		/// a single object.
		/// </summary>
		public override fY.bp Ml()
		{
			return OfficeServer.OfficeServerDescriptor.FDescriptor;
		}

		/// <summary>
		/// Descriptor for OfficeServer: Ms reports the type, and b builds a new server with the
		/// given owner and bridge.
		/// </summary>
		public class OfficeServerDescriptor : sT.bD
		{
			internal static readonly OfficeServer.OfficeServerDescriptor FDescriptor;

			public OfficeServerDescriptor()
			{
			}

			public override Type Ms()
			{
				return typeof(OfficeServer);
			}

			/// <summary>
			/// The static constructor creates the single FDescriptor before the class is first
			/// used.
			/// </summary>
			static OfficeServerDescriptor()
			{
				FDescriptor = new OfficeServer.OfficeServerDescriptor();
			}

			public override object b(object AOwner, object ABridge)
			{
				return new OfficeServer(AOwner, ABridge);
			}

			public override void Mu()
			{
				base.Mu();
			}

			public override void MF()
			{
				base.MF();
			}
		}
	}

	/// <summary>
	/// Holds the result fields for one signature. Load fills them from a signature handler, Reset
	/// sets defaults, and Hk copies them from another OfficeSignature.
	/// </summary>
	[sz("OfficeSignature", 4353, "")]
	public class OfficeSignature : fA
	{
		public int FSignatureType;
		public DateTime FSignatureTime;
		public short FDigestMethod;
		public bool FDocumentSigned;
		public bool FSignatureOriginSigned;
		public bool FCorePropertiesSigned;
		public bool FSignatureInfoIncluded;
		public string FSignatureText;
		public string FSignatureComments;
		public DateTime FExpireTime;
		public DateTime FSignTime;
		public string FExtraData;
		/// <summary>
		/// Load changes FSignatureValidity only for invalid-signature handlers and never sets
		/// FChainValidity, FValidationDetails, FQualifiedStatus or FExtraData, so these keep
		/// Reset's values after a load.
		/// </summary>
		public int FSignatureValidity;
		public int FChainValidity;
		public int FValidationDetails;
		public string FErrorMessage;
		public int FQualifiedStatus;

		/// <summary>
		/// Type checks run top to bottom and the first match wins. Reset runs first, so fields a
		/// branch does not set keep their defaults, and a null or unrecognized handler leaves every
		/// default with FSignatureType 0. Example: a CryptoAPI binary handler sets type 1 and the
		/// two times but leaves FDigestMethod at 3.
		/// </summary>
		public void Load(SBOffice.TElOfficeCustomSignatureHandler Handler)
		{
			Reset();
			// The two invalid-signature handler types set validity 4 and copy the handler's error
			// message; type 3 marks the OpenXML case and type 1 the binary one.
			if (Handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
			{
				FSignatureType = 3;
				FSignatureValidity = 4;
				FErrorMessage = (Handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
			}
			else if (Handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
			{
				FSignatureType = 1;
				FSignatureValidity = 4;
				FErrorMessage = (Handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				// SignatureTime is read for any OpenXML base handler before the subtype checks, so
				// a base handler of neither subtype gets only this time, with defaults elsewhere.
				FSignatureTime = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
				if (Handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
				{
					SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler OpenXMLHandler = Handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler;
					FSignatureType = 3;
					FDigestMethod = OpenXMLHandler.DigestMethod;
					FSignatureInfoIncluded = OpenXMLHandler.SignatureInfoV1.Included;
					FSignatureText = OpenXMLHandler.SignatureInfoV1.SignatureText;
					FSignatureComments = OpenXMLHandler.SignatureInfoV1.SignatureComments;
					FDocumentSigned = OpenXMLHandler.IsDocumentSigned();
					FCorePropertiesSigned = OpenXMLHandler.IsCorePropertiesSigned();
				}
				else if (Handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
				{
					// XPS handlers get type 4 and are the only ones that set
					// FSignatureOriginSigned; they leave the SignatureInfoV1 fields at their
					// defaults.
					SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler XPSHandler = Handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler;
					FSignatureType = 4;
					FDigestMethod = XPSHandler.DigestMethod;
					FCorePropertiesSigned = XPSHandler.IsCorePropertiesSigned();
					FDocumentSigned = XPSHandler.IsDocumentSigned();
					FSignatureOriginSigned = XPSHandler.IsSignatureOriginSigned();
				}
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler CryptoAPIHandler = Handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler;
				FSignatureType = 1;
				FSignTime = CryptoAPIHandler.SignTime;
				FExpireTime = CryptoAPIHandler.ExpireTime;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler BinaryXMLHandler = Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				FSignatureType = 2;
				FSignatureTime = BinaryXMLHandler.SignatureTime.ValueUTC;
				FDigestMethod = BinaryXMLHandler.DigestMethod;
				FSignatureInfoIncluded = BinaryXMLHandler.SignatureInfoV1.Included;
				FSignatureText = BinaryXMLHandler.SignatureInfoV1.SignatureText;
				FSignatureComments = BinaryXMLHandler.SignatureInfoV1.SignatureComments;
			}
			else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				// OpenOffice handlers get type 5 and set only the time, the digest method and the
				// document-signed flag.
				SBOfficeSecurity.TElOpenOfficeSignatureHandler OpenOfficeHandler = Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
				FSignatureType = 5;
				FSignatureTime = OpenOfficeHandler.SignatureTime.ValueUTC;
				FDigestMethod = OpenOfficeHandler.DigestMethod;
				FDocumentSigned = OpenOfficeHandler.IsDocumentSigned();
			}
		}

		/// <summary>
		/// Defaults used by the constructor and at the start of Load: type 0, digest method 3,
		/// validity 1, chain validity 3, and empty times and strings.
		/// </summary>
		public void Reset()
		{
			FSignatureType = 0;
			FSignatureTime = SBUtils.__Global.EmptyDateTime();
			FDigestMethod = 3;
			FDocumentSigned = false;
			FSignatureOriginSigned = false;
			FCorePropertiesSigned = false;
			FSignatureInfoIncluded = false;
			FSignatureText = "";
			FSignatureComments = "";
			FExpireTime = SBUtils.__Global.EmptyDateTime();
			FSignTime = SBUtils.__Global.EmptyDateTime();
			FExtraData = "";
			FSignatureValidity = 1;
			FChainValidity = 3;
			FValidationDetails = 0;
			FErrorMessage = "";
			FQualifiedStatus = 0;
		}

		public override fA Mk()
		{
			return new OfficeSignature();
		}

		/// <summary>
		/// Copies every field of another OfficeSignature; a source of any other type goes to fc.n
		/// first.
		/// </summary>
		public override void Hk(fA ASource)
		{
			if (!(ASource is OfficeSignature))
				fc.n();
			OfficeSignature Source = ASource as OfficeSignature;
			FSignatureType = Source.FSignatureType;
			FSignatureTime = Source.FSignatureTime;
			FDigestMethod = Source.FDigestMethod;
			FDocumentSigned = Source.FDocumentSigned;
			FSignatureOriginSigned = Source.FSignatureOriginSigned;
			FCorePropertiesSigned = Source.FCorePropertiesSigned;
			FSignatureInfoIncluded = Source.FSignatureInfoIncluded;
			FSignatureText = Source.FSignatureText;
			FSignatureComments = Source.FSignatureComments;
			FExpireTime = Source.FExpireTime;
			FSignTime = Source.FSignTime;
			FExtraData = Source.FExtraData;
			FSignatureValidity = Source.FSignatureValidity;
			FChainValidity = Source.FChainValidity;
			FValidationDetails = Source.FValidationDetails;
			FErrorMessage = Source.FErrorMessage;
			FQualifiedStatus = Source.FQualifiedStatus;
		}

		public int GetSignatureType() { return FSignatureType; }
		/// <summary>
		/// Time getters format their DateTime fields through fc.L; FSignatureTime holds the UTC
		/// value taken from the handlers.
		/// </summary>
		public string GetSignatureTime() { return fc.L(FSignatureTime); }
		/// <summary>
		/// The stored digest method is first mapped to a hash algorithm by SBXMLSec and then
		/// converted by zO.uH.
		/// </summary>
		public string GetHashAlgorithm() { return zO.uH(SBXMLSec.__Global.DigestMethodToHashAlgorithm(FDigestMethod)); }
		public bool GetDocumentSigned() { return FDocumentSigned; }
		public bool GetSignatureOriginSigned() { return FSignatureOriginSigned; }
		public bool GetCorePropertiesSigned() { return FCorePropertiesSigned; }
		public bool GetSignatureInfoIncluded() { return FSignatureInfoIncluded; }
		public string GetSignatureText() { return FSignatureText; }
		public string GetSignatureComments() { return FSignatureComments; }
		public string GetSignTime() { return fc.L(FSignTime); }
		public string GetExpireTime() { return fc.L(FExpireTime); }
		public string GetExtraData() { return FExtraData; }
		public int GetSignatureValidity() { return FSignatureValidity; }
		public int GetChainValidity() { return FChainValidity; }
		public int GetValidationDetails() { return FValidationDetails; }
		public string GetErrorMessage() { return FErrorMessage; }
		public int GetQualifiedStatus() { return FQualifiedStatus; }

		public OfficeSignature()
		{
			Reset();
		}

		public override void MP()
		{
			base.MP();
		}

		[fO("OfficeSignatureType")]
		public int OfficeSignatureType
		{
			get {return GetSignatureType();}
		}

		[fO("QualifiedStatus")]
		public int QualifiedStatus
		{
			get {return GetQualifiedStatus();}
		}

		[fO("SignatureValidity")]
		public int SignatureValidity
		{
			get {return GetSignatureValidity();}
		}

		[fO("ChainValidity")]
		public int ChainValidity
		{
			get {return GetChainValidity();}
		}
	}

	/// <summary>
	/// Typed list of OfficeSignature items: Mo creates an empty list of the same type, MX creates a
	/// new item, and GetItem casts the base p(Index) result.
	/// </summary>
	[fn("OfficeSignatureList", "OfficeSignature")]
	public class OfficeSignatureList : fr, System.Collections.IList
	{
		public override fr Mo()
		{
			return new OfficeSignatureList();
		}

		public override fA MX()
		{
			return new OfficeSignature();
		}

		public OfficeSignature GetItem(int Index)
		{
			return (OfficeSignature)p(Index);
		}

		public OfficeSignatureList()
		{
		}

		public override void MP()
		{
			base.MP();
		}

		/// <summary>
		/// Only another OfficeSignatureList is accepted; anything else goes to fc.n before the base
		/// copy.
		/// </summary>
		public override void Ho(fr ASource)
		{
			if (!(ASource is OfficeSignatureList))
				fc.n();
			base.Ho(ASource);
		}
	}

	/// <summary>
	/// Holds one signed part or entry of a signature, filled by one of three loaders for OpenXML
	/// parts, binary entries or OpenOffice entries.
	/// </summary>
	[sz("OfficeSignedPart", 4354, "")]
	public class OfficeSignedPart : fA
	{
		/// <summary>
		/// No loader sets FItemIndex or FSignatureValidity, so after a load they hold Reset's 0 and
		/// 1.
		/// </summary>
		public int FItemIndex;
		public short FCanonicalizationMethod;
		public short FDigestMethod;
		public byte[] FDigestValue;
		public string FURI;
		public string FContentType;
		public bool FIsRelationshipPart;
		public int FSignatureValidity;

		/// <summary>
		/// Only the OpenXML loader sets the canonicalization method and the relationship flag. The
		/// digest value is cloned, so this object keeps its own array.
		/// </summary>
		public void LoadOpenXML(SBOfficeSecurity.TElOfficeOpenXMLSignedPart Part)
		{
			Reset();
			FCanonicalizationMethod = Part.CanonicalizationMethod;
			FDigestMethod = Part.DigestMethod;
			FDigestValue = SBUtils.__Global.CloneArray(Part.DigestValue);
			FURI = Part.URI;
			FContentType = Part.ContentType;
			FIsRelationshipPart = Part.IsRelationshipPart;
		}

		/// <summary>
		/// Binary entries supply a path instead of a URI, and it is stored in FURI. No
		/// canonicalization method is set, so it stays 0.
		/// </summary>
		public void LoadBinary(SBOfficeSecurity.TElOfficeBinarySignedEntry Entry)
		{
			Reset();
			FDigestMethod = Entry.DigestMethod;
			FDigestValue = SBUtils.__Global.CloneArray(Entry.DigestValue);
			FURI = Entry.Path;
			FContentType = Entry.ContentType;
		}

		/// <summary>
		/// OpenOffice entries supply only the digest and the path; the content type stays empty.
		/// </summary>
		public void LoadOpenOffice(SBOfficeSecurity.TElOpenOfficeSignedEntry Entry)
		{
			Reset();
			FDigestMethod = Entry.DigestMethod;
			FDigestValue = SBUtils.__Global.CloneArray(Entry.DigestValue);
			FURI = Entry.Path;
		}

		public void Reset()
		{
			FItemIndex = 0;
			FCanonicalizationMethod = 0;
			FDigestMethod = 3;
			FDigestValue = SBUtils.__Global.EmptyArray();
			FURI = "";
			FContentType = "";
			FIsRelationshipPart = false;
			FSignatureValidity = 1;
		}

		public override fA Mk()
		{
			return new OfficeSignedPart();
		}

		public override void Hk(fA ASource)
		{
			if (!(ASource is OfficeSignedPart))
				fc.n();
			OfficeSignedPart Source = ASource as OfficeSignedPart;
			FItemIndex = Source.FItemIndex;
			FCanonicalizationMethod = Source.FCanonicalizationMethod;
			FDigestMethod = Source.FDigestMethod;
			// Unlike the loaders, this copy assigns the digest array by reference, so both parts
			// share one array.
			FDigestValue = Source.FDigestValue;
			FURI = Source.FURI;
			FContentType = Source.FContentType;
			FIsRelationshipPart = Source.FIsRelationshipPart;
			FSignatureValidity = Source.FSignatureValidity;
		}

		public int GetItemIndex() { return FItemIndex; }

		/// <summary>
		/// Values 0 through 7 are returned as they are, and any other value as 0. Example: 5 gives
		/// 5, 9 gives 0.
		/// </summary>
		public int GetCanonicalizationMethod()
		{
			switch (FCanonicalizationMethod)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 3: return 3;
				case 4: return 4;
				case 5: return 5;
				case 6: return 6;
				case 7: return 7;
				default: return 0;
			}
		}

		public string GetHashAlgorithm() { return zO.uH(SBXMLSec.__Global.DigestMethodToHashAlgorithm(FDigestMethod)); }
		public byte[] GetDigestValue() { return FDigestValue; }
		public string GetURI() { return FURI; }
		public string GetContentType() { return FContentType; }
		public bool GetIsRelationshipPart() { return FIsRelationshipPart; }
		public int GetSignatureValidity() { return FSignatureValidity; }

		public OfficeSignedPart()
		{
			Reset();
		}

		public override void MP()
		{
			base.MP();
		}

		/// <summary>
		/// Returns the same value as GetItemIndex under the accessor-style name get_ItemIndex.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_ItemIndex()
		{
			return GetItemIndex();
		}

		[fO("XMLCanonicalizationMethod")]
		public int XMLCanonicalizationMethod
		{
			get {return GetCanonicalizationMethod();}
		}

		[fO("SignatureValidity")]
		public int SignatureValidity
		{
			get {return GetSignatureValidity();}
		}
	}

	/// <summary>
	/// Typed list of OfficeSignedPart items, built the same way as OfficeSignatureList.
	/// </summary>
	[fn("OfficeSignedPartList", "OfficeSignedPart")]
	public class OfficeSignedPartList : fr, System.Collections.IList
	{
		public override fr Mo()
		{
			return new OfficeSignedPartList();
		}

		public override fA MX()
		{
			return new OfficeSignedPart();
		}

		public OfficeSignedPart GetItem(int Index)
		{
			return (OfficeSignedPart)p(Index);
		}

		public OfficeSignedPartList()
		{
		}

		public override void MP()
		{
			base.MP();
		}

		/// <summary>
		/// Accepts only another OfficeSignedPartList; other sources go to fc.n before base.Ho
		/// copies.
		/// </summary>
		public override void Ho(fr ASource)
		{
			if (!(ASource is OfficeSignedPartList))
				fc.n();
			base.Ho(ASource);
		}
	}
}
