/*
 * Holds S/MIME settings and runs one operation at a time over an input source, writing the result
 * to an output. The operations are encrypt, sign, sign-and-encrypt, decrypt, verify,
 * decrypt-and-verify and parse. A public call passes an operation code to BE, which clears bro,
 * opens the working streams through jp, dispatches to a worker and, on success, closes the streams
 * and captures output bytes through jo. Each worker either hands the streams and header lists to
 * the lazily created td provider, or configures a tE or tC from the fields and copies the
 * resulting stream to output. Input headers live in brc and output headers are collected in brd,
 * while brs carries the signer certificate between verification and GetSignerCerts. String
 * settings are read and written by name through cs.
 */
using System;
using System.IO;
using System.Text;
using ibe160C;

namespace ibe160C {
#pragma warning disable

	/// <summary>
	/// Implements Kt so that events raised during an operation can be forwarded to an owning Kt;
	/// when there is no owner they are dropped.
	/// </summary>
	internal sealed class tO : um, Kt {
		/// <summary>
		/// Operation code currently running, set by BE. om and a successful BE reset it to 0, and
		/// jp and jo skip the provider calls while it is 8.
		/// </summary>
		protected internal int bqo;

		/// <summary>
		/// Key size derived by d(string), for example 40 for RC2CBC40 and 192 for AESCBC192, and 0
		/// when no name matches.
		/// </summary>
		protected internal int bqp;

		/// <summary>
		/// ApplyB64Encoding setting, passed to every tE.O call as its encoding argument.
		/// </summary>
		protected internal bool p = true;

		/// <summary>
		/// Kept as the inverse of p only when p is written through cs; Z(bool) changes p without
		/// touching this field.
		/// </summary>
		protected internal bool bqq = false;

		/// <summary>
		/// Selects the hash in Bv: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Any
		/// other value makes Bv return without changing bro, and the signing workers set it to 0.
		/// </summary>
		protected internal int bqr = 0;

		/// <summary>
		/// True only when jp created the input stream itself, so jo and the error path in BE know
		/// they must close it.
		/// </summary>
		protected internal bool bqs = false;

		/// <summary>
		/// Output counterpart of bqs: true only when jp created the output stream, which makes jo
		/// capture outputData and close it.
		/// </summary>
		protected internal bool B = false;

		protected internal bool E;

		protected internal bool bqt;

		/// <summary>
		/// GenerateSignatureTimestamp setting, which cs allows to be read or changed only while
		/// base.l() is true.
		/// </summary>
		protected internal bool g = true;

		protected internal bool X = false;

		/// <summary>
		/// IncludeHeaders setting. When true, encoding writes the produced header block to the
		/// output ahead of the body instead of storing it in brd, and decoding first reads a header
		/// block from the input through oh.
		/// </summary>
		protected internal bool Q = false;

		/// <summary>
		/// IncludeInternalHeaders setting. When false, oT and ol pass an empty header block instead
		/// of brl; oa always passes brl.
		/// </summary>
		protected internal bool bqu = true;

		protected internal bool bqv = true;

		protected internal bool k = false;

		/// <summary>
		/// UseOldRSA setting. The constructor forces it false when um.adb is set, and writing
		/// UseFIPSCompliantAPI stores the inverse of the written value here.
		/// </summary>
		protected internal bool Y = true;

		protected internal bool N = false;

		protected internal bool bqw = false;

		protected internal bool bqx = false;

		protected internal bool bqy = true;

		protected internal bool bqz = true;

		/// <summary>
		/// WrapDigestInfo setting, read and written through l() and r(bool).
		/// </summary>
		protected internal bool a = true;

		/// <summary>
		/// OAEP hash names and parameters, forwarded to tE by the encrypting paths and exposed
		/// through od/Bq, oC/Bc and ok/BL.
		/// </summary>
		private string oaepRsaHashAlgorithm = "sha256";

		private string oaepMgf1HashAlgorithm = "";

		private string oaepParams = "";

		/// <summary>
		/// Input MIME headers. They are filled by A() or by oh reading them from the input, and
		/// consulted by U, oj, oB, PrepareHeaders and the decoders.
		/// </summary>
		protected internal EngineArrayList brc = new EngineArrayList();

		/// <summary>
		/// Output headers, replaced or extended through K with whatever the tE or tC instance
		/// reports after an operation.
		/// </summary>
		protected internal EngineArrayList brd = new EngineArrayList();

		/// <summary>
		/// Recipient certificates for encryption; jB requires at least one entry whose pW() is
		/// non-empty.
		/// </summary>
		protected internal EngineArrayList brg = new EngineArrayList();

		/// <summary>
		/// Results of the last verification: os and oR replace the list from the decoder, while
		/// x(byte[],byte[]) appends to it.
		/// </summary>
		protected internal EngineArrayList brh = new EngineArrayList();

		/// <summary>
		/// Extra signer certificates returned by T() and copied first into every list built by
		/// GetSignerCerts.
		/// </summary>
		protected internal EngineArrayList brv = new EngineArrayList();

		/// <summary>
		/// InputContentType and InputContentTransferEncoding overrides that PrepareHeaders writes
		/// over the matching headers. The encoders also receive !Pb.Dp(brf) through y.
		/// </summary>
		protected internal string bre = "";

		protected internal string brf = "";

		protected internal string V = "";

		protected internal string bri = "";

		protected internal string brj = "";

		/// <summary>
		/// Content encryption algorithm as converted by ContentEncryptionAlgorithms.d in d(string);
		/// om sets it from "3DES".
		/// </summary>
		protected internal string H = "";

		/// <summary>
		/// Algorithm set by y(string), passed to tE.P; om sets it from "SHA256".
		/// </summary>
		protected internal string brk = "";

		/// <summary>
		/// Header block handed to tE.O. It defaults to a plain-text Content-Type, can be replaced
		/// by j(string), and is rebuilt from brc by PrepareHeaders before oT, ol and oa run.
		/// </summary>
		protected internal string brl = "";

		/// <summary>
		/// CSP value stored by BB and returned by oQ, reachable through cs only while base.l() is
		/// false.
		/// </summary>
		protected internal string t = "";

		/// <summary>
		/// RecipientCert and RecipientCertFile settings, passed to tC through hD and hM when
		/// decrypting.
		/// </summary>
		protected internal string u = "";

		protected internal string c = "";

		/// <summary>
		/// Values filled in by verification and exposed read-only through cs as SMIMECapabilities,
		/// SignatureScheme and EncryptionPaddingScheme.
		/// </summary>
		protected internal string brm = "";

		protected internal string brn = "";

		protected internal string R = "";

		/// <summary>
		/// Digest bytes. oN resets them to um.X at the start of each BE call, and Bv,
		/// x(byte[],byte[]) and i() replace them; ov returns them through Pb.S.
		/// </summary>
		protected internal byte[] bro = um.X;

