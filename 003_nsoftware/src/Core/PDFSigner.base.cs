namespace Core
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;

	using SBCustomCertStorage;
	using SBCMS;
	using SBCAdES;
	using SBTypes;
	using TLicenseKey = System.Byte;
	using SBX509;
	using SBConstants;
	using SBUtils;
	using SBCustomCrypto;
	using SBOCSPCommon;
	using SBMessages;
	using SBAlgorithmIdentifier;
	using SBPKCS7;
	using SBPKICommon;
	using SBPDFCore;
	using SBPDFSecurity;
	using SBTSPCommon;
	using SBTSPClient;
	using SBASN1Tree;
	using SBWinCertStorage;
	using SBMIME;
	using SBSHA2;
	using SBCertValidator;
	using SBOCSPClient;

#if !BUILD_LITEECOMPONENTS	
		/// <summary>
		/// Opens, creates and validates CMS signed messages with CAdES signatures.
		/// </summary>
	public partial class CadesDocument : ValidationSession 
	{
		/// <summary>The class factory of the component.</summary>
		public class DocumentFactory : ValidationSession.ValidationSessionFactory
		{
			/// <summary>An instance of the class factory.</summary>
			public static readonly DocumentFactory Instance = new DocumentFactory();

			/// <summary>The constructor.</summary>
			protected internal DocumentFactory() { }

			/// <summary>Returns the type of the component.</summary>
			public 
				override Type GetComponentType()
			{ 
				return typeof(CadesDocument); 
			}

			/// <summary>Creates a new instance of the component.</summary>
			public 
				override object CreateComponent(object owner, object parent)
			{ 
				return new CadesDocument(owner, parent);
			}
		}

		private const int InfoTypeSignature = 65536;

#region Internal structures

		internal struct ExtractionContext
		{
			public CadesDocument Parent; //parent
			public SBCMS.TElCMSSignature Sig;
		}

		internal struct NativeSearch
		{
			public SBCMS.TElCMSSignature NativeSig;
			public int Index;
		}

		internal struct IndexSearch
		{
			public int Remaining;
		}

#endregion

#region Auto-Generated Event Support
	
	  internal protected virtual void ProcessorBeforeSign(SBCAdES.TElCAdESSignatureProcessor Proc, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain)
	  {
	  }

	  internal protected virtual void ProcessorBeforeAddValidationTimestamp(SBCAdES.TElCAdESSignatureProcessor Proc, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient)
	  {
	  }

	  #pragma warning restore 67

	#pragma warning restore 1591

		internal protected virtual void NotifyLoaded(bool[] a)
		{
			if (Listener != null)
			{
				((object)Listener as ILoadedSignatureEvents).FireLoaded(a);
			}
		}

#endregion
#region Destructor and disposer

		internal protected void OnLoaded()
		{
			NotifyNotification("Loaded", "");

			bool Cancel = false;
			bool[] cancelFlag = ValueUtilities.PackBool(Cancel);
			NotifyLoaded(cancelFlag);
			Cancel = ValueUtilities.UnpackBool(cancelFlag);
			if (Cancel)
				TspHelpers.RaiseCancelled();
		}

#endregion

#region Property Access Methods

		internal protected int GetNativeSignatureIndex(SBCMS.TElCMSSignature NativeSig)
		{
			CadesDocument.NativeSearch search;

			search.NativeSig = NativeSig;
			if (SignedMessage == null)
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");

			search.Index = 0;
			int result = -1;
			int i = 0;
			while ((search.Index >= 0) && (i < SignedMessage.SignatureCount))
			{
				SBCMS.TElCMSSignature sig = SignedMessage[i];
				if (sig == search.NativeSig)
				{
					result = search.Index;
					return result;
				}

				search.Index ++;
				i ++;
				if (FindNativeInTimestamps(ref search, sig))
				{
					result = search.Index;
					return result;
				}

				if (FindNativeInCountersignatures(ref search, sig))
				{
					result = search.Index;
					return result;
				}
			}
			
			ValueUtilities.ThrowError("Index out of bounds");
			return result;
		}

		internal protected SBCMS.TElCMSSignature GetNativeSignature(int SigIndex)
		{
			CadesDocument.IndexSearch search;

			search.Remaining = SigIndex;
			if (SignedMessage == null)
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");

			SBCMS.TElCMSSignature result = null;
			int i = 0;
			while ((search.Remaining >= 0) && (i < SignedMessage.SignatureCount))
			{
				SBCMS.TElCMSSignature sig = SignedMessage[i];
				if (search.Remaining == 0)
				{
					result = sig;
					return result;
				}

				search.Remaining --;
				i ++;
				result = FindByIndexInTimestamps(ref search, sig);
				if (StreamUtils.IsNotNull(result))
					return result;

				result = FindByIndexInCountersignatures(ref search, sig);
				if (StreamUtils.IsNotNull(result))
					return result;
			}
			
			ValueUtilities.ThrowError("Index out of bounds");
			return result;
		}

#endregion

#region Utility Methods

		internal static bool FindNativeInCountersignatures(ref NativeSearch search, SBCMS.TElCMSSignature Sig)
		{
			bool result = false;
			int last = Sig.CountersignatureCount - 1;
			for (int i = 0; i <= last; i++)
			{
				SBCMS.TElCMSSignature counterSig = Sig[i];
				if (counterSig == search.NativeSig)
				{
					result = true;
					return result;
				}

				search.Index ++;
				result = FindNativeInTimestamps(ref search, counterSig);
				if (result)
					return result;

				result = FindNativeInCountersignatures(ref search, counterSig);
				if (result)
					return result;
			}
			return result;
		}

		internal static bool FindNativeInTimestamps(ref NativeSearch search, SBCMS.TElCMSSignature Sig)
		{
			bool result = false;
			int last = Sig.TimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindNativeInTimestamp(ref search, Sig.get_Timestamps(i));
				if (result)
					return result;
			}

			last = Sig.ContentTimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindNativeInTimestamp(ref search, Sig.get_ContentTimestamps(i));
				if (result)
					return result;
			}

			last = Sig.ValidationTimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindNativeInTimestamp(ref search, Sig.get_ValidationTimestamps(i));
				if (result)
					return result;
			}
			return result;
		}

		internal static bool FindNativeInTimestamp(ref NativeSearch search, SBCMS.TElCMSTimestamp Tsp)
		{
			bool result = false;
			int last = Tsp.SignatureCount - 1;
			for (int i = 0; i <= last; i++)
			{
				SBCMS.TElCMSSignature sig = Tsp[i];
				if (sig == search.NativeSig)
				{
					result = true;
					return result;
				}

				search.Index ++;
				result = FindNativeInTimestamps(ref search, sig);
				if (result)
					return result;

				result = FindNativeInCountersignatures(ref search, sig);
				if (result)
					return result;
			}
			return result;
		}

		internal static SBCMS.TElCMSSignature FindByIndexInCountersignatures(ref IndexSearch search, SBCMS.TElCMSSignature Sig)
		{
			SBCMS.TElCMSSignature result = null;
			int last = Sig.CountersignatureCount - 1;
			for (int i = 0; i <= last; i++)
			{
				SBCMS.TElCMSSignature counterSig = Sig[i];
				if (search.Remaining == 0)
				{
					result = counterSig;
					return result;
				}

				search.Remaining --;
				result = FindByIndexInTimestamps(ref search, counterSig);
				if (StreamUtils.IsNotNull(result))
					return result;

				result = FindByIndexInCountersignatures(ref search, counterSig);
				if (StreamUtils.IsNotNull(result))
					return result;
			}
			return result;
		}

		internal static SBCMS.TElCMSSignature FindByIndexInTimestamps(ref IndexSearch search, SBCMS.TElCMSSignature Sig)
		{
			SBCMS.TElCMSSignature result = null;
			int last = Sig.TimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindByIndexInTimestamp(ref search, Sig.get_Timestamps(i));
				if (StreamUtils.IsNotNull(result))
					return result;
			}

			last = Sig.ContentTimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindByIndexInTimestamp(ref search, Sig.get_ContentTimestamps(i));
				if (StreamUtils.IsNotNull(result))
					return result;
			}

			last = Sig.ValidationTimestampCount - 1;
			for (int i = 0; i <= last; i++)
			{
				result = FindByIndexInTimestamp(ref search, Sig.get_ValidationTimestamps(i));
				if (StreamUtils.IsNotNull(result))
					return result;
			}
			return result;
		}

		internal static SBCMS.TElCMSSignature FindByIndexInTimestamp(ref IndexSearch search, SBCMS.TElCMSTimestamp Tsp)
		{
			SBCMS.TElCMSSignature result = null;
			int last = Tsp.SignatureCount - 1;
			for (int i = 0; i <= last; i++)
			{
				SBCMS.TElCMSSignature sig = Tsp[i];
				if (search.Remaining == 0)
				{
					result = sig;
					return result;
				}

				search.Remaining --;
				result = FindByIndexInTimestamps(ref search, sig);
				if (StreamUtils.IsNotNull(result))
					return result;

				result = FindByIndexInCountersignatures(ref search, sig);
				if (StreamUtils.IsNotNull(result))
					return result;
			}
			return result;
		}

		internal static void RegisterEmbeddedValues(ref ExtractionContext context, CadesSignatureSettings sigHex)
		{
			sigHex.ChainCertificateIds = context.Parent.RegisterEmbeddedCertificates(context.Sig.CertificateValues);

			sigHex.CrlIds = ValueUtilities.ResizeInts(sigHex.CrlIds, context.Sig.RevocationValues.CRLCount);
			int last = context.Sig.RevocationValues.CRLCount - 1;
			for (int i = 0; i <= last; i++)
				sigHex.CrlIds[i] = context.Parent.RegisterEmbeddedCRL(context.Sig.RevocationValues[i]);

			sigHex.OcspIds = ValueUtilities.ResizeInts(sigHex.OcspIds, context.Sig.RevocationValues.OCSPResponseCount);
			last = context.Sig.RevocationValues.OCSPResponseCount - 1;
			for (int i = 0; i <= last; i++)
				sigHex.OcspIds[i] = context.Parent.RegisterEmbeddedOCSP(context.Sig.RevocationValues.get_OCSPResponses(i));
		}

		internal static void RegisterTimestampValues(ref ExtractionContext context, int SigIndex, SBCMS.TElCMSTimestamp Timestamp)
		{
			int index = context.Parent.RegisterEmbeddedTimestamp(SigIndex, Timestamp.Info, CryptoHelpers.ConvertTimestampType(Timestamp.TimestampType));
			TimestampDetails details = context.Parent.Timestamps.GetItemAt(index);
			details.ChainIndexes = TspHelpers.MergeIntArrays(details.ChainIndexes, context.Parent.RegisterEmbeddedCertificates(Timestamp.Certificates), true);
			details.CrlIndexes = context.Parent.RegisterEmbeddedCRLs(Timestamp.CRLs);
			details.OcspIndexes = context.Parent.RegisterEmbeddedOCSPs(Timestamp.OCSPResponses);

			int last = Timestamp.SignatureCount - 1;
			for (int i = 0; i <= last; i++)
				context.Parent.ExtractSignature(details.EntityLabel, Timestamp[i], 3);
		}

		internal static void RegisterTimestamps(ref ExtractionContext context, int sigIndex)
		{
			int last = context.Sig.TimestampCount - 1;
			for (int i = 0; i <= last; i++)
				RegisterTimestampValues(ref context, sigIndex, context.Sig.get_Timestamps(i));

			last = context.Sig.ContentTimestampCount - 1;
			for (int i = 0; i <= last; i++)
				RegisterTimestampValues(ref context, sigIndex, context.Sig.get_ContentTimestamps(i));

			last = context.Sig.ValidationTimestampCount - 1;
			for (int i = 0; i <= last; i++)
				RegisterTimestampValues(ref context, sigIndex, context.Sig.get_ValidationTimestamps(i));
		}

		internal static void DetermineSignatureLevel(ref ExtractionContext context, CadesSignatureSettings sigHex)
		{
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(context.Sig);
			try
			{
				int level;
				if (processor.IsBaselineLTA(false))
					level = 5;
				else if (processor.IsExtendedA(false))
					level = 28;
				else if (processor.IsA(false))
					level = 16;
				else if (processor.IsBaselineLT(false))
					level = 4;
				else if (processor.IsExtendedXLType2(false))
					level = 27;
				else if (processor.IsExtendedXLType1(false))
					level = 26;
				else if (processor.IsXLType2(false))
					level = 15;
				else if (processor.IsXLType1(false))
					level = 14;
				else if (processor.IsExtendedXType2(false))
					level = 23;
				else if (processor.IsExtendedXType1(false))
					level = 22;
				else if (processor.IsXType2(false))
					level = 12;
				else if (processor.IsXType1(false))
					level = 11;
				else if (processor.IsExtendedC(false))
					level = 20;
				else if (processor.IsC(false))
					level = 9;
				else if (processor.IsBaselineT())
					level = 3;
				else if (processor.IsExtendedT())
					level = 19;
				else if (processor.IsT())
					level = 8;
				else if (processor.IsExtendedEPES())
					level = 18;
				else if (processor.IsEPES())
					level = 7;
				else if (processor.IsBaselineB())
					level = 2;
				else if (processor.IsExtendedBES())
					level = 17;
				else if (processor.IsBES())
					level = 6;
				else
					level = 0;

				sigHex.SigningLevel = level;
				sigHex.StatusCode = CmsValueConverters.KeepFlagBits(processor.CompatibilityErrors);
			}
			finally
			{
				object disp = processor;
				ValueUtilities.DisposeAndNull(ref disp);
				processor = (SBCAdES.TElCAdESSignatureProcessor)disp;
			}
		}

		internal protected void ExtractSignature(string ParentEntity, SBCMS.TElCMSSignature Sig, int SigScope)
		{
			CadesDocument self = this;
			CadesDocument.ExtractionContext context;
			CadesSignatureSettings sigHex;
			SBX509.TElX509Certificate cert;
			int sigIndex;

			context.Parent = this;
			context.Sig = Sig;

			sigIndex = NewSignatures.Count;

			sigHex = new CadesSignatureSettings();
			try
			{
			sigHex.Uri2 = ParentEntity;
			}
			catch
			{
				object disp = sigHex;
				ValueUtilities.DisposeAndNull(ref disp);
				sigHex = (CadesSignatureSettings)disp;
				throw;
			}
			NewSignatures.AppendReference(sigHex);
			sigHex.Validator = this;

			//1. Set basic properties that are easier to handle
			sigHex.PublicKeyAlgorithmIndex = context.Sig.PublicKeyAlgorithm;
			sigHex.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(context.Sig.DigestAlgorithm);
			sigHex.PssUsed = context.Sig.UsePSS;
			sigHex.SignatureValidFlag = context.Sig.CountersignatureCount > 0;
			sigHex.ChainValidFlag = ((((context.Sig.TimestampCount > 0) || (context.Sig.ContentTimestampCount > 0)) || (context.Sig.ValidationTimestampCount > 0)));
			sigHex.CreationDate = context.Sig.SigningTime;
			sigHex.MessageDigest = ValueUtilities.CopyBytes(context.Sig.MessageDigest, 0, context.Sig.MessageDigest != null ? context.Sig.MessageDigest.Length : 0);
			sigHex.SignedDataBytes = context.Sig.Save();
			try
			{
			sigHex.ContentType = SBStrUtils.__Global.OIDToStr(context.Sig.ContentType);
			}
			catch (System.Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
				throw;
				sigHex.ContentType = "";
			}
			sigHex.SigPolicyIdentifier = "";
			sigHex.PolicyHashBytes = ValueUtilities.EmptyBytes();
			sigHex.PolicyHashAlgorithmName = "Unknown";
			sigHex.SigPolicyUriText = "";
			sigHex.PolicyNoticeNumbers = ValueUtilities.ResizeInts(sigHex.PolicyNoticeNumbers, 0);
			sigHex.PolicyUnOrganization = "";
			sigHex.PolicyExplicitText = "";
			if (context.Sig.SignaturePolicy.Included)
			{
				sigHex.SigPolicyIdentifier = SBStrUtils.__Global.OIDToStr(context.Sig.SignaturePolicy.PolicyIdentifier);
				sigHex.PolicyHashBytes = context.Sig.SignaturePolicy.PolicyHash.HashValue;
				sigHex.PolicyHashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(context.Sig.SignaturePolicy.PolicyHash.HashAlgorithm);
				int lastQualifier = context.Sig.SignaturePolicy.QualifierCount - 1;
				for (int i = 0; i <= lastQualifier; i++)
				{
					if (context.Sig.SignaturePolicy[i].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtURI)
					{
						sigHex.SigPolicyUriText = context.Sig.SignaturePolicy[i].URI;
					}
					else if (context.Sig.SignaturePolicy[i].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtUserNotice)
					{
						sigHex.PolicyNoticeNumbers = ValueUtilities.ResizeInts(sigHex.PolicyNoticeNumbers, context.Sig.SignaturePolicy[i].NoticeNumberCount);
						int lastNotice = context.Sig.SignaturePolicy[i].NoticeNumberCount - 1;
						for (int j = 0; j <= lastNotice; j ++)
							sigHex.PolicyNoticeNumbers[j] = context.Sig.SignaturePolicy[i][j];
						sigHex.PolicyUnOrganization = context.Sig.SignaturePolicy[i].Organization;
						sigHex.PolicyExplicitText = context.Sig.SignaturePolicy[i].ExplicitText;
					}
				}
			}
			sigHex.ResetChainState();

			sigHex.ValidFrom = ValueUtilities.ZeroDate();
			sigHex.ValidTo = ValueUtilities.ZeroDate();

			RawAttributeList.CopyAttributes(context.Sig.CustomSignedAttributes, sigHex.PrimaryOptionSet, true);
			RawAttributeList.CopyAttributes(context.Sig.CustomUnsignedAttributes, sigHex.SecondaryOptionSet, true);

			//2. Figure out CAdES profile used
			DetermineSignatureLevel(ref context, sigHex);

			sigHex.Scope2 = SigScope;

			sigHex.Reference = context.Sig.Signer.Issuer.SaveToDNString();
			sigHex.Data2 = context.Sig.Signer.SerialNumber;
			sigHex.Payload = context.Sig.Signer.SubjectKeyIdentifier;

			RegisterEmbeddedValues(ref context, sigHex);

			cert = self.LookupSigningCertificate(context.Sig.Signer);
			if (StreamUtils.IsNotNull(cert))
			{
				sigHex.Label2 = cert.SubjectRDN.SaveToDNString();

				if (cert != null)
					self.SetSignatureSignerCertificate(sigHex, cert);
			}

			if (sigHex.IsChainValid)
				RegisterTimestamps(ref context, sigIndex);

			int lastCounter = context.Sig.CountersignatureCount - 1;
			for (int i = 0; i <= lastCounter; i ++)
			{
				self.ExtractSignature(sigHex.FullUri, context.Sig[i], 2);
			}
		}

		internal protected void LoadSignatures()
		{
			CadesDocument self = this;

			BindActiveStores();
			EmbeddedCertificates.Clear();
			EmbeddedCrls.Clear();
			EmbeddedOcsps.Clear();
			NewSignatures.Clear();
			ActiveNewSignature = NewSignature;

			Timestamps.Clear();

			//1. Signatures provide for some of the embedded stuff. But they won't cover
			//the situation when we have some certificates/CRLs/OCSPs which are not covered
			//by signatures
			self.RegisterEmbeddedCertificates(SignedMessage.Certificates);
			self.RegisterEmbeddedCRLs(SignedMessage.CRLs);
			self.RegisterEmbeddedOCSPs(SignedMessage.OCSPResponses);

			//2. Now deal with signatures
			int last = SignedMessage.SignatureCount - 1;
			for (int i = 0; i <= last; i++)
			{
				self.ExtractSignature("", SignedMessage[i], 1);
			}

			ClientAuthRequestedFlag = false;
			NotifyNotification("SignaturesLoaded", "");
		}

		internal protected void ValidateSignature(int index)
		{
			CadesDocument self = this;

			CadesSignatureSettings sigHex = ((InternalSignatureList)NewSignatures).GetSignatureAt(index);
			ActiveNewSignature = sigHex;
			SBCMS.TElCMSSignature sig = self.GetNativeSignature(index);
			ActiveNewSignature.ResetChainState();

			bool ownsValidator;
			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				ownsValidator = false;
				FCertificateValidator.ClearTrustedCertificates();
				FCertificateValidator.ClearBlockedCertificates();
				FCertificateValidator.ClearKnownCertificates();
				FCertificateValidator.ClearKnownCRLs();
				FCertificateValidator.ClearKnownOCSPResponses();
			}
			else
			{
				FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
				ownsValidator = true;
			}

			{
				try
				{
					if (ownsValidator)
						ChainValidator.Attach(FCertificateValidator);
					self.ApplyCertValidatorSettings(FCertificateValidator);
					FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
					SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(sig);
					try
					{
						AttachProcessorEvents(processor); //must call this before Validate
						processor.Validate();
					}
					finally
					{
						object disp = processor;
						ValueUtilities.DisposeAndNull(ref disp);
						processor = (SBCAdES.TElCAdESSignatureProcessor)disp;
					}
				}
				finally
				{
					if (ownsValidator)
					{
						ChainValidator.Detach(FCertificateValidator);
						object disp = FCertificateValidator;
						ValueUtilities.DisposeAndNull(ref disp);
						FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)disp;
					}
				}
			}
		}

		internal protected void ValidateAllSignatures()
		{
			CadesDocument self = this;

			ClientAuthRequestedFlag = true;
			FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				ChainValidator.Attach( FCertificateValidator );
				try
				{
					CadesSignatureSettings sigHex;

					int last  = NewSignatures.Count - 1;
					for (int i = 0; i <= last; i ++)
					{
						sigHex = ((InternalSignatureList)NewSignatures)[i];
						if ((ValueUtilities.IsNullOrEmptyString(sigHex.Uri) || ((!DeepTimestampValidation) && (sigHex.Scope2 == 3))) || 
							((sigHex.Scope2 == 2) && (sigHex.SignatureValidity == 1)))
							self.ValidateSignature(i);
					}
				}
				catch (ArchiveException __ExceptionInstance)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__ExceptionInstance, ""))
					throw;
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Failed to load the file"); 
				}
			}
			finally
			{
				ActiveNewSignature = NewSignature;
				ChainValidator.Detach(FCertificateValidator);
				object disp = FCertificateValidator;
				ValueUtilities.DisposeAndNull(ref disp);
				FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)disp;
				BindActiveStores();
			}
		}

			
		internal protected void CreateDocument()
		{
			CadesDocument self = this;

			if (SignedMessage != null)
				ValueUtilities.ThrowWithCode(1048579, "The document is already opened");

#region Parameter checks
			
			if ((!ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream != null)))
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			
			if ((!ValueUtilities.IsNullOrEmptyString(ServerUrl) && (!System.IO.File.Exists(ServerUrl))))
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");

			bool hasInput = false;
			if (!SBStrUtils.__Global.StringIsEmpty(ServerUrl) || (CertificateStream != null) || (RawCertificate == null ? 0 : RawCertificate.Length) > 0)
				hasInput = true;

