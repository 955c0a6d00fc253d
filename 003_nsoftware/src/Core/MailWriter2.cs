/*
 * Builds an outgoing MIME mail message from a MimeMessage data object and writes it to a file, a
 * stream or a byte array, optionally signed and/or encrypted through an S/MIME handler.
 * WriteMessageTo is the single write path. It validates the settings, creates a TElMessage, runs
 * SetupStructure, SetupSecurity and SetupHeader in that order, assembles the result into the
 * output, and copies generated Date and message ID values back through TakeGeneratedValues.
 * Certificate storages made by SetupSecurity last for one write only. When remote signing is on,
 * the handler's sign callback sets up a CAdES processor, and that processor's remote-sign event
 * reaches FireExternalSign, which passes the hash to the owner's external signer.
 */
using System;
using System.IO;

namespace Core
{
	/// <summary>
	/// Holds every writer setting between writes; one instance can be reused, and ResetFields or
	/// Clear2 bring the settings back to their defaults.
	/// </summary>
	public class MailWriter2 : ProviderSettings
	{
		/// <summary>
		/// RemoteSigner.Version values for which FireExternalSign wraps the hash in an async sign
		/// request and unwraps the response; any other version sends the hash and reads the
		/// signature as plain strings.
		/// </summary>
		private const int AsyncSignVersion = 3;
		private const int AsyncSignVersionExtended = 4;

		/// <summary>
		/// Ids returned by CryptoHelpers.GetHashAlgorithmId that MapHashAlgorithmName turns into
		/// fixed lowercase names; for any other id the caller's name is kept.
		/// </summary>
		private const int HashAlgorithmSha3_384 = 28944;
		private const int HashAlgorithmSha3_512 = 28945;
		private const int HashAlgorithmSha3_256 = 28946;
		private const int HashAlgorithmBlake2s128 = 28947;
		private const int HashAlgorithmBlake2s160 = 28948;
		private const int HashAlgorithmBlake2s224 = 28949;
		private const int HashAlgorithmBlake2s256 = 28950;
		private const int HashAlgorithmBlake2b160 = 28951;
		private const int HashAlgorithmBlake2b256 = 28952;
		private const int HashAlgorithmBlake2b384 = 28953;
		private const int HashAlgorithmBlake2b512 = 28954;

		/// <summary>
		/// SignatureFormat value for which SetupSecurity turns on EncoderSignOnlyClearFormat.
		/// </summary>
		private const int SignatureFormatClear = 0;

		/// <summary>
		/// Inclusive range accepted by SetEncoding, SetHeaderEncoding and SetContentEncoding.
		/// </summary>
		private const int EncodingMin = 0;
		private const int EncodingMax = 3;

		/// <summary>
		/// AssembleMessage results that WriteMessageTo accepts; any other result is reported with
		/// ErrorAssembleFailed, which also wraps exceptions thrown during assembly.
		/// </summary>
		private const int AssembleResultSuccess = 0;
		private const int AssembleResultSuccessWithWarnings = 1;
		private const int ErrorAssembleFailed = 22020097;

		/// <summary>
		/// RemoteSigner.Build values for which IsRemoteSigningEnabled returns false.
		/// </summary>
		private const int RemoteSigningModeOff = 0;
		private const int RemoteSigningModeLocal = 1;

		/// <summary>
		/// RemoteSigner.Priority values mapped to a remote signature type in the sign callback;
		/// other values leave the processor's type as it was.
		/// </summary>
		private const int RemoteSignatureTypePkcs1 = 0;
		private const int RemoteSignatureTypeCms = 1;

		/// <summary>
		/// Set only when the owner implements IExternalSignEvents2; while it is null,
		/// FireExternalSign returns empty bytes.
		/// </summary>
		protected internal IExternalSignEvents2 ExternalSigner;

		protected internal int EncodingMode;

		protected internal string Charset;

		/// <summary>
		/// Owned list. The setter copies into it rather than replacing it, and WriteMessageTo needs
		/// at least one entry when encryption is on.
		/// </summary>
		protected internal CertificateList2 EncryptionCerts;

		protected internal ExternalCryptoSettings RemoteSigner;

		protected internal int HeaderEncodingMode;

		protected internal bool IncludeSigningCertificate;

		protected internal MimeMessage MessageData;

		protected internal string XMailerName;

		protected internal string BoundarySeed;

		protected internal MailSecurityState SecurityConfig;

		/// <summary>
		/// Owned entry cloned from the caller's certificate; it is disposed whenever it is
		/// replaced, cleared or the writer is disposed.
		/// </summary>
		protected internal CertificateEntry SigningCert;

		protected internal CertificateList2 ExtraCerts;

		protected internal string TempPath;

		protected internal int ContentEncodingMode;

		/// <summary>
		/// Created by SetupSecurity for one write and disposed in WriteMessageTo's finally block,
		/// as well as by ResetFields, Clear2 and DisposeManaged.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FEncryptionCertStorage;

		protected internal SBCustomCertStorage.TElMemoryCertStorage FSigningCertStorage;

		/// <summary>
		/// Incremented for each boundary made in test mode, so boundaries are numbered and distinct
		/// until the next reset.
		/// </summary>
		protected internal int BoundaryCounter;

		protected internal bool TestMode;

