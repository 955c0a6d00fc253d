/*
 * Represents one Authenticode signature over a file held by a TTalveLixManager owner. It either
 * parses an existing signed CMS message (Load, which checks the indirect-data content, opus info,
 * statement type and timestamps) or builds and signs a new one (Init then CalcSignature), and Save
 * writes it back. The owner supplies the file digest, the read-only check, the remote-signing
 * settings and the signature list used for index moves. FMessage is the working CMS message, and
 * FCertificates holds its certificates and replaces the message's list on Save. Timestamping is a
 * two-step exchange: StartTimestamp returns a request and sets a pending flag, and
 * CompleteTimestamp consumes the server response; once a timestamp exists, the timestamp methods
 * and CheckReadOnly refuse changes until RemoveTimestamp.
 */
using System;
using System.IO;

namespace SBAuthenticode
{
	public partial class TTalveLixSignature : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Full encoded bytes of the signature as read by Load, from the stream's starting position
		/// to its end; CalcSignature does not fill it.
		/// </summary>
		protected internal byte[] FSignatureValue;
		/// <summary>
		/// File digest recorded inside the signed indirect-data content; Validate compares it with
		/// FActualDigest to detect a changed file.
		/// </summary>
		protected internal byte[] FFileDigest;
		protected internal TSBAuthenticodeDigestAlgorithm FFileDigestAlgorithm;
		/// <summary>
		/// OID of the file digest algorithm; Init derives it from the algorithm, while Load reads
		/// it from the content and derives the algorithm from it.
		/// </summary>
		protected internal byte[] FFileDigestOID;
		/// <summary>
		/// Statement type carried in a signed attribute; with acsUnknown, CalcSignature adds no
		/// statement-type attribute.
		/// </summary>
		protected internal TSBAuthenticodeStatementType FStatementType;
		protected internal byte[] FStatementOID;
		protected internal string FDescription;
		protected internal string FURL;
		/// <summary>
		/// Working signed CMS message. Index 0 is the signature used everywhere in this class, and
		/// its countersignatures and unsigned attributes carry the timestamps.
		/// </summary>
		protected internal SBCMS.TElSignedCMSMessage FMessage;
		/// <summary>
		/// Cached verdict. Only acvUnknown makes the Validity getter run Validate, so any other
		/// value, including acvCorrupted set by ProcessError, is returned as is.
		/// </summary>
		protected internal TSBAuthenticodeValidity FValidity;
		/// <summary>
		/// Last code and text recorded by ProcessError, kept even when the error did not throw.
		/// </summary>
		protected internal int FErrorCode;
		protected internal string FErrorMessage;
		/// <summary>
		/// Certificates collected for this signature. Save replaces the CMS message's certificate
		/// list with these, and RemoveTimestamp drops the entries whose Tag is 13398.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCertificates;
		protected internal System.DateTime FSigningTime;
		protected internal SBPKCS7Utils.TElPKCS7Attributes FSignedAttributes;
		protected internal SBPKCS7Utils.TElPKCS7Attributes FUnsignedAttributes;
		/// <summary>
		/// Digest computed by the owner over the current file; Validate refreshes it, and
		/// CalcSignature starts it as a copy of the new file digest.
		/// </summary>
		protected internal byte[] FActualDigest;
		/// <summary>
		/// Message digest of CMS signature 0, copied after signing or loading.
		/// </summary>
		protected internal byte[] FSignatureDigest;
		protected internal int FSignatureDigestAlgorithm;
		protected internal byte[] FSignatureDigestOID;
		protected internal SBX509.TElX509Certificate FSigningCertificate;
		/// <summary>
		/// Set by a successful StartTimestamp and cleared by CompleteTimestamp or CancelTimestamp;
		/// FTimestampPendingType records which completion routine to use.
		/// </summary>
		protected internal bool FTimestampPending;
		protected internal TSBAuthenticodeTimestampType FTimestampPendingType;
		protected internal TTalveLixTimestamp FTimestamp;
		/// <summary>
		/// Stream passed to Load. It is stored only when Load reaches its end and is later freed by
		/// Clear, so the caller gives up ownership of it at that point.
		/// </summary>
		protected internal System.IO.Stream FMessageStream;
		/// <summary>
		/// Manager holding this signature; it supplies digests, read-only checks, the signing mode
		/// and the signature list. Destroy sets it to null.
		/// </summary>
		protected internal TTalveLixManager FOwner;
		
		/// <summary>
		/// Starts every field at its empty or unknown value and creates the owned helpers
		/// (certificate storage, CMS message, attribute sets), which Clear later empties instead of
		/// recreating.
		/// </summary>
		public TTalveLixSignature(TTalveLixManager AOwner) 
		{
			FOwner = AOwner;
			FSignatureValue = SBUtils.__Global.EmptyArray();
			FActualDigest = SBUtils.__Global.EmptyArray();
			FCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
			FDescription = SBStrUtils.__Global.EmptyString;
			FErrorCode = 0;
			FErrorMessage = SBStrUtils.__Global.EmptyString;
			FFileDigest = SBUtils.__Global.EmptyArray();
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FFileDigestOID = SBUtils.__Global.EmptyArray();
			FMessage = new SBCMS.TElSignedCMSMessage();
			FMessageStream = null;
			FSignatureDigest = SBUtils.__Global.EmptyArray();
			FSignatureDigestAlgorithm = 0;
			FSignatureDigestOID = SBUtils.__Global.EmptyArray();
			FSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FSigningCertificate = null;
			FSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FStatementOID = SBUtils.__Global.EmptyArray();
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FTimestamp = null;
			FTimestampPending = false;
			FTimestampPendingType = TSBAuthenticodeTimestampType.actLegacy;
			FUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FURL = SBStrUtils.__Global.EmptyString;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
		}