		/// <summary>
		/// Caller-supplied input and output streams; jp prefers them over inputFile, inputData and
		/// outputFile.
		/// </summary>
		protected internal EngineStream brp = null;

		protected internal EngineStream brq = null;

		/// <summary>
		/// Certificate set by w(CertificateObject). It is handed to every encoder and decoder, jj
		/// requires its pb() to be true, and its xp() value steers UseExternalProvider.
		/// </summary>
		protected internal CertificateObject M = null;

		/// <summary>
		/// Signer certificate found by the last verification or set through v(CertificateObject).
		/// It is appended last by GetSignerCerts and cleared by om.
		/// </summary>
		protected internal CertificateObject brs = null;

		protected internal CertificateObject brt = null;

		protected internal CertificateObject bru = null;

		protected internal MimeMessage brr = null;

		/// <summary>
		/// Table mapping directory attribute OIDs to short names, filled once in the constructor.
		/// </summary>
		protected internal System.Collections.Hashtable brw = new System.Collections.Hashtable();

		/// <summary>
		/// Set only while oW runs, so that v(CertificateObject) can push a refreshed signer list
		/// into a verification in progress; the finally block in oW clears it.
		/// </summary>
		private tC activeVerifier = null;

		private string inputFile = null;

		private byte[] inputData = null;

		private string outputFile = null;

		private byte[] outputData = null;

		/// <summary>
		/// Working streams chosen by jp for the current operation. oU may replace inputStream with
		/// a pushback wrapper.
		/// </summary>
		private EngineStream inputStream = null;

		private EngineStream outputStream = null;

		/// <summary>
		/// When set, jo also closes streams it did not create, including caller-supplied ones; om
		/// resets both to false.
		/// </summary>
		private bool closeInputStream = false;

		private bool closeOutputStream = false;

		/// <summary>
		/// td instance created on first use by GetProvider and reused for later operations on this
		/// object.
		/// </summary>
		private object cryptoProvider = null;

		private Kt owner = null;

		/// <summary>
		/// The parent becomes owner only if it implements Kt. brr is created before om runs, and
		/// the OID table is filled after the reset, so om does not touch that table.
		/// </summary>
		public tO(object parent, object settings) : base( settings )
		{
			bool flag = !(parent is Kt);

			if (!flag)
			{
				owner = (Kt)parent;
			}

			brr = new MimeMessage(null, settings);
			om();
			wx.M(brw, "1.2.840.113549.1.9.1", "E");
			wx.M(brw, "2.5.4.3", "CN");
			wx.M(brw, "2.5.4.6", "C");
			wx.M(brw, "2.5.4.7", "L");
			wx.M(brw, "2.5.4.8", "S");
			wx.M(brw, "2.5.4.9", "STREET");
			wx.M(brw, "2.5.4.10", "O");
			wx.M(brw, "2.5.4.11", "OU");
			wx.M(brw, "2.5.4.12", "T");
			wx.M(brw, "2.5.4.17", "PostalCode");
			// When um.adb is set, Y starts as false.
			flag = !um.adb;
			if (!flag)
			{
				this.Y = false;
			}
		}

