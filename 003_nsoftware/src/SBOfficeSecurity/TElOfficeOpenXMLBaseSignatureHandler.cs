/*
 * Signs and verifies an Office Open XML package with an XML signature stored in a package part of
 * its own. Callers first collect package parts and relationship parts into the signed-part list
 * while no signature exists yet. Sign then creates the signature part and any certificate parts,
 * and InternalSign builds a signature that holds a package-object reference, a manifest with one
 * reference per signed part, and a signature-time property. For verification, LoadFromPart parses
 * the signature part, rebuilds the signed-part list from the manifest and collects embedded
 * certificates, and Validate tries candidate keys through InternalValidate. The InitiateAsyncSign
 * overloads wrap Sign between BeginAsyncOperation and EndAsyncOperation and return the pending
 * state, which CompleteAsyncSign later finishes; subclasses supply the application-specific
 * references and objects.
 */
using System;
using System.Runtime.CompilerServices;
using SBCustomCertStorage;
using SBDC;
using SBDCSec;
using SBOffice;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBUtils;
using SBXMLAdESIntf;
using SBXMLSec;
using SBXMLSig;
using SBXMLTransform;
using SBX509;
using SBXMLCore;
using SBStrUtils;
using SBTSPClient;

using SBLists;
using SBBufferUtils;
using System.IO;
using SBBaseClasses;
using SBStreams;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStreams.__Global;
using static SBStrUtils.__Global;
using static SBOfficeXMLCore.__Global;
using static SBXMLSec.__Global;
using static SBXMLUtils.__Global;
using static SBDateUtils.__Global;
using static SBBaseClasses.__Global;


namespace SBOfficeSecurity
{
	public abstract class TElOfficeOpenXMLBaseSignatureHandler : TElOfficeOpenXMLCustomSignatureHandler
	{
		
		/// <summary>
		/// Parsed signature XML, set by LoadFromPart and freed by Reset; CompleteAsyncSign and
		/// UpdateSignature need it to be non-null, and InternalSign never sets it because it works
		/// on a local document.
		/// </summary>
		protected internal TElXMLDOMDocument FSignatureDocument;
		
		/// <summary>
		/// Created by LoadFromPart; the Validate overloads call LoadFromPart first when this or
		/// FSignatureDocument is still null.
		/// </summary>
		protected internal TElXMLVerifier FVerifier;
		
		/// <summary>
		/// Owned memory storage that LoadEmbeddedCertificates fills from certificate parts and
		/// KeyInfo; Validate tries these as candidate signers, Reset empties it and Destroy frees
		/// it.
		/// </summary>
		protected internal TElCustomCertStorage FCertificates;
		
		/// <summary>
		/// Set by a Validate overload to the certificate whose check ended in anything but
		/// InvalidSignature; every Validate call clears it first.
		/// </summary>
		protected internal TElX509Certificate FSignerCertificate;
		
		/// <summary>
		/// Extra candidate certificates that the parameterless Validate tries after the embedded
		/// ones; this class only reads it and never frees it.
		/// </summary>
		protected internal TElCustomCertStorage FCertStorage;
		
		protected internal TElXMLKeyInfoData FSignerKeyData;
		
		/// <summary>
		/// Owned signature time; InternalSign stamps the current UTC time only when it is empty,
		/// and LoadFromPart fills it from the idSignatureTime property.
		/// </summary>
		protected internal TElOfficeXMLSignatureTime FSignatureTime;
		
		/// <summary>
		/// Digest method for the package-object reference; it is copied into each signed part when
		/// that part is added, so changing it later does not touch parts already in the list.
		/// </summary>
		protected internal short FDigestMethod;
		
		protected internal TElXAdESProcessor FXAdESProcessor;
		
		/// <summary>
		/// When true the handler frees FXAdESProcessor on replacement, on Reset and in
		/// GenerateXAdES.
		/// </summary>
		protected internal bool FOwnXAdESProcessor;
		
		protected internal TElDCAsyncState FAsyncState;
		
		/// <summary>
		/// True only between BeginAsyncOperation and EndAsyncOperation (or Reset); InternalSign
		/// then initiates an async signature instead of saving a finished one.
		/// </summary>
		protected internal bool FAsyncMode;
		
		protected internal TElDCParameters FAsyncPars;
		
		/// <summary>
		/// Extra data handed to the signer's InitiateAsyncSign; Reset and the constructor set it to
		/// an empty array rather than null.
		/// </summary>
		protected internal byte[] FAsyncData;
		
		protected internal TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;
		
		protected internal TSBOfficeXMLBeforeSignEvent FOnBeforeSign;
		
		protected internal TSBOfficeXMLAfterSignEvent FOnAfterSign;
		
		/// <summary>
		/// Owned list of TElOfficeOpenXMLSignedPart objects, including relationship-part
		/// subclasses; Reset and DeleteSignedPart free the entries.
		/// </summary>
		protected internal ArrayList FSignedParts;
		
		/// <summary>
		/// Written as the Signature element's ID and used as the "#"-prefixed target of the
		/// signature-time property.
		/// </summary>
		protected internal string FSignatureId;
		
		/// <summary>
		/// Requested file name for the signature part; when it is empty or already taken,
		/// CreateSignaturePart picks the next free sigN.xml instead.
		/// </summary>
		protected internal string FSignaturePartName;
		
		/// <summary>
		/// Embedding mode used by the Sign and CompleteAsyncSign overloads that take no explicit
		/// mode.
		/// </summary>
		protected internal TSBOfficeOpenXMLEmbedCertificate FEmbedCertificateDefault;


		/// <summary>
		/// The setter goes through SetDigestMethod, which throws once the signature has been
		/// calculated.
		/// </summary>
		public short DigestMethod { get { return FDigestMethod; } set { SetDigestMethod(value); } }
		
		public int SignedPartCount { get { return GetSignedPartCount(); } }
		
		/// <summary>
		/// The indexer reads the signed-part list, and an index outside 0..Count-1 raises
		/// EElOfficeSecurityError rather than the list's own exception.
		/// </summary>
		[IndexerName("SignedParts")]
		public TElOfficeOpenXMLSignedPart this[int Index] { get { return GetSignedPart(Index); } }
		
		public TElCustomCertStorage Certificates { get { return FCertificates; } }
		
		public TElX509Certificate SignerCertificate { get { return FSignerCertificate; } }
		
		public TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		
		public TElXMLKeyInfoData SignerKeyData { get { return FSignerKeyData; } }
		
		public TElOfficeXMLSignatureTime SignatureTime { get { return FSignatureTime; } }
		
		public string SignatureId { get { return FSignatureId; } set { FSignatureId = value; } }
		
		public string SignaturePartName { get { return FSignaturePartName; } set { FSignaturePartName = value; } }
		
		public TElXMLVerifier Verifier { get { return FVerifier; } }
		
		/// <summary>
		/// The setter goes through SetXAdESProcessor, which may free the processor it replaces.
		/// </summary>
		public TElXAdESProcessor XAdESProcessor { get { return FXAdESProcessor; } set { SetXAdESProcessor(value); } }
		
		public bool OwnXAdESProcessor { get { return FOwnXAdESProcessor; } set { FOwnXAdESProcessor = value; } }
		
		public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature { add { FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent) System.Delegate.Combine(FOnPrepareSignature, value); } remove { FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent) System.Delegate.Remove(FOnPrepareSignature, value); } }
		
		public event TSBOfficeXMLBeforeSignEvent OnBeforeSign { add { FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent) System.Delegate.Combine(FOnBeforeSign, value); } remove { FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent) System.Delegate.Remove(FOnBeforeSign, value); } }
		
		public event TSBOfficeXMLAfterSignEvent OnAfterSign { add { FOnAfterSign = (TSBOfficeXMLAfterSignEvent) System.Delegate.Combine(FOnAfterSign, value); } remove { FOnAfterSign = (TSBOfficeXMLAfterSignEvent) System.Delegate.Remove(FOnAfterSign, value); } }


		public class MetaClass : TElOfficeOpenXMLCustomSignatureHandler.MetaClass
{
	public static readonly TElOfficeOpenXMLBaseSignatureHandler.MetaClass Instance;
		
		protected internal MetaClass() : base()
		{
		}
		