		/// <summary>
		/// Clear runs first because it still uses FCertificates, the attribute sets and FMessage;
		/// only afterwards are those owned objects freed. Each FreeAndNil goes through an object
		/// temporary because it takes a reference of type object.
		/// </summary>
		public override void  Destroy()
		{
			Clear();
			
			object Temp = FUnsignedAttributes;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FUnsignedAttributes = (SBPKCS7Utils.TElPKCS7Attributes) Temp;
			
			Temp = FSignedAttributes;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSignedAttributes = (SBPKCS7Utils.TElPKCS7Attributes) Temp;
			
			Temp = FMessage;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMessage = (SBCMS.TElSignedCMSMessage) Temp;
			
			Temp = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCertificates = (SBCustomCertStorage.TElMemoryCertStorage) Temp;
			FOwner = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Delegates to the owner without a null check, so the signature must belong to a manager.
		/// The Index setter performs the same move but does nothing when there is no owner.
		/// </summary>
		public void  Move(int NewIndex)
		{
			this.FOwner.MoveSignature(this, NewIndex);
		}
		
		/// <summary>
		/// Asks the owner to drop this signature; a detached signature is left alone.
		/// </summary>
		public void  Remove()
		{
			if (FOwner != null)
				this.FOwner.RemoveSignature(this);
		}
		
		/// <summary>
		/// Returns request bytes to send to a timestamp server. The pending flag is cleared before
		/// building, so a failure leaves no stale pending state, and it is set again only once a
		/// non-empty request exists. Legacy requests are base64 text ending in CR LF; trusted
		/// requests are only a hash of the signature value. Any other enum value throws 9217.
		/// </summary>
		public byte[] StartTimestamp(TSBAuthenticodeTimestampType TimestampType)
		{
			if (FTimestamp != null)
				throw new ETalveLixError(9226, "Cannot change a timestamped signature: remove the timestamp first");
			
			byte[] TimestampRequest;
			FTimestampPending = false;
			switch (TimestampType)
			{
				case TSBAuthenticodeTimestampType.actLegacy: 
					TimestampRequest = CreateLegacyTimestampRequest();
					break;
				
				case TSBAuthenticodeTimestampType.actTrusted: 
					TimestampRequest = CreateTrustedTimestampRequest();
					break;
				
				default: 
					throw new ETalveLixError(9217, "Invalid argument value");
				
			}
			// An empty request means a builder stopped early, for example when the ASN.1 encoder
			// reported size 0.
			if (SBUtils.__Global.Length(TimestampRequest) == 0)
				throw new ETalveLixError(9227, "Failed to generate a timestamp request");
			FTimestampPending = true;
			FTimestampPendingType = TimestampType;
			return TimestampRequest;
		}
		
		/// <summary>
		/// Passes the server response to the routine matching the type chosen in StartTimestamp and
		/// stores the result as FTimestamp. The pending flag is cleared only after that routine
		/// returns, so if it throws the signature stays pending, and CompleteTimestamp can be
		/// called again or CancelTimestamp used.
		/// </summary>
		public void  CompleteTimestamp(byte[] TimestampResponse)
		{
			if (FTimestamp != null)
				throw new ETalveLixError(9226, "Cannot change a timestamped signature: remove the timestamp first");
			
			if (!FTimestampPending)
				throw new ETalveLixError(9229, "No pending timestamp; call StartTimestamp method first");
			
			switch (FTimestampPendingType)
			{
				
				case TSBAuthenticodeTimestampType.actLegacy: 
						FTimestamp = CompleteLegacyTimestamp(TimestampResponse);
						break;
					
				
				case TSBAuthenticodeTimestampType.actTrusted: 
						FTimestamp = CompleteTrustedTimestamp(TimestampResponse);
						break;
					
			}
			FTimestampPending = false;
		}
		
		/// <summary>
		/// Only drops the pending flag; StartTimestamp added nothing to the message, so nothing
		/// else needs undoing.
		/// </summary>
		public void  CancelTimestamp()
		{
			FTimestampPending = false;
		}
		
		/// <summary>
		/// Removes a completed or loaded timestamp from the first CMS signature, frees the
		/// timestamp object and drops the certificates tagged 13398. Does nothing when there is no
		/// timestamp.
		/// </summary>
		public void  RemoveTimestamp()
		{
			if (FTimestamp == null)
				return ;
			
			
			int Index;
			if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actLegacy)
			{
				
				// Legacy timestamps are stored as countersignatures. The one removed is found by
				// reference against the countersignature kept in FData, and only the first match
				// is removed.
				for (Index = 0; Index < FMessage[0].CountersignatureCount; Index++)
				{
					if ((object) FMessage[0][Index] == FTimestamp.FData)
					{
						FMessage[0].RemoveCountersignature(Index);
						break;
					}
				}
			}
			else if (FTimestamp.TimestampType == TSBAuthenticodeTimestampType.actTrusted)
			{
				
				// Trusted timestamps are stored in the unsigned attribute with the RFC 3161
				// timestamp OID; the whole attribute is removed, with all its values.
				Index = FMessage[0].CustomUnsignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
				if (Index >= 0)
					FMessage[0].CustomUnsignedAttributes.Remove(Index);
			}
			
			SBX509.TElX509Certificate Certificate = null;
			object Temp = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTimestamp = (TTalveLixTimestamp) Temp;
			// Index advances only when nothing is removed, because Remove shifts later entries
			// down. Only FCertificates is filtered here; Save later rebuilds the message
			// certificate list from it.
			Index = 0;
			while (Index < FCertificates.Count)
			{
				Certificate = FCertificates[Index];
				if (13398.Equals(Certificate.Tag))
					FCertificates.Remove(Index);
				else
					Index++;
			}
		}
		
		/// <summary>
		/// Combines the CMS verdict for signature 0 with a file check. The owner recomputes the
		/// file digest (second argument true) into FActualDigest, and a cryptographically valid
		/// signature whose stored FFileDigest differs becomes acvFileChanged. Throws 9222 when
		/// there is no message or no signature.
		/// </summary>
		public void  Validate()
		{
			if ((FMessage == null) || (FMessage.SignatureCount == 0))
				throw new ETalveLixError(9222, "No authenticode signature");
			
			SBCMS.TElCMSSignature Signature = FMessage[0];
			Signature.AuthenticodeMode = true;
			FActualDigest = FOwner.GetDigest(FFileDigestAlgorithm, true);
			switch (Signature.Validate())
			{
				
				case SBPKICommon.TSBCMSSignatureValidity.csvValid: 
						if (SBBufferUtils.__Global.CompareMem(FActualDigest, FFileDigest))
							FValidity = TSBAuthenticodeValidity.acvValid;
						else
							FValidity = TSBAuthenticodeValidity.acvFileChanged;
						break;
					
				
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid: 
						FValidity = TSBAuthenticodeValidity.acvInvalid;
						break;
					
				
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound: 
						FValidity = TSBAuthenticodeValidity.acvNoSigner;
						break;
					
				
				// Any other CMS outcome is reported as acvCorrupted.
				default: 
						FValidity = TSBAuthenticodeValidity.acvCorrupted;
						break;
					
			}
		}
		
		public byte[] SignatureValue
		{
			get
			{
				return FSignatureValue;
			}
			
		}
		
		/// <summary>
		/// Empty until Validate or CalcSignature fills it.
		/// </summary>
		public byte[] ActualDigest
		{
			get
			{
				return FActualDigest;
			}
			
		}
		