#endregion

			System.IO.Stream source = null;

			if (hasInput)
			{
				if (!ValueUtilities.IsNullOrEmptyString(DataFileName) || (DataStream != null) || (DataBytes == null ? 0 : DataBytes.Length) > 0)
					ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");

				if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
					source = StreamUtils.OpenReadStream(ServerUrl);
				else if (CertificateStream == null)
					source = StreamUtils.CreateMemoryStream(RawCertificate);
				else
					source = CertificateStream;
			}
			else
			{
				if (!ValueUtilities.IsNullOrEmptyString(DataFileName))
					source = StreamUtils.OpenReadStream(DataFileName);
				else if (DataStream == null)
					source = StreamUtils.CreateMemoryStream(DataBytes);
				else
					source = DataStream;
			}

			try
			{
				SignedMessage = new SBCMS.TElSignedCMSMessage();
				try
				{
					SignedMessage.UseUndefSize = UseUndefSize;
					self.RaiseIntercept(0, Label + ".BeforeCreateSignature.SignedCMSMessage", SignedMessage);

					SignedMessage.CreateNew(source, 0, source.Length);
					SignedMessage.Content.ContentIsHash = ContentIsHash;
					SignedMessage.Detached = Detached;

					if (StreamUtils.IsNotNull(source))
					{
						OwnedStream = source;
						OwnsStream = ((OwnedStream != CertificateStream) && (OwnedStream != DataStream));
						source = null;
					}
				}
				catch (System.Exception)
				{
					object disp = SignedMessage;
					ValueUtilities.DisposeAndNull(ref disp);
					SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
					throw;
				}
			}
			finally
			{
				if (StreamUtils.IsNotNull(source) && (source != CertificateStream) && (source != DataStream))
				{
					object disp = source;
					ValueUtilities.DisposeAndNull(ref disp);
					source = (System.IO.Stream)disp;
				}
			}
		}

		internal void PrepareOpen()
		{
			CadesDocument self = this;

			if (SignedMessage != null)
				ValueUtilities.ThrowWithCode(1048579, "The document is already opened");

			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream == null) && (RawCertificate == null ? 0 : RawCertificate.Length) == 0)
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");

			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream != null))
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");

			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) && !System.IO.File.Exists(ServerUrl))
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");

			if (!ValueUtilities.IsNullOrEmptyString(DataFileName) && (DataStream != null))
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");

			if (!ValueUtilities.IsNullOrEmptyString(DataFileName) && !System.IO.File.Exists(DataFileName))
				ValueUtilities.ThrowWithCode(28311554, "Data file does not exist");

			if (!Detached && (!ValueUtilities.IsNullOrEmptyString(DataFileName) || (DataStream != null) || (DataBytes == null ? 0 : DataBytes.Length) > 0))
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");

			if (!Detached && ExtractContent && !ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 != null))
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");

			System.IO.Stream source;
			System.IO.Stream data = null;

			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
				source = StreamUtils.OpenReadStream(ServerUrl);
			else if (CertificateStream == null)
				source = StreamUtils.CreateMemoryStream(RawCertificate);
			else
				source = CertificateStream;

			try
			{
				SignedMessage = new SBCMS.TElSignedCMSMessage();
				try
				{
					SignedMessage.ReadOnly = OpenReadOnly;

					if (!ValueUtilities.IsNullOrEmptyString(DataFileName))
						data = StreamUtils.OpenReadStream(DataFileName);
					else if (DataStream == null)
					{
						if ((DataBytes == null ? 0 : DataBytes.Length) != 0)
							data = StreamUtils.CreateMemoryStream(DataBytes);
						else
							data = null;
					}
					else
						data = DataStream;

					SignedMessage.UseUndefSize = UseUndefSize;
					self.RaiseIntercept(0, Label + ".BeforeOpenSignature.SignedCMSMessage", SignedMessage);
					SignedMessage.Open(source, data, 0, 0);
					SignedMessage.Detached = data != null;
					if (SignedMessage.Content != null)
						SignedMessage.Content.ContentIsHash = ContentIsHash;

					if (StreamUtils.IsNotNull(data))
					{
						OwnedStream = data;
						OwnsStream = OwnedStream != DataStream;
						data = null;
					}
					else if (StreamUtils.IsNotNull(source))
					{
						OwnedStream = source;
						OwnsStream = OwnedStream != CertificateStream;
						source = null;
					}
				}
				catch (System.Exception)
				{
					object disp = SignedMessage;
					ValueUtilities.DisposeAndNull(ref disp);
					SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
					throw;
				}
			}
			finally
			{
				if ((source != null) && (source != CertificateStream))
				{
					object disp = source;
					ValueUtilities.DisposeAndNull(ref disp);
					source = (System.IO.Stream)disp;
				}

				if ((data != null) && (data != DataStream))
				{
					object disp = data;
					ValueUtilities.DisposeAndNull(ref disp);
					data = (System.IO.Stream)disp;
				}
			}
		}

		internal bool TryOpenOrCreate()
		{
			CadesDocument self = this;
			System.IO.Stream source;
			System.IO.Stream data;
			bool created = false;

			if (SignedMessage != null)
				ValueUtilities.ThrowWithCode(1048579, "The document is already opened");

			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream == null) && (RawCertificate == null ? 0 : RawCertificate.Length) == 0)
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");

			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream != null))
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");

			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) && !System.IO.File.Exists(ServerUrl))
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");

			if (!ValueUtilities.IsNullOrEmptyString(DataFileName) && (DataStream != null))
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");

			if (!ValueUtilities.IsNullOrEmptyString(DataFileName) && !System.IO.File.Exists(DataFileName))
				ValueUtilities.ThrowWithCode(28311554, "Data file does not exist");

			if (!Detached && (!ValueUtilities.IsNullOrEmptyString(DataFileName) || (DataStream != null) || (DataBytes == null ? 0 : DataBytes.Length) > 0))
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");

			if (!Detached && ExtractContent && !ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 != null))
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");

			data = null;
			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
				source = StreamUtils.OpenReadStream(ServerUrl);
			else if (CertificateStream == null)
				source = StreamUtils.CreateMemoryStream(RawCertificate);
			else
				source = CertificateStream;

			try
			{
				try
				{
					SignedMessage = new SBCMS.TElSignedCMSMessage();
					try
					{
						SignedMessage.ReadOnly = OpenReadOnly;

						if (!ValueUtilities.IsNullOrEmptyString(DataFileName))
							data = StreamUtils.OpenReadStream(DataFileName);
						else if (DataStream == null)
						{
							if ((DataBytes == null ? 0 : DataBytes.Length) != 0)
								data = StreamUtils.CreateMemoryStream(DataBytes);
							else
								data = null;
						}
						else
							data = DataStream;

						SignedMessage.UseUndefSize = UseUndefSize;
						self.RaiseIntercept(0, Label + ".BeforeOpenSignature.SignedCMSMessage", SignedMessage);
						SignedMessage.Open(source, data, 0, 0);
						SignedMessage.Detached = data != null;
						if (SignedMessage.Content != null)
							SignedMessage.Content.ContentIsHash = ContentIsHash;

						if (StreamUtils.IsNotNull(data))
						{
							OwnedStream = data;
							OwnsStream = OwnedStream != DataStream;
							data = null;
						}
						else if (StreamUtils.IsNotNull(source))
						{
							OwnedStream = source;
							OwnsStream = OwnedStream != CertificateStream;
							source = null;
						}
					}
					catch (System.Exception)
					{
						object disp = SignedMessage;
						ValueUtilities.DisposeAndNull(ref disp);
						SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
						throw;
					}
				}
				catch (SBCMS.EElCMSError e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
						throw;
					if (StreamUtils.IsNotNull(data))
						throw;
				}

				if (!StreamUtils.IsNotNull(SignedMessage))
				{
					SignedMessage = new SBCMS.TElSignedCMSMessage();
					try
					{
						SignedMessage.UseUndefSize = UseUndefSize;
						self.RaiseIntercept(0, Label + ".BeforeCreateSignature.SignedCMSMessage", SignedMessage);
						SignedMessage.CreateNew(source, 0, source.Length);
						SignedMessage.Content.ContentIsHash = ContentIsHash;
						SignedMessage.Detached = Detached;
						if (StreamUtils.IsNotNull(source))
						{
							OwnedStream = source;
							OwnsStream = OwnedStream != CertificateStream;
							source = null;
						}
					}
					catch (System.Exception)
					{
						object disp = SignedMessage;
						ValueUtilities.DisposeAndNull(ref disp);
						SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
						throw;
					}
					created = true;
				}
			}
			finally
			{
				if ((source != null) && (source != CertificateStream))
				{
					object disp = source;
					ValueUtilities.DisposeAndNull(ref disp);
					source = (System.IO.Stream)disp;
				}

				if ((data != null) && (data != DataStream))
				{
					object disp = data;
					ValueUtilities.DisposeAndNull(ref disp);
					data = (System.IO.Stream)disp;
				}
			}
			return created;
		}

		internal protected void OpenDocument(bool ValidationOnly)
		{
			CadesDocument self = this;

			if (OpenCount == 0)
			{
				try
				{
					PrepareOpen();
					OpenCount ++;
					self.LoadSignatures();
					self.OnLoaded();
					if ((!ValidationOnly && Closing) && (NewSignatures.Count > 0))
						self.ValidateAllSignatures();
					self.SaveContent();
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Failed to load the file"); 
				}
			}
			else
				OpenCount ++;
		}

		internal protected void OpenOrCreate()
		{
			CadesDocument self = this;

			if (OpenCount == 0)
			{
				try
				{
					bool flag;
					if (ValueUtilities.IsNullOrEmptyString(ServerUrl) && (CertificateStream == null) && (RawCertificate == null ? 0 : RawCertificate.Length) == 0)
					{
						self.CreateDocument();
						flag = true;
					}
					else
					{
						flag = TryOpenOrCreate();
					}

					OpenCount ++;
					self.LoadSignatures();
					self.OnLoaded();
					if (Closing && (NewSignatures.Count > 0))
						self.ValidateAllSignatures();
					if (!flag)
						self.SaveContent();
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Failed to load the file"); 
				}
			}
			else
				OpenCount ++;
		}


		internal protected void CloseDocument(bool DoSave)
		{
			OpenCount --;
			if (OpenCount == 0)
			{
				try
				{
					SaveDocument(DoSave);
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Operation failed"); 
				}
			}
			
			if (OpenCount < 0)
				OpenCount = 0;
		}

		internal void SaveDocument(bool DoSave)
		{
			CadesDocument self = this;

			if (SignedMessage == null)
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");

			System.IO.Stream target;
			object disp;
			try
			{
				if (DoSave)
				{
					if (!ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 != null))
						ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");

					if (!ValueUtilities.IsNullOrEmptyString(ProxyHost))
						target = StreamUtils.CreateWriteStream(ProxyHost);
					else if (InputStream2 == null)
						target = new System.IO.MemoryStream();
					else
						target = InputStream2;

					try
					{
						self.RaiseIntercept(0, Label + ".BeforeSaveCMSMessage.SignedCMSMessage", SignedMessage);
						SignedMessage.Save(target);
					}
					finally
					{
						if (ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 == null))
							SigningData = StreamUtils.ReadAllBytes(target);

						if ((target != null) && (target != InputStream2))
						{
							disp = target;
							ValueUtilities.DisposeAndNull(ref disp);
							target = (System.IO.Stream)disp;
						}
					}
				}
			}
			finally
			{
				disp = SignedMessage;
				ValueUtilities.DisposeAndNull(ref disp);
				SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
				if (OwnsStream)
				{
					disp = OwnedStream;
					ValueUtilities.DisposeAndNull(ref disp);
					OwnedStream = (System.IO.Stream)disp;
				}
				OwnedStream = null;
				OwnsStream = false;
				self.ClearNativeStorages();
			}
		}

		internal protected void SaveContent()
		{
			if (Detached || !ExtractContent)
				return;

			if (!ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 != null))
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");

			System.IO.Stream target;
			byte[] buffer = null;
			if (!ValueUtilities.IsNullOrEmptyString(ProxyHost))
			{
				target = StreamUtils.CreateWriteStream(ProxyHost);
			}
			else
			{
				if (InputStream2 == null)
					target = new System.IO.MemoryStream();
				else
					target = InputStream2;
			}

			try
			{
				long position = 0;
				buffer = ValueUtilities.ResizeBytes(buffer, 65536);

				while (position < SignedMessage.Content.Size)
				{
					int bytesRead = SignedMessage.Content.Read(ref buffer, 0, buffer == null ? 0 : buffer.Length, position);
					target.Write(buffer, 0, bytesRead);
					position += bytesRead;
				}
			}
			finally
			{
				if (ValueUtilities.IsNullOrEmptyString(ProxyHost) && (InputStream2 == null))
				{
					SigningData = StreamUtils.ReadAllBytes(target);
				}

				if (StreamUtils.IsNotNull(target) && (target != InputStream2))
				{
					object disp = target;
					ValueUtilities.DisposeAndNull(ref disp);
					target = (System.IO.Stream)disp;
				}
			}

			NotifyNotification("ContentExtracted", "");
		}

		/// <exclude/>
		protected internal
			override ConfigEntryList CreateSignatureList()
		{
			ConfigEntryList result = new InternalSignatureList();
			return result;
		}

		internal void AttachProcessorEvents(SBCAdES.TElCAdESSignatureProcessor Processor)
		{
			CadesDocument self = this;

			self.CopyStoragesToNative();
			Processor.TrustedCertificates = FNativeTrustedCertificates;

			Processor.OnBeforeSignatureValidate -= new SBCAdES.TSBCAdESBeforeSignatureValidateEvent(tsbCAdESBeforeSignatureValidateEventCallback);
			Processor.OnAfterSignatureValidate -= new SBCAdES.TSBCAdESAfterSignatureValidateEvent(tsbCAdESAfterSignatureValidateEventCallback);
			Processor.OnBeforeChainValidate -= new SBCAdES.TSBCAdESBeforeChainValidateEvent(tsbCAdESBeforeChainValidateEventCallback);
			Processor.OnAfterChainValidate -= new SBCAdES.TSBCAdESAfterChainValidateEvent(tsbCAdESAfterChainValidateEventCallback);
			Processor.OnBeforeTimestampValidate -= new SBCAdES.TSBCAdESBeforeTimestampValidateEvent(tsbCAdESBeforeTimestampValidateEventCallback);
			Processor.OnAfterTimestampValidate -= new SBCAdES.TSBCAdESAfterTimestampValidateEvent(tsbCAdESAfterTimestampValidateEventCallback);

			Processor.OnBeforeSignatureValidate += new SBCAdES.TSBCAdESBeforeSignatureValidateEvent(tsbCAdESBeforeSignatureValidateEventCallback);
			Processor.OnAfterSignatureValidate += new SBCAdES.TSBCAdESAfterSignatureValidateEvent(tsbCAdESAfterSignatureValidateEventCallback);
			Processor.OnBeforeChainValidate += new SBCAdES.TSBCAdESBeforeChainValidateEvent(tsbCAdESBeforeChainValidateEventCallback);
			Processor.OnAfterChainValidate += new SBCAdES.TSBCAdESAfterChainValidateEvent(tsbCAdESAfterChainValidateEventCallback);
			Processor.OnBeforeTimestampValidate += new SBCAdES.TSBCAdESBeforeTimestampValidateEvent(tsbCAdESBeforeTimestampValidateEventCallback);
			Processor.OnAfterTimestampValidate += new SBCAdES.TSBCAdESAfterTimestampValidateEvent(tsbCAdESAfterTimestampValidateEventCallback);
		}

		internal void ConfigureProcessor(SBCAdES.TElCAdESSignatureProcessor Processor, SBCMS.TElCMSSignature Signature, bool ValidateChain)
		{
			CadesDocument self = this;

			Processor.ForceCompleteChainValidation = ForceCompleteChainValidation && ValidateChain;
			Processor.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
			Processor.DeepTimestampValidation = DeepTimestampValidation;
			Processor.DeepCountersignatureValidation = DeepCountersignatureValidation;
			Processor.AllowPartialValidationInfo = AllowPartialValidationInfo;
			Processor.SkipValidationTimestampedSignatures = SkipValidationTimestampedSignatures;
			Processor.ReportInvalidTimestamps = ReportInvalidTimestamps;
			Processor.AddReferenceToSigningCert = AddReferenceToSigningCert;
			Processor.AddReferencesToIrrevocableCerts = AddReferencesToIrrevocableCerts;
			Processor.AddReferencesToAllUsedCertsAndRevInfo = AddReferencesToAllUsedCertsAndRevInfo;
			Processor.UseArchivalTimestampV3 = UseArchivalTimestampV3;
			Processor.PerformRevocationCheck = RevocationOption != 0;
			Processor.OfflineMode = AllowIncompleteChainFlag;
			Processor.GracePeriod = GracePeriod;
			if (ValidationTimeValue != SBDateUtils.__Global.EmptyDateTime())
				Processor.ValidationMoment = ValidationTimeValue;

			self.CopyStoragesToNative();

			SBLists.ArrayList ocsps = new SBLists.ArrayList();
			try
			{
				Signature.GetSignedCMSMessage().ExtractAllValidationElements(FNativeKnownCertificates, FNativeKnownCRLs, ocsps);
				int last = ocsps.Count - 1;
				for (int i = 0; i <= last; i++)
					FNativeKnownOCSPs.Add(ocsps[i] as SBOCSPClient.TElOCSPResponse);
			}
			finally
			{
				object disp = ocsps;
				ValueUtilities.DisposeAndNull(ref disp);
				ocsps = (SBLists.ArrayList)disp;
			}

			Processor.TrustedCertificates = FNativeTrustedCertificates;

			Processor.OnCertValidatorPrepared -= new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
			Processor.OnCertValidatorFinished -= new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
			Processor.OnTimestampValidationResult -= new SBCAdES.TSBCAdESTimestampValidationResultEvent(tsbCAdESTimestampValidationResultEventCallback);
			Processor.OnSignatureValidationResult -= new SBCAdES.TSBCAdESSignatureValidationResultEvent(tsbCAdESSignatureValidationResultEventCallback);

			Processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
			Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
			Processor.OnTimestampValidationResult += new SBCAdES.TSBCAdESTimestampValidationResultEvent(tsbCAdESTimestampValidationResultEventCallback);
			Processor.OnSignatureValidationResult += new SBCAdES.TSBCAdESSignatureValidationResultEvent(tsbCAdESSignatureValidationResultEventCallback);

			ActiveNewSignature.ResetChainState();
		}

		// Event handlers
		internal protected void tsbCAdESCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			CadesDocument self = this;

			if (StreamUtils.IsNotNull(FCertificateValidator))
			{
				CertValidator = FCertificateValidator;
			}
			else
			{
				self.ApplyCertValidatorSettings(CertValidator);
				CertValidator.LookupCRLByNameIfDPNotPresent = true;
				ChainValidator.Attach(CertValidator);
			}
		}

		internal protected void tsbCAdESCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			if (StreamUtils.IsNotNull(FCertificateValidator))
				return;

			ActiveNewSignature.UpdateChainValidationResult(CertValidator, Validity, Reason);
			ChainValidator.Detach(CertValidator);
		}

		internal protected void tsbCAdESBeforeSignEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain)
		{
			//Cast as the right type and call the handler
			SBCAdES.TElCAdESSignatureProcessor Proc;
			if (Sender is SBCAdES.TElCAdESSignatureProcessor)
				Proc = Sender as SBCAdES.TElCAdESSignatureProcessor;
			else
				Proc = null;
			ProcessorBeforeSign(Proc, Signature, Cert, Chain);
		}

		internal protected void tsbCAdESBeforeAddValidationTimestampEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TSBCMSTimestampType TimestampType, SBTSPClient.TElCustomTSPClient TSPClient)
		{
			//Cast as the right type and call the handler
			SBCAdES.TElCAdESSignatureProcessor Proc;
			if (Sender is SBCAdES.TElCAdESSignatureProcessor)
				Proc = Sender as SBCAdES.TElCAdESSignatureProcessor;
			else
				Proc = null;
			ProcessorBeforeAddValidationTimestamp(Proc, Signature, TimestampType, TSPClient);
		}

		internal protected void tsbCAdESBeforeTimestampValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, ref bool ValidateSignature, ref bool ValidateChain)
		{
			CadesDocument self = this;

			self.DoTimestampValidationStart(Timestamp.Info, CryptoHelpers.ConvertTimestampType(Timestamp.TimestampType), ref ValidateSignature, ref ValidateChain);
		}

		internal protected void tsbCAdESAfterTimestampValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, bool Valid)
		{
			CadesDocument self = this;
			TimestampDetails details;
			int validity;
			if (Valid)
				validity = 0;
			else if (StreamUtils.IsNotNull(Timestamp.Info))
				validity = 2;
			else
				validity = 4;

			BindActiveStores();
			int index = Timestamps.FindIndex(Timestamp.Info);
			if (index >= 0)
			{
				details = self.GetActiveTimestamps()[index];
				details.SignatureValidity = validity;
			}
		}

		internal protected void tsbCAdESTimestampValidationResultEventCallback(object Sender, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason)
		{
			CadesDocument self = this;
			TimestampDetails details;
			int validity;
			if (SignatureValid)
				validity = 0;
			else if (StreamUtils.IsNotNull(Timestamp.Info))
				validity = 2;
			else
				validity = 4;

			int index = Timestamps.FindIndex(Timestamp.Info);
			if (index >= 0)
			{
				details = self.GetActiveTimestamps()[index];
				self.DoTimestampValidationResult(Timestamp.Info, FCertificateValidator, details.SignatureValidity, ChainValidity, ChainReason);
			}
			else
				self.DoTimestampValidationResult(Timestamp.Info, FCertificateValidator, validity, ChainValidity, ChainReason);
		}

		internal protected void tsbCAdESSignatureValidationResultEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason)
		{
		}


		internal protected void tsbCAdESBeforeSignatureValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain)
		{
			CadesDocument self = this;
			CadesSignatureSettings sigHex;
			int index;

			index = self.GetNativeSignatureIndex(Signature);
			sigHex = ((InternalSignatureList)NewSignatures).GetSignatureAt(index);
			ActiveNewSignature = sigHex;
			sigHex.ResetChainState();
			BindActiveStores();

			ApplyInfoTypes(sigHex.FullUri, InfoTypeSignature);

			SBX509.TElX509Certificate cert = self.LookupSigningCertificate(Signature.Signer);
			if (StreamUtils.IsNotNull(cert))
				self.SetSignatureSignerCertificate(sigHex, cert);

			ConfigureProcessor(Sender as SBCAdES.TElCAdESSignatureProcessor, Signature, ValidateChain);

			bool[] validateSignatureFlag = ValueUtilities.PackBool(ValidateSignature);
			bool[] validateChainFlag = ValueUtilities.PackBool(ValidateChain);
			NotifySignatureFound(index, sigHex.FullUri, sigHex.Reference2, sigHex.Data, sigHex.Payload2, cert != null, validateSignatureFlag, validateChainFlag);
			ValidateSignature = ValueUtilities.UnpackBool(validateSignatureFlag);
			ValidateChain = ValueUtilities.UnpackBool(validateChainFlag);
		}

		internal protected void tsbCAdESAfterSignatureValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBPKICommon.TSBCMSSignatureValidity ValidationResult)
		{
			CadesDocument self = this;
			CadesSignatureSettings sigHex;
			bool[] cancelFlag;
			int index;
			SBX509.TElX509Certificate cert;

			index = self.GetNativeSignatureIndex(Signature);
			sigHex = ((InternalSignatureList)NewSignatures).GetSignatureAt(index);
			ActiveNewSignature = sigHex;

			BindActiveStores();

			ApplyInfoTypes(sigHex.FullUri, InfoTypeSignature);

			sigHex.SignatureValidityState = CmsValueConverters.ConvertSignatureValidity(ValidationResult);

			cert = self.LookupSigningCertificate(Signature.Signer);
			if (StreamUtils.IsNotNull(cert))
				self.SetSignatureSignerCertificate(sigHex, cert);

			//at signature level, we translate result directly given the fact that chain's are a separate matter
			if (sigHex.SignatureValidityState != 0)
				ClientAuthRequestedFlag = false;

			cancelFlag = ValueUtilities.PackBool(false);
			NotifySignatureValidated(index, sigHex.FullUri, sigHex.Reference2, sigHex.Data, sigHex.Payload2, sigHex.SignatureValidityState, cancelFlag);
			if (ValueUtilities.UnpackBool(cancelFlag))
				TspHelpers.ThrowCancelled();
		}

		internal protected void tsbCAdESBeforeChainValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBX509.TElX509Certificate Cert)
		{
			if (ValidationTimeValue != ValueUtilities.ZeroDate())
			{
				SBCAdES.TElCAdESSignatureProcessor p = Sender as SBCAdES.TElCAdESSignatureProcessor;
				p.ValidationMoment = ValidationTimeValue;
			}
		}

		internal protected void tsbCAdESAfterChainValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity ChainValidity, int ChainReason)
		{
			CadesDocument self = this;
			CadesSignatureSettings sigHex;
			bool[] cancelFlag;
			int index;

			index = self.GetNativeSignatureIndex(Signature);
			sigHex = ((InternalSignatureList)(NewSignatures)).GetSignatureAt(index);
			ActiveNewSignature = sigHex;

			BindActiveStores();

			ApplyInfoTypes(sigHex.FullUri, InfoTypeSignature);

			//revalidate chain (whether we revalidate signature or not)
			sigHex.UpdateChainValidationResult(FCertificateValidator, ChainValidity, ChainReason);
			cancelFlag = ValueUtilities.PackBool(false);
			NotifyChainValidated(index, sigHex.FullUri, sigHex.Label, sigHex.ChainValidity, sigHex.ValidityReason, cancelFlag);

			if (ValueUtilities.UnpackBool(cancelFlag))
				TspHelpers.ThrowCancelled();
		}