		/// <summary>
		/// Each branch matches one setting name through setting.w. setting.r() chooses between a
		/// read, which returns the current value as text, and a write, which stores setting.x(),
		/// setting.j() or setting.U() and returns "". Names that match no branch go to base.cs. The
		/// three OAEP writes store the value and then also reach base.cs, whose result is returned.
		/// </summary>
		protected internal override string cs(qz setting)
		{
			string[] parts;

			byte[] signatureData, contentData;
			bool flag = !setting.w("GenerateSignatureTimestamp");

			if (!flag)
			{
				// Timestamp generation can be changed only while base.l() is true; otherwise error
				// 204 is thrown before any read or write.
				flag = base.l();
				if (!flag)
				{
					throw new EdiEngineException(204, "Generating timestamps is not configurable when using the Crypto API.");
				}
				flag = setting.r();
				if (!flag)
				{
					this.g = setting.x();
					return  "";
				}
				else
				{
					return  "" + this.g;
				}
			}
			else
			{
				flag = !setting.w("IncludeHeaders");
				if (!flag)
				{
					flag = setting.r();
					if (!flag)
					{
						Q = setting.x();
						return  "";
					}
					else
					{
						return  "" + Q;
					}
				}
				else
				{
					flag = !setting.w("UseRandomFilling");
					if (!flag)
					{
						flag = setting.r();
						if (!flag)
						{
							bqy = setting.x();
							return  "";
						}
						else
						{
							return  "" + bqy;
						}
					}
					else
					{
						flag = !setting.w("RecipientCert");
						if (!flag)
						{
							flag = setting.r();
							if (!flag)
							{
								u = setting.j();
								return  "";
							}
							else
							{
								return  u;
							}
						}
						else
						{
							flag = !setting.w("RecipientCertFile");
							if (!flag)
							{
								flag = setting.r();
								if (!flag)
								{
									c = setting.j();
									return  "";
								}
								else
								{
									return  c;
								}
							}
							else
							{
								flag = !setting.w("ApplyB64Encoding");
								if (!flag)
								{
									flag = setting.r();
									if (!flag)
									{
										p = setting.x();
										// Writing ApplyB64Encoding keeps bqq as the inverse of p,
										// so true gives p = true and bqq = false.
										this.bqq = !p;
										return  "";
									}
									else
									{
										return  "" + p;
									}
								}
								else
								{
									flag = !setting.w("ParseInternalHeaders");
									if (!flag)
									{
										flag = setting.r();
										if (!flag)
										{
											bqv = setting.x();
											return  "";
										}
										else
										{
											return  "" + bqv;
										}
									}
									else
									{
										flag = !setting.w("IncludeInternalHeaders");
										if (!flag)
										{
											flag = setting.r();
											if (!flag)
											{
												bqu = setting.x();
												return  "";
											}
											else
											{
												return  "" + bqu;
											}
										}
										else
										{
											// InputMessageSigned and InputMessageEncrypted are
											// read-only: a write skips these branches and falls
											// through to the following names.
											flag = !setting.w("InputMessageSigned") || !setting.r();
											if (!flag)
											{
												return  "" + oj();
											}
											else
											{
												flag = !setting.w("InputMessageEncrypted") || !setting.r();
												if (!flag)
												{
													return  "" + oB();
												}
												else
												{
													flag = !setting.w("useOAEP");
													if (!flag)
													{
														flag = setting.r();
														if (!flag)
														{
															k = setting.x();
															return  "";
														}
														else
														{
															return  "" + k;
														}
													}
													else
													{
														flag = !setting.w("OAEPRSAHashAlgorithm");
														if (!flag)
														{
															flag = !setting.r();
															if (!flag)
															{
																return  "" + od();
															}
															Bq(setting.j());
														}
														else
														{
															flag = !setting.w("OAEPMGF1HashAlgorithm");
															if (!flag)
															{
																flag = !setting.r();
																if (!flag)
																{
																	return  "" + oC();
																}
																Bc(setting.j());
															}
															else
															{
																flag = !setting.w("OAEPParams");
																if (!flag)
																{
																	flag = !setting.r();
																	if (!flag)
																	{
																		return  "" + ok();
																	}
																	BL(setting.j());
																}
																else
																{
																	flag = !setting.w("ApplyB64Encoding");
																	if (!flag)
																	{
																		flag = !setting.r();
																		if (!flag)
																		{
																			return  "" + p;
																		}
																		p = setting.x();
																	}
																	else
																	{
																		flag = !setting.w("UseOldRSA");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				this.Y = setting.x();
																				return  "";
																			}

																			return  "" + this.Y;
																		}
																		flag = !setting.w("UsePSS");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				N = setting.x();
																				return  "";
																			}

																			return  "" + N;
																		}
																		flag = !setting.w("RequireOAEP");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				bqw = setting.x();
																				return  "";
																			}

																			return  "" + bqw;
																		}
																		flag = !setting.w("RequirePSS");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				bqx = setting.x();
																				return  "";
																			}

																			return  "" + bqx;
																		}
																		flag = !setting.w("CheckRSADigestInfo");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				bqz = setting.x();
																				return  "";
																			}

																			return  "" + bqz;
																		}
																		flag = !setting.w("WrapDigestInfo");
																		if (!flag)
																		{
																			flag = !setting.r();
																			if (!flag)
																			{
																				return  "" + this.l();
																			}
																			r(setting.x());
																			return  "";
																		}
																		flag = !setting.w("CloseInputStreamAfterProcess");
																		if (!flag)
																		{
																			flag = !setting.r();
																			if (!flag)
																			{
																				return  "" + this.closeInputStream;
																			}
																			closeInputStream = setting.x();
																			return  "";
																		}
																		flag = !setting.w("CloseOutputStreamAfterProcess");
																		if (!flag)
																		{
																			flag = !setting.r();
																			if (!flag)
																			{
																				return  "" + this.closeOutputStream;
																			}
																			closeOutputStream = setting.x();
																			return  "";
																		}
																		flag = !setting.w("SMIMECapabilities") || !setting.r();
																		if (!flag)
																		{
																			return  brm;
																		}
																		flag = !setting.w("SignatureScheme") || !setting.r();
																		if (!flag)
																		{
																			return  brn;
																		}
																		flag = !setting.w("EncryptionPaddingScheme") || !setting.r();
																		if (!flag)
																		{
																			return  R;
																		}
																		flag = !setting.w("InputContentType");
																		if (!flag)
																		{
																			flag = !setting.r();
																			if (!flag)
																			{
																				return  bre;
																			}
																			bre = setting.j();
																			return  "";
																		}
																		flag = !setting.w("InputContentTransferEncoding");
																		if (!flag)
																		{
																			flag = !setting.r();
																			if (!flag)
																			{
																				return  brf;
																			}
																			brf = setting.j();
																			return  "";
																		}
																		// Write-only. The value must split on a comma into
																		// exactly two parts: the first is decoded by Pb.j as
																		// the signature and the second as the content, so
																		// "A,B" verifies signature A against content B. Any
																		// other part count throws error 0.
																		flag = !setting.w("VerifyMessageSignature") || setting.r();
																		if (!flag)
																		{
																			parts = Pb.T(setting.U(), ",", true);
																			flag = parts.Length == 2;
																			if (!flag) throw new EdiEngineException(0, "Invalid input parameters.");
																			signatureData = Pb.j(parts[0]);
																			contentData = Pb.j(parts[1]);
																			x(signatureData, contentData);
																			return  "";
																		}

																		// Write-only: the decoded value is parsed by Bh, and
																		// the certificate text it builds is returned instead
																		// of "".
																		flag = !setting.w("SignerCertsThumbprint") || setting.r();
																		if (!flag)
																		{
																			signatureData = Pb.j(setting.U());
																			return this.Bh(signatureData);
																		}

																		flag = !setting.w("UseCryptoAPI");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				// UseCryptoAPI is the inverse of the flag behind
																				// base.l(), so writing true stores false through q
																				// and reading returns !base.l().
																				q(!setting.x());
																				return  "";
																			}

																			return  "" + !base.l();
																		}
																		flag = !setting.w("CSP");
																		if (!flag)
																		{
																			// CSP is available only while base.l() is false;
																			// otherwise both reads and writes throw error 204.
																			flag = !base.l();
																			if (!flag)
																			{
																				throw new EdiEngineException(204, "Getting the CSP is not available when not using the Crypto API.");
																			}
																			flag = setting.r();
																			if (!flag)
																			{
																				BB(setting.U());
																				return  "";
																			}

																			return this.oQ();
																		}

																		flag = !setting.w("UseInternalSecurityAPI");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				q(setting.x());
																				return  "";
																			}

																			return  "" + base.l();
																		}

																		flag = !setting.w("UseFIPSCompliantAPI");
																		if (!flag)
																		{
																			flag = setting.r();
																			if (!flag)
																			{
																				// The write stores the inverse in Y and still passes
																				// the setting to base.cs; a read reports um.adb, not
																				// Y.
																				this.Y = !setting.x();
																				return  base.cs(setting);
																			}

																			return  "" + um.adb;
																		}
																	}
																}
															}
														}
														return  base.cs(setting);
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

		public void m(EngineStream stream)
		{
			brp = stream;
		}

		public void F(EngineStream stream)
		{
			brq = stream;
		}

		/// <summary>
		/// These wrappers run BE with a fixed operation code: o uses 2 (oT), j uses 3 (ol), v uses
		/// 5 (os), d uses 6 (oW), and C uses 1, which only resets through om.
		/// </summary>
		public void o()
		{
			BE(2);
		}

		public void j()
		{
			BE(3);
		}

		public void v()
		{
			BE(5);
		}

		public void d()
		{
			BE(6);
		}

		public void C()
		{
			BE(1);
		}

		public void w(CertificateObject cert)
		{
			M = cert;
		}

		public CertificateObject m()
		{
			return M;
		}

		public void P(CertificateObject cert)
		{
			bru = cert;
		}

		public void q(CertificateObject cert)
		{
			brt = cert;
		}

		/// <summary>
		/// If a verification is running in oW, the new signer list, which includes this
		/// certificate, is handed straight to it.
		/// </summary>
		public void v(CertificateObject cert)
		{
			brs = cert;
			if (activeVerifier != null)
			{
				activeVerifier.ha(GetSignerCerts());
			}
		}

		public CertificateObject i()
		{
			return brs;
		}


		public EngineArrayList T()
		{
			return brv;
		}


		public void o(bool value)
		{
			E = value;
		}

		public void r(bool value)
		{
			a = value;
		}

		public bool l()
		{
			return a;
		}

		/// <summary>
		/// The uppercased name is passed through Pb.e, and the result picks the key size before
		/// ContentEncryptionAlgorithms.d converts H. A later rule sets bqp to 128 when H equals
		/// either of the two listed OIDs and no size was matched. For "3DES" from om no name
		/// matches, so bqp stays 0 unless that later rule applies.
		/// </summary>
		public void d(string algorithm)
		{
			algorithm = algorithm.ToUpper();
			H = Pb.e(algorithm);
			bool flag = !H.Equals("RC2CBC40");

			if (!flag)
			{
				bqp = 40;
			}
			else
			{
				flag = !H.Equals("RC2CBC64");
				if (!flag)
				{
					bqp = 64;
				}
				else
				{
					flag = !H.Equals("RC2CBC128");
					if (!flag)
					{
						bqp = 128;
					}
					else
					{
						flag = !H.Equals("AESCBC128");
						if (!flag)
						{
							bqp = 128;
						}
						else
						{
							flag = !H.Equals("AESCBC192");
							if (!flag)
							{
								bqp = 192;
							}
							else
							{
								flag = !H.Equals("AESCBC256");
								if (!flag)
								{
									bqp = 256;
								}
								else
								{
									bqp = 0;
								}
							}
						}
					}
				}
			}

			H = ContentEncryptionAlgorithms.d(H);
			flag = !(H.Equals("1.2.840.113549.3.2") || H.Equals("2.16.840.1.101.3.4.1.2")) || bqp != 0;

			if (!flag)
			{
				bqp = 128;
			}
		}

		public string F()
		{
			return H;
		}

		public void j(string headers)
		{
			brl = Pb.e(headers);
		}

		public string U()
		{
			return x(brc);
		}

		public void A(string headers)
		{
			MimeHeaders.F(brc, headers);
		}

		public EngineArrayList op()
		{
			return brd;
		}

		/// <summary>
		/// Joins headers as "Name: value\r\n" per entry; an entry with an empty name becomes "
		/// value\r\n" with a leading space. For example, Content-Type with text/plain gives
		/// "Content-Type: text/plain\r\n".
		/// </summary>
		public string x(EngineArrayList headers)
		{
			string result = "";

			int index = 0;
			while (index < headers.j())
			{
				bool flag = ((HeaderField)headers.q(index)).v().Length <= 0;
				if (!flag)
				{
					result = result + ((HeaderField)headers.q(index)).v() + ":";
				}
				result = result + " " + ((HeaderField)headers.q(index)).C() + "\r\n";
				index++;
			}
			return result;
		}

		public void K(string headers)
		{
			MimeHeaders.F(brd, headers);
		}

		public string oo()
		{
			return x(brd);
		}

		/// <summary>
		/// Reports true when the lowercased text of brc contains any of the three markers anywhere,
		/// in names or values; with no headers it returns false.
		/// </summary>
		public bool oj()
		{
			string headers = x(brc).ToLower();
			bool flag = headers.IndexOf("application/pkcs7-signature") == -1;
			if (!flag) return true;
			flag = headers.IndexOf("application/x-pkcs7-signature") == -1;
			if (!flag) return true;
			flag = headers.IndexOf("signed-data") == -1;
			if (!flag) return true;
			return false;
		}

		/// <summary>
		/// Same test as oj with the enveloped-message markers.
		/// </summary>
		public bool oB()
		{
			string headers = x(brc).ToLower();
			bool flag = headers.IndexOf("application/pkcs7-mime") == -1;
			if (!flag) return true;
			flag = headers.IndexOf("application/x-pkcs7-mime") == -1;
			if (!flag) return true;
			flag = headers.ToLower().IndexOf("enveloped-data") == -1;
			if (!flag) return true;
			return false;
		}

		public EngineArrayList oE()
		{
			return brg;
		}

		public string og()
		{
			return brk;
		}

		public void y(string algorithm)
		{
			algorithm = algorithm.ToUpper();
			brk = ContentEncryptionAlgorithms.d(Pb.e(algorithm));
		}

		/// <summary>
		/// Any exception from Pb.S makes this return null instead of propagating.
		/// </summary>
		public byte[] ov()
		{
			try
			{
				return Pb.S(bro, false);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		public bool oX()
		{
			return p;
		}

		public void Z(bool value)
		{
			p = value;
		}

		public void Bm(bool value)
		{
			brr.m(value);
		}

		protected internal string oQ()
		{
			return t;
		}

		protected internal void BB(string csp)
		{
			t = csp;
		}

		/// <summary>
		/// Like x(EngineArrayList), but an entry with an empty name is written without the leading
		/// space, so the value starts the line.
		/// </summary>
		public string BF(EngineArrayList headers)
		{
			string result = "";

			int index = 0;
			while (index < headers.j())
			{
				HeaderField header = (HeaderField)headers.q(index);
				bool flag = header.v().Length <= 0;
				if (!flag)
				{
					result = result + header.v() + ": ";
				}
				result = result + header.C() + "\r\n";
				index++;
			}
			return result;
		}

		public void Bw(bool value)
		{
			this.Y = value;
		}

		public void BP(bool value)
		{
			N = value;
		}

		public void Bq(string algorithm)
		{
			oaepRsaHashAlgorithm = algorithm;
		}

		public string od()
		{
			return oaepRsaHashAlgorithm;
		}

		public string oC()
		{
			return oaepMgf1HashAlgorithm;
		}

		public void Bc(string algorithm)
		{
			oaepMgf1HashAlgorithm = algorithm;
		}

		public void BL(string parameters)
		{
			oaepParams = parameters;
		}

		public string ok()
		{
			return oaepParams;
		}

		private td GetProvider()
		{
			if (cryptoProvider == null)
			{
				cryptoProvider = new td(this);
			}
			return (td)cryptoProvider;
		}

		/// <summary>
		/// Maps bqr to a hash name and stores the digest of data in bro. A bqr outside 1 to 6
		/// returns early and leaves bro as it was, and a CryptographicException is rethrown wrapped
		/// in EdiEngineException.
		/// </summary>
		protected internal void Bv(byte[] data)
		{
			string algorithm = "";
			bool flag = !(bqr == 2);

			if (!flag)
			{
				algorithm = "md5";
			}
			else
			{
				flag = !(bqr == 1);

				if (!flag)
				{
					algorithm = "sha1";
				}
				else
				{
					flag = !(bqr == 4);

					if (!flag)
					{
						algorithm = "sha-256";
					}
					else
					{
						flag = !(bqr == 5);

						if (!flag)
						{
							algorithm = "sha-384";
						}
						else
						{
							flag = !(bqr == 6);

							if (!flag)
							{
								algorithm = "sha-512";
							}
							else
							{
								flag = !(bqr == 3);

								if (!flag)
								{
									algorithm = "sha-224";
								}
								else
								{
									return;
								}
							}
						}
					}
				}
			}

			try
			{
				bro = RunningHash.P(algorithm, data);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new EdiEngineException(ex);
			}
		}

		internal void oN() {
			bro = um.X;
		}
		/// <summary>
		/// Resets only the operation state, the sources, the header and recipient lists, the
		/// default algorithms, the header block and brs. Flags such as p, Q, k, Y and the OAEP
		/// strings keep their values across a reset.
		/// </summary>
		public void om() {
			bqo = 0;
			bqt = true;
			E = true;
			inputData = um.X;
			outputData = um.X;
			brc.Clear();
			brd.Clear();
			brg.Clear();
		    q(true);
			d("3DES");
			y("SHA256");
			brl = "Content-Type: text/plain\r\n";
			inputFile = "";
			outputFile = "";
			closeInputStream = false;
			closeOutputStream = false;
			bqy = true;
			bre = "";
			brf = "";
			brs = null;
		}

		/// <summary>
		/// Runs one operation. bro is cleared first, and streams are opened for every code except 0
		/// and 1, which only call om and return before jo. Codes 2 to 8 map to oT, ol, oa, os, oW,
		/// oR and oi; any other code opens the streams and closes them again without doing
		/// anything.
		/// </summary>
		internal void BE(int operation) {
			oN();
			bqo = operation;
			bool flag = operation == 0 || operation == 1;

			if (!flag)
			{
				jp();
			}

			try
			{
				switch (operation)
				{
					case 0:
					case 1:
						om();
						return;

					case 2:
						oT();
						break;

					case 3:
						ol();
						break;

					case 4:
						oa();
						break;

					case 5:
						os();
						break;

					case 6:
						oW();
						break;

					case 7:
						oR();
						break;

					case 8:
						oi();
						break;
				}
			}
			catch (EdiEngineException ex)
			{
				// On failure the td provider path gets its x() call. Otherwise only streams that
				// jp created are closed, and errors while closing are swallowed so that the
				// original exception is the one rethrown.
				flag = !UseExternalProvider();
				if (!flag)
				{
					GetProvider().x();
				}
				else
				{
					try
					{
						flag = !bqs;
						if (!flag)
						{
							inputStream.EV();
							inputStream = null;
						}
						flag = !B;
						if (!flag)
						{
							outputStream.EV();
							outputStream = null;
						}
					}
					catch (System.Exception)
					{
					}
				}

				throw ex;
			}

			// Reached only on success: jo closes the streams and captures outputData, then the
			// operation code is cleared.
			jo();
			bqo = 0;
		}

		/// <summary>
		/// The parse operation hands the input headers and stream to tP. Because bqo is 8 here, jp
		/// and jo skip the provider and jo does not capture outputData.
		/// </summary>
		public void oi() {
			tP parser = new tP(owner);
			parser.x(BF(brc), inputStream);
		}

		public void oT()
		{
			tE encoder;
			EngineStream encrypted;
			int count;
			byte[] buffer;

			bool flag = !UseExternalProvider();

			{
				// The td path receives the streams and both header lists directly. The other path
				// first rebuilds brl from brc and requires a usable recipient certificate through
				// jB.
				if (!flag)
				{
					GetProvider().T(inputStream, outputStream, brc, brd);
				}
				else
				{
					PrepareHeaders(2);
					jB();
					encoder = new tE(adf);
					encoder.T(H);
					encoder.b(brg);
					encoder.F(k);
					encoder.o(od());
					encoder.m(oC());
					encoder.w(ok());
					encoder.bQ(this.Y);
					encoder.y(!Pb.Dp(brf));
					// The first boolean argument is true here, as in oa, and the fourth is false,
					// unlike ol and oa.
					encrypted = encoder.O(inputStream, true, false, false, bqu ? brl : "", p, 0);
					try
					{
						// With IncludeHeaders the produced header block is written to the output
						// before the body; otherwise it is kept in brd for the caller.
						flag = !Q;
						if (!flag)
						{
							outputStream.cz(Pb.Dy(encoder.m()));
						}
						else
						{
							this.K(encoder.m());
						}

						count = 0;
						buffer = new byte[65536];
						// Copies the result in 64 KiB chunks until ca returns zero or less.
						while ((count = encrypted.ca(buffer)) > 0)
						{
							outputStream.Q(buffer, 0, count);
						}
					}
					catch (System.IO.IOException ex)
					{
						throw new EdiEngineException(220, "Unable to encrypt stream (" + EdiEngineException.U((System.Exception)ex, true) + ").");
					}
				}
			}
		}

		public void ol()
		{
			tE encoder;
			EngineStream signed;
			int count;
			byte[] buffer;

			bool flag = !UseExternalProvider();

			{
				if (!flag)
				{
					GetProvider().b(inputStream, outputStream, brc, brd);
				}
				else
				{
					// Signing needs the certificate in M, so jj runs before any encoder is built
					// and throws 222 when it is missing.
					PrepareHeaders(3);
					jj();
					bqr = 0;
					encoder = new tE(adf);
					encoder.d(bqq);
					encoder.n(M);
					encoder.S(bru);
					encoder.r(E);
					encoder.i(this.g);
					encoder.P(brk);
					encoder.A(bqt);
					encoder.K(X);
					encoder.bb(a);
					encoder.bQ(this.Y);
					encoder.bS(N);
					encoder.y(!Pb.Dp(brf));
					signed = encoder.O(inputStream, false, false, true, bqu ? brl : "", p, 0);
					try
					{
						flag = !Q;
						if (!flag)
						{
							outputStream.cz(Pb.Dy(encoder.m()));
						}
						else
						{
							this.K(encoder.m());
						}

						count = 0;
						buffer = new byte[65536];
						while ((count = signed.ca(buffer)) > 0)
						{
							outputStream.Q(buffer, 0, count);
						}
					}
					catch (System.IO.IOException ex)
					{
						throw new EdiEngineException(220, "Unable to encrypt stream (" + EdiEngineException.U((System.Exception)ex, true) + ").");
					}
				}
			}
		}

		public void oa()
		{
			tE encoder;
			EngineStream encoded;
			int count;
			byte[] buffer;

			bool flag = !UseExternalProvider();

			{
				if (!flag)
				{
					GetProvider().u(inputStream, outputStream, brc, brd);
				}
				else
				{
					// Calls both PrepareHeaders with code 4 and jB, then sets every signing and
					// encryption option on one tE. brl is passed whatever bqu holds.
					PrepareHeaders(4);
					jB();
					bqr = 0;
					encoder = new tE(adf);
					encoder.d(bqq);
					encoder.n(M);
					encoder.S(bru);
					encoder.r(E);
					encoder.T(H);
					encoder.i(this.g);
					encoder.P(brk);
					encoder.A(bqt);
					encoder.K(X);
					encoder.b(brg);
					encoder.F(k);
					encoder.o(od());
					encoder.m(oC());
					encoder.w(ok());
					encoder.bb(a);
					encoder.bQ(this.Y);
					encoder.bS(N);
					encoder.y(!Pb.Dp(brf));
					encoded = encoder.O(inputStream, true, false, true, brl, p, 0);
					try
					{
						flag = !Q;
						if (!flag)
						{
							outputStream.cz(Pb.Dy(encoder.m()));
						}
						else
						{
							this.K(encoder.m());
						}

						count = 0;
						buffer = new byte[65536];
						while ((count = encoded.ca(buffer)) > 0)
						{
							outputStream.Q(buffer, 0, count);
						}
					}
					catch (System.IO.IOException ex)
					{
						throw new EdiEngineException(220, "Unable to encrypt stream (" + EdiEngineException.U((System.Exception)ex, true) + ").");
					}
				}
			}
		}

		public void os()
		{
			tC decoder;

			// A header block is read from the input into brc first when IncludeHeaders is on or oU
			// finds one at the start of the stream.
			bool flag = !Q && !oU();

			if (!flag)
			{
				oh();
			}

			flag = !UseExternalProvider();

			{
				if (!flag)
				{
					GetProvider().C(inputStream, outputStream, brc, brd);
				}
				else
				{
					decoder = new tC(owner, adf, outputStream);
					decoder.kh(this.bqy);
					decoder.hf(true);
					decoder.ks(this.Y);
					decoder.kc(this.bqw);
					decoder.kE(this.bqx);
					decoder.kO(this.bqz);
					decoder.hL(M);
					decoder.hI(brt);
					decoder.hD( u);
					decoder.hM( c );
					decoder.hJ(this.bqv);
					// Decodes with the text of brc from U(). Afterwards the output headers, the
					// algorithm found through d(string) and the padding scheme in R are taken from
					// the decoder, and error 192 is raised when decoder.F() reports true.
					decoder.o(U(), inputStream);
					K(decoder.G());
					d(decoder.j());
					R = decoder.e();
					flag = !decoder.F();

					if (!flag) throw new EdiEngineException(192, "Unable to decrypt message.");
				}
			}
		}

		public void oW()
		{
			int code;
			bool flag = !Q && !oU();
			if (!flag)
			{
				oh();
			}
			flag = !UseExternalProvider();
			if (!flag)
			{
				GetProvider().m(inputStream, outputStream, brc, brd);
			}
			else
			{
				try
				{
					// Stored in activeVerifier so that v(CertificateObject) can update the signer
					// list while this verification runs.
					activeVerifier = new tC(owner, adf, outputStream);
					activeVerifier.hW(true);
					activeVerifier.ks(this.Y);
					activeVerifier.kc(this.bqw);
					activeVerifier.kE(this.bqx);
					activeVerifier.kO(this.bqz);
					activeVerifier.ha(GetSignerCerts());
					activeVerifier.hJ(this.bqv);
					activeVerifier.o(U(), inputStream);
					K(activeVerifier.G());
					brs = activeVerifier.w();
					brh = activeVerifier.n();
					brm = activeVerifier.v();
				}
				catch (System.Exception ex)
				{
					// Failures become tS. An EdiEngineException with code 201 keeps that code;
					// every other failure, including other exceptions, becomes 196.
					flag = !(ex is EdiEngineException);
					if (!flag)
					{
						code = ((EdiEngineException)ex).U();
						flag = code == 201;
						if (!flag)
						{
							code = 196;
						}
						throw new tS(ex, code, "Unable to verify signature: " + EdiEngineException.G(ex));
					}
					throw new tS(ex, 196, "Unable to verify signature: " + EdiEngineException.G(ex));
				}
				finally
				{
					activeVerifier = null;
				}
			}
		}

		/// <summary>
		/// Verifies a signature over content supplied as separate byte arrays, without streams or
		/// BE. On success it fills brh, brs, the algorithm through y, bro, brm and brn from the
		/// result, and failures map to tS as in oW.
		/// </summary>
		public void x(byte[] signature, byte[] content)
		{
			try
			{
				SmimeSignatureVerifier verifier = new SmimeSignatureVerifier((Kt)null, (tJ)null, GetSignerCerts(), "", Y, bqz);
				verifier.v(bqx);
				tx result = verifier.e(signature, content);
				brh.H(verifier.x());
				brs = result.Q;
				y(result.M);
				bro = result.e;
				brm = result.bqh;
				brn = result.g;
			}
			catch (System.Exception ex)
			{
				int code;
				bool flag = !(ex is EdiEngineException);

				if (!flag)
				{
					code = ((EdiEngineException)ex).U();
					flag = code == 201;
					if (!flag)
					{
						code = 196;
					}
					throw new tS(ex, code, "Unable to verify signature: " + EdiEngineException.G(ex));
				}
				throw new tS(ex, 196, "Unable to verify signature: " + EdiEngineException.G(ex));
			}
		}

		/// <summary>
		/// Parses the data as CMS content whose inner value is cast to CmsSignedData. For each
		/// signer it takes the certificate from J or else from M.W.y, skipping signers with
		/// neither, and joins the cert.xU() texts with CRLF; with no certificates the result is
		/// empty.
		/// </summary>
		public string Bh(byte[] data)
		{
			CmsContentInfoParser reader = new CmsContentInfoParser();
			reader.x(data);
			CmsSignedData signedData = (CmsSignedData)reader.e.x;
			TextBuilder builder = new TextBuilder();
			int index = 0;
			while (index < signedData.O.m())
			{
				CmsSignerInfo signer = (CmsSignerInfo)signedData.O.r(index);
				CertificateObject cert = null;
				bool flag = signer.J == null;
				if (!flag)
				{
					cert = new CertificateObject(signer.J.C());
				}
				else
				{
					flag = signer.M == null;
					if (!flag)
					{
						cert = new CertificateObject(signer.M.W.y.C());
					}
				}
				flag = cert == null;
				if (!flag)
				{
					flag = builder.U() <= 0;
					if (!flag) builder.hg("\r\n");
					builder.hg(cert.xU());
				}
				index++;
			}
			return builder.H();
		}
		/// <summary>
		/// Builds a new list on every call with brv entries first and brs last. For example, two
		/// entries in brv plus a set brs give three, with brs third.
		/// </summary>
		private EngineArrayList GetSignerCerts()
		{
			EngineArrayList certs = new EngineArrayList();
			bool flag = brv == null || !(brv.j() > 0);

			if (!flag)
			{
				certs.H(brv);
			}

			flag = brs == null;
			if (!flag)
			{
				certs.Add(brs);
			}
			return certs;
		}

		public void oR()
		{
			tC decoder;

			bool flag = !Q && !oU();

			if (!flag)
			{
				oh();
			}
			flag = !UseExternalProvider();

			{
				if (!flag)
				{
					GetProvider().P(inputStream, outputStream, brc, brd);
				}
				else
				{
					// Decrypt-and-verify requires M like signing does. Unlike os, it hands the
					// decoder the headers built by BF instead of U().
					jj();
					decoder = new tC(owner, adf, outputStream);
					decoder.kh(bqy);
					decoder.hf(true);
					decoder.hW(true);
					decoder.ks(Y);
					decoder.kc(bqw);
					decoder.kE(bqx);
					decoder.kO(bqz);
					decoder.hL(M);
					decoder.hD(u);
					decoder.hM(c);
					decoder.ha(GetSignerCerts());
					decoder.o(BF(brc), inputStream);
					K(decoder.G());
					brs = decoder.w();
					brh = decoder.n();
					flag = !decoder.F();

					if (!flag) throw new EdiEngineException(192, "Unable to decrypt message.");
				}
			}
		}

		/// <summary>
		/// Reads one chunk of at most 4096 bytes and looks for um.Y. If tC.x accepts the bytes
		/// before that position, a header block is present. The chunk is pushed back, and
		/// inputStream is replaced by the pushback reader so later reads still see those bytes;
		/// only this first chunk is examined.
		/// </summary>
		public bool oU()
		{
			try
			{
				bool found = false;
				PushbackInputStream reader = new PushbackInputStream(inputStream);
				byte[] buffer = new byte[4096];
				int count = reader.ca(buffer);
				ByteBuffer bytes;
				int position;
				bool flag = count <= 0;

				if (!flag)
				{
					bytes = new ByteBuffer(buffer, 0, count);
					position = bytes.KK(um.Y);

					flag = position < 0 || !tC.x(bytes.e(0, position), true);

					if (!flag) found = true;

					reader.x(bytes.S());
				}
				inputStream = reader;
				return found;
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiEngineException(0, "Error reading data:" + EdiEngineException.G(ex));
			}
		}

		/// <summary>
		/// Reads byte by byte until a blank line, meaning LF followed by LF or LF CR LF. The
		/// terminator is kept, and the bytes are parsed into brc. For "A: b\r\n\r\nbody" it stops
		/// after the second LF, leaving "body" unread in the stream.
		/// </summary>
		public void oh()
		{
			try
			{
				ByteBuffer headers = new ByteBuffer();
				int value = 0;
				while ((value = inputStream.Ep()) > -1)
				{
					headers.i((byte)value);
					bool flag = !(value == 10);

					if (!flag)
					{
						value = inputStream.Ep();
						headers.i((byte)value);
						flag = !(value == 13);

						if (!flag)
						{
							value = inputStream.Ep();
							headers.i((byte)value);
							flag = !(value == 10);

							if (!flag) break;
						}
						else
						{
							flag = !(value == 10);

							if (!flag)
							{
								break;
							}
						}
					}
				}
				A(headers.K());
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiEngineException(0, "Error reading data:" + EdiEngineException.G(ex));
			}
		}

		/// <summary>
		/// True, meaning the td provider handles the operation, when base.l() is false or when
		/// either M or brs reports xp() as "IdEcPublicKey".
		/// </summary>
		private bool UseExternalProvider()
		{
			if (!base.l()) return true;
			return !(M == null || !(this.M.xp() == "IdEcPublicKey")) || brs != null && brs.xp() == "IdEcPublicKey";
		}

		/// <summary>
		/// Resets the ownership flags, then picks the input in order brp, inputFile, inputData and
		/// the output in order brq, outputFile, memory. A flag becomes true only when the stream is
		/// created here, and a missing input file is rethrown as EdiEngineException.
		/// </summary>
		protected internal void jp()
		{
			bool flag = !UseExternalProvider() || bqo == 8;

			if (!flag)
			{
				GetProvider().o();
			}
			bqs = B = false;
			inputStream = brp;

			flag = !(inputStream == null);
			if (!flag) {
				flag = Pb.Dp(inputFile);
				if (!flag) {
					try {
						inputStream = new BufferedInputStream(new FileInputStream(inputFile));
					} catch (System.IO.FileNotFoundException ex) {
						throw new EdiEngineException(ex);
					}
				} else {
					inputStream = new MemoryInputStream(inputData);
				}
				bqs = true;
			}

			outputStream = brq;

			flag = !(outputStream == null);
			if (!flag) {
				flag = Pb.Dp(outputFile);
				if (!flag) {
					try {
						outputStream = new BufferedOutputStream(new FileOutputStream(outputFile));
					} catch (System.IO.FileNotFoundException ex) {
						throw new EdiEngineException((System.Exception)ex);
					}
				} else {
					outputStream = new MemoryOutputStream();
				}
				B = true;
			}
		}

		/// <summary>
		/// Closes the input when it was created here or closeInputStream is set. For a created
		/// output outside operation 8, the bytes are copied to outputData from an underlying
		/// MemoryStream or a MemoryOutputStream, and the output is closed when created here or
		/// closeOutputStream is set.
		/// </summary>
		protected internal void jo()
		{
			System.IO.Stream stream;

			bool flag = !UseExternalProvider() || bqo == 8;

			if (!flag)
			{
				GetProvider().x();
			}

			try
			{
				flag = !bqs && !closeInputStream;
				if (!flag)
				{
					inputStream.EV();
					inputStream = null;
				}
				flag = !B;
				if (!flag)
				{
					flag = bqo == 8;
					if (!flag)
					{
						flag = outputStream == null;
						if (!flag)
						{
							stream = outputStream.b;
							flag = !(stream is System.IO.MemoryStream);
							if (!flag)
							{
								outputData = ((System.IO.MemoryStream)stream).ToArray();
							}
						}
						flag = !(outputStream is MemoryOutputStream);
						if (!flag)
						{
							outputData = ((MemoryOutputStream)outputStream).x();
						}
					}
				}
				flag = !B && !closeOutputStream;
				if (!flag)
				{
					outputStream.EV();
					outputStream = null;
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiEngineException(0, "Error writing data (" + EdiEngineException.U((System.Exception)ex, true) + ").");
			}
		}

		/// <summary>
		/// Throws 222 unless M is set and its pb() returns true.
		/// </summary>
		protected internal void jj()
		{
			if (!(M == null ? false : M.pb()))
			{
				throw new EdiEngineException(222, "No digital id was specified.");
			}
		}

		/// <summary>
		/// Runs an encode with explicit sign, encrypt and extra choices and flags outside BE. It
		/// always uses tE, never the td provider, and does not clear bro or change bqo. The encoded
		/// and output streams are closed before the headers are stored, and jo still runs in
		/// finally.
		/// </summary>
		public void J(bool extra, bool sign, bool encrypt, int flags)
		{
			jp();
			try
			{
				tE encoder = new tE(adf);
				encoder.d(bqq);
				encoder.n(M);
				encoder.S(bru);
				encoder.r(E);
				encoder.T(H);
				encoder.P(brk);
				encoder.b(brg);
				encoder.F(k);
				encoder.o(od());
				encoder.m(oC());
				encoder.w(ok());
				encoder.bb(a);
				encoder.bQ(this.Y);
				encoder.bS(N);
				EngineStream encoded = encoder.O(inputStream, encrypt, extra, sign, brl, p, flags);
				try
				{
					int count = 0;
					byte[] buffer = new byte[65536];
					while ((count = encoded.ca(buffer)) > 0)
					{
						outputStream.Q(buffer, 0, count);
					}
					encoded.EV();
					outputStream.EV();
					K(encoder.m());
				}
				catch (System.IO.IOException ex)
				{
					throw new EdiEngineException(220, "Unable to encrypt stream(" + EdiEngineException.U((System.Exception)ex, true) + ").");
				}
			}
			finally
			{
				jo();
			}
		}

		/// <summary>
		/// Encodes a whole byte array in memory with the current signing and encryption settings,
		/// without opening or closing streams.
		/// </summary>
		public byte[] Bo(byte[] data)
		{
			tE encoder = new tE(adf);
			encoder.d(bqq);
			encoder.n(M);
			encoder.S(bru);
			encoder.r(E);
			encoder.T(H);
			encoder.P(brk);
			encoder.b(brg);
			encoder.bb(a);
			encoder.bQ(this.Y);
			encoder.bS(N);
			return encoder.bn(data);
		}

		/// <summary>
		/// Decodes with caller-chosen decrypt and verify switches. On success it copies the output
		/// headers, signer certificate, results and Pb.U(decoder.l()) into bro, while the finally
		/// block runs jo whether or not decoding succeeds.
		/// </summary>
		public void i(bool decrypt, bool verify, bool optionA, bool optionB)
		{
			jp();
			try
			{
				tC decoder = new tC(owner, adf, outputStream, false, optionA, optionB);
				decoder.hf(decrypt);
				decoder.hW(verify);
				decoder.ks(Y);
				decoder.kc(bqw);
				decoder.kE(bqx);
				decoder.kO(bqz);
				decoder.hL(M);
				decoder.ha(GetSignerCerts());
				decoder.o(BF(brc), inputStream);
				K(decoder.G());
				brs = decoder.w();
				brh = decoder.n();
				bro = Pb.U(decoder.l());
			}
			finally
			{
				jo();
			}
		}

		/// <summary>
		/// Counts brg entries whose pW() is non-empty and throws 199 when there are none, so two
		/// recipient certificates with empty pW() still fail.
		/// </summary>
		protected internal void jB()
		{
			int count = 0;
			int index = 0;
			bool flag;
			while (index < brg.j())
			{
				flag = ((CertificateObject)brg.q(index)).pW().Length <= 0;
				if (!flag) count++;
				index++;
			}
			flag = !(count == 0);
			if (!flag)
			{
				throw new EdiEngineException(199, "An encryption certificate was not specified.");
			}
		}

		/// <summary>
		/// Events are forwarded to owner only when the constructor received a Kt; otherwise they
		/// are discarded.
		/// </summary>
		public override void FireError(int code, string message) {
			if (owner != null) {
				owner.FireError(code, message);
			}
		}

		public void ch(string name, string value, string detail) {
			if (owner != null) {
				owner.ch(name, value, detail);
			}
		}

		public void cY(string name, string value) {
			if (owner != null) {
				owner.cY(name, value);
			}
		}

		/// <summary>
		/// Returns "" when either the name or the value equals "". Otherwise it formats "name: "
		/// plus the value through MimeHeaderCodec.j at the given width and ends with CRLF; m uses
		/// int.MaxValue as the width.
		/// </summary>
		public static string w(string name, string value, int width)
		{
			if (!(value.Equals("") ? true : name.Equals("")))
			{
				return MimeHeaderCodec.j(name + ": ", value, width, "") + "\r\n";
			}
			else
			{
				return "";
			}
		}

		public static string m(string name, string value)
		{
			return w(name, value, int.MaxValue);
		}

		public static string S(EngineArrayList headers, string name)
		{
			return MimeHeaderCodec.P(MimeHeaders.T(MimeHeaders.d(headers, name)));
		}

		public void BI(string file)
		{
			inputFile = file;
		}

		public void Br(byte[] data)
		{
			inputData = data;
		}

		public void Bs(string file)
		{
			outputFile = file;
		}

		/// <summary>
		/// Bytes captured by jo from a memory output created for the last operation. om resets this
		/// to um.X.
		/// </summary>
		public byte[] jE()
		{
			return outputData;
		}

		/// <summary>
		/// Works on a clone, so brc itself is unchanged. An empty list gets a plain-text
		/// Content-Type with 8bit encoding for code 2 or 7bit for codes 3 and 4. For signing codes
		/// with existing headers, an 8bit encoding is added only when none is present. bre and brf
		/// then override the matching header or are appended, and the result becomes brl.
		/// </summary>
		private void PrepareHeaders(int operation)
		{
			EngineArrayList headers = (EngineArrayList)brc.Clone();
			int typeIndex;
			int encodingIndex;

			bool flag;
			switch (operation)
			{
				case 2:
					flag = !(headers.j() == 0);
					if (!flag)
					{
						headers.Add(new HeaderField("Content-Type", "text/plain; charset=\"iso-8859-1\""));
						headers.Add(new HeaderField("Content-Transfer-Encoding", "8bit"));
					}
					break;
				case 3:
				case 4:
					flag = !(headers.j() == 0);
					if (!flag)
					{
						// For example, empty brc with code 3 and brf = "base64", where Pb.Dp is
						// false, gives brl = "Content-Type: text/plain;
						// charset=\"iso-8859-1\"\r\nContent-Transfer-Encoding: base64\r\n".
						headers.Add(new HeaderField("Content-Type", "text/plain; charset=\"iso-8859-1\""));
						headers.Add(new HeaderField("Content-Transfer-Encoding", "7bit"));
					}
					else
					{
						flag = FindHeader(headers, "Content-Transfer-Encoding") >= 0;
						if (!flag)
						{
							headers.Add(new HeaderField("Content-Transfer-Encoding", "8bit"));
						}
					}
					break;
			}
			typeIndex = FindHeader(headers, "Content-Type");
			encodingIndex = FindHeader(headers, "Content-Transfer-Encoding");
			flag = Pb.Dp(bre);
			if (!flag)
			{
				flag = typeIndex >= 0;
				if (!flag)
				{
					headers.Add(new HeaderField("Content-Type", bre));
				}
				else
				{
					((HeaderField)headers.T(typeIndex)).w(bre);
				}
			}
			flag = Pb.Dp(brf);
			if (!flag)
			{
				flag = encodingIndex >= 0;
				if (!flag)
				{
					headers.Add(new HeaderField("Content-Transfer-Encoding", brf));
				}
				else
				{
					((HeaderField)headers.T(encodingIndex)).w(brf);
				}
			}
			brl = BF(headers);
		}

		/// <summary>
		/// Returns the index of the first header whose lowercased name compares equal through
		/// Pb.ft, skipping null entries, or -1 when none matches.
		/// </summary>
		private int FindHeader(EngineArrayList headers, string name)
		{
			int index = 0;
			while (index < headers.j())
			{
				HeaderField header = (HeaderField)headers.q(index);
				bool flag = header == null || Pb.ft(header.v().ToLower(), name.ToLower()) != 0;
				if (!flag) return index;
				index++;
			}
			return -1;
		}
	}
#pragma warning restore
}
