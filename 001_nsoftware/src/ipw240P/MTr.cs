/*
 * Transfer base that sits under an HTTP-style component. It holds configuration, encryption and
 * compression settings, the upload and download sources and destinations, header lists, and
 * progress tracking. Downloads are routed by e either straight to the local file or stream, or
 * into a temp file or wrapped stream that DH later decrypts or decompresses through R and Crypt.
 * Uploads are sent in pages of wlt bytes by i, which calls the overridable DD for each page.
 * Start, transfer and end events from the base pass through WT, NB and WW, which forward them to
 * the owner and drive the UpdateProgress state machine. TC and ResetState must run to restore
 * defaults between uses.
 */
using System;
using nsoftware.IPWorks;

namespace ipw240P
{
	/// <summary>
	/// Most settings are exposed as getter and setter pairs with short names, and WB maps them to
	/// configuration strings. For example, FragmentSize is stored in wlt, EncryptionKey in t,
	/// EncryptionIV in wlr, TempPath in x and TransferredDataLimit in Q.
	/// </summary>
	internal abstract class MTr : MNJ
	{
		protected internal bool wlo;
		private bool allowTransferEventOnly=false;		
		/// <summary>
		/// Byte limit that SP passes to IQ while a download is active. SP passes 0 otherwise.
		/// </summary>
		protected internal long Q=0;
		protected internal int wlq=0;
		protected internal int wls=0;
		/// <summary>
		/// Page size for uploads in i and ReadPage. ResetState sets it to 10485760, which is 10 ×
		/// 1048576.
		/// </summary>
		protected internal int wlt;
		protected internal bool w=false;
		protected internal bool wlv;
		/// <summary>
		/// Minimum change in percent between two progress events. ReportProgress checks it, and it
		/// must be in the range 0 to 99.
		/// </summary>
		protected internal int I;
		/// <summary>
		/// Start offset. It shifts the Range value in XS, sets the first upload page in i, and
		/// marks a download as resumed in xj, XX and e.
		/// </summary>
		protected internal long wlx=0;
		protected internal bool wly=false;
		protected internal bool A=false;
		private int compressionMethod=0;
		protected internal bool wmd=false;
		private int totalPages=0;
		private int donePages=0;
		private bool interrupted=false;
		protected internal bool r=false;
		/// <summary>
		/// Temp file path for downloads that must be decrypted or decompressed after arrival. DH
		/// clears it once the file has been processed.
		/// </summary>
		protected internal euH F=new euH();
		protected internal euH wlr=new euH();
		protected internal euH t=new euH();
		protected internal euH l=new euH();
		protected internal euN wlu=new euN();
		protected internal eax wma=null;
		protected internal eax C=null;
		/// <summary>
		/// Range value such as "500-999". XS combines it with wlx, and the resume checks treat "0-"
		/// as a download that is not resumed.
		/// </summary>
		protected internal euH N=new euH();
		protected internal euH h=new euH();
		protected internal euH wlw=new euH();
		protected internal euH x=new euH();
		protected internal euH a=new euH();
		protected internal eaa wmb=new eaa();
		protected internal eaa wmc=new eaa();
		protected internal bool D=true;
		/// <summary>
		/// Set only when the component is an Mga. While it is null, every event forwarder below
		/// does nothing.
		/// </summary>
		private Mga owner=null;
		private MJo hasher=new MJo();
		public MTr(object component, object context) : base(component, context)
		{
			if(component is Mga)owner=(Mga)component;
			ResetState();
		}
		private void ResetState()
		{
			// Restores every default. nestLevel is zeroed before xy(), so that xy's decrement
			// drops it to -1 and its reset brings it back to 0.
			wlo=true;
			wmd=false;
			wma=null;
			Q=0;
			wlq=0;
			wls=0;
			totalPages=0;
			donePages=0;
			wlt=10485760;
			interrupted=false;
			w=false;
			wlv=true;
			nestLevel=0;
			I=1;
			r=false;
			wlx=0L;
			C=null;
			// UsePlatformHash starts as true.
			z(true);
			A=false;
			xy();
			xE();
			this.SN(1048576);
			F.vS();
			wlr.vS();
			t.vS();
			l.vS();
			wlu.X();
			wmb.Clear();
			wmc.Clear();
			N.vS();
			a.vS();
			x.vS();
			base.WB("AlwaysFireStartTransfer=True");
			allowTransferEventOnly=false;
			xts.k("utf-8");
			xts.q("utf-8");
			compressionMethod=0;
		}
		public int OD()
		{
			return wlq;
		}
		public void V(int value)
		{
			// The range 0 to 12 matches the cases handled by Sd.
			if(value<0||value>12)throw new euS(202, "Invalid encryption algorithm.");
			wlq=value;
		}
		public string OC()
		{
			return wlr.vT();
		}
		public void X(string value)
		{
			wlr.aE(value);
		}
		public string OT()
		{
			return t.vT();
		}
		public void k(string value)
		{
			t.aE(value);
		}
		public string OW()
		{
			return l.vT();
		}
		public void q(string value)
		{
			l.aE(value);
		}
		public int OS()
		{
			return wls;
		}
		public void P(int value)
		{
			if(value<0||value>1)throw new euS(202, "Invalid KDF algorithm.");
			wls=value;
		}
		public virtual int Op() {return wlt;}
		public virtual void xC(int value)
		{
			// FragmentSize must be at least 1. i divides by it and ReadPage takes the minimum with
			// it.
			if(value<1||value>int.MaxValue)throw new euS(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			wlt=value;
		}
		public string OO()
		{
			return Ox();
		}
		/// <summary>
		/// The local file path and the two streams are mutually exclusive. A non-empty path drops
		/// both streams, and setting a non-null stream through SX or Sk calls X on wlu. Whichever
		/// was set last is the one used.
		/// </summary>
		public void n(string value)
		{
			wlu.s(value);
			if(wlu.V()!=0)
			{
				SX(null);
				Sk(null);
			}
		}
		public string Ox()
		{
			return wlu.k();
		}
		protected internal virtual void d(euN value){}
		public bool Ov()
		{
			return w;
		}
		public void c(bool value)
		{
			w=value;
		}
		public int OH()
		{
			return I;
		}
		public void i(int value)
		{
			// A value of 0 makes ReportProgress fire on every update.
			if(value<0||value>99)throw new euS(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			I=value;
		}
		public long OG()
		{
			return wlx;
		}
		public void b(long value)
		{
			// Negative values are clamped, so -5 is stored as 0.
			wlx=value < 0 ? 0 : value;
		}
		public void z(bool value)
		{
			if(value!=wly)
			{
				wly = value;
			}
		}
		public void SV(int value)
		{
			// Values 1 to 3 turn compression on, and the stream wrappers receive
			// compressionMethod-1, which is 0 to 2.
			if(value<0||value>3)
			{
				throw new euS(202, "Invalid compression method.");
			}
			compressionMethod=value;
		}
		public int Or()
		{
			return compressionMethod;
		}
		///<summary>
		///  Resets the component to its initial state.
		///</summary>
		public override void TC()
		{
			// IQ(0) removes any transfer limit before the fields are reset.
			base.TC();
			IQ(0);
			ResetState();
		}
		///<summary>
		///  Sets or returns the value of the specified configuration setting.
		///</summary>
		protected internal override string WB(euk setting)
		{
			// Each branch answers a query when setting.h() is true and returns the current value.
			// Otherwise it stores the parsed value and falls through to return "". Names it does
			// not recognise go to the base.
			if(setting.P("AccumulatePages"))
			{
				if(setting.h()) return wlo?"True":"False";
				wlo = setting.J();
			}
			else if(setting.P("AllowTransferEventOnly"))
			{
				if(setting.h()) return allowTransferEventOnly?"True":"False";
				allowTransferEventOnly = setting.J();
			}
			else if(setting.P("DownloadTempFile"))
			{
				if(setting.h()) return F.vT();
				F.aE(setting.R());
			}
			else if(setting.P("EncryptionIV"))
			{
				if(setting.h()) return OC();
				X(setting.R());
			}
			else if(setting.P("EncryptionKey"))
			{
				if(setting.h()) return OT();
				k(setting.R());
			}
			else if(setting.P("EncryptionPasswordKDF"))
			{
				if(setting.h()) return OS().ToString();
				P(setting.P());
			}
			else if(setting.P("FragmentSize"))
			{
				if(setting.h()) return Op().ToString();
				xC(setting.P());
			}
			else if(setting.P("Interrupt"))
			{
				// Interrupt takes effect only when queried. It then runs the base TB, not this
				// class's override, so the interrupted flag is not set.
				if(setting.h()) base.TB();
			}
			else if(setting.P("ProgressAbsolute"))
			{
				if(setting.h()) return wlv?"True":"False";
				wlv = setting.J();
			}
			else if(setting.P("ProgressStep"))
			{
				if(setting.h()) return OH().ToString();
				i(setting.P());
			}
			else if(setting.P("RawRequest") || setting.P("FullRequest"))
			{
				// Raw and full traces exist only when JV() is true, so both reading and writing
				// these settings are rejected without it.
				if(!JV()) throw new euS(602, "You must set TransferredRequest to On first.");
				if(setting.h()) return h.vT();
			}
			else if (setting.P("RawResponse") || setting.P("FullResponse"))
			{
				if(!JV()) throw new euS(602, "You must set TransferredRequest to On first.");
				if(setting.h()) return wlw.vT();
			}
			else if(setting.P("TempPath"))
			{
				if(setting.h()) return x.vT();
				x.aE(setting.R());
			}
			else if(setting.P("TransferredDataLimit"))
			{
				if(setting.h()) return Q.ToString();
				Q = setting.k();
			}
			else if(setting.P("UsePlatformHash"))
			{
				if(setting.h()) return wly?"True":"False";
				z(setting.J());
			}
			else if(setting.P("OAuthResetData"))
			{
				if(setting.h()) return D ? "True" : "False";
				D = setting.J();
			}
			else
			{
				return base.WB(setting);
			}
			return "";
		}
		public override void TB()
		{
			// The flag is set before the base interrupt runs. Oa then reports the interruption
			// once, as error 301.
			interrupted=true;
			base.TB();
		}
		public void SX(eax stream)
		{
			wma=stream;
			if(wma != null) wlu.X();
		}
		public void Sk(eax stream)
		{
			C=stream;
			if(C != null) wlu.X();
		}
		protected internal void Oa()
		{
			if(interrupted)
			{
				// The flag is cleared before throwing, so a second call to Oa does not throw
				// again.
				interrupted=false;
				throw new euS(301, "Interrupted.");
			}
		}
		protected internal int DT(string method, int defaultAction)
		{
			// Matching uses n(...)==0. Code 4 is never produced, and unknown names return
			// defaultAction. DW turns these codes back into names and throws 202 for 4 or any
			// other code.
			if(n("GET", method)==0) return 1;
			else if(n("POST", method)==0) return 2;
			else if(n("HEAD", method)==0) return 3;
			else if(n("PUT", method)==0) return 5;
			else if(n("DELETE", method)==0) return 6;
			else if(n("PATCH", method)==0) return 7;
			else if(n("MOVE", method)==0) return 8;
			else return defaultAction;
		}
		protected internal void DW(int action, euH output)
		{
			switch (action)
			{
				case 1:
					output.aE("GET");
					break;
				case 2:
					output.aE("POST");
					break;
				case 3:
					output.aE("HEAD");
					break;
				case 5:
					output.aE("PUT");
					break;
				case 6:
					output.aE("DELETE");
					break;
				case 7:
					output.aE("PATCH");
					break;
				case 8:
					output.aE("MOVE");
					break;
				default:
					throw new euS(202, "Invalid HTTP action.");
			}
		}
		protected internal void Sq(long position)
		{
			// A negative position is ignored. This lets a -1 from Of, which means no upload
			// stream, pass through without effect.
			if(C==null || position<0) return;
			try
			{
				C.O.Seek(position, System.IO.SeekOrigin.Begin);
			}
			catch (System.IO.IOException e)
			{
				throw new euS(612, euS.R(e));
			}
		}
		protected internal long Of()
		{
			if(C==null)
			{
				return -1;
			}
			else
			{
				// The position can be saved and restored only on a seekable stream, so a
				// non-seekable upload stream fails here with error 612.
				if(!C.Sx()) throw new euS(612, "Upload stream must support seeking.");
				return C.O.Position;
			}
		}
		protected internal void SP(bool limit)
		{
			IQ(limit ? Q : 0);
		}
		/// <summary>
		/// Hashes the first source that is present, in this order: data, fileName, the upload
		/// stream C, the local file from Ox(), then fallbackData. Only streams opened here are
		/// closed in the finally block.
		/// </summary>
		protected internal void P(string algorithm, string fileName, euB data, euB fallbackData, bool similarEncryptedOutputs, bool raw, euH output)
		{
			byte[] result;
			eax stream;
			try
			{
				hasher.R(algorithm, false, wly);
			}
			catch (System.Security.Cryptography.CryptographicException ce)
			{
				// A failure to set up the algorithm becomes error 2801. Other failures during
				// hashing are wrapped generically at the catch below.
				throw new euS(2801, ce.Message);
			}
			result = null;
			stream = null;
			try
			{
				if(data!=null)
				{
					hasher.g(data.k(), 0, (int)data.P(), true);
				}
				else if(fileName.Length>0)
				{
					stream = new eag(fileName);
					HashStream(stream);
				}
				else if(C!=null)
				{
					// The upload stream's position is saved and restored around hashing, so a
					// later upload still reads from the same place.
					long start = Of();
					HashStream(C);
					Sq(start);
					// With similarEncryptedOutputs set, the upload stream is closed and detached
					// after hashing, so XL no longer picks it as an upload source.
					if(similarEncryptedOutputs)
					{
						C.WL();
						C=null;
					}
				}
				else if(wlu.V()>0)
				{
					stream = new eag(Ox());
					HashStream(stream);
				}
				else
				{
					hasher.g(fallbackData.k(), 0, (int)fallbackData.P(), true);
				}
				result=hasher.SM();
			}
			catch(System.Exception e)
			{
				throw new euS(e);
			}
			finally
			{
				if(stream!=null)
				{
					try
					{
						// Errors while closing are swallowed so they cannot hide the hash result
						// or the original exception.
						stream.WL();
					}
					catch (System.Exception){}
				}
			}
			if(raw)
			{
				// In raw mode the digest is passed through euT.b and then euT.JG before it is
				// stored. Otherwise output is reset and loaded with the digest bytes through fD
				// and vG.
				output.aE(euT.JG(euT.b(result, false)));
			}
			else
			{
				output.vS();
				output.fD(result);
				output.vG();
			}
		}
		private void HashStream(eax source)
		{
			try
			{
				// Reads 32 KiB at a time until Br returns 0 or less, then completes the hash with
				// a final empty input.
				byte[] buffer=new byte[32768];
				int read=0;
				while ((read=source.Br(buffer, 0, buffer.Length))>0)
				{
					hasher.g(buffer, 0, read, false);
				}
				hasher.Y(euP.xtg, true);
			}
			catch(System.Exception){ throw; }
		}
		protected internal bool OI()
		{
			// Encryption is on when any of the password l, the IV or the key is non-empty. The
			// expression equals l>0 || wlr>0 || t>0.
			return !(l.vO()<=0&&wlr.vO()<=0)||t.vO()>0;
		}
		protected internal bool OK()
		{
			return compressionMethod > 0;
		}
		protected internal System.Security.Cryptography.SymmetricAlgorithm Sd(int algorithm)
		{
			try
			{
				// Codes 5, 6, 8 and 1 also pass a bit count to dgc.c after the cipher is created.
				// Code 10 selects a name distinct from the "aes" used by code 0.
				switch(algorithm)
				{
					case 0:
						return dgc.P("aes");
					case 3:
						return dgc.P("des");
					case 4:
						return dgc.P("idea");
					case 5:
						System.Security.Cryptography.SymmetricAlgorithm ret1 = dgc.P("rc2");
						dgc.c(ret1, 128);
						return ret1;
					case 6:
						System.Security.Cryptography.SymmetricAlgorithm ret2 = dgc.P("rc4");
						dgc.c(ret2, 2048);
						return ret2;
					case 11:
						return dgc.P("chacha20");
					case 8:
						System.Security.Cryptography.SymmetricAlgorithm ret3 = dgc.P("3des");
						dgc.c(ret3, 192);
						return ret3;
					case 1:
						System.Security.Cryptography.SymmetricAlgorithm ret4 = dgc.P("blowfish");
						dgc.c(ret4, 448);
						return ret4;
					case 9:
						return dgc.P("twofish");
					case 2:
						return dgc.P("cast5");
					case 7:
						return dgc.P("xxtea");
					case 10:
						return dgc.P("Rijndael");
					case 12:
						return dgc.P("salsa20");
					default:
						throw new euS(601, "Unsupported algorithm");
				}
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
				throw new euS(601, e.Message);
			}
		}
		internal int DS(int algorithm, int blockSizeBits)
		{
			// Sizes the IV. Codes 11 and 12 use fixed nonce lengths, and all others use one block.
			// For example, a 128-bit block gives 16 bytes.
			if (algorithm == 11) // ChaCha20
			{
				return 12;
			}
			else if (algorithm == 12) // Salsa20
			{
				return 24;
			}
			else return blockSizeBits / 8;
		}
		private void Crypt(eax input, eax output, bool encrypt)
		{
			// Uses CBC with PKCS7 padding, with the key and IV built by DO.
			System.Security.Cryptography.SymmetricAlgorithm cipher = Sd(wlq);
			dgc.V(cipher, System.Security.Cryptography.CipherMode.CBC);
			dgc.s(cipher, System.Security.Cryptography.PaddingMode.PKCS7);
			bool streamCipher = (!((wlq != 6) && (wlq != 11)) || (wlq == 12));
			euH key=new euH();
			euH iv =new euH();
			DO(key, iv);
			try
			{
				dgc.i(cipher, iv.vW());
				dgc.n(cipher, key.vW());
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				throw new euS(2801, "Error when generating Key and IV.");
			}
			byte[] buffer=new byte[262144];
			int read=0;
			euB outBlock=new euB();
			euB pending=new euB();
			int state=0;
			System.Security.Cryptography.ICryptoTransform transform;
			try
			{
				if(encrypt)
				{
					transform=cipher.CreateEncryptor();
				}
				else
				{
					transform=cipher.CreateDecryptor();
				}
			}
			catch(System.Security.Cryptography.CryptographicException e)
			{
				throw new euS(e);
			}
			try
			{
				byte[] end;
				do
				{
					read=input.OB(buffer);
					if(read>0)
					{
						byte[] chunk;
						int count=0;
						int written=0;
						outBlock.q();
						int blockSize = dgc.X(cipher) / 8;
						// The state changes only once some input has been read. The emptiness
						// check after the loop relies on this.
						state=encrypt ? 2 : 3;

						pending.b(buffer, read);
						if(streamCipher)
						{
							count = pending.P();
						}
						else
						{
							// A block cipher always holds back at least one block, so that the
							// final block, padding included, reaches TransformFinalBlock. With
							// 16-byte blocks and 40 pending bytes, (2−1)×16 = 16 bytes are
							// transformed and 24 stay pending.
							count = (pending.P() / blockSize - 1) * blockSize;
						}
						if(count > 0)
						{
							try
							{
								chunk = new byte[count];
								written=transform.TransformBlock(pending.X(), 0, count, chunk, 0);
								outBlock.b(chunk, written);
							}
							catch(System.Exception e)
							{
								throw new euS(euS.R(e));
							}
							// Removes the transformed bytes from the front of pending, keeping the
							// held-back tail for the next read.
							pending.c(count);
						}
						output.xj(outBlock.X());
					}
				}
				while(read>0);
				// Decrypting input that never produced a byte is rejected, except for code 6.
				if(read<=0 && !encrypt && state != 3 && !(wlq == 6))
				{
					throw new euS("Input cannot be empty.");
				}
				try
				{
					end=transform.TransformFinalBlock(pending.X(), 0, pending.P());
				}
				catch(System.Exception e)
				{
					int code = euS.m(e);
					throw new euS(code, euS.R(e));
				}
				output.xj(end);
			}
			catch (System.IO.IOException e)
			{
				throw new euS(305, "An I/O exception has occurred: " + euS.R(e));
			}
		}
		protected internal void R(string fileName, bool encrypt, euB data, eax sourceStream)
		{
			// Requires either data or a local file path. fileName is always the encrypted side:
			// the output when encrypting and the input when decrypting.
			if(data == null && ((euP)this).k(Ox())==0) throw new euS(508, "Must provide either a file or data to encrypt/decrypt.");
			eax fileStream, tempStream;
			eaS memStream = null;
			bool bl=true;
			bool br=true;
			if(encrypt)
			{
				try
				{
					tempStream = new eaL(fileName);
				}
				catch (System.IO.FileNotFoundException e)
				{
					throw new euS(306, "An I/O exception has occurred: " + euS.R(e));
				}
				if(sourceStream != null)
				{
					// A caller's stream is closed at the end only when base.OK() is true. Streams
					// opened here are always closed.
					bl = base.OK();
					fileStream = sourceStream;
				}
				else if(data!=null && data.P()>0)
				{
					fileStream = new eaI(data.X());
				}
				else
				{
					try
					{
						fileStream = new eag(Ox());
					}
					catch (System.IO.FileNotFoundException e)
					{
						throw new euS(305, "An I/O exception has occurred: " + euS.R(e));
					}
				}
				// Compression wraps the plaintext source, so data is compressed before it is
				// encrypted. The decrypt branch reverses this order with MTo on the output.
				if(OK()) fileStream=new MTN(fileStream, compressionMethod-1);
			}
			else
			{
				try
				{
					fileStream = new eag(fileName);
				}
				catch (System.IO.FileNotFoundException e)
				{
					throw new euS(305, "An I/O exception has occurred: " + euS.R(e));
				}
				if(((euP)this).k(Ox())>0)
				{
					try
					{
						tempStream = new eaL(Ox());
					}
					catch (System.IO.FileNotFoundException e)
					{
						throw new euS(306, "An I/O exception has occurred: " + euS.R(e));
					}
				}
				else
				{
					// With no local file, decrypted output goes to memory and is copied into data
					// in the finally block.
					tempStream = memStream = new eaS();
				}
				if(OK()) tempStream=new MTo(tempStream, compressionMethod-1);
			}
			try
			{
				if(OI())
				{
					// When no key, IV or password is set, the input is only copied, and
					// compression still applies through the wrappers.
					Crypt(fileStream, tempStream, encrypt);
				}
				else
				{
					byte[] buffer=new byte[262144];
					int read=0;
					do
					{
						read=fileStream.OB(buffer);if(read>0)
						{
							tempStream.pM(buffer, 0, read);
						}
					}
					while(read>0);
				}
			}
			catch(System.IO.IOException e)
			{
				throw new euS(305, "An I/O exception has occurred: "+euS.R(e));
			}
			finally
			{
				try
				{
					if(bl && fileStream != null)
					{
						fileStream.WL();
						fileStream=null;
					}
					if(br && tempStream != null)
					{
						tempStream.WL();
						// The memory result is copied only after the stream has been closed, so
						// any bytes the wrapper still held are included.
						if(memStream != null && !encrypt && ((euP)this).k(Ox())==0)
						{
							data.V(memStream.R());
						}
						tempStream=null;
					}
				}
				catch(System.IO.IOException)
				{
					throw new euS(304, "Error writing data.");
				}
			}
		}
		private void FinishDecryption(eax stream)
		{
			// Finishes a decrypting wrapper by calling SO, unless base.OK() is true. Any failure
			// is reported as error 2801.
			if(stream != null && stream is MTe && !base.OK())
			{
				try
				{
					stream.SO();
				}
				catch(System.Exception e)
				{
					throw new euS(e, 2801, "Error during decryption.");
				}
			}
		}
		protected internal System.Security.Cryptography.ICryptoTransform OL()
		{
			euH key=new euH();
			euH iv=new euH();
			DO(key, iv);
			// When euP.I is set, only code 0 is allowed, or code 8 when MJo.Sw() is true. The
			// error text refers to FIPS.
			if(euP.I && wlq !=0 && (wlq != 8 || !MJo.Sw()))
			{
				throw new euS("FIPS does not support this algorithm.");
			}
			try
			{
				System.Security.Cryptography.SymmetricAlgorithm s;
				s=Sd(wlq);
				dgc.V(s, System.Security.Cryptography.CipherMode.CBC);
				dgc.s(s, System.Security.Cryptography.PaddingMode.PKCS7);
				return s.CreateDecryptor(key.vW(), iv.vW());
			}
			catch(System.Exception e)
			{
				throw new euS(e.Message);
			}
		}
		protected internal void DO(euH autoKey, euH autoIV)
		{
			// An explicit key and IV are used only when both are set. Each is passed through Dx.
			// If only one of them is set, both are derived from the password instead.
			if(t.vO()>0 && wlr.vO()>0)
			{
				Dx(t.vW(), autoKey);
				Dx(wlr.vW(), autoIV);
			}
			else
			{
				// The error text marks KDF 0 as not FIPS compliant, so it is refused while euP.I
				// is set.
				if(euP.I && wls == 0)
				{
					throw new euS(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
				}

				try
				{
					System.Security.Cryptography.SymmetricAlgorithm sa;
					int keyLen;
					int ivLen;
					sa=Sd(wlq);
					keyLen = dgc.b(sa) / 8;
					ivLen = DS(wlq, dgc.X(sa));
					byte[] key = new byte[keyLen];
					byte[] iv = new byte[ivLen];

					if(wls==0)
					{
						MJz keyAndIV = new MJz();
						keyAndIV.X(l.vT());
						keyAndIV.s(10, key, iv, false);
					}
					else if(wls==1)
					{
						// KDF 1 uses the password's SHA-256 digest as the salt and runs 1000
						// HMAC-SHA256 iterations for keyLen+ivLen bytes. The first keyLen bytes
						// become the key and the rest become the IV. For example, with a 32-byte
						// key and a 16-byte IV, bytes 0 to 31 form the key and bytes 32 to 47 form
						// the IV.
						byte[] salt = MJo.g("sha256", l.vW());
						byte[] gen = MJo.R("HMACSHA256", l.vW(), salt, 1000, keyLen + ivLen);
						eaJ.F(gen, 0, key, 0, key.Length);
						eaJ.F(gen, key.Length, iv, 0, iv.Length);
					}

					autoKey.aQ(key);
					autoIV.aQ(iv);
				}
				catch(System.Exception)
				{
					throw new euS(2801, "Error when generating Key and IV.");
				}
			}
		}
		protected internal void Dx(byte[] value, euH output)
		{
			MyN hash=new MyN(null, xtx);
			hash.n(false);
			hash.m(value);
			hash.i(8);
			try
			{
				hash.R();
			}
			catch(euS)
			{
				output.aQ(euP.xtg);
				return;
			}
			output.aQ(hash.u());
		}
		protected internal void OZ()
		{
			// Runs only when vnm[1].b is zero. IO failures are reported as error 611.
			if(vnm[1].b==0)
			{
				try
				{
					new eaV(Ox()).Y();
				}
				catch(System.IO.IOException e)
				{
					throw new euS(611, euS.R(e));
				}
			}
		}
		protected internal void Si(string fileName)
		{
			// A null or empty name is ignored, and failures are swallowed, so cleanup of the temp
			// file never raises an error.
			if (fileName == null || fileName.Length == 0) return;
			try
			{
				new eaV(fileName).m();
			}
			catch(System.Exception){}
		}
		protected internal void Sb(euH output)
		{
			eaV file;
			string path;
			file=eaV.w(x.vT());
			path=file.CJ();
			output.aE(path);
		}
		protected internal long Sz(string fileName)
		{
			if(((euP)this).k(fileName)>0)
			{
				return new eaV(fileName).k();
			}
			else return 0;
		}
		protected internal long XV(euB data)
		{
			// Counts the bytes left to upload from the first source present: the upload stream's
			// remaining length (0 if that cannot be read), the local file's size, or the length of
			// data.
			if(C!=null)
			{
				try
				{
					return C.O.Length - C.O.Position;
				}
				catch(System.Exception)
				{
					return 0;
				}
			}
			else if(wlu.V()!=0)
			{
				return new eaV(Ox()).k();
			}
			else if(data.P()!=0) return data.P();
			else return 0;
		}
		protected internal void xU()
		{
			if(wlu.V()>0)
			{
				if(!new eaV(Ox()).X()) throw new euS(611, "Cannot open file \"" + Ox()+"\" for reading.");
			}
		}
		protected internal void xj()
		{
			if(wlu.V()>0)
			{
				bool fileExists=new eaV(Ox()).X();
				// Blocks an overwrite only when Overwrite (w) is off, the file exists, wlx is 0,
				// and either r is set, Range is empty, or Range starts with "0-". In other words,
				// the download is not being resumed.
				if(!w & fileExists && (wlx==0 && (!(!r && N.vO()!=0) || N.ax("0-")))) throw new euS(608, "LocalFile exists and Overwrite is set to False.");
			}
		}
		protected internal void XS(euH output)
		{
			output.vS();
			// Without wlx, Range is sent as given. With wlx, both parts are combined. For example,
			// wlx 100 and Range "500-999" give "bytes=600-999", and wlx 100 with no Range gives
			// "bytes=100-".
			if (wlx <= 0 && N.vO() > 0)
			{
				output.aE("bytes=");
				output.aj(N.vT());
			}
			else if(wlx > 0)
			{
				long start = wlx;
				long stop = -1;
				if(N.vO() > 0)
				{
					int index = N.aG('-');
					// Range must contain '-' after at least one digit. An open end such as "500-"
					// leaves stop at -1.
					if(!(index > 0)) throw new euS(202, "The Range property's value is not formatted correctly.");
					output.aI(N);
					output.i(0, index);
					start+=output.va();
					if(N.vO()>index+1)
					{
						output.aE(N.fM(index + 1));
						stop=output.va();
						if(!(start<stop)) throw new euS(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
					}
				}
				output.aE("bytes=");
				output.ap(start);
				output.aD('-');
				if(stop>-1)
				{
					output.ap(stop);
				}				
			}
		}
		protected internal void XX(bool decrypt)
		{
			// Acts only on a resumed download. m(true) applies to the local file for plain data,
			// or to the temp file when decryption or decompression comes afterwards.
			if(wlx>0||(!r&&N.vO()!=0&&!N.ax("0-")))
			{
				if((!decrypt || !OI()) && !(OK()))
				{
					if(wlu.V()>0)
					{
						m(true);
					}
				}
				else
				{
					// A resumed encrypted or compressed download cannot continue into a stream,
					// because it can only resume into the temp file.
					if(wma!=null) throw new euS(609, "Resuming a download of an encrypted file to a stream is not supported.");
					if(F.vO()>0)
					{
						m(true);
					}
				}
			}
		}
		protected internal void Xy(bool decrypt)
		{
			Dv(decrypt, -1);
		}
		protected internal void Dv(bool decrypt, long size)
		{
			e(decrypt, size, true);
		}
		protected internal void e(bool decrypt, long size, bool raiseTransfer)
		{
			// The overwrite check applies only when the download goes to a local file.
			if(wma==null && wlu.V()>0)
			{
				xj();
			}
			SP(true);
			if((decrypt && OI()) || OK())
			{
				if(wma!=null)
				{
					eax stream = wma;
					// The wrappers are layered so that incoming bytes are decrypted by MTe first
					// and then decompressed by MTo before they reach wma.
					if (OK())
					{
						stream = new MTo(stream, compressionMethod - 1);
					}
					if(decrypt && OI())
					{
						stream = new MTe(stream, OL());
					}
					Sf(stream);
				}
				else
				{
					// Without a configured temp file, a name is generated from TempPath. This is
					// refused when resuming, because the partial data would not be found again.
					if(F.vO()==0)
					{
						if(wlx>0||(!r&&N.vO()!=0&&!N.ax("0-"))) throw new euS(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");
						Sb(F);
					}
					Sj(F.vT());
				}
			}
			else
			{
				if(wma!=null)
				{
					Sf(wma);
				}
				else if(wlu.V()>0)
				{
					Sj(OO());
				}
			}
			// Download progress starts in state 3 with the expected size, or -1 if the size is
			// unknown.
			if (raiseTransfer) Xk(size);
		}
		protected internal void xM()
		{
			// Cleanup after a transfer: it resets progress, calls m(false), lifts the transfer
			// limit, and detaches the sources and destinations through OE.
			xy();
			m(false);
			SP(false);
			OE();
		}
		protected internal void DH(euB data, bool decrypt)
		{
			// For plain downloads that are not going to a stream, the body lands in data when
			// there is no local file, and otherwise OZ runs.
			if((!(decrypt || OK()) || F.vO()==0) && wma==null)
			{
				if(wlu.V()==0)
				{
					XT(data);
				}
				else
				{
					OZ();
				}
			}
			// For encrypted or compressed downloads, the temp file is decoded into the local file
			// or into data. The temp file is always removed and the field cleared, even when
			// decoding fails.
			if((decrypt || OK()) && F.vO()>0)
			{
				try
				{
					R(F.vT(), false, data, null);
				}
				finally
				{
					Si(F.vT());
					F.vS();
				}
			}
		}
		protected internal bool XL(string fileName)
		{
			// Picks the upload source in the order fileName, upload stream, local file. It returns
			// true only when none of them is set.
			if(((euP)this).k(fileName)>0) ((Moo)this).X(fileName);
			else if(C != null) Sa(C);
			else if(wlu.V()>0) ((Moo)this).X(Ox());
			else return true;
			return false;
		}
		private void ReadPage(eax stream, euB file, bool fromFile, long total, euB data)
		{
			// Page size is the smaller of wlt and the bytes left. For example, with total 25 MiB,
			// wlt 10 MiB and wlx 20 MiB, the page is 5 MiB.
			int size = ((((total - wlx) > wlt) ? wlt : (int)(total - wlx)));
			if (C != null | fromFile)
			{
				data.d(size);
				int left = size;
				while (left > 0)
				{
					try
					{
						// Keeps reading until the page is full. A read of 0 or less counts as a
						// premature end and becomes error 611 for a file or 612 for a stream.
						int read = stream.Br(data.k(), size - left, left);
						if (read <= 0) throw new System.IO.IOException("Unexpected end of data.");
						left -= read;
					}
					catch (System.IO.IOException e)
					{
						data.q();
						if (fromFile)
							throw new euS(611, "Error when reading file: " + euS.R(e));
						else
							throw new euS(612, "Error when reading stream: " + euS.R(e));
					}
				}
			}
			else
			{
				// Without a stream or file, the page is taken from the in-memory data starting at
				// offset wlx.
				data.J(file.P((int)wlx), size);
			}
		}
		protected internal void i(long total, euB data, string localFile)
		{
			// An empty upload still reports 0% and then 100%, and errors from those events are
			// ignored.
			if (total == 0)
			{
				try
				{
					s(0, 0, 0, 0);
				}
				catch (System.Exception) { }
				try
				{
					s(0, 0, 0, 100);
				}
				catch (System.Exception) { }
			}
			else
			{
				bool fromFile = false;
				eag stream = null;
				// A file named by localFile takes priority over the local file from Ox(). Either
				// one is opened and positioned at wlx. The upload stream is used only when no file
				// applies.
				if (((euP)this).k(localFile) > 0 || (C == null && wlu.V() > 0))
				{
					string fileName = ((((euP)this).k(localFile) > 0) ? localFile : Ox());
					try
					{
						stream = new eag(fileName);
						if (wlx > 0) stream.xU(wlx);
					}
					catch (System.Exception)
					{
						if (stream != null)
						{
							try
							{
								stream.WL();
							}
							catch (System.IO.IOException) { }
						}
						throw new euS(611, "Cannot open file \"" + fileName + "\" for reading.");
					}
					fromFile = true;
				}
				else if (C != null && wlx > 0)
				{
					try
					{
						C.xU(wlx);
					}
					catch (System.Exception)
					{
						throw new euS(612, "Could not seek upload stream to StartByte.");
					}
				}
				// Pages are counted by rounding up. For example, total 25 MiB with wlt 10 MiB
				// gives 2+1 = 3 pages, and wlx 10 MiB counts 1 page as already done.
				totalPages = (int)((total / wlt) + ((total % wlt == 0) ? 0 : 1));
				donePages = (int)(wlx / wlt);
				if (wlx < total)
				{
					Xj(total);
					try
					{
						euB pageData = new euB();
						// Nothing in this loop changes wlx, so it ends only if DD or code it calls
						// advances wlx.
						while (wlx < total)
						{
							gf();
							ReadPage(fromFile ? stream : C, data, fromFile, total, pageData);

							DD(pageData, total);
							donePages++;
							bool[] abort = new bool[1];
							pB(donePages, totalPages, abort);
							// pB receives the page counts and can set abort[0] to stop the upload
							// with error 606.
							if (abort[0])
							{
								throw new euS(606, "Upload was aborted by user.");
							}
						}
					}
					catch (euS)
					{
						if (fromFile)
						{
							try
							{
								stream.WL();
							}
							catch (System.IO.IOException) { }
						}
						throw;
					}
					finally
					{
						xy();
					}
				}

				// The start offset and page counters are cleared after a successful upload, so the
				// next upload starts from zero.
				wlx = 0;
				donePages = totalPages = 0;
				if (C != null && base.OK())
				{
					try
					{
						C.WL();
					}
					catch (System.Exception e)
					{
						throw new euS(612, "Error when closing stream: " + euS.R(e));
					}
				}
				if (fromFile)
				{
					try
					{
						stream.WL();
					}
					catch (System.IO.IOException e)
					{
						throw new euS(611, "Error when closing file: " + euS.R(e));
					}
				}
			}
		}
		protected internal virtual void DD(euB page, long total) { }
		private int ComputePercent()
		{
			// Returns -1 while the total is unknown. For example, 250 of 1000 bytes gives 25. Zero
			// bytes counts as 100 only when the expected total is 0 and a transfer is underway.
			long total=progressBase+progressCurrent;
			if (progressTotal == -1) return -1;
			else if(total==0)
			{
				if (progressTotal == 0 && (progressState == 2 || progressState == 4)) return 100;
				else return 0;
			}
			else if(total==progressTotal) return 100;
			else return (int)(((double)total/progressTotal)*100);
		}
		protected internal void Xk(long size)
		{
			xy();
			// With ProgressAbsolute on, counts include the already-transferred wlx. With it off,
			// wlx is subtracted from the total instead.
			progressBase=(wlv?wlx:0);
			progressCurrent=0;
			if(size>-1)
			{
				progressTotal = size;
				if(!wlv)progressTotal -= wlx;
			}
			progressState = 3;
		}
		private int lastPercent;
		long progressBase;
		long progressCurrent;
		long progressTotal;
		protected internal void Xj(long size)
		{
			// nestLevel counts nested calls, so only the outermost call initialises upload
			// progress in state 1. xy undoes one level each time.
			if(nestLevel == 0)
			{
				xy();
				nestLevel++;
				progressBase=(wlv?wlx:0);
				progressCurrent=0;
				progressTotal=size;
				if(!wlv)progressTotal-=wlx;
				progressState = 1;
			}
			else nestLevel++;
		}
		int nestLevel=0;
		int progressState=0;
		private void ReportProgress(int direction)
		{
			int secpct=ComputePercent();
			if((secpct != -1 && secpct != 100) && secpct-lastPercent < I) {}
			else
			{
				lastPercent=secpct;
				s(direction, progressBase + progressCurrent, progressTotal, lastPercent);
			}
		}
		protected internal void xy()
		{
			ResetProgress(false);
		}
		private void ResetProgress(bool force)
		{
			// Progress resets when the nesting drops below 1, or when forced. The -1 values mark
			// every counter as unset.
			nestLevel--;
			if(force || (1 > nestLevel))
			{
				nestLevel=0;
				progressState = 0;
				progressTotal = progressCurrent = progressBase = -1;
				lastPercent = -1;
			}
		}
		private void UpdateProgress(int direction, long bytesSent)
		{
			// Upload states 1 and 2 react only to direction 0, and download states 3 and 4 react
			// only to direction 1. bytesSent is -1 from the start event, -2 from the end event,
			// and the running count from the transfer event.
			if(progressState!=0 && ((progressState<=2 && direction==0) || (progressState>=3 && direction==1)))
			{
				switch (progressState)
				{
					case 1:
						try
						{
							ReportProgress(direction);
						}
						finally
						{
							progressState=2;
						}
						break;
					case 2:
						if (bytesSent == -1) { }
						else
						{
							if(bytesSent==-2)
							{
								if(progressBase+progressCurrent==progressTotal)
								{
									bytesSent=0;
								}
								else
								{
									// An end event before completion adds the bytes of the
									// finished transfer to the base. For example, after a first 10
									// MiB page, the base becomes 10 MiB and the next page's counts
									// add on top of it.
									progressBase+=progressCurrent;
									progressCurrent=0;
									break;
								}
							}
							else if(progressBase+bytesSent>progressTotal)
							{
								// Counts are capped so the reported total never goes past the
								// expected size.
								bytesSent=progressTotal-progressBase;
							}
							if(bytesSent>=0)progressCurrent=bytesSent;
							try
							{
								ReportProgress(direction);
							}
							finally
							{
								if(progressBase+progressCurrent==progressTotal) ResetProgress(true);
							}
						}
						break;
					case 3:
						if(progressTotal<0)
						{
							// The download total is fixed on the first event. It is -1 when u()
							// and Y() both equal 2, and otherwise vnm[1].b, plus wlx in absolute
							// mode.
							if(u()==2 && Y()==2)
							{
								progressTotal=-1;
							}
							else
							{
								progressTotal = vnm[1].b;
								if(wlv) progressTotal+=wlx;
							}
						}
						try
						{
							ReportProgress(direction);
						}
						finally
						{
							progressState=4;
						}
						break;
					case 4:
						if(bytesSent==-2)
						{
							if(progressBase+progressCurrent==progressTotal)
							{
								bytesSent=0;
							}
							else if(progressTotal==-1)
							{
								ResetProgress(true);
								break;
							}
						}
						if(bytesSent>=0)progressCurrent=bytesSent;
						try
						{
							ReportProgress(direction);
						}
						finally
						{
							if(progressBase+progressCurrent==progressTotal) ResetProgress(true);
						}
						break;
				}
			}
		}
		//Used by other components.
		public static byte[] S= new byte[]{(byte)0xEF, (byte)0xBB, (byte)0xBF};//UTF-8 byte order mark

		/// <summary>
		/// Encodes the text with xts.i and passes -1 as the fourth argument to jK.
		/// </summary>
		protected internal void b(string name, int code, string text)
		{
			m(name, code, text, true);
		}

		protected internal void m(string name, int code, string text, bool flag)
		{
			jK(name, code, xts.i(text), -1, flag);
		}
		protected internal abstract void jK(string p0, int p1, byte[] p2, int p3, bool p4);
		protected internal virtual void OE()
		{
			wmb.Clear();
			wmc.Clear();
			Sj("");
			((Moo)this).X("");
			// w() is read before Sf(null) and Sa(null) run, so that FinishDecryption still
			// receives the stream.
			eax stream=((Moo)this).w();
			Sf(null);
			Sa(null);
			FinishDecryption(stream);
		}
		protected internal void Xr(euH output)
		{
			byte[] b = JZ();
			// A leading UTF-8 BOM is skipped before the body is decoded to text.
			if (euL.b(b,S)) output.aE(xts.X(b, S.Length, b.Length - S.Length));
			else output.aE(xts.c(b));
		}
		protected internal virtual void xB(){}
		protected internal void XT(euB data)
		{
			data.V(JZ());
		}
		protected internal void Dr(int action, bool readResponse)
		{
			euS threw=null;
			euH output;
			try
			{
				// PATCH and MOVE are sent as action 5, with the method name set through It. The
				// finally block always resets It to "", even when SL fails.
				if(action==7)
				{
					It("PATCH");
					action=5;
				}
				else if(action==8)
				{
					It("MOVE");
					action=5;
				}
				SL(action);
			}
			catch(euS e)
			{
				threw=e;
			}
			finally
			{
				It("");
			}
			output=new euH();
			if (threw != null)
			{
				Xr(output);
				// When the request fails with a response body present, and the error is neither
				// 301 nor 201, the body goes to xT before rethrowing. For HEAD, xB runs first.
				if(output.vO()>0 && threw.b()!= 301 && !(threw.b() == 201))
				{
					xT(output);
					throw threw;
				}
				if(action==3)
				{
					xB();
				}
				throw threw;
			}
			if(readResponse)
			{
				Xr(output);
				xO(output);
			}
		}
		protected internal abstract void xT(euH p0);
		protected internal abstract void xO(euH p0);
		private void AppendRequest(euH output)
		{
			if(!JV()) throw new euS(602, "You must set TransferredRequest to ON first.");
			// vij is optional, so the request trace is vik's content, with vij's prefixed when it
			// is present.
			output.aj((vij!=null ? euT.Jk(vij) : "") + euT.Jk(vik.Y()));
		}
		private void AppendResponse(euH output)
		{
			if(!JV()) throw new euS(602, "You must set TransferredRequest to ON first.");
			output.aj(Jt()+"\r\n"+wb()+"\r\n"+euT.JG(JZ()));
		}
		protected internal string XM(string name)
		{
			eaa headers = JY();
			// Returns the value of the first header that matches name, or "" if none matches.
			for (int i = 0; i < headers.Count; i++)
			{
				MBS header = (MBS)headers[i];
				if (header.q(name)) return header.X();
			}

			return "";
		}
		protected internal void xp()
		{
			// Adds the request and response traces to h and wlw. They build up across calls until
			// xE resets them. wmd adds begin and end markers, and any failure is swallowed.
			if(!JV()) return;
			try
			{
				if(wmd == true) h.aj("*********BEGIN REQUEST*********\r\n");
				AppendRequest(h);
				if(wmd == true)
				{
					h.aj("\r\n*********END REQUEST*********\r\n");
					wlw.aj("*********BEGIN RESPONSE*********\r\n");
				}
				AppendResponse(wlw);
				if(wmd == true) wlw.aj("\r\n*********END RESPONSE*********\r\n");
			}
			catch(System.Exception){}
		}
		protected internal void xE()
		{
			h.vS();
			wlw.vS();
		}
		protected internal void Da(string name, string value)
		{
			// Headers in wmb may repeat. The int and string helpers for wmc replace an existing
			// entry with the same name instead.
			V(wmb, name, value, true);
		}
		protected internal void Df(string name, string value)
		{
			if(value!=null && ((euP)this).k(value)>0) Da(name, value);
		}
		protected internal void DI(string name, int value)
		{
			MTT header=new MTT();
			header.J(name);
			header.e(value);
			AddHeader(wmc, header, false);
		}
		protected internal void DK(string name, string value)
		{
			V(wmc, name, value, false);
		}
		protected internal void V(eaa headers, string name, string value, bool allowDuplicates)
		{
			MTT header = new MTT();
			header.J(name);
			header.d(value);
			AddHeader(headers, header, allowDuplicates);
		}
		//Adds Header in such a way that
		//it's Overwritten if it's already in the list.
		private void AddHeader(eaa headers, MTT header, bool allowDuplicates)
		{
			// Headers with an empty name are dropped. When duplicates are not allowed, the first
			// match found by CU has its value replaced.
			if(((euP)this).k(header.i())==0) return;
			int index = allowDuplicates?-1:CU(headers, header.i());
			if(index>=0) ((MTT)headers[index]).d(header.F());
			else headers.Add(header);
		}
		protected internal void u(bool condition, string name, int value)
		{
			if(condition)DI(name, value);
		}
		protected internal void V(bool condition, string name, string value)
		{
			if(condition)DK(name, value);
		}
		protected internal void DL(string name, string value)
		{
			V((value!=null && ((euP)this).k(value)>0), name, value);
		}
		protected internal bool DZ(eaa headers, string name)
		{
			return CU(headers, name)>=0;
		}
		protected internal int CU(eaa headers, string name)
		{
			// Returns the index of the first header whose name matches by e(...)==0, or -1 if none
			// matches.
			for(int c=0;c<headers.Count;c++)
			{
				MTT header=(MTT)(headers[c]);
				if(e(name, header.i())==0)
				{
					return c;
				}
			}
			return -1;
		}

		protected internal void P(string text, string separators, euo list)
		{
			g(text, separators, list, true, false, false);
		}		
		
		protected internal void g(string text, string separators, euo list, bool trim, bool similarEncryptedOutputs, bool require)
		{
			// Empty text leaves the list untouched. Otherwise the list is reset with R before the
			// tokens are added.
			if(((euP)this).k(text)==0)return;
			euy parser=new euy(text, separators, false);
			parser.g(!similarEncryptedOutputs);
			list.R();
			euH token=new euH();
			while(parser.vv())
			{
				token.aE(parser.vO());
				if(trim)
				{
					token.vv();
					// Trimming drops empty tokens unless similarEncryptedOutputs is set. When
					// require is false, a token already in the list is skipped.
					if(!similarEncryptedOutputs && token.vO()==0)
					{
						continue;
					}
				}
				if(!require&&list.n(token.vT())>=0)
				{
				}
				else
				list.k(token.vT());
			}
		}
		protected internal void Cj(string value, string message)
		{
			o(value, message, false);
		}
		protected internal void o(string value, string message, bool missingParameter)
		{
			// A null or empty value raises error 604 when missingParameter is true, and 202
			// otherwise.
			if(value==null||((euP)this).k(value)==0)throw new euS(missingParameter?604:202, message);
		}
		public override void WW(int direction)
		{
			if(owner!=null)owner.FireEndTransfer(direction);
			// -2 marks the end of a transfer for UpdateProgress.
			UpdateProgress(direction, -2);
		}
		public override void FireError(int code, string description)
		{
			if(owner!=null)owner.FireError(code, description);
		}
		public virtual void pB(
				int     DoneC,
				int     TotalC,
			bool[]  close)
		{
		}
		public override void Qp(string field, string value)
		{
			if(owner!=null)owner.FireHeader(field, value);
		}
		public override void BS(int level, string message, string logType)
		{
			if(owner!=null)owner.FireLog(level, message, logType);
		}
		public void s(int direction, long bytesTransferred, long totalBytes, int percentDone)
		{
			if(owner!=null)owner.FireProgress(direction, bytesTransferred, totalBytes, percentDone);
		}
		public override void WT(int direction)
		{
			if(owner!=null)owner.FireStartTransfer(direction);
			// -1 marks the start of a transfer for UpdateProgress.
			UpdateProgress(direction, -1);
		}
		public override void NB(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			// With AllowTransferEventOnly set, wJ() runs unless the status from gB starts with 4
			// or 5. A lookup failure leaves the status "", so wJ() still runs.
			if(allowTransferEventOnly)
			{
				string result="";
				try
				{
					result=gB(base.y);
				}
				catch(System.Exception){}
				if(!result.StartsWith("4", System.StringComparison.Ordinal) && !result.StartsWith("5", System.StringComparison.Ordinal) == true)
				{
					wJ();
				}
			}
			if(owner!=null)owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			UpdateProgress(direction, V());
		}
	}
}
