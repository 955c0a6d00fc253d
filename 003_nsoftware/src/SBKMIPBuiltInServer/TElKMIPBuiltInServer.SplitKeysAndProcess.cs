/*
 * Implements part of a built-in KMIP server on top of TElKMIPBaseServer. The constructor creates a
 * disk file system adapter, a universal certificate storage wired to a built-in crypto provider,
 * and three saving lists, and Destroy frees them. InitServer runs the base initialization,
 * requires a non-empty store file name, records it and empties the three saving lists. Host code
 * attaches handlers through many events, each of which only combines or removes delegates on a
 * private field. Split-key create and join requests are logged in detail when a dumper is active
 * and then answered with an OperationFailed status, while Process hands every request to the base
 * server.
 */
using System;

using SBBaseClasses;
using SBStrUtils;
using SBUtils;
using SBCryptoProvBuiltIn;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBKMIPMessage;
using SBKMIPConstants;

using SBDumper;
using SBX509Ex;
using SBUniversalCertStorage;
using System.Collections.Generic;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// There is no setter: the only writes shown are in the constructor and in InitServer, so a
		/// caller changes the store name by initializing the server again with a non-empty name.
		/// </summary>
		public string StoreFileName
		{
			get
			{
				return FStoreFileName;
			}
		}

		/// <summary>
		/// The getter returns the field directly and does not fall back to FDefaultFSAdapter, so it
		/// reads null after construction until a value is assigned. Assignment goes through
		/// SetFileSystemAdapter, and Destroy later frees whatever the field holds.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);
			}
		}

		/// <summary>
		/// Starts as null after construction. Assignment goes through SetCACertificate, and Destroy
		/// frees whatever object the field holds at that time.
		/// </summary>
		public TElX509CertificateEx CACertificate
		{
			get
			{
				return FCACertificate;
			}
			set
			{
				SetCACertificate(value);
			}
		}

		/// <summary>
		/// Custom accessors keep the handlers in FObribeMexationValidate. Delegate.Combine on a
		/// null field just yields the new handler, and removing the last handler makes
		/// Delegate.Remove return null, so a null field means nothing is attached. The as cast
		/// turns the general Delegate result back into the event type.
		/// </summary>
		public event TSBKMIPAuthenticationValidateEvent ObribeMexationValidate
		{
			add
			{
				FObribeMexationValidate = Delegate.Combine(FObribeMexationValidate, value) as TSBKMIPAuthenticationValidateEvent;
			}
			remove
			{
				FObribeMexationValidate = Delegate.Remove(FObribeMexationValidate, value) as TSBKMIPAuthenticationValidateEvent;
			}
		}

		/// <summary>
		/// Uses the same Combine/Remove pattern as the event above, with its own private field, so
		/// handlers for different events never mix.
		/// </summary>
		public event TSBKMIPOperationAttemptEvent OnOperationAttempt
		{
			add
			{
				FOnOperationAttempt = Delegate.Combine(FOnOperationAttempt, value) as TSBKMIPOperationAttemptEvent;
			}
			remove
			{
				FOnOperationAttempt = Delegate.Remove(FOnOperationAttempt, value) as TSBKMIPOperationAttemptEvent;
			}
		}

		/// <summary>
		/// The saving events come in encrypt, sign and hash groups, named like the three saving
		/// lists the constructor creates; every accessor follows the same pattern of combining into
		/// or removing from one private delegate field.
		/// </summary>
		public event TSBKMIPBuiltInNewSavingEncryptEvent OnNewSavingEncrypt
		{
			add
			{
				FOnNewSavingEncrypt = Delegate.Combine(FOnNewSavingEncrypt, value) as TSBKMIPBuiltInNewSavingEncryptEvent;
			}
			remove
			{
				FOnNewSavingEncrypt = Delegate.Remove(FOnNewSavingEncrypt, value) as TSBKMIPBuiltInNewSavingEncryptEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingEncryptCryptoEvent OnGetSavingEncryptCrypto
		{
			add
			{
				FOnGetSavingEncryptCrypto = Delegate.Combine(FOnGetSavingEncryptCrypto, value) as TSBKMIPBuiltInGetSavingEncryptCryptoEvent;
			}
			remove
			{
				FOnGetSavingEncryptCrypto = Delegate.Remove(FOnGetSavingEncryptCrypto, value) as TSBKMIPBuiltInGetSavingEncryptCryptoEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingEncryptIVEvent OnGetSavingEncryptIV
		{
			add
			{
				FOnGetSavingEncryptIV = Delegate.Combine(FOnGetSavingEncryptIV, value) as TSBKMIPBuiltInGetSavingEncryptIVEvent;
			}
			remove
			{
				FOnGetSavingEncryptIV = Delegate.Remove(FOnGetSavingEncryptIV, value) as TSBKMIPBuiltInGetSavingEncryptIVEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingEncryptDataEvent OnGetSavingEncryptData
		{
			add
			{
				FOnGetSavingEncryptData = Delegate.Combine(FOnGetSavingEncryptData, value) as TSBKMIPBuiltInGetSavingEncryptDataEvent;
			}
			remove
			{
				FOnGetSavingEncryptData = Delegate.Remove(FOnGetSavingEncryptData, value) as TSBKMIPBuiltInGetSavingEncryptDataEvent;
			}
		}

		public event TSBKMIPBuiltInModifySavingEncryptEvent OnModifySavingEncrypt
		{
			add
			{
				FOnModifySavingEncrypt = Delegate.Combine(FOnModifySavingEncrypt, value) as TSBKMIPBuiltInModifySavingEncryptEvent;
			}
			remove
			{
				FOnModifySavingEncrypt = Delegate.Remove(FOnModifySavingEncrypt, value) as TSBKMIPBuiltInModifySavingEncryptEvent;
			}
		}

		public event TSBKMIPBuiltInRemoveSavingEncryptEvent OnRemoveSavingEncrypt
		{
			add
			{
				FOnRemoveSavingEncrypt = Delegate.Combine(FOnRemoveSavingEncrypt, value) as TSBKMIPBuiltInRemoveSavingEncryptEvent;
			}
			remove
			{
				FOnRemoveSavingEncrypt = Delegate.Remove(FOnRemoveSavingEncrypt, value) as TSBKMIPBuiltInRemoveSavingEncryptEvent;
			}
		}

		public event TSBKMIPBuiltInNewSavingSignEvent OnNewSavingSign
		{
			add
			{
				FOnNewSavingSign = Delegate.Combine(FOnNewSavingSign, value) as TSBKMIPBuiltInNewSavingSignEvent;
			}
			remove
			{
				FOnNewSavingSign = Delegate.Remove(FOnNewSavingSign, value) as TSBKMIPBuiltInNewSavingSignEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingSignCryptoEvent OnGetSavingSignCrypto
		{
			add
			{
				FOnGetSavingSignCrypto = Delegate.Combine(FOnGetSavingSignCrypto, value) as TSBKMIPBuiltInGetSavingSignCryptoEvent;
			}
			remove
			{
				FOnGetSavingSignCrypto = Delegate.Remove(FOnGetSavingSignCrypto, value) as TSBKMIPBuiltInGetSavingSignCryptoEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingSignHashFuncEvent OnGetSavingSignHashFunc
		{
			add
			{
				FOnGetSavingSignHashFunc = Delegate.Combine(FOnGetSavingSignHashFunc, value) as TSBKMIPBuiltInGetSavingSignHashFuncEvent;
			}
			remove
			{
				FOnGetSavingSignHashFunc = Delegate.Remove(FOnGetSavingSignHashFunc, value) as TSBKMIPBuiltInGetSavingSignHashFuncEvent;
			}
		}

		public event TSBKMIPBuiltInRemoveSavingSignEvent OnRemoveSavingSign
		{
			add
			{
				FOnRemoveSavingSign = Delegate.Combine(FOnRemoveSavingSign, value) as TSBKMIPBuiltInRemoveSavingSignEvent;
			}
			remove
			{
				FOnRemoveSavingSign = Delegate.Remove(FOnRemoveSavingSign, value) as TSBKMIPBuiltInRemoveSavingSignEvent;
			}
		}

		public event TSBKMIPBuiltInNewSavingHashEvent OnNewSavingHash
		{
			add
			{
				FOnNewSavingHash = Delegate.Combine(FOnNewSavingHash, value) as TSBKMIPBuiltInNewSavingHashEvent;
			}
			remove
			{
				FOnNewSavingHash = Delegate.Remove(FOnNewSavingHash, value) as TSBKMIPBuiltInNewSavingHashEvent;
			}
		}

		public event TSBKMIPBuiltInGetSavingHashHashFuncEvent OnGetSavingHashHashFunc
		{
			add
			{
				FOnGetSavingHashHashFunc = Delegate.Combine(FOnGetSavingHashHashFunc, value) as TSBKMIPBuiltInGetSavingHashHashFuncEvent;
			}
			remove
			{
				FOnGetSavingHashHashFunc = Delegate.Remove(FOnGetSavingHashHashFunc, value) as TSBKMIPBuiltInGetSavingHashHashFuncEvent;
			}
		}

		public event TSBKMIPBuiltInRemoveSavingHashEvent OnRemoveSavingHash
		{
			add
			{
				FOnRemoveSavingHash = Delegate.Combine(FOnRemoveSavingHash, value) as TSBKMIPBuiltInRemoveSavingHashEvent;
			}
			remove
			{
				FOnRemoveSavingHash = Delegate.Remove(FOnRemoveSavingHash, value) as TSBKMIPBuiltInRemoveSavingHashEvent;
			}
		}

		/// <summary>
		/// Certificate, key, key pair, derive, rekey and re-certify events come as Before/After
		/// pairs; each half has its own field, so attaching only a Before handler leaves the
		/// matching After field null.
		/// </summary>
		public event TSBKMIPBuiltInBeforeGenerateCertificateEvent OnBeforeGenerateCertificate
		{
			add
			{
				FOnBeforeGenerateCertificate = Delegate.Combine(FOnBeforeGenerateCertificate, value) as TSBKMIPBuiltInBeforeGenerateCertificateEvent;
			}
			remove
			{
				FOnBeforeGenerateCertificate = Delegate.Remove(FOnBeforeGenerateCertificate, value) as TSBKMIPBuiltInBeforeGenerateCertificateEvent;
			}
		}

		public event TSBKMIPBuiltInAfterGenerateCertificateEvent OnAfterGenerateCertificate
		{
			add
			{
				FOnAfterGenerateCertificate = Delegate.Combine(FOnAfterGenerateCertificate, value) as TSBKMIPBuiltInAfterGenerateCertificateEvent;
			}
			remove
			{
				FOnAfterGenerateCertificate = Delegate.Remove(FOnAfterGenerateCertificate, value) as TSBKMIPBuiltInAfterGenerateCertificateEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeGenerateKeyEvent OnBeforeGenerateKey
		{
			add
			{
				FOnBeforeGenerateKey = Delegate.Combine(FOnBeforeGenerateKey, value) as TSBKMIPBuiltInBeforeGenerateKeyEvent;
			}
			remove
			{
				FOnBeforeGenerateKey = Delegate.Remove(FOnBeforeGenerateKey, value) as TSBKMIPBuiltInBeforeGenerateKeyEvent;
			}
		}

		public event TSBKMIPBuiltInAfterGenerateKeyEvent OnAfterGenerateKey
		{
			add
			{
				FOnAfterGenerateKey = Delegate.Combine(FOnAfterGenerateKey, value) as TSBKMIPBuiltInAfterGenerateKeyEvent;
			}
			remove
			{
				FOnAfterGenerateKey = Delegate.Remove(FOnAfterGenerateKey, value) as TSBKMIPBuiltInAfterGenerateKeyEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeGenerateKeyPairEvent OnBeforeGenerateKeyPair
		{
			add
			{
				FOnBeforeGenerateKeyPair = Delegate.Combine(FOnBeforeGenerateKeyPair, value) as TSBKMIPBuiltInBeforeGenerateKeyPairEvent;
			}
			remove
			{
				FOnBeforeGenerateKeyPair = Delegate.Remove(FOnBeforeGenerateKeyPair, value) as TSBKMIPBuiltInBeforeGenerateKeyPairEvent;
			}
		}

		public event TSBKMIPBuiltInAfterGenerateKeyPairEvent OnAfterGenerateKeyPair
		{
			add
			{
				FOnAfterGenerateKeyPair = Delegate.Combine(FOnAfterGenerateKeyPair, value) as TSBKMIPBuiltInAfterGenerateKeyPairEvent;
			}
			remove
			{
				FOnAfterGenerateKeyPair = Delegate.Remove(FOnAfterGenerateKeyPair, value) as TSBKMIPBuiltInAfterGenerateKeyPairEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeAddCertificateEvent OnBeforeAddCertificate
		{
			add
			{
				FOnBeforeAddCertificate = Delegate.Combine(FOnBeforeAddCertificate, value) as TSBKMIPBuiltInBeforeAddCertificateEvent;
			}
			remove
			{
				FOnBeforeAddCertificate = Delegate.Remove(FOnBeforeAddCertificate, value) as TSBKMIPBuiltInBeforeAddCertificateEvent;
			}
		}

		public event TSBKMIPBuiltInAfterAddCertificateEvent OnAfterAddCertificate
		{
			add
			{
				FOnAfterAddCertificate = Delegate.Combine(FOnAfterAddCertificate, value) as TSBKMIPBuiltInAfterAddCertificateEvent;
			}
			remove
			{
				FOnAfterAddCertificate = Delegate.Remove(FOnAfterAddCertificate, value) as TSBKMIPBuiltInAfterAddCertificateEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeAddKeyEvent OnBeforeAddKey
		{
			add
			{
				FOnBeforeAddKey = Delegate.Combine(FOnBeforeAddKey, value) as TSBKMIPBuiltInBeforeAddKeyEvent;
			}
			remove
			{
				FOnBeforeAddKey = Delegate.Remove(FOnBeforeAddKey, value) as TSBKMIPBuiltInBeforeAddKeyEvent;
			}
		}

		public event TSBKMIPBuiltInAfterAddKeyEvent OnAfterAddKey
		{
			add
			{
				FOnAfterAddKey = Delegate.Combine(FOnAfterAddKey, value) as TSBKMIPBuiltInAfterAddKeyEvent;
			}
			remove
			{
				FOnAfterAddKey = Delegate.Remove(FOnAfterAddKey, value) as TSBKMIPBuiltInAfterAddKeyEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeDeriveKeyEvent OnBeforeDeriveKey
		{
			add
			{
				FOnBeforeDeriveKey = Delegate.Combine(FOnBeforeDeriveKey, value) as TSBKMIPBuiltInBeforeDeriveKeyEvent;
			}
			remove
			{
				FOnBeforeDeriveKey = Delegate.Remove(FOnBeforeDeriveKey, value) as TSBKMIPBuiltInBeforeDeriveKeyEvent;
			}
		}

		public event TSBKMIPBuiltInAfterDeriveKeyEvent OnAfterDeriveKey
		{
			add
			{
				FOnAfterDeriveKey = Delegate.Combine(FOnAfterDeriveKey, value) as TSBKMIPBuiltInAfterDeriveKeyEvent;
			}
			remove
			{
				FOnAfterDeriveKey = Delegate.Remove(FOnAfterDeriveKey, value) as TSBKMIPBuiltInAfterDeriveKeyEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeRekeyEvent OnBeforeRekey
		{
			add
			{
				FOnBeforeRekey = Delegate.Combine(FOnBeforeRekey, value) as TSBKMIPBuiltInBeforeRekeyEvent;
			}
			remove
			{
				FOnBeforeRekey = Delegate.Remove(FOnBeforeRekey, value) as TSBKMIPBuiltInBeforeRekeyEvent;
			}
		}

		public event TSBKMIPBuiltInAfterRekeyEvent OnAfterRekey
		{
			add
			{
				FOnAfterRekey = Delegate.Combine(FOnAfterRekey, value) as TSBKMIPBuiltInAfterRekeyEvent;
			}
			remove
			{
				FOnAfterRekey = Delegate.Remove(FOnAfterRekey, value) as TSBKMIPBuiltInAfterRekeyEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeRekeyKeyPairEvent OnBeforeRekeyKeyPair
		{
			add
			{
				FOnBeforeRekeyKeyPair = Delegate.Combine(FOnBeforeRekeyKeyPair, value) as TSBKMIPBuiltInBeforeRekeyKeyPairEvent;
			}
			remove
			{
				FOnBeforeRekeyKeyPair = Delegate.Remove(FOnBeforeRekeyKeyPair, value) as TSBKMIPBuiltInBeforeRekeyKeyPairEvent;
			}
		}

		public event TSBKMIPBuiltInAfterRekeyKeyPairEvent OnAfterRekeyKeyPair
		{
			add
			{
				FOnAfterRekeyKeyPair = Delegate.Combine(FOnAfterRekeyKeyPair, value) as TSBKMIPBuiltInAfterRekeyKeyPairEvent;
			}
			remove
			{
				FOnAfterRekeyKeyPair = Delegate.Remove(FOnAfterRekeyKeyPair, value) as TSBKMIPBuiltInAfterRekeyKeyPairEvent;
			}
		}

		public event TSBKMIPBuiltInBeforeReCertifyEvent OnBeforeReCertify
		{
			add
			{
				FOnBeforeReCertify = Delegate.Combine(FOnBeforeReCertify, value) as TSBKMIPBuiltInBeforeReCertifyEvent;
			}
			remove
			{
				FOnBeforeReCertify = Delegate.Remove(FOnBeforeReCertify, value) as TSBKMIPBuiltInBeforeReCertifyEvent;
			}
		}

		public event TSBKMIPBuiltInAfterReCertifyEvent OnAfterReCertify
		{
			add
			{
				FOnAfterReCertify = Delegate.Combine(FOnAfterReCertify, value) as TSBKMIPBuiltInAfterReCertifyEvent;
			}
			remove
			{
				FOnAfterReCertify = Delegate.Remove(FOnAfterReCertify, value) as TSBKMIPBuiltInAfterReCertifyEvent;
			}
		}

		/// <summary>
		/// Accepts the request only to log it and then always reports failure, so no split key is
		/// generated and no object is registered by this override.
		/// </summary>
		protected internal override void DoCreateSplitKey(TElKMIPCreateSplitKeyRequest RequestOperation, ref int OperationStatus)
		{
			// Every write below is at ddlDebug and is skipped entirely when no dumper exists or
			// its level is ddlNone, so building the log strings costs nothing in that case.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Execution of the request to generate a new split key and register all the splits as individual new Managed Cryptographic Objects");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Object Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectType));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Parts: " + SBStrUtils.__Global.IntToStr(RequestOperation.SplitKeyParts));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Threshold: " + SBStrUtils.__Global.IntToStr(RequestOperation.SplitKeyThreshold));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Split Key Method: " + SBStrUtils.__Global.IntToStr(RequestOperation.SplitKeyMethod));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Prime Field Size:");
				// PrimeFieldSize may be null; the length argument then becomes 0, so WriteBinary
				// is asked to write zero bytes from offset 0 instead of reading Length from a null
				// array.
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", RequestOperation.PrimeFieldSize, 0, RequestOperation.PrimeFieldSize != null ? RequestOperation.PrimeFieldSize.Length : 0);
				// Each template attribute is dumped through the shared attribute dumper; an empty
				// template gets one explicit line so the log still shows the field was present but
				// empty.
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Template Attributes:");
					for (int I = 0, loopTo = RequestOperation.TemplateAttribute.Count - 1; I <= loopTo; I++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", RequestOperation.TemplateAttribute[I]);
					}
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCreateSplitKey", "Template Attributes: empty");
				}
			}

			// FailureResponse returns the status that is written back through the ref parameter,
			// so the caller sees OperationFailed with the text "Operation not supported" whether
			// or not logging ran.
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPOperationStatus.OperationFailed, "Operation not supported", null, null);
		}

		/// <summary>
		/// Like DoCreateSplitKey, this override only logs the request when a dumper is active and
		/// then reports OperationFailed, so no split parts are joined into a key here.
		/// </summary>
		protected internal override void DoJoinSplitKey(TElKMIPJoinSplitKeyRequest RequestOperation, ref int OperationStatus)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Execution of the request to generate a new split key and register all the splits as individual new Managed Cryptographic Objects");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Object Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectType));
				// S is built only inside the logging branch, so the identifier list is never
				// assembled when the dumper is off.
				string S;
				if (RequestOperation.UniqueIdentifiersCount > 0)
				{
					S = "UniqueIdentifiers: ";
					// The loop stops one short of the last identifier so that only the separators
					// between items are added. With three identifiers a, b, c, loopTo is 1, the
					// loop yields "UniqueIdentifiers: a, b, " and the line after it appends c;
					// with one identifier loopTo is -1 and the loop body never runs.
					for (int I = 0, loopTo = RequestOperation.UniqueIdentifiersCount - 2; I <= loopTo; I++)
					{
						S = S + RequestOperation[I] + ", ";
					}

					// Indexing the last identifier is only reached when the count is above zero,
					// so index -1 is never used; the empty case is handled by the else branch.
					S += RequestOperation[RequestOperation.UniqueIdentifiersCount - 1];
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", S);
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "UniqueIdentifiers: empty");
				}

				// Secret Data Type is logged as its integer value through IntToStr, the same way
				// Object Type is logged above.
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Secret Data Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.SecretDataType));
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Template Attributes:");
					for (int I = 0, loopTo1 = RequestOperation.TemplateAttribute.Count - 1; I <= loopTo1; I++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", RequestOperation.TemplateAttribute[I]);
					}
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoJoinSplitKey", "Template Attributes: empty");
				}
			}

			// As in DoCreateSplitKey, the failure status is assigned outside the logging branch,
			// so the result does not depend on the dumper setting.
			OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPOperationStatus.OperationFailed, "Operation not supported", null, null);
		}

		/// <summary>
		/// Creates every owned helper object up front so that the other members can use them
		/// without null checks. FFileSystemAdapter and FCACertificate stay null until assigned
		/// through their properties.
		/// </summary>
		public TElKMIPBuiltInServer(TSBComponentBase AOwner) : base()
		{
			// This default store name is kept until InitServer stores a new one.
			FStoreFileName = "kmip.tmp";
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FFileSystemAdapter = null;
			FStorage = new TElUniversalCertStorage();
			FCryptoProv = new TElBuiltInCryptoProvider();
			// The storage is given the same built-in provider instance that the server keeps in
			// FCryptoProv, so both share one provider object.
			FStorage.CryptoProvider = FCryptoProv;
			// The three saving lists start empty here and are cleared again by each successful
			// InitServer call.
			FSavingEncryptList = new TElKMIPSavingEncryptList();
			FSavingSignList = new TElKMIPSavingSignList();
			FSavingHashList = new TElKMIPSavingHashList();
			FCACertificate = null;
		}

		public TElKMIPBuiltInServer() : this(null)
		{

		}

		/// <summary>
		/// Frees each owned object and only then calls base.Destroy, so the base cleanup runs after
		/// this class has released its own fields.
		/// </summary>
		public override void Destroy()
		{
			{
				object obj;
				// Each field is copied into an object local because a ref argument must match the
				// parameter type exactly; the value is then cast back, so the field holds whatever
				// FreeAndNil leaves in the local.
				obj = FDefaultFSAdapter;
				SBUtils.__Global.FreeAndNil(ref obj);
				FDefaultFSAdapter = (TElCustomFileSystemAdapter)obj;
				// Whatever FFileSystemAdapter holds is freed here as well, including an adapter
				// assigned through the FileSystemAdapter property.
				obj = FFileSystemAdapter;
				SBUtils.__Global.FreeAndNil(ref obj);
				FFileSystemAdapter = (TElCustomFileSystemAdapter)obj;
				// The storage is freed before FCryptoProv, so the provider it was given in the
				// constructor is still alive while the storage is released.
				obj = FStorage;
				SBUtils.__Global.FreeAndNil(ref obj);
				FStorage = (TElUniversalCertStorage)obj;
				obj = FCryptoProv;
				SBUtils.__Global.FreeAndNil(ref obj);
				FCryptoProv = (TElBuiltInCryptoProvider)obj;
				obj = FSavingEncryptList;
				SBUtils.__Global.FreeAndNil(ref obj);
				FSavingEncryptList = (TElKMIPSavingEncryptList)obj;
				obj = FSavingSignList;
				SBUtils.__Global.FreeAndNil(ref obj);
				FSavingSignList = (TElKMIPSavingSignList)obj;
				obj = FSavingHashList;
				SBUtils.__Global.FreeAndNil(ref obj);
				FSavingHashList = (TElKMIPSavingHashList)obj;
				// The CA certificate is freed like the objects the server created itself, so an
				// instance assigned through CACertificate should not be freed again by the caller
				// after Destroy.
				obj = FCACertificate;
				SBUtils.__Global.FreeAndNil(ref obj);
				FCACertificate = (TElX509CertificateEx)obj;
				base.Destroy();
			}
		}

		/// <summary>
		/// Must succeed before the server is used with a store name of the caller's choice. Nonce
		/// is optional and is passed to the base initialization unchanged, null included.
		/// </summary>
		public void InitServer(string StoreFileName, int MajorProtocolVersion, int MinorProtocolVersion, TElKMIPNonce Nonce = null)
		{
			// The base initialization runs before the name is checked. For example, InitServer("",
			// 1, 4) initializes the base server, logs the empty name and then throws EElKMIPError,
			// leaving FStoreFileName and the saving lists as they were.
			base.InitServer(MajorProtocolVersion, MinorProtocolVersion, Nonce);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "InitServer", "StoreFileName: " + StoreFileName);
			}

			// The check reads the StoreFileName parameter before it is stored in the field.
			if (SBStrUtils.__Global.StringIsEmpty(StoreFileName))
			{
				throw new EElKMIPError("StoreFileName must not be empty");
			}

			// The name is stored only after validation, so a failed call never overwrites a
			// previously accepted store file name.
			FStoreFileName = StoreFileName;
			// Emptying all three saving lists drops every entry recorded before this
			// initialization, so a reinitialized server starts with no saved encrypt, sign or hash
			// entries.
			FSavingEncryptList.Clear();
			FSavingSignList.Clear();
			FSavingHashList.Clear();
		}

		/// <summary>
		/// Adds no processing of its own: the response built by the base server is returned
		/// unchanged, and the base calls the Do overrides above for split-key requests.
		/// </summary>
		public override TElKMIPResponseMessage Process(TElKMIPRequestMessage Request)
		{
			TElKMIPResponseMessage Result = base.Process(Request);
			return Result;
		}
	}
}
