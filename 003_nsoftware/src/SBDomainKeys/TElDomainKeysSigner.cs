/*
 * Builds DKIM-Signature header lines for a mail message by feeding its canonicalized header and
 * body into running digests and RSA-signing the header digest. A signer starts in the dksHeaders
 * state. The caller either hands the whole message to ProcessMessage or calls ProcessHeader and
 * then ProcessBodyLine once per body line. Either path parses the sender's domain, hashes the
 * chosen header fields and moves to dksBody, where Sign emits the tag lines and the b= value.
 * Canonicalization, digest and header-field settings can only change before the header is
 * processed, and Reset returns the signer to its starting state. An optional byte limit clips how
 * much of the body reaches the body digest.
 */
using System;
using System.Text;
using SBMath;
using SBUtils;
using SBConstants;
using SBMIME;
using SBHashFunction;
using SBCryptoProv;
using SBStrUtils;
using SBRSA;
using SBStringList;
using SBBufferUtils;
using SBDateUtils;
using SBEncoding;

namespace SBDomainKeys
{
	public class TElDomainKeysSigner : TElDomainKeysClass
	{
		/// <summary>
		/// Zero selects "simple" and one selects "relaxed", as the table in Sign shows. Any nonzero
		/// value turns on the relaxed branches in the hashing code.
		/// </summary>
		protected internal short FHCanonicalization;
		protected internal short FBCanonicalization;
		/// <summary>
		/// Each digest id has two objects. AddHash sends header data to the plain one and body data
		/// to the one ending in _L, so the two digests run side by side.
		/// </summary>
		protected internal TElHashFunction FHashSHA1;
		protected internal TElHashFunction FHashSHA256;
		protected internal TElHashFunction FHashSHA1_L;
		protected internal TElHashFunction FHashSHA256_L;
		protected internal short FDigestAlgorithm;
		protected internal string FDomain;
		protected internal string FUserIdentity;
		/// <summary>
		/// Counts body lines that are empty after canonicalization and have not yet been hashed.
		/// They are only emitted once a non-empty line follows, so trailing empty lines never reach
		/// the body digest.
		/// </summary>
		protected internal int FEmptyLines;
		protected internal TElStringList FHeaderFields;
		protected internal byte[] FKeyModulus;
		protected internal byte[] FKeyExponent;
		protected internal short FQueryType;
		protected internal string FSelector;
		protected internal short FSignatureAlgorithm;
		/// <summary>
		/// Gates every public step: header processing needs dksHeaders, while body lines, GetHash
		/// and Sign need dksBody.
		/// </summary>
		protected internal TSBDomainKeysSignerState FState;
		protected internal string FBodyHashLimitString;
		/// <summary>
		/// Both counters are counted in bytes. While the limit is zero (LNull), the body paths skip
		/// clipping entirely.
		/// </summary>
		protected internal TLInt FBodyHashLimit;
		protected internal TLInt FBodyHashDone;
		protected internal DateTime FSignatureExpiration;
		protected internal bool FCopiedFields;
		protected internal TElMessageHeader FParsedHeader;
			
