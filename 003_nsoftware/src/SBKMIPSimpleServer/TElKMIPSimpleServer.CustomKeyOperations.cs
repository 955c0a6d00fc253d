/*
 * Handles KMIP server requests for key pair creation, object registration, rekeying, key
 * derivation, certification, recertification, locating and checking by turning each request into
 * calls to the component's before, main and after hooks. Each handler reads template attributes
 * from the request and lets a before hook veto the operation. It presets OperationStatus to 5 and
 * lets the main and after hooks overwrite it together with the identifiers they return. Only a
 * final status of 0 produces a success reply through the sender, which is cast to TElKMIPServer;
 * other values go through BaseFailureResponse, while vetoes and malformed input go through
 * FailureResponse with a message. Temporary certificates, keys and string lists are freed in
 * finally blocks, so hooks can use them only during their call.
 */
namespace SBKMIPSimpleServer
{
	public partial class TElKMIPSimpleServer : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Resolves length, algorithm, curve and object group for a Create Key Pair request, then
		/// runs the key pair hooks. Length and algorithm come from the public template when
		/// present, and are checked against the private template; otherwise they come from the
		/// common template, defaulting to 0. The before hook may change algorithm, length and
		/// curve, or reject. The main hook gets two freshly generated identifiers and may replace
		/// them.
		/// </summary>
		protected internal void DoCustomCreateKeyPair(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref int OperationStatus)
		{
			int PublicKeyAlgorithm;
			int Length;
			int Curve;
			int Algorithm;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			System.String PublicKeyID;
			System.String PrivateKeyID;
			bool Reject;
			System.String ObjectGroup;
			// Example: public length 2048 with private length 4096 stops here with a mismatch
			// reply; public 2048 with no private length keeps 2048; no public length with common
			// 256 gives 256.
			Attr = Request.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Length", 0);
			if (Attr != null)
			{
				Length = (Attr as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
				Attr = Request.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Length", 0);
				if ((Attr != null) && (Length != (Attr as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value))
				{
					OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Cryptographic length in public and private attributes not same", Request.UniqueID, null);
					return;
				}
			}
			else
			{
				// Reached only when the public template has no length, so a length set only in the
				// private template is ignored and Length falls back to the common template or 0.
				Attr = Request.CommonTemplateAttribute.GetItemByName("Cryptographic Length", 0);
				if (Attr != null)
				{
					Length = (Attr as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
				}
				else
				{
					Length = 0;
				}
			}
			// Same resolution as for the length: a mismatch between public and private values
			// stops the request before any hook runs, and a value only in the private template is
			// ignored.
			Attr = Request.PublicKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
			if (Attr != null)
			{
				Algorithm = (Attr as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
				Attr = Request.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
				if ((Attr != null) && (Algorithm != (Attr as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value))
				{
					OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Cryptographic algorithm in public and private attributes not same", Request.UniqueID, null);
					return;
				}
			}
			else
			{
				Attr = Request.CommonTemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
				if (Attr != null)
				{
					Algorithm = (Attr as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
				}
				else
				{
					Algorithm = 0;
				}
			}
			// The KMIP algorithm code is converted to the library's public key algorithm before
			// the hooks see it; the raw Algorithm value is still used below for the elliptic curve
			// test.
			PublicKeyAlgorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(Algorithm);
			// -1 is kept for non-elliptic algorithms, or when neither the private nor the common
			// template carries domain parameters.
			Curve = -1;
			if (((Algorithm == SBKMIPCommon.__Global.KMIP_CRYPTOALG_EC) || (Algorithm == SBKMIPCommon.__Global.KMIP_CRYPTOALG_ECDSA) || (Algorithm == SBKMIPCommon.__Global.KMIP_CRYPTOALG_ECDH)))
			{
				// Domain parameters are read from the private template first and then from the
				// common template; the public template is not consulted.
				Attr = Request.PrivateKeyTemplateAttribute.GetItemByName("Cryptographic Domain Parameters", 0);
				if (Attr != null)
				{
					Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP((Attr as SBKMIPAttributes.TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve);
				}
				else
				{
					Attr = Request.CommonTemplateAttribute.GetItemByName("Cryptographic Domain Parameters", 0);
					if (Attr != null)
					{
						Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP((Attr as SBKMIPAttributes.TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve);
					}
				}
			}
			// Only the common template is searched for the group; an absent group becomes an empty
			// string.
			Attr = Request.CommonTemplateAttribute.GetItemByName("Object Group", 0);
			if (Attr != null)
			{
				ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
			}
			else
			{
				ObjectGroup = "";
			}
			Reject = false;
			// Parameters are passed by reference so the before hook can adjust them; a hook that
			// sets Reject skips generation and the client gets a rejection reply.
			DoBeforeGenerateKeyPair(Sender, ConnectionId, ref PublicKeyAlgorithm, ref Length, ref Curve, ref Reject);
			if (!Reject)
			{
				// Preset so that the client receives a failure reply unless DoGenerateKeyPair or
				// DoAfterGenerateKeyPair set the status to 0.
				OperationStatus = 5; 
				PublicKeyID = GenerateUniqueIdentifier("");
				// Generated after the public identifier, which is handed to it; the hooks may
				// replace both through their ref parameters.
				PrivateKeyID = GenerateUniqueIdentifier(PublicKeyID);
				DoGenerateKeyPair(Sender, ConnectionId, PublicKeyAlgorithm, Length, Curve, ObjectGroup, ref PublicKeyID, ref PrivateKeyID, ref OperationStatus);
				DoAfterGenerateKeyPair(Sender, ConnectionId, ref PublicKeyID, ref PrivateKeyID, ref OperationStatus);
				// The success reply carries whichever identifiers the hooks left; OperationStatus
				// is not reassigned on this path, so the caller sees the hook's value.
				if (OperationStatus == 0)
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).CreateKeyPair(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, PublicKeyID, PrivateKeyID, null, null, Request.UniqueID, null, null);
				}
				else
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			else
			{
				// On rejection OperationStatus takes the value returned by FailureResponse rather
				// than a hook status.
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
			}
		}

		/// <summary>
		/// Registers a certificate, symmetric key, private key or public key supplied by the
		/// client. The declared ObjectType selects the branch, and the registered object must be of
		/// the matching KMIP class. The object is converted into a library certificate or key
		/// material, passed to the before, add and after hooks, and freed afterwards. The
		/// identifier is generated up front, and the hooks may replace it along with the object
		/// group.
		/// </summary>
		protected internal void DoCustomRegisterObject(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRegisterRequest Request, ref int OperationStatus)
		{
			bool Reject;
			System.String ObjectGroup;
			System.String UniqueIdentifier;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			SBX509.TElX509Certificate CryptoCertificate = null;
			SBCustomCrypto.TElKeyMaterial CryptoKey = null;
			// The group comes from the request template; the before hooks can still change it
			// through their ref parameter.
			Attr = Request.TemplateAttribute.GetItemByName("Object Group", 0);
			if (Attr != null)
			{
				ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
			}
			else
			{
				ObjectGroup = "";
			}
			UniqueIdentifier = GenerateUniqueIdentifier("");
			Reject = false;
			// Preset before the switch so that every branch reaching the final check without a
			// hook setting 0 yields a failure reply.
			OperationStatus = 5;
			switch (Request.ObjectType)
			{
				case SBKMIPCommon.__Global.KMIP_OBJTYPE_CERTIFICATE:
					// For example, a certificate type paired with a symmetric key object fails
					// here, before any conversion or hook.
					if (!((object)Request.RegisteredObject is SBKMIPCommon.TElKMIPCertificateObject)) {
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
						return;
					}
					// A conversion exception becomes a failure reply carrying the exception
					// message; CryptoCertificate is still null and the freeing block has not been
					// entered.
					try
					{
						CryptoCertificate = SBKMIPUtils.TElKMIPUtils.GetCertificate(Request.RegisteredObject as SBKMIPCommon.TElKMIPCertificateObject);
					}
					catch (System.Exception E)
					{
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
						return;
					}
					// From here the converted certificate is freed in finally on every path,
					// including rejection, so hooks may use it only during their call.
					try
					{
						DoBeforeAddCertificate(Sender, ConnectionId, CryptoCertificate, ref ObjectGroup, ref Reject);
						if (Reject)
						{
							OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
							return;
						}

						// The add hook also receives the raw template attributes, since only the
						// object group is extracted here.
						DoAddCertificate(Sender, ConnectionId, CryptoCertificate, Request.TemplateAttribute, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
						DoAfterAddCertificate(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
					} finally
					{
						// The variable is passed through an object local because the freeing call
						// takes a ref object; the result is cast back afterwards.
						object Obj = CryptoCertificate;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CryptoCertificate = (SBX509.TElX509Certificate)Obj;
					}
					break; 
				// The symmetric, private and public key branches share one pattern and differ only
				// in the expected KMIP object class and the converter used; all three call the key
				// hooks rather than the certificate hooks.
				case SBKMIPCommon.__Global.KMIP_OBJTYPE_SYM_KEY:
					if (!((object)Request.RegisteredObject is SBKMIPCommon.TElKMIPSymmetricKeyObject)) {
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
						return;
					}
					try
					{
						CryptoKey = SBKMIPUtils.TElKMIPUtils.GetSymmetricKey(Request.RegisteredObject as SBKMIPCommon.TElKMIPSymmetricKeyObject);
					}
					catch (System.Exception E)
					{
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
						return;
					}
					try
					{
						// Reject was initialised to false before the switch, so only this hook can
						// set it.
						DoBeforeAddKey(Sender, ConnectionId, CryptoKey, ref ObjectGroup, ref Reject);
						if (Reject)
						{
							OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
							return;
						}

						DoAddKey(Sender, ConnectionId, CryptoKey, Request.TemplateAttribute, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
						DoAfterAddKey(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
					} finally
					{
						object Obj = CryptoKey;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CryptoKey = (SBCustomCrypto.TElKeyMaterial)Obj;
					}
					break; 
				case SBKMIPCommon.__Global.KMIP_OBJTYPE_PRIVATE_KEY:
					if (!((object)Request.RegisteredObject is SBKMIPCommon.TElKMIPPrivateKeyObject)) {
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
						return;
					}
					try
					{
						CryptoKey = SBKMIPUtils.TElKMIPUtils.GetPrivateKey(Request.RegisteredObject as SBKMIPCommon.TElKMIPPrivateKeyObject);
					}
					catch (System.Exception E)
					{
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
						return;
					}
					try
					{
						DoBeforeAddKey(Sender, ConnectionId, CryptoKey, ref ObjectGroup, ref Reject);
						if (Reject)
						{
							OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
							return;
						}

						DoAddKey(Sender, ConnectionId, CryptoKey, Request.TemplateAttribute, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
						DoAfterAddKey(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
					} finally
					{
						object Obj = CryptoKey;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CryptoKey = (SBCustomCrypto.TElKeyMaterial)Obj;
					}
					break; 
				case SBKMIPCommon.__Global.KMIP_OBJTYPE_PUBLIC_KEY:
					if (!((object)Request.RegisteredObject is SBKMIPCommon.TElKMIPPublicKeyObject)) {
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Object type does not match type of cryptographic object provided", Request.UniqueID, null);
						return;
					}
					try
					{
						CryptoKey = SBKMIPUtils.TElKMIPUtils.GetPublicKey(Request.RegisteredObject as SBKMIPCommon.TElKMIPPublicKeyObject);
					}
					catch (System.Exception E)
					{
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, E.Message, Request.UniqueID, null);
						return;
					}
					try
					{
						DoBeforeAddKey(Sender, ConnectionId, CryptoKey, ref ObjectGroup, ref Reject);
						if (Reject)
						{
							OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
							return;
						}

						DoAddKey(Sender, ConnectionId, CryptoKey, Request.TemplateAttribute, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
						DoAfterAddKey(Sender, ConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
					} finally
					{
						object Obj = CryptoKey;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CryptoKey = (SBCustomCrypto.TElKeyMaterial)Obj;
					}
					break; 
				// Any other object type is refused before any hook runs or any material is
				// created.
				default:
					OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Illegal object type", Request.UniqueID, null);
					return;
			}
			// Reached only through a break, that is, after the add and after hooks have run.
			if (OperationStatus == 0)
			{
		     	(Sender as SBKMIPServer.TElKMIPServer).RegisterObject(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, UniqueIdentifier, null, Request.UniqueID, null, null);
			}
			else
			{
		     	(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Rekeys an existing object named in the request. The before hook sees only the old
		/// identifier and may reject. Otherwise a new identifier is generated and passed, with the
		/// old identifier, offset and object group, to FOnRekey, followed by the after hook.
		/// </summary>
		protected internal void DoCustomRekey(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRekeyRequest Request, ref int OperationStatus)
		{
			bool Reject;
			System.String ObjectGroup;
			System.String UniqueIdentifier;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			Reject = false;
			DoBeforeRekey(Sender, ConnectionId, Request.UniqueIdentifier, ref Reject);
			if (!Reject)
			{
				OperationStatus = 5;
				UniqueIdentifier = GenerateUniqueIdentifier("");
				Attr = Request.TemplateAttribute.GetItemByName("Object Group", 0);
				if (Attr != null)
				{
					ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
				}
				else
				{
					ObjectGroup = "";
				}
				// With no FOnRekey handler the status stays 5 unless the after hook sets it, so
				// the request fails by default.
				if (FOnRekey != null)
				{
					FOnRekey(Sender, ConnectionId, Request.UniqueIdentifier, Request.Offset, ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
				}
				DoAfterRekey(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
				if (OperationStatus == 0)
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).Rekey(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, UniqueIdentifier, null, Request.UniqueID, null, null);
				}
				else
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			else
			{
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
			}
		}

		/// <summary>
		/// Rekeys a key pair named by its private key identifier. It follows the same flow as
		/// DoCustomRekey, but with two new identifiers, the private one generated after the public
		/// one and given it, and FOnRekeyKeyPair as the main handler.
		/// </summary>
		protected internal void DoCustomRekeyKeyPair(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref int OperationStatus)
		{
			bool Reject;
			System.String ObjectGroup;
			System.String PublicKeyID;
			System.String PrivateKeyID;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			Reject = false;
			DoBeforeRekeyKeyPair(Sender, ConnectionId, Request.PrivateKeyUniqueIdentifier, ref Reject);
			if (!Reject)
			{
				OperationStatus = 5;
				PublicKeyID = GenerateUniqueIdentifier("");
				PrivateKeyID = GenerateUniqueIdentifier(PublicKeyID);
				// Unlike single-key rekeying, the group is read from the common template only.
				Attr = Request.CommonTemplateAttribute.GetItemByName("Object Group", 0);
				if (Attr != null)
				{
					ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
				}
				else
				{
					ObjectGroup = "";
				}
				// Without this handler the preset status of 5 stands unless DoAfterRekeyKeyPair
				// changes it.
				if (FOnRekeyKeyPair != null)
				{
					FOnRekeyKeyPair(Sender, ConnectionId, Request.PrivateKeyUniqueIdentifier, Request.OffSet, ObjectGroup, ref PublicKeyID, ref PrivateKeyID, ref OperationStatus);
				}
				DoAfterRekeyKeyPair(Sender, ConnectionId, ref PublicKeyID, ref PrivateKeyID, ref OperationStatus);
				if (OperationStatus == 0)
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).RekeyKeyPair(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, PublicKeyID, PrivateKeyID, null, null, Request.UniqueID, null, null);
				}
				else
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			else
			{
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
			}
		}

		/// <summary>
		/// Derives a new object from one or more existing ones. The source identifiers are copied
		/// into a string list that the before hook and FOnDeriveKey receive together with the
		/// object type and derivation method. The list is freed in finally, after the reply has
		/// been sent.
		/// </summary>
		protected internal void DoCustomDeriveKey(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref int OperationStatus)
		{
			bool Reject;
			SBStringList.TElStringList List = new SBStringList.TElStringList();
			try
			{
				int i;
				i = 0;
				// Copies indices 0 to UniqueIdentifiersCount - 1; with a count of 0 the loop does
				// not run and the hooks get an empty list.
				while (i <= Request.UniqueIdentifiersCount - 1)
				{
					List.Add(Request[i]);
					i = i + 1;
				}
				Reject = false;
				// The KMIP object type is converted by GetObjectType for the hooks, here and again
				// in the FOnDeriveKey call.
				DoBeforeDeriveKey(Sender, ConnectionId, SBKMIPUtils.TElKMIPUtils.GetObjectType(Request.ObjectType), List, Request.DerivationMethod, ref Reject);
				if (!Reject)
				{
					System.String UniqueIdentifier;
					OperationStatus = 5;
					UniqueIdentifier = GenerateUniqueIdentifier("");
					if (FOnDeriveKey != null)
					{
						// The initialization vector and derivation data are forwarded unchanged;
						// the handler may replace the new identifier and must set the status to 0
						// for success.
						FOnDeriveKey(Sender, ConnectionId, SBKMIPUtils.TElKMIPUtils.GetObjectType(Request.ObjectType), List, Request.DerivationMethod, Request.DerivationParameters.InitializationVector, Request.DerivationParameters.DerivationData, ref UniqueIdentifier, ref OperationStatus);
					}
					DoAfterDeriveKey(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
					if (OperationStatus == 0)
					{
		     			(Sender as SBKMIPServer.TElKMIPServer).DeriveKey(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, UniqueIdentifier, null, Request.UniqueID, null, null);
					}
					else
					{
		     			(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
					}
				}
				else
				{
					OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
				}
			} finally
			{
				object Obj = List;
				SBUtils.__Global.FreeAndNil(ref Obj);
				List = (SBStringList.TElStringList)Obj;
			}
		}

		/// <summary>
		/// Issues a certificate for an existing object. A certificate is pre-filled from the
		/// template with serial number, issuer, subject, key usage and a one-year validity from
		/// now. If a certificate request is present, its subject and extensions are copied over
		/// those values. The before hook may adjust the certificate or reject,
		/// DoGenerateCertificate produces it, and the after hook runs only after the certificate
		/// has been freed.
		/// </summary>
		protected internal void DoCustomCertify(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCertifyRequest Request, ref int OperationStatus)
		{
			bool Reject;
			System.String ObjectGroup;
			System.String UniqueIdentifier;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			SBX509.TElX509Certificate Cert = new SBX509.TElX509Certificate(null);
			SBPKCS10.TElCertificateRequest CertReq = null;
			try
			{
				OperationStatus = 5;
				UniqueIdentifier = GenerateUniqueIdentifier("");
				// Each template attribute is optional; an absent one leaves the corresponding
				// certificate field untouched.
				Attr = Request.TemplateAttribute.GetItemByName("X.509 Certificate Identifier", 0);
				if (Attr != null)
				{
					Cert.SerialNumber = (Attr as SBKMIPAttributes.TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber;
				}
				Attr = Request.TemplateAttribute.GetItemByName("X.509 Certificate Issuer", 0);
				if (Attr != null)
				{
					// Parse errors in the issuer name are swallowed, so the request continues
					// without any reply about them; the subject below is handled the same way.
					try
					{
						// A null distinguished name is passed with length 0.
						Cert.IssuerRDN.LoadFromBuffer((Attr as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName, 0, ((Attr as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName != null) ? (Attr as SBKMIPAttributes.TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName.Length : 0, false);
					} catch (System.Exception)
					{
					}
				}
				Attr = Request.TemplateAttribute.GetItemByName("X.509 Certificate Subject", 0);
				if (Attr != null)
				{
					try
					{
						Cert.SubjectRDN.LoadFromBuffer((Attr as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName, 0, ((Attr as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName != null) ? (Attr as SBKMIPAttributes.TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName.Length : 0, false);
					} catch (System.Exception)
					{
					}
				}
				Attr = Request.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
				if (Attr != null)
				{
					SBKMIPCommon.__Global.SetCertificateKeyUsage((Attr as SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute).Value, Cert);
				}
				// Example: a request handled at noon on some day gets a validity ending at noon
				// one year later; the before hook may still change both values.
				Cert.ValidFrom = SBDateUtils.__Global.DateTimeNow();
				Cert.ValidTo = SBDateUtils.__Global.DateTimeAddYears(Cert.ValidFrom, 1);
				Attr = Request.TemplateAttribute.GetItemByName("Object Group", 0);
				if (Attr != null)
				{
					ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
				}
				else
				{
					ObjectGroup = "";
				}
				// A null or empty request takes the other branch, which passes null to both
				// certificate hooks.
				if (((Request.CertificateRequest != null) && (Request.CertificateRequest.Length > 0)))
				{
					CertReq = new SBPKCS10.TElCertificateRequest(null);
					try
					{
						// Type 2 is parsed with LoadFromBuffer and type 3 with LoadFromBufferPEM.
						// These returns, like the rejection returns, leave the method before
						// DoAfterGenerateCertificate, though both finally blocks still free
						// CertReq and Cert.
						switch (Request.CertificateRequestType)
						{
							case 2:
								CertReq.LoadFromBuffer(Request.CertificateRequest);
								break;
							case 3:
								CertReq.LoadFromBufferPEM(Request.CertificateRequest);
								break;
							case 1:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
								return;
							case 4:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
								return;
							default:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Invalid certificate request type", Request.UniqueID, null);
								return;
						}
						// Values from the request replace any subject set from the template
						// attribute above.
						Cert.SubjectRDN.Assign(CertReq.Subject);
						Cert.Extensions.Assign(CertReq.Extensions);
						Reject = false;
						DoBeforeGenerateCertificate(Sender, ConnectionId, Request.UniqueIdentifier, Cert, CertReq, ref Reject);
						if (Reject)
						{
							OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
							return;
						}
						DoGenerateCertificate(Sender, ConnectionId, Request.UniqueIdentifier, Cert, CertReq, ref UniqueIdentifier, ref OperationStatus);
					} finally
					{
						object Obj = CertReq;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CertReq = (SBPKCS10.TElCertificateRequest)Obj;
					}
				}
				else
				{
					Reject = false;
					DoBeforeGenerateCertificate(Sender, ConnectionId, Request.UniqueIdentifier, Cert, null, ref Reject);
					if (Reject)
					{
						OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
						return;
					}
					DoGenerateCertificate(Sender, ConnectionId, Request.UniqueIdentifier, Cert, null, ref UniqueIdentifier, ref OperationStatus);
				}
			} finally
			{
				object Obj = Cert;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Cert = (SBX509.TElX509Certificate)Obj;
			}
			// Runs after Cert is freed, so the after hook receives only the identifier and status;
			// it is skipped on every early return above.
			DoAfterGenerateCertificate(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
			if (OperationStatus == 0)
			{
		     	(Sender as SBKMIPServer.TElKMIPServer).Certify(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, UniqueIdentifier, null, Request.UniqueID, null, null);
			}
			else
			{
		     	(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

		/// <summary>
		/// Recertifies an existing object. After the before hook allows it, an optional certificate
		/// request is parsed as in DoCustomCertify. That request, or null when absent, is handed to
		/// FOnReCertify with the old identifier, offset and object group. The request object is
		/// freed before the after hook runs.
		/// </summary>
		protected internal void DoCustomReCertify(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPReCertifyRequest Request, ref int OperationStatus)
		{
			bool Reject;
			System.String ObjectGroup;
			System.String UniqueIdentifier;
			SBKMIPAttributes.TElKMIPAttribute Attr;
			Reject = false;
			DoBeforeReCertify(Sender, ConnectionId, Request.UniqueIdentifier, ref Reject);
			if (!Reject)
			{
				OperationStatus = 5; 
				UniqueIdentifier = GenerateUniqueIdentifier("");
				Attr = Request.TemplateAttribute.GetItemByName("Object Group", 0);
				if (Attr != null)
				{
					ObjectGroup = (Attr as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
				}
				else
				{
					ObjectGroup = "";
				}
				if (((Request.CertificateRequest != null) && (Request.CertificateRequest.Length > 0)))
				{
					SBPKCS10.TElCertificateRequest CertReq = new SBPKCS10.TElCertificateRequest(null);
					try
					{
						// Same request type handling as in certification; the failure returns skip
						// FOnReCertify and the after hook.
						switch (Request.CertificateRequestType)
						{
							case 2:
								CertReq.LoadFromBuffer(Request.CertificateRequest);
								break;
							case 3:
								CertReq.LoadFromBufferPEM(Request.CertificateRequest);
								break;
							case 1:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
								return;
							case 4:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
								return;
							default:
								OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 7, "Invalid certificate request type", Request.UniqueID, null);
								return;
						}
						// Without a handler the preset status 5 remains, and the reply is a
						// failure unless the after hook sets 0.
						if (FOnReCertify != null)
						{
							FOnReCertify(Sender, ConnectionId, Request.UniqueIdentifier, Request.Offset, CertReq, ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
						}
					} finally
					{
						object Obj = CertReq;
						SBUtils.__Global.FreeAndNil(ref Obj);
						CertReq = (SBPKCS10.TElCertificateRequest)Obj;
					}
				}
				else
				{
					if (FOnReCertify != null)
					{
						FOnReCertify(Sender, ConnectionId, Request.UniqueIdentifier, Request.Offset, null, ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
					}
				}
				DoAfterReCertify(Sender, ConnectionId, ref UniqueIdentifier, ref OperationStatus);
				if (OperationStatus == 0)
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).ReCertify(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, UniqueIdentifier, null, Request.UniqueID, null, null);
				}
				else
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
				}
			}
			else
			{
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
			}
		}

		/// <summary>
		/// Lists stored objects for a Locate request. The object type and storage status are
		/// reduced to single values for the list hooks, and the before hook may reject. DoList
		/// receives the request's offset and maximum item count and fills a string list of
		/// identifiers and a located count.
		/// </summary>
		protected internal void DoCustomLocate(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPLocateRequest Request, ref int OperationStatus)
		{
			SBKMIPAttributes.TElKMIPAttribute A;
			short ObjectType;
			short StorageStatus;
			bool ObjectGroupMember;
			System.String ObjectGroup;
			bool Reject; 
			int Located;
			A = Request.Attributes.GetItemByName("Object Type", 0);
			if (A != null)
			{
				// Only the four handled object types are kept; any other type, or a missing type
				// attribute, becomes 0.
				switch ((A as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value)
				{
					case SBKMIPCommon.__Global.KMIP_OBJTYPE_CERTIFICATE:
						ObjectType = SBKMIPCommon.__Global.KMIP_OBJTYPE_CERTIFICATE;
						break;
					case SBKMIPCommon.__Global.KMIP_OBJTYPE_SYM_KEY:
						ObjectType = SBKMIPCommon.__Global.KMIP_OBJTYPE_SYM_KEY;
						break;
					case SBKMIPCommon.__Global.KMIP_OBJTYPE_PUBLIC_KEY:
						ObjectType = SBKMIPCommon.__Global.KMIP_OBJTYPE_PUBLIC_KEY;
						break;
					case SBKMIPCommon.__Global.KMIP_OBJTYPE_PRIVATE_KEY:
						ObjectType = SBKMIPCommon.__Global.KMIP_OBJTYPE_PRIVATE_KEY;
						break;
					default:
						ObjectType = 0;
						break;
				}
			}
			else
			{
				ObjectType = 0;
			}
			// Example: a mask with both the online and archived bits gives 0, archived alone gives
			// the archived value, and online alone or an empty mask gives the online value.
			if (((Request.StorageStatusMask & SBKMIPCommon.__Global.KMIP_SSM_ONLINE) != 0) && ((Request.StorageStatusMask & SBKMIPCommon.__Global.KMIP_SSM_ARCHIVED) != 0))
			{
				StorageStatus = 0;
			}
			else if ((Request.StorageStatusMask & SBKMIPCommon.__Global.KMIP_SSM_ARCHIVED) != 0)
			{
				StorageStatus = SBKMIPCommon.__Global.KMIP_SSM_ARCHIVED;
			}
			else
			{
				StorageStatus = SBKMIPCommon.__Global.KMIP_SSM_ONLINE;
			}
			// Only the value 1 counts as requesting group members.
			ObjectGroupMember = Request.ObjectGroupMember == 1;
			A = Request.Attributes.GetItemByName("Object Group", 0);
			if (A != null)
			{
				ObjectGroup = (A as SBKMIPAttributes.TElKMIPObjectGroupAttribute).Value;
			}
			else
			{
				ObjectGroup = "";
			}
			Reject = false;
			DoBeforeList(Sender, ConnectionId, ObjectType, StorageStatus, ObjectGroupMember, ref Reject);
			if (!Reject)
			{
				OperationStatus = 5;
				Located = 0;
				SBStringList.TElStringList Identifiers = new SBStringList.TElStringList();
				try
				{
					// Located is set by DoList and sent with the identifiers; the after hook can
					// edit the list but not the count.
					DoList(Sender, ConnectionId, ObjectType, StorageStatus, ObjectGroupMember, Request.OffsetItems, Request.MaximumItems, Identifiers, ref Located, ref OperationStatus);
					DoAfterList(Sender, ConnectionId, ObjectType, StorageStatus, ObjectGroupMember, Identifiers, ref OperationStatus);
					if (OperationStatus == 0)
					{
		     			(Sender as SBKMIPServer.TElKMIPServer).Locate(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, Identifiers, Located, Request.UniqueID, null, null);
					}
					else
					{
		     			(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
					}
				} finally
				{
					// The identifier list is freed only after the Locate or failure reply has been
					// built from it.
					object Obj = Identifiers;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Identifiers = (SBStringList.TElStringList)Obj;
				}
			}
			else
			{
				OperationStatus = (Sender as SBKMIPServer.TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
			}
		}

		/// <summary>
		/// Checks an object's usage limits, usage mask and lease time. The request values are
		/// copied into locals that FOnCheck may modify. With no handler the status stays 5 and a
		/// failure reply is sent.
		/// </summary>
		protected internal void DoCustomCheck(object Sender, long ConnectionId, SBKMIPOperations.TElKMIPCheckRequest Request, ref int OperationStatus)
		{
			long UsageLimitsCount;
			int CryptographicUsageMask;
			int LeaseTime;
			OperationStatus = 5;
			UsageLimitsCount = Request.UsageLimitsCount;
			CryptographicUsageMask = Request.CryptographicUsageMask;
			LeaseTime = Request.LeaseTime;
			if (FOnCheck != null)
			{
				FOnCheck(Sender, ConnectionId, Request.UniqueIdentifier, ref UsageLimitsCount, ref CryptographicUsageMask, ref LeaseTime, ref OperationStatus);
			}
			if (OperationStatus == 0)
			{
				// If the handler left all three values at zero, the plain success reply is used.
				// Any nonzero value selects the overload that reports the mask, usage count and
				// lease time back with status 1; for example, a handler that zeroes the rest but
				// leaves a lease time of 3600 takes the second form.
				if (((UsageLimitsCount == 0) && (CryptographicUsageMask == 0) && (LeaseTime == 0)))
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).Check(SBKMIPCommon.__Global.KMIP_STATUS_SUCCESS, Request.UniqueIdentifier, Request.UniqueID, null, null);
				}
				else
				{
		     		(Sender as SBKMIPServer.TElKMIPServer).Check(1, Request.UniqueIdentifier, CryptographicUsageMask, UsageLimitsCount, LeaseTime, Request.UniqueID, null, null);
				}
			}
			else
			{
		     	(Sender as SBKMIPServer.TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
			}
		}

	    
	}
}
