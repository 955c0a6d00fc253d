/*
 * Works out which container format a certificate or private key is stored in, from a file path, a
 * stream or a byte range, and parses parts of a certificate's ASN.1 structure. The path variants
 * open a read-only FileStream and pass it on. The stream variants copy the remaining bytes into a
 * buffer, restore the stream position and call the buffer variants. Buffer detection tries formats
 * in a fixed order on a scratch certificate or PKCS#12 object, which is freed in finally blocks.
 * The instance helpers turn a name sequence, a time tag and a SubjectPublicKeyInfo into
 * certificate fields, throwing error 20493 when the structure does not match.
 */
using System;
using System.IO;
using SBUtils;
using SBASN1Tree;
using SBRDN;
using SBAlgorithmIdentifier;
using SBX509Ext;
using SBBaseClasses;

namespace SBX509
{
	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		#region Static Methods

		/// <summary>
		/// Tries binary DER, then PEM, then PFX, then SPC against the same scratch certificate and
		/// returns the first format that loads. Each attempt's exception goes to
		/// DefaultExceptionHandler, which either rethrows it or lets the next format be tried. If
		/// nothing matches, cffUnknown is returned after the certificate is freed.
		/// </summary>
		protected internal static int ProbeCertificateBufferFormat(TElX509Certificate.MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			TElX509Certificate cert = new TElX509Certificate(null);
			try
			{
				bool doFree = false;
				try
				{
					try
					{
						cert.LoadFromBuffer(Buffer, Index, Size);
						
						// A load that raises nothing but leaves CertificateSize at 0 is not
						// counted as DER, so the PEM attempt still runs.
						if (cert.CertificateSize > 0)
						{
							return (int)(TSBCertFileFormat.cffBinaryDER);
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
						{
							throw;
						}
					}
					if (!doFree)
					{
						try
						{
							int Result = cert.LoadFromBufferPEM(Buffer, Index, Size, "");
							// Non-zero codes other than 7426 are turned into exceptions, so the
							// catch below handles them like other load failures. 7426 itself
							// counts as a PEM match even when no certificate was loaded.
							if (Result != 0 && Result != 7426)
							{
								SBPEM.__Global.RaisePEMError(Result);
							}
							
							if (Result == 7426 || cert.CertificateSize > 0)
							{
								return (int)(TSBCertFileFormat.cffBase64);
							}
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
							{
								throw;
							}
						}
					}
					if (!doFree)
					{
						try
						{
							int Result = cert.LoadFromBufferPFX(Buffer, Index, Size, "");
							// Same pattern as the PEM attempt, with 7955 as the only non-zero code
							// accepted as a PFX match.
							if (Result != 0 && Result != 7955)
							{
								SBPKCS12.__Global.RaisePKCS12Error(Result);
							}
							
							if (Result == 7955 || cert.CertificateSize > 0)
							{
								return (int)(TSBCertFileFormat.cffBinaryPFX);
							}
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
							{
								throw;
							}
						}
					}
					if (!doFree)
					{
						try
						{
							int Result = cert.LoadFromBufferSPC(Buffer, Index, Size);
							// Any non-zero code raises, so SPC is reported only when the load
							// returns 0 and a certificate was actually read.
							if (Result != 0)
							{
								SBPKCS7.__Global.RaisePKCS7Error(Result);
							}
							
							if (cert.CertificateSize > 0)
							{
								return (int)(TSBCertFileFormat.cffOldBase64);
							}
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
							{
								throw;
							}
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
					{
						throw;
					}
				}
			}
			finally
			{
				// FreeAndNil takes an object reference by ref, so the certificate goes through a
				// temporary variable and is cast back afterwards.
				object TMPSBUtilsObject0;
				TMPSBUtilsObject0 = cert;
				SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject0);
				cert = (TElX509Certificate)TMPSBUtilsObject0;
			}
			
			return (int)(TSBCertFileFormat.cffUnknown);
		}
		
		/// <summary>
		/// Returns 0 if opening or reading the file fails and the handler swallows the exception;
		/// the stream is closed even when detection throws.
		/// </summary>
		public static int DetectCertFileFormatByPath(TElX509Certificate.MetaClass Meta, string FileName)
		{
			int result = 0;

			try 
			{
				FileStream FileSt = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					result = Meta.DetectCertFileFormat(FileSt);
				}
				finally
				{
					FileSt.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
				{
					throw;
				}
			}
			return result;

		}

		public static int DetectCertStreamFormat(TElX509Certificate.MetaClass Meta, Stream Stream)
		{
			byte[] Buffer = new byte[]{};
			// The position is saved and restored so the caller can keep reading from the same
			// place after detection; every byte from there to the end is loaded into memory.
			int StreamPos = (int)Stream.Position;
			int Size = (int)SBStreams.__Global.StreamBytesRemaining(Stream);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, Size);
			Stream.Position = StreamPos;
			int result = Meta.DetectCertFileFormat(Buffer, 0, Size);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}

		/// <summary>
		/// Unlike the probe above, the PEM route is taken only when both the begin and end marker
		/// lines occur in the range, and PKCS#12 is checked before DER. Any case that leaves result
		/// at 0 falls back to DetectCertFileFormatOld.
		/// </summary>
		public static int DetectCertBufferFormat(TElX509Certificate.MetaClass Meta, byte[] Buffer, int Index, int Size)
		{
			int result = 0;
			int mempos1 = 0;
			int mempos2 = 0;
			
			try
			{
				TElX509Certificate cert = new TElX509Certificate(null);
				try
				{
					int tmp;
					mempos1 = SBStrUtils.__Global.MemPos((byte[])(SBX509Ext.__Global.PEM_BEGIN_LINE), 0, (SBX509Ext.__Global.PEM_BEGIN_LINE.Data == null ? 0 : SBX509Ext.__Global.PEM_BEGIN_LINE.Data.Length), (byte[])(Buffer), Index, Size);
					mempos2 = SBStrUtils.__Global.MemPos((byte[])(SBX509Ext.__Global.PEM_END_LINE), 0, (SBX509Ext.__Global.PEM_END_LINE.Data == null ? 0 : SBX509Ext.__Global.PEM_END_LINE.Data.Length), (byte[])(Buffer), Index, Size);
					
					// Both markers must be present; a buffer with only a begin line takes the
					// binary route. If the PEM load yields neither 7426 nor a certificate, result
					// stays 0 and the old detector decides.
					if (mempos1 >= 0 && mempos2 >= 0)
					{
						tmp = cert.LoadFromBufferPEM(Buffer, Index, Size, "");
						if (tmp == 7426 || cert.CertificateSize > 0)
						{
							result = (int)TSBCertFileFormat.cffBase64;
						}
					}
					else
					{
						SBPKCS12.TElPKCS12Message msg = new SBPKCS12.TElPKCS12Message();
						
						try
						{
							// CheckFormatOnly limits the PKCS#12 load to a structure check, and
							// the message gets a copy of just the Index..Size range.
							msg.CheckFormatOnly = true;
							tmp = msg.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(Buffer, Index, Size));
						}
						finally
						{
							object TMPSBUtilsObject1;
							TMPSBUtilsObject1 = msg;
							SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject1);
							msg = (SBPKCS12.TElPKCS12Message)TMPSBUtilsObject1;
						}
						
						// Codes 7955 and 7959, as well as 0, are taken as proof of a PFX
						// structure.
						if (tmp == 7955 || tmp == 7959 || tmp == 0)
						{
							result = (int)TSBCertFileFormat.cffBinaryPFX;
						}
						else
						{
							bool rdFilled = false;
							try
							{
								// Here DER success is decided by the absence of an exception, not
								// by CertificateSize, so a swallowed failure leaves rdFilled false
								// and moves on to SPC.
								cert.LoadFromBuffer(Buffer, Index, Size);
								rdFilled = true;
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
								{
									throw;
								}
							}
							if (rdFilled)
							{
								result = (int)TSBCertFileFormat.cffBinaryDER;
							}
							else
							{
								tmp = cert.LoadFromBufferSPC(Buffer, Index, Size);
								if (tmp == 0 && cert.CertificateSize > 0)
								{
									result = (int)TSBCertFileFormat.cffOldBase64;
								}
							}
						}
					}
					
					if (result == 0)
					{
						result = Meta.DetectCertFileFormatOld(Buffer, Index, Size);
					}
				}
				finally
				{
					object TMPSBUtilsObject2;
					TMPSBUtilsObject2 = cert;
					SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject2);
					cert = (TElX509Certificate)TMPSBUtilsObject2;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
				{
					throw;
				}
			}
			