#endregion

#region Constructor
	
		/// <summary>Creates the component.</summary>
		public CadesDocument(object owner, object parent) : base(owner, parent)
		{
			CadesDocument self = this;
			DefaultSignedAttributes = new RawAttributeList();
			DefaultUnsignedAttributes = new RawAttributeList();
			CurrentSignedAttributes = DefaultSignedAttributes;
			CurrentUnsignedAttributes = DefaultUnsignedAttributes;
			SignedMessage = null;
			OwnedStream = null;
			OwnsStream = false;
			FCertificateValidator = null;

			self.ResetState();
		}
#endregion

#region Destructor
	
		/// <summary>Releases the resources held by the component.</summary>
		public override void DisposeManaged()
		{
			object disp = SignedMessage;
			ValueUtilities.DisposeAndNull(ref disp);
			SignedMessage = (SBCMS.TElSignedCMSMessage)disp;

			if (OwnsStream)
			{
				disp = OwnedStream;
				ValueUtilities.DisposeAndNull(ref disp);
				OwnedStream = (System.IO.Stream)disp;
			}
			OwnedStream = null;
			OwnsStream = false;
			CurrentSignedAttributes = null;
			CurrentUnsignedAttributes = null;
			disp = DefaultSignedAttributes;
			ValueUtilities.DisposeAndNull(ref disp);
			DefaultSignedAttributes = (RawAttributeList)disp;
			disp = DefaultUnsignedAttributes;
			ValueUtilities.DisposeAndNull(ref disp);
			DefaultUnsignedAttributes = (RawAttributeList)disp;
			disp = FCertificateValidator;
			ValueUtilities.DisposeAndNull(ref disp);
			FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)disp;
			base.DisposeManaged();
		}