		static MetaClass()
		{
			Instance = new TElOfficeOpenXMLBaseSignatureHandler.MetaClass();
		}
		
		
		public override System.Type ActualType()
		{
			return typeof(TElOfficeOpenXMLBaseSignatureHandler);
		}
		
		public override object @new(TSBComponentBase Owner)
		{
			throw new Exception("abstract method");
		}
		
		public override object @new()
		{
			throw new Exception("abstract method");
		}
		
}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeOpenXMLBaseSignatureHandler.MetaClass.Instance;
		}
		
		protected internal int GetSignedPartCount()
		{
			int Result = FSignedParts.Count;
			
			return Result;
		}
		
		/// <summary>
		/// Guarded setter; the digest method is part of what gets signed, so it is frozen once
		/// IsCalculated is true.
		/// </summary>
		protected internal void SetDigestMethod(short Value)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestMethod = Value;
		}
		
		protected internal void SetXAdESProcessor(TElXAdESProcessor Value)
		{
			// Assigning the current instance returns early, so an owned processor is never freed
			// and then stored again.
			if (Value == FXAdESProcessor)
				return;
			// The ownership flag is left as it is, so a value assigned while OwnXAdESProcessor is
			// true will itself be freed later unless the caller clears the flag.
			if (FOwnXAdESProcessor)
			{
				object tempRef_FXAdESProcessor = FXAdESProcessor;
				FreeAndNil(ref tempRef_FXAdESProcessor);
				FXAdESProcessor = (TElXAdESProcessor) tempRef_FXAdESProcessor;
			}
			FXAdESProcessor = Value;
		}
		
		/// <summary>
		/// Async mode is cleared again by EndAsyncOperation or Reset.
		/// </summary>
		protected internal void BeginAsyncOperation(TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			// The state is reset so that EndAsyncOperation returns null unless InternalSign
			// reaches its async branch and stores a new one.
			FAsyncState = null;
			FAsyncData = CloneArray(AdditionalData);
		}
		
		/// <summary>
		/// Clears the parameters and the async mode flag and leaves the additional data as it is.
		/// </summary>
		protected internal TElDCAsyncState EndAsyncOperation()
		{
			TElDCAsyncState Result;
			FAsyncPars = null;
			FAsyncMode = false;
			// FAsyncState is assigned only by InternalSign through the signer's InitiateAsyncSign,
			// so a Sign call that throws earlier leaves it null.
			Result = FAsyncState;
			return Result;
		}
		
		protected internal TElOfficeOpenXMLSignedPart GetSignedPart(int Index)
		{
			TElOfficeOpenXMLSignedPart Result;
			// Entries are cast with "as", so an entry that is not a TElOfficeOpenXMLSignedPart
			// would come back as null.
			if ((Index >= 0) && (Index < FSignedParts.Count))
				Result = FSignedParts[Index] as TElOfficeOpenXMLSignedPart;
			else
				throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
			return Result;
		}
		
		/// <summary>
		/// Returns the package part that holds the certificate, reusing an identical existing part
		/// when one is found; PartCreated tells the caller whether a new part was made, which Sign
		/// uses to decide what to delete on rollback.
		/// </summary>
		protected internal TElOfficePackagePart CreateCertificatePart(TElX509Certificate Certificate, ref bool PartCreated)
		{
			TElOfficePackagePart Result;
			string s = null;
			Stream Stream;
			byte[] Buf = null;
			int i;
		    try
		    {
		      s = "";
		      // Starts as true and becomes false only when an existing part's bytes match the
		      // certificate exactly.
		      PartCreated = true;
		      // First tries a name built from the serial number, in the same folder as the origin
		      // part; an empty serial number goes straight to the numbered names.
		      if ((Certificate.SerialNumber != null ? Certificate.SerialNumber.Length : 0) > 0)
		      {
		        s = GetPartURIPath(FOriginPart.URI) + "/" + BinaryToString(Certificate.SerialNumber) + ".cer";
		        Result = FPackage.GetPart(s);
		        if (Result != null)
		        {
		          Stream = Result.GetStream();
		          try
		          {
		            // Byte comparison is attempted only when the sizes agree and the part holds at
		            // most 32768 bytes; in every other case PartCreated stays true.
		            if ((Certificate.CertificateSize == StreamSize(Stream)) && (StreamSize(Stream) <= System.Convert.ToInt64(32768)))
		            {
		              SetLength(ref Buf, (int)StreamSize(Stream));
		              Stream.Position = 0;
		              Stream.Read(Buf, 0, Buf != null ? Buf.Length : 0);
		              // When the bytes match, PartCreated becomes false and the existing part is
		              // returned below without being written again.
		              PartCreated = !CompareMem(Buf, Certificate.CertificateBinary);
		            }
		          }
		          finally
		          {
		            Result.CloseStream();
		          }
		          if (!PartCreated)
		            return Result;
		          // The serial-based name is taken by a different certificate, so clearing s
		          // forces a numbered name below.
		          s = "";
		        }
		      }

		      // Reached when the serial number is empty or its name is taken. For example, if
		      // cert1.cer and cert2.cer already exist, the loop stops at i = 3 and the part
		      // becomes cert3.cer.
		      if ((s != null ? s.Length : 0) == 0)
		      {
		        s = GetPartURIPath(FOriginPart.URI);
		        i = 1;
		        while (FPackage.GetPart(s + "/cert" + IntToStr(i) + ".cer") != null)
		          i++;
		        ;
		        s = s + "/cert" + IntToStr(i) + ".cer";
		      }

		      // If the serial-based name was free, s still holds it and the new part is created
		      // under that name.
		      Result = Package.CreatePart(s, "application/vnd.openxmlformats-package.digital-signature-certificate", 65536);
		      try
		      {
		        Certificate.SaveToStream(Result.GetStream(false));
		        ;
		        Result.CloseStream();
		        ;
		      }
		      catch (System.Exception)
		      {
		        // A part that could not be written is deleted before rethrowing, so no empty
		        // certificate part stays in the package.
		        Package.DeletePart(s);
		        throw;
		      }
		    }
		    finally
		    {
		      ReleaseArray(ref Buf);
		      ReleaseString(ref s);
		    }
		    ;
			return Result;
		}
		
		/// <summary>
		/// Creates the signature XML part next to the origin part and links it from the origin part
		/// with a signature relationship.
		/// </summary>
		protected internal void CreateSignaturePart()
		{
			string URIPath;
			int i;
			URIPath = GetPartURIPath(FOriginPart.URI);
			// A taken custom name does not cause an error; the code falls back to the numbered
			// scheme, so if sig1.xml exists the new part is sig2.xml.
			if (((FSignaturePartName != null ? FSignaturePartName.Length : 0) == 0) || (FPackage.GetPart(URIPath + @"/" + FSignaturePartName) != null))
			{
			  i = 1;
			  while (FPackage.GetPart(URIPath + "/sig" + IntToStr(i) + ".xml") != null)
			    i++;
			  ;
			  FSignaturePart = Package.CreatePart(URIPath + "/sig" + IntToStr(i) + ".xml", "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", 65536);
			}
			else
				FSignaturePart = Package.CreatePart(URIPath + @"/" + FSignaturePartName, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml", 65536);
			// This relationship is the last one added to the origin part, and the Sign overloads
			// rely on that when their rollback deletes the origin part's last relationship.
			FOriginPart.Relationships.Add(GenerateUniqueIdForRelationship(FOriginPart.Relationships), GetRelativePartURI(FSignaturePart.URI, GetPartURIPath(FOriginPart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature");
			ReleaseString(ref URIPath);
		}
		
		/// <summary>
		/// Builds the complete signature for the current signed parts and writes it to
		/// FSignaturePart; FCalculated becomes true only when nothing here throws.
		/// </summary>
		protected internal void InternalSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey)
		{
			// Core properties are flushed before any part digest below is computed, so a signed
			// core-properties part is hashed with its current content.
			FPackage.FlushCoreProperties();
			// A time that is already set, by the caller or by an earlier load, is kept rather than
			// overwritten.
			if ((FSignatureTime.Value != null ? FSignatureTime.Value.Length : 0) == 0)
				FSignatureTime.ValueUTC = UTCNow();
			TElXMLDOMDocument SignatureDocument;
			TElXMLSigner Signer;
		  SignatureDocument = new TElXMLDOMDocument();
		  Signer = new TElXMLSigner(null);
		  try
		  {
			Signer.CryptoProviderManager = this.CryptoProviderManager;
			// Only a TElXAdESSigner is passed on; the TElXAdESVerifier that LoadFromPart installs
			// is ignored here.
			if (FXAdESProcessor is TElXAdESSigner)
			{
				Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
				// Generate runs only while no qualifying properties exist, so properties already
				// produced by GenerateXAdES are kept.
				if (Signer.XAdESProcessor.QualifyingProperties == null)
					Signer.XAdESProcessor.Generate();
			}
			Signer.SignatureType = 4;
			Signer.CanonicalizationMethod = 1;
			Signer.SignatureMethod = SignatureMethod;
			TElXMLReference Ref = new TElXMLReference();
			// This URI must match the ID given to the Object below; LoadFromPart and
			// InternalValidate look for the same string.
			Ref.URI = "#idPackageObject";
			Ref.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
			Ref.DigestMethod = FDigestMethod;
			Signer.References.Add(Ref);
			// Subclass references are added after the package-object reference, so the
			// package-object reference is always first in the list.
			CreateCustomReferences(Signer.References);
			Signer.IncludeKey = IncludeKey;
			Signer.KeyData = KeyData;
			// OnPrepareSignature fires before GenerateSignature, so handlers can still change
			// signer settings that affect generation.
			DoPrepareSignature(Signer);
			if (FAsyncMode)
				Signer.GenerateSignatureAsync();
			else
				Signer.GenerateSignature();
			// The ID is set after GenerateSignature, on the Signature object it produced.
			Signer.Signature.ID = FSignatureId;
			TElXMLObject Obj = new TElXMLObject();
			Signer.Signature.Objects.Add(Obj);
			Obj.ID = "idPackageObject";
			TElXMLManifest Mfst = new TElXMLManifest();
			Obj.DataList.Add(Mfst);
			int i;
			// Adds one manifest reference per signed part and computes a digest only when
			// CreateReference did not already supply one.
			int LastPartIndex = FSignedParts.Count - 1;
			i = 0;
			if (i <= LastPartIndex)
			do {
				Ref = (FSignedParts[i] as TElOfficeOpenXMLSignedPart).CreateReference();
				if ((Ref.DigestValue != null ? Ref.DigestValue.Length : 0) == 0)
					(FSignedParts[i] as TElOfficeOpenXMLSignedPart).CalculateDigest(Ref);
				Mfst.Add(Ref);
				i ++;
			}
			while (!(i == LastPartIndex + 1));
			TElXMLProperty Prop = new TElXMLProperty();
			Prop.ID = "idSignatureTime";
			Prop.Target = "#" + Signer.Signature.ID;
			// The property node is a wrapper element that the property owns; LoadFromPart later
			// searches its children for the SignatureTime element.
			Prop.PropertyNode = SignatureDocument.CreateElement("dummy");
			Prop.OwnPropertyNode = true;
			Prop.PropertyNode.AppendChild(FSignatureTime.SaveToXML(SignatureDocument));
			TElXMLSignatureProperties Prp = new TElXMLSignatureProperties();
			Prp.Add(Prop);
			Obj.DataList.Add(Prp);
			// Custom objects get the same target as the signature-time property; no formatter is
			// passed.
			CreateCustomObjects(Signer.Signature.Objects, Prop.Target, SignatureDocument, null);
			// OnBeforeSign fires after every reference and object is in place and before the
			// signature value is produced or saved.
			DoBeforeSign(Signer);
			TElXMLDOMNode Node = SignatureDocument;
			// In async mode the signer writes a pending signature into the document and returns
			// the state that the InitiateAsyncSign overloads hand back to the caller.
			if (FAsyncMode)
				FAsyncState = Signer.InitiateAsyncSign(FAsyncPars, ref Node, FAsyncData);
			else
				Signer.Save(ref Node);
			DoAfterSign(Signer);
			// The signature XML is written to the part only after OnAfterSign has had its chance
			// to change the signer.
			SignatureDocument.SaveToStream(FSignaturePart.GetStream(false));
			FSignaturePart.CloseStream();
			;
		  }
		  finally
		  {
		    // The signer and the local document are freed on every path, so after signing
		    // FSignatureDocument is still not set.
		    object tempRef_Signer = Signer;
		    FreeAndNil(ref tempRef_Signer);
		    Signer = (TElXMLSigner) tempRef_Signer;
		    object tempRef_SignatureDocument = SignatureDocument;
		    FreeAndNil(ref tempRef_SignatureDocument);
		    SignatureDocument = (TElXMLDOMDocument) tempRef_SignatureDocument;
		  }
			;
			FCalculated = true;
		}
		
		/// <summary>
		/// Maps the verifier's checks to one package status. Key-level failures (InvalidSignature)
		/// mark every signed part as InvalidSignature, while reference-level results go on to
		/// validate each part.
		/// </summary>
		protected internal TSBOfficeOpenXMLSignatureValidationStatus InternalValidate()
		{
			TSBOfficeOpenXMLSignatureValidationStatus Result;
			int i;
			bool DigestWasChecked;
			// ValidateSignature uses whatever key data the caller assigned to FVerifier before
			// this call.
			if (FVerifier.ValidateSignature())
			{
				Result = TSBOfficeOpenXMLSignatureValidationStatus.Valid;
				DigestWasChecked = false;
				int LastRefIndex = FVerifier.References.Count - 1;
				i = 0;
				if (i <= LastRefIndex)
				do {
					// A signature that lacks the package-object reference is not accepted as
					// valid, even when every other reference checks out.
					if (FVerifier.References[i].URI == "#idPackageObject")
						DigestWasChecked = true;
					if (!(FVerifier.ValidateReference(FVerifier.References[i])))
					{
						// A failing package-object reference ends the loop at once, while other
						// failures only set InvalidReferenceDigest and keep scanning, so a later
						// package-object failure still takes precedence.
						if (FVerifier.References[i].URI == "#idPackageObject")
						{
							Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest;
							break;
						}
						Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest;
					}
					i ++;
				}
				while (!(i == LastRefIndex + 1));
				// Subclass references are checked only when every standard reference passed.
				if ((Result == TSBOfficeOpenXMLSignatureValidationStatus.Valid) && !(CheckCustomReferences(FVerifier.References)))
					Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidApplicationObjectReferenceDigest;
				// This overrides any earlier result. An empty reference list therefore yields
				// InvalidPackageObjectReferenceDigest.
				if (!(DigestWasChecked))
					Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest;
			}
			else if (FVerifier.KeyDataNeeded)
				Result = TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate;
			else
				Result = TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
			// For InvalidSignature, InvalidPackageObjectReferenceDigest and
			// InvalidApplicationObjectReferenceDigest, every part is marked InvalidSignature and
			// per-part validation is skipped.
			if (((Result != TSBOfficeOpenXMLSignatureValidationStatus.Valid) && !(Result == TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest)) && !(Result == TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate))
			{
				int LastMarkIndex = FSignedParts.Count - 1;
				i = 0;
				if (i <= LastMarkIndex)
				do {
					(FSignedParts[i] as TElOfficeOpenXMLSignedPart).FValidationStatus = TSBOfficeOpenXMLPartValidationStatus.InvalidSignature;
					i ++;
				}
				while (!(i == LastMarkIndex + 1));
				return Result;
			}
			// Validates every part even after a failure is found. Only a Valid result is
			// downgraded: a valid signature with one failing part gives ValidButNotParts, while
			// InvalidReferenceDigest and NoCertificate stay as they are.
			int LastPartIndex = FSignedParts.Count - 1;
			i = 0;
			if (i <= LastPartIndex)
			do {
				if ((((FSignedParts[i] as TElOfficeOpenXMLSignedPart).Validate() != TSBOfficeOpenXMLPartValidationStatus.Valid) && (Result == TSBOfficeOpenXMLSignatureValidationStatus.Valid)))
					Result = TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts;
				i ++;
			}
			while (!(i == LastPartIndex + 1));
			return Result;
		}
		
		/// <summary>
		/// Virtual so subclasses can replace the hook; the default only raises the event when a
		/// handler is attached.
		/// </summary>
		protected internal virtual void DoPrepareSignature(TElXMLSigner Signer)
		{
			if (FOnPrepareSignature != null)
				FOnPrepareSignature(this, Signer);
		}
		
		protected internal virtual void DoBeforeSign(TElXMLSigner Signer)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(this, Signer);
		}
		
		protected internal virtual void DoAfterSign(TElXMLSigner Signer)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(this, Signer);
		}
		
		/// <summary>
		/// Parses the signature part into FSignatureDocument and FVerifier, rebuilds FSignedParts
		/// from the package manifest, and loads the signature time, custom objects and embedded
		/// certificates.
		/// </summary>
		protected internal override void LoadFromPart(TElOfficePackagePart Part)
		{
			Stream Stream;
			TElXMLObject Obj;
			TElXMLManifest Man;
			TElXMLReference Ref;
			TElXMLSignatureProperties Props;
			TElOfficeOpenXMLSignedPart Prt;
			TElXMLDOMElement el;
			string s = null;
			string t = null;
			base.LoadFromPart(Part);
		  Stream = Part.GetStream();
		  try
		  {
		    Stream.Position = 0;
		    FSignatureDocument = new TElXMLDOMDocument();
		    FSignatureDocument.LoadFromStream(Stream);
		    FVerifier = new TElXMLVerifier(null);
		    // The verifier's XAdES processor is created here and marked as owned, so Reset frees
		    // it.
		    FOwnXAdESProcessor = true;
		    FXAdESProcessor = new TElXAdESVerifier(null);
		    FVerifier.XAdESProcessor = FXAdESProcessor as TElXAdESVerifier;
		    FVerifier.Load(FSignatureDocument.DocumentElement);
		    ;
		  }
		  finally
		  {
			Part.CloseStream();
		  }
			// The crypto provider manager is assigned after the stream is closed but before any
			// validation uses the verifier.
			FVerifier.CryptoProviderManager = CryptoProviderManager;
			int i;
			int LastRefIndex = FVerifier.References.Count - 1;
			i = 0;
			if (i <= LastRefIndex)
			do {
				// The digest method is taken from the package-object reference, so later part
				// additions would use the same digest as the loaded signature.
				if (FVerifier.References[i].URI == "#idPackageObject")
				{
					FDigestMethod = FVerifier.References[i].DigestMethod;
					break;
				}
				i ++;
			}
			while (!(i == LastRefIndex + 1));
			Obj = null;
			int LastObjIndex = FVerifier.Signature.Objects.Count - 1;
			i = 0;
			if (i <= LastObjIndex)
			do {
				if (FVerifier.Signature.Objects[i].ID == "idPackageObject")
				{
					Obj = FVerifier.Signature.Objects[i];
					break;
				}
				i ++;
			}
			while (!(i == LastObjIndex + 1));
			if (Obj == null)
				throw new EElOfficeSecurityError(733477, "The package-specific Object element not found");
			// The package Object must hold exactly one Manifest and one SignatureProperties, in
			// either order; any other combination throws 733478.
			if (Obj.DataList.Count != 2)
				throw new EElOfficeSecurityError(733478, "Invalid package-specific Object element");
			if ((Obj.DataList[0] is TElXMLManifest) && Obj.DataList[1] is TElXMLSignatureProperties)
			{
				Man = Obj.DataList[0] as TElXMLManifest;
				Props = Obj.DataList[1] as TElXMLSignatureProperties;
			}
			else if ((Obj.DataList[1] is TElXMLManifest) && Obj.DataList[0] is TElXMLSignatureProperties)
			{
				Man = Obj.DataList[1] as TElXMLManifest;
				Props = Obj.DataList[0] as TElXMLSignatureProperties;
			}
			else
				throw new EElOfficeSecurityError(733478, "Invalid package-specific Object element");
			int LastManifestIndex = Man.Count - 1;
			i = 0;
			if (i <= LastManifestIndex)
			do {
				Ref = Man[i];
				// The reference URI is turned into a part URI, its ContentType query value is
				// read, and the path is resolved against the signature part's folder after the
				// query is removed.
				s = ConvertPartIRIToURI(Ref.URI);
				t = GetValueFromQueryComponent(GetPartURIQueryComponent(s), "ContentType");
				s = ResolveRelativePartURI(GetPartURIPath(Part.URI), RemovePartURIQueryComponent(s));
				// Allowed chains are: no transform; a single C14N or relationship transform; or a
				// relationship transform followed by C14N. For example [Relationship, C14N]
				// passes, while [C14N, Relationship] or any chain of three throws.
				if ((Ref.TransformChain.Count == 1 && !((Ref.TransformChain[0]) is TElXMLC14NTransform) && !((Ref.TransformChain[0]) is TElOfficeOpenXMLRelationshipTransform)) || (Ref.TransformChain.Count == 2 && (!((Ref.TransformChain[1]) is TElXMLC14NTransform) || !((Ref.TransformChain[0]) is TElOfficeOpenXMLRelationshipTransform))) || (Ref.TransformChain.Count > 2))
					throw new EElOfficeSecurityError(733480, "Invalid transform in package-specific Manifest element");
				// The relationships content type chooses the relationship-part subclass, which
				// handles relationship transforms.
				if (t == @"application/vnd.openxmlformats-package.relationships+xml")
					Prt = new TElOfficeOpenXMLSignedRelationshipPart(this);
				else
					Prt = new TElOfficeOpenXMLSignedPart(this);
				try
				{
					Prt.LoadFromReference(Ref, s, t);
					FSignedParts.Add(Prt);
				}
				catch (System.Exception)
				{
					object tempRef_Prt = Prt;
					FreeAndNil(ref tempRef_Prt);
					Prt = (TElOfficeOpenXMLSignedPart) tempRef_Prt;
					throw;
				}
				i ++;
			}
			while (!(i == LastManifestIndex + 1));
			FSignatureId = FVerifier.Signature.ID;
			int LastPropIndex = Props.Count - 1;
			i = 0;
			if (i <= LastPropIndex)
			do {
				// Accepts the idSignatureTime property when its target is empty or points at this
				// signature. If several match, the last one loaded wins.
				if ((Props[i].ID == "idSignatureTime") && (Props[i].Target == null || Props[i].Target.Length == 0 || Props[i].Target == "#" + FVerifier.Signature.ID))
				{
					el = FindChildElement(Props[i].PropertyNode, "SignatureTime", "http://schemas.openxmlformats.org/package/2006/digital-signature", "");
					if (el != null)
						FSignatureTime.LoadFromXML(el);
				}
				i ++;
			}
			while (!(i == LastPropIndex + 1));
			// Custom objects are loaded before certificates, and LoadEmbeddedCertificates needs
			// FSignaturePart and FVerifier to be set.
			LoadCustomObjects(FVerifier.Signature.Objects);
			LoadEmbeddedCertificates();
			ReleaseString(ref s);
			ReleaseString(ref t);
			;
		}
		
		/// <summary>
		/// Subclass hooks: InternalValidate calls CheckCustomReferences only when all standard
		/// references passed, InternalSign calls CreateCustomReferences and CreateCustomObjects,
		/// and LoadFromPart calls LoadCustomObjects.
		/// </summary>
		protected internal abstract bool CheckCustomReferences(TElXMLReferenceList Refs);
		
		
		protected internal abstract void CreateCustomObjects(TElXMLObjectList Objects, string Target, TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter);
		
		
		protected internal abstract void CreateCustomReferences(TElXMLReferenceList Refs);
		
		
		protected internal abstract void LoadCustomObjects(TElXMLObjectList Objects);
		
		public abstract void AddCoreProperties();
		
		public abstract void AddDocument();
		
		public abstract bool IsCorePropertiesSigned();
		
		public abstract bool IsDocumentSigned();
		
		public TElOfficeOpenXMLBaseSignatureHandler(TSBComponentBase Owner) : base(Owner)
		{
			// The signed-part list, time and certificate storage are created here and owned for
			// the handler's lifetime; Reset clears them and Destroy frees them.
			FSignedParts = new ArrayList();
			FSignatureTime = new TElOfficeXMLSignatureTime();
			FCertificates = new TElMemoryCertStorage(null);
			FDigestMethod = 1;
			FSignatureId = "idSignature1";
			FSignaturePartName = "";
			// With this default, Sign(certificate) embeds the key info inside the signature
			// instead of creating certificate parts.
			FEmbedCertificateDefault = TSBOfficeOpenXMLEmbedCertificate.InSignature;
			FSignatureDocument = null;
			FVerifier = null;
			FSignerCertificate = null;
			FSignerKeyData = null;
			FXAdESProcessor = null;
			FOwnXAdESProcessor = false;
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = EmptyArray();
			;
		}
		
		public TElOfficeOpenXMLBaseSignatureHandler() : this(null)
		{
		}
		
		public override void Destroy()
		{
			// Reset runs first because it uses FSignedParts, FSignatureTime and FCertificates,
			// which are freed afterwards.
			Reset();
			object tempRef_FCertificates = FCertificates;
			FreeAndNil(ref tempRef_FCertificates);
			FCertificates = (TElCustomCertStorage) tempRef_FCertificates;
			object tempRef_FSignatureTime = FSignatureTime;
			FreeAndNil(ref tempRef_FSignatureTime);
			FSignatureTime = (TElOfficeXMLSignatureTime) tempRef_FSignatureTime;
			object tempRef_FSignedParts = FSignedParts;
			FreeAndNil(ref tempRef_FSignedParts);
			FSignedParts = (ArrayList) tempRef_FSignedParts;
			ReleaseString(ref FSignatureId);
			ReleaseString(ref FSignaturePartName);
			base.Destroy();
		}
		
		/// <summary>
		/// Returns the handler to its unsigned state: it frees every signed part, the parsed
		/// document, the verifier and an owned XAdES processor. CertStorage, SignatureId,
		/// SignaturePartName, the event handlers and the ownership flag are kept.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			int i;
			int LastPartIndex = FSignedParts.Count - 1;
			i = 0;
			if (i <= LastPartIndex)
			do {
				(FSignedParts[i] as TElOfficeOpenXMLSignedPart).Free();
				// Each slot is set to null after Free so the list never holds a freed object
				// before Clear runs.
				FSignedParts[i] = null;
				i ++;
			}
			while (!(i == LastPartIndex + 1));
			FSignedParts.Clear();
		  object tempRef_FSignatureDocument = FSignatureDocument;
		  FreeAndNil(ref tempRef_FSignatureDocument);
		  FSignatureDocument = (TElXMLDOMDocument) tempRef_FSignatureDocument;
		  object tempRef_FVerifier = FVerifier;
		  FreeAndNil(ref tempRef_FVerifier);
		  FVerifier = (TElXMLVerifier) tempRef_FVerifier;
			FSignatureTime.Clear();
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			FDigestMethod = 1;
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = EmptyArray();
			if (FOwnXAdESProcessor)
			{
				object tempRef_FXAdESProcessor = FXAdESProcessor;
				FreeAndNil(ref tempRef_FXAdESProcessor);
				FXAdESProcessor = (TElXAdESProcessor) tempRef_FXAdESProcessor;
			}
			else
				FXAdESProcessor = null;
		}
		
		public void Sign(TElX509Certificate Certificate)
		{
			Sign(Certificate, FEmbedCertificateDefault);
		}
		
		/// <summary>
		/// Creates the signature part, optionally stores the certificate in a certificate part,
		/// signs, and rolls back the parts it added if signing fails.
		/// </summary>
		public void Sign(TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedParts.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			// A missing certificate is accepted only in async mode; the signature is then started
			// without key data and the certificate can be supplied later to CompleteAsyncSign.
			if (!(IsAlive(Certificate)) && !FAsyncMode)
				throw new EElOfficeSecurityError(733471, "No certificate");
			TElXMLKeyInfoX509Data KI;
			TElOfficePackagePart CertPart = null;
			short SignatureMethod;
			bool PartCreated = false;
		  // CreateSignaturePart runs before the try, so a failure there has no rollback to do.
		  CreateSignaturePart();
		  try
		  {
			if (IsAlive(Certificate) && ((EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart) || (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)))
			{
				CertPart = CreateCertificatePart(Certificate, ref PartCreated);
				FSignaturePart.Relationships.Add(GenerateUniqueIdForRelationship(FSignaturePart.Relationships), GetRelativePartURI(CertPart.URI, GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
				if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)
				{
					// InSignedCertificatePart also signs the certificate part and the signature
					// part's certificate relationships, so the certificate is covered by the
					// signature itself.
					AddPart(CertPart);
					AddPartRelationshipSourceType(FSignaturePart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
				}
			}
			if (IsAlive(Certificate))
			{
				KI = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
				try
				{
					KI.Certificate = Certificate;
					KI.IncludeDataParams = 8;
					KI.IncludeKeyValue = true;
					SignatureMethod = ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
					// Key info goes into the signature XML only in InSignature mode;
					// certificate-part modes rely on the relationship added above.
					InternalSign(KI, SignatureMethod, EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature);
				}
				finally
				{
					object tempRef_KI = KI;
					FreeAndNil(ref tempRef_KI);
					KI = (TElXMLKeyInfoX509Data) tempRef_KI;
				}
				;
			}
			else
				InternalSign(null, 2, (EmbedCertificate != TSBOfficeOpenXMLEmbedCertificate.None));
			;
		  }
		  catch (System.Exception E)
		  {
			// When DefaultExceptionHandler returns true the exception is rethrown at once and none
			// of the rollback below runs.
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
			// Removes the relationship that CreateSignaturePart added last, then the signature
			// part; the certificate part is deleted only if this call created it, so a reused
			// existing part stays.
			FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
			FPackage.DeletePart(FSignaturePart.URI);
			FSignaturePart = null;
			if ((CertPart != null) && PartCreated)
				FPackage.DeletePart(CertPart.URI);
			throw;
		  }
		}
		
		public void Sign(TElCustomCertStorage CertStorage)
		{
			Sign(CertStorage, FEmbedCertificateDefault);
		}
		
		/// <summary>
		/// Same flow as the certificate overload, but writes one certificate part per storage entry
		/// and takes the signature method from the first certificate.
		/// </summary>
		public void Sign(TElCustomCertStorage CertStorage, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedParts.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			if (!(IsAlive(CertStorage)))
				throw new EElOfficeSecurityError(733471, "No certificate");
			TElXMLKeyInfoX509Data KI;
			TElOfficePackagePart CertPart;
			ArrayList CreatedParts = new ArrayList();
			short SignatureMethod;
			bool PartCreated;
			int i;
		  CreateSignaturePart();
		  try
		  {
			if ((EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart) || (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart))
			{
				int LastCertIndex = CertStorage.Count - 1;
				i = 0;
				if (i <= LastCertIndex)
				do {
					PartCreated = false;
					CertPart = CreateCertificatePart(CertStorage[i], ref PartCreated);
					// Only newly created parts are tracked, so rollback never deletes a
					// certificate part that already existed.
					if (PartCreated)
						CreatedParts.Add(CertPart);
					FSignaturePart.Relationships.Add(GenerateUniqueIdForRelationship(FSignaturePart.Relationships), GetRelativePartURI(CertPart.URI, GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
					if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)
						AddPart(CertPart);
					i ++;
				}
				while (!(i == LastCertIndex + 1));
				// The relationship source type is added once after the loop, which covers all
				// certificate relationships of the signature part.
				if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)
					AddPartRelationshipSourceType(FSignaturePart.URI, "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
			}
			KI = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
			try
			{
				KI.CertStorage = CertStorage;
				KI.IncludeDataParams = 8;
				KI.IncludeKeyValue = true;
				// An empty storage throws here inside the try, so the signature part created above
				// is rolled back before the error reaches the caller.
				if (CertStorage.Count > 0)
					SignatureMethod = ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
				else
					throw new EElOfficeSecurityError(733471, "No certificate");
				InternalSign(KI, SignatureMethod, EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature);
			}
			finally
			{
				object tempRef_KI = KI;
				FreeAndNil(ref tempRef_KI);
				KI = (TElXMLKeyInfoX509Data) tempRef_KI;
			}
			;
		  }
		  catch (System.Exception E)
		  {
			if (DefaultExceptionHandler(E, InternalObjectID))
				throw;
			FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
			FPackage.DeletePart(FSignaturePart.URI);
			FSignaturePart = null;
			int LastCreatedIndex = CreatedParts.Count - 1;
			i = 0;
			if (i <= LastCreatedIndex)
			do {
				FPackage.DeletePart((CreatedParts[i] as TElOfficePackagePart).URI);
				i ++;
			}
			while (!(i == LastCreatedIndex + 1));
		  object tempRef_CreatedParts = CreatedParts;
		  FreeAndNil(ref tempRef_CreatedParts);
		  CreatedParts = (ArrayList) tempRef_CreatedParts;
			throw;
		  }
		  object tempRef_CreatedParts1 = CreatedParts;
		  FreeAndNil(ref tempRef_CreatedParts1);
		  CreatedParts = (ArrayList) tempRef_CreatedParts1;
			;
		}
		
		/// <summary>
		/// Signs with caller-supplied key data and signature method and writes no certificate
		/// parts.
		/// </summary>
		public void Sign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedParts.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			if (KeyData == null)
				throw new EElOfficeSecurityError(733472, "No key data");
			CreateSignaturePart();
			try
			{
				InternalSign(KeyData, SignatureMethod, EmbedKeyInSignature);
				;
			}
			catch (System.Exception E)
			{
				if (DefaultExceptionHandler(E, InternalObjectID))
					throw;
				FOriginPart.Relationships.Delete(FOriginPart.Relationships.Count - 1);
				FPackage.DeletePart(FSignaturePart.URI);
				throw;
			}
		}
		
		/// <summary>
		/// Finds a key that verifies the signature. It tries the certificate of the first chain,
		/// then every other embedded certificate, then CertStorage, then non-X.509 key info from
		/// the signature itself, and the first result that is not InvalidSignature wins.
		/// </summary>
		public TSBOfficeOpenXMLSignatureValidationStatus Validate()
		{
			TSBOfficeOpenXMLSignatureValidationStatus Result;
			CheckLicenseKey();
			if (SwSLicenseKeySet() && !(SwSPackageIncluded(21)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			// The results are cleared before any check, so a failed validation leaves both as
			// null.
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!(IsCalculated))
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			TElXMLKeyInfoX509Data CertKI;
			TElX509Certificate Cert;
			int i;
			// The signature part is loaded on first use; a load failure becomes InvalidSignature
			// unless DefaultExceptionHandler asks for a rethrow.
			if ((FVerifier == null) || !(FSignatureDocument != null))
			{
				try
				{
					LoadFromPart(FSignaturePart);
				}
				catch (System.Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			// Stays NoCertificate when no candidate exists at all; otherwise the method returns
			// the last candidate's result.
			Result = TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate;
			CertKI = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = CertKI;
		  try
		  {
			if (FCertificates.ChainCount > 0)
			{
				Cert = FCertificates[FCertificates.get_Chains(0)];
				CertKI.Certificate = Cert;
				Result = InternalValidate();
				// Returning from inside the try still runs the finally block below, so CertKI is
				// freed and the verifier's key data cleared on every path.
				if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
				{
					FSignerCertificate = Cert;
		  			return Result;
				}
			}
			else
				Cert = null;
			int LastCertIndex = FCertificates.Count - 1;
			i = 0;
			if (i <= LastCertIndex)
			do
			{
				// Skips the chain certificate already tried above.
				if (FCertificates[i] != Cert)
				{
					CertKI.Certificate = FCertificates[i];
					Result = InternalValidate();
					if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
					{
						FSignerCertificate = FCertificates[i];
		  				return Result;
					}
				}
				i ++;
			}
			while (!(i == LastCertIndex + 1));
			if (IsAlive(FCertStorage))
			{
				int LastStorageIndex = FCertStorage.Count - 1;
				i = 0;
				if (i <= LastStorageIndex)
				do
				{
					if (FCertStorage[i] != Cert)
					{
						CertKI.Certificate = FCertStorage[i];
						Result = InternalValidate();
						if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
						{
							FSignerCertificate = FCertStorage[i];
		  					return Result;
						}
					}
					i ++;
				}
				while (!(i == LastStorageIndex + 1));
			}
			;
		  }
		  finally
		  {
		    object tempRef_CertKI = CertKI;
		    FreeAndNil(ref tempRef_CertKI);
		    CertKI = (TElXMLKeyInfoX509Data) tempRef_CertKI;
		    FVerifier.KeyData = null;
		  }
		  ;
			int LastKeyInfoIndex = FVerifier.Signature.KeyInfo.Count - 1;
			i = 0;
			if (i <= LastKeyInfoIndex)
			do
			{
				// X.509 key info is skipped because those certificates were already collected into
				// FCertificates by LoadEmbeddedCertificates.
				if ((FVerifier.Signature.KeyInfo[i] is TElXMLKeyInfoData) && !(FVerifier.Signature.KeyInfo[i] is TElXMLKeyInfoX509Data))
				{
					FVerifier.KeyData = (FVerifier.Signature.KeyInfo[i]) as TElXMLKeyInfoData;
					Result = InternalValidate();
					// The key data is detached before returning, because these objects belong to
					// the signature's KeyInfo list.
					FVerifier.KeyData = null;
					if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
					{
						FSignerKeyData = (FVerifier.Signature.KeyInfo[i]) as TElXMLKeyInfoData;
						return Result;
					}
				}
				i ++;
			}
			while (!(i == LastKeyInfoIndex + 1));
			return Result;
		}
		
		/// <summary>
		/// Checks the signature against one given certificate and records it as the signer when the
		/// result is anything but InvalidSignature.
		/// </summary>
		public TSBOfficeOpenXMLSignatureValidationStatus Validate(TElX509Certificate Certificate)
		{
			TSBOfficeOpenXMLSignatureValidationStatus Result;
			CheckLicenseKey();
			if (SwSLicenseKeySet() && !(SwSPackageIncluded(21)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!(IsAlive(Certificate)))
				throw new EElOfficeSecurityError(733471, "No certificate");
			if (!(IsCalculated))
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			TElXMLKeyInfoX509Data CertKI;
			if ((FVerifier == null) || !(FSignatureDocument != null))
			{
				try
				{
					LoadFromPart(FSignaturePart);
				}
				catch (System.Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			CertKI = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			CertKI.Certificate = Certificate;
			FVerifier.KeyData = CertKI;
			try
			{
				Result = InternalValidate();
			}
			finally
			{
				object tempRef_CertKI = CertKI;
				FreeAndNil(ref tempRef_CertKI);
				CertKI = (TElXMLKeyInfoX509Data) tempRef_CertKI;
			}
			if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
				FSignerCertificate = Certificate;
			return Result;
		}
		
		/// <summary>
		/// Checks the signature against caller-supplied key data; this object is not freed here and
		/// stays assigned to the verifier afterwards.
		/// </summary>
		public TSBOfficeOpenXMLSignatureValidationStatus Validate(TElXMLKeyInfoData KeyData)
		{
			TSBOfficeOpenXMLSignatureValidationStatus Result;
			CheckLicenseKey();
			if (SwSLicenseKeySet() && !(SwSPackageIncluded(21)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (KeyData == null)
				throw new EElOfficeSecurityError(733472, "No key data");
			if (!(IsCalculated))
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if ((FVerifier == null) || !(FSignatureDocument != null))
			{
				try
				{
					LoadFromPart(FSignaturePart);
				}
				catch (System.Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature;
				}
			}
			FVerifier.KeyData = KeyData;
			Result = InternalValidate();
			if (Result != TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature)
				FSignerKeyData = KeyData;
			return Result;
		}
		
		/// <summary>
		/// Replaces the XAdES processor with a new owned signer and generates its qualifying
		/// properties now; set DigestMethod first, because the current value is copied into the
		/// XAdES digest settings.
		/// </summary>
		public void GenerateXAdES(short XAdESForm, TElX509Certificate SigningCertificate)
		{
			TElXAdESSigner XA;
			if (FOwnXAdESProcessor)
			{
				object tempRef_FXAdESProcessor = FXAdESProcessor;
				FreeAndNil(ref tempRef_FXAdESProcessor);
				FXAdESProcessor = (TElXAdESProcessor) tempRef_FXAdESProcessor;
			}
			FOwnXAdESProcessor = true;
			XA = new TElXAdESSigner(null);
			FXAdESProcessor = XA;
			XA.XAdESVersion = 3;
			XA.IgnoreTimestampFailure = false;
			XA.SignedPropertiesReferenceDigestMethod = FDigestMethod;
			XA.SigningCertificatesDigestMethod = FDigestMethod;
			if (SigningCertificate != null)
			{
				XA.SigningCertificates = new TElMemoryCertStorage(null);
				XA.OwnSigningCertificates = true;
				// The signing certificate is placed in a storage that the XAdES signer owns.
				XA.SigningCertificates.Add(SigningCertificate, false);
			}
			XA.SigningTime = UTCNow();
			XA.Generate(XAdESForm);
		}
		
		public void GenerateXAdES(short XAdESForm, TElX509Certificate SigningCertificate, TElCustomTSPClient TSPClient)
		{
			GenerateXAdES(XAdESForm, SigningCertificate);
			(FXAdESProcessor as TElXAdESSigner).TSPClient = TSPClient;
		}
		
		/// <summary>
		/// Every InitiateAsyncSign overload runs a Sign overload in async mode; EndAsyncOperation
		/// runs in finally, so async mode is cleared even when Sign throws.
		/// </summary>
		public  TElDCAsyncState InitiateAsyncSign()
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				// The cast selects the certificate overload; with no certificate, Sign takes the
				// keyless async path.
				Sign((TElX509Certificate)null);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				Sign(Certificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				Sign(CertStorage, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// Pars is stored by BeginAsyncOperation and passed to the signer's InitiateAsyncSign
		/// inside InternalSign.
		/// </summary>
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, EmptyArray());
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, EmptyArray());
			try
			{
				Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, EmptyArray());
			try
			{
				Sign(CertStorage, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// AdditionalData goes through BeginAsyncOperation into FAsyncData, which InternalSign
		/// passes to the signer.
		/// </summary>
		public  TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(Certificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(CertStorage, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// Combines parameters and additional data; the certificate is again left for
		/// CompleteAsyncSign.
		/// </summary>
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(CertStorage, EmbedCertificate);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		/// <summary>
		/// Key-data variant with parameters and additional data; Sign still rejects null key data
		/// even in async mode.
		/// </summary>
		public  TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				Result = EndAsyncOperation();
			}
			return Result;
		}
		
		public override void CompleteAsyncSign(TElDCAsyncState State)
		{
			// The certificate is taken from the async state and freed afterwards. If it is
			// missing, the overload below switches the embedding mode to None.
			TElX509Certificate Cert = __Global.ExtractCertificateFromAsyncState(State);
			try
			{
				CompleteAsyncSign(State, Cert, FEmbedCertificateDefault);
			}
			finally
			{
				object tempRef_Cert = Cert;
				FreeAndNil(ref tempRef_Cert);
				Cert = (TElX509Certificate) tempRef_Cert;
			}
		}
		
		/// <summary>
		/// Finishes a pending async signature in FSignatureDocument, optionally writes a
		/// certificate part, then saves the XML back to the signature part and parses it again.
		/// </summary>
		public  void CompleteAsyncSign(TElDCAsyncState State, TElX509Certificate Certificate, TSBOfficeOpenXMLEmbedCertificate EmbedCertificate)
		{
			if (FSignatureDocument == null)
				throw new EElOfficeSecurityError(733510, "Cannot complete async sign (no signature)");
			if (!(IsAlive(Certificate)))
				EmbedCertificate = TSBOfficeOpenXMLEmbedCertificate.None;
			// The signed parts are fixed once the signature value exists, so a certificate can no
			// longer be added to them.
			if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart)
				throw new EElOfficeSecurityError(733495, "Cannot embed certificate into a signed part after signing");
			TElXMLSigner Signer;
			TElXMLKeyInfoX509Data KI;
			TElOfficePackagePart CertPart;
			bool PartCreated;
			// A certificate part added at this stage is linked only through the signature part's
			// relationships.
			if (EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InCertificatePart)
			{
				PartCreated = false;
				CertPart = CreateCertificatePart(Certificate, ref PartCreated);
				FSignaturePart.Relationships.Add(GenerateUniqueIdForRelationship(FSignaturePart.Relationships), GetRelativePartURI(CertPart.URI, GetPartURIPath(FSignaturePart.URI)), "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate");
			}
			Signer = new TElXMLSigner(null);
			try
			{
				Signer.CryptoProviderManager = CryptoProviderManager;
				if (FXAdESProcessor is TElXAdESSigner)
					Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
				// Only InSignature mode passes key info for inclusion in the completed signature.
				if (IsAlive(Certificate) && EmbedCertificate == TSBOfficeOpenXMLEmbedCertificate.InSignature)
				{
					KI = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
					try
					{
						KI.Certificate = Certificate;
						KI.IncludeDataParams = 8;
						KI.IncludeKeyValue = true;
						Signer.KeyData = KI;
						Signer.IncludeKey = true;
						Signer.CompleteAsyncSign(FSignatureDocument, State);
					}
					finally
					{
						object tempRef_KI = KI;
						FreeAndNil(ref tempRef_KI);
						KI = (TElXMLKeyInfoX509Data) tempRef_KI;
					}
					;
				}
				else
					Signer.CompleteAsyncSign(FSignatureDocument, State);
				// UpdateSignature writes the completed XML to the part, and LoadFromPart then
				// parses it again from that part.
				UpdateSignature();
				LoadFromPart(FSignaturePart);
				;
			}
			finally
			{
				object tempRef_Signer = Signer;
				FreeAndNil(ref tempRef_Signer);
				Signer = (TElXMLSigner) tempRef_Signer;
			}
		}
		
		/// <summary>
		/// Overwrites the signature part with the current FSignatureDocument; this needs an
		/// attached package and a calculated signature.
		/// </summary>
		public void UpdateSignature()
		{
			Stream Stream;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!(IsCalculated))
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
		  Stream = FSignaturePart.GetStream(false);
		  try
		  {
		    Stream.Position = 0;
		    FSignatureDocument.SaveToStream(Stream);
		    // The stream is truncated at the end of the new content, so a shorter document leaves
		    // no trailing bytes: 5000 old bytes and 4800 new ones give a length of 4800.
		    Stream.SetLength(Stream.Position);
		    ;
		  }
		  finally
		  {
			FSignaturePart.CloseStream();
		  }
		    ;
		}
		
		/// <summary>
		/// Adds a caller-built signed part and returns its index; a URI that is already signed is
		/// rejected.
		/// </summary>
		public int AddSignedPart(TElOfficeOpenXMLSignedPart Part)
		{
			int Result;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (Part == null)
				throw new EElOfficeSecurityError(733485, "No signed part available");
			if (GetSignedPartByURI(Part.URI) != null)
				throw new EElOfficeSecurityError(733493, "Signed part already exists");
			Result = FSignedParts.Add(Part);
			return Result;
		}
		
		public void InsertSignedPart(int Index, TElOfficeOpenXMLSignedPart Part)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (Part == null)
				throw new EElOfficeSecurityError(733485, "No signed part available");
			if (GetSignedPartByURI(Part.URI) != null)
				throw new EElOfficeSecurityError(733493, "Signed part already exists");
			FSignedParts.Insert(Index, Part);
		}
		
		/// <summary>
		/// The part is freed before it is removed; an index outside the list makes the ArrayList
		/// indexer throw.
		/// </summary>
		public void DeleteSignedPart(int Index)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			(FSignedParts[Index] as TElOfficeOpenXMLSignedPart).Free();
			FSignedParts.RemoveAt(Index);
		}
		
		/// <summary>
		/// Linear scan that returns the first part whose URI compares equal under ComparePartURI,
		/// or null when none does.
		/// </summary>
		public TElOfficeOpenXMLSignedPart GetSignedPartByURI(string URI)
		{
			TElOfficeOpenXMLSignedPart Result = null;
			int i;
			int LastPartIndex = FSignedParts.Count - 1;
			i = 0;
			if (i <= LastPartIndex)
			do {
				if (ComparePartURI((FSignedParts[i] as TElOfficeOpenXMLSignedPart).URI, URI) == 0)
				{
					Result = FSignedParts[i] as TElOfficeOpenXMLSignedPart;
					break;
				}
				i ++;
			}
			while (!(i == LastPartIndex + 1));
			return Result;
		}
		
		/// <summary>
		/// Matches on the source part URI that the relationships belong to, not on the URI of the
		/// relationships part.
		/// </summary>
		public TElOfficeOpenXMLSignedRelationshipPart GetSignedRelationshipPartByPartURI(string PartURI)
		{
			TElOfficeOpenXMLSignedRelationshipPart Result = null;
			int i;
			int LastPartIndex = FSignedParts.Count - 1;
			i = 0;
			if (i <= LastPartIndex)
			do {
				if ((FSignedParts[i] as TElOfficeOpenXMLSignedPart is TElOfficeOpenXMLSignedRelationshipPart) && ComparePartURI((FSignedParts[i] as TElOfficeOpenXMLSignedRelationshipPart).PartURI, PartURI) == 0)
				{
					Result = FSignedParts[i] as TElOfficeOpenXMLSignedRelationshipPart;
					break;
				}
				i ++;
			}
			while (!(i == LastPartIndex + 1));
			return Result;
		}
		
		/// <summary>
		/// Signs another signature part together with its certificate relationships, so that
		/// signature and its certificates are covered by this one.
		/// </summary>
		public  void AddCounterSignature(TElOfficePackagePart ASignaturePart)
		{
			TElOfficeOpenXMLSignedRelationshipPart Prt;
			int i;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (ASignaturePart == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			if (ASignaturePart.ContentType != "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml")
				throw new EElOfficeSecurityError(733479, "Invalid package part content type");
			AddPart(ASignaturePart);
			if (ASignaturePart.Relationships.Count > 0)
			{
				Prt = new TElOfficeOpenXMLSignedRelationshipPart(this, GetRelationshipURI(ASignaturePart.URI), "application/vnd.openxmlformats-package.relationships+xml", ASignaturePart.URI);
				Prt.FDigestMethod = FDigestMethod;
				int LastRelIndex = ASignaturePart.Relationships.Count - 1;
				i = 0;
				if (i <= LastRelIndex)
				do {
					if (ASignaturePart.Relationships[i].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate")
						Prt.AddSourceId(ASignaturePart.Relationships[i].ID);
					i ++;
				}
				while (!(i == LastRelIndex + 1));
				// A relationship part is kept only when the other signature has at least one
				// certificate relationship; otherwise it is freed.
				if (Prt.SourceIdCount > 0)
					FSignedParts.Add(Prt);
				else
				{
					object tempRef_Prt = Prt;
					FreeAndNil(ref tempRef_Prt);
					Prt = (TElOfficeOpenXMLSignedRelationshipPart) tempRef_Prt;
				}
			}
		}
		
		/// <summary>
		/// Wraps a package part in a signed-part entry that takes the handler's current digest
		/// method.
		/// </summary>
		public int AddPart(TElOfficePackagePart Part)
		{
			TElOfficeOpenXMLSignedPart Prt;
			int Result;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (Part == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			if (GetSignedPartByURI(Part.URI) != null)
				throw new EElOfficeSecurityError(733493, "Signed part already exists");
			Prt = new TElOfficeOpenXMLSignedPart(this, Part.URI, Part.ContentType);
			Prt.FDigestMethod = FDigestMethod;
			Result = FSignedParts.Add(Prt);
			return Result;
		}
		
		/// <summary>
		/// Looks the part up in the attached package and then defers to AddPart, which adds the
		/// calculated and duplicate checks.
		/// </summary>
		public int AddPart(string URI)
		{
			TElOfficePackagePart Part;
			int Result;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			Part = FPackage.GetPart(URI);
			if (Part == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			Result = AddPart(Part);
			return Result;
		}
		
		/// <summary>
		/// Reuses the relationship entry already in the list for this source part, or creates one,
		/// and then restricts it by relationship type.
		/// </summary>
		public void AddPartRelationshipSourceType(string PartURI, string SourceType)
		{
			TElOfficeOpenXMLSignedRelationshipPart Prt;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if ((PartURI != null ? PartURI.Length : 0) == 0)
				throw new EElOfficeSecurityError(733483, "No package part available");
			Prt = GetSignedRelationshipPartByPartURI(PartURI);
			if (Prt == null)
			{
				Prt = new TElOfficeOpenXMLSignedRelationshipPart(this, GetRelationshipURI(PartURI), "application/vnd.openxmlformats-package.relationships+xml", PartURI);
				Prt.FDigestMethod = FDigestMethod;
				FSignedParts.Add(Prt);
			}
			Prt.AddSourceType(SourceType);
		}
		
		/// <summary>
		/// Adds every relationship ID of the part, so the whole relationships part is signed; a
		/// second call for the same part throws 733492.
		/// </summary>
		public int AddPartRelationships(TElOfficePackagePart Part)
		{
			TElOfficeOpenXMLSignedRelationshipPart Prt;
			int Result;
			string s;
			int i;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733490, "Cannot modify signed parts (signature already calculated)");
			if (Part == null)
				throw new EElOfficeSecurityError(733483, "No package part available");
			if (Part.Relationships.Count == 0)
				throw new EElOfficeSecurityError(733484, "No relationships");
			s = GetRelationshipURI(Part.URI);
			if (GetSignedPartByURI(s) != null)
				throw new EElOfficeSecurityError(733492, "Signed relationship part already exists");
			Prt = new TElOfficeOpenXMLSignedRelationshipPart(this, s, "application/vnd.openxmlformats-package.relationships+xml", Part.URI);
			Prt.FDigestMethod = FDigestMethod;
			Result = FSignedParts.Add(Prt);
			int LastRelIndex = Part.Relationships.Count - 1;
			i = 0;
			if (i <= LastRelIndex)
			do {
				Prt.AddSourceId(Part.Relationships[i].ID);
				i ++;
			}
			while (!(i == LastRelIndex + 1));
			ReleaseString(ref s);
			return Result;
		}
		
		/// <summary>
		/// Returns false for a null part instead of throwing.
		/// </summary>
		public bool IsPartSigned(TElOfficePackagePart Part)
		{
			bool Result;
			if (Part == null)
				Result = false;
			else
				Result = GetSignedPartByURI(Part.URI) != null;
			return Result;
		}
		
		public bool IsPartSigned(string URI)
		{
			bool Result = GetSignedPartByURI(URI) != null;
			return Result;
		}
		/// <summary>
		/// Collects every certificate linked from the signature part with the certificate
		/// relationship type, then every certificate in the signature's KeyInfo, into
		/// FCertificates.
		/// </summary>
		internal void LoadEmbeddedCertificates()
		{
		  TElX509Certificate Certificate = null;
			TElOfficePackagePart CertPart;
			string s;
			int i;
			int LastRelIndex = FSignaturePart.Relationships.Count - 1;
			i = 0;
			if (i <= LastRelIndex)
			do {
				if (FSignaturePart.Relationships[i].RelationshipType == "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate")
				{
					s = ResolveRelativePartURI(GetPartURIPath(FSignaturePart.URI), FSignaturePart.Relationships[i].Target);
					CertPart = FPackage.GetPart(s);
					// Targets that are missing or have another content type are skipped without
					// error.
					if (CertPart != null && CertPart.ContentType == "application/vnd.openxmlformats-package.digital-signature-certificate")
					{
					  try
					  {
					    Certificate = new TElX509Certificate(null);
					    Certificate.LoadFromStream(CertPart.GetStream(), 0);
					    CertPart.CloseStream();
					    FCertificates.Add(Certificate, true);
					    ;
					  }
					  finally
					  {
						// The local certificate object is freed after it has been added to the
						// storage.
						object tempRef_Certificate = Certificate;
						FreeAndNil(ref tempRef_Certificate);
						Certificate = (TElX509Certificate) tempRef_Certificate;
					  }
					}
				}
				i ++;
			}
			while (!(i == LastRelIndex + 1));
			FVerifier.Signature.KeyInfo.ExtractAllCertificates(FCertificates);
		}
	}
}
