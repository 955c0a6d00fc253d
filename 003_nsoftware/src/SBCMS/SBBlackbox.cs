using System;
using System.IO;

namespace SBCMS
{

#pragma warning disable 0219, 0169
[SBTypes.PopulateAsyncMethods(true)]
public class TElSignedCMSMessage : SBCMS.TElCMSMessage
{
	protected internal byte[] FContentType;

	protected internal SBLists.ArrayList FSignatures;

	protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

	protected internal TElCMSContentHash FContentHash;

	protected internal int FContentVersion;

	protected internal bool FSerializeContentOnUpdate;

	protected internal MemoryStream FTempMemoryStream;

	protected internal override void AfterLoad()
	{
		// Loading anything other than signed data is rejected before any state changes, so a
		// failed load leaves the signature list untouched.
		if (FMessage.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData)
		{
			throw new EElCMSError(9254, "No signed data found");
		}

		// Builds one signature object per signer in the loaded message, in signer order, so
		// this[i] matches signer i.
		SetupSignatureRefs();
		if (FContent == null)
		{
			FContent = new SBCMS.TElCMSContent(FMessage.SignedData);
		}

		// A message whose content is empty is treated as detached, so an embedded empty content
		// cannot be told apart from detached content here.
		FDetached = FContent.Size == 0L;
		// The content type is cloned so later edits through ContentType do not change the loaded
		// message's buffer.
		FContentType = SBBufferUtils.__Global.CloneArray(FMessage.SignedData.ContentType);
		FContentVersion = FMessage.SignedData.Version;
	}

	protected internal override void BeforeSave()
	{
		int I = 0;
		int SignerInd = 0;
		bool NonIASAndProcessed = false;
		FMessage.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;

		// The message's signer list is rebuilt from scratch on every save, so signature objects
		// are the only source of truth for signers.
		while (FMessage.SignedData.SignerCount > 0)
		{
			FMessage.SignedData.RemoveSigner(0);
		}

		{
			int stop = SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				do
				{
					// Each signature prepares its signer before it is copied, so the copy carries
					// the signature's final values.
					this[I].BeforeSave();

					SignerInd = FMessage.SignedData.AddSigner();
					FMessage.SignedData.get_Signers(SignerInd).Assign(this[I].FPKCS7Signer);
					// Any signer identified by something other than issuer and serial number
					// forces version 3 below unless ContentVersion is set.
					if (FMessage.SignedData.get_Signers(SignerInd).Issuer.IssuerType != SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						NonIASAndProcessed = true;
					}

					I++;
				}
				while (!(I > stop));
			}
		}

		// A nonzero ContentVersion always wins. With it zero, plain data content and only
		// issuer-and-serial signers give version 1; other content types or any other signer
		// identifier give version 3.
		if (FContentVersion != 0)
		{
			FMessage.SignedData.Version = FContentVersion;
		}
		else
		{
			if (NonIASAndProcessed || !SBBufferUtils.__Global.CompareContent(FContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA))
			{
				FMessage.SignedData.Version = 3;
			}
			else
			{
				FMessage.SignedData.Version = 1;
			}
		}

		FMessage.SignedData.ContentType = FContentType;
		// Content parts are rebuilt only for new or multipart messages or when
		// SerializeContentOnUpdate is set. Otherwise the cached content bytes from loading are
		// kept as they were.
		if (FNew || FMessage.SignedData.IsMultipart || FSerializeContentOnUpdate)
		{
			FMessage.SignedData.PreserveCachedContent = !(FNew || FSerializeContentOnUpdate);
			FMessage.SignedData.ClearContentParts();
			// Detached messages get no content parts, so only the signatures are written.
			if (!Detached)
			{
				{
					int stop = Content.GetSourceCount() - 1;
					I = 0;
					if (I <= stop)
					{
						do
						{
							// Content sources are cloned into parts in source order, and the part
							// order defines the encoded content.
							SignerInd = FMessage.SignedData.AddContentPart();
							Content.GetSource(I).Clone(FMessage.SignedData.get_ContentParts(SignerInd));
							I++;
						}
						while (!(I > stop));
					}
				}
			}
		}
		else
		{
			FMessage.SignedData.PreserveCachedContent = true;
		}
	}