#endregion

#region Methods
		
		/// <summary>
		/// Opens the signed message and loads its signatures. 
		/// </summary>
		[MethodInfoAttribute("Open")]
			public 
				void Open()
			{
				CadesDocument self = this;

				try
				{
					self.OpenDocument(false);
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Operation failed"); 
				}
			}

		/// <summary>
		/// Closes the signed message, saving it if requested. 
		/// </summary>
		[MethodInfoAttribute("Close")]
			public 
				void Close(bool DoSave)
			{
				CadesDocument self = this;

				try
				{
					self.CloseDocument(DoSave);
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Operation failed"); 
				}
			}
		/// <summary>
		/// Validates the signature with the given reference again. 
		/// </summary>
		[MethodInfoAttribute("Revalidate")]
			public 
				void Revalidate(string Reference)
			{
				CadesDocument self = this;

				if (SignedMessage == null)
					ValueUtilities.ThrowWithCode(1048579, "The document is not opened");

				try
				{
					SigningData = ValueUtilities.EmptyBytes();
					BindActiveStores();

					try
					{
						int lIndex;

						lIndex = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(Reference));
						if (lIndex < 0)
							TspHelpers.RaiseInvalidEntityLabel();

						if ((lIndex < 0) || (lIndex >= NewSignatures.Count))
							ValueUtilities.ThrowError("Failed to load signature data");

						self.ValidateSignature(lIndex);
					}
					finally
					{
						ActiveNewSignature = NewSignature;
					}
				}
				catch (SecureBlackboxErrorBase)
				{
			
					throw;
				}
				catch (System.Exception e)
				{
					StreamUtils.ThrowWithMessage( e,  "Operation failed"); 
				}
			}
