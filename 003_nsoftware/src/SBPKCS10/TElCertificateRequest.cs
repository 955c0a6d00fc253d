/*
 * Holds a PKCS#10 certificate request and converts between its DER encoding and parsed fields,
 * keys and algorithm identifiers. Loading decodes base64 when present, clears state with ClearInfo
 * and walks the ASN.1 tree in LoadFromRequestTree, which keeps the raw request info in FTBS for
 * ValidateSignature. Generate creates or checks key material, builds and signs the request info,
 * then parses its own output back and restores a clone of the key, because the parse leaves only
 * public key material. FKeyMaterial, both algorithm identifiers and the containers are owned by
 * the instance and freed with FreeAndNil whenever replaced and in Destroy. Many buffer methods use
 * two passes: call once to learn the size, allocate, then call again and trim.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBUtils;
using SBASN1;
using SBConstants;
using SBCryptoProv;
using SBEncoding;
using SBHashFunction;
using SBPEM;
using SBSymmetricCrypto;
using SBStreams;
using SBStrUtils;
using SBBufferUtils;
using SBASN1Tree;
using SBX509Ext;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBTypes;
using SBBaseClasses;
using SBRDN;
using SBAlgorithmIdentifier;
using SBRandom;
using SBRC4;
using SBMSKeyBlob;
using SBX509;

namespace SBPKCS10
{
	/// <summary>
	/// Options bits used below: 1 adds a subject key identifier, 2 selects the alternate
	/// extension-request OID, and 4 re-tags subject strings; the constructor starts Options at 4.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElCertificateRequest : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Resets the parsed content before a load or copy: empties subject and attributes, zeroes
		/// the version, drops key bits, signature and source bytes, frees both identifiers and the
		/// key material, and clears extensions. FTBS, Options, PreserveKeyMaterial and the remote
		/// signing settings are left as they are.
		/// </summary>
		internal protected void ClearInfo()
		{
			this.FName.Count = 0;
			this.FAttributes.Count = 0;
			this.FVersion = 0;

			SBUtils.__Global.SetLength(ref this.FPublicKey, 0);
			SBUtils.__Global.SetLength(ref this.FSignature, 0);
			// FreeAndNil takes an object by ref, so each owned field passes through TempObj and is
			// cast back, which leaves the field null.
			object TempObj;
			if (this.FAlgorithmIdentifier != null)
			{
				TempObj = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			if (this.FSignatureAlgorithmIdentifier != null)
			{
				TempObj = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			if (this.FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}

			SBUtils.__Global.SetLength(ref this.FSource, 0);
			this.FExtensions.ClearExtensions();
		}

		/// <summary>
		/// Assembles the outer SEQUENCE of request info, signature algorithm and signature. Sign
		/// must run on the encoded request info before BuildSignatureBits, because that method
		/// reads FSignature; the bytes signed are exactly the bytes placed in slot 0.
		/// </summary>
		internal protected byte[] WriteCertificateRequest()
		{
			byte[][] Lst = null;

			SBUtils.__Global.SetLength(ref Lst, 3);
			Lst[0] = BuildRequestInfo();
			this.FSignature = Sign(Lst[0]);
			Lst[1] = BuildSignatureAlgorithm();
			Lst[2] = BuildSignatureBits();
			byte[] Result = SBASN1.__Global.WriteArraySequence(Lst);
			Lst = null;
			return Result;
		}

		/// <summary>
		/// Carries the working lists between WriteAttributes and the static
		/// WriteExtensionsAttribute, so the latter fills the last slot of Lst with the same TmpLst
		/// and SetLst buffers.
		/// </summary>
		internal struct AttributeBuildState
		{
			public byte[][] TmpLst;
			public byte[][] SetLst;
			public byte[][] Lst;
			public TElCertificateRequest Request;
		};

		/// <summary>
		/// Encodes each attribute as a SEQUENCE of its OID and a SET of its values, which
		/// FAttributes already holds as encoded byte arrays, then wraps the list with WriteA0. With
		/// two attributes and extensions present, Lst grows from 2 to 3 entries and the extensions
		/// attribute lands at index 2.
		/// </summary>
		internal protected byte[] WriteAttributes()
		{
			byte[] Result = new byte[0];
			AttributeBuildState a;
			a = new AttributeBuildState();
			a.Request = this;
			try
			{
				SBUtils.__Global.SetLength(ref a.Lst, this.FAttributes.Count);

				SBUtils.__Global.SetLength(ref a.SetLst, 1);
				SBUtils.__Global.SetLength(ref a.TmpLst, 2);
				var stop = (int)(this.FAttributes.Count - 1);
				for (int i = 0; i <= stop; i++)
				{
					a.TmpLst[0] = SBASN1.__Global.WriteOID(this.FAttributes[i]);

					// SetLst is resized for each attribute to that attribute's value count; an
					// attribute with no values yields an empty SET.
					SBUtils.__Global.SetLength(ref a.SetLst, this.FAttributes.get_Values(i).Count);
					var stop1 = (int)(this.FAttributes.get_Values(i).Count - 1);
					for (int j = 0; j <= stop1; j++)
					{
						a.SetLst[j] = this.FAttributes.get_Values(i)[j];
					}
					a.TmpLst[1] = SBASN1.__Global.WriteSet(a.SetLst);
					a.Lst[i] = SBASN1.__Global.WriteArraySequence(a.TmpLst);
				}
				// The extensions attribute is added when Included flags any standard extension, or
				// when Included is zero but other extensions exist.
				if ((this.FExtensions.Included == 0) ? this.FExtensions.OtherCount > 0 : true)
				{
					// Lst grows by one so WriteExtensionsAttribute can write into the final slot.
					SBUtils.__Global.SetLength(ref a.Lst, ((a.Lst == null) ? 0 : ((Array)a.Lst).Length) + 1);
					WriteExtensionsAttribute(ref a);
				}
				// WriteA0 wraps the list in the context-specific [0] tag; it is called even when
				// Lst is empty.
				Result = SBASN1.__Global.WriteA0(a.Lst);
			}
			finally
			{
				a.Lst = null;
				a.TmpLst = null;
				a.SetLst = null;
			}
			return Result;
		}

		/// <summary>
		/// Returns the signature over S. With RemoteSigningParams.CertificateIndex below zero it
		/// signs locally with FKeyMaterial; otherwise the hash, or S itself when
		/// ExternalHashCalculation is set, goes to OnRemoteSign and the handler's answer is used.
		/// Both the signature identifier and key material must exist even on the remote path.
		/// </summary>
		internal protected byte[] Sign(byte[] S)
		{
			var AID = this.FSignatureAlgorithmIdentifier;
			if ((AID == null) || (FKeyMaterial == null))
			{
				throw(new SBPKCS10.EElCertificateRequestError("Private key is not available"));
			}
			if (!AID.IsSignatureAlgorithm)
			{
				throw(new SBPKCS10.EElCertificateRequestError("Invalid signature algorithm"));
			}

			object TempObj;
			byte[] Result = null;
			if (FRemoteSigningParams.CertificateIndex < 0)
			{
				TElPublicKeyCryptoFactory SignerFact;
				SignerFact = new TElPublicKeyCryptoFactory(null);

				TElPublicKeyCrypto SignInstance;

				try
				{
					// The factory is freed right after CreateInstance, whether or not creation
					// succeeded; a null instance then throws below.
					SignInstance = SignerFact.CreateInstance(AID.Algorithm);
				}
				finally
				{
					TempObj = SignerFact;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SignerFact = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
				}
				if (SignInstance == null)
				{
					throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
				}
				try
				{
					SignInstance.KeyMaterial = this.FKeyMaterial;
					// InputIsHash false makes the signer hash S itself with the identifier's
					// SignatureHashAlgorithm.
					SignInstance.InputIsHash = false;
					SignInstance.HashAlgorithm = AID.SignatureHashAlgorithm;
					// RSA identifiers sign with the algorithm prefix on, so the digest is wrapped
					// with its algorithm identifier before signing.
					if (AID is TElRSAAlgorithmIdentifier)
					{
						(SignInstance as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
					}
					// RSA-PSS takes its padding parameters from the signature identifier.
					if (AID is TElRSAPSSAlgorithmIdentifier)
					{
						SignInstance.LoadParameters(AID);
					}

					int Length;
					Length = 0;
					// The first SignDetached reports the needed size in Length; Result is sized to
					// it, the second call fills it and may lower Length, so Result is trimmed
					// again.
					SignInstance.SignDetached(S, 0, (S == null) ? 0 : ((Array)S).Length, ref Result, 0, ref Length);
					SBUtils.__Global.SetLength(ref Result, Length);
					SignInstance.SignDetached(S, 0, (S == null) ? 0 : ((Array)S).Length, ref Result, 0, ref Length);
					SBUtils.__Global.SetLength(ref Result, Length);
				}
				finally
				{
					TempObj = SignInstance;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SignInstance = (SBPublicKeyCrypto.TElPublicKeyCrypto)TempObj;
				}
			}
			else
			{
				byte[] Hash;

				// With ExternalHashCalculation the handler gets the raw request info bytes;
				// otherwise the hash is computed here with the identifier's
				// SignatureHashAlgorithm.
				if (FRemoteSigningParams.ExternalHashCalculation)
				{
					Hash = S;
				}
				else
				{
					Hash = SBHashFunction.TElHashFunction.Hash(AID.SignatureHashAlgorithm, S, 0, (S == null) ? 0 : ((Array)S).Length);
				}
				SBUtils.__Global.SetLength(ref Result, 0);
				// With no handler attached Result stays empty and the check below throws.
				if (FOnRemoteSign != null)
				{
					FOnRemoteSign(this, Hash, ref Result);
				}
				if (((Result == null) ? 0 : ((Array)Result).Length) == 0)
				{
					throw(new SBPKCS10.EElCertificateRequestError("Remote signing failed"));
				}
				// The stored signature is a copy of the array the handler produced.
				Result = SBBufferUtils.__Global.CloneArray(Result);
			}
			return Result;
		}

		/// <summary>
		/// Scans loaded attributes for either extension-request OID and feeds each extension found
		/// in the first value to a TElExtensionReader bound to FExtensions. The value must decode
		/// to exactly one SEQUENCE of SEQUENCE items, each an OID, an optional BOOLEAN critical
		/// flag and an OCTET STRING; items lacking the OID or the OCTET STRING are skipped, and a
		/// value that fails to decode is ignored rather than thrown.
		/// </summary>
		internal protected void ProcessAttributes()
		{
			object TempObj;
			int i;
			var stop = this.FAttributes.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				if (SBBufferUtils.__Global.CompareContent(this.FAttributes[i], SBConstants.__Global.SB_OID_CERT_EXTENSIONS) || SBBufferUtils.__Global.CompareContent(this.FAttributes[i], SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS))
				{
					TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();

					TElExtensionReader ER;
					ER = new SBX509Ext.TElExtensionReader(this.FExtensions, false);
					try
					{
						// An extension attribute carrying no values at all is the one case here
						// that throws.
						if (this.FAttributes.get_Values(i).Count == 0)
						{
							throw(new SBPKCS10.EElCertificateRequestError("Invalid PKCS10 data"));
						}
						byte[] Value;
						Value = FAttributes.get_Values(i)[0];
						if (Tag.LoadFromBuffer(Value))
						{
							// Tag 48 with the constrained flag is the ASN.1 SEQUENCE; the decoded
							// value must consist of exactly one such element.
							if ((Tag.Count == 1) ? Tag.GetField(0).CheckType(48, true) : false)
							{
								TElASN1ConstrainedTag el;
								el = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
								var stop1 = el.Count - 1;
								for (int j = 0; j <= stop1; j++)
								{
									if (el.GetField(j).CheckType(48, true))
									{
										TElASN1ConstrainedTag e;
										e = SBASN1Tree.TElASN1CustomTag.op_Implicit(el.GetField(j));
										int k;
										k = 0;
										byte[] en = null;
										bool cr = false;
										// k walks the fields of one extension: tag 6 is the OID,
										// tag 1 the optional critical BOOLEAN, tag 4 the OCTET
										// STRING holding the extension value.
										if ((k < e.Count) ? e.GetField(k).CheckType(6, false) : false)
										{
											en = SBASN1Tree.TElASN1CustomTag.op_Implicit(e.GetField(k)).Content;
											k++;
											if ((k < e.Count) ? e.GetField(k).CheckType(1, false) : false)
											{
												TElASN1SimpleTag et;
												et = SBASN1Tree.TElASN1CustomTag.op_Implicit(e.GetField(k));
												// Critical is true only for a one-byte BOOLEAN equal
												// to 255, the DER form of TRUE; any other content,
												// other nonzero bytes included, reads as not
												// critical.
												cr = ((et.Content == null) ? 0 : ((Array)et.Content).Length) == 1 ? (et.Content[0] == 255) : false;
												k++;
											}
											else
											{
												cr = false;
											}

											byte[] eb = null;
											if ((k < e.Count) ? e.GetField(k).CheckType(4, false) : false)
											{
												eb = SBASN1Tree.TElASN1CustomTag.op_Implicit(e.GetField(k)).Content;
												ER.ParseExtension(en, cr, eb);
											}
										}
									}
								}
							}
						}
					}
					finally
					{
						// The tag tree and the reader are freed for each matching attribute, even
						// when parsing throws.
						TempObj = Tag;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
						TempObj = ER;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						ER = (SBX509Ext.TElExtensionReader)TempObj;
					}
				}
			}
		}

		/// <summary>
		/// Builds public-only key material of the class matching the identifier, loads the
		/// identifier's parameters, then the raw key bits. RSA, RSA-PSS and RSA-OAEP identifiers
		/// all map to RSA material read as a raw public key; algorithm codes 23 and 24 select the
		/// two GOST classes; any other identifier yields null and nothing is loaded.
		/// </summary>
		internal protected SBPublicKeyCrypto.TElPublicKeyMaterial CreateKeyMaterial(byte[] KeyBlob, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial Result;
			if (KeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier || KeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier || KeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
				(Result as TElRSAKeyMaterial).RawPublicKey = true;
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElDSAKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElECKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
			}
			else if (KeyAlgorithm.Algorithm == 23)
			{
				Result = new SBPublicKeyCrypto.TElGOST94KeyMaterial();
			}
			else if (KeyAlgorithm.Algorithm == 24)
			{
				Result = new SBPublicKeyCrypto.TElGOST2001KeyMaterial();
			}
			else
			{
				Result = null;
			}
			if (Result != null)
			{
				Result.LoadParameters(KeyAlgorithm);
				Result.LoadPublic(KeyBlob, 0, (KeyBlob == null) ? 0 : ((Array)KeyBlob).Length);
			}
			return Result;
		}

		/// <summary>
		/// When Options bit 1 is set and key material exists, computes a subject key identifier
		/// from the saved public key and sets bit 2 in Included, which makes WriteAttributes emit
		/// the extensions attribute. Otherwise extensions are left untouched.
		/// </summary>
		internal protected void SetupExtensions()
		{
			byte[] PubKey = null;
			byte[] Hash = null;
			try
			{
				if (((1 & this.FOptions) == 1) && (FKeyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial))
				{
					this.FExtensions.Included = (short)(this.FExtensions.Included | 2);
					int L;
					L = 0;
					// Two-pass SavePublic: the first call with L at zero reports the length, the
					// second fills PubKey.
					this.FKeyMaterial.SavePublic(ref PubKey, 0, ref L);
					SBUtils.__Global.SetLength(ref PubKey, L);
					this.FKeyMaterial.SavePublic(ref PubKey, 0, ref L);
					TElHashFunction DoSHA1;
					// The hash object named DoSHA1, created with algorithm code 28929, digests the
					// whole saved public key, and its digest becomes the key identifier.
					DoSHA1 = new SBHashFunction.TElHashFunction(28929, null);
					try
					{
						DoSHA1.Update(PubKey, 0, L);
						Hash = DoSHA1.Finish();
					}
					finally
					{
						object TempObj = DoSHA1;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						DoSHA1 = (SBHashFunction.TElHashFunction)TempObj;
					}

					this.FExtensions.SubjectKeyIdentifier.KeyIdentifier = Hash;
				}
			}
			finally
			{
				PubKey = null;
				Hash = null;
			}
		}

		/// <summary>
		/// Used after a key is loaded on its own: rebuilds the public key identifier from the key
		/// material's class and lets the key write its parameters into it. The signature identifier
		/// is freed and left null, so Sign throws until Generate supplies one. Key classes other
		/// than RSA, DSA, EC, EdDSA and ML-DSA, GOST included, leave FAlgorithmIdentifier null.
		/// Does nothing when no key is loaded.
		/// </summary>
		internal protected void AdjustAlgorithmValues()
		{
			if (this.FKeyMaterial == null)
			{
				return;
			}

			object TempObj;
			if (FAlgorithmIdentifier != null)
			{
				TempObj = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			if (FSignatureAlgorithmIdentifier != null)
			{
				TempObj = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElRSAAlgorithmIdentifier();
			}
			else if (FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElDSAAlgorithmIdentifier();
			}
			else if (FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				FAlgorithmIdentifier = new TElECAlgorithmIdentifier();
			}
			else if (FKeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElEdDSAAlgorithmIdentifier();
			}
			else if (FKeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElMLDSAAlgorithmIdentifier();
			}
			if (FAlgorithmIdentifier != null)
			{
				FKeyMaterial.SaveParameters(FAlgorithmIdentifier);
			}
		}

		internal protected int GetPublicKeySize()
		{
			// 0 when no key material is present, otherwise the key's Bits.
			return this.FKeyMaterial?.Bits ?? 0;
		}

		internal protected int GetSignatureAlgorithm()
		{
			// 65535 is returned when no signature identifier exists.
			return this.FSignatureAlgorithmIdentifier?.Algorithm ?? 65535;
		}

		/// <summary>
		/// Same 65535 fallback when no public key identifier exists; SaveKeyToBufferPVK picks the
		/// PVK key type from this code.
		/// </summary>
		internal protected int GetPublicKeyAlgorithm()
		{
			return this.FAlgorithmIdentifier?.Algorithm ?? 65535;
		}

		/// <summary>
		/// Length of the encoding in FSource; 0 before anything is loaded or generated.
		/// </summary>
		internal protected int GetRequestSize()
		{
			var Result = (FSource == null) ? 0 : ((Array)FSource).Length;
			return Result;
		}

		/// <summary>
		/// Creates the owned subject, attribute and extension containers. Options start at 4 and
		/// CertificateIndex at -1, which selects local signing in Sign and the private-key check in
		/// Generate.
		/// </summary>
		public TElCertificateRequest(SBBaseClasses.TSBComponentBase AOwner)
		{
			this.FName = new TElRelativeDistinguishedName();
			this.FAttributes = new TElPKCS7Attributes();
			this.FExtensions = new TElCertificateExtensions();
			this.FDisposed = false;
			this.FKeyMaterial = null;
			this.FSignatureAlgorithmIdentifier = null;
			this.FAlgorithmIdentifier = null;
			this.FOptions = 4;
			this.FPreserveKeyMaterial = false;
			this.FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			this.FRemoteSigningParams.CertificateIndex = -1;
		}

		/// <summary>
		/// Passes a null owner to the main constructor.
		/// </summary>
		public TElCertificateRequest() : this(null)
		{
		}

		/// <summary>
		/// Frees every owned object and clears the byte arrays before the base destructor runs;
		/// afterwards the containers are null and the instance must not be used.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			if (this.FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}

			if (this.FSignatureAlgorithmIdentifier != null)
			{
				TempObj = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			if (FAlgorithmIdentifier != null)
			{
				TempObj = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
			}

			TempObj = FExtensions;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FExtensions = (SBX509Ext.TElCertificateExtensions)TempObj;

			TempObj = FName;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FName = (SBRDN.TElRelativeDistinguishedName)TempObj;

			TempObj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FAttributes = (SBPKCS7Utils.TElPKCS7Attributes)TempObj;

			TempObj = FRemoteSigningParams;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)TempObj;

			SBUtils.__Global.ReleaseArrays(ref this.FSource, ref this.FPublicKey, ref this.FSignature, ref this.FTBS);

			base.Destroy();
		}

		/// <summary>
		/// Opens the file read-only with shared read and defers to the stream overload. When
		/// opening or detection throws and DefaultExceptionHandler returns false, the exception is
		/// dropped and 0 is returned.
		/// </summary>
		public static int DetectCertReqFileFormat(string FileName)
		{
			int Result = 0;
			try
			{
				Stream Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				try
				{
					Result = DetectCertReqFileFormat(Stream);
				}
				finally
				{
					Stream.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns 1 when the data loads through LoadFromStream, which covers DER and base64 text,
		/// 2 when only the PEM loader accepts it, and 0 otherwise. The rest of the input is copied
		/// to a memory stream and the caller's position is put back, so detection does not advance
		/// the caller's stream.
		/// </summary>
		public static int DetectCertReqFileFormat(Stream Stream)
		{
			MemoryStream ms;
			ms = new MemoryStream();
			try
			{
				var oldPos = Stream.Position;
				SBStreams.__Global.CopyStream(Stream, ms, Stream.Length - Stream.Position);
				ms.Position = 0;
				Stream.Position = oldPos;

				TElCertificateRequest Req;
				Req = new TElCertificateRequest(null);
				try
				{
					try
					{
						Req.LoadFromStream(ms);
						// Returning here still runs the finally blocks, which free Req and close
						// ms.
						return 1;
					}
					catch (Exception E)
					{
						// A failure that the handler does not rethrow falls through to the PEM
						// attempt from the start of the copy.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						{
							throw;
						}
					}
					ms.Position = 0;

					try
					{
						Req.LoadFromStreamPEM(ms);
						return 2;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						{
							throw;
						}
					}
				}
				finally
				{
					object TempObj = Req;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Req = (SBPKCS10.TElCertificateRequest)TempObj;
				}
			}
			finally
			{
				ms.Close();
			}
			return 0;
		}

		/// <summary>
		/// Accepts DER or text that IsBase64UnicodeSequence or IsBase64Sequence accepts; base64 is
		/// decoded first. ClearInfo runs before parsing, so a failed load leaves the object emptied
		/// rather than holding the previous request.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer)
		{
			byte[] BinaryBuf = null;

			// Throws EElLicenseError when a license key is set but does not include package 1.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() ? !SBUtils.__Global.SwSPackageIncluded(1) : false)
			{
				throw(new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			}
			try
			{
				int Count;
				if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length))
				{
					// Count starts at the input length as an upper bound and the decoder lowers it
					// to the number of bytes produced.
					Count = ((Buffer == null) ? 0 : ((Array)Buffer).Length);
					SBUtils.__Global.SetLength(ref BinaryBuf, Count);
					SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref BinaryBuf, ref Count);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length))
				{
					Count = ((Buffer == null) ? 0 : ((Array)Buffer).Length);
					SBUtils.__Global.SetLength(ref BinaryBuf, Count);
					SBEncoding.__Global.Base64Decode(Buffer, ref BinaryBuf, ref Count);
				}
				else
				{
					BinaryBuf = SBBufferUtils.__Global.CloneArray(Buffer);
					Count = ((Buffer == null) ? 0 : ((Array)Buffer).Length);
				}

				ClearInfo();

				TElASN1ConstrainedTag Root;
				Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				int ParseLen;
				try
				{
					// LoadFromBufferSingle returns how many bytes the first top-level element
					// used; 0 or less is treated as invalid data.
					ParseLen = Root.LoadFromBufferSingle(BinaryBuf, 0, Count);
					if (ParseLen > 0)
					{
						// The root container must hold exactly one element, and it must be a
						// SEQUENCE.
						if ((Root.Count == 1) ? Root.GetField(0).CheckType(48, true) : false)
						{
							LoadFromRequestTree(SBASN1Tree.TElASN1CustomTag.op_Implicit(Root.GetField(0)), BinaryBuf);
						}
						else
						{
							ThrowInvalidData();
						}
					}
					else
					{
						ThrowInvalidData();
					}
				}
				finally
				{
					object TempObj = Root;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Root = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
				}

				// Only the ParseLen parsed bytes are kept, so trailing data is dropped: 900 input
				// bytes holding an 850-byte request give an 850-byte FSource.
				FSource = SBBufferUtils.__Global.CloneArray(BinaryBuf, 0, ParseLen);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BinaryBuf);
			}
		}

		/// <summary>
		/// Two-pass PEM decode with an empty passphrase: the first call reports the size in outLen,
		/// the second fills ms. A nonzero return from the second call throws; the header text is
		/// read and ignored. The decoded bytes then go through LoadFromBuffer.
		/// </summary>
		public void LoadFromBufferPEM(byte[] Buffer)
		{
			string Header = null;
			int outLen;
			byte[] ms = null;
			outLen = 0;
			SBPEM.__Global.Decode(Buffer, ref ms, "", ref outLen, ref Header);
			SBUtils.__Global.SetLength(ref ms, outLen);
			int rv = SBPEM.__Global.Decode(Buffer, ref ms, "", ref outLen, ref Header);
			if (rv != 0)
			{
				throw(new SBPKCS10.EElCertificateRequestError("Invalid PEM data"));
			}

			LoadFromBuffer(ms);
			SBUtils.__Global.ReleaseArray(ref ms);
		}

		/// <summary>
		/// Count 0 means everything from the current position to the end. One Stream.Read is issued
		/// and the whole buffer is parsed, whatever Read returns.
		/// </summary>
		public void LoadFromStream(Stream Stream, int Count = 0)
		{
			byte[] Buf = null;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			Stream.Read(Buf, 0, (Buf == null) ? 0 : ((Array)Buf).Length);
			LoadFromBuffer(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Same reading rules as LoadFromStream, passing the bytes to LoadFromBufferPEM.
		/// </summary>
		public void LoadFromStreamPEM(Stream Stream, int Count = 0)
		{
			byte[] Buf = null;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			Stream.Read(Buf, 0, (Buf == null) ? 0 : ((Array)Buf).Length);
			LoadFromBufferPEM(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Builds and signs a new request from integer algorithm codes. Without PreserveKeyMaterial
		/// a fresh key of the chosen type is generated with Bits; with it, the installed key must
		/// match the code and hold a private part unless remote signing is configured. The encoded
		/// result is parsed back through LoadFromBuffer to fill every field.
		/// </summary>
		public void Generate(int PublicKeyAlgorithm, int Bits, int SignatureAlgorithm)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Seeds the random generator with an empty array before any key generation.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			byte[] Src = null;

			try
			{
				object TempObj;
				if (this.FSignatureAlgorithmIdentifier != null)
				{
					TempObj = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}

				if (this.FAlgorithmIdentifier != null)
				{
					TempObj = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}


				// For code 4, AdjustDSASignatureAlgorithm may replace the signature code based on
				// Bits before the identifiers are built.
				if (PublicKeyAlgorithm == 4)
				{
					SignatureAlgorithm = __Global.AdjustDSASignatureAlgorithm(Bits, SignatureAlgorithm);
				}

				this.FSignatureAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
				this.FAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);

				if (!this.FPreserveKeyMaterial)
				{
					if (this.FKeyMaterial != null)
					{
						TempObj = FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
					}

					// Codes 0 and 11 both produce RSA material.
					if ((PublicKeyAlgorithm == 0) || (PublicKeyAlgorithm == 11))
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm == 4)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm == 21)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
						// Bits chooses the curve by upper bound: 200 gives the SB_OID_EC_SECP224R1
						// curve, 256 gives SECP256R1, 300 gives SECP384R1, and anything above 384
						// gives SECP521R1.
						if (Bits <= 192)
						{
							(this.FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP192R1;
						}
						else if (Bits <= 224)
						{
							(this.FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP224R1;
						}
						else if (Bits <= 256)
						{
							(this.FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP256R1;
						}
						else if (Bits <= 384)
						{
							(this.FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP384R1;
						}
						else
						{
							(this.FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP521R1;
						}
					}
					else if (SBX509.__Global.IsEdDSAPublicKeyAlgorithm(PublicKeyAlgorithm))
					{
						// EdDSA keys accept only signature codes 93 and 88; the variant then comes
						// from the public key code, and codes other than 88, 90, 89 or 91 fall
						// back to Ed25519.
						if ((SignatureAlgorithm != 93) && (SignatureAlgorithm != 88))
						{
							throw new SBPKCS10.EElCertificateRequestError("Invalid signature algorithm");
						}

						this.FKeyMaterial = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
						switch (PublicKeyAlgorithm)
						{
							case 88:
								{
									(this.FKeyMaterial as TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
								}
								break;
							case 90:
								{
									(this.FKeyMaterial as TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph;
								}
								break;
							case 89:
								{
									(this.FKeyMaterial as TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
								}
								break;
							case 91:
								{
									(this.FKeyMaterial as TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph;
								}
								break;
							default:
								{
									(this.FKeyMaterial as TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
								}
								break;
						}
					}
					else if (SBX509.__Global.IsMLDSAPublicKeyAlgorithm(PublicKeyAlgorithm))
					{
						// ML-DSA needs an ML-DSA signature code as well; the key's algorithm OID
						// is looked up from the public key code.
						if (!SBX509.__Global.IsMLDSAPublicKeyAlgorithm(SignatureAlgorithm))
						{
							throw new SBPKCS10.EElCertificateRequestError("Invalid signature algorithm");
						}

						this.FKeyMaterial = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
						(this.FKeyMaterial as TElMLDSAKeyMaterial).AlgorithmOID = SBConstants.__Global.GetOIDBySigAlgorithm(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm == 23)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElGOST94KeyMaterial();
					}
					else if (PublicKeyAlgorithm == 24)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial();
					}
					else
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					// Key generation runs only in the non-preserving branch.
					this.FKeyMaterial.Generate(Bits);
				}
				else
				{
					if (this.FKeyMaterial == null)
					{
						throw(new SBPKCS10.EElCertificateRequestError("Private key is not available"));
					}
					// A preserved key without its private part is accepted only when
					// CertificateIndex is 0 or above, since Sign then uses OnRemoteSign instead of
					// the local key.
					if ((FKeyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) ? (((FKeyMaterial as TElPublicKeyMaterial)?.SecretKey ?? false) == false && FRemoteSigningParams.CertificateIndex < 0) : false)
					{
						throw(new SBPKCS10.EElCertificateRequestError("Private key is not available"));
					}
					// Each check below throws when the code names a key family that the preserved
					// material does not belong to; codes not covered pass unchecked.
					if (((PublicKeyAlgorithm == 0) || (PublicKeyAlgorithm == 11)) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm == 4) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm == 21) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if (SBX509.__Global.IsEdDSAPublicKeyAlgorithm(PublicKeyAlgorithm) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial))
					{
						throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");
					}
					if (SBX509.__Global.IsMLDSAPublicKeyAlgorithm(PublicKeyAlgorithm) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial))
					{
						throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm == 23) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm == 24) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
				}
				// Writes the key's parameters into the public key identifier so BuildPublicKeyInfo
				// encodes them.
				this.FKeyMaterial.SaveParameters(this.FAlgorithmIdentifier);

				// Must run before WriteCertificateRequest, because the subject key identifier it
				// adds is encoded into the attributes that get signed.
				this.SetupExtensions();

				Src = WriteCertificateRequest();
				// FSource first receives the freshly written bytes; LoadFromBuffer below sets it
				// again from the parsed span of the same data.
				SBUtils.__Global.SetLength(ref this.FSource, (Src == null) ? 0 : ((Array)Src).Length);
				SBBufferUtils.__Global.SBMove(Src, 0, this.FSource, 0, (this.FSource == null) ? 0 : ((Array)this.FSource).Length);
				SBPublicKeyCrypto.TElPublicKeyMaterial OldKeyMaterial;
				// The clone keeps the private part, because LoadFromBuffer frees FKeyMaterial
				// through ClearInfo and rebuilds public-only material through CreateKeyMaterial.
				OldKeyMaterial = (FKeyMaterial.Clone() as TElPublicKeyMaterial);
				LoadFromBuffer(Src);
				// The public-only material from the reparse is freed and the clone takes its
				// place.
				if (this.FKeyMaterial != null)
				{
					TempObj = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
				}

				FKeyMaterial = OldKeyMaterial;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Src);
			}
		}

		/// <summary>
		/// Same flow as the integer overload, driven by algorithm identifier objects. The caller's
		/// identifiers are cloned into the instance, so the caller keeps ownership of its own
		/// objects.
		/// </summary>
		public void Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithm, int Bits, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			byte[] Src = null;
			try
			{
				object TempObj;
				if (FSignatureAlgorithmIdentifier != null)
				{
					TempObj = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}

				if (FAlgorithmIdentifier != null)
				{
					TempObj = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}

				FSignatureAlgorithmIdentifier = SignatureAlgorithm.Clone();
				FAlgorithmIdentifier = PublicKeyAlgorithm.Clone();

				if (!this.FPreserveKeyMaterial)
				{
					if (this.FKeyMaterial != null)
					{
						TempObj = FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
					}

					// RSA and RSA-PSS identifiers both give RSA material; for PSS the parameters
					// are loaded before generation and again after it.
					if ((PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) || (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
						if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
						{
							FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
						}
					}
					else if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
					{
						// A missing EC curve is chosen from Bits as in the integer overload, but
						// is set on the caller's PublicKeyAlgorithm object rather than the clone;
						// SaveParameters later writes the key's curve into the clone.
						if (((PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve == null) || ((Array)(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve).Length == 0)
						{
							if (Bits <= 192)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP192R1;
							}
							else if (Bits <= 224)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP224R1;
							}
							else if (Bits <= 256)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP256R1;
							}
							else if (Bits <= 384)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP384R1;
							}
							else
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP521R1;
							}
						}

						this.FKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial();
						(this.FKeyMaterial as TElECKeyMaterial).LoadParameters(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
						(this.FKeyMaterial as TElEdDSAKeyMaterial).LoadParameters(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier)
					{
						this.FKeyMaterial = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
						(this.FKeyMaterial as TElMLDSAKeyMaterial).LoadParameters(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
					{
						// Among GOST identifiers, algorithm code 29700 selects the GOST94 class
						// and every other code the GOST2001 class.
						if (PublicKeyAlgorithm.Algorithm == 29700)
						{
							this.FKeyMaterial = new SBPublicKeyCrypto.TElGOST94KeyMaterial();
						}
						else
						{
							this.FKeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial();
						}
						this.FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
					}
					else
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					this.FKeyMaterial.Generate(Bits);
					if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
					{
						FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
					}
				}
				else
				{
					if (this.FKeyMaterial == null)
					{
						throw(new SBPKCS10.EElCertificateRequestError("Private key is not available"));
					}
					if ((FKeyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial) ? (((FKeyMaterial as TElPublicKeyMaterial)?.SecretKey ?? false) == false && FRemoteSigningParams.CertificateIndex < 0) : false)
					{
						throw(new SBPKCS10.EElCertificateRequestError("Private key is not available"));
					}
					// With a preserved key, RSA-OAEP identifiers also require RSA material, and
					// the GOST checks compare the identifier's Algorithm with 23 and 24.
					if (((PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) || (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier && !(this.FKeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if (PublicKeyAlgorithm is SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier && !(this.FKeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm.Algorithm == 23) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
					if ((PublicKeyAlgorithm.Algorithm == 24) && !(this.FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
					{
						throw(new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm"));
					}
				}
				// From here the steps match the integer overload: parameters, extensions, signing,
				// reparse and restoring the key clone.
				FKeyMaterial.SaveParameters(FAlgorithmIdentifier);

				this.SetupExtensions();

				Src = WriteCertificateRequest();
				SBUtils.__Global.SetLength(ref this.FSource, (Src == null) ? 0 : ((Array)Src).Length);
				SBBufferUtils.__Global.SBMove(Src, 0, this.FSource, 0, (this.FSource == null) ? 0 : ((Array)this.FSource).Length);
				SBPublicKeyCrypto.TElPublicKeyMaterial OldKeyMaterial;
				OldKeyMaterial = FKeyMaterial.Clone() as TElPublicKeyMaterial;
				LoadFromBuffer(Src);
				if (this.FKeyMaterial != null)
				{
					TempObj = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
				}

				this.FKeyMaterial = OldKeyMaterial;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Src);
			}
		}

		/// <summary>
		/// Writes the stored encoding as is; nothing is rebuilt or re-signed, so field changes made
		/// after loading or generating are not included.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			byte[] Buf;
			SaveToBuffer(out Buf);
			Stream.Write(Buf, 0, (Buf == null) ? 0 : ((Array)Buf).Length);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Writes the bytes GetPrivateKey returns, using their length.
		/// </summary>
		public void SaveKeyToStream(Stream Stream)
		{
			byte[] Buf;
			GetPrivateKey(out Buf);
			Stream.Write(Buf, 0, (Buf == null) ? 0 : ((Array)Buf).Length);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Size -1 makes the sizing overload allocate Buffer itself.
		/// </summary>
		public bool SaveToBuffer(out byte[] Buffer)
		{
			int Size;
			Size = -1;
			Buffer = null;
			var Result = SaveToBuffer(ref Buffer, ref Size);
			return Result;
		}

		/// <summary>
		/// A nonnegative Size smaller than the encoding returns false and reports the needed size;
		/// -1 allocates Buffer; otherwise the encoding is copied into the caller's buffer. With a
		/// 300-byte request, Size 100 returns false with Size 300, and Size 400 copies 300 bytes,
		/// sets Size to 300 and returns true.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			bool Result;
			if ((Size < ((this.FSource == null) ? 0 : ((Array)this.FSource).Length)) && (Size != -1))
			{
				Size = (this.FSource == null) ? 0 : ((Array)this.FSource).Length;
				Result = false;
			}
			else
			{
				if (Size == -1)
				{
					Size = (this.FSource == null) ? 0 : ((Array)this.FSource).Length;
					SBUtils.__Global.SetLength(ref Buffer, Size);
				}
				else
				{
					Size = (this.FSource == null) ? 0 : ((Array)this.FSource).Length;
				}
				SBBufferUtils.__Global.SBMove(this.FSource, 0, Buffer, 0, Size);
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// Returns a copy of the stored encoding.
		/// </summary>
		public byte[] SaveToBuffer()
		{
			var Result = SBBufferUtils.__Global.CloneArray(this.FSource);
			return Result;
		}

		/// <summary>
		/// Calls the sizing overload with Size -1 and stops with false if that fails; otherwise
		/// sizes Buffer, encodes again and trims to the final Size.
		/// </summary>
		public bool SaveToBufferPEM(out byte[] Buffer)
		{
			int Size = -1;
			bool Result;
			Buffer = null;
			Result = SaveToBufferPEM(ref Buffer, ref Size);
			if (!Result)
			{
				return Result;
			}
			SBUtils.__Global.SetLength(ref Buffer, Size);
			Result = SaveToBufferPEM(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return Result;
		}

		/// <summary>
		/// PEM-encodes the stored DER under the CERTIFICATE REQUEST label; Size handling is that of
		/// SBPEM Encode.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size)
		{
			byte[] BinaryVal;
			SaveToBuffer(out BinaryVal);
			var Result = SBPEM.__Global.Encode(BinaryVal, ref Buffer, ref Size, "CERTIFICATE REQUEST", false, "");
			SBUtils.__Global.ReleaseArray(ref BinaryVal);
			return Result;
		}

		/// <summary>
		/// The first call with Size 0 is used only for the size it reports; return values are not
		/// checked.
		/// </summary>
		public byte[] SaveToBufferPEM()
		{
			int Size;
			Size = 0;
			byte[] Result = null;
			SaveToBufferPEM(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			SaveToBufferPEM(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}

		/// <summary>
		/// Two-pass PEM write: measure, allocate, encode, then write exactly Len bytes.
		/// </summary>
		public void SaveToStreamPEM(Stream Stream)
		{
			byte[] Buf = null;
			int Len = 0;
			SaveToBufferPEM(ref Buf, ref Len);
			SBUtils.__Global.SetLength(ref Buf, Len);
			SaveToBufferPEM(ref Buf, ref Len);
			Stream.Write(Buf, 0, Len);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		/// <summary>
		/// A non-empty passphrase selects encryption code 28677 in CBC mode; an empty or null one
		/// selects code 28682 in the default mode.
		/// </summary>
		public void SaveKeyToStreamPEM(Stream Stream, string Passphrase)
		{
			if ((Passphrase?.Length ?? 0) > 0)
			{
				SaveKeyToStreamPEM(Stream, 28677, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				SaveKeyToStreamPEM(Stream, 28682, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
		}

		public void SaveKeyToStreamPEM(Stream Stream, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, string Passphrase)
		{
			byte[] Buf = null;
			int Len = 0;
			SaveKeyToBufferPEM(ref Buf, EncryptionAlgorithm, EncryptionMode, ref Len, Passphrase);
			SBUtils.__Global.SetLength(ref Buf, Len);
			SaveKeyToBufferPEM(ref Buf, EncryptionAlgorithm, EncryptionMode, ref Len, Passphrase);
			Stream.Write(Buf, 0, Len);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		public bool SaveKeyToBufferPEM(out byte[] Buffer, string Passphrase)
		{
			if ((Passphrase?.Length ?? 0) > 0)
			{
				return SaveKeyToBufferPEM(out Buffer, 28677, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				return SaveKeyToBufferPEM(out Buffer, 28682, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
		}

		/// <summary>
		/// Buffer starts empty so the first call only measures; the second call's result is
		/// returned.
		/// </summary>
		public bool SaveKeyToBufferPEM(out byte[] Buffer, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, string Passphrase)
		{
			Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			int Len = 0;
			SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref Len, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, Len);
			bool Result = SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref Len, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, Len);
			return Result;
		}

		/// <summary>
		/// Unlike the out overload, this one always passes CBC mode, choosing code 28677 or 28682
		/// by the passphrase.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, string Passphrase)
		{
			int Algorithm;
			if ((Passphrase?.Length ?? 0) > 0)
			{
				Algorithm = 28677;
			}
			else
			{
				Algorithm = 28682;
			}

			var Result = SaveKeyToBufferPEM(ref Buffer, Algorithm, TSBSymmetricCryptoMode.cmCBC, ref Size, Passphrase);
			return Result;
		}

		/// <summary>
		/// Returns false without touching Buffer when no private key is available, because
		/// SaveKeyToBuffer then leaves the length at 0. Otherwise the private key is fetched
		/// two-pass and PEM-encoded under a label picked from the key class: RSA, DSA, EC, EDDSA
		/// and GOST have their own labels, while ML-DSA and other classes use the plain PRIVATE KEY
		/// label.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, ref int Size, string Passphrase)
		{
			byte[] BinaryVal = null;
			int BinaryValLen;
			string KeyType;
			bool Result = false;
			BinaryValLen = 0;
			SaveKeyToBuffer(ref BinaryVal, ref BinaryValLen);
			if (BinaryValLen == 0)
			{
				return Result;
			}
			try
			{
				SBUtils.__Global.SetLength(ref BinaryVal, BinaryValLen);
				SaveKeyToBuffer(ref BinaryVal, ref BinaryValLen);
				SBUtils.__Global.SetLength(ref BinaryVal, BinaryValLen);

				if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					KeyType = "RSA PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
				{
					KeyType = "DSA PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
				{
					KeyType = "EC PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
				{
					KeyType = "EDDSA PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial)
				{
					KeyType = "PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial)
				{
					KeyType = "GOST PRIVATE KEY";
				}
				else if (FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial)
				{
					KeyType = "GOST PRIVATE KEY";
				}
				else
				{
					KeyType = "PRIVATE KEY";
				}
				Result = SBPEM.__Global.EncodeEx(BinaryVal, ref Buffer, ref Size, KeyType, EncryptionAlgorithm, EncryptionMode, Passphrase);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BinaryVal);
			}
			return Result;
		}

		/// <summary>
		/// Two-pass wrapper around the passphrase overload, trimmed to the reported Size.
		/// </summary>
		public byte[] SaveKeyToBufferPEM(string Password)
		{
			int Size = 0;
			byte[] Result = null;
			SaveKeyToBufferPEM(ref Result, ref Size, Password);
			SBUtils.__Global.SetLength(ref Result, Size);
			SaveKeyToBufferPEM(ref Result, ref Size, Password);
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}

		/// <summary>
		/// When the key is usable, the first call with Size 0 returns 20487 together with the
		/// required size; Buffer is then allocated and the second call's code is returned.
		/// </summary>
		public int SaveKeyToBufferPVK(out byte[] Buffer, string Password, bool UseStrongEncryption = true)
		{
			int Size = 0;
			Buffer = null;
			SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			var Result = SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return Result;
		}

		/// <summary>
		/// Writes a PVK image: header, then a salt when a password is given, then the key blob from
		/// WriteMSKeyBlob. Only public key algorithm codes 0 and 4 are accepted, mapped to key
		/// types 1 and 2. Codes: 0 success, 20483 no private key, 20484 other algorithm, 20485 blob
		/// failure, 20486 blob under 8 bytes, 20487 buffer too small with Size set to the need.
		/// </summary>
		public int SaveKeyToBufferPVK(ref byte[] Buffer, ref int Size, string Password, bool UseStrongEncryption = true)
		{
			byte[] KeyBuf = null;
			byte[] BlobBuf = null;
			int Len;
			TPVKHeader Header;
			byte keyType;
			byte[] SaltBuf = null;
			byte[] EncryptionKey = null;
			byte[] TempBuf = null;
			int Result;

			try
			{
				Len = 0;
				SaveKeyToBuffer(ref KeyBuf, ref Len);
				if (Len == 0)
				{
					Result = 20483;
					return Result;
				}
				SBUtils.__Global.SetLength(ref KeyBuf, Len);
				if (!SaveKeyToBuffer(ref KeyBuf, ref Len))
				{
					Result = 20483;
					return Result;
				}
				SBUtils.__Global.SetLength(ref KeyBuf, Len);
				if (this.PublicKeyAlgorithm == 0)
				{
					keyType = 1;
				}
				else if (this.PublicKeyAlgorithm == 4)
				{
					keyType = 2;
				}
				else
				{
					Result = 20484;
					return Result;
				}
				Len = 0;
				SBMSKeyBlob.__Global.WriteMSKeyBlob(KeyBuf, ref BlobBuf, ref Len, keyType);
				if (Len <= 0)
				{
					Result = 20485;
					return Result;
				}
				SBUtils.__Global.SetLength(ref BlobBuf, Len);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(KeyBuf, ref BlobBuf, ref Len, keyType))
				{
					Result = 20485;
					return Result;
				}
				if (Len < 8)
				{
					Result = 20486;
					return Result;
				}
				if ((Password?.Length ?? 0) > 0)
				{
					// With a password the need is blob plus 16 salt bytes plus header; for a
					// 596-byte blob that is 612 plus the header size, and anything smaller returns
					// 20487 with that total.
					if (Size < Len + 16 + Marshal.SizeOf(typeof(TPVKHeader)))
					{
						Result = 20487;
						Size = Len + 16 + Marshal.SizeOf(typeof(TPVKHeader));
						return Result;
					}
					SaltBuf = GenerateSalt();
					EncryptionKey = SBX509.__Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), SaltBuf, !UseStrongEncryption);
					// The first 8 blob bytes stay in clear and the rest is RC4-encrypted in place
					// with a key derived from the password and salt; PVK_DeriveKey receives the
					// inverse of UseStrongEncryption.
					SBUtils.__Global.SetLength(ref TempBuf, Len - 8);
					SBBufferUtils.__Global.SBMove(BlobBuf, 8, TempBuf, 0, (TempBuf == null) ? 0 : ((Array)TempBuf).Length);
					EncryptWithRC4(EncryptionKey, ref TempBuf);
					SBBufferUtils.__Global.SBMove(TempBuf, 0, BlobBuf, 8, Len - 8);
					Header.encrypted = 1;
					Header.saltlen = 16;
				}
				else
				{
					if (Size < Len + Marshal.SizeOf(typeof(TPVKHeader)))
					{
						Result = 20487;
						Size = Len + Marshal.SizeOf(typeof(TPVKHeader));
						return Result;
					}
					Header.encrypted = 0;
					Header.saltlen = 0;
				}
				// The key length field records the blob size, not the header or salt.
				Header.magic = 2964713758;
				Header.reserved = 0;
				if (keyType == 1)
				{
					Header.keytype = 1;
				}
				else
				{
					Header.keytype = 2;
				}
				Header.keylen = (uint)Len;
				SBBufferUtils.__Global.SBMove(SBX509.__Global.PVKHeaderToByteArray(Header), 0, Buffer, 0, Marshal.SizeOf(typeof(TPVKHeader)));
				// Without a password saltlen is 0, so no salt is copied and the blob follows the
				// header directly.
				SBBufferUtils.__Global.SBMove(SaltBuf, 0, Buffer, Marshal.SizeOf(typeof(TPVKHeader)), (int)Header.saltlen);
				SBBufferUtils.__Global.SBMove(BlobBuf, 0, Buffer, Marshal.SizeOf(typeof(TPVKHeader)) + (int)Header.saltlen, Len);
				Size = Marshal.SizeOf(typeof(TPVKHeader)) + (int)Header.saltlen + Len;
				Result = 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref KeyBuf, ref BlobBuf, ref TempBuf, ref SaltBuf, ref EncryptionKey);
			}
			return Result;
		}

		/// <summary>
		/// Two-pass wrapper with UseStrongEncryption on; the codes of both calls are discarded.
		/// </summary>
		public byte[] SaveKeyToBufferPVK(string Password)
		{
			int Len = 0;
			byte[] Result = null;
			SaveKeyToBufferPVK(ref Result, ref Len, Password, true);
			SBUtils.__Global.SetLength(ref Result, Len);
			SaveKeyToBufferPVK(ref Result, ref Len, Password, true);
			SBUtils.__Global.SetLength(ref Result, Len);
			return Result;
		}

		/// <summary>
		/// Writes to the stream only when the second pass returns 0; the code is returned in every
		/// case.
		/// </summary>
		public int SaveKeyToStreamPVK(Stream Stream, string Password, bool UseStrongEncryption = true)
		{
			byte[] Buf = null;
			int Len = 0;
			SaveKeyToBufferPVK(ref Buf, ref Len, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buf, Len);
			var Result = SaveKeyToBufferPVK(ref Buf, ref Len, Password, UseStrongEncryption);
			if (Result == 0)
			{
				Stream.Write(Buf, 0, Len);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return Result;
		}

		/// <summary>
		/// Parses a key through the crypto factory with an empty passphrase. If parsing throws and
		/// the handler does not rethrow, returns 20485 and keeps the current key; on success frees
		/// the old key, installs the new one and lets AdjustAlgorithmValues rebuild the
		/// identifiers, returning 0.
		/// </summary>
		public int LoadKeyFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial OldKeyMaterial;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory KeyFactory;

			object TempObj;
			try
			{
				KeyFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(null);
				try
				{
					OldKeyMaterial = KeyFactory.CreateKeyInstance(Buffer, StartIndex, Size, "");
				}
				finally
				{
					TempObj = KeyFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyFactory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
				}

			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				return 20485;
			}

			if (this.FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}

			this.FKeyMaterial = OldKeyMaterial;
			AdjustAlgorithmValues();
			return 0;
		}

		/// <summary>
		/// Same as LoadKeyFromBuffer, passing Passphrase to the factory for encrypted input.
		/// </summary>
		public int LoadKeyFromBufferPEM(byte[] Buffer, int StartIndex, int Size, string Passphrase)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial OldKeyMaterial;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory KeyFactory;

			object TempObj;
			try
			{
				KeyFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(null);
				try
				{
					OldKeyMaterial = KeyFactory.CreateKeyInstance(Buffer, StartIndex, Size, Passphrase);
				}
				finally
				{
					TempObj = KeyFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyFactory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)TempObj;
				}

			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				return 20485;
			}

			if (this.FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}

			this.FKeyMaterial = OldKeyMaterial;
			AdjustAlgorithmValues();
			return 0;
		}

		/// <summary>
		/// Count 0 reads everything left; a nonzero Count is capped at the bytes remaining, so
		/// Count 5000 on a stream with 1200 bytes left reads 1200.
		/// </summary>
		public int LoadKeyFromStream(Stream Stream, int Count = 0)
		{
			byte[] Buffer = null;

			if (Count == 0)
			{
				Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length);
			var Result = LoadKeyFromBuffer(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}

		/// <summary>
		/// Same length rules, handing the bytes to LoadKeyFromBufferPEM with Passphrase.
		/// </summary>
		public int LoadKeyFromStreamPEM(Stream Stream, string Passphrase, int Count = 0)
		{
			byte[] Buffer = null;

			if (Count == 0)
			{
				Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length);
			var Result = LoadKeyFromBufferPEM(Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length, Passphrase);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}

		/// <summary>
		/// Copies another request into this one after ClearInfo: encoding, subject, attributes,
		/// version, key bits, signature, extensions, key material, identifiers, FTBS, options and
		/// remote signing settings. Key material and identifiers are cloned, so each instance owns
		/// its own objects. OnRemoteSign handlers are not copied.
		/// </summary>
		public void Assign(TElCertificateRequest Source)
		{
			ClearInfo();

			// A null Source leaves this instance just cleared.
			if (Source is TElCertificateRequest)
			{
				this.FSource = SBBufferUtils.__Global.CloneArray(Source.FSource);
				Source.FName.CopyTo(this.FName);
				Source.FAttributes.Copy(this.FAttributes);
				this.FVersion = Source.FVersion;
				this.FPublicKey = SBBufferUtils.__Global.CloneArray(Source.FPublicKey, 0, (Source.FPublicKey == null) ? 0 : ((Array)Source.FPublicKey).Length);
				this.FSignature = SBBufferUtils.__Global.CloneArray(Source.FSignature, 0, (Source.FSignature == null) ? 0 : ((Array)Source.FSignature).Length);
				this.FExtensions.Assign(Source.FExtensions);

				object TempObj;
				if (this.FKeyMaterial != null)
				{
					TempObj = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
				}
				if (Source.FKeyMaterial != null)
				{
					this.FKeyMaterial = (Source.FKeyMaterial.Clone() as TElPublicKeyMaterial);
				}

				if (this.FSignatureAlgorithmIdentifier != null)
				{
					TempObj = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}
				if (Source.FSignatureAlgorithmIdentifier != null)
				{
					this.FSignatureAlgorithmIdentifier = Source.FSignatureAlgorithmIdentifier.Clone();
				}

				if (Source.FAlgorithmIdentifier != null)
				{
					this.FAlgorithmIdentifier = Source.FAlgorithmIdentifier.Clone();
				}
				this.FTBS = SBBufferUtils.__Global.CloneArray(Source.FTBS, 0, (Source.FTBS == null) ? 0 : ((Array)Source.FTBS).Length);
				this.FOptions = Source.FOptions;
				this.FPreserveKeyMaterial = Source.FPreserveKeyMaterial;
				this.FRemoteSigningParams.Assign(Source.FRemoteSigningParams);
			}
		}

		/// <summary>
		/// Verifies FSignature over FTBS with FKeyMaterial, which after a load holds the public key
		/// carried in the request. For most families FTBS is hashed here with the hash named by the
		/// signature identifier and the verifier gets the digest; EdDSA and ML-DSA verify over FTBS
		/// directly. Returns false rather than throwing when no identifier exists, the hash is
		/// unsupported, no verifier class exists or verification throws.
		/// </summary>
		public bool ValidateSignature()
		{
			byte[] Data = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() ? !SBUtils.__Global.SwSPackageIncluded(1) : false)
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (this.FSignatureAlgorithmIdentifier == null)
			{
				return false;
			}

			int HashAlgorithm;
			// Unrecognised identifiers keep 32767; any hash code is checked with
			// IsAlgorithmSupported before use.
			HashAlgorithm = 32767;


			bool ExternalHash;
			ExternalHash = true;

			TElPublicKeyCrypto PKCrypto;
			try
			{
				if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
				{
					HashAlgorithm = (FSignatureAlgorithmIdentifier as TElRSAAlgorithmIdentifier)?.HashAlgorithm ?? 65535;
				}
				else if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
				{
					HashAlgorithm = (FSignatureAlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier)?.HashAlgorithm ?? 65535;
				}
				else if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				{
					HashAlgorithm = (FSignatureAlgorithmIdentifier as TElDSAAlgorithmIdentifier)?.SignatureHashAlgorithm ?? 65535;
				}
				else if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
				{
					// For ECDSA identifier code 16 the hash comes from the EC key's
					// RecommendedHashAlgorithm instead of the identifier.
					if (FSignatureAlgorithmIdentifier.Algorithm == 16)
					{
						HashAlgorithm = (FKeyMaterial as TElECKeyMaterial).RecommendedHashAlgorithm;
					}
					else
					{
						HashAlgorithm = (FSignatureAlgorithmIdentifier as TElECDSAAlgorithmIdentifier)?.HashAlgorithm ?? 65535;
					}
				}
				else if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
				{
					ExternalHash = false;
				}
				else if (FSignatureAlgorithmIdentifier is  SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier)
				{
					ExternalHash = false;
				}
				else if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier)
				{
					HashAlgorithm = (FSignatureAlgorithmIdentifier as TElGOST3411WithGOST3410AlgorithmIdentifier)?.SignatureHashAlgorithm ?? 65535;
				}
				else
				{
					HashAlgorithm = 32767;
				}

				if (ExternalHash)
				{
					if (!SBHashFunction.TElHashFunction.IsAlgorithmSupported(HashAlgorithm))
					{
						return false;
					}

					object TempObj;
					var Hash1 = new SBHashFunction.TElHashFunction(HashAlgorithm, null);
					try
					{
						// The digest covers FTBS exactly as the request info appeared in the
						// loaded bytes.
						Hash1.Update(FTBS, 0, (FTBS == null) ? 0 : ((Array)FTBS).Length);
						Data = Hash1.Finish();
					}
					finally
					{
						TempObj = Hash1;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Hash1 = (TElHashFunction)TempObj;
					}
				}
				TElPublicKeyCryptoFactory KeyFactory;
				KeyFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(null);
				try
				{
					// The verifier class is chosen by the signature algorithm code; a null
					// instance makes the method return false.
					PKCrypto = KeyFactory.CreateInstance(FSignatureAlgorithmIdentifier.Algorithm);
				}
				finally
				{
					object TempObj = KeyFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyFactory = (TElPublicKeyCryptoFactory)TempObj;
				}

				try
				{
					if (PKCrypto != null)
					{
						// InputIsHash follows ExternalHash, so the verifier either takes the
						// digest computed above or hashes FTBS itself.
						PKCrypto.InputIsHash = ExternalHash;
						if (PKCrypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
						{
							(PKCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
						}
						if (FSignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
						{
							PKCrypto.LoadParameters(FSignatureAlgorithmIdentifier);
						}
					}
					else
					{
						return false;
					}
					PKCrypto.KeyMaterial = FKeyMaterial;
					try
					{
						if (ExternalHash)
						{
							return PKCrypto.VerifyDetached(Data, 0, (Data == null) ? 0 : ((Array)Data).Length, FSignature, 0, (FSignature == null) ? 0 : ((Array)FSignature).Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						else
						{
							return PKCrypto.VerifyDetached(FTBS, 0, (FTBS == null) ? 0 : ((Array)FTBS).Length, FSignature, 0, (FSignature == null) ? 0 : ((Array)FSignature).Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
						}
					}
					catch (Exception)
					{
						return false;
					}
				}
				finally
				{
					object TempObj = PKCrypto;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					PKCrypto = (TElPublicKeyCrypto)TempObj;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}

		/// <summary>
		/// Copies the RSA modulus and exponent into caller buffers. If either given size is too
		/// small, both sizes are set to the needed lengths and false is returned, so a call with
		/// zero sizes measures. Non-RSA keys return false.
		/// </summary>
		public bool GetRSAParams(ref byte[] PublicModulus, ref int PublicModulusSize, ref byte[] PublicExponent, ref int PublicExponentSize)
		{
			bool Result;
			if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				var RSAKey = FKeyMaterial as TElRSAKeyMaterial;
				if (((RSAKey.PublicModulus == null) ? 0 : ((Array)RSAKey.PublicModulus).Length) > PublicModulusSize || ((RSAKey.PublicExponent == null) ? 0 : ((Array)RSAKey.PublicExponent).Length) > PublicExponentSize)
				{
					PublicModulusSize = (RSAKey.PublicModulus == null) ? 0 : ((Array)RSAKey.PublicModulus).Length;
					PublicExponentSize = (RSAKey.PublicExponent == null) ? 0 : ((Array)RSAKey.PublicExponent).Length;
					Result = false;
				}
				else
				{
					PublicModulusSize = (RSAKey.PublicModulus == null) ? 0 : ((Array)RSAKey.PublicModulus).Length;
					PublicExponentSize = (RSAKey.PublicExponent == null) ? 0 : ((Array)RSAKey.PublicExponent).Length;
					SBBufferUtils.__Global.SBMove(RSAKey.PublicModulus, 0, PublicModulus, 0, PublicModulusSize);
					SBBufferUtils.__Global.SBMove(RSAKey.PublicExponent, 0, PublicExponent, 0, PublicExponentSize);
					Result = true;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// The result depends only on the incoming PSize: 0 gives false and any other value true,
		/// once ExportPublicKey has run. A dropped exception also gives false, and non-DSA keys
		/// return false.
		/// </summary>
		public bool GetDSAParams(ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize)
		{
			if (FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
			{
				var DSA = FKeyMaterial as TElDSAKeyMaterial;
				bool Result;
				try
				{
					if (PSize == 0)
					{
						Result = false;
					}
					else
					{
						Result = true;
					}
					DSA.ExportPublicKey(ref P, 0, ref PSize, ref Q, 0, ref QSize, ref G, 0, ref GSize, ref Y, 0, ref YSize);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					{
						throw;
					}
					Result = false;
				}
				return Result;
			}
			else
			{
				return false;
			}
		}

		public bool SaveKeyToBuffer(out byte[] Buffer)
		{
			var Result = GetPrivateKey(out Buffer);
			return Result;
		}

		public bool SaveKeyToBuffer(ref byte[] Buffer, ref int Size)
		{
			var Result = GetPrivateKey(ref Buffer, ref Size);
			return Result;
		}

		/// <summary>
		/// The first call with Size 0 returns false but is used only for the size it reports.
		/// </summary>
		public byte[] SaveKeyToBuffer()
		{
			int Size = 0;
			byte[] Result = null;
			SaveKeyToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			SaveKeyToBuffer(ref Result, ref Size);
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}

		public bool GetPrivateKey(out byte[] Buffer)
		{
			int Size = -1;
			Buffer = null;
			var Result = GetPrivateKey(ref Buffer, ref Size);
			return Result;
		}

		/// <summary>
		/// Exports the private key only when the material reports SecretKey; otherwise returns
		/// false and leaves Buffer and Size alone. Size -1 makes it size and fill Buffer itself;
		/// any other Size goes straight to SaveSecret, with true returned only when Size was
		/// positive on entry. A dropped exception gives false.
		/// </summary>
		public bool GetPrivateKey(ref byte[] Buffer, ref int Size)
		{
			bool Result;
			if ((FKeyMaterial != null) ? ((FKeyMaterial as TElPublicKeyMaterial)?.SecretKey ?? false) == true : false)
			{
				try
				{
					if (Size != -1)
					{
						if (Size > 0)
						{
							Result = true;
						}
						else
						{
							Result = false;
						}
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
					}
					else
					{
						Size = 0;
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						Result = true;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					{
						throw;
					}
					Result = false;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Installs a clone of the given material, so the caller keeps its own object. RSA clones
		/// are switched to raw public key form, and PEMEncode is turned off for every clone.
		/// Algorithm identifiers are left unchanged.
		/// </summary>
		public void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
		{
			object TempObj;
			if (this.FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}
			this.FKeyMaterial = KeyMaterial.Clone() as TElPublicKeyMaterial;


			if (this.FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				(this.FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
			}
			this.FKeyMaterial.PEMEncode = false;
		}

		public TElRelativeDistinguishedName Subject { get { return this.FName; } }

		public TElPKCS7Attributes Attributes { get { return this.FAttributes; } }

		/// <summary>
		/// Encoded into the request info by BuildRequestInfo; after a load it holds the first byte
		/// of the encoded version.
		/// </summary>
		public int Version { get { return this.FVersion; } set { this.FVersion = value; } }

		public int PublicKeyAlgorithm { get { return this.GetPublicKeyAlgorithm(); } }

		public int SignatureAlgorithm { get { return this.GetSignatureAlgorithm(); } }

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier { get { return this.FAlgorithmIdentifier; } }

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithmIdentifier { get { return this.FSignatureAlgorithmIdentifier; } }

		public SBX509Ext.TElCertificateExtensions Extensions { get { return this.FExtensions; } }

		public int PublicKeySize { get { return this.GetPublicKeySize(); } }

		/// <summary>
		/// Key bits from the last load, with a leading zero BIT STRING byte removed.
		/// </summary>
		public byte[] PublicKeyBlob { get { return this.FPublicKey; } }

		public short Options { get { return this.FOptions; } set { this.FOptions = value; } }

		/// <summary>
		/// When true, Generate signs with the installed key instead of creating a new one.
		/// </summary>
		public bool PreserveKeyMaterial { get { return this.FPreserveKeyMaterial; } set { this.FPreserveKeyMaterial = value; } }

		/// <summary>
		/// CertificateIndex 0 or above routes signing through OnRemoteSign.
		/// </summary>
		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams { get { return this.FRemoteSigningParams; } }

		/// <summary>
		/// Handlers receive the hash and return the signature through the ref argument; Sign throws
		/// if the final result is empty.
		/// </summary>
		public event TSBCSRRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = (FOnRemoteSign as TSBCSRRemoteSignEvent) + value;
			}
			remove
			{
				FOnRemoteSign = (FOnRemoteSign as TSBCSRRemoteSignEvent) - value;
			}
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial { get { return this.FKeyMaterial; } }

		public int RequestSize { get { return this.GetRequestSize(); } }

		/// <summary>
		/// With Options bit 4 every entry of the passed name is re-tagged in place: the email OID
		/// gets tag 22, IA5String, and all others tag 19, PrintableString. The name is then encoded
		/// two-pass; if SaveToTag fails an empty array is returned.
		/// </summary>
		internal byte[] BuildSubjectName(SBRDN.TElRelativeDistinguishedName Name)
		{
			int i;
			if ((this.FOptions & 4) != 0)
			{
				var stop = Name.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(Name.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_EMAIL))
					{
						Name.set_Tags(i, 22);
					}
					else
					{
						Name.set_Tags(i, 19);
					}
				}
			}

			byte[] Result = SBUtils.__Global.EmptyArray();

			TElASN1ConstrainedTag Tag;
			object TempObj;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Name.SaveToTag(Tag))
				{
					i = 0;
					Tag.SaveToBuffer(ref Result, ref i);
					SBUtils.__Global.SetLength(ref Result, i);
					Tag.SaveToBuffer(ref Result, ref i);
					SBUtils.__Global.SetLength(ref Result, i);
				}
			}
			finally
			{
				TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			return Result;
		}

		/// <summary>
		/// Encodes a SEQUENCE of the algorithm identifier and a BIT STRING of the public key. RSA
		/// material is put in raw public key form first. Returns an empty array when no public key
		/// identifier exists.
		/// </summary>
		internal byte[] BuildPublicKeyInfo()
		{
			byte[][] ACLst = null;
			int OSize;
			byte[] BS = null;
			byte[] AID = null;
			byte[] Result;

			if (this.FAlgorithmIdentifier == null)
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			try
			{
				if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				{
					(FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
				}
				OSize = 0;
				this.FKeyMaterial.SavePublic(ref BS, 0, ref OSize);
				SBUtils.__Global.SetLength(ref BS, OSize);
				this.FKeyMaterial.SavePublic(ref BS, 0, ref OSize);
				SBUtils.__Global.SetLength(ref BS, OSize);
				BS = SBASN1.__Global.WriteBitString(BS);

				OSize = 0;
				this.FAlgorithmIdentifier.SaveToBuffer(ref AID, ref OSize);
				SBUtils.__Global.SetLength(ref AID, OSize);
				this.FAlgorithmIdentifier.SaveToBuffer(ref AID, ref OSize);
				SBUtils.__Global.SetLength(ref AID, OSize);

				SBUtils.__Global.SetLength(ref ACLst, 2);
				ACLst[0] = AID;
				ACLst[1] = BS;
				Result = SBASN1.__Global.WriteArraySequence(ACLst);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref BS, ref AID);
				ACLst = null;
			}
			return Result;
		}

		/// <summary>
		/// Encodes the SEQUENCE of version INTEGER, subject, public key info and [0] attributes;
		/// these are the exact bytes that Sign receives.
		/// </summary>
		internal byte[] BuildRequestInfo()
		{
			byte[][] Lst = null;
			SBUtils.__Global.SetLength(ref Lst, 4);
			Lst[0] = SBASN1.__Global.WriteInteger(this.FVersion, (byte)2);

			Lst[1] = BuildSubjectName(this.FName);
			Lst[2] = BuildPublicKeyInfo();
			Lst[3] = WriteAttributes();
			byte[] Result = SBASN1.__Global.WriteArraySequence(Lst);
			Lst = null;
			return Result;
		}

		/// <summary>
		/// Two-pass save of the signature identifier; the second pass runs only when the first
		/// reports a positive size. Returns empty when there is no identifier.
		/// </summary>
		internal byte[] BuildSignatureAlgorithm()
		{
			int D;
			byte[] Result = null;
			if (this.FSignatureAlgorithmIdentifier == null)
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			D = 0;
			this.FSignatureAlgorithmIdentifier.SaveToBuffer(ref Result, ref D);
			SBUtils.__Global.SetLength(ref Result, D);
			if (D > 0)
			{
				this.FSignatureAlgorithmIdentifier.SaveToBuffer(ref Result, ref D);
				SBUtils.__Global.SetLength(ref Result, D);
			}
			return Result;
		}

		/// <summary>
		/// BIT STRING of the current FSignature, so Sign must have run first.
		/// </summary>
		internal byte[] BuildSignatureBits()
		{
			byte[] Result = SBASN1.__Global.WriteBitString(this.FSignature);
			return Result;
		}

		/// <summary>
		/// Writes the extensions attribute into the last slot of a.Lst, which WriteAttributes grew
		/// by one. Options bit 2 picks the alternate OID. The SET holds one element: the
		/// TElExtensionWriter output for the request's extensions.
		/// </summary>
		internal static void WriteExtensionsAttribute(ref AttributeBuildState a)
		{
			TElExtensionWriter e;
			e = new SBX509Ext.TElExtensionWriter(a.Request.FExtensions, false);
			try
			{
				if ((2 & a.Request.Options) == 2)
				{

					a.TmpLst[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS);
				}
				else
				{
					a.TmpLst[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_CERT_EXTENSIONS);
				}
				SBUtils.__Global.SetLength(ref a.SetLst, 1);
				a.SetLst[0] = e.WriteExtensions();
				a.TmpLst[1] = SBASN1.__Global.WriteSet(a.SetLst);
				a.Lst[(a.Lst == null) ? 0 : ((Array)a.Lst).Length - 1] = SBASN1.__Global.WriteArraySequence(a.TmpLst);
			}
			finally
			{
				object TempObj = e;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				e = (SBX509Ext.TElExtensionWriter)TempObj;
			}
		}

		/// <summary>
		/// Shared thrower for structural failures during parsing.
		/// </summary>
		internal void ThrowInvalidData()
		{
			throw(new SBPKCS10.EElCertificateRequestError("Invalid PKCS10 data"));
		}

		/// <summary>
		/// Walks a parsed request SEQUENCE of exactly three fields: request info, signature
		/// algorithm and signature BIT STRING. The request info must be INTEGER, SEQUENCE, SEQUENCE
		/// and an optional [0] attributes field, 3 or 4 items in all. The raw request info bytes
		/// are copied from BinaryBuf into FTBS for ValidateSignature.
		/// </summary>
		internal void LoadFromRequestTree(SBASN1Tree.TElASN1ConstrainedTag Root, byte[] BinaryBuf)
		{
			if (!Root.CheckType(48, true) || Root.Count != 3)
			{
				ThrowInvalidData();
			}

			byte[] sint = null;

			try
			{
				if (!Root.GetField(0).CheckType(48, true))
				{
					ThrowInvalidData();
				}
				var it = SBASN1Tree.TElASN1CustomTag.op_Implicit(Root.GetField(0));
				// Tag 2 is INTEGER and 160 the constructed context-specific [0]; a fourth field of
				// another type, or more than four fields, is rejected.
				if ((it.Count < 3) || !it.GetField(0).CheckType(2, false) || !it.GetField(1).CheckType(48, true) || !it.GetField(2).CheckType(48, true) || (it.Count == 4 && !it.GetField(3).CheckType(160, true)) || it.Count > 4)
				{
					ThrowInvalidData();
				}
				sint = SBASN1Tree.TElASN1CustomTag.op_Implicit(it.GetField(0)).Content;

				if (((sint == null) ? 0 : ((Array)sint).Length) > 0)
				{
					// Only the first content byte becomes the version: content 00 gives 0, and a
					// longer integer is cut to its first byte.
					this.FVersion = sint[0];
				}
				else
				{
					this.FVersion = 0;
				}
				this.FName.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(it.GetField(1)), false);
				var asometag = SBASN1Tree.TElASN1CustomTag.op_Implicit(it.GetField(2));
				if (asometag.Count != 2)
				{
					ThrowInvalidData();
				}
				if (!asometag.GetField(0).CheckType(48, true))
				{
					ThrowInvalidData();
				}
				if (!asometag.GetField(1).CheckType(3, false))
				{
					ThrowInvalidData();
				}
				sint = SBASN1Tree.TElASN1CustomTag.op_Implicit(asometag.GetField(1)).Content;

				// A leading zero is the BIT STRING unused-bits byte and is removed, so content 00
				// A1 B2 becomes A1 B2; a nonzero first byte is left in place.
				if (((sint == null) ? 0 : ((Array)sint).Length) > 0 ? sint[0] == 0 : false)
				{
					sint = SBBufferUtils.__Global.CloneArray(sint, 1, (sint == null) ? 0 : ((Array)sint).Length - 1);
				}

				object TempObj;
				if (FAlgorithmIdentifier != null)
				{
					TempObj = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}

				// The previous identifier is freed before CreateFromTag builds one from the key
				// info's algorithm SEQUENCE.
				FAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(asometag.GetField(0)));
				if (FKeyMaterial != null)
				{
					TempObj = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
				}

				// Public-only key material is rebuilt from the key bits and identifier; it is null
				// for unrecognised algorithms.
				this.FKeyMaterial = CreateKeyMaterial(sint, FAlgorithmIdentifier);
				this.FPublicKey = SBBufferUtils.__Global.CloneArray(sint);

				// Attributes are parsed into FAttributes first and then scanned for extension
				// requests.
				if (it.Count == 4)
				{
					SBPKCS7Utils.__Global.ProcessAttributes(it.GetField(3), this.FAttributes);
					ProcessAttributes();
				}

				// TagOffset and TagSize locate the request info element within BinaryBuf, so FTBS
				// holds the same bytes the signer covered.
				SBUtils.__Global.SetLength(ref this.FTBS, (int)Root.GetField(0).TagSize);
				SBBufferUtils.__Global.SBMove(BinaryBuf, (int)Root.GetField(0).TagOffset, this.FTBS, 0, (this.FTBS == null) ? 0 : ((Array)this.FTBS).Length);

				if (!Root.GetField(1).CheckType(48, true))
				{
					ThrowInvalidData();
				}

				if (FSignatureAlgorithmIdentifier != null)
				{
					TempObj = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FSignatureAlgorithmIdentifier = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempObj;
				}

				FSignatureAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Root.GetField(1)));
				if (!Root.GetField(2).CheckType(3, false))
				{
					ThrowInvalidData();
				}
				sint = SBASN1Tree.TElASN1CustomTag.op_Implicit(Root.GetField(2)).Content;

				// Same unused-bits stripping for the signature BIT STRING.
				if (((sint == null) ? 0 : ((Array)sint).Length) > 0 ? sint[0] == 0 : false)
				{
					sint = SBBufferUtils.__Global.CloneArray(sint, 1, (sint == null) ? 0 : ((Array)sint).Length - 1);
				}
				this.FSignature = SBBufferUtils.__Global.CloneArray(sint);

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref sint);
			}
		}

		/// <summary>
		/// Sixteen random bytes, matching the 16 added in the PVK size check and written as
		/// saltlen.
		/// </summary>
		internal static byte[] GenerateSalt()
		{
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 16);
			SBRandom.__Global.SBRndGenerate(ref Result, (Result == null) ? 0 : ((Array)Result).Length);
			return Result;
		}

		/// <summary>
		/// RC4 output goes to BufOut and is copied back over Buffer, so Buffer is encrypted in
		/// place with its length unchanged.
		/// </summary>
		internal static void EncryptWithRC4(byte[] Key, ref byte[] Buffer)
		{
			SBRC4.TRC4Context ctx;
			byte[] BufOut;
			ctx = new SBRC4.TRC4Context();
			BufOut = null;
			SBRC4.__Global.Initialize(ref ctx, Key);
			SBRC4.__Global.Encrypt(ref ctx, Buffer, ref BufOut, (uint)((Buffer == null) ? 0 : ((Array)Buffer).Length));
			SBBufferUtils.__Global.SBMove(BufOut, 0, Buffer, 0, (Buffer == null) ? 0 : ((Array)Buffer).Length);
			SBUtils.__Global.ReleaseArray(ref BufOut);
		}

		/// <summary>
		/// Version number encoded into and read from the request info.
		/// </summary>
		internal int FVersion;

		internal short FOptions;

		internal bool FPreserveKeyMaterial;

		/// <summary>
		/// Encoding as last loaded or generated; every Save method outputs these bytes.
		/// </summary>
		internal byte[] FSource;

		internal SBRDN.TElRelativeDistinguishedName FName;

		internal SBPKCS7Utils.TElPKCS7Attributes FAttributes;

		/// <summary>
		/// Key bits from the last parse, exposed as PublicKeyBlob.
		/// </summary>
		internal byte[] FPublicKey;

		/// <summary>
		/// Owned; freed before every replacement and in Destroy.
		/// </summary>
		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithmIdentifier;

		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FAlgorithmIdentifier;

		internal byte[] FSignature;

		internal SBX509Ext.TElCertificateExtensions FExtensions;

		/// <summary>
		/// Owned key material: after Generate it keeps the private part, after a plain request load
		/// only the public key.
		/// </summary>
		internal SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;

		/// <summary>
		/// Raw request info from the last load; ValidateSignature checks the signature against it.
		/// </summary>
		internal byte[] FTBS;

		/// <summary>
		/// Owned remote signing settings; CertificateIndex is -1 by default.
		/// </summary>
		internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;

		/// <summary>
		/// Backing delegate for OnRemoteSign; null when no handler is attached.
		/// </summary>
		internal TSBCSRRemoteSignEvent FOnRemoteSign;

	}
}