		/// <summary>
		/// Builds FBodyHashLimit one decimal digit at a time: limit = limit * 10 + digit. LInit
		/// takes hex text, and "A" is ten. Feeding a digit character works because 0-9 read the
		/// same in hex. For "123" the loop gives 1, then 12, then 123. Empty input leaves
		/// everything untouched.
		/// </summary>
		protected internal void SetBodyHashLimit(string Data)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Data))
			{
				return;
			}

			// Both counters and the text form are zeroed before the digits are checked. A string
			// with any non-digit therefore leaves the limit at zero and the text at "0".
			SBMath.__Global.LInit(ref FBodyHashDone, new string('0', 1));
			SBMath.__Global.LInit(ref FBodyHashLimit, new string('0', 1));
			FBodyHashLimitString = new string('0', 1);
			for (int _i = 0; _i < Data.Length; _i++)
			{
				if (Data[_i] < 48 || Data[_i] > 57)
				{
					return;
				}

			}

			string temp;
			TLInt base_Renamed = new TLInt();
			TLInt tempBig = new TLInt();
			temp = Data;
			SBMath.__Global.LCreate(out base_Renamed);
			SBMath.__Global.LCreate(out tempBig);
			while (!SBStrUtils.__Global.StringIsEmpty(temp))
			{
				SBMath.__Global.LInit(ref base_Renamed, new string('A', 1));
				SBMath.__Global.LMult(FBodyHashLimit, base_Renamed, ref tempBig);
				SBMath.__Global.LInit(ref base_Renamed, SBStrUtils.__Global.StringSubstring(temp, 0, 1));
				SBMath.__Global.LAdd(tempBig, base_Renamed, ref FBodyHashLimit);
				temp = SBStrUtils.__Global.StringSubstring(temp, 1);
			}

			SBMath.__Global.LDestroy(ref base_Renamed);
			SBMath.__Global.LDestroy(ref tempBig);
			FBodyHashLimitString = Data;
		}

		/// <summary>
		/// Changing the value is refused once the header has been hashed, because the header digest
		/// would then mix two canonicalizations. Assigning the current value is always accepted.
		/// </summary>
		protected internal void SetHeaderCanonicalization(short Value)
		{
			if (FHCanonicalization != Value)
			{
				if (FState != TSBDomainKeysSignerState.dksHeaders)
				{
					throw new EElDomainKeysError("Cannot change property value in the current state");
				}

				FHCanonicalization = Value;
			}
		}

		protected internal void SetBodyCanonicalization(short Value)
		{
			if (FBCanonicalization != Value)
			{
				if (FState != TSBDomainKeysSignerState.dksHeaders)
				{
					throw new EElDomainKeysError("Cannot change property value in the current state");
				}

				FBCanonicalization = Value;
			}
		}

		protected internal void SetDigestAlgorithm(short Value)
		{
			if (FDigestAlgorithm != Value)
			{
				if (FState != TSBDomainKeysSignerState.dksHeaders)
				{
					throw new EElDomainKeysError("Cannot change property value in the current state");
				}

				FDigestAlgorithm = Value;
			}
		}

		/// <summary>
		/// Unlike the other setters, this one checks the state even when the list is unchanged.
		/// Assign copies the entries, so later edits to the caller's list do not affect this
		/// signer.
		/// </summary>
		protected internal void SetHeaderFields(TElStringList Value)
		{
			if (FState != TSBDomainKeysSignerState.dksHeaders)
			{
				throw new EElDomainKeysError("Cannot change property value in the current state");
			}

			FHeaderFields.Assign(Value);
		}

		/// <summary>
		/// The query type, selector and signature algorithm only affect the text Sign writes, so
		/// they can be changed in any state.
		/// </summary>
		protected internal void SetQueryType(short Value)
		{
			if (FQueryType != Value)
			{
				FQueryType = Value;
			}
		}

		protected internal void SetSelector(string Value)
		{
			FSelector = Value;
		}

		protected internal void SetSignatureAlgorithm(short Value)
		{
			if (FSignatureAlgorithm != Value)
			{
				FSignatureAlgorithm = Value;
			}
		}

		/// <summary>
		/// Splits the body into lines and hashes each line with a trailing CRLF into the body
		/// digest. When a limit is set, FBodyHashDone is advanced and each chunk is clipped as
		/// described in ProcessBodyLine. Returns true once the loop ends, including when it stops
		/// early at the limit.
		/// </summary>
		protected internal bool HashBody(string Body)
		{
			TElStringList L = new TElStringList();
			int i;
			int bufLen;
			bool lastEmpty;
			StringBuilder CurrentLine;
			byte[] buf = null;
			TLInt tempBig;
			SBMath.__Global.LCreate(out tempBig);
			try
			{
				lastEmpty = false;
				L.Text = Body;
				i = 0;
				while (i <= L.Count - 1)
				{
					CurrentLine = new StringBuilder(L[i]);
					if ((CurrentLine.Length > 0) && (!lastEmpty))
					{
						// The CRLF added here counts two bytes against the limit. If those two
						// bytes would pass the limit, the loop stops and nothing more of the body
						// is hashed.
						if (!SBMath.__Global.LNull(FBodyHashLimit))
						{
							SBMath.__Global.LInit(ref tempBig, new string('2', 1));
							SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref tempBig);
							if (SBMath.__Global.LGreater(tempBig, FBodyHashLimit))
							{
								break;
							}

							SBMath.__Global.LInit(ref tempBig, new string('2', 1));
							SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref FBodyHashDone);
						}

						lastEmpty = true;
						AddLineBreakHash(true);
					}

					CurrentLine.Append("\r\n");
					i++;
					buf = SBUtils.__Global.BytesOfString(CurrentLine.ToString());
					bufLen = ((buf != null) ? (((System.Array)buf).Length) : (0));
					if (!SBMath.__Global.LNull(FBodyHashLimit))
					{
						// Clipping example: with a limit of 100, 95 bytes done and a 10-byte line,
						// 105 > 100, so bufLen becomes 100 - 95 = 5 and the done count reaches
						// 100. Every later line is then cut to zero bytes.
						SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
						SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref tempBig);
						if (SBMath.__Global.LGreater(tempBig, FBodyHashLimit))
						{
							SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref tempBig);
							bufLen = SBDomainKeys.__Global.HexToInt(SBMath.__Global.LToStr(tempBig));
						}

						SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
						SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref FBodyHashDone);
					}

					SBUtils.__Global.SetLength(ref buf, bufLen);
					AddHash(buf, true);
				}

				return true;
			}
			finally
			{
				object L__ = L;
				SBUtils.__Global.FreeAndNil(ref L__);
				L = (TElStringList)(L__);
				SBMath.__Global.LDestroy(ref tempBig);
			}
		}

		/// <summary>
		/// Splits raw header text into lines and hands them to the list overload.
		/// </summary>
		protected internal void HashHeader(string Header)
		{
			TElStringList CurrentHeader = new TElStringList();
			try
			{
				CurrentHeader.Text = Header;
				HashHeader(CurrentHeader);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Joins folded lines onto their field, then hashes the fields named in FHeaderFields in
		/// that list's order into the header digest.
		/// </summary>
		protected internal void HashHeader(TElStringList Header)
		{
			int i;
			int j;
			char ch;
			string temp;
			string S;
			TElStringList WorkHeader = new TElStringList();
			try
			{
				WorkHeader.Assign(Header);
				// j always trails i by one. A line starting with a tab or space is appended to
				// line j with a CRLF between them and removed, so the next line slides into
				// position i. An empty line ends a run of folded lines.
				i = 1;
				j = 0;
				while (i < WorkHeader.Count)
				{
					while ((i < WorkHeader.Count) && (!SBStrUtils.__Global.StringIsEmpty(WorkHeader[i])))
					{
						ch = WorkHeader[i][0];
						if ((ch == '\t') || (ch == ' '))
						{
							WorkHeader[j] = WorkHeader[j] + "\r\n" + WorkHeader[i];
							WorkHeader.RemoveAt(i);
						}
						else
						{
							break;
						}
					}

					j = j + 1;
					i = i + 1;
				}

				j = 0;
				// Each configured name is matched as a "name:" prefix, searching from the bottom
				// of the header up, so the last occurrence is hashed first. The matched line is
				// removed, so a name listed twice hashes the next earlier occurrence. Names that
				// are not present add nothing.
				while (j <= FHeaderFields.Count - 1)
				{
					S = SBStrUtils.__Global.StringTrim(FHeaderFields[j]) + ":";
					for (i = WorkHeader.Count - 1; i >= 0; --i)
					{
						temp = WorkHeader[i];
						if (string.Compare(S, 0, temp, 0, ((S != null) ? (S.Length) : (0)), SBConstants.__Global.BoolStringCompareOption[1]) == 0)
						{
							// Simple mode hashes the unfolded field as it stands. Relaxed mode
							// lowercases the name and keeps the text after the colon, with its
							// start trimmed and RemoveWhiteSpaces applied.
							if (FHCanonicalization == 0)
								temp = temp + "\r\n";
							else
							{
								temp = SBStrUtils.__Global.StringToLower(S) + __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(temp, ((S != null) ? (S.Length) : (0)), (temp != null) ? (temp.Length) : (0)))) + "\r\n";
							}

							AddHash(SBUtils.__Global.BytesOfString(temp), false);
							WorkHeader.RemoveAt(i);
							break;
						}
					}

					j = j + 1;
				}

			}
			finally
			{
				object WorkHeader__ = WorkHeader;
				SBUtils.__Global.FreeAndNil(ref WorkHeader__);
				WorkHeader = (TElStringList)(WorkHeader__);
			}
		}

		/// <summary>
		/// Parses the header into FParsedHeader and sets FDomain to the text after the first '@' of
		/// the signing address. Returns 0 on success, 2 if a parse fails, 4 if Sender holds no
		/// address, 5 if it holds more than one, 6 if the address has no '@', and 7 if From is
		/// missing or empty.
		/// </summary>
		protected internal int ParseHeader(TElStringList Header)
		{
			int Result;
			TElMessageHeaderField f;
			TElMailAddressList list;
			int dog;
			string s;
			try
			{
				s = "us-ascii";
				if (FParsedHeader.Parse(SBUtils.__Global.AnsiStringOfString(Header.Text), ref s, false) != 0)
				{
					Result = 2;
					return Result;
				}

				// Sender takes priority over From. From may list several addresses, and only its
				// first one is used.
				f = FParsedHeader.GetField("Sender", 0);
				if (f != null)
				{
					list = new TElMailAddressList();
					try
					{
						if (list.Parse(f.Body) != 0)
						{
							Result = 2;
							return Result;
						}

						if (list.Count == 0)
						{
							Result = 4;
							return Result;
						}

						if (list.Count > 1)
						{
							Result = 5;
							return Result;
						}

						FDomain = list.GetAddress(0).Address;
						dog = SBStrUtils.__Global.StringIndexOf(FDomain, '@');
						if (dog >= 0)
						{
							// For "user@host", dog is 4 and FDomain becomes "host".
							FDomain = FDomain.Substring(dog + 1);
						}
						else
						{
							Result = 6;
							return Result;
						}

					}
					finally
					{
						object list__ = list;
						SBUtils.__Global.FreeAndNil(ref list__);
						list = (TElMailAddressList)(list__);
					}
				}
				else
				{
					f = FParsedHeader.GetField("From", 0);
					if (f == null)
					{
						Result = 7;
						return Result;
					}

					list = new TElMailAddressList();
					try
					{
						if (list.Parse(f.Body) != 0)
						{
							Result = 2;
							return Result;
						}

						if (list.Count == 0)
						{
							Result = 7;
							return Result;
						}

						FDomain = list.GetAddress(0).Address;
						dog = SBStrUtils.__Global.StringIndexOf(FDomain, '@');
						if (dog >= 0)
						{
							FDomain = FDomain.Substring(dog + 1);
						}
						else
						{
							Result = 6;
							return Result;
						}

					}
					finally
					{
						object list__ = list;
						SBUtils.__Global.FreeAndNil(ref list__);
						list = (TElMailAddressList)(list__);
					}
				}

			}
			finally
			{
			}

			Result = 0;
			return Result;
		}

		/// <summary>
		/// Reset has to run last because it clears the string list, the big integers, the hash
		/// objects and the parsed header, and those must already exist.
		/// </summary>
		public TElDomainKeysSigner() : base()
		{
			FHeaderFields = new TElStringList();
			SBMath.__Global.LCreate(out FBodyHashLimit);
			SBMath.__Global.LCreate(out FBodyHashDone);
			FParsedHeader = new TElMessageHeader();
			FParsedHeader.ParseAddresses = false;
			FHashSHA1 = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
			FHashSHA1_L = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
			FHashSHA256 = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
			FHashSHA256_L = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
			Reset();
		}
		
		public override void Destroy()
		{
			// Reset runs first, so the key material is released before the objects are freed.
			Reset();
			SBMath.__Global.LDestroy(ref FBodyHashLimit);
			SBMath.__Global.LDestroy(ref FBodyHashDone);
			object FHeaderFields_ = FHeaderFields;
			SBUtils.__Global.FreeAndNil(ref FHeaderFields_);
			FHeaderFields = (TElStringList)(FHeaderFields_);
			object FParsedHeader_ = FParsedHeader;
			SBUtils.__Global.FreeAndNil(ref FParsedHeader_);
			FParsedHeader = (TElMessageHeader)(FParsedHeader_);
			SBUtils.__Global.ReleaseString(ref FDomain);
			SBUtils.__Global.ReleaseString(ref FSelector);
			SBUtils.__Global.ReleaseString(ref FUserIdentity);
			object FHashSHA1_ = FHashSHA1;
			SBUtils.__Global.FreeAndNil(ref FHashSHA1_);
			FHashSHA1 = (TElHashFunction)(FHashSHA1_);
			object FHashSHA256_ = FHashSHA256;
			SBUtils.__Global.FreeAndNil(ref FHashSHA256_);
			FHashSHA256 = (TElHashFunction)(FHashSHA256_);
			object FHashSHA1_L_ = FHashSHA1_L;
			SBUtils.__Global.FreeAndNil(ref FHashSHA1_L_);
			FHashSHA1_L = (TElHashFunction)(FHashSHA1_L_);
			object FHashSHA256_L_ = FHashSHA256_L;
			SBUtils.__Global.FreeAndNil(ref FHashSHA256_L_);
			FHashSHA256_L = (TElHashFunction)(FHashSHA256_L_);
			base.Destroy();
		}

		/// <summary>
		/// Digest ids other than 0 and 1 match no case, so the data is silently not hashed.
		/// </summary>
		public void AddHash(byte[] Data, bool BodyHash)
		{
			switch (FDigestAlgorithm)
			{
				case 0:
					if (BodyHash)
						FHashSHA1_L.Update(Data);
					else
						FHashSHA1.Update(Data);
					break;
				case 1:
					if (BodyHash)
						FHashSHA256_L.Update(Data);
					else
						FHashSHA256.Update(Data);
					break;
			}
		}

		/// <summary>
		/// Returns the canonicalized body text and does not touch the digests. Empty lines are held
		/// back until a non-empty line arrives, and trailing ones are dropped. For example, lines
		/// "a", "", "", "b", "" give "a\r\n\r\n\r\nb\r\n". In relaxed mode, a line that
		/// RemoveWhiteSpaces leaves empty counts as empty.
		/// </summary>
		public string CanonicalizeBody(TElStringList Body)
		{
			string Result = SBStrUtils.__Global.EmptyString;
			int index;
			int dog;
			int EmptyLines;
			string tempS;
			StringBuilder sb;
			EmptyLines = 0;
			sb = new StringBuilder();
			for (index = 0; index <= Body.Count - 1; index++)
			{
				tempS = Body[index];
				if (FBCanonicalization != 0)
					tempS = SBDomainKeys.__Global.RemoveWhiteSpaces(tempS);
				if (SBStrUtils.__Global.StringIsEmpty(tempS))
				{
					EmptyLines++;
					continue;
				}

				for (dog = 0; dog <= EmptyLines - 1; dog++)
				{
					sb.Append("\r\n");
				}

				EmptyLines = 0;
				sb.Append(tempS);
				sb.Append("\r\n");
			}

			Result = sb.ToString();
			object sb__ = sb;
			SBUtils.__Global.FreeAndNil(ref sb__);
			sb = (StringBuilder)(sb__);
			return Result;
		}

		/// <summary>
		/// Simple mode returns the header text unchanged. Relaxed mode joins each field with its
		/// continuation lines and no separator, applies RemoveWhiteSpaces and a start trim, and
		/// ends each field with CRLF. An empty line becomes a bare CRLF of its own. Field names are
		/// not lowercased here.
		/// </summary>
		public string CanonicalizeHeader(TElStringList Header)
		{
			string Result;
			int index;
			char B;
			StringBuilder line;
			StringBuilder sb;
			if (FHCanonicalization == 0)
			{
				Result = Header.Text;
				return Result;
			}

			index = 0;
			sb = new StringBuilder();
			line = new StringBuilder();
			while (index <= Header.Count - 1)
			{
				line.Append(Header[index]);
				index++;
				while ((index <= Header.Count - 1) && (!SBStrUtils.__Global.StringIsEmpty(Header[index])))
				{
					B = Header[index][0];
					if ((B != '\t') && (B != ' '))
					{
						break;
					}

					line.Append(Header[index]);
					index++;
				}

				sb.Append(SBStrUtils.__Global.StringTrimStart(__Global.RemoveWhiteSpaces(line.ToString())));
				line.Length = 0;
				sb.Append("\r\n");
			}

			Result = sb.ToString();
			object sb__ = sb;
			SBUtils.__Global.FreeAndNil(ref sb__);
			sb = (StringBuilder)(sb__);
			object line__ = line;
			SBUtils.__Global.FreeAndNil(ref line__);
			line = (StringBuilder)(line__);
			return Result;
		}

		/// <summary>
		/// Releases both key arrays. It is called before any new key is loaded, so a failed load
		/// leaves no key at all.
		/// </summary>
		public void ClearPrivateKey()
		{
			SBUtils.__Global.ReleaseArray(ref FKeyModulus);
			SBUtils.__Global.ReleaseArray(ref FKeyExponent);
		}

		/// <summary>
		/// Returns 1 outside dksBody and 10 for an unknown id. The algorithm comes from
		/// HashAlgorithm, not FDigestAlgorithm. Only the pair chosen by FDigestAlgorithm was ever
		/// updated, so asking for the other id yields the digest of an object that received no
		/// data.
		/// </summary>
		public int GetHash(short HashAlgorithm, bool BodyHash, out byte[] Hash)
		{
			int Result;
			Hash = SBUtils.__Global.EmptyArray();
			if (FState != TSBDomainKeysSignerState.dksBody)
			{
				Result = 1;
				return Result;
			}

			switch (HashAlgorithm)
			{
				case 0:
					if (BodyHash)
						Hash = FHashSHA1_L.Finish();
					else
						Hash = FHashSHA1.Finish();
					Result = 0;
					break;
				case 1:
					if (BodyHash)
						Hash = FHashSHA256_L.Finish();
					else
						Hash = FHashSHA256.Finish();
					Result = 0;
					break;
				default:
					Result = 10;
					break;
			}

			return Result;
		}
		
		/// <summary>
		/// Returns 1 in the wrong state, 2 for a null list, 3 for an empty one, and otherwise
		/// ParseHeader's code. The parse runs before hashing so that FDomain and FParsedHeader are
		/// ready. Only success hashes the header and moves to dksBody.
		/// </summary>
		public int ProcessHeader(TElStringList Header)
		{
			int Result;
			if (FState != TSBDomainKeysSignerState.dksHeaders)
			{
				Result = 1;
				return Result;
			}

			if (Header == null)
			{
				Result = 2;
				return Result;
			}

			if (Header.Count == 0)
			{
				Result = 3;
				return Result;
			}

			FState = TSBDomainKeysSignerState.dksHeaders;
			Result = ParseHeader(Header);
			if (Result == 0)
			{
				HashHeader(Header);
				FState = TSBDomainKeysSignerState.dksBody;
			}

			return Result;
		}

		/// <summary>
		/// Hashes one body line, with CRLF appended, into the body digest. Any empty lines held in
		/// FEmptyLines are hashed first as a run of CRLFs. An empty line is only counted and hashes
		/// nothing. Returns 1 outside dksBody, otherwise 0.
		/// </summary>
		public int ProcessBodyLine(string S)
		{
			StringBuilder sb, empty;
			byte[] buf = null;
			TLInt tempBig;
			int bufLen;
			int Result;
			if (FState != TSBDomainKeysSignerState.dksBody)
			{
				Result = 1;
				return Result;
			}

			SBMath.__Global.LCreate(out tempBig);
			if (FBCanonicalization != 0)
				sb = new StringBuilder(__Global.RemoveWhiteSpaces(S));
			else
				sb = new StringBuilder(S);
			SBUtils.__Global.SetLength(ref buf, 0);
			if (sb.Length == 0)
			{
				FEmptyLines++;
				Result = 0;
			}
			else
			{
				// Held empty lines are hashed as one block and clipped against the limit just like
				// a normal line. The counter is drained to zero as the block is built.
				if (FEmptyLines > 0)
				{
					empty = new StringBuilder();
					while (FEmptyLines > 0)
					{
						empty.Append("\r\n");
						FEmptyLines--;
					}

					buf = SBUtils.__Global.BytesOfString(empty.ToString());
					bufLen = ((buf != null) ? (((System.Array)buf).Length) : (0));
					if (!SBMath.__Global.LNull(FBodyHashLimit))
					{
						SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
						SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref tempBig);
						if (SBMath.__Global.LGreater(tempBig, FBodyHashLimit))
						{
							SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref tempBig);
							bufLen = SBDomainKeys.__Global.HexToInt(SBMath.__Global.LToStr(tempBig));
						}

						SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
						SBMath.__Global.LAdd(FBodyHashDone, tempBig, ref FBodyHashDone);
						SBUtils.__Global.SetLength(ref buf, bufLen);
					}

					AddHash(buf, true);
				}

				sb.Append("\r\n");
				buf = SBUtils.__Global.BytesOfString(sb.ToString());
				bufLen = ((buf != null) ? (((System.Array)buf).Length) : (0));
				// This uses the same clipping as the empty-line block, so the done count never
				// passes the limit and later lines hash zero bytes once it is reached.
				if (!SBMath.__Global.LNull(FBodyHashLimit))
				{
					SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
					SBMath.__Global.LAdd(tempBig, FBodyHashDone, ref tempBig);
					if (SBMath.__Global.LGreater(tempBig, FBodyHashLimit))
					{
						SBMath.__Global.LSub(FBodyHashLimit, FBodyHashDone, ref tempBig);
						bufLen = SBDomainKeys.__Global.HexToInt(SBMath.__Global.LToStr(tempBig));
					}

					SBMath.__Global.LInit(ref tempBig, SBMath.__Global.DecToHex((uint)(bufLen)));
					SBMath.__Global.LAdd(FBodyHashDone, tempBig, ref FBodyHashDone);
				}

				SBUtils.__Global.SetLength(ref buf, bufLen);
				AddHash(buf, true);
				Result = 0;
			}

			SBMath.__Global.LDestroy(ref tempBig);
			return Result;
		}

		/// <summary>
		/// Splits the text at the first blank line, looking for CRLF CRLF first and then LF LF. For
		/// "A: b\r\n\r\nhi" the separator is found at 4 with a skip of 4, so the header is "A: b"
		/// and the body is "hi". The body is hashed only if it is non-empty. The result codes are
		/// those of ParseHeader, or 1 in the wrong state.
		/// </summary>
		public int ProcessMessage(string MessageText)
		{
			int HeaderEnd;
			int SkipSize;
			TElStringList CurrentHeader;
			string Body = null;
			int Result;
			if (FState != TSBDomainKeysSignerState.dksHeaders)
			{
				Result = 1;
				return Result;
			}

			FState = TSBDomainKeysSignerState.dksHeaders;
			HeaderEnd = SBStrUtils.__Global.StringIndexOf(MessageText, "\r\n\r\n");
			SkipSize = 4;
			if (HeaderEnd < 0)
			{
				HeaderEnd = SBStrUtils.__Global.StringIndexOf(MessageText, "\n\n");
				SkipSize = 2;
			}

			CurrentHeader = new TElStringList();
			CurrentHeader.Text = SBStrUtils.__Global.StringSubstring(MessageText, 0, HeaderEnd - 0);
			Result = ParseHeader(CurrentHeader);
			if (Result == 0)
			{
				Body = SBStrUtils.__Global.StringSubstring(MessageText, HeaderEnd + SkipSize, (MessageText != null) ? (MessageText.Length) : (0));
				HashHeader(CurrentHeader);
				FState = TSBDomainKeysSignerState.dksBody;
				if (((Body != null) ? (Body.Length) : (0)) > 0)
				{
					HashBody(Body);
				}
			}

			return Result;
		}

		/// <summary>
		/// Restores the default settings, empties the digests and counters, drops the key and
		/// parsed header, and returns to dksHeaders so a new message can be signed.
		/// </summary>
		public void Reset()
		{
			FHCanonicalization = 0;
			FBCanonicalization = 0;
			FDigestAlgorithm = 0;
			FDomain = SBStrUtils.__Global.EmptyString;
			FUserIdentity = SBStrUtils.__Global.EmptyString;
			FEmptyLines = 0;
			FHeaderFields.Clear();
			ClearPrivateKey();
			FSelector = SBStrUtils.__Global.EmptyString;
			FSignatureAlgorithm = 0;
			FHashSHA1.Reset();
			FHashSHA256.Reset();
			FHashSHA1_L.Reset();
			FHashSHA256_L.Reset();
			FState = TSBDomainKeysSignerState.dksHeaders;
			SBMath.__Global.LInit(ref FBodyHashLimit, new string('0', 1));
			SBMath.__Global.LInit(ref FBodyHashDone, new string('0', 1));
			FSignatureExpiration = SBDateUtils.__Global.EmptyDateTime();
			FCopiedFields = false;
			FParsedHeader.Clear();
		}

		/// <summary>
		/// Returns false and holds no key if either part is null or empty. Both arrays are copied
		/// with CloneArray.
		/// </summary>
		public bool SetPrivateKey(byte[] Modulus, byte[] Exponent)
		{
			bool Result;
			ClearPrivateKey();
			if ((Modulus == null) || (Exponent == null) || (((Modulus != null) ? (((System.Array)Modulus).Length) : (0)) == 0) || (((Exponent != null) ? (((System.Array)Exponent).Length) : (0)) == 0))
			{
				Result = false;
			}
			else
			{
				FKeyModulus = SBBufferUtils.__Global.CloneArray(Modulus);
				FKeyExponent = SBBufferUtils.__Global.CloneArray(Exponent);
				Result = true;
			}

			return Result;
		}

		/// <summary>
		/// DecodePrivateKey is called twice. The first pass uses empty buffers to read the sizes
		/// into E, N and D, and any size that is not positive fails. The second pass fills arrays
		/// of those sizes, and if it fails the key is cleared again.
		/// </summary>
		public bool SetPrivateKey(byte[] Buffer)
		{
			byte[] temp = null;
			int N;
			int D;
			int E;
			byte[] FalseVar = null;
			bool Result = false;
			E = 0;
			N = 0;
			D = 0;
			FalseVar = SBUtils.__Global.EmptyArray();
			ClearPrivateKey();
			SBRSA.__Global.DecodePrivateKey(Buffer, ref FalseVar, ref E, ref FalseVar, ref N, ref FalseVar, ref D);
			if ((E <= 0) || (D <= 0) || (N <= 0))
			{
				return Result;
			}

			FKeyModulus = new byte[E];
			FKeyExponent = new byte[D];
			if (!SBRSA.__Global.DecodePrivateKey(Buffer, ref FKeyModulus, ref E, ref temp, ref N, ref FKeyExponent, ref D))
			{
				ClearPrivateKey();
				return Result;
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Fills Signature with the tag lines and returns 0, or returns 1 in the wrong state, 9
		/// with no selector, 6 with no domain, 8 with no key, or 10 if encoding or RSA signing
		/// fails. Each table is indexed directly by its setting, so FSignatureAlgorithm must be 0,
		/// FQueryType 0, and the digest and canonicalization values 0 or 1. Any other value throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int Sign(TElStringList Signature)
		{
			string[,] SAlgorithmsTable = new string[,]{{"rsa-sha1", "rsa-sha256"}};
			string[] HAlgorithmsTable = new string[]{"simple", "relaxed"};
			string[] QueryTypes = new string[]{"dns/txt"};
			// These prefixes are placed in front of the header digest before RSA signing, one for
			// each digest id.
			byte[] SHA1ASN = new byte[]{48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20};
			byte[] SHA256ASN = new byte[]{48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32};
			byte[] HashDigest = null;
			StringBuilder TempHeader;
			int index;
			int cog;
			int cod;
			string temp;
			string HeaderString;
			string N = null;
			string S;
			byte[] SignatureBinary;
			int SignatureStringSize;
			byte[] HashValue = null;
			TElMessageHeaderField rHeader;
			int Result;
			SBUtils.__Global.CheckLicenseKey();
			if (FState != TSBDomainKeysSignerState.dksBody)
			{
				Result = 1;
				return Result;
			}

			if (SBStrUtils.__Global.StringIsEmpty(FSelector))
			{
				Result = 9;
				return Result;
			}

			if (SBStrUtils.__Global.StringIsEmpty(FDomain))
			{
				Result = 6;
				return Result;
			}

			if ((FKeyModulus == null) || (FKeyExponent == null) || (((FKeyModulus != null) ? (((System.Array)FKeyModulus).Length) : (0)) == 0) || (((FKeyExponent != null) ? (((System.Array)FKeyExponent).Length) : (0)) == 0))
			{
				Result = 8;
				return Result;
			}

			Signature.Clear();
			temp = "DKIM-Signature: v=1; a=" + SAlgorithmsTable[FSignatureAlgorithm, FDigestAlgorithm] + "; c=" + HAlgorithmsTable[FHCanonicalization] + "/" + HAlgorithmsTable[FBCanonicalization] + "; q=" + QueryTypes[FQueryType] + ";";
			Signature.Add(temp);
			if (SBStrUtils.__Global.StringIsEmpty(FUserIdentity))
				FUserIdentity = "@"+FDomain;
			temp = "\ts=" + FSelector + "; d=" + FDomain + "; i=" + FUserIdentity + ";";
			Signature.Add(temp);
			if (FHeaderFields.Count > 0)
			{
				TempHeader = new StringBuilder();
				HeaderString = "";
				for (index = 0; index <= FHeaderFields.Count - 1; index++)
				{
					if (TempHeader.Length > 0)
					{
						TempHeader.Append(':');
						TempHeader.Append(__Global.LowerCase(FHeaderFields[index].Trim()));
					}
					else
						TempHeader = new StringBuilder(__Global.LowerCase(FHeaderFields[index]));
					// The z= value uses the parsed copy of the first field with each name. The
					// body is quoted-printable encoded and "|" is escaped as "=7C" so that "|" can
					// act as the separator between fields.
					rHeader = FParsedHeader.GetField(SBStrUtils.__Global.StringTrim(FHeaderFields[index]), 0);
					if (rHeader != null)
					{
						cog = 1;
						SBUtils.__Global.SetLength(ref N, 0);
						MimeEncoding.__Global.EncodeQuotedPrintableBodyForHeader(rHeader.Body, ref cog, 0, ref N);
						S = N.Replace(new string('|', 1), "=7C");
						if (HeaderString != "")
							HeaderString = HeaderString + "|" + S;
						else
							HeaderString = S;
					}
				}

				temp = "\th=" + TempHeader + ";";
				Signature.Add(temp);
				if (FCopiedFields && ((HeaderString ?? "").Length != 0))
				{
					temp = "\tz=" + HeaderString + ";";
					Signature.Add(temp);
				}
			}

			switch (FDigestAlgorithm)
			{
				case 0:
					HashDigest = FHashSHA1_L.Finish();
					break;
				case 1:
					HashDigest = FHashSHA256_L.Finish();
					break;
			}

			SignatureStringSize = 0;
			SignatureBinary = SBUtils.__Global.EmptyArray();
			// Base64Encode is called first with a zero size to learn the output length. The buffer
			// is then sized to that length and the call is repeated to fill it. The same pattern
			// encodes the signature below.
			SBEncoding.__Global.Base64Encode(HashDigest, ref SignatureBinary, ref SignatureStringSize, false);
			SBUtils.__Global.SetLength(ref SignatureBinary, SignatureStringSize);
			if (!SBEncoding.__Global.Base64Encode(HashDigest, ref SignatureBinary, ref SignatureStringSize, false))
			{
				Result = 10;
				return Result;
			}

			SBUtils.__Global.SetLength(ref SignatureBinary, SignatureStringSize);
			SBUtils.__Global.ReleaseArray(ref HashDigest);
			// The l= tag repeats the digit string given to BodyHashLimit and appears only while a
			// limit is set.
			if (!SBMath.__Global.LNull(FBodyHashLimit))
			{
				temp = "\tl=" + FBodyHashLimitString + ";";
				Signature.Add(temp);
			}

			temp = "\tbh=" + SBUtils.__Global.StringOfBytes(SignatureBinary) + ";";
			Signature.Add(temp);
			// The t= and x= tags share one line, and x= is added only when SignatureExpiration is
			// not the empty date.
			temp = "\tt=" + __Global.GetSecondsCount(DateTime.UtcNow) + ";";
			if (!SBDateUtils.__Global.IsEmptyDateTime(FSignatureExpiration))
			{
				temp = temp + "x=" + __Global.GetSecondsCount(FSignatureExpiration) + ";";
			}

			Signature.Add(temp);
			// The signature header is itself added to the header digest, after the fields hashed
			// by HashHeader. In relaxed mode the name is lowercased, the text after
			// "DKIM-Signature:" and one more character is trimmed and whitespace-processed, and
			// each later line is trimmed and joined with a single space. In simple mode the lines
			// are joined with their CRLFs as written.
			N = "DKIM-Signature:";
			HeaderString = Signature[0] + "\r\n";
			if (FHCanonicalization != 0) 
				HeaderString = SBStrUtils.__Global.StringToLower(N) + __Global.RemoveWhiteSpaces(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(HeaderString, ((N != null) ? (N.Length) : (0)) + 1, (HeaderString != null) ? (HeaderString.Length) : (0))));
			cod = Signature.Count;
			for (index = 2; index <= cod; index++)
			{
				N = Signature[index - 1] + "\r\n";
				if (FHCanonicalization != 0)
				{
					N = SBStrUtils.__Global.StringTrimStart(__Global.RemoveWhiteSpaces(N));
					HeaderString = HeaderString + " " + N;
				}
				else
					HeaderString = HeaderString + N;
				SBUtils.__Global.ReleaseString(ref N);
			}

			// The header is hashed ending with an empty b= value, since the signature being
			// computed cannot be part of its own input.
			if (FHCanonicalization != 0)
				HeaderString = HeaderString + " b=";
			else
				HeaderString = HeaderString + "\tb=";
			AddHash(SBUtils.__Global.BytesOfString(HeaderString), false);
			switch (FDigestAlgorithm)
			{
				case 0:
					HashValue = FHashSHA1.Finish();
					SBUtils.__Global.SetLength(ref HashDigest, ((SHA1ASN != null) ? (((System.Array)SHA1ASN).Length) : (0)) + ((HashValue != null) ? (((System.Array)HashValue).Length) : (0)));
					SBBufferUtils.__Global.SBMove(SHA1ASN, 0, HashDigest, 0, ((SHA1ASN != null) ? (((System.Array)SHA1ASN).Length) : (0)));
					SBBufferUtils.__Global.SBMove(HashValue, 0, HashDigest, ((SHA1ASN != null) ? (((System.Array)SHA1ASN).Length) : (0)), ((HashValue != null) ? (((System.Array)HashValue).Length) : (0)));
					break;
				case 1:
					HashValue = FHashSHA256.Finish();
					SBUtils.__Global.SetLength(ref HashDigest, ((SHA256ASN != null) ? (((System.Array)SHA256ASN).Length) : (0)) + ((HashValue != null) ? (((System.Array)HashValue).Length) : (0)));
					SBBufferUtils.__Global.SBMove(SHA256ASN, 0, HashDigest, 0, ((SHA256ASN != null) ? (((System.Array)SHA256ASN).Length) : (0)));
					SBBufferUtils.__Global.SBMove(HashValue, 0, HashDigest, ((SHA256ASN != null) ? (((System.Array)SHA256ASN).Length) : (0)), ((HashValue != null) ? (((System.Array)HashValue).Length) : (0)));
					break;
			}

			SBUtils.__Global.ReleaseArray(ref HashValue);
			// The output buffer is sized to the modulus length, and cod passes that size to Sign.
			cod = ((FKeyModulus != null) ? (((System.Array)FKeyModulus).Length) : (0));
			SBUtils.__Global.SetLength(ref HashValue, cod);

			if (!SBRSA.__Global.Sign(HashDigest, FKeyModulus, FKeyExponent, ref HashValue, ref cod, (TElRSAAntiTimingParams)null))
			{
				Result = 10;
				return Result;
			}

			SignatureStringSize = 0;
			SignatureBinary = SBUtils.__Global.EmptyArray();
			SBEncoding.__Global.Base64Encode(HashValue, ref SignatureBinary, ref SignatureStringSize, false);
			SBUtils.__Global.SetLength(ref SignatureBinary, SignatureStringSize);
			if (!SBEncoding.__Global.Base64Encode(HashValue, ref SignatureBinary, ref SignatureStringSize, false))
			{
				Result = 10;
				return Result;
			}

			SBUtils.__Global.SetLength(ref SignatureBinary, SignatureStringSize);
			SBUtils.__Global.ReleaseArray(ref HashValue);
			// The b= line is appended last, after the digest has been finished over all the
			// earlier lines.
			temp = "\tb=" + SBUtils.__Global.StringOfBytes(SignatureBinary);
			Signature.Add(temp);
			Result = 0;
			return Result;
		}
		
		public short BodyCanonicalization
		{
			get { return FBCanonicalization; }
			set { SetBodyCanonicalization(value); }
		}
 
		public short HeaderCanonicalization
		{
			get { return this.FHCanonicalization; }
			set { SetHeaderCanonicalization(value); }
		}

		public short DigestAlgorithm
		{
			get { return this.FDigestAlgorithm; }
			set { SetDigestAlgorithm(value); }
		}

		/// <summary>
		/// Read-only. It is set by ParseHeader from the Sender or From address and cleared by
		/// Reset.
		/// </summary>
		public string Domain
		{
			get { return FDomain; }
		}

		/// <summary>
		/// Accepts a string of decimal digits. Any other character sets the limit to zero, which
		/// means no limit.
		/// </summary>
		public string BodyHashLimit
		{
			get { return FBodyHashLimitString; }
			set { SetBodyHashLimit(value); }
		}

		public TElStringList HeaderFields
		{
			get { return this.FHeaderFields; }
			set { SetHeaderFields(value); }
		}

		public short QueryType
		{
			get { return this.FQueryType; }
			set { SetQueryType(value); }
		}

		public string Selector
		{
			get { return this.FSelector; }
			set { SetSelector(value); }
		}

		public short SignatureAlgorithm
		{
			get { return this.FSignatureAlgorithm; }
			set { SetSignatureAlgorithm(value); }
		}

		/// <summary>
		/// The empty DateTime, which is the value Reset sets, means no x= tag is written.
		/// </summary>
		public DateTime SignatureExpiration
		{
			get { return this.FSignatureExpiration; }
			set { this.FSignatureExpiration = value; }
		}

		/// <summary>
		/// When true, Sign adds a z= line with the copied header field values, provided at least
		/// one listed field was found.
		/// </summary>
		public bool UseCopiedFields
		{
			get { return this.FCopiedFields; }
			set { this.FCopiedFields = value; }
		}

		public string UserIdentity
		{
			get { return this.FUserIdentity; }
		}

		/// <summary>
		/// Adds a CRLF to the body or header digest, as BodyHash selects.
		/// </summary>
		internal void AddLineBreakHash(bool BodyHash)
		{
			AddHash((byte[])SBConstants.__Global.CRLFByteArray, BodyHash);
		}
	}
}