#endregion

#region DataFile
		/// <summary>
		/// Holds the name of the file used as a source of signed data.
		/// </summary>
		public string DataFile
		{
			get
			{ 
				CadesDocument self = this; 
				return self.GetDataFileName(); 
			}
			set
			{ 
				CadesDocument self = this; 
				self.SetDataFileName( value ); 
			}
		}
#endregion

#region InputStream3
		/// <summary>
		/// Holds the stream used as a source of signed data. 
		/// </summary>
		public System.IO.Stream InputStream3
		{
			get 
			{ 
				CadesDocument self = this; 
				return self.GetDataStream(); 
			}
			set 
			{ 
				CadesDocument self = this; 
				self.SetDataStream( value ); 
			}
		}
#endregion

#region InputBytes
	/// <summary>
	/// Holds the signed data as a byte array. 
	/// </summary>
		public byte[] InputBytes
		{
			get
			{ 
				CadesDocument self = this; 
				return self.GetDataBytes(); 
			}
			set
			{ 
				CadesDocument self = this; 
				self.SetDataBytes( value ); 
			}
		}
#endregion
#region SignedAttributes
		/// <summary>
		/// Holds the signed attributes of the currently selected signature.
		/// </summary>
		public RawAttributeList SignedAttributes
		{
			get 
			{ 
				CadesDocument self = this; 
				return self.GetSignedAttributes(); 
			}
		}