			return result;
		}
		
		public static int DetectKeyStreamFormat(TElX509Certificate.MetaClass Meta, Stream Stream, string Password)
		{
			byte[] Buffer = new byte[]{};
			int StreamPos = (int)Stream.Position;
			// Total size minus the current position equals the bytes remaining, and the position
			// is restored after the read.
			int Size = (int)(SBStreams.__Global.StreamSize(Stream) - StreamPos);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, Size);
			Stream.Position = StreamPos;
			int result = Meta.DetectKeyFileFormat(Buffer, 0, Size, Password);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}

		public static int DetectKeyFileFormatByPath(TElX509Certificate.MetaClass Meta, string FileName, string Password)
		{
			int result = 0;
			try 
			{
				FileStream FileSt = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					result = Meta.DetectKeyFileFormat(FileSt, Password);
				}
				finally
				{
					FileSt.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
				{
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks a key format in the order Base64, PFX, PVK, PKCS8, .NET. It returns kffBinaryDER
		/// when none of the loaders accepts the data, so DER is a default rather than a confirmed
		/// match. Password is passed to each loader, and result stays 0 only when an exception is
		/// swallowed.
		/// </summary>
		public static int DetectKeyBufferFormat(TElX509Certificate.MetaClass Meta, byte[] Buffer, int Index, int Size, string Password)
		{
			int result = 0;
			TElX509Certificate cert = new TElX509Certificate(null);
			
			try
			{
				// Set so the key loaders below only check structure on the scratch certificate.
				cert.CheckFormatOnly = true;
				try
				{
					int mempos1 = 0;
					int mempos2 = 0;
					int tmp;
					
					mempos1 = SBStrUtils.__Global.MemPos((byte[])(SBX509Ext.__Global.PEM_BEGIN_LINE), 0, (SBX509Ext.__Global.PEM_BEGIN_LINE.Data == null ? 0 : SBX509Ext.__Global.PEM_BEGIN_LINE.Data.Length), (byte[])(Buffer), Index, Size);
					mempos2 = SBStrUtils.__Global.MemPos((byte[])(SBX509Ext.__Global.PEM_END_LINE), 0, (SBX509Ext.__Global.PEM_END_LINE.Data == null ? 0 : SBX509Ext.__Global.PEM_END_LINE.Data.Length), (byte[])(Buffer), Index, Size);
					
					// When both PEM marker lines are present, the data is reported as Base64
					// without being parsed or decrypted.
					if (mempos1 >= 0 && mempos2 >= 0)
					{
						result = (int)TSBKeyFileFormat.kffBase64;
					}
					else
					{
						SBPKCS12.TElPKCS12Message msg = new SBPKCS12.TElPKCS12Message();
						
						try
						{
							msg.CheckFormatOnly = true;
							tmp = msg.LoadFromBuffer(SBBufferUtils.__Global.CloneArray(Buffer, Index, Size));
						}
						finally
						{
							object TMPSBUtilsObject3;
							TMPSBUtilsObject3 = msg;
							SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject3);
							msg = (SBPKCS12.TElPKCS12Message)TMPSBUtilsObject3;
						}
						
						if (tmp == 7955 || tmp == 7959 || tmp == 0)
						{
							result = (int)TSBKeyFileFormat.kffBinaryPFX;
						}
						else
						{
							tmp = cert.LoadKeyFromBufferPVK(Buffer, Index, Size, Password);
							// 20482 is accepted alongside 0 as a PVK match; for PKCS8 and .NET,
							// 8964 plays the same role.
							if (tmp == 0 || tmp == 20482)
							{
								result = (int)TSBKeyFileFormat.kffBinaryPVK;
							}
							else
							{
								tmp = cert.LoadKeyFromBufferPKCS8(Buffer, Index, Size, Password);
								if (tmp == 0 || tmp == 8964)
								{
									result = (int)TSBKeyFileFormat.kffBinaryPKCS8;
								}
								else
								{
									tmp = cert.LoadKeyFromBufferNET(Buffer, Index, Size, Password);
									if (tmp == 0 || tmp == 8964)
									{
										result = (int)TSBKeyFileFormat.kffNET;
									}
									else
									{
										result = (int)TSBKeyFileFormat.kffBinaryDER;
									}
								}
							}
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
					{
						throw;
					}
				}
			}
			finally
			{
				object TMPSBUtilsObject4;
				TMPSBUtilsObject4 = cert;
				SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject4);
				cert = (TElX509Certificate)TMPSBUtilsObject4;
			}
			
			return result;
		}		
		
		#endregion

		/// <summary>
		/// Reads a Name as a sequence of SETs (tag 0x31), each holding SEQUENCE pairs (0x30) of an
		/// OID and a value, and adds every pair to Name. Name is cleared first, so after a
		/// structural error it holds only the pairs read before it.
		/// </summary>
		internal void ParseRdnSequence(TElASN1ConstrainedTag Seq,TElRelativeDistinguishedName Name)
		{
			TElASN1ConstrainedTag Tag;
		    byte[] Content = null;
			byte[] encRDN = null;

		    Name.Clear();

			for (int i = 0; i <= Seq.Count - 1; ++i)
			{
				if (!Seq.GetField(i).CheckType(0x31, true))
				{
					throw new EElCertificateError(20493, "Invalid certificate data");
				}
				TElASN1ConstrainedTag subTag = (TElASN1ConstrainedTag)Seq.GetField(i);
				for (int j = 0; j <= subTag.Count - 1; ++j)
				{
					if (!subTag.GetField(j).CheckType(0x30, true))
					{
						throw new EElCertificateError(20493, "Invalid certificate data");
					}
					Tag = (TElASN1ConstrainedTag)subTag.GetField(j);
					// Each attribute must have exactly two fields with an OBJECT IDENTIFIER first;
					// anything else raises error 20493.
					if ((Tag.Count != 2) || (!Tag.GetField(0).CheckType(0x06, false)))
					{
						throw new EElCertificateError(20493, "Invalid certificate data");
					}
					Content = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
					if (!Tag.GetField(1).IsConstrained)
					{
						// Primitive values are stored with their own tag id. set_Groups records
						// the SET index i, so two attributes from the same SET share one group
						// number; for example, both get 2 if they sit in the third SET.
						var index = Name.Add(Content, ((TElASN1SimpleTag)Tag.GetField(1)).Content, ((TElASN1SimpleTag)Tag.GetField(1)).TagId);
						
						Name.set_Groups(index, i);
					}
					else
					{
						// A constructed value is stored as its full encoding with tag 0. The first
						// SaveToBuffer call is used to get the length in num, the buffer is sized
						// to it, the second call writes the bytes, and the last SetLength trims to
						// the length actually written.
						int num = 0;
						Tag.GetField(1).SaveToBuffer(ref encRDN, ref num);
						SBUtils.__Global.SetLength(ref encRDN, num);
						Tag.GetField(1).SaveToBuffer(ref encRDN, ref num);
						SBUtils.__Global.SetLength(ref encRDN, num);
                        var index = Name.Add(Content, encRDN, 0);
						Name.set_Groups(index, i);
					}
				}
			}
		}

		/// <summary>
		/// Accepts only UTCTime (0x17) or GeneralizedTime (0x18) tags and converts their content
		/// bytes as a string; any other tag raises error 20493.
		/// </summary>
		internal DateTime ReadTimeValue(TElASN1CustomTag Tag)
		{
			DateTime result;
			if (Tag.CheckType(0x17, false))
			{
				result = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content), false);
			}
			else
			{
				if (!Tag.CheckType(0x18, false))
				{
					throw new EElCertificateError(20493, "Invalid certificate data");
				}
				result = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content));
			}
			return result;
		}

		/// <summary>
		/// Expects a SEQUENCE of an AlgorithmIdentifier SEQUENCE and a BIT STRING. It fills the
		/// algorithm, the full encoded SPKI, the raw BIT STRING content and FPublicKeyBlob. Every
		/// failure the handler does not rethrow is replaced by error 20493, and Buf is released in
		/// all cases.
		/// </summary>
		internal void LoadSubjectPublicKeyInfo(TElASN1ConstrainedTag Tag)
		{
			TElX509Certificate fr = this; 
		    byte[] Buf = null;
			byte[] Content;
			TElASN1ConstrainedTag PK;

		    try
			{
				if (Tag.Count == 2 && Tag.GetField(0).CheckType(0x30, true) && Tag.GetField(1).CheckType(0x03, false))
				{
					try
					{
						try
						{
							// If the identifier cannot be parsed and the handler swallows the
							// error, FAlgorithm keeps whatever value it had and parsing continues.
							FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)Tag.GetField(0));
						}
						catch (EElAlgorithmIdentifierError e)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, fr.InternalObjectID))
							{
								throw;
							}

							// The algorithm is unknown; no processing is needed
						}
						
						int len = 0;
						// Uses the same length-then-fill pattern with SaveToBuffer as
						// ParseRdnSequence; the result is cloned so FFullData stays valid after
						// Buf is released.
						Tag.SaveToBuffer(ref Buf, 0, ref len);
						SBUtils.__Global.SetLength(ref Buf, len);
						Tag.SaveToBuffer(ref Buf, 0, ref len);
						FtbsCertificate.FSubjectPublicKeyInfo.FFullData = SBBufferUtils.__Global.CloneArray(Buf);
						Content = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
						// The first BIT STRING byte is the count of unused bits, so only keys with
						// a leading 0 byte are accepted; empty content fails too.
						if ((Content == null ? 0 : ((Array)Content).Length) < 1 || Content[0] != 0)
						{
							throw new EElCertificateError(20493, "Invalid certificate data");
						}
						else
						{
							// FRawData keeps the leading 0 byte, and only the copy in Content
							// drops it. For content 00 04 AB, FRawData is 00 04 AB and the blob
							// becomes 04 AB.
							FtbsCertificate.FSubjectPublicKeyInfo.FRawData = SBBufferUtils.__Global.CloneArray(Content);
							// as the first byte is 0
							Content = SBBufferUtils.__Global.CloneArray(Content, 1, (Content == null ? 0 : ((Array)Content).Length) - 1);

							// For these algorithms the key bytes are copied as they are, without
							// being parsed as ASN.1.
							if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm == 21 || FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier
								|| FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm is SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier
							    || FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm is SBAlgorithmIdentifier.TElMLKEMAlgorithmIdentifier)
							{
								FPublicKeyBlob = new byte[(Content == null ? 0 : ((Array)Content).Length)];
								SBBufferUtils.__Global.SBMove(Content, 0, FPublicKeyBlob, 0, (FPublicKeyBlob == null ? 0 : ((Array)FPublicKeyBlob).Length));
							}
							else
							{
								PK = TElASN1ConstrainedTag.CreateInstance();
								try
								{
									// Other keys must parse as ASN.1 unless the algorithm value is
									// 65535 or 32767. In those two cases even empty or unparsable
									// content is copied into FPublicKeyBlob.
									if (((Content == null ? 0 : ((Array)Content).Length) == 0) || !PK.LoadFromBuffer((byte[])(Content)))
									{
										if (FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm != 65535 && FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm != 32767)
										{
											throw new EElCertificateError(20493, "Invalid certificate data");
										}
									}
								
									FPublicKeyBlob = new byte[(Content == null ? 0 : ((Array)Content).Length)];
								
									SBBufferUtils.__Global.SBMove(Content, 0, FPublicKeyBlob, 0, (FPublicKeyBlob == null ? 0 : ((Array)FPublicKeyBlob).Length));
								}
								finally
								{
									object TMPSBUtilsObject5;
									TMPSBUtilsObject5 = PK;
									SBUtils.__Global.FreeAndNil(ref TMPSBUtilsObject5);
									PK = (TElASN1ConstrainedTag)TMPSBUtilsObject5;
								}
							}
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, fr.InternalObjectID))
						{
							throw;
						}
						else
						{
							throw new EElCertificateError(20493, "Invalid certificate data");
						}
					}
				}
				else
				{
					throw new EElCertificateError(20493, "Invalid certificate data");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
	}
}