		/// <summary>
		/// Restores every setting to its default, clears the owned lists and releases the signing
		/// certificate and any leftover storages. The owned objects themselves are kept and must
		/// already exist, which is why the constructor creates them before calling this.
		/// </summary>
		internal void ResetFields()
		{
			MailWriter2 self = this;
			EncryptionCerts.Clear();
			RemoteSigner.ResetDefaults();
			MessageData.Reset();
			SecurityConfig.ResetDefaults();
			ExtraCerts.Clear();
			// Passing null disposes the current signing certificate and leaves the field null.
			self.SetSigningCertificate(null);
			object storage;
			// DisposeAndNull needs an object-typed ref argument, so the field goes through a
			// local, and the cast writes back whatever the call leaves in that local.
			if (FEncryptionCertStorage != null)
			{
				storage = FEncryptionCertStorage;
				ValueUtilities.DisposeAndNull(ref storage);
				FEncryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)storage;
			}
			if (FSigningCertStorage != null)
			{
				storage = FSigningCertStorage;
				ValueUtilities.DisposeAndNull(ref storage);
				FSigningCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)storage;
			}
			EncodingMode = 0;
			Charset = "utf-8";
			HeaderEncodingMode = 0;
			IncludeSigningCertificate = true;
			XMailerName = ValueUtilities.Empty();
			BoundarySeed = ValueUtilities.Empty();
			TempPath = ValueUtilities.Empty();
			ContentEncodingMode = 0;
			BoundaryCounter = 0;
			TestMode = false;
		}

		/// <summary>
		/// In test mode this returns a numbered boundary; for example, the third call after a reset
		/// gives "---=_Test_Boundary_3". Outside test mode it returns ValueUtilities.Empty().
		/// </summary>
		protected internal string CreateBoundary()
		{
			string boundary;
			if (TestMode)
			{
				BoundaryCounter++;
				boundary = "---=_Test_Boundary_" + ValueUtilities.IntToString(BoundaryCounter);
			}
			else
			{
				boundary = ValueUtilities.Empty();
			}
			return boundary;
		}

		/// <summary>
		/// Builds a request from the hash and the signing parameters, raises the owner's
		/// external-sign event, and turns the string the handler puts into the response array into
		/// signature bytes. A missing external signer, or any exception, gives an empty result.
		/// </summary>
		protected internal byte[] FireExternalSign(SBCAdES.TElCAdESSignatureProcessor Processor, byte[] Hash)
		{
			string[] response;
			string signParams;
			string hashAlgorithm;
			string request;
			byte[] result;
			if (ExternalSigner == null)
			{
				result = ValueUtilities.EmptyBytes();
				return result;
			}
			try
			{
				signParams = "";
				hashAlgorithm = "";
				// Without a processor, the hash algorithm and the parameter string both stay
				// empty.
				if (Processor != null)
				{
					hashAlgorithm = SecurityConfig.HashAlgorithm;
					// When the processor leaves hash calculation to the external side, the input
					// is raw data rather than a hash, so InputIsHash is 0.
					if (Processor.RemoteSigningParams.ExternalHashCalculation)
					{
						signParams = "InputIsHash=0";
					}
					else
					{
						signParams = "InputIsHash=1";
					}
					// Example: with ExternalHashCalculation false and no PSS, the parameters
					// become "InputIsHash=1;Scheme=PKCS1"; with PSS, parameters taken from the
					// signing certificate follow ";Scheme=PSS".
					if (Processor.Signature.UsePSS)
					{
						signParams += ";Scheme=PSS";
						signParams += CryptoHelpers.GetPSSSchemeParamsFromCert(SigningCert.NativeCertificate);
					}
					else
					{
						signParams += ";Scheme=PKCS1";
					}
				}
				int hashLength;
				// A null hash counts as length zero, so BytesToString gets a valid range.
				if (Hash != null)
				{
					hashLength = Hash.Length;
				}
				else
				{
					hashLength = 0;
				}
				// Versions 3 and 4 use the async format on both sides: the request is wrapped here
				// and the response is unwrapped after the event.
				if (RemoteSigner.Version == AsyncSignVersion
					|| RemoteSigner.Version == AsyncSignVersionExtended)
				{
					request = CryptoHelpers.BuildAsyncSignRequest(RemoteSigner, "", hashAlgorithm, signParams, ValueUtilities.BytesToString(Hash, 0, hashLength));
				}
				else
				{
					request = ValueUtilities.BytesToString(Hash, 0, hashLength);
				}
				// The handler returns its answer through this packed string array.
				response = ValueUtilities.PackString("");
				ExternalSigner.FireExternalSign("", hashAlgorithm, signParams, request, response);
				if (RemoteSigner.Version == AsyncSignVersion
					|| RemoteSigner.Version == AsyncSignVersionExtended)
				{
					result = ValueUtilities.StringToBytes(CryptoHelpers.ProcessAsyncSignResponse(RemoteSigner, ValueUtilities.UnpackString(response)));
				}
				else
				{
					result = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(response));
				}
			}
			catch (Exception)
			{
				// Any failure in the handler or in processing the response is absorbed and
				// reported as an empty signature.
				result = ValueUtilities.EmptyBytes();
			}
			return result;
		}

		/// <summary>
		/// A nonzero SecurityConfig.Version, set through the BitsInKey config, is returned directly
		/// as the key size. Otherwise the algorithm's default key length in bytes is turned into
		/// bits; for example, 16 bytes gives 128.
		/// </summary>
		protected internal int GetEncryptionKeyBits()
		{
			int algorithm;
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory;
			int keyLength = 0;
			int blockLength = 0;
			int result;
			if (SecurityConfig.Version != 0)
			{
				result = SecurityConfig.Version;
				return result;
			}
			algorithm = CryptoHelpers.GetSymmetricAlgorithmId(SecurityConfig.EncryptionAlgorithm);
			factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try
			{
				factory.GetDefaultKeyAndBlockLengths(algorithm, ref keyLength, ref blockLength);
				result = keyLength * 8;
			}
			finally
			{
				// The factory is disposed even when the lookup throws.
				object disposable = factory;
				ValueUtilities.DisposeAndNull(ref disposable);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)disposable;
			}
			return result;
		}

		/// <summary>
		/// Resolves the name to an id. The SHA-3 and BLAKE2 ids listed above give fixed lowercase
		/// names; every other id returns the input string unchanged.
		/// </summary>
		protected internal string MapHashAlgorithmName(string name)
		{
			int algorithm;
			string result;
			algorithm = CryptoHelpers.GetHashAlgorithmId(name);
			switch (algorithm)
			{
				case HashAlgorithmSha3_256:
				{
					result = "sha3-256";
					break;
				}
				case HashAlgorithmSha3_384:
				{
					result = "sha3-384";
					break;
				}
				case HashAlgorithmSha3_512:
				{
					result = "sha3-512";
					break;
				}
				case HashAlgorithmBlake2s128:
				{
					result = "blake2s-128";
					break;
				}
				case HashAlgorithmBlake2s160:
				{
					result = "blake2s-160";
					break;
				}
				case HashAlgorithmBlake2s224:
				{
					result = "blake2s-224";
					break;
				}
				case HashAlgorithmBlake2s256:
				{
					result = "blake2s-256";
					break;
				}
				case HashAlgorithmBlake2b160:
				{
					result = "blake2b-160";
					break;
				}
				case HashAlgorithmBlake2b256:
				{
					result = "blake2b-256";
					break;
				}
				case HashAlgorithmBlake2b384:
				{
					result = "blake2b-384";
					break;
				}
				case HashAlgorithmBlake2b512:
				{
					result = "blake2b-512";
					break;
				}
				default:
				{
					result = name;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies header values from MessageData and the writer into Msg. A value that is null or
		/// empty is skipped, so its header field is not set here.
		/// </summary>
		protected internal void SetupHeader(SBMIME.TElMessage Msg)
		{
			MailWriter2 self = this;
			if (MessageData.From != null
				&& !MessageData.From.IsComplete())
			{
				Msg.Sender.AddAddress(MessageData.From.DisplayName, MessageData.From.Address);
			}
			// SetupMailAddresses clears each destination before filling it, so repeated writes do
			// not pile up addresses.
			self.SetupMailAddresses(MessageData.Bcc, Msg.From);
			self.SetupMailAddresses(MessageData.OtherRecipients, Msg.To);
			self.SetupMailAddresses(MessageData.Cc, Msg.CC);
			self.SetupMailAddresses(MessageData.To, Msg.BCC);
			self.SetupMailAddresses(MessageData.ReplyTo, Msg.ReplyTo);
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.MessageId))
			{
				Msg.SetComments(MessageData.MessageId);
			}
			NameValuePairCore header;
			string date;
			date = MessageData.Date;
			// A date set by the caller is parsed and used. Otherwise the Date header gets the
			// current local time as an RFC 822 string, which TakeGeneratedValues later reads back.
			if (MessageData.DateSet
				&& !ValueUtilities.IsNullOrEmptyString(date))
			{
				Msg.SetDate(ValueUtilities.ParseDateTime(date));
			}
			else
			{
				Msg.get_HeaderFields("Date").Value = SBDateUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBDateUtils.__Global.DateTimeNow());
			}
			if (MessageData.IsFlagged)
			{
				Msg.RequestDeliveryReceipt = true;
			}
			if (MessageData.SenderSet
				&& !ValueUtilities.IsNullOrEmptyString(MessageData.Sender))
			{
				Msg.MessageID = MessageData.Sender;
			}
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.TextBody))
			{
				Msg.SetInReplyTo(MessageData.TextBody);
			}
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.HtmlBody))
			{
				Msg.SetKeywords(MessageData.HtmlBody);
			}
			if (!ValueUtilities.IsNullOrEmptyString(XMailerName))
			{
				Msg.MainPart.SetFieldValue("X-Mailer", XMailerName, true);
			}
			// Priority is always written, whether or not the caller changed it.
			Msg.Priority = CommonHelpers.IntToPriority(MessageData.Priority);
			if (MessageData.RequestReadReceipt)
			{
				Msg.RequestReadReceipt = true;
			}
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.InReplyTo))
			{
				Msg.SetReferences(MessageData.InReplyTo);
			}
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.References))
			{
				Msg.SetReturnPath(MessageData.References);
			}
			if (!ValueUtilities.IsNullOrEmptyString(MessageData.Charset))
			{
				Msg.SetSubject(MessageData.Charset);
			}
			// Extra headers go onto the main part's header, except names starting with "Content-"
			// or equal to MIME-Version. Those are left to the MIME parts themselves.
			if (MessageData.Headers != null)
			{
				for(int last = MessageData.Headers.Count - 1, index = 0; index <= last; index++)
				{
					header = MessageData.Headers.ItemAt(index);
					if (!SBStrUtils.__Global.StringStartsWith(header.Name, "Content-", true)
						&& !SBStrUtils.__Global.StringEqualsIgnoreCase(header.Name, "MIME-Version"))
					{
						Msg.MainPart.Header.AddField(header.Name, header.Value, false);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds Dest from Source. Records without a GroupName are added directly, and records
		/// that share a GroupName go into one group created when the name is first seen. A null
		/// Source or Dest leaves Dest untouched, while an empty Source leaves it cleared.
		/// </summary>
		protected internal void SetupMailAddresses(MailAddressRecordList Source, SBMIME.TElMailAddressList Dest)
		{
			if (Source == null
				|| Dest == null)
			{
				return;
			}
			Dest.Clear();
			if (Source.Count == 0)
			{
				return;
			}
			int groupIndex;
			SBStringList.TElStringList groups;
			// Lookup list from group name to the group already added to Dest. It is
			// case-insensitive, so "Team" and "TEAM" fill the same group, which keeps the first
			// record's spelling.
			groups = new SBStringList.TElStringList();
			try
			{
				groups.CaseSensitive = false;
				MailAddressRecord record;
				SBMIME.TElMailAddressGroup group;
				for(int last = Source.Count - 1, index = 0; index <= last; index++)
				{
					record = Source[index];
					if (ValueUtilities.IsNullOrEmptyString(record.GroupName))
					{
						Dest.AddAddress(record.DisplayName, record.Address);
					}
					else
					{
						groupIndex = groups.IndexOf(record.GroupName);
						if (groupIndex >= 0)
						{
							group = groups.get_Objects(groupIndex) as SBMIME.TElMailAddressGroup;
						}
						else
						{
							group = new SBMIME.TElMailAddressGroup();
							group.Name = record.GroupName;
							// The group is attached to Dest when created and is filled afterwards
							// through the same reference.
							Dest.AddGroup(group, false);
							groups.AddObject(group.Name, group);
						}
						group.AddAddress(record.DisplayName, record.Address);
					}
				}
			}
			finally
			{
				object disposable = groups;
				ValueUtilities.DisposeAndNull(ref disposable);
				groups = (SBStringList.TElStringList)disposable;
			}
		}

		/// <summary>
		/// Fills an attachment part from a ProtectedItem: data from Content (null counts as length
		/// zero), content ID from Comment, description from Owner, content type from Path and Name,
		/// the name parameter from Source, and an attachment disposition.
		/// </summary>
		protected internal void SetupMessagePart(ProtectedItem Source, SBMIME.TElMessagePart Dest)
		{
			MailWriter2 self = this;
			int dataLength;
			if (Source.Content != null)
			{
				dataLength = Source.Content.Length;
			}
			else
			{
				dataLength = 0;
			}
			Dest.SetData(Source.Content, 0, dataLength);
			if (!ValueUtilities.IsNullOrEmptyString(Source.Comment))
			{
				Dest.SetContentID(Source.Comment, false);
			}
			if (!ValueUtilities.IsNullOrEmptyString(Source.Owner))
			{
				Dest.SetContentDescription(Source.Owner, false);
			}
			// With no content type, the part gets "application"; the source item is left as is.
			// The subtype then falls back to "octet-stream" when no name is given.
			if (ValueUtilities.IsNullOrEmptyString(Source.Path))
			{
				Dest.SetContentType("application", false);
				if (ValueUtilities.IsNullOrEmptyString(Source.Name))
				{
					Dest.SetContentSubtype("octet-stream", false);
				}
				else
				{
					Dest.SetContentSubtype(Source.Name, false);
				}
			}
			else
			{
				Dest.SetContentType(Source.Path, false);
				Dest.SetContentSubtype(Source.Name, false);
			}
			string fileName;
			fileName = Source.Source;
			int fileNameLength;
			if (fileName != null)
			{
				fileNameLength = fileName.Length;
			}
			else
			{
				fileNameLength = 0;
			}
			// The name parameter is added only when the file name is not empty.
			if (fileNameLength > 0)
			{
				Dest.HeaderContentTypeField.AddParam("name", Source.Source);
			}
			// Parts built here are always marked as attachments; inline parts are built in
			// SetupStructure's related branch.
			self.SetupMessagePartDisposition(Source, false, Dest);
		}

		/// <summary>
		/// Sets the disposition, then rewrites its parameters from the item. Zero dates are
		/// skipped, and a negative Size is skipped; for example, Size 0 still writes size=0, while
		/// Size -1 leaves it out.
		/// </summary>
		protected internal void SetupMessagePartDisposition(ProtectedItem Source, bool IsInline, SBMIME.TElMessagePart Dest)
		{
			if (IsInline)
			{
				Dest.SetContentDisposition("inline", true);
			}
			else
			{
				Dest.SetContentDisposition("attachment", true);
			}

			SBMIME.TElMessageHeaderField field;
			field = Dest.Header.GetField("Content-Disposition", 0);
			if (field == null)
			{
				return;
			}
			// Cleared first so that only the parameters added below remain on the field.
			field.ClearParams();
			if (!ValueUtilities.IsNullOrEmptyString(Source.Source))
			{
				field.AddParam("filename", Source.Source);
			}
			// Dates are formatted as universal times in RFC 822 form.
			if (!ValueUtilities.IsZeroDate(Source.Created))
			{
				field.AddParam("creation-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(Source.Created));
			}
			if (!ValueUtilities.IsZeroDate(Source.StartTime))
			{
				field.AddParam("modification-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(Source.StartTime));
			}
			if (!ValueUtilities.IsZeroDate(Source.EndTime))
			{
				field.AddParam("read-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(Source.EndTime));
			}
			if (Source.Size >= 0L)
			{
				field.AddParam("size", ValueUtilities.LongToString(Source.Size));
			}
		}

		/// <summary>
		/// Attaches an S/MIME handler to Msg.MainPart when signing or encryption is requested; with
		/// neither, the method returns and creates no storage. It has to run after SetupStructure,
		/// because a later SetMainPart would replace the part that carries the handler.
		/// </summary>
		protected internal void SetupSecurity(SBMIME.TElMessage Msg)
		{
			MailWriter2 self = this;
			if (!SecurityConfig.Sign
				&& !SecurityConfig.Encrypt)
			{
				return;
			}
			SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES handler;
			handler = new SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES(null);
			if (SecurityConfig.Sign)
			{
				handler.EncoderSigned = true;
				handler.EncoderSignOnlyClearFormat = SecurityConfig.SignatureFormat == SignatureFormatClear;
				handler.EncoderMicalg = self.MapHashAlgorithmName(SecurityConfig.HashAlgorithm);
				handler.EncoderSignBeforeCrypt = SecurityConfig.SignBeforeEncrypt;
				handler.EncoderSignTime = SBDateUtils.__Global.DateTimeClone(SecurityConfig.SigningTime);
				handler.EncoderSignRootHeader = SecurityConfig.SignMessageHeader;
				handler.EncoderIgnoreCertAddress = true;
				// The signing certificate is added first; SigningCertIndex = 0 below relies on
				// that position.
				FSigningCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
				FSigningCertStorage.Add(SigningCert.NativeCertificate, true);
				handler.EncoderIncludeCertificate = IncludeSigningCertificate;
				// Extra certificates turn on certificate inclusion even when
				// IncludeSigningCertificate is false, and add issuer certificates as well.
				if (ExtraCerts != null
					&& ExtraCerts.Count > 0)
				{
					StorageCopier.CopyCertificates(ExtraCerts, FSigningCertStorage, false);
					handler.EncoderIncludeCertificate = true;
					handler.EncoderIncludeIssuerCertificates = true;
				}
				handler.EncoderSignCertStorage = FSigningCertStorage;
				// With remote signing, no local private key is needed, because the OnSign callback
				// sends signing to the external signer.
				if (self.IsRemoteSigningEnabled())
				{
					handler.UseCAdES = true;
					handler.SigningCertIndex = 0;
					handler.OnSign += new SBSMIMECAdES.TSBSMimeCAdESSign(tsbSMimeCAdESSignCallback);
				}
			}
			if (SecurityConfig.Encrypt)
			{
				handler.EncoderCrypted = true;
				handler.EncoderCryptBitsInKey = self.GetEncryptionKeyBits();
				handler.EncoderCryptAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(SecurityConfig.EncryptionAlgorithm);
				handler.EncoderAlignEncryptedKey = true;
				FEncryptionCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
				// Filled from EncryptionCerts, which WriteMessageTo has already checked is not
				// empty.
				StorageCopier.CopyCertificates(EncryptionCerts, FEncryptionCertStorage, true);
				handler.EncoderCryptCertStorage = FEncryptionCertStorage;
			}
			Msg.MainPart.MessagePartHandler = handler;
		}

		/// <summary>
		/// Builds the MIME tree. The HTML text in MessageData.Subject becomes text/html, wrapped
		/// with the flagged parts in multipart/related when any part is flagged. The plain text in
		/// MessageData.Comments joins it in multipart/alternative. With no body at all, the main
		/// part is an empty text part, the single attachment, or a multipart/mixed of all
		/// attachments.
		/// </summary>
		protected internal void SetupStructure(SBMIME.TElMessage Msg)
		{
			MailWriter2 self = this;
			SBMIME.TElMessagePart textPart = null;
			SBMIME.TElMessagePart htmlPart = null;
			SBMIME.TElMessagePart bodyPart = null;
			SBMIME.TElMessagePart part = null;
			SBMIME.TElMessagePart mainPart = null;
			int partCount = MessageData.Parts.Count;
			// Each local is set to null as soon as a parent takes it over. The finally block
			// therefore disposes only parts that were created but not yet attached, for example
			// after an exception partway through.
			try
			{
				ProtectedItem item;
				if (ValueUtilities.IsNullOrEmptyString(MessageData.Subject))
				{
					htmlPart = null;
				}
				else
				{
					if (MessageData.AnyPartMarked())
					{
						htmlPart = new SBMIME.TElMultiPartList();
						((SBMIME.TElMultiPartList)(htmlPart)).Boundary = self.CreateBoundary();
						htmlPart.SetContentSubtype("related", false);
						part = new SBMIME.TElPlainTextPart();
						part.SetContentSubtype("html", false);
						part.SetText(MessageData.Subject);
						htmlPart.AddPart(part);
						part = null;
						for(int last = partCount - 1, index = 0; index <= last; index++)
						{
							item = MessageData.Parts.GetRecordAt(index);
							// Flagged items become inline parts, carrying their Comment as content
							// ID and an image content type chosen by SetImageContentType.
							if (item.GetIsFlagged())
							{
								part = new SBMIME.TElMessagePart(Msg, null);
								part.SetContentID(item.Comment, false);
								int dataLength;
								if (item.Content != null)
								{
									dataLength = item.Content.Length;
								}
								else
								{
									dataLength = 0;
								}
								part.SetData(item.Content, 0, dataLength);
								if (!ValueUtilities.IsNullOrEmptyString(item.Owner))
								{
									part.SetContentDescription(item.Owner, false);
								}
								CommonHelpers.SetImageContentType(item, part);
								self.SetupMessagePartDisposition(item, true, part);
								htmlPart.AddPart(part);
								part = null;
							}
						}
					}
					else
					{
						htmlPart = new SBMIME.TElPlainTextPart(Msg, null);
						htmlPart.SetContentSubtype("html", false);
						htmlPart.SetText(MessageData.Subject);
					}
				}
				// Without plain text, the HTML or related part becomes the body. With both texts,
				// they become the two alternatives, text first.
				if (ValueUtilities.IsNullOrEmptyString(MessageData.Comments))
				{
					textPart = null;
					bodyPart = htmlPart;
					htmlPart = null;
				}
				else
				{
					textPart = new SBMIME.TElPlainTextPart(Msg, null);
					textPart.SetText(MessageData.Comments);
					if (htmlPart == null)
					{
						bodyPart = textPart;
						textPart = null;
					}
					else
					{
						bodyPart = new SBMIME.TElMultiPartList(Msg, null);
						((SBMIME.TElMultiPartList)(bodyPart)).Boundary = self.CreateBoundary();
						bodyPart.SetContentSubtype("alternative", false);
						bodyPart.AddPart(textPart);
						textPart = null;
						bodyPart.AddPart(htmlPart);
						htmlPart = null;
					}
				}
				if (bodyPart == null)
				{
					// Example: no body and one attachment makes that attachment the whole message;
					// three attachments give a multipart/mixed with three children.
					if (partCount == 0)
					{
						mainPart = new SBMIME.TElPlainTextPart(Msg, null);
					}
					else
					{
						if (partCount == 1)
						{
							item = MessageData.Parts.GetRecordAt(0);
							mainPart = new SBMIME.TElMessagePart();
							self.SetupMessagePart(item, mainPart);
						}
						else
						{
							mainPart = new SBMIME.TElMultiPartList(Msg, null);
							((SBMIME.TElMultiPartList)(mainPart)).Boundary = self.CreateBoundary();
							mainPart.SetContentSubtype("mixed", false);
							for(int last = partCount - 1, index = 0; index <= last; index++)
							{
								item = MessageData.Parts.GetRecordAt(index);
								part = new SBMIME.TElMessagePart(Msg, null);
								self.SetupMessagePart(item, part);
								mainPart.AddPart(part);
								part = null;
							}
						}
					}
				}
				else
				{
					if (!MessageData.AllPartsMarked())
					{
						mainPart = bodyPart;
						bodyPart = null;
					}
					else
					{
						mainPart = new SBMIME.TElMultiPartList(Msg, null);
						((SBMIME.TElMultiPartList)(mainPart)).Boundary = self.CreateBoundary();
						mainPart.SetContentSubtype("mixed", false);
						mainPart.AddPart(bodyPart);
						bodyPart = null;
						for(int last = partCount - 1, index = 0; index <= last; index++)
						{
							item = MessageData.Parts.GetRecordAt(index);
							if (!item.GetIsFlagged())
							{
								part = new SBMIME.TElMessagePart(Msg, null);
								self.SetupMessagePart(item, part);
								mainPart.AddPart(part);
								part = null;
							}
						}
					}
				}
				// SetMainPart takes over mainPart, so the local is cleared and not disposed in the
				// finally block.
				Msg.SetMainPart(mainPart, false);
				mainPart = null;
			}
			finally
			{
				object disposable = part;
				ValueUtilities.DisposeAndNull(ref disposable);
				part = (SBMIME.TElMessagePart)disposable;
				disposable = textPart;
				ValueUtilities.DisposeAndNull(ref disposable);
				textPart = (SBMIME.TElMessagePart)disposable;
				disposable = htmlPart;
				ValueUtilities.DisposeAndNull(ref disposable);
				htmlPart = (SBMIME.TElMessagePart)disposable;
				disposable = bodyPart;
				ValueUtilities.DisposeAndNull(ref disposable);
				bodyPart = (SBMIME.TElMessagePart)disposable;
				disposable = mainPart;
				ValueUtilities.DisposeAndNull(ref disposable);
				mainPart = (SBMIME.TElMessagePart)disposable;
			}
		}

		/// <summary>
		/// Checks the settings, builds one message, assembles it into output and records the
		/// generated values. Every check runs through ThrowWithCode before any message is created.
		/// </summary>
		protected internal void WriteMessageTo(System.IO.Stream output)
		{
			MailWriter2 self = this;
			if (output == null)
			{
				ValueUtilities.ThrowWithCode(1048577, "No output stream provided");
			}
			if (MessageData == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No mail message has been provided");
			}
			MailAddressRecordList fromList = self.From;
			if (fromList == null
				|| fromList.Count == 0)
			{
				ValueUtilities.ThrowWithCode(1048578, "The From address is empty; at least one address is required");
			}
			// Example: two From entries with no Sender address fail this check, while one From
			// entry needs no Sender.
			if (fromList.Count > 1
				&& (self.Sender == null
				|| ValueUtilities.IsNullOrEmptyString(self.Sender.Address)))
			{
				ValueUtilities.ThrowWithCode(1048578, "A non-empty Sender address is required in case of several From addresses");
			}
			if (SecurityConfig.Sign)
			{
				if (SigningCert == null
					|| SigningCert.NativeCertificate == null)
				{
					ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
				}
				// Without a local private key, signing is allowed only when remote signing is
				// enabled.
				if (!SigningCert.NativeCertificate.PrivateKeyExists
					&& !self.IsRemoteSigningEnabled())
				{
					ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
				}
			}
			if (SecurityConfig.Encrypt
				&& (EncryptionCerts == null
				|| EncryptionCerts.Count == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "No encryption certificate(s) provided");
			}
			SBMIME.TElMessage message;
			// The message is disposed in the finally block along with the storages SetupSecurity
			// created, so none of them outlive this write.
			message = new SBMIME.TElMessage(false, MessageData.ContentId);
			try
			{
				// Intercept hooks receive the message between the steps. The step order matters:
				// SetupSecurity attaches its handler to the main part that SetupStructure sets.
				self.RaiseIntercept(0, "MailWriter.BeforeSetupStructure.Message", message);
				self.SetupStructure(message);
				self.RaiseIntercept(0, "MailWriter.AfterSetupStructure.Message", message);
				self.SetupSecurity(message);
				self.RaiseIntercept(0, "MailWriter.AfterSetupSecurity.Message", message);
				self.SetupHeader(message);
				self.RaiseIntercept(0, "MailWriter.AfterSetupHeader.Message", message);
				int result = AssembleResultSuccess;
				try
				{
					result = message.AssembleMessage(output, Charset, CommonHelpers.EncodingToHeaderEncoding(HeaderEncodingMode), CommonHelpers.ContentTransferEncodingName(ContentEncodingMode), CommonHelpers.ContentTransferEncodingName(EncodingMode), false);
					self.RaiseIntercept(0, "MailWriter.Assembled.Message", message);
				}
				catch (Exception ex)
				{
					// Exceptions thrown by assembly are rethrown with ErrorAssembleFailed.
					StreamUtils.ThrowWithCode(ex, ErrorAssembleFailed, "Failed to assemble the mail message");
				}
				// Result 1, success with warnings, is accepted like 0; any other result, such as
				// 2, is reported with that number in the message text.
				if (result != AssembleResultSuccess
					&& result != AssembleResultSuccessWithWarnings)
				{
					ValueUtilities.ThrowFormattedWithCode(ErrorAssembleFailed, "Failed to assemble a message with error code {0}", new object[]{ result });
				}
				// Runs only after a successful assembly.
				self.TakeGeneratedValues(message);
			}
			finally
			{
				object disposable = message;
				ValueUtilities.DisposeAndNull(ref disposable);
				message = (SBMIME.TElMessage)disposable;
				disposable = FEncryptionCertStorage;
				ValueUtilities.DisposeAndNull(ref disposable);
				FEncryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
				disposable = FSigningCertStorage;
				ValueUtilities.DisposeAndNull(ref disposable);
				FSigningCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			}
		}

		/// <summary>
		/// When the caller did not set them, copies the Date header and Msg.MessageID, as generated
		/// for this write, into MessageData. The Set flags stay false, so the next write generates
		/// fresh values instead of reusing these.
		/// </summary>
		protected internal void TakeGeneratedValues(SBMIME.TElMessage Msg)
		{
			SBMIME.TElMessageHeaderField field;
			if (!MessageData.DateSet
				|| ValueUtilities.IsNullOrEmptyString(MessageData.Date))
			{
				field = Msg.MainPart.Header.GetField("Date", 0);
				if (field != null)
				{
					DateTime date;
					date = ValueUtilities.ZeroDate();
					// If the Date header cannot be parsed, MessageData.Date is left as it was.
					if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(field.Value, ref date))
					{
						MessageData.Date = ValueUtilities.FormatDateTime(date);
						MessageData.DateSet = false;
					}
				}
			}
			if (!MessageData.SenderSet
				|| ValueUtilities.IsNullOrEmptyString(MessageData.Sender))
			{
				MessageData.Sender = Msg.MessageID;
				MessageData.SenderSet = false;
			}
			if (ValueUtilities.IsNullOrEmptyString(MessageData.ContentId))
			{
				field = Msg.MainPart.Header.GetField("X-Mailer", 0);
				if (field != null)
				{
					MessageData.ContentIdText = field.Value;
				}
			}
		}

		/// <summary>
		/// Any Build value other than 0 and 1 turns remote signing on; for example, 2 returns true.
		/// </summary>
		protected internal bool IsRemoteSigningEnabled()
		{
			bool enabled = (RemoteSigner.Build != RemoteSigningModeOff)
				&& (RemoteSigner.Build != RemoteSigningModeLocal);
			return enabled;
		}

		/// <summary>
		/// Handles four names case-insensitively and passes every other name to the base. BitsInKey
		/// reads SecurityConfig.Version, which GetEncryptionKeyBits uses as the key size when it is
		/// nonzero.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "BitsInKey"))
			{
				result = GetConverter().FormatLong(SecurityConfig.Version);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name, "IncludeSigningCertificate"))
				{
					result = GetConverter().FormatBool(IncludeSigningCertificate);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
					{
						result = GetConverter().FormatString(TempPath);
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name, "TestMode"))
						{
							result = GetConverter().FormatBool(TestMode);
						}
						else
						{
							result = base.GetConfig(name);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Example: SetConfig("bitsinkey", "256") stores 256, so encryption requests 256-bit keys,
		/// and "0" goes back to the algorithm's default.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "BitsInKey"))
			{
				SecurityConfig.Version = GetConverter().ParseIntValue(value);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name, "IncludeSigningCertificate"))
				{
					IncludeSigningCertificate = GetConverter().ParseBoolValue(value);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
					{
						TempPath = GetConverter().FormatRaw(value);
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name, "TestMode"))
						{
							TestMode = GetConverter().ParseBoolValue(value);
						}
						else
						{
							base.SetConfig(name, value);
						}
					}
				}
			}
		}

		/// <summary>
		/// The base state is cleared first; then this writer's settings return to their defaults
		/// through ResetFields.
		/// </summary>
		protected internal override void ClearState()
		{
			MailWriter2 self = this;
			base.ClearState();
			self.ResetFields();
		}

		/// <summary>
		/// Passes the hash to FireExternalSign and returns its result as the signature. A sender
		/// that is not a CAdES processor gives a null processor, so the request carries no hash
		/// algorithm or parameters.
		/// </summary>
		protected internal void OnRemoteSign(object sender, byte[] hash, ref byte[] signature)
		{
			MailWriter2 self = this;
			SBCAdES.TElCAdESSignatureProcessor processor;
			if (sender is SBCAdES.TElCAdESSignatureProcessor)
			{
				processor = sender as SBCAdES.TElCAdESSignatureProcessor;
			}
			else
			{
				processor = null;
			}
			signature = self.FireExternalSign(processor, hash);
		}

		/// <summary>
		/// Called by the S/MIME handler when remote signing is enabled. It hooks OnRemoteSign into
		/// the processor, switches it to remote mode, sets the signature type and hash handling
		/// from RemoteSigner, and then calls CreateBaselineB with the signing certificate, so the
		/// hook is in place before signing starts.
		/// </summary>
		protected internal void tsbSMimeCAdESSignCallback(object Sender, SBCAdES.TElCAdESSignatureProcessor Processor)
		{
			if (Processor == null)
			{
				return;
			}
			Processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(OnRemoteSign);
			Processor.RemoteSigningMode = true;
			switch(RemoteSigner.Priority)
			{
				case RemoteSignatureTypePkcs1:
				{
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
					break;
				}
				case RemoteSignatureTypeCms:
				{
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
					break;
				}
			}
			// RemoteSigner.Enabled decides whether the hash is computed externally, which
			// FireExternalSign reports as InputIsHash=0.
			Processor.RemoteSigningParams.ExternalHashCalculation = RemoteSigner.Enabled;
			Processor.CreateBaselineB(SigningCert.NativeCertificate);
		}

		/// <summary>
		/// The owned objects are created before ResetFields because it clears and resets them in
		/// place. The storages and signing certificate start null, so ResetFields has nothing to
		/// dispose.
		/// </summary>
		public MailWriter2(object owner, object context) : base(owner, context)
		{
			MailWriter2 self = this;
			if (owner is IExternalSignEvents2)
			{
				ExternalSigner = (IExternalSignEvents2)(owner);
			}
			CommonHelpers.InitMimeSupport();
			EncryptionCerts = new CertificateList2();
			RemoteSigner = new ExternalCryptoSettings();
			MessageData = new MimeMessage();
			SecurityConfig = new MailSecurityState();
			ExtraCerts = new CertificateList2();
			SigningCert = null;
			FEncryptionCertStorage = null;
			FSigningCertStorage = null;
			self.ResetFields();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Disposes every owned object, including the signing certificate and any storages still
		/// held, before the base class cleans up.
		/// </summary>
		public override void DisposeManaged()
		{
			object disposable = MessageData;
			ValueUtilities.DisposeAndNull(ref disposable);
			MessageData = (MimeMessage)(disposable);
			disposable = EncryptionCerts;
			ValueUtilities.DisposeAndNull(ref disposable);
			EncryptionCerts = (CertificateList2)(disposable);
			disposable = RemoteSigner;
			ValueUtilities.DisposeAndNull(ref disposable);
			RemoteSigner = (ExternalCryptoSettings)(disposable);
			disposable = SecurityConfig;
			ValueUtilities.DisposeAndNull(ref disposable);
			SecurityConfig = (MailSecurityState)(disposable);
			disposable = SigningCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCert = (CertificateEntry)(disposable);
			disposable = ExtraCerts;
			ValueUtilities.DisposeAndNull(ref disposable);
			ExtraCerts = (CertificateList2)(disposable);
			disposable = FEncryptionCertStorage;
			ValueUtilities.DisposeAndNull(ref disposable);
			FEncryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(disposable);
			disposable = FSigningCertStorage;
			ValueUtilities.DisposeAndNull(ref disposable);
			FSigningCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)(disposable);
			base.DisposeManaged();
		}

		public static void RegisterFactory()
		{
			RegisterComponent(MailWriter2.MailWriterFactory.Instance14);
		}

		public static void UnregisterFactory()
		{
			UnregisterComponent(MailWriter2.MailWriterFactory.Instance14);
		}

		/// <summary>
		/// Resets the message data and writer settings as ResetFields does, but leaves RemoteSigner
		/// and SecurityConfig unchanged and disposes the signing certificate directly.
		/// </summary>
		public void Clear2()
		{
			MessageData.Reset();
			EncodingMode = 0;
			Charset = "utf-8";
			EncryptionCerts.Clear();
			HeaderEncodingMode = 0;
			IncludeSigningCertificate = true;
			XMailerName = ValueUtilities.Empty();
			BoundarySeed = ValueUtilities.Empty();
			object disposable = SigningCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCert = (CertificateEntry)disposable;
			ExtraCerts.Clear();
			TempPath = ValueUtilities.Empty();
			ContentEncodingMode = 0;
			disposable = FEncryptionCertStorage;
			ValueUtilities.DisposeAndNull(ref disposable);
			FEncryptionCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			disposable = FSigningCertStorage;
			ValueUtilities.DisposeAndNull(ref disposable);
			FSigningCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
			BoundaryCounter = 0;
			TestMode = false;
		}

		/// <summary>
		/// Adds data as a new part of MessageData and returns AddPart's result.
		/// </summary>
		public int GetByteCount(byte[] data)
		{
			int result;
			result = MessageData.AddPart(data);
			return result;
		}

		/// <summary>
		/// Adds the named file through MessageData.AddFile and returns its result.
		/// </summary>
		public int GetStringLength(string fileName)
		{
			int result;
			result = MessageData.AddFile(fileName);
			return result;
		}

		/// <summary>
		/// Adds a named image through MessageData.AddImage and returns its result.
		/// </summary>
		public int GetStringDataLength(string name, byte[] data)
		{
			int result;
			result = MessageData.AddImage(name, data);
			return result;
		}

		/// <summary>
		/// The file stream is disposed even when writing throws.
		/// </summary>
		public void WriteToFile(string fileName)
		{
			System.IO.Stream stream = null;
			MailWriter2 self = this;
			try
			{
				stream = StreamUtils.CreateWriteStream(fileName);
				self.WriteMessageTo(stream);
			}
			finally
			{
				object disposable = stream;
				ValueUtilities.DisposeAndNull(ref disposable);
				stream = (System.IO.Stream)disposable;
			}
		}

		/// <summary>
		/// The caller's stream is written to but not disposed.
		/// </summary>
		public void WriteToStream(System.IO.Stream stream)
		{
			MailWriter2 self = this;
			self.WriteMessageTo(stream);
		}

		/// <summary>
		/// Writes into a temporary memory stream and returns its bytes; the stream is disposed
		/// after they are read.
		/// </summary>
		public byte[] ToByteArray()
		{
			MailWriter2 self = this;
			System.IO.MemoryStream stream = null;
			try
			{
				stream = new System.IO.MemoryStream();
				self.WriteMessageTo(stream);
				return StreamUtils.ReadAllBytes(stream);
			}
			finally
			{
				object disposable = stream;
				ValueUtilities.DisposeAndNull(ref disposable);
				stream = (System.IO.MemoryStream)disposable;
			}
		}

		public int GetEncoding()
		{
			int result;
			result = EncodingMode;
			return result;
		}

		public MailAttachmentRecordList GetAttachments()
		{
			MailAttachmentRecordList result;
			result = MessageData.Parts;
			return result;
		}

		public MailAddressRecordList GetBccList()
		{
			MailAddressRecordList result;
			result = MessageData.To;
			return result;
		}

		public MailAddressRecordList GetCcList()
		{
			MailAddressRecordList result;
			result = MessageData.Cc;
			return result;
		}

		public override string GetName()
		{
			string result;
			result = Charset;
			return result;
		}

		public CertificateList2 GetEncryptionCertificates()
		{
			CertificateList2 result;
			result = EncryptionCerts;
			return result;
		}

		public MailAddressRecordList GetFromList()
		{
			MailAddressRecordList result;
			result = MessageData.Bcc;
			return result;
		}

		public int GetHeaderEncoding()
		{
			int result;
			result = HeaderEncodingMode;
			return result;
		}

		public string GetXMailer()
		{
			string result;
			result = XMailerName;
			return result;
		}

		public MimeMessage GetMessage()
		{
			MimeMessage result;
			result = MessageData;
			return result;
		}

		public StringNameValuePairCollection GetExtraHeaders()
		{
			StringNameValuePairCollection result;
			result = MessageData.Headers;
			return result;
		}

		public MailAddressRecordList GetReplyTo()
		{
			MailAddressRecordList result;
			result = MessageData.ReplyTo;
			return result;
		}

		public MailSecurityState GetSecurity()
		{
			MailSecurityState result;
			result = SecurityConfig;
			return result;
		}

		public MailAddressRecord GetSender()
		{
			MailAddressRecord result;
			result = MessageData.From;
			return result;
		}

		public MailAddressRecordList GetToList()
		{
			MailAddressRecordList result;
			result = MessageData.OtherRecipients;
			return result;
		}

		public CertificateEntry GetSigningCertificate()
		{
			CertificateEntry result;
			result = SigningCert;
			return result;
		}

		public CertificateList2 GetExtraCertificates()
		{
			CertificateList2 result;
			result = ExtraCerts;
			return result;
		}

		public int GetContentEncoding()
		{
			int result;
			result = ContentEncodingMode;
			return result;
		}

		public ExternalCryptoSettings GetRemoteSigningOptions()
		{
			ExternalCryptoSettings result;
			result = RemoteSigner;
			return result;
		}

		public string GetBoundary()
		{
			string result;
			result = BoundarySeed;
			return result;
		}

		/// <summary>
		/// Accepts 0 through 3; for example, 4 or -1 goes to ThrowWithCode with code 1048580.
		/// </summary>
		public void SetEncoding(int value)
		{
			if (value < EncodingMin
				|| value > EncodingMax)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid mail encoding");
			}
			EncodingMode = value;
		}

		public void SetAttachments(MailAttachmentRecordList value)
		{
			MessageData.Parts = value;
		}

		public void SetBccList(MailAddressRecordList value)
		{
			MessageData.To = value;
		}

		public void SetCcList(MailAddressRecordList value)
		{
			MessageData.Cc = value;
		}

		/// <summary>
		/// Null or empty brings back the default "utf-8".
		/// </summary>
		public void SetCharset(string value)
		{
			if (ValueUtilities.IsNullOrEmptyString(value))
			{
				Charset = "utf-8";
				return;
			}
			Charset = value;
		}

		/// <summary>
		/// Passing the owned list itself does nothing. Null clears it, and any other list is copied
		/// in with CopyFrom, so the field keeps pointing at the owned list.
		/// </summary>
		public void SetEncryptionCertificates(CertificateList2 value)
		{
			if (ReferenceEquals(value, EncryptionCerts))
			{
				return;
			}
			if (value == null)
			{
				EncryptionCerts.Clear();
			}
			else
			{
				EncryptionCerts.CopyFrom(value);
			}
		}

		public void SetFromList(MailAddressRecordList value)
		{
			MessageData.Bcc = value;
		}

		public void SetHeaderEncoding(int value)
		{
			if (value < EncodingMin
				|| value > EncodingMax)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid mail encoding");
			}
			HeaderEncodingMode = value;
		}

		public void SetXMailer(string value)
		{
			XMailerName = value;
		}

		/// <summary>
		/// Passing the owned message itself does nothing. Null resets it, and any other message is
		/// copied in, so MessageData stays the same object.
		/// </summary>
		public void SetMessage(MimeMessage value)
		{
			if (ReferenceEquals(value, MessageData))
			{
				return;
			}
			if (value == null)
			{
				MessageData.Reset();
			}
			else
			{
				MessageData.CopyFrom(value);
			}
		}

		public void SetExtraHeaders(StringNameValuePairCollection value)
		{
			MessageData.Headers = value;
		}

		public void SetReplyTo(MailAddressRecordList value)
		{
			MessageData.ReplyTo = value;
		}

		public void SetSender(MailAddressRecord value)
		{
			MessageData.From = value;
		}

		public void SetToList(MailAddressRecordList value)
		{
			MessageData.OtherRecipients = value;
		}

		/// <summary>
		/// The same-reference check keeps value from being disposed before it is cloned. Otherwise
		/// the old entry is disposed, and a non-null value is cloned into a new entry that the
		/// writer owns.
		/// </summary>
		public void SetSigningCertificate(CertificateEntry value)
		{
			if (ReferenceEquals(value, SigningCert))
			{
				return;
			}
			object disposable = SigningCert;
			ValueUtilities.DisposeAndNull(ref disposable);
			SigningCert = (CertificateEntry)(disposable);
			if (value == null)
			{
				return;
			}
			SigningCert = new CertificateEntry();
			value.NativeCertificate.Clone(SigningCert.NativeCertificate, true);
		}

		/// <summary>
		/// Same rules as SetEncryptionCertificates: itself is ignored, null clears, and anything
		/// else is copied into the owned list.
		/// </summary>
		public void SetExtraCertificates(CertificateList2 value)
		{
			if (ReferenceEquals(value, ExtraCerts))
			{
				return;
			}
			if (value == null)
			{
				ExtraCerts.Clear();
			}
			else
			{
				ExtraCerts.CopyFrom(value);
			}
		}

		public void SetContentEncoding(int value)
		{
			if (value < EncodingMin
				|| value > EncodingMax)
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid mail encoding");
			}
			ContentEncodingMode = value;
		}

		public void SetBoundary(string value)
		{
			BoundarySeed = value;
		}

		/// <summary>
		/// Each property forwards to its Get or Set method, so checks such as the encoding range
		/// apply to property assignment too.
		/// </summary>
		public int Encoding
		{
			get
			{
				MailWriter2 self = this;
				return self.GetEncoding();
			}
			set
			{
				MailWriter2 self = this;
				self.SetEncoding(value);
			}
		}

		public MailAttachmentRecordList Attachments
		{
			get
			{
				MailWriter2 self = this;
				return self.GetAttachments();
			}
			set
			{
				MailWriter2 self = this;
				self.SetAttachments(value);
			}
		}

		public MailAddressRecordList Bcc
		{
			get
			{
				MailWriter2 self = this;
				return self.GetBccList();
			}
			set
			{
				MailWriter2 self = this;
				self.SetBccList(value);
			}
		}

		public MailAddressRecordList Cc
		{
			get
			{
				MailWriter2 self = this;
				return self.GetCcList();
			}
			set
			{
				MailWriter2 self = this;
				self.SetCcList(value);
			}
		}

		public string Charset2
		{
			get
			{
				 return GetName();
			}
			set
			{
				MailWriter2 self = this;
				self.SetCharset(value);
			}
		}

		public CertificateList2 EncryptionCertificates
		{
			get
			{
				MailWriter2 self = this;
				return self.GetEncryptionCertificates();
			}
			set
			{
				MailWriter2 self = this;
				self.SetEncryptionCertificates(value);
			}
		}

		public MailAddressRecordList From
		{
			get
			{
				MailWriter2 self = this;
				return self.GetFromList();
			}
			set
			{
				MailWriter2 self = this;
				self.SetFromList(value);
			}
		}

		public int HeaderEncoding
		{
			get
			{
				MailWriter2 self = this;
				return self.GetHeaderEncoding();
			}
			set
			{
				MailWriter2 self = this;
				self.SetHeaderEncoding(value);
			}
		}

		public string XMailer
		{
			get
			{
				MailWriter2 self = this;
				return self.GetXMailer();
			}
			set
			{
				MailWriter2 self = this;
				self.SetXMailer(value);
			}
		}

		public MimeMessage Message
		{
			get
			{
				MailWriter2 self = this;
				return self.GetMessage();
			}
			set
			{
				MailWriter2 self = this;
				self.SetMessage(value);
			}
		}

		public StringNameValuePairCollection ExtraHeaders
		{
			get
			{
				MailWriter2 self = this;
				return self.GetExtraHeaders();
			}
			set
			{
				MailWriter2 self = this;
				self.SetExtraHeaders(value);
			}
		}

		public MailAddressRecordList ReplyTo
		{
			get
			{
				MailWriter2 self = this;
				return self.GetReplyTo();
			}
			set
			{
				MailWriter2 self = this;
				self.SetReplyTo(value);
			}
		}

		/// <summary>
		/// Read-only: callers change signing and encryption options on the returned object in
		/// place.
		/// </summary>
		public MailSecurityState Security
		{
			get
			{
				MailWriter2 self = this;
				return self.GetSecurity();
			}
		}

		public MailAddressRecord Sender
		{
			get
			{
				MailWriter2 self = this;
				return self.GetSender();
			}
			set
			{
				MailWriter2 self = this;
				self.SetSender(value);
			}
		}

		public MailAddressRecordList To
		{
			get
			{
				MailWriter2 self = this;
				return self.GetToList();
			}
			set
			{
				MailWriter2 self = this;
				self.SetToList(value);
			}
		}

		public CertificateEntry SigningCertificate
		{
			get
			{
				MailWriter2 self = this;
				return self.GetSigningCertificate();
			}
			set
			{
				MailWriter2 self = this;
				self.SetSigningCertificate(value);
			}
		}

		public CertificateList2 ExtraCertificates
		{
			get
			{
				MailWriter2 self = this;
				return self.GetExtraCertificates();
			}
			set
			{
				MailWriter2 self = this;
				self.SetExtraCertificates(value);
			}
		}

		public int ContentEncoding
		{
			get
			{
				MailWriter2 self = this;
				return self.GetContentEncoding();
			}
			set
			{
				MailWriter2 self = this;
				self.SetContentEncoding(value);
			}
		}

		/// <summary>
		/// Read-only: remote signing options are changed on the returned object in place.
		/// </summary>
		public ExternalCryptoSettings RemoteSigningOptions
		{
			get
			{
				MailWriter2 self = this;
				return self.GetRemoteSigningOptions();
			}
		}

		public string Boundary
		{
			get
			{
				MailWriter2 self = this;
				return self.GetBoundary();
			}
			set
			{
				MailWriter2 self = this;
				self.SetBoundary(value);
			}
		}

		/// <summary>
		/// Every writer uses the shared factory singleton as the converter for GetConfig and
		/// SetConfig values.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
{
return MailWriter2.MailWriterFactory.Instance14;
}

		public static void RegisterComponent(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterComponent(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Factory for MailWriter2 components. Its constructor is protected, and its shared
		/// instance, Instance14, is created by the static constructor.
		/// </summary>
		public class MailWriterFactory : ProviderSettings.ProviderFactory
		{
			public static readonly MailWriter2.MailWriterFactory Instance14;

			protected internal MailWriterFactory()
			{
			}

			static MailWriterFactory()
			{
				Instance14 = new MailWriter2.MailWriterFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(MailWriter2);
			}

			/// <summary>
			/// Each call builds a new writer for the given owner and context.
			/// </summary>
			public override object CreateComponent(object owner, object context)
			{
				return new MailWriter2(owner, context);
			}

			public override void Open2()
			{
				MailWriter2.RegisterComponent(this);
			}

			public override void Close2()
			{
				MailWriter2.UnregisterComponent(this);
			}
		}
	}
}
