/*
 * Parses a public key held in a byte buffer into this key object's fields. ParsePublicKey first
 * clears every key, comment and certificate field, then picks a reader by how the buffer starts.
 * An IETF begin marker goes to ParsePublicKeyIETF and a PEM begin marker goes to
 * ParsePublicKeyPEM. Otherwise the SSH1 reader is tried, and if that fails the buffer is read as a
 * single text line: an identifier, a base64 blob, then an optional comment. The identifier sets
 * FAlgorithm, plus FCurveID or FMLParamSet where relevant, and these choose the per-algorithm blob
 * parser or ParseSSHCert. ParsePublicKeyPEM decodes the PEM body and reads it as an RSA public
 * key.
 */
namespace SBSSHKeyStorage
{
	using SBUtils;
	using System;
	using SBSSHConstants;

	public partial class TElSSHKey :
		SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Returns true when the first Size bytes of Buffer hold a public key this class can read.
		/// The outcome is also stored in FIsPublic once the format checks have begun.
		/// </summary>
		protected internal bool ParsePublicKey(byte[] Buffer, int Size)
		{
			int PubEnd;
			int I;
			int J;
			int LastPos;
			byte[] PubBytes = null;
			byte[] LastLF = null;
			// All parsed state is reset before any format check, so a failed parse never leaves
			// fields from an earlier key behind. Every branch below relies on these defaults.
			SBUtils.__Global.SetLength(ref this.FKeyBlob, 0);
			SBUtils.__Global.SetLength(ref this.FPublicKeyBlob, 0);
			this.FIsPrivate = false;
			this.FIsPublic = false;
			// 65535 is the reset value of FAlgorithm, and it is written back whenever the
			// identifier is not recognised.
			this.FAlgorithm = 65535;
			SBUtils.__Global.SetLength(ref this.FComment, 0);
			SBUtils.__Global.SetLength(ref this.FSubject, 0);
			this.FCertPrincipals.Clear();
			this.FCertSerialNumber = 0;
			this.FCertIdentifier = SBUtils.__Global.EmptyArray();
			this.FCertValidFrom = SBDateUtils.__Global.EmptyDateTime();
			this.FCertValidTo = SBDateUtils.__Global.EmptyDateTime();
			this.FCertKeyAlg = SBUtils.__Global.EmptyArray();
			this.FCertBody = SBUtils.__Global.EmptyArray();
			this.FCertCriticalOptions.Clear();
			this.FCertExtensions.Clear();
			this.FCertSignatureValid = false;
			this.FHeaders.Clear();
			
			if (this.FCert != null)
			{
				// FreeAndNil takes an object by reference, so the certificate goes through a local
				// variable. The cast then writes the resulting null back into FCert.
				object CertObj = this.FCert;
				SBUtils.__Global.FreeAndNil(ref CertObj);
				this.FCert = (SBX509.TElX509Certificate)CertObj;
			}

			bool Result_ = false;
			// Buffers shorter than DSS_ID_SPACE are rejected before the try block, so the finally
			// below does not run. FIsPublic stays false from the reset above.
			if (Size < (SBSSHConstants.__Global.DSS_ID_SPACE != null ? SBSSHConstants.__Global.DSS_ID_SPACE.Length : 0)) 
			{
				return Result_;
			}

			bool ParseKeyCertificate;
			ParseKeyCertificate = false;
			// The finally copies Result_ into FIsPublic. It runs on every return inside this
			// block, including the early failure returns.
			try 
			{
				// CompareMem checks only a prefix of Buffer, as long as the constant. If two
				// identifiers share a prefix, whichever is tested first wins, so the order of
				// these tests matters.
				if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.BEGIN_MARKER, 0, SBSSHConstants.__Global.BEGIN_MARKER != null ? SBSSHConstants.__Global.BEGIN_MARKER.Length : 0))
				{
					Result_ = ParsePublicKeyIETF(Buffer, Size);
					return Result_;
				} 
				else if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.BEGIN_MARKER_PEM, 0, SBSSHConstants.__Global.BEGIN_MARKER_PEM != null ? SBSSHConstants.__Global.BEGIN_MARKER_PEM.Length : 0))
				{
					Result_ = ParsePublicKeyPEM(Buffer, Size);
					return Result_;
				} 
				else if (ParsePublicKeySSH1(Buffer, Size))
				{
					Result_ = true;
					return Result_;
				} 
				else
				{
					//OpenSSH
					this.FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
					if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_RSA_CERT01_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_RSA_CERT01_ID)))
					{
						this.FAlgorithm = 0;
						ParseKeyCertificate = true;
						I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_RSA_CERT01_ID) + 1;
					} 
					else 
					{
						if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_RSA_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_RSA_CERT_ID)))
						{
							this.FAlgorithm = 0;
							ParseKeyCertificate = true;
							I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_RSA_CERT_ID) + 1;
						} 
						else 
						{
							if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT01_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT01_ID)))
							{
								this.FCurveID = 0;
								this.FAlgorithm = 2;
								ParseKeyCertificate = true;
								I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT01_ID) + 1;
							} 
							else 
							{
								if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT_ID)))
								{
									this.FCurveID = 0;
									this.FAlgorithm = 2;
									ParseKeyCertificate = true;
									I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT_ID) + 1;
								} 
								else 
								{
									if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT01_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT01_ID)))
									{
										this.FCurveID = 1;
										this.FAlgorithm = 2;
										ParseKeyCertificate = true;
										I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT01_ID) + 1;
									} 
									else 
									{
										if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT_ID)))
										{
											this.FCurveID = 1;
											this.FAlgorithm = 2;
											ParseKeyCertificate = true;
											I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT_ID) + 1;
										} 
										else 
										{
											if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT01_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT01_ID)))
											{
												this.FCurveID = 2;
												this.FAlgorithm = 2;
												ParseKeyCertificate = true;
												I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT01_ID) + 1;
											} 
											else 
											{
												if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT_ID)))
												{
													this.FCurveID = 2;
													this.FAlgorithm = 2;
													ParseKeyCertificate = true;
													I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT_ID) + 1;
												} 
												else 
												{
													if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ED25519_CERT01_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_CERT01_ID)))
													{
														this.FAlgorithm = 3;
														this.FCurveID = 12;
														ParseKeyCertificate = true;
														I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_CERT01_ID) + 1;
													} 
													else 
													{
														if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ED25519_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_CERT_ID)))
														{
															this.FAlgorithm = 3;
															this.FCurveID = 12;
															ParseKeyCertificate = true;
															I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_CERT_ID) + 1;
														} 
														else 
														{
															if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ED448_CERT_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_CERT_ID)))
															{
																this.FAlgorithm = 3;
																this.FCurveID = 13;
																ParseKeyCertificate = true;
																I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_CERT_ID) + 1;
															} 
															else 
															{
																// DSS and RSA identifiers use a fixed start offset
																// of 8 rather than the length of the matched
																// constant.
																if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.DSS_ID_SPACE, 0, SBSSHConstants.__Global.DSS_ID_SPACE != null ? SBSSHConstants.__Global.DSS_ID_SPACE.Length : 0))
																{
																	this.FAlgorithm = 1;
																	I = 8;
																} 
																else 
																{
																	if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.RSA_ID_SPACE, 0, SBSSHConstants.__Global.RSA_ID_SPACE != null ? SBSSHConstants.__Global.RSA_ID_SPACE.Length : 0))
																	{
																		this.FAlgorithm = 0;
																		I = 8;
																	} 
																	else 
																	{
																		// For ECDSA the curve name follows the identifier.
																		// Entries 0 through 13 of SSH2CurveIdentifierStrings
																		// are tried in order, each with a space appended,
																		// and the index of the first match becomes FCurveID.
																		if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
																		{
																			byte[] S = null;
																			try
																			{
																				this.FCurveID = -1;
																				{
																					int stop_ = 13;
																					J = 0; 
																					if (J <= stop_)
																					do
																					{
																						S = SBUtils.__Global.BytesOfString((SBSSHConstants.__Global.SSH2CurveIdentifierStrings[J] + " "));
																						if (SBBufferUtils.__Global.CompareMem(Buffer, (SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0), S, 0, (S != null ? S.Length : 0)))
																						{
																							this.FCurveID = J;
																							break;
																						}
																						
																						J++;
																					}
																					while (!(J > stop_));
																				}

																				// No curve name matched, so the parse fails with
																				// FAlgorithm reset. The finally still releases S and
																				// records false in FIsPublic.
																				if (this.FCurveID == -1)
																				{
																					this.FAlgorithm = 65535;
																					Result_ = false;
																					return Result_;
																				}
																				
																				this.FAlgorithm = 2;
																				// S still holds the matched curve string with its
																				// trailing space, because the loop breaks before
																				// reassigning it. The base64 text therefore starts
																				// directly after the identifier and curve name.
																				I = (SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0) + (S != null ? S.Length : 0);
																			}
																			finally
																			{
																				// S is released on the success path and also on the
																				// failure return above.
																				SBUtils.__Global.ReleaseArray(ref S);
																			}
																		} 
																		else 
																		{
																			if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ED25519_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID)))
																			{
																				this.FAlgorithm = 3;
																				this.FCurveID = 12;
																				I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED25519_ID) + 1;
																			} 
																			else 
																			{
																				if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_ED448_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_ID)))
																				{
																					this.FAlgorithm = 3;
																					this.FCurveID = 13;
																					I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_ED448_ID) + 1;
																				} 
																				else 
																				{
																					if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_44_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_44_ID)))
																					{
																						this.FAlgorithm = 4;
																						// The ML-DSA identifiers set FMLParamSet to 44, 65
																						// or 87. The generic identifier tested further down
																						// sets it to 0.
																						this.FMLParamSet = 44;
																						I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_44_ID) + 1;
																					} 
																					else 
																					{
																						if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_65_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_65_ID)))
																						{
																							this.FAlgorithm = 4;
																							this.FMLParamSet = 65;
																							I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_65_ID) + 1;
																						} 
																						else 
																						{
																							if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_87_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_87_ID)))
																							{
																								this.FAlgorithm = 4;
																								this.FMLParamSet = 87;
																								I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_87_ID) + 1;
																							} 
																							else 
																							{
																								if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_GENERIC_NONSTANDARD_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_GENERIC_NONSTANDARD_ID)))
																								{
																									this.FAlgorithm = 4;
																									this.FMLParamSet = 0;
																									I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_GENERIC_NONSTANDARD_ID) + 1;
																								} 
																								else 
																								{
																									if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID)))
																									{
																										this.FAlgorithm = 5;
																										I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID) + 1;
																									} 
																									else 
																									{
																										if (SBBufferUtils.__Global.CompareMem(Buffer, 0, (byte[])SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID)))
																										{
																											this.FAlgorithm = 6;
																											this.FCurveID = 12;
																											I = SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID) + 1;
																										} 
																										else 
																										{
																											// No identifier matched at all, so the parse fails
																											// without decoding anything.
																											this.FAlgorithm = 65535;
																											Result_ = false;
																											return Result_;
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

					J = I;
					while (!(J >= Size || Buffer[J] == '\x20'))
					{
						J++;
					}

					PubEnd = J - I;
					// The output buffer is sized to the text length, which is never smaller than
					// the decoded length. PubEnd goes in as that capacity and comes back as the
					// number of bytes decoded. LastLF receives a copy of the text, because the
					// decoder reads from index 0.
					SBUtils.__Global.SetLength(ref PubBytes, PubEnd);
					SBUtils.__Global.SetLength(ref LastLF, J - I);
					SBBufferUtils.__Global.SBMove(Buffer, I, LastLF, 0, J - I);
					// A nonzero status from Base64Decode means the text did not decode. The parse
					// fails, and FIsPublic becomes false through the finally.
					if (SBEncoding.__Global.Base64Decode(LastLF, ref PubBytes, ref PubEnd) != 0)
					{
						Result_ = false;
						return Result_;
					}

					// The decoded blob is trimmed to the length the decoder reported before it is
					// handed on.
					SBUtils.__Global.SetLength(ref PubBytes, PubEnd);
					// Certificates go to ParseSSHCert whatever FAlgorithm holds. The other codes
					// map directly to their parsers, and the remaining codes set above (2 and 3)
					// fall to ParsePublicKeyECDSA.
					if (ParseKeyCertificate)
					{
						Result_ = ParseSSHCert(PubBytes, PubEnd);
					} 
					else if (this.FAlgorithm == 1)
					{
						Result_ = ParsePublicKeyDSS(PubBytes, PubEnd);
					} 
					else if (this.FAlgorithm == 0)
					{
						Result_ = ParsePublicKeyRSA(PubBytes, PubEnd);
					} 
					else if (this.FAlgorithm == 4)
					{
						Result_ = ParsePublicKeyMLDSA(PubBytes, PubEnd);
					} 
					else if (this.FAlgorithm == 5)
					{
						Result_ = ParsePublicKeyECDSASK(PubBytes, PubEnd);
					} 
					else if (this.FAlgorithm == 6)
					{
						Result_ = ParsePublicKeyEdDSASK(PubBytes, PubEnd);
					} 
					else
					{
						Result_ = ParsePublicKeyECDSA(PubBytes, PubEnd);
					}

					// The decoded blob is released once its parser has returned. The parsers
					// receive it as an argument and do not keep this local.
					SBUtils.__Global.ReleaseArray(ref PubBytes);
					if (Result_)
					{
						if (ParseKeyCertificate)
						{
							// The certificate format is recorded only after ParseSSHCert succeeds.
							// On failure, FKeyFormat stays at kfOpenSSH.
							this.FKeyFormat = TSBSSHKeyFormat.kfOpenSSHCert;
						}
						
						// The comment starts after the separator at J and ends at the first CR or
						// LF, or at Size. For example, with J = 100 and an LF at 110, the comment
						// is the 9 bytes from 101 to 109. With no space J equals Size, so LastPos
						// = Size + 1 and the length works out to 0.
						LastPos = J + 1;
						while (LastPos < Size && !(Buffer[LastPos] == '\x0d') && !(Buffer[LastPos] == '\x0a'))
						{
							LastPos++;
						}
						
						if (LastPos > J)
						{
							SBUtils.__Global.SetLength(ref this.FComment, LastPos - J - 1);
							SBBufferUtils.__Global.SBMove(Buffer, J + 1, this.FComment, 0, LastPos - J - 1);
						} 
						else 
						{
							SBUtils.__Global.SetLength(ref this.FComment, 0);
						}
					}
				}
			}
			finally 
			{
				// FIsPublic is assigned here and so reflects the final result on every path
				// through the try block.
				this.FIsPublic = Result_;
			}

			return Result_;
		}

		/// <summary>
		/// Hands the whole buffer to ParseIETFEnvelopedKey, passing true and an empty string as the
		/// remaining arguments, and returns its result unchanged.
		/// </summary>
		protected internal bool ParsePublicKeyIETF(byte[] Buffer, int Size)
		{
			bool Result_ = ParseIETFEnvelopedKey(Buffer, Size, true, "");
			return Result_;
		}

		/// <summary>
		/// Decodes a PEM-wrapped buffer and tries to read the payload as an RSA public key.
		/// DecodePublicKey is tried first with its last argument false and then with it true. On
		/// success the key is stored as binary format, and the PEM header string becomes FSubject.
		/// </summary>
		protected internal bool ParsePublicKeyPEM(byte[] Buffer, int Size)
		{
			int PrivateBlobSize;
			string CurrentHeader;
			byte[] PrivateBlob = null;
			int P;
			int P2;
			int Q2;
			byte[] Modulus = null;
			byte[] Exponent = null;
			byte[] AlgorithmParams = null;
			bool Result_ = false;
			CurrentHeader = "";
			PrivateBlobSize = 0;
			// The decoded payload cannot be longer than the PEM text, so Size is enough capacity.
			// PrivateBlobSize goes in as that capacity and comes back as the decoded length.
			PrivateBlobSize = Size;
			SBUtils.__Global.SetLength(ref PrivateBlob, PrivateBlobSize);

			// Decode works on a copy of exactly the first Size bytes, so nothing past Size is
			// read. A nonzero status returns false and leaves the algorithm and RSA fields
			// untouched.
			if (SBPEM.__Global.Decode(SBBufferUtils.__Global.CloneArray(Buffer, 0, Size), ref PrivateBlob, "", ref PrivateBlobSize, ref CurrentHeader) != 0)
			{
				return Result_;
			}

			SBUtils.__Global.SetLength(ref PrivateBlob, PrivateBlobSize);
			P = 0;
			Q2 = 0;
			// The first call runs with zero lengths in P and Q2 so that DecodePublicKey reports
			// the lengths it needs. The arrays are resized to those lengths, and the second call
			// fills them and decides success.
			SBRSA.__Global.DecodePublicKey(PrivateBlob, ref Modulus, ref P, ref Exponent, ref Q2, ref AlgorithmParams, false);
			SBUtils.__Global.SetLength(ref Modulus, P);
			SBUtils.__Global.SetLength(ref Exponent, Q2);
			if (SBRSA.__Global.DecodePublicKey(PrivateBlob, ref Modulus, ref P, ref Exponent, ref Q2, ref AlgorithmParams, false))
			{
				this.FAlgorithm = 0;
				// The modulus and exponent are copied out at exactly the decoded lengths, so later
				// changes to these locals do not reach the key fields.
				this.FRSAPublicModulus = SBBufferUtils.__Global.CloneArray(Modulus, 0, P);
				this.FRSAPublicExponent = SBBufferUtils.__Global.CloneArray(Exponent, 0, Q2);
				Result_ = true;
			}

			// The same two-call pattern is repeated with the last argument true, but only when the
			// first attempt did not succeed. It reuses Modulus and Exponent with the new lengths.
			if (!Result_)
			{
				P2 = 0;
				Q2 = 0;
				SBRSA.__Global.DecodePublicKey(PrivateBlob, ref Modulus, ref P2, ref Exponent, ref Q2, ref AlgorithmParams, true);
				SBUtils.__Global.SetLength(ref Modulus, P2);
				SBUtils.__Global.SetLength(ref Exponent, Q2);
				if (SBRSA.__Global.DecodePublicKey(PrivateBlob, ref Modulus, ref P2, ref Exponent, ref Q2, ref AlgorithmParams, true))
				{
					this.FAlgorithm = 0;
					this.FRSAPublicModulus = SBBufferUtils.__Global.CloneArray(Modulus, 0, P2);
					this.FRSAPublicExponent = SBBufferUtils.__Global.CloneArray(Exponent, 0, Q2);
					Result_ = true;
				}
			}

			if (Result_)
			{
				// On success TrimParams runs and the format is set to binary. The header text
				// captured by Decode is stored as UTF-8 bytes in FSubject.
				TrimParams();
				this.FKeyFormat = TSBSSHKeyFormat.kfBinary;
				this.FSubject = SBStrUtils.__Global.StrToUTF8(CurrentHeader);
			}

			return Result_;
		}
	}
}