#endregion

#region UnsignedAttributes
		/// <summary>
		/// Holds the unsigned attributes of the currently selected signature.
		/// </summary>
		public RawAttributeList UnsignedAttributes
		{
			get 
			{ 
				CadesDocument self = this; 
				return self.GetUnsignedAttributes(); 
			}
		}
#endregion

#region Configuration string routines
		/// <exclude/>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return CadesDocument.DocumentFactory.Instance;
		}

		/// <exclude/>
		protected internal
			override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "DeepTimestampValidation"))
				result = GetConverter().FormatBool(DeepTimestampValidation);
			else if (ValueUtilities.EqualsIgnoreCase(name, "DeepCountersignatureValidation"))
				result = GetConverter().FormatBool(DeepCountersignatureValidation);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AllowPartialValidationInfo"))
				result = GetConverter().FormatBool(AllowPartialValidationInfo);
			else if (ValueUtilities.EqualsIgnoreCase(name, "SkipValidationTimestampedSignatures"))
				result = GetConverter().FormatBool(SkipValidationTimestampedSignatures);
			else if (ValueUtilities.EqualsIgnoreCase(name, "ReportInvalidTimestamps"))
				result = GetConverter().FormatBool(ReportInvalidTimestamps);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferenceToSigningCert"))
				result = GetConverter().FormatBool(AddReferenceToSigningCert);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferencesToIrrevocableCerts"))
				result = GetConverter().FormatBool(AddReferencesToIrrevocableCerts);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferencesToAllUsedCertsAndRevInfo"))
				result = GetConverter().FormatBool(AddReferencesToAllUsedCertsAndRevInfo);
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseArchivalTimestampV3"))
				result = GetConverter().FormatBool(UseArchivalTimestampV3);
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
				result = GetConverter().FormatBool(UseUndefSize);
			else if (ValueUtilities.EqualsIgnoreCase(name, "SuppressValuesInC"))
				result = GetConverter().FormatBool(SuppressValuesInC);
			else if (ValueUtilities.EqualsIgnoreCase(name, "OpenReadOnly"))
				result = GetConverter().FormatBool(OpenReadOnly);
			else
				result = base.GetConfig(name);
			return result;
		}

		/// <exclude/>
		protected internal
			override void SetConfig(string name, string Value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "DeepTimestampValidation"))
				DeepTimestampValidation = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "DeepCountersignatureValidation"))
				DeepCountersignatureValidation = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AllowPartialValidationInfo"))
				AllowPartialValidationInfo = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "SkipValidationTimestampedSignatures"))
				SkipValidationTimestampedSignatures = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "ReportInvalidTimestamps"))
				ReportInvalidTimestamps = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferenceToSigningCert"))
				AddReferenceToSigningCert = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferencesToIrrevocableCerts"))
				AddReferencesToIrrevocableCerts = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "AddReferencesToAllUsedCertsAndRevInfo"))
				AddReferencesToAllUsedCertsAndRevInfo = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseArchivalTimestampV3"))
				UseArchivalTimestampV3 = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "UseUndefSize"))
				UseUndefSize = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "SuppressValuesInC"))
				SuppressValuesInC = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "OpenReadOnly"))
				OpenReadOnly = GetConverter().ParseBoolValue(Value);
			else
				base.SetConfig(name, Value);
		}

		/// <exclude/>
		protected internal
			override void ClearState()
		{
			CadesDocument self = this;
			base.ClearState();
			self.ResetState();
		}

		/// <exclude/>
		protected internal
			override void BindActiveStores()
		{
			base.BindActiveStores();
			CurrentSignedAttributes = DefaultSignedAttributes;
			CurrentUnsignedAttributes = DefaultUnsignedAttributes;
		}

		/// <exclude/>
		protected internal
			override void ApplyInfoTypes(string entityLabel, int Types)
		{
			base.ApplyInfoTypes(entityLabel, Types);
			if ((Types & InfoTypeSignature) > 0)
			{
				if (ValueUtilities.IsNullOrEmptyString(entityLabel))
				{
					CurrentSignedAttributes = DefaultSignedAttributes;
					CurrentUnsignedAttributes = DefaultUnsignedAttributes;
				}
				else
				{
					string sequenceName = TspHelpers.ToSequenceName(entityLabel);
					int index = NewSignatures.IndexOfName(sequenceName);
					if (index >= 0)
					{
						CadesSignatureSettings pSig = ((InternalSignatureList)NewSignatures).GetSignatureAt(index);
						CurrentSignedAttributes = pSig.PrimaryOptionSet;
						CurrentUnsignedAttributes = pSig.SecondaryOptionSet;
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(sequenceName, ((CadesSignatureSettings)(object)NewSignature).BaseUri))
						{
							CurrentSignedAttributes = DefaultSignedAttributes;
							CurrentUnsignedAttributes = DefaultUnsignedAttributes;
						}
						else
							TspHelpers.RaiseInvalidEntityLabel();
					}
				}
			}
		}
#endregion	
	}
#endif //BUILD_LITEECOMPONENTS	

#pragma warning restore 1591
}