		public SBCustomCertStorage.TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
			
		}
		
		public string Description
		{
			get
			{
				return FDescription;
			}
			
		}
		
		public int ErrorCode
		{
			get
			{
				return FErrorCode;
			}
			
		}
		
		public string ErrorMessage
		{
			get
			{
				return FErrorMessage;
			}
			
		}
		
		public byte[] FileDigest
		{
			get
			{
				return FFileDigest;
			}
			
		}
		
		public TSBAuthenticodeDigestAlgorithm FileDigestAlgorithm
		{
			get
			{
				return FFileDigestAlgorithm;
			}
			
		}
		
		public byte[] FileDigestOID
		{
			get
			{
				return FFileDigestOID;
			}
			
		}
		
		/// <summary>
		/// Position in the owner's signature list, or -1 when detached; setting it moves the
		/// signature through the owner and does nothing without one.
		/// </summary>
		public int Index
		{
			set
			{
				SetIndex(value);
			}
			
			get
			{
				return GetIndex();
			}
			
		}
		
		public byte[] SignatureDigest
		{
			get
			{
				return FSignatureDigest;
			}
			
		}
		
		public int SignatureDigestAlgorithm
		{
			get
			{
				return FSignatureDigestAlgorithm;
			}
			
		}
		
		public byte[] SignatureDigestOID
		{
			get
			{
				return FSignatureDigestOID;
			}
			
		}
		
		public SBPKCS7Utils.TElPKCS7Attributes SignedAttributes
		{
			get
			{
				return FSignedAttributes;
			}
			
		}
		
		/// <summary>
		/// Signer information of CMS signature 0, used to match the signing certificate by issuer
		/// and serial number.
		/// </summary>
		public SBPKCS7Utils.TElPKCS7Issuer Signer
		{
			get
			{
				return GetSigner();
			}
			
		}
		
		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			
		}
		
		public System.DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
			
		}
		
		public byte[] StatementOID
		{
			get
			{
				return FStatementOID;
			}
			
		}
		
		public TSBAuthenticodeStatementType StatementType
		{
			get
			{
				return FStatementType;
			}
			
		}
		
		/// <summary>
		/// Null when the signature has no timestamp; a non-null value makes CheckReadOnly and the
		/// timestamp methods throw 9226.
		/// </summary>
		public TTalveLixTimestamp Timestamp
		{
			get
			{
				return FTimestamp;
			}
			
		}
		
		public SBPKCS7Utils.TElPKCS7Attributes UnsignedAttributes
		{
			get
			{
				return FUnsignedAttributes;
			}
			
		}
		
		public string URL
		{
			get
			{
				return FURL;
			}
			
		}
		
		/// <summary>
		/// Validates lazily on first read; see GetValidity.
		/// </summary>
		public TSBAuthenticodeValidity Validity
		{
			get
			{
				return GetValidity();
			}
			
		}
		
		/// <summary>
		/// Builds and signs a new CMS message. It gets the file digest from the owner (second
		/// argument false), wraps it in the indirect-data content and creates the message with that
		/// content. It then adds one signature carrying the opus-info attribute and an optional
		/// statement-type attribute, and signs locally or through the owner's remote callback.
		/// Finally it merges certificates, locates the signing certificate, records the message
		/// digest and validates. Init must have set the algorithms and certificate first.
		/// </summary>
		protected internal void  CalcSignature()
		{
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			FFileDigest = FOwner.GetDigest(FFileDigestAlgorithm, false);
			// The actual digest starts equal to the stored one, so the validity computed here
			// reflects only the CMS check.
			FActualDigest = SBBufferUtils.__Global.CloneArray(FFileDigest);
			
			byte[] SignedData = BuildIndirectDataContent();
			try
			{
				
				FMessage.CreateNew(SignedData, 0, SBUtils.__Global.Length(SignedData));
				FMessage.ContentType = SBBufferUtils.__Global.CloneArray(SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA);
				FMessage.ContentVersion = 1;
				// The content buffer is released here and the same variable is reused for
				// attribute values; the finally block releases whatever it holds last.
				SBUtils.__Global.ReleaseArray(ref SignedData);
				
				byte[] Buffer;
				SBCMS.TElCMSSignature Signature = FMessage[FMessage.AddSignature()];
				Signature.AuthenticodeMode = true;
				Signature.ContentType = (byte[]) SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA;
				Signature.DigestAlgorithm = FSignatureDigestAlgorithm;
				// Without a signing time, the option bit with value 2 is cleared; with one, the
				// time is set and the bit turned on. Init replaces an empty time with the current
				// time, so the first branch applies only when FSigningTime is empty by other
				// means.
				if (SBDateUtils.__Global.IsEmptyDateTime(FSigningTime))
					Signature.SigningOptions = Signature.SigningOptions & - 3;
				else
				{
					
					Signature.SigningTime = FSigningTime;
					Signature.SigningOptions = Signature.SigningOptions | 2;
				}
				// The option bit with value 32 is cleared whatever the earlier settings, since -33
				// keeps every other bit.
				Signature.SigningOptions = Signature.SigningOptions & - 33;
				
				// A custom attribute is appended by growing Count by one, putting the OID in the
				// new slot, then adding the encoded value to that slot's value list.
				int AttributeIndex = Signature.CustomSignedAttributes.Count;
				Signature.CustomSignedAttributes.Count = AttributeIndex + 1;
				Signature.CustomSignedAttributes[AttributeIndex] = (byte[]) SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO;
				SignedData = FormatOpusInfo();
				Signature.CustomSignedAttributes.get_Values(AttributeIndex).Add(SignedData);
				SBUtils.__Global.ReleaseArray(ref SignedData);
				
				if (FStatementType != TSBAuthenticodeStatementType.acsUnknown)
				{
					
					AttributeIndex = Signature.CustomSignedAttributes.Count;
					Signature.CustomSignedAttributes.Count = AttributeIndex + 1;
					Signature.CustomSignedAttributes[AttributeIndex] = (byte[]) SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE;
					// The value is a SEQUENCE (tag 48) holding one OID (tag 6): the commercial
					// key-purpose OID for acsCommercial, and the individual one for any other
					// known type.
					if (FStatementType == TSBAuthenticodeStatementType.acsCommercial)
						Buffer = SBASN1Tree.__Global.FormatAttributeValue((byte) 6, (byte[]) SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE);
					else
						Buffer = SBASN1Tree.__Global.FormatAttributeValue((byte) 6, (byte[]) SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE);
					SignedData = SBASN1.__Global.WritePrimitive(48, Buffer);
					SBUtils.__Global.ReleaseArray(ref Buffer);
					Signature.CustomSignedAttributes.get_Values(AttributeIndex).Add(SignedData);
					SBUtils.__Global.ReleaseArray(ref SignedData);
				}
				
				Signature.UsePSS = FOwner.UsePSS;
				// In remote mode, the owner's callback produces the signature and receives this
				// signature object as context; otherwise Sign is called with the signing
				// certificate.
				if (this.FOwner.RemoteSigningMode)
				{
					Signature.SignRemote(FSigningCertificate, new SBCMS.TSBCMSRemoteSignCallback(FOwner.RemoteSignCallback), this, null);
				}
				else
				{
					Signature.Sign(FSigningCertificate, null);
				}
				
				SBX509.TElX509Certificate Certificate;
				int stop;
				// This loop shape runs AttributeIndex from 0 to Count-1 and is skipped for an
				// empty list. Each message certificate not already present is added to
				// FCertificates.
				stop = FMessage.Certificates.Count - 1;
				AttributeIndex = 0;
				if (AttributeIndex <= stop)
				{
					stop++;
					do 
					{
						Certificate = FMessage.Certificates[AttributeIndex];
						if (!FCertificates.IsPresent(Certificate))
							FCertificates.Add(Certificate, true);
						AttributeIndex++;
					}
					while (AttributeIndex != stop);
				}
				
				// The signing certificate is resolved again from the merged storage by issuer and
				// serial number, so it becomes the matching stored entry, or null if none matches.
				FSigningCertificate = FindSigningCertificate(FCertificates);
				FSignatureDigest = SBBufferUtils.__Global.CloneArray(Signature.MessageDigest);
				switch (Signature.Validate())
				{
					
					case SBPKICommon.TSBCMSSignatureValidity.csvValid: 
							FValidity = TSBAuthenticodeValidity.acvValid;
							break;
						
					
					case SBPKICommon.TSBCMSSignatureValidity.csvInvalid: 
							FValidity = TSBAuthenticodeValidity.acvInvalid;
							break;
						
					
					case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound: 
							FValidity = TSBAuthenticodeValidity.acvNoSigner;
							break;
						
					
					default: 
							FValidity = TSBAuthenticodeValidity.acvCorrupted;
							break;
						
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref SignedData);
			}
		}
		
		/// <summary>
		/// Guard for modifying calls. The owner's read-only state is checked first; a timestamped
		/// signature is then rejected with 9226, because its timestamp was built over the current
		/// signature value.
		/// </summary>
		protected internal void  CheckReadOnly()
		{
			if (FOwner != null)
				FOwner.CheckReadOnly();
			if (FTimestamp != null)
				throw new ETalveLixError(9226, "Cannot change a timestamped signature: remove the timestamp first");
		}
		
		/// <summary>
		/// Resets the signature to the empty state used before Load. It releases buffers and
		/// strings, empties the owned collections without freeing them, and frees the timestamp and
		/// the stream kept by Load. FMessage is cleared only while IsAlive reports it alive.
		/// </summary>
		protected internal void  Clear()
		{
			SBUtils.__Global.ReleaseArray(ref FSignatureValue);
			SBUtils.__Global.ReleaseArray(ref FActualDigest);
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseArray(ref FFileDigest);
			SBUtils.__Global.ReleaseArray(ref FFileDigestOID);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
			SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
			SBUtils.__Global.ReleaseArray(ref FStatementOID);
			SBUtils.__Global.ReleaseString(ref FURL);
			FFileDigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown;
			FStatementType = TSBAuthenticodeStatementType.acsUnknown;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			FSigningCertificate = null;
			FSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FCertificates.Clear();
			FSignedAttributes.Clear();
			FUnsignedAttributes.Clear();
			object Temp = FTimestamp;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FTimestamp = (TTalveLixTimestamp) Temp;
			if (SBUtils.__Global.IsAlive(FMessage))
				FMessage.Clear();
			Temp = FMessageStream;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMessageStream = (System.IO.Stream) Temp;
		}
		
		/// <summary>
		/// Decodes the base64 server reply into a signed CMS message and attaches the reply's first
		/// signature content as a countersignature on signature 0. It copies the reply's
		/// certificates into both the message and FCertificates, tagging each new entry with 13398
		/// so RemoveTimestamp and the rollback here can find them. Empty input, empty decoded data
		/// or a reply with no signature throws 9228.
		/// </summary>
		protected internal TTalveLixTimestamp CompleteLegacyTimestamp(byte[] Response)
		{
			SBCMS.TElSignedCMSMessage Message = null;
			if (SBUtils.__Global.Length(Response) == 0)
				throw new ETalveLixError(9228, "Invalid response from the timestamping server");
			byte[] Buffer = SBEncoding.__Global.Base64DecodeBinary(Response);
			if (SBUtils.__Global.Length(Buffer) == 0)
				throw new ETalveLixError(9228, "Invalid response from the timestamping server");
			SBCMS.TElCMSSignature Signature = FMessage[0];
			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			try
			{
				
				SBStreams.__Global.StreamWrite(Stream, Buffer);
				SBStreams.__Global.StreamRewind(Stream);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				Message = new SBCMS.TElSignedCMSMessage();
				try
				{
					Message.Open(Stream, null, 0, 0);
					if (Message.SignatureCount == 0)
						throw new ETalveLixError(9228, "Invalid response from the timestamping server");
					SBX509.TElX509Certificate Certificate;
					// AddCountersignature returns the new countersignature's index, used below to
					// read it back through Signature[AttributeIndex].
					int AttributeIndex = Signature.AddCountersignature(Message[0].Content);
					int i, stop;
					stop = Message.Certificates.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							Certificate = Message.Certificates[i];
							if (!FMessage.Certificates.IsPresent(Certificate))
							{
								int Index = FMessage.Certificates.Count;
								FMessage.Certificates.Add(Certificate, false);
								// The tag is set on the entry read back from the message storage
								// at its append index, not on the reply's own entry; the reply
								// message is freed when this method ends.
								Certificate = FMessage.Certificates[Index];
								Certificate.Tag = 13398;
							}
							i++;
						}
						while (i != stop);
					}
					
					TTalveLixTimestamp Result = new TTalveLixTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
					try
					{
						
						Result.LoadLegacy(Signature[AttributeIndex], Signature.EncryptedDigest);
						Result.FData = Signature[AttributeIndex];
					}
					catch (System.Exception)
					{
						object Temp = Result;
						SBUtils.__Global.FreeAndNil(ref Temp);
						Result = (TTalveLixTimestamp) Temp;
						Signature.RemoveCountersignature(AttributeIndex);
						// Rollback: if the timestamp cannot be loaded, the countersignature and
						// the tagged message certificates are removed before rethrowing. i stays
						// put after a removal because later entries shift down.
						for (i = 0; i < FMessage.Certificates.Count; )
						{
							Certificate = FMessage.Certificates[i];
							if (13398.Equals(Certificate.Tag))
								FMessage.Certificates.Remove(i);
							else
								i++;
						}
						throw;
					}
					
					stop = Message.Certificates.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do 
						{
							Certificate = Message.Certificates[i];
							if (!FCertificates.IsPresent(Certificate))
							{
								AttributeIndex = FCertificates.Count;
								FCertificates.Add(Certificate, false);
								Certificate = FCertificates[AttributeIndex];
								Certificate.Tag = 13398;
							}
							i++;
						}
						while (i != stop);
					}
					
					// The timestamp resolves its own signing certificate from FCertificates, which
					// now includes the reply's certificates.
					Result.FindSigningCertificate(FCertificates);
					
					return Result;
				}
				finally
				{
					object Temp = Message;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Message = (SBCMS.TElSignedCMSMessage) Temp;
				}
			}
			finally
			{
				object Temp = Stream;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Stream = (MemoryStream) Temp;
			}
		}
		
		/// <summary>
		/// Lets a new trusted timestamp parse and check the raw response against signature 0 and
		/// FCertificates; on failure the timestamp is freed and the exception rethrown, with the
		/// message unchanged. Only after success is the response added as a value of the RFC 3161
		/// timestamp unsigned attribute, which is created when absent.
		/// </summary>
		protected internal TTalveLixTimestamp CompleteTrustedTimestamp(byte[] Response)
		{
			int Index;
			TTalveLixTimestamp Result = new TTalveLixTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
			try
			{
				
				Result.LoadTrusted(FMessage[0], Response, FCertificates);
			}
			catch (System.Exception)
			{
				object Temp = Result;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Result = (TTalveLixTimestamp) Temp;
				throw;
			}
			
			Index = FMessage[0].CustomUnsignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (Index < 0)
			{
				
				Index = FMessage[0].CustomUnsignedAttributes.Count;
				FMessage[0].CustomUnsignedAttributes.Count = FMessage[0].CustomUnsignedAttributes.Count + 1;
				FMessage[0].CustomUnsignedAttributes[Index] = (byte[]) SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP;
			}
			FMessage[0].CustomUnsignedAttributes.get_Values(Index).Add(Response);
			
			return Result;
		}
		
		/// <summary>
		/// Encodes SEQUENCE { OID timestamp-request, SEQUENCE { OID PKCS#7 data, [0] { OCTET STRING
		/// EncryptedDigest of signature 0 } } } using tags 48 (SEQUENCE), 6 (OID), 160 (context
		/// [0]) and 4 (OCTET STRING). Each AddField result is checked against the expected child
		/// index; a mismatch returns the empty array, which StartTimestamp turns into error 9227.
		/// </summary>
		protected internal byte[] CreateLegacyTimestampRequest()
		{
			SBASN1Tree.TElASN1ConstrainedTag MsgContent, SPCSequence;
			SBASN1Tree.TElASN1SimpleTag CurrentSimpleTag;
			
			byte[] TotalData = null;
			byte[] Result = SBUtils.__Global.EmptyArray();
			MsgContent = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				
				MsgContent.TagId = 48;
				if (MsgContent.AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) MsgContent.GetField(0);
				CurrentSimpleTag.TagId = 6;
				CurrentSimpleTag.Content = (byte[]) SBConstants.__Global.SB_OID_SPC_TIMESTAMP_REQUEST;
				if (MsgContent.AddField(true) != 1)
					return Result;
				
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) MsgContent.GetField(1);
				SPCSequence.TagId = 48;
				if (SPCSequence.AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) SPCSequence.GetField(0);
				CurrentSimpleTag.TagId = 6;
				CurrentSimpleTag.Content = (byte[]) SBConstants.__Global.SB_OID_PKCS7_DATA;
				if (SPCSequence.AddField(true) != 1)
					return Result;
				
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) SPCSequence.GetField(1);
				SPCSequence.TagId = 160;
				if (SPCSequence.AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) SPCSequence.GetField(0);
				CurrentSimpleTag.TagId = 4;
				CurrentSimpleTag.Content = FMessage[0].EncryptedDigest;
				// Encoding runs twice: the first SaveToBuffer, with an empty buffer, only reports
				// the needed Size; the second fills a buffer of that size, and the final SetLength
				// trims it to the written length.
				int Size = 0;
				SBUtils.__Global.SetLength(ref TotalData, 0);
				MsgContent.SaveToBuffer(ref TotalData, ref Size);
				if (Size == 0)
					return Result;
				
				SBUtils.__Global.SetLength(ref TotalData, Size);
				MsgContent.SaveToBuffer(ref TotalData, ref Size);
				SBUtils.__Global.SetLength(ref TotalData, Size);
			}
			finally
			{
				object Temp = MsgContent;
				SBUtils.__Global.FreeAndNil(ref Temp);
				MsgContent = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
			}
			
			Result = SBEncoding.__Global.Base64EncodeBinary(TotalData, true);
			SBUtils.__Global.ReleaseArray(ref TotalData);
			// CR LF (13, 10) is appended after the base64 text; for example, a 100-byte encoded
			// result grows to 102 bytes.
			int Index = SBUtils.__Global.Length(Result);
			SBUtils.__Global.SetLength(ref Result, Index + 2);
			Result[Index] = (byte) 13;
			Result[Index + 1] = (byte) 10;
			return Result;
		}
		
		/// <summary>
		/// The bytes returned are the hash of signature 0's EncryptedDigest under the signature
		/// digest algorithm, not an encoded request structure.
		/// </summary>
		protected internal byte[] CreateTrustedTimestampRequest()
		{
			return __Global.HashBuffer(FSignatureDigestAlgorithm, FMessage[0].EncryptedDigest);
		}
		
		/// <summary>
		/// Returns the first certificate whose issuer name and serial number equal those in the
		/// signer info of signature 0. Returns null for a null or empty storage, or when nothing
		/// matches.
		/// </summary>
		protected internal SBX509.TElX509Certificate FindSigningCertificate(SBCustomCertStorage.TElCustomCertStorage Certificates)
		{
			if ((Certificates != null) && (Certificates.Count != 0))
			{
				
				int i, stop;
				
				SBPKCS7Utils.TElPKCS7Issuer Signer = GetSigner();
				SBX509.TElX509Certificate Certificate;
				stop = Certificates.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do 
					{
						Certificate = Certificates[i];
						if (SBRDN.__Global.CompareRDN(Signer.Issuer, Certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(Signer.SerialNumber, Certificate.SerialNumber))
							return Certificate;
						i++;
					}
					while (i != stop);
				}
				
			}
			
			return null;
		}
		
		protected internal int GetIndex()
		{
			if (FOwner == null)
				return - 1;
			else
				return FOwner.FSignatures.IndexOf(this);
		}
		
		/// <summary>
		/// Reads signature 0 without checking that one exists, so it needs a loaded or signed
		/// message.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Issuer GetSigner()
		{
			
			SBPKCS7Utils.TElPKCS7Issuer Result = FMessage[0].Signer;
			return Result;
		}
		
		/// <summary>
		/// Only acvUnknown triggers Validate, which may throw 9222; values set by CalcSignature,
		/// Validate or ProcessError are returned unchanged.
		/// </summary>
		protected internal TSBAuthenticodeValidity GetValidity()
		{
			
			if (FValidity == TSBAuthenticodeValidity.acvUnknown)
				Validate();
			TSBAuthenticodeValidity Result = FValidity;
			return Result;
		}
		
		/// <summary>
		/// Prepares a new signature for CalcSignature. The file and signature digests use the same
		/// algorithm, mapped once to an OID and once to the CMS hash id, and the signature digest
		/// OID is a copy of the file digest OID. An empty claimed signing time is replaced by the
		/// current UTC time. Validity is reset, so a later read validates again.
		/// </summary>
		protected internal void  Init(TSBAuthenticodeDigestAlgorithm ADigestAlgorithm, SBX509.TElX509Certificate ASigningCertificate, TSBAuthenticodeStatementType AStatementType, string ADescription, string AURL, System.DateTime ClaimedSigningTime)
		{
			FDescription = ADescription;
			FFileDigestAlgorithm = ADigestAlgorithm;
			FFileDigestOID = __Global.GetDigestAlgorithmOID(ADigestAlgorithm);
			FSignatureDigestAlgorithm = __Global.GetDigestAlgorithm(ADigestAlgorithm);
			FSignatureDigestOID = SBBufferUtils.__Global.CloneArray(FFileDigestOID);
			FSigningCertificate = ASigningCertificate;
			FStatementType = AStatementType;
			FStatementOID = __Global.GetStatementTypeOID(AStatementType);
			FURL = AURL;
			FValidity = TSBAuthenticodeValidity.acvUnknown;
			if (SBDateUtils.__Global.IsEmptyDateTime(ClaimedSigningTime))
				FSigningTime = SBDateUtils.__Global.DateTimeUtcNow();
			else
				FSigningTime = ClaimedSigningTime;
		}
		
		protected internal void  SetIndex(int Value)
		{
			if (FOwner != null)
				FOwner.MoveSignature(this, Value);
		}
		
		/// <summary>
		/// Parses a signature from Stream's current position. The remaining bytes are kept as
		/// FSignatureValue, the stream is moved back to the start position and opened as CMS, and
		/// the indirect-data content is then walked tag by tag. The content is a data SEQUENCE with
		/// the PE-image OID and image data, followed by a digest SEQUENCE with the algorithm and an
		/// OCTET STRING. Every failed check goes through ProcessError: with IsRoot true it throws;
		/// otherwise it records the error, marks the signature acvCorrupted and continues with the
		/// next step.
		/// </summary>
		protected internal void  Load(System.IO.Stream Stream, bool IsRoot)
		{
			SBASN1Tree.TElASN1ConstrainedTag Content, SPCData, SPCSequence;
			SBASN1Tree.TElASN1CustomTag CurrentTag, CurrentSubTag, CurrentSubSubTag;
			SBASN1Tree.TElASN1SimpleTag CurrentSimpleTag;
			byte[] SignedData = null;
			Clear();
			long InitialPosition = SBStreams.__Global.StreamPosition(Stream);
			// Reading to the end and then seeking back keeps the raw bytes while FMessage.Open
			// still reads from the same start.
			FSignatureValue = SBStreams.__Global.StreamReadAllFromCurrentPosition(Stream);
			SBStreams.__Global.StreamSetPosition(Stream, InitialPosition);
			FMessage.Open(Stream, null, 0, 0);
			if (!SBBufferUtils.__Global.CompareContent(FMessage.ContentType, SBConstants.__Global.SB_OID_SPC_INDIRECT_DATA))
				ProcessError(9223, "Invalid authenticode content type", IsRoot);
			// The CMS content is copied into a buffer sized from Content.Size for ASN.1 parsing.
			SBUtils.__Global.SetLength(ref SignedData, (int) FMessage.Content.Size);
			FMessage.Content.Read(ref SignedData, 0, SBUtils.__Global.Length(SignedData), 0);
			
			Content = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				try
				{
					if (!Content.LoadFromBuffer(SignedData))
						ProcessError(9223, "Invalid authenticode signed data", IsRoot);
					SBUtils.__Global.ReleaseArray(ref SignedData);
				}
				catch (ETalveLixError)
				{
					// Errors raised by ProcessError pass through untouched. Any other exception is
					// rethrown when DefaultExceptionHandler returns true, and is otherwise turned
					// into error 9223.
					throw;
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				}
				
				if (Content.Count == 0)
					ProcessError(9223, "Invalid authenticode signed data", IsRoot);
				
				CurrentTag = Content.GetField(0);
				if ((CurrentTag == null) || (!CurrentTag.IsConstrained))
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				SPCData = (SBASN1Tree.TElASN1ConstrainedTag) CurrentTag;
				// The top SEQUENCE needs at least two children: the data part, checked next, and
				// the digest part at index 1.
				if (SPCData.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				
				CurrentSubTag = SPCData.GetField(0);
				if ((CurrentSubTag == null) || (!CurrentSubTag.IsConstrained))
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) CurrentSubTag;
				if (SPCSequence.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				
				CurrentSubSubTag = SPCSequence.GetField(0);
				if ((CurrentSubSubTag == null) || (CurrentSubSubTag.TagId != 6))
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				if (!SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag).Content, SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA))
					ProcessError(9223, "Invalid PE image data OID", IsRoot);
				
				CurrentSubSubTag = SPCSequence.GetField(1);
				if ((CurrentSubSubTag == null) || (!CurrentSubSubTag.IsConstrained) || (((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).Count != 2))
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				
				CurrentTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).GetField(0);
				// Tag 3 is a BIT STRING holding image flags. An empty value, or one whose first
				// byte is zero, is accepted; anything else gives 9230.
				if ((CurrentTag == null) || (CurrentTag.IsConstrained) || (CurrentTag.TagId != 3))
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) CurrentTag;
				if ((SBUtils.__Global.Length(CurrentSimpleTag.Content) != 0) && (CurrentSimpleTag.Content[0] != 0))
					ProcessError(9230, "PE image data flags are not supported", IsRoot);
				CurrentSubSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).GetField(1);
				// The second child must be context tag [0] (160) with exactly one child, the file
				// reference; that child's own tag selects the case below.
				if ((CurrentSubSubTag == null) || (!CurrentSubSubTag.IsConstrained) || (CurrentSubSubTag.TagId != 160) || (((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).Count != 1))
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				CurrentSubSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).GetField(0);
				if ((CurrentSubSubTag == null) || (!CurrentSubSubTag.IsConstrained))
					ProcessError(9223, "Invalid PE image data structure", IsRoot);
				// 160 and any unlisted tag are accepted without checks, and 161 must have two
				// children. 162 must wrap a primitive tag 128 or 129 whose content is empty or
				// equals the Unicode or ASCII stamp constant, respectively.
				switch (CurrentSubSubTag.TagId)
				{
					
					case 160: 
							break;
						
					
					case 161: 
							if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).Count != 2)
								ProcessError(9223, "Invalid PE image data structure", IsRoot);
							break;
						
					
					case 162: 
							// A stamp string
							CurrentSubSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).GetField(0);
							if ((CurrentSubSubTag == null) || (CurrentSubSubTag.IsConstrained))
								ProcessError(9223, "Invalid PE image data structure", IsRoot);
							switch (CurrentSubSubTag.TagId)
							{
								
								case 128: 
										CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag;
										if ((SBUtils.__Global.Length(CurrentSimpleTag.Content) != 0) && (!SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag).Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP)))
											ProcessError(9223, "Invalid PE image stamp", IsRoot);
										break;
									
								
								case 129: 
										CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag;
										if ((SBUtils.__Global.Length(CurrentSimpleTag.Content) != 0) && (!SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag).Content, __Global.SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP)))
											ProcessError(9223, "Invalid PE image stamp", IsRoot);
										break;
									
								
								default:  
										ProcessError(9223, "Invalid PE image data structure", IsRoot);
										break;
									
							}
							break;
						
					
					default:  
							break;
						
				}
				
				CurrentSubTag = SPCData.GetField(1);
				if ((CurrentSubTag == null) || (!CurrentSubTag.IsConstrained))
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) CurrentSubTag;
				if (SPCSequence.Count < 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				
				// The algorithm identifier must be a SEQUENCE of exactly two entries with the OID
				// (tag 6) first. The OID is stored and mapped to the digest enum; the second entry
				// is not read.
				CurrentSubSubTag = SPCSequence.GetField(0);
				if ((CurrentSubSubTag == null) || (!CurrentSubSubTag.IsConstrained))
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).Count != 2)
					ProcessError(9223, "Invalid authenticode signed data structure", IsRoot);
				
				CurrentSubSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubSubTag).GetField(0);
				if ((CurrentSubSubTag == null) || (CurrentSubSubTag.TagId != 6))
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				FFileDigestOID = SBBufferUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag).Content);
				FFileDigestAlgorithm = __Global.GetAuthenticodeDigestAlgorithm(FFileDigestOID);
				
				// The OCTET STRING (tag 4) is the file digest that Validate compares with the
				// freshly computed one.
				CurrentSubSubTag = SPCSequence.GetField(1);
				if ((CurrentSubSubTag == null) || (CurrentSubSubTag.TagId != 4))
					ProcessError(9223, "Cannot get signed digest", IsRoot);
				FFileDigest = SBBufferUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag) CurrentSubSubTag).Content);
			}
			finally
			{
				object Temp = Content;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Content = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
			}
			
			// The message's certificates replace any in FCertificates; from here on, the signer
			// fields come from signature 0.
			FCertificates.Clear();
			__Global.CopyCertificates(FMessage.Certificates, FCertificates);
			if (FMessage.SignatureCount == 0)
				ProcessError(9222, "No authenticode signature", IsRoot);
			
			SBCMS.TElCMSSignature Signature = FMessage[0];
			FSignatureDigestAlgorithm = Signature.DigestAlgorithm;
			FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
			FSignatureDigest = SBBufferUtils.__Global.CloneArray(Signature.MessageDigest);
			FSigningTime = Signature.SigningTime;
			FSigningCertificate = FindSigningCertificate(FCertificates);
			// For authenticode: look for opus info
			
			int AttributeIndex;
			if (Signature.SignedAttributesPresent)
			{
				
				AttributeIndex = Signature.CustomSignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_SP_OPUS_INFO);
				if ((AttributeIndex >= 0) && (Signature.CustomSignedAttributes.get_Values(AttributeIndex) != null) && (Signature.CustomSignedAttributes.get_Values(AttributeIndex).Count > 0))
					LoadOpusInfo(Signature.CustomSignedAttributes.get_Values(AttributeIndex)[0]);
				
				AttributeIndex = Signature.CustomSignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_STATEMENT_TYPE);
				if ((AttributeIndex >= 0) && (Signature.CustomSignedAttributes.get_Values(AttributeIndex) != null) && (Signature.CustomSignedAttributes.get_Values(AttributeIndex).Count > 0))
					LoadStatementType(Signature.CustomSignedAttributes.get_Values(AttributeIndex)[0]);
			}
			
			int First, Last;
			byte[] AttributeName;
			// Unsigned attributes other than the RFC 3161 timestamp and nested signatures are
			// copied into FUnsignedAttributes, and Save copies them back. The timestamp is loaded
			// below, and nested signatures come from Save's argument.
			if (Signature.CustomUnsignedAttributes.Count != 0)
			{
				
				Last = Signature.CustomUnsignedAttributes.Count - 1;
				AttributeIndex = 0;
				if (AttributeIndex <= Last)
				{
					Last++;
					do 
					{
						AttributeName = Signature.CustomUnsignedAttributes[AttributeIndex];
						if ((!SBBufferUtils.__Global.CompareContent(AttributeName, SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP)) && (!SBBufferUtils.__Global.CompareContent(AttributeName, SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE)))
						{
							
							First = FUnsignedAttributes.Count;
							FUnsignedAttributes.Count = First + 1;
							FUnsignedAttributes[First] = AttributeName;
							FUnsignedAttributes.get_Values(First).Assign(Signature.CustomUnsignedAttributes.get_Values(AttributeIndex));
						}
						AttributeIndex++;
					}
					while (AttributeIndex != Last);
				}
			}
			
			// A trusted timestamp is tried first, using the first value of its attribute. If it
			// fails to load it is freed; the exception propagates only when
			// DefaultExceptionHandler returns true, otherwise loading continues without it.
			AttributeIndex = Signature.CustomUnsignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_RFC3161_TIMESTAMP);
			if (AttributeIndex >= 0)
			{
				
				FTimestamp = new TTalveLixTimestamp(this, TSBAuthenticodeTimestampType.actTrusted);
				try
				{
					FTimestamp.LoadTrusted(Signature, Signature.CustomUnsignedAttributes.get_Values(AttributeIndex)[0], FCertificates);
				}
				catch (System.Exception E)
				{
					object Temp = FTimestamp;
					SBUtils.__Global.FreeAndNil(ref Temp);
					FTimestamp = (TTalveLixTimestamp) Temp;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
				
			}
			// Only when there is no trusted timestamp are countersignatures scanned, taking the
			// first one with a signing time that loads as a legacy timestamp. Failed candidates
			// are freed and the scan goes on. FData keeps the countersignature so RemoveTimestamp
			// can find it by reference.
			if ((FTimestamp == null) && (Signature.CountersignatureCount != 0))
			{
				
				SBCMS.TElCMSSignature Countersignature;
				Last = Signature.CountersignatureCount - 1;
				AttributeIndex = 0;
				if (AttributeIndex <= Last)
				{
					Last++;
					do 
					{
						Countersignature = Signature[AttributeIndex];
						if (!SBDateUtils.__Global.IsEmptyDateTime(Countersignature.SigningTime))
						{
							FTimestamp = new TTalveLixTimestamp(this, TSBAuthenticodeTimestampType.actLegacy);
							try
							{
								FTimestamp.LoadLegacy(Countersignature, Signature.EncryptedDigest);
								FTimestamp.FData = Countersignature;
								FTimestamp.FindSigningCertificate(FCertificates);
								break;
							}
							catch (System.Exception E)
							{
								object Temp = FTimestamp;
								SBUtils.__Global.FreeAndNil(ref Temp);
								FTimestamp = (TTalveLixTimestamp) Temp;
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;
							}
						}
						
						AttributeIndex++;
					}
					while (AttributeIndex != Last);
				}
			}
			// Stored only when Load gets this far; from now on Clear frees it.
			FMessageStream = Stream;
		}
		
		/// <summary>
		/// Reads the opus-info value: a SEQUENCE whose optional [0] (160) child holds the
		/// description and whose optional [1] (161) child holds the URL. Any unexpected structure
		/// makes it return quietly, keeping whatever was set before. TempIndex moves to 1 only when
		/// [0] is present, so the URL is looked for at index 1 or 0.
		/// </summary>
		protected internal void  LoadOpusInfo(byte[] Buffer)
		{
			SBASN1Tree.TElASN1ConstrainedTag Content;
			SBASN1Tree.TElASN1CustomTag CurrentTag, CurrentSubTag;
			int TempIndex;
			
			if (SBUtils.__Global.Length(Buffer) == 0)
				return ;
			Content = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Content.LoadFromBuffer(Buffer))
					return ;
				
				if (Content.Count == 0)
					return ;
				
				CurrentTag = Content.GetField(0);
				if ((!CurrentTag.IsConstrained) || (CurrentTag.TagId != 48))
					return ;
				
				TempIndex = 0;
				CurrentSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(TempIndex);
				if ((CurrentSubTag == null) || (!CurrentSubTag.IsConstrained))
					return ;
				
				if (CurrentSubTag.TagId == 160)
				{
					
					TempIndex++;
					CurrentSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubTag).GetField(0);
					if (CurrentSubTag == null)
						return ;
					byte[] TempBuffer = ((SBASN1Tree.TElASN1SimpleTag) CurrentSubTag).Content;
					// The description is big-endian UTF-16. Swapping each byte pair gives the
					// little-endian form that Encoding.Unicode reads; for example, bytes 00 41 00
					// 42 become 41 00 42 00 and decode to "AB".
					SBUtils.__Global.SwapBigEndianWords(ref TempBuffer);
					FDescription = System.Text.Encoding.Unicode.GetString(TempBuffer, 0, TempBuffer.Length);
				}
				
				CurrentSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(TempIndex);
				if ((CurrentSubTag == null) || (!CurrentSubTag.IsConstrained))
					return ;
				if (CurrentSubTag.TagId == 161)
				{
					
					CurrentSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentSubTag).GetField(0);
					if (CurrentSubTag == null)
						return ;
					// The URL child's content bytes are turned directly into a string by
					// StringOfBytes.
					FURL = SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag) CurrentSubTag).Content);
				}
			}
			finally
			{
				object Temp = Content;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Content = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
			}
		}
		
		/// <summary>
		/// Takes the first child of the value's SEQUENCE as the statement OID and maps the
		/// individual and commercial key-purpose OIDs to the enum. Any other OID is kept in
		/// FStatementOID while FStatementType stays as it was (acsUnknown after Clear). Malformed
		/// input returns without changes.
		/// </summary>
		protected internal void  LoadStatementType(byte[] Buffer)
		{
			SBASN1Tree.TElASN1ConstrainedTag Content;
			SBASN1Tree.TElASN1CustomTag CurrentTag, CurrentSubTag;
			if (SBUtils.__Global.Length(Buffer) == 0)
				return ;
			Content = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Content.LoadFromBuffer(Buffer))
					return ;
				
				if (Content.Count == 0)
					return ;
				
				CurrentTag = Content.GetField(0);
				if ((!CurrentTag.IsConstrained) || (CurrentTag.TagId != 48))
					return ;
				
				CurrentSubTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(0);
				if (CurrentSubTag == null)
					return ;
				
				FStatementOID = SBBufferUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag) CurrentSubTag).Content);
				if (SBBufferUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE))
					FStatementType = TSBAuthenticodeStatementType.acsIndividual;
				else if (SBBufferUtils.__Global.CompareContent(FStatementOID, SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE))
					FStatementType = TSBAuthenticodeStatementType.acsCommercial;
			}
			finally
			{
				object Temp = Content;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Content = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
			}
		}
		
		/// <summary>
		/// Error path for Load. The code and message are always recorded. With Critical true,
		/// ETalveLixError is thrown; otherwise the validity is forced to acvCorrupted and the
		/// caller carries on, and GetValidity then does not validate again.
		/// </summary>
		protected internal void  ProcessError(int ErrCode, string ErrMessage, bool Critical)
		{
			FErrorCode = ErrCode;
			FErrorMessage = ErrMessage;
			if (Critical)
				throw new ETalveLixError(ErrCode, ErrMessage);
			else
				FValidity = TSBAuthenticodeValidity.acvCorrupted;
		}
		
		/// <summary>
		/// Encodes the message for writing into the file. The nested-signature unsigned attribute
		/// is replaced by the given list, or only removed when the list is null or empty. The kept
		/// unsigned attributes are copied in, the certificate list is rebuilt from FCertificates,
		/// and the message is written with implicit content and definite lengths. Returns the
		/// encoded bytes, optionally padded.
		/// </summary>
		protected internal byte[] Save(SBLists.TElByteArrayList NestedSignatures, bool AddPadding)
		{
			byte[] Buffer = null;
			byte[] Result = null;
			
			System.IO.MemoryStream TempStream = new System.IO.MemoryStream();
			try
			{
				
				int Index = FMessage[0].CustomUnsignedAttributes.FindAttribute(SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE);
				if (Index >= 0)
					FMessage[0].CustomUnsignedAttributes.Remove(Index);
				if ((NestedSignatures != null) && (NestedSignatures.Count != 0))
				{
					
					Index = FMessage[0].CustomUnsignedAttributes.Count;
					FMessage[0].CustomUnsignedAttributes.Count = Index + 1;
					FMessage[0].CustomUnsignedAttributes[Index] = (byte[]) SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE;
					FMessage[0].CustomUnsignedAttributes.get_Values(Index).Assign(NestedSignatures);
				}
				if (FUnsignedAttributes.Count != 0)
					FUnsignedAttributes.Copy(FMessage[0].CustomUnsignedAttributes);
				FMessage.Certificates.Clear();
				__Global.CopyCertificates(FCertificates, FMessage.Certificates);
				FMessage.UseImplicitContent = true;
				FMessage.UseUndefSize = false;
				FMessage.Save(TempStream);
				if (AddPadding)
				{
					// Add padding so the signature is a multiple of 8 bytes
					SBUtils.__Global.SetLength(ref Buffer, (int) (8 - (SBStreams.__Global.StreamSize(TempStream) + 8) % 8));
					if (SBUtils.__Global.Length(Buffer) != 0)
						SBBufferUtils.__Global.FillChar(Buffer, 0, (byte) SBUtils.__Global.Length(Buffer), 0);
					SBStreams.__Global.StreamWrite(TempStream, Buffer);
				}
				// The stream is rewound so StreamReadAll returns everything, padding included.
				SBStreams.__Global.StreamRewind(TempStream);
				Result = SBStreams.__Global.StreamReadAll(TempStream);
				
				return Result;
			}
			finally
			{
				object Temp = TempStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
				TempStream = (System.IO.MemoryStream) Temp;
			}
		}
		
		/// <summary>
		/// Encodes the content that CalcSignature signs and Load later checks: SEQUENCE { SEQUENCE
		/// { OID PE-image data, SEQUENCE { BIT STRING flags, [0] { [2] { [0] empty } } } },
		/// SEQUENCE { SEQUENCE { digest OID, NULL }, OCTET STRING file digest } }. The flags are
		/// one NUL character and the stamp is empty, matching cases Load accepts. A failed AddField
		/// returns an empty array.
		/// </summary>
		internal byte[] BuildIndirectDataContent()
		{
			SBASN1Tree.TElASN1ConstrainedTag Root, SPCSequence;
			SBASN1Tree.TElASN1CustomTag CurrentTag;
			SBASN1Tree.TElASN1SimpleTag CurrentSimpleTag;
			
			byte[] Result = SBUtils.__Global.EmptyArray();
			Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				
				Root.TagId = 48;
				if (Root.AddField(true) != 0)
					return Result;
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(0);
				SPCSequence.TagId = 48;
				if (SPCSequence.AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) SPCSequence.GetField(0);
				CurrentSimpleTag.TagId = 6;
				CurrentSimpleTag.Content = (byte[]) SBConstants.__Global.SB_OID_SPC_PE_IMAGE_DATA;
				if (SPCSequence.AddField(true) != 1)
					return Result;
				
				CurrentTag = SPCSequence.GetField(1);
				CurrentTag.TagId = 48;
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(0);
				CurrentSimpleTag.TagId = 3;
				CurrentSimpleTag.Content = SBUtils.__Global.BytesOfString("\0");
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(true) != 1)
					return Result;
				
				CurrentTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(1);
				CurrentTag.TagId = 160;
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(true) != 0)
					return Result;
				
				CurrentTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(0);
				CurrentTag.TagId = 162;
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(false) != 0)
					return Result;
				
				CurrentTag = ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(0);
				CurrentTag.TagId = 128;
				((SBASN1Tree.TElASN1SimpleTag) CurrentTag).Content = SBUtils.__Global.EmptyArray();
				if (Root.AddField(true) != 1)
					return Result;
				
				SPCSequence = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(1);
				SPCSequence.TagId = 48;
				if (SPCSequence.AddField(true) != 0)
					return Result;
				
				CurrentTag = SPCSequence.GetField(0);
				CurrentTag.TagId = 48;
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(false) != 0)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(0);
				CurrentSimpleTag.TagId = 6;
				CurrentSimpleTag.Content = FFileDigestOID;
				if (((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).AddField(false) != 1)
					return Result;
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) ((SBASN1Tree.TElASN1ConstrainedTag) CurrentTag).GetField(1);
				// Tag 5 with empty content is the ASN.1 NULL parameters entry of the algorithm
				// identifier.
				CurrentSimpleTag.TagId = 5;
				CurrentSimpleTag.Content = SBUtils.__Global.EmptyArray();
				
				if (SPCSequence.AddField(false) != 1)
					return Result;
				
				CurrentSimpleTag = (SBASN1Tree.TElASN1SimpleTag) SPCSequence.GetField(1);
				CurrentSimpleTag.TagId = 4;
				CurrentSimpleTag.Content = FileDigest;
				// Same two-pass encoding as the timestamp request: measure with an empty buffer,
				// size the buffer, encode, then trim.
				int Size = 0;
				
				Result = SBUtils.__Global.EmptyArray();
				Root.SaveToBuffer(ref Result, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				if (!Root.SaveToBuffer(ref Result, ref Size))
					return Result;
				SBUtils.__Global.SetLength(ref Result, Size);
			}
			finally
			{
				object Temp = Root;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Root = (SBASN1Tree.TElASN1ConstrainedTag) Temp;
			}
			return Result;
		}
	}
}
