/*
 * Implements the server side of a time-stamp exchange, alongside a second mode for a separate
 * timestamp request form. ProcessRequest must run first: it decodes a raw, Base64 or
 * Unicode-Base64 request and fills the server's fields with the message imprint, policy, nonce,
 * certificate-request flag and the choice between the two modes. CreateReply then reads those
 * fields and the caller-set serial number and time in TSPInfo. It signs with the first certificate
 * in Certificates that has a private key, raising OnBeforeSign and OnAfterSign around the signing
 * step. In timestamp mode the signed token is wrapped with a status, and in the second mode the
 * signed data is returned as Base64 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBBufferUtils;
using SBCMS;
using SBConstants;
using SBCustomCertStorage;
using SBEncoding;
using SBLists;
using SBPEM;
using SBPKCS7Utils;
using SBRandom;
using SBStreams;
using SBTSPCommon;
using SBUtils;

using SBX509Ext;

namespace SBTSPServer
{
	#region External

	/// <summary>
	/// Raised by CreateReply once the signature is added to the message but before it is computed,
	/// so a handler can still adjust the CMS message that is about to be signed.
	/// </summary>
	public delegate void TSBTSPServerBeforeSignEvent(object Sender, SBCMS.TElSignedCMSMessage CMS);

	/// <summary>
	/// Raised right after the signature is computed and before the message is saved into the reply.
	/// </summary>
	public delegate void TSBTSPServerAfterSignEvent(object Sender, SBCMS.TElSignedCMSMessage CMS);

	#endregion

	#region Internal
	/// <summary>
	/// Time-stamp details the server writes into its token; the caller sets serial number, time and
	/// accuracy, and ProcessRequest fills in the nonce and hash algorithm from the request.
	/// </summary>
	public class TElServerTSPInfo : SBTSPCommon.TElTSPInfo
	{
		/// <summary>
		/// Hash algorithm code looked up from the imprint's algorithm identifier in ProcessRequest;
		/// CreateReply uses it as the signature's digest algorithm.
		/// </summary>
		protected internal int FHashAlgorithm;

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not alter the nonce written
		/// into the token.
		/// </summary>
		protected internal void SetNonce(byte[] N)
		{
			FNonce = SBBufferUtils.__Global.CloneArray(N);
		}

		/// <summary>
		/// The getter hands out the internal array itself, while the setter stores a copy.
		/// </summary>
		public override byte[] Nonce
		{
			get
			{
				return FNonce;
			}

			set
			{
				this.SetNonce(value);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}

		public System.DateTime Time
		{
			get
			{
				return FTime;
			}

			set
			{
				FTime = value;
			}
		}

		public int AccuracySec
		{
			get
			{
				return FAccuracySec;
			}

			set
			{
				FAccuracySec = value;
			}
		}

		public int AccuracyMilli
		{
			get
			{
				return FAccuracyMilli;
			}

			set
			{
				FAccuracyMilli = value;
			}
		}

		public int AccuracyMicro
		{
			get
			{
				return FAccuracyMicro;
			}

			set
			{
				FAccuracyMicro = value;
			}
		}

		/// <summary>
		/// Read-only here; CreateTSTInfo writes it only when both this value is non-null and
		/// TSANameSet is true.
		/// </summary>
		public override SBX509Ext.TElGeneralName TSAName
		{
			get
			{
				return FTSAName;
			}
		}

		public override SBTSPCommon.TElTSPInfo.MetaClass GetMetaClass()
		{
			return TElServerTSPInfo.MetaClass.Instance;
		}

		/// <summary>
		/// Factory that lets the base class's metaclass machinery report and create this
		/// server-side subtype.
		/// </summary>
		public class MetaClass : SBTSPCommon.TElTSPInfo.MetaClass
		{
			public static readonly TElServerTSPInfo.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElServerTSPInfo.MetaClass();
			}

			protected internal MetaClass()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElServerTSPInfo);
			}

			public override object CreateInstance()
			{
				return new TElServerTSPInfo();
			}
		}
	}

	#endregion
	/// <summary>
	/// Holds per-request state between ProcessRequest and CreateReply, so one instance handles one
	/// request at a time: each ProcessRequest call overwrites the fields the previous request left
	/// behind.
	/// </summary>
	public class TElCustomTSPServer : SBTSPCommon.TElTSPClass
	{
		#region Internal
		protected internal SBCMS.TElSignedCMSMessage FSigner;

		protected internal bool FCertReq;

		/// <summary>
		/// Full encoded messageImprint sequence from the request, copied into the token unchanged.
		/// </summary>
		protected internal byte[] FMessageImprint;

		/// <summary>
		/// Requested policy already encoded as a tagged OID; when empty, FDefaultPolicy is encoded
		/// and used instead.
		/// </summary>
		protected internal byte[] FReqPolicy;

		/// <summary>
		/// Raw OID content bytes without tag or length; CreateTSTInfo adds the tag 6 header.
		/// </summary>
		protected internal byte[] FDefaultPolicy;

		protected internal bool FIncludeNonce;

		protected internal int FPKIFailureInfo;

		protected internal TElServerTSPInfo FTSPInfo;

		/// <summary>
		/// Reference to caller-owned storage; Destroy only drops it and never frees it.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertificates;

		protected internal bool FIsAuthenticode;

		/// <summary>
		/// Content of the inner octet string from a request in the second mode, which is signed
		/// as-is.
		/// </summary>
		protected internal byte[] FAuthenticodeBinary;

		protected internal bool FProduceTspTokenOnly;

		protected internal TSBTSPServerBeforeSignEvent FOnBeforeSign;

		protected internal TSBTSPServerAfterSignEvent FOnAfterSign;

		protected internal void DoBeforeSign(SBCMS.TElSignedCMSMessage CMS)
		{
			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, CMS);
			}
		}

		protected internal void DoAfterSign(SBCMS.TElSignedCMSMessage CMS)
		{
			if (FOnAfterSign != null)
			{
				FOnAfterSign(this, CMS);
			}
		}

		/// <summary>
		/// Builds the encoded TSTInfo sequence in this order: version 1, policy, imprint, serial,
		/// time, optional accuracy, optional nonce, optional TSA name. The accuracy sequence is
		/// built first into X because X is reused later for the TSA name.
		/// </summary>
		protected internal byte[] CreateTSTInfo()
		{
			byte[] result;
			byte[] X = null;
			byte[] V;
			int I;
			SBLists.TElByteArrayList L;
			SBASN1Tree.TElASN1SimpleTag UV;
			object tmpObject = null;
			// Accuracy is an inner sequence with seconds as a plain integer and milliseconds and
			// microseconds under context tags 128 and 129.
			if (FTSPInfo.AccuracySet)
			{
				L = new SBLists.TElByteArrayList();
				L.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracySec, (Byte)(2)));
				L.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracyMilli, (Byte)(128)));
				L.Add(SBASN1.__Global.WriteInteger(FTSPInfo.AccuracyMicro, (Byte)(129)));
				X = SBASN1.__Global.WriteListSequence(L);

				tmpObject = L;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				L = (SBLists.TElByteArrayList)(tmpObject);
			}
			L = new SBLists.TElByteArrayList();
			// Version is always 1.
			L.Add(SBASN1.__Global.WriteInteger(1, (Byte)(2)));
			byte[] tempArray1 = FReqPolicy;
			if ((tempArray1 != null) && (((System.Array)tempArray1).Length > 0))
			{
				L.Add(FReqPolicy);
			}
			else
			{
				// FReqPolicy is stored already tagged, but the default is raw content, so only the
				// default needs wrapping as an OID.
				L.Add(SBASN1.__Global.WritePrimitive(6, FDefaultPolicy));
			}
			L.Add(FMessageImprint);
			V = FTSPInfo.SerialNumber;
			L.Add(SBASN1.__Global.WriteInteger(V, (Byte)(2)));
			L.Add(SBASN1.__Global.WriteGeneralizedTime(FTSPInfo.Time));
			if (FTSPInfo.AccuracySet)
			{
				L.Add(X);
			}
			if (FIncludeNonce)
			{
				// Writes the request's nonce content bytes under tag 2 unchanged, so for content
				// 01 02 the output is 02 02 01 02, the same bytes the client sent.
				L.Add(SBASN1.__Global.WritePrimitive(2, FTSPInfo.Nonce));
			}
			if ((FTSPInfo.TSAName != null) && FTSPInfo.TSANameSet)
			{
				UV = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
				try
				{
					FTSPInfo.TSAName.SaveToTag(UV);
					// Two-pass sizing: the first SaveToBuffer on a zero-length buffer reports the
					// needed length in I, and the second fills a buffer of that length.
					I = 0;
					SBUtils.__Global.SetLength(ref X, I);
					UV.SaveToBuffer(ref X, ref I);
					SBUtils.__Global.ReleaseArray(ref X);
					SBUtils.__Global.SetLength(ref X, I);
					UV.SaveToBuffer(ref X, ref I);
					SBUtils.__Global.SetLength(ref X, I);
					V = X;
					// Wraps the encoded general name in the context tag 160 so it is written as an
					// explicit tagged field.
					X = SBASN1.__Global.WritePrimitive(160, X);
					SBUtils.__Global.ReleaseArray(ref V);
					L.Add(X);
				}
				finally
				{
					tmpObject = UV;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					UV = (SBASN1Tree.TElASN1SimpleTag)(tmpObject);
				}
			}
			// The list is freed after encoding; the returned array is the only output.
			byte[] ResultV1 = SBASN1.__Global.WriteListSequence(L);

			tmpObject = L;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			L = (SBLists.TElByteArrayList)(tmpObject);
			return ResultV1;
		}

		/// <summary>
		/// Parses a request and returns 0 when it is usable, in either mode, and -1 otherwise.
		/// Structural mismatches leave -1 rather than throwing. As a side effect it sets
		/// FIsAuthenticode, FMessageImprint, FReqPolicy, the nonce, FIncludeNonce and FCertReq.
		/// </summary>
		protected internal int ProcessRequest(byte[] Request)
		{
			TElCustomTSPServer This = this;
			SBASN1Tree.TElASN1ConstrainedTag A, B, C;
			SBASN1Tree.TElASN1SimpleTag D;
			int E, INDEX;
			byte[] U = null;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !(SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			// Picks the input form in this order: Unicode Base64 first, then plain Base64,
			// otherwise the bytes are taken as raw encoded data.
			try
			{
				byte[] tempArray2 = Request;
				int tempInt1;
				if (Request != null)
					tempInt1 = ((System.Array)tempArray2).Length;
				else
					tempInt1 = 0;
				// Passed by reference to the decoders, which report the decoded length in it; U is
				// then trimmed to that length.
				int _Length = tempInt1;
				{
					byte[] tempArray3 = Request;
					int tempInt2 = 0;
					byte[] tempArray4 = Request;
					int tempInt3;
					if (Request != null)
						tempInt3 = ((System.Array)tempArray4).Length;
					else
						tempInt3 = 0;
					if (SBPEM.__Global.IsBase64UnicodeSequence(tempArray3, tempInt2, tempInt3))
					{
						byte[] tempArray5 = Request;
						int tempInt4;
						if (Request != null)
							tempInt4 = ((System.Array)tempArray5).Length;
						else
							tempInt4 = 0;
						SBUtils.__Global.SetLength(ref U, tempInt4);
						SBEncoding.__Global.Base64UnicodeDecode(Request, ref U, ref _Length);
						SBUtils.__Global.SetLength(ref U, _Length);
					}
					else
					{
						byte[] tempArray6 = Request;
						int tempInt5 = 0;
						byte[] tempArray7 = Request;
						int tempInt6;
						if (Request != null)
							tempInt6 = ((System.Array)tempArray7).Length;
						else
							tempInt6 = 0;
						if (SBPEM.__Global.IsBase64Sequence(tempArray6, tempInt5, tempInt6))
						{
							byte[] tempArray8 = Request;
							int tempInt7;
							if (Request != null)
								tempInt7 = ((System.Array)tempArray8).Length;
							else
								tempInt7 = 0;
							SBUtils.__Global.SetLength(ref U, tempInt7);
							SBEncoding.__Global.Base64Decode(Request, ref U, ref _Length);
							SBUtils.__Global.SetLength(ref U, _Length);
						}
						else
						{
							U = SBBufferUtils.__Global.CloneArray(Request);
						}
					}
				}
				INDEX = -1;
				// Reset before parsing so a failed or partial parse does not reuse the previous
				// request's flags.
				FCertReq = false;
				FIncludeNonce = false;
				try
				{
					A = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
					try
					{
						try
						{
							// A return of -1 means the buffer did not load, which leaves INDEX at
							// -1.
							E = A.LoadFromBufferSingle(U);
							if (E != (-1))
							{
								if (A.Count > 0)
								{
									C = SBASN1Tree.TElASN1CustomTag.op_Implicit(A.GetField(0));
									if ((C != null) && C.IsConstrained)
									{
										if (C.Count >= 2)
										{
											// The first field of the outer sequence decides the
											// mode: the timestamp-request OID selects the second
											// mode, and anything else is treated as a regular
											// time-stamp request.
											FIsAuthenticode = false;
											D = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(0));
											if (((D != null) && !D.IsConstrained) && (D.TagId == 6))
											{
												if (SBBufferUtils.__Global.CompareContent(D.Content, SBTSPCommon.__Global.SB_TSP_OID_AUTHENTICODE_TIMESTAMP))
												{
													FIsAuthenticode = true;
												}
											}
											if (FIsAuthenticode)
											{
												// Expects a nested sequence holding the data OID
												// followed by a wrapper whose first element is an
												// octet string, and keeps that octet string's
												// content as the data to sign.
												B = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(1));
												if ((B != null) && B.IsConstrained)
												{
													D = SBASN1Tree.TElASN1CustomTag.op_Implicit(B.GetField(0));
													if ((D != null) && !D.IsConstrained)
													{
														if (D.TagId == 6)
														{
															if (SBBufferUtils.__Global.CompareContent(D.Content, SBTSPCommon.__Global.SB_TSP_OID_PKCS7_DATA))
															{
																B = SBASN1Tree.TElASN1CustomTag.op_Implicit(B.GetField(1));
																if (B != null)
																{
																	D = SBASN1Tree.TElASN1CustomTag.op_Implicit(B.GetField(0));
																	if ((D != null) && !D.IsConstrained && (D.TagId == 4))
																	{
																		FAuthenticodeBinary = D.Content;
																		INDEX = 0;
																	}
																}
															}
														}
													}
												}
											}
											else
											{
												// Regular request: the first field must be integer
												// version 1 and the second the messageImprint
												// sequence.
												D = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(0));
												if (((D != null) && !D.IsConstrained) && (D.TagId == 2))
												{
													if (SBASN1Tree.__Global.ASN1ReadInteger(D) == 1)
													{
														B = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(1));
														if ((B != null) && B.IsConstrained)
														{
															E = 0;
															// The same two-pass sizing as in CreateTSTInfo, here
															// keeping the whole imprint sequence, including the
															// algorithm and hash, as encoded bytes.
															SBUtils.__Global.SetLength(ref FMessageImprint, E);
															B.SaveToBuffer(ref FMessageImprint, ref E);
															SBUtils.__Global.SetLength(ref FMessageImprint, E);
															B.SaveToBuffer(ref FMessageImprint, ref E);
															SBUtils.__Global.SetLength(ref FMessageImprint, E);

															B = SBASN1Tree.TElASN1CustomTag.op_Implicit(B.GetField(0));
															if ((B != null) && B.IsConstrained)
															{
																D = SBASN1Tree.TElASN1CustomTag.op_Implicit(B.GetField(0));
																if (((D != null) && !D.IsConstrained) && (D.TagId == 6))
																{
																	FTSPInfo.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(D.Content);
																	// An unknown algorithm OID makes the whole request
																	// fail with -1.
																	if (FTSPInfo.FHashAlgorithm != 65535)
																	{
																		// From field 2 on, the optional policy, nonce and
																		// certReq fields are read in that fixed order. Each
																		// field found advances INDEX, so a missing field
																		// lets the next check test the same element.
																		INDEX = 2;
																		SBUtils.__Global.SetLength(ref FReqPolicy, 0);
																		D = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(INDEX));
																		if (((D != null) && !D.IsConstrained) && (D.TagId == 6))
																		{
																			E = 0;
																			// Stored re-encoded as a tagged OID so CreateTSTInfo
																			// can add it without wrapping.
																			FReqPolicy = SBASN1.__Global.WritePrimitive(6, D.Content);
																			INDEX = INDEX + 1;
																			D = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(INDEX));
																		}

																		if (((D != null) && !D.IsConstrained) && (D.TagId == 2))
																		{
																			FTSPInfo.SetNonce(D.Content);
																			FIncludeNonce = true;
																			INDEX = INDEX + 1;
																			D = SBASN1Tree.TElASN1CustomTag.op_Implicit(C.GetField(INDEX));
																		}
																		FCertReq = false;
																		if (((D != null) && !D.IsConstrained) && (D.TagId == 1))
																		{
																			// certReq is read as an integer, so any positive
																			// value counts as true.
																			FCertReq = SBASN1Tree.__Global.ASN1ReadInteger(D) > 0;
																		}

																		// INDEX was only a field cursor here; it is reset to
																		// 0 to signal success.
																		INDEX = 0;
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
						catch (System.Exception _E)
						{
							// An exception is rethrown only when the default handler asks for it;
							// otherwise parsing stops and the current INDEX is returned.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(_E, This.InternalObjectID))
							{
								throw;
							}
						}
					}
					finally
					{
						object tmpObject = A;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						A = (SBASN1Tree.TElASN1ConstrainedTag)(tmpObject);
					}
				}
				catch (System.Exception _E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(_E, This.InternalObjectID))
					{
						throw;
					}
				}
				return INDEX;
			}
			finally
			{
				// The decoded copy is released on every exit path, including exceptions.
				SBUtils.__Global.ReleaseArray(ref U);
			}
		}

		/// <summary>
		/// Signs and encodes the response into Reply. It returns false without touching Reply when
		/// no certificate has a private key. ServerResult and FailureInfo are used only in the
		/// regular mode's status wrapper.
		/// </summary>
		protected internal bool CreateReply(int ServerResult, int FailureInfo, ref byte[] Reply)
		{
			TElCustomTSPServer This = this;
			byte[] R = null;
			byte[] X = null;
			SBLists.TElByteArrayList L;
			byte[] TSTInfo = null;
			int CertIndex, INDEX;
			bool ResultV1;
			SBCMS.TElCMSSignature S;
			System.IO.MemoryStream STream;
			SBCustomCertStorage.TElCustomCertStorage CertStorage;
			object tmpObject = null;

			try
			{
				ResultV1 = false;
				CertIndex = -1;
				if (SBUtils.__Global.IsAlive(This.Certificates))
				{
					// The first certificate with a private key becomes the signer; the rest of the
					// storage is still offered to Sign.
					for (INDEX = 0; INDEX <= ((This.Certificates.Count - 1)); INDEX++)
					{
						if (This.Certificates[INDEX].PrivateKeyExists)
						{
							CertIndex = INDEX;
							break;
						}
					}
				}

				if (CertIndex == (-1))
				{
					return ResultV1;
				}
				else
				{
					// Second mode: the stored octet string content is signed as data, and the
					// saved message is returned as Base64 text followed by CRLF instead of raw
					// encoding.
					if (FIsAuthenticode)
					{
						FSigner.ContentType = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
						FSigner.CreateNew(FAuthenticodeBinary, 0, (FAuthenticodeBinary != null) ? FAuthenticodeBinary.Length : 0);
						S = FSigner[FSigner.AddSignature()];
						S.SigningTime = FTSPInfo.Time;
						S.FingerprintAlgorithm = 28932;
						// This mode always sets flag 16 and passes the whole storage to Sign,
						// whatever FCertReq holds.
						S.SigningOptions |= 16;
						This.DoBeforeSign(FSigner);
						S.Sign(This.Certificates[CertIndex], This.Certificates);
						This.DoAfterSign(FSigner);

						STream = new System.IO.MemoryStream();
						try
						{
							FSigner.Save(STream);
							SBStreams.__Global.StreamSetPosition(STream, 0);
							Reply = SBStreams.__Global.StreamReadAll(STream);
						}
						finally
						{
							tmpObject = STream;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							STream = (System.IO.MemoryStream)(tmpObject);
						}
						if ((Reply != null) && (Reply.Length > 0))
						{
							Reply = 
								SBUtils.__Global.BytesOfString
								(
									SBEncoding.__Global.Base64EncodeString(SBUtils.__Global.StringOfBytes(Reply), true) +
									"\r\n"
								);
						}
					}
					else
					{
						// CreateTSTInfo relies on the fields ProcessRequest filled, so calling
						// this without a successful ProcessRequest signs stale or empty imprint
						// data.
						byte[] tempArray9 = TSTInfo = This.CreateTSTInfo();
						SBUtils.__Global.SetLength(ref R, 0);
						SBUtils.__Global.SetLength(ref Reply, 0);
						FSigner.CreateNew(tempArray9, 0, (tempArray9 != null) ? tempArray9.Length : 0);
						FSigner.ContentType = (byte[])SBConstants.__Global.SB_OID_TSTINFO;
						FSigner.UseUndefSize = false;

						S = FSigner[FSigner.AddSignature()];
						S.SigningTime = FTSPInfo.Time;
						S.FingerprintAlgorithm = 28932;
						S.ContentType = (byte[])SBConstants.__Global.SB_OID_TSTINFO;
						S.SigningOptions = 66743;
						// Flag 16 and the certificate storage passed to Sign follow the request's
						// certReq value, so with certReq false only the signing certificate is
						// used.
						if (FCertReq)
						{
							S.SigningOptions |= 16;
							CertStorage = This.Certificates;
						}
						else
						{
							S.SigningOptions &= ~16;
							CertStorage = null;
						}
						// When the request's hash code equals 32767, a fixed default digest is
						// used; otherwise the request's algorithm is also the signature digest.
						if (FTSPInfo.FHashAlgorithm != 32767)
							S.DigestAlgorithm = FTSPInfo.FHashAlgorithm;
						else
							S.DigestAlgorithm = 28929;
						// Flag 8 is set only for times outside the range from 1950 up to, but not
						// including, 2050.
						if ((FTSPInfo.Time >= new System.DateTime(2050, 1, 1)) || (FTSPInfo.Time < new System.DateTime(1950, 1, 1)))
						{
							S.SigningOptions |= 8;
						}
						STream = new System.IO.MemoryStream();
						try
						{
							This.DoBeforeSign(FSigner);
							S.Sign(This.Certificates[CertIndex], CertStorage);
							This.DoAfterSign(FSigner);
							FSigner.Save(STream);
							SBStreams.__Global.StreamSetPosition(STream, 0);
							R = SBStreams.__Global.StreamReadAll(STream);
						}
						finally
						{
							tmpObject = STream;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							STream = (System.IO.MemoryStream)(tmpObject);
						}

						// With ProduceTspTokenOnly set, the bare signed token is returned without
						// the status wrapper.
						if (FProduceTspTokenOnly)
						{
							Reply = SBBufferUtils.__Global.CloneArray(R);
							ResultV1 = true;
							return ResultV1;
						}

						L = new SBLists.TElByteArrayList();
						try
						{
							// Status sequence: integer status, then failure info as a bit string
							// over four big-endian bytes, for example 4 becomes 00 00 00 04.
							L.Add(SBASN1.__Global.WriteInteger(ServerResult, (Byte)(2)));
							L.Add(SBASN1.__Global.WriteBitString(SBBufferUtils.__Global.GetByteArrayFromDWordBE((UInt32)(FailureInfo))));
							X = SBASN1.__Global.WriteListSequence(L);
						}
						finally
						{
							tmpObject = L;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							L = (SBLists.TElByteArrayList)(tmpObject);
						}

						// The final reply is a sequence of the status sequence followed by the
						// signed token.
						L = new SBLists.TElByteArrayList();
						try
						{
							L.Add(X);
							L.Add(R);
							X = SBASN1.__Global.WriteListSequence(L);
						}
						finally
						{
							tmpObject = L;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							L = (SBLists.TElByteArrayList)(tmpObject);
						}

						Reply = SBBufferUtils.__Global.CloneArray(X);
					}
					ResultV1 = true;
					return ResultV1;
				}
			}
			finally
			{
				// Intermediate buffers are released on every exit; Reply was assigned a copy, so
				// releasing them does not affect it.
				SBUtils.__Global.ReleaseArrays(ref R, ref X, ref TSTInfo);
				L = null;
			}
		}

		protected internal void SetCertificates(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			// Only the reference is stored; the storage is neither copied nor owned.
			if ((object)FCertificates != (object)Value)
			{
				FCertificates = Value;
			}
		}

		protected internal void SetDefaultPolicy(byte[] V)
		{
			FDefaultPolicy = SBBufferUtils.__Global.CloneArray(V);
		}
		#endregion
		#region Public

		/// <summary>
		/// The owner argument is not used here; the signer and info objects live until Destroy.
		/// </summary>
		public TElCustomTSPServer(SBBaseClasses.TSBComponentBase AOwner)
		{
			FTSPInfo = new TElServerTSPInfo();
			FSigner = new SBCMS.TElSignedCMSMessage();
			FDefaultPolicy = SBUtils.__Global.BytesOfString("");
			FProduceTspTokenOnly = false;
			FIsAuthenticode = false;
		}

		public TElCustomTSPServer() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}

		/// <summary>
		/// Frees the objects this instance created and releases the request buffers, but leaves the
		/// certificate storage alone because the caller owns it.
		/// </summary>
		public override void Destroy()
		{
			object tmpObject = null;
			tmpObject = FTSPInfo;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FTSPInfo = (TElServerTSPInfo)(tmpObject);
			tmpObject = FSigner;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FSigner = (SBCMS.TElSignedCMSMessage)(tmpObject);
			SBUtils.__Global.ReleaseArrays(ref FMessageImprint, ref FReqPolicy, ref FDefaultPolicy, ref FAuthenticodeBinary);
			FCertificates = null;
			base.Destroy();
		}

		public TElServerTSPInfo TSPInfo
		{
			get
			{
				return FTSPInfo;
			}
		}

		public byte[] DefaultPolicy
		{
			get
			{
				return FDefaultPolicy;
			}
            set
            {
                this.SetDefaultPolicy(value);
            }
		}

		/// <summary>
		/// Valid only after ProcessRequest and reflects the last request parsed.
		/// </summary>
		public bool IsAuthenticode
		{
			get
			{
				return FIsAuthenticode;
			}
		}

		/// <summary>
		/// Returns the internal encoded imprint from the last parsed request without copying it.
		/// </summary>
		public byte[] MessageImprint
		{
			get
			{
				return FMessageImprint;
			}
		}

		public bool ProduceTspTokenOnly
		{
			get
			{
				return FProduceTspTokenOnly;
			}

			set
			{
				FProduceTspTokenOnly = value;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}

			set
			{
				this.SetCertificates(value);
			}
		}

		#region Events
		/// <summary>
		/// Handlers are combined in a multicast delegate and run in the order they were added.
		/// </summary>
		public event TSBTSPServerBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBTSPServerBeforeSignEvent)System.Delegate.Combine(FOnBeforeSign, value);
			}

			remove
			{
				FOnBeforeSign = (TSBTSPServerBeforeSignEvent)System.Delegate.Remove(FOnBeforeSign, value);
			}

		}

		public event TSBTSPServerAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBTSPServerAfterSignEvent)System.Delegate.Combine(FOnAfterSign, value);
			}

			remove
			{
				FOnAfterSign = (TSBTSPServerAfterSignEvent)System.Delegate.Remove(FOnAfterSign, value);
			}

		}
		#endregion
		#endregion
	}
}