	protected internal override void Reset()
	{
		// Signatures are freed before the base reset, while the message they point into still
		// exists.
		if (FSignatures != null)
		{
			ClearSignatures();
		}

		base.Reset();
		FMessage.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
		FMessage.SignedData.Version = 0;
		// After a reset the message is an empty signed-data shell with plain data content and
		// version 0, so BeforeSave will pick the version.
		FMessage.SignedData.ContentType = (byte[])(SBPKCS7.__Global.SB_OID_PKCS7_DATA);
	}

	internal struct CertExportState
	{
		public SBCustomCertStorage.TElCustomCertStorage Storage;
	}

	internal struct ValidationExportState
	{
		public SBCustomCertStorage.TElCustomCertStorage Storage;
		public SBCRLStorage.TElMemoryCRLStorage Crls;
		public SBLists.ArrayList Ocsps;
	}

	/// <summary>
	/// Appends to the existing list without clearing it, so callers must start from an empty list
	/// to avoid duplicate signature objects.
	/// </summary>
	protected internal virtual void SetupSignatureRefs()
	{
		int i = 0;
		TElCMSSignature Sig = null;
		{
			int stop = FMessage.SignedData.SignerCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					Sig = new SBCMS.TElCMSSignature(this, FMessage.SignedData.get_Signers(i));
					FSignatures.Add((object)(Sig));
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	protected internal bool GetUseImplicitContent()
	{
		bool result = false;

		if (FMessage != null)
		{
			result = FMessage.UseImplicitContent;
		}
		else
		{
			result = false;
		}

		return result;
	}

	protected internal void SetUseImplicitContent(bool Value)
	{
		if (FMessage != null)
		{
			FMessage.UseImplicitContent = Value;
		}
	}

	/// <summary>
	/// Returns null when the message or its certificate store is absent. Callers test the result
	/// before exporting from it.
	/// </summary>
	protected internal virtual SBCustomCertStorage.TElCustomCertStorage GetCertificates()
	{
		SBCustomCertStorage.TElCustomCertStorage result = null;
		if ((FMessage != null && FMessage.SignedData != null) && FMessage.SignedData.Certificates != null)
		{
			result = FMessage.SignedData.Certificates;
		}

		return result;
	}

	protected internal virtual SBCRLStorage.TElMemoryCRLStorage GetCRLs()
	{
		SBCRLStorage.TElMemoryCRLStorage result = null;
		if ((FMessage != null && FMessage.SignedData != null) && FMessage.SignedData.CRLs != null)
		{
			result = FMessage.SignedData.CRLs;
		}

		return result;
	}

	protected internal virtual SBOCSPStorage.TElOCSPResponseStorage GetOCSPResponses()
	{
		SBOCSPStorage.TElOCSPResponseStorage result = null;
		if ((FMessage != null && FMessage.SignedData != null) && FMessage.SignedData.OCSPs != null)
		{
			result = FMessage.SignedData.OCSPs;
		}

		return result;
	}

	protected internal int GetSignatureCount()
	{
		int result = 0;
		result = FSignatures.Count;
		return result;
	}

	protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
	{
		if (!ReferenceEquals(FCertStorage, Value))
		{
			FCertStorage = Value;
		}
	}

	/// <summary>
	/// The new message must be signed data with exactly as many signers as there are signatures,
	/// because signatures are rebound to signers by position.
	/// </summary>
	protected internal void SwitchBaseMessage(SBPKCS7.TElPKCS7Message NewMsg)
	{
		int I = 0;
		if (NewMsg.ContentType != SBPKCS7.TSBPKCS7ContentType.ctSignedData)
		{
			throw new EElCMSError(9251, "No signed data found");
		}

		if (NewMsg.SignedData.SignerCount != SignatureCount)
		{
			throw new EElCMSError(9289, "Bad template");
		}

		SBPKCS7.TElPKCS7Message OldMessage = FMessage;
		{
			int stop = SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				do
				{
					this[I].UpdateOwner(this, NewMsg.SignedData.get_Signers(I));
					I++;
				}
				while (!(I > stop));
			}
		}

		// Content type and version are read from the current message before FMessage is replaced
		// and freed. Moving these lines after the swap would read the new message instead.
		FContentType = SBBufferUtils.__Global.CloneArray(FMessage.SignedData.ContentType);
		FContentVersion = FMessage.SignedData.Version;
		FMessage = NewMsg;
		object OldObj = OldMessage;
		// The old message is freed here, so nothing may still hold references into it once this
		// method returns.
		SBUtils.__Global.FreeAndNil(ref OldObj);
		OldMessage = (SBPKCS7.TElPKCS7Message)OldObj;
	}

	public TElCMSSignature GetSignature(int Index)
	{
		TElCMSSignature result = null;
		result = FSignatures[Index] as TElCMSSignature;
		return result;
	}

	public TElSignedCMSMessage() : base()
	{
		FSignatures = new SBLists.ArrayList();
		FDetached = false;
		FContentType = (byte[])(SBPKCS7.__Global.SB_OID_PKCS7_DATA);
		FContentVersion = 0;
		FContentHash = new SBCMS.TElCMSContentHash();
		FSerializeContentOnUpdate = false;
		FTempMemoryStream = null;
	}

	/// <summary>
	/// Signatures are freed before the list that holds them, and the content hash and content type
	/// buffer are released before the base class tears down the message.
	/// </summary>
	public override void Destroy()
	{
		ClearSignatures();
		object Obj = FSignatures;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FSignatures = (SBLists.ArrayList)Obj;
		Obj = FContentHash;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FContentHash = (TElCMSContentHash)Obj;
		SBUtils.__Global.ReleaseArray(ref FContentType);
		FCertStorage = null;
		base.Destroy();
	}

	/// <summary>
	/// Returns the index of the new signature, which is always the last position.
	/// </summary>
	public int AddSignature()
	{
		int result = 0;
		int _I_temp = 0;
		TElCMSSignature Signature = new SBCMS.TElCMSSignature(this);
		_I_temp = FSignatures.Add((object)(Signature));
		result = _I_temp;
		return result;
	}

	/// <summary>
	/// The signature object is freed, and every later index shifts down by one.
	/// </summary>
	public void RemoveSignature(int Index)
	{
		((TElCMSSignature)(object)FSignatures[Index]).Free();
		FSignatures.RemoveAt(Index);
	}

	/// <summary>
	/// Each signature is freed before the list is emptied, so the list never holds freed objects
	/// afterwards.
	/// </summary>
	public void ClearSignatures()
	{
		int i = 0;
		{
			int stop = FSignatures.Count - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					((TElCMSSignature)FSignatures[i]).Free();
					i++;
				}
				while (!(i > stop));
			}
		}
		FSignatures.Clear();
	}

	/// <summary>
	/// Message-level certificates are exported first, then each signature's tree is walked.
	/// </summary>
	public void ExtractAllCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
	{
		CertExportState Data = default(CertExportState);
		int i = 0;
		Data.Storage = Storage;
		if (SBUtils.__Global.IsAlive(Certificates))
		{
			Certificates.ExportTo(Data.Storage);
		}

		{
			int stop = SignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportSignatureCertificates(ref Data, this[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	/// <summary>
	/// Walks the whole signature tree. Countersignatures recurse here, and timestamps recurse back
	/// through their own signatures, so any nesting depth is covered.
	/// </summary>
	internal static void ExportSignatureCertificates(ref TElSignedCMSMessage.CertExportState a, SBCMS.TElCMSSignature Sig)
	{
		int i = 0;
		Sig.CertificateValues.ExportTo(a.Storage);
		{
			int stop = Sig.CountersignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportSignatureCertificates(ref a,Sig[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.TimestampCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportTimestampCertificates(ref a,Sig.get_Timestamps(i));
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.ValidationTimestampCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportTimestampCertificates(ref a,Sig.get_ValidationTimestamps(i));
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.ContentTimestampCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportTimestampCertificates(ref a,Sig.get_ContentTimestamps(i));
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.RevocationValues.OCSPResponseCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					// Certificates embedded in OCSP responses are exported too, since they can be
					// needed to check those responses.
					Sig.RevocationValues.get_OCSPResponses(i).Certificates.ExportTo(a.Storage);
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	/// <summary>
	/// A timestamp's own certificates come first, then those of the signatures inside it.
	/// </summary>
	internal static void ExportTimestampCertificates(ref TElSignedCMSMessage.CertExportState a, SBCMS.TElCMSTimestamp Tsp)
	{
		int i = 0;
		Tsp.FCertificates.ExportTo(a.Storage);
		{
			int stop = Tsp.SignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					ExportSignatureCertificates(ref a,Tsp[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	/// <summary>
	/// Any of the three targets may be null or not alive. That kind of element is then skipped, and
	/// the others are still gathered.
	/// </summary>
	public void ExtractAllValidationElements(SBCustomCertStorage.TElCustomCertStorage Storage, SBCRLStorage.TElMemoryCRLStorage Crls, SBLists.ArrayList Ocsps)
	{
		int i = 0;
		ValidationExportState Data = default(ValidationExportState);
		Data.Storage = Storage;
		Data.Crls = Crls;
		Data.Ocsps = Ocsps;
		if (SBUtils.__Global.IsAlive(Data.Storage) && SBUtils.__Global.IsAlive(Certificates))
		{
			Certificates.ExportTo(Data.Storage);
		}

		if (SBUtils.__Global.IsAlive(Data.Crls) && SBUtils.__Global.IsAlive(CRLs))
		{
			CRLs.ExportTo(Data.Crls);
		}

		if (SBUtils.__Global.IsAlive(Data.Ocsps) && SBUtils.__Global.IsAlive(OCSPResponses))
		{
			{
				int stop = OCSPResponses.Count - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						// OCSP responses are added to the list by reference, not copied, so their
						// lifetime stays tied to this message.
						Data.Ocsps.Add((object)(OCSPResponses[i]));
						i++;
					}
					while (!(i > stop));
				}
			}
		}

		{
			int stop = SignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					CollectSignatureValidation(ref Data, this[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	/// <summary>
	/// Only the certificate store is checked for null here. CRL and OCSP targets are checked only
	/// when revocation values are included.
	/// </summary>
	internal static void CollectSignatureValidation(ref TElSignedCMSMessage.ValidationExportState a, SBCMS.TElCMSSignature Sig)
	{
		int i = 0;
		if (a.Storage != null)
		{
			Sig.CertificateValues.ExportTo(a.Storage);
		}

		{
			int stop = Sig.CountersignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					CollectSignatureValidation(ref a,Sig[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.TimestampCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					CollectTimestampValidation(ref a,Sig.get_Timestamps(i));
					i++;
				}
				while (!(i > stop));
			}
		}
		{
			int stop = Sig.ValidationTimestampCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					CollectTimestampValidation(ref a,Sig.get_ValidationTimestamps(i));
					i++;
				}
				while (!(i > stop));
			}
		}
		// Revocation values are read only when the signature marks them as included.
		if (Sig.RevocationValues.Included)
		{
			if (a.Crls != null)
			{
				{
					int stop = Sig.RevocationValues.CRLCount - 1;
					i = 0;
					if (i <= stop)
					{
						do
						{
							a.Crls.Add(Sig.RevocationValues[i]);
							i++;
						}
						while (!(i > stop));
					}
				}
			}

			if (a.Ocsps != null)
			{
				{
					int stop = Sig.RevocationValues.OCSPResponseCount - 1;
					i = 0;
					if (i <= stop)
					{
						do
						{
							a.Ocsps.Add((object)(Sig.RevocationValues.get_OCSPResponses(i)));
							i++;
						}
						while (!(i > stop));
					}
				}
			}
		}
	}

	/// <summary>
	/// A timestamp carries its own certificates, CRLs and OCSP responses, which are gathered before
	/// those of the signatures it contains.
	/// </summary>
	internal static void CollectTimestampValidation(ref TElSignedCMSMessage.ValidationExportState a, SBCMS.TElCMSTimestamp Tsp)
	{
		int i = 0;
		if (a.Storage != null)
		{
			Tsp.FCertificates.ExportTo(a.Storage);
		}

		if (a.Crls != null)
		{
			Tsp.FCRLs.ExportTo(a.Crls);
		}

		if (a.Ocsps != null)
		{
			{
				int stop = Tsp.FOCSPResponses.Count - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						a.Ocsps.Add((object)(Tsp.FOCSPResponses[i]));
						i++;
					}
					while (!(i > stop));
				}
			}
		}

		{
			int stop = Tsp.SignatureCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					CollectSignatureValidation(ref a,Tsp[i]);
					i++;
				}
				while (!(i > stop));
			}
		}
	}

	public byte[] ContentType
	{
		get {
			return FContentType;
		}
		set {
			FContentType = value;
		}
	}

	public int ContentVersion
	{
		get {
			return FContentVersion;
		}
		set {
			FContentVersion = value;
		}
	}

	public SBCustomCertStorage.TElCustomCertStorage Certificates
	{
		get {
			return GetCertificates();
		}
	}

	public SBCRLStorage.TElMemoryCRLStorage CRLs
	{
		get {
			return GetCRLs();
		}
	}

	public SBOCSPStorage.TElOCSPResponseStorage OCSPResponses
	{
		get {
			return GetOCSPResponses();
		}
	}

	[System.Runtime.CompilerServices.IndexerName("Signatures")]
	public SBCMS.TElCMSSignature this[int Index]
	{
		get {
			return GetSignature(Index);
		}
	}

	public int SignatureCount
	{
		get {
			return GetSignatureCount();
		}
	}

	public bool UseImplicitContent
	{
		get {
			return GetUseImplicitContent();
		}
		set {
			SetUseImplicitContent(value);
		}
	}

	public bool SerializeContentOnUpdate
	{
		get {
			return FSerializeContentOnUpdate;
		}
		set {
			FSerializeContentOnUpdate = value;
		}
	}

	public SBCustomCertStorage.TElCustomCertStorage CertStorage
	{
		get {
			return FCertStorage;
		}
		set {
			SetCertStorage(value);
		}
	}
}
#pragma warning restore 0219, 0169
}

// SBXMLSec.TElXMLReferenceList repeats the built copy in SBXMLSig/TElXMLSigProcessor.cs: kept out.
#if SBCMS_XMLSEC_REFERENCE_LIST
namespace SBXMLSec
{

#pragma warning disable 0219, 0169
/// <summary>
/// An ordered list that owns its references. Delete and Clear free the items they remove.
/// </summary>
public class TElXMLReferenceList : SBBaseClasses.TSBDisposableBase
{
	protected internal SBLists.ArrayList FRefs;

	protected internal int GetCount()
	{
		int result = 0;
		result = FRefs.Count;
		return result;
	}

	protected internal SBXMLSec.TElXMLReference GetReference(int Index)
	{
		SBXMLSec.TElXMLReference result = null;
		if (Index >= 0 && Index < Count)
		{
			result = (SBXMLSec.TElXMLReference)(object)FRefs[Index];
		}
		else
		{
			// Out-of-range indexes raise an error instead of returning null.
			throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
		}

		return result;
	}
	public TElXMLReferenceList() : base()
	{
		FRefs = new SBLists.ArrayList();
	}

	public override void Destroy()
	{
		Clear();
		object Obj = FRefs;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FRefs = (SBLists.ArrayList)Obj;
		base.Destroy();
	}

	public int Add()
	{
		int result = 0;
		int _I_temp = 0;

		_I_temp = FRefs.Add((object)(new SBXMLSec.TElXMLReference()));
		result = _I_temp;
		return result;
	}

	/// <summary>
	/// A null reference is not stored, and -1 is returned instead of an index.
	/// </summary>
	public int Add(SBXMLSec.TElXMLReference AReference)
	{
		int result = 0;
		int _I_temp = 0;

		if (AReference != null)
		{
			_I_temp = FRefs.Add((object)(AReference));
			result = _I_temp;
		}
		else
		{
			result = -1;
		}

		return result;
	}

	/// <summary>
	/// A null reference is silently ignored. A non-null one shifts later items up by one.
	/// </summary>
	public void Insert(int Index, SBXMLSec.TElXMLReference AReference)
	{
		if (AReference != null)
		{
			FRefs.Insert(Index, (object)(AReference));
		}
	}

	public void Delete(int Index)
	{
		if (Index >= 0 && Index < Count)
		{
			((TElXMLReference)(object)FRefs[Index]).Free();
			FRefs.RemoveAt(Index);
		}
		else
		{
			throw new SBXMLDefs.EElXMLError(724995, "Index out of bounds ({0}).", Index);
		}
	}

	public virtual void Clear()
	{
		int i = 0;
		{
			int stop = FRefs.Count - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					((TElXMLReference)FRefs[i]).Free();
					// Each slot is nulled after its item is freed, so the list never points at a
					// freed reference while it is being emptied.
					FRefs[i] = null;
					i++;
				}
				while (!(i > stop));
			}
		}
		FRefs.Clear();
	}

	public int IndexOf(SBXMLSec.TElXMLReference AReference)
	{
		int result = 0;
		result = FRefs.IndexOf((object)(AReference));
		return result;
	}

	public int Count
	{
		get {
			return GetCount();
		}
	}

	[System.Runtime.CompilerServices.IndexerName("Reference")]
	public	SBXMLSec.TElXMLReference this[int Index]
	{
		get {
			return GetReference(Index);
		}
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public SBXMLSec.TElXMLReference get_ReferenceDefault(int Index)
	{
		return GetReference(Index);
	}
}
#pragma warning restore 0219, 0169
}
#endif
