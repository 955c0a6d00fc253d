/*
 * Packs one file or stream into an archive and unpacks archives, with compressionMethod choosing
 * the path: 0 writes through an ipz81c1 stream and reads through an ipz81cq reader, while 1 uses
 * the LZW format written by compressUnix and read by decompressUnix. openArchive creates the
 * reader lazily, and j, h, i and o share it. entryIndex counts consumed entries, and headerParsed
 * stops h from rereading a header until i has consumed that entry, so extraction runs h then i per
 * entry, as o does in a loop. While ac() is true, setters and operations report error 125.
 */
using System;
using System.Collections;
using System.IO;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class ipz81av : ipz81a7
	, ipz81an
	{
		/// <summary>
		/// Zero-based count of entries consumed since openArchive made the reader; passed to
		/// a(entryIndex, cancel) and used in default extracted names.
		/// </summary>
		private int entryIndex = 0;

		/// <summary>
		/// Set by h once the current entry's names, comment and time are loaded; cleared by i after
		/// consuming the entry and by openArchive.
		/// </summary>
		private bool headerParsed = false;

		/// <summary>
		/// Set back to null by ab, and by h after a read failure, so the next use reopens the
		/// source.
		/// </summary>
		private ipz81cq archiveReader = null;

		/// <summary>
		/// a(string) appends ipz81a7.l when the given value is non-empty and lacks a trailing slash
		/// or backslash, so i and decompressUnix can prefix it directly to localFile.
		/// </summary>
		protected internal string hv = "";

		/// <summary>
		/// 0 selects the ipz81c1/ipz81cq path and 1 the LZW path; a(int) ignores any other value
		/// without an error.
		/// </summary>
		private int compressionMethod = 0;

		/// <summary>
		/// When null, compression reads localFile instead and also hands new ipz81b(localFile).j()
		/// to the compressor.
		/// </summary>
		private ipz81i sourceStream = null;

		private string fileComment = "";

		private string entryName = "";

		private string localFile = "";

		private long entryModified = 0L;

		/// <summary>
		/// Only an ipz81b6 owner is stored in base.k; a null or any other owner is ignored.
		/// </summary>
		public ipz81av(object owner, object parent) : base(parent)
		{
			if (owner != null)
			{
				if (owner is ipz81b6)
				{
					base.k = (ipz81b6)owner;
				}
			}
		}

		public void ay(byte[] buffer, int offset, int count)
		{
			this.a(buffer, count, u, s);
		}

		public string k()
		{
			return entryName;
		}

		public void d(string value)
		{
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			entryName = v(value);
		}

		public string q()
		{
			return localFile;
		}

		public void e(string value)
		{
			// Only the gm value 2, held while p or g is copying, blocks this setter.
			if (gm == 2)
			{
				this.a(125, "Component is busy.");
			}
			localFile = y(value);
		}

		public int l()
		{
			return compressionMethod;
		}

		public void a(int value)
		{
			if (!(value != 0 && value != 1))
			{
				compressionMethod = value;
			}
		}

		/// <summary>
		/// Prefers the stream in base.i and otherwise opens file u; with neither, archiveReader
		/// stays null and j returns false. On IOException a partly built reader is closed, errors
		/// from that close are dropped, and the original error is rethrown as ipz81x.
		/// </summary>
		private void openArchive()
		{
			if (archiveReader == null)
			{
				try
				{
					if (base.i != null)
					{
						archiveReader = new ipz81cq(base.i);
					}
					else if (u.Length > 0)
					{
						archiveReader = new ipz81cq(new ipz81g(u));
					}
				}
				catch (IOException ioe)
				{
					try
					{
						if (archiveReader != null)
						{
							archiveReader.br();
						}
					}
					catch (IOException)
					{
					}
					throw new ipz81x((Exception)ioe);
				}
				entryIndex = 0;
				headerParsed = false;
			}
		}

		/// <summary>
		/// Open errors are swallowed here, so an unreadable or missing archive yields false instead
		/// of throwing.
		/// </summary>
		public bool j()
		{
			try
			{
				openArchive();
			}
			catch (ipz81x)
			{
			}
			return archiveReader != null ? archiveReader.c() : false;
		}

		/// <summary>
		/// For both handled settings a true setting.b() returns the current value; otherwise the
		/// value is stored and an empty string returned.
		/// </summary>
		protected internal override string a3(ipz81i setting)
		{
			if (setting.a("writetoprogressevent"))
			{
				if (setting.b())
				{
					return "" + af();
				}
				else
				{
					g(setting.h());
					return "";
				}
			}
			else if (setting.a("FileComment"))
			{
				if (setting.b())
				{
					return fileComment;
				}
				else
				{
					fileComment = setting.f();
					return "";
				}
			}
			else
			{
				return base.a3(setting);
			}
		}

		/// <summary>
		/// The reader is discarded even if closing it fails, so the next operation reopens from the
		/// new value.
		/// </summary>
		public override void ab(string value)
		{
			base.ab(value);
			if (archiveReader != null)
			{
				try
				{
					archiveReader.br();
				}
				catch (IOException ioe)
				{
					throw new ipz81x((Exception)ioe);
				}
				finally
				{
					archiveReader = null;
				}
			}
		}

		public void a(string value)
		{
			hv = y(value);
			if (!value.Equals("") && !c(value))
			{
				hv = hv + ipz81a7.l;
			}
		}

		public string m()
		{
			return hv;
		}

		protected internal bool c(string path)
		{
			if (path.Length == 0)
			{
				return false;
			}
			char fs = path[path.Length - 1];
			return fs == '/' || fs == '\\';
		}

		public long n()
		{
			return ipz81k.a(entryModified);
		}

		public void c(ipz81i stream)
		{
			sourceStream = stream;
		}

		public void b(ipz81i stream)
		{
			base.i = stream;
		}

		public void a(ipz81i stream)
		{
			base.h = stream;
		}

		/// <summary>
		/// Method 1 goes to compressUnix before the busy check. Otherwise the output is base.h or a
		/// new ipz81f on u, the input is sourceStream or localFile, and fileComment and entryName
		/// reach the compressor before any data. Data is copied in ipz81a7.j-sized chunks, with s
		/// counting the bytes sent.
		/// </summary>
		public void p()
		{
			if (compressionMethod == 1)
			{
				compressUnix();
				return;
			}
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			ipz81i fileOutputStream = base.h;
			ipz81c1 compressorOutputStream = null;
			ipz81i fileInputStream = sourceStream;
			try
			{
				if (!d())
				{
					return;
				}
				if (u != null && !u.Equals(""))
				{
					// Compares u with the source path, or with ipz81ch.d for stream input, and
					// raises error 112 on a match.
					if (new ipz81b(u).d().Equals(fileInputStream != null ? ipz81ch.d : new ipz81b(
						localFile).d()))
					{
						this.a(112, "File cannot be compressed to itself.");
					}
				}
				// A true cancelend[0] after this call abandons the operation before any stream is
				// opened.
				bool[] cancelend = new bool[1];
				this.a(0, cancelend);
				if (cancelend[0])
				{
					return;
				}
				if (fileInputStream == null)
				{
					t = new ipz81b(localFile).b();
				}
				else
				{
					t = fileInputStream.ao();
				}
				// gm stays 2 until the copy ends; finally resets it to 1 even on error.
				gm = 2;
				if (fileOutputStream == null)
				{
					fileOutputStream = (u != null && !u.Equals("")) ? new ipz81f(u) : null;
				}
				// this is passed only when gr is set, and in that case the per-chunk a(null, 0, u,
				// s) call below is skipped.
				compressorOutputStream = new ipz81c1(fileOutputStream, gn, gr ? this : null);
				if (fileInputStream == null)
				{
					fileInputStream = new ipz81g(localFile);
				}
				if (entryName.Equals(""))
				{
					entryName = defaultCompressedName();
				}
				compressorOutputStream.b(fileComment);
				compressorOutputStream.a(entryName);
				if (sourceStream == null)
				{
					compressorOutputStream.a(new ipz81b(localFile).j());
				}
				((ipz81a8)compressorOutputStream).a(base.q);
				byte[] buf = new byte[ipz81a7.j];
				int len;
				while ((len = fileInputStream.aq(buf, 0, ipz81a7.j)) > 0 && !go)
				{
					s += len;
					if (!gr)
					{
						this.a((byte[])null, 0, u, s);
					}
					compressorOutputStream.bt(buf, 0, len);
					h(0);
				}
				fileInputStream.br();
				compressorOutputStream.br();
				// A caller-supplied base.h stays open unless gp is set.
				if (base.h == null || gp)
				{
					fileOutputStream.br();
				}
				if (go && base.e)
				{
					new ipz81b(u).i();
					go = false;
				}
				gm = 1;
				this.f(0);
				h(0);
			}
			catch (Exception ex)
			{
				// Every opened stream, including the reader, is closed with close errors ignored
				// before a(ex) receives the original exception.
				try
				{
					if (fileInputStream != null)
					{
						fileInputStream.br();
					}
					if (compressorOutputStream != null)
					{
						compressorOutputStream.br();
					}
					if (fileOutputStream != null)
					{
						fileOutputStream.br();
					}
					if (archiveReader != null)
					{
						archiveReader.br();
					}
				}
				catch (Exception)
				{
				}
				this.a(ex);
			}
			finally
			{
				gm = 1;
			}
		}

		/// <summary>
		/// Writes a three-byte header, where the third byte 0x80+16 is checked by decompressUnix
		/// through method &amp; 128 and method &amp; 31, then LZW codes packed low bit first. The
		/// dictionary maps multi-byte strings, kept as chars, to their code as a decimal string.
		/// Single bytes have no entry and are emitted as their own value. Codes start at 257 and
		/// widen from 9 bits, no entries are added once 65536 codes exist, and no clear code is
		/// written.
		/// </summary>
		private void compressUnix()
		{
			if (localFile.Length == 0)
			{
				throw new ipz81x(115, "No files to compress.");
			}
			ipz81i fileOutputStream = base.h;
			if (fileOutputStream == null)
			{
				try
				{
					fileOutputStream = new ipz81f(u);
				}
				catch (IOException)
				{
					throw new ipz81x(112, "Unable to write to specified archive file.");
				}
			}
			ipz81i fileInputStream = base.i;
			if (fileInputStream == null)
			{
				try
				{
					fileInputStream = new ipz81g(localFile);
				}
				catch (IOException)
				{
					throw new ipz81x(111, "File " + localFile + " not found.");
				}
			}
			try
			{
				fileOutputStream.bk(unchecked((int)(0x1f)));
				fileOutputStream.bk(unchecked((int)(0x9d)));
				fileOutputStream.bk(0x80 + 16);
				int max_code_bits = 16;
				int n_bits = 9;
				int nextcode = 257;
				int block_maxcode = 512;
				string prefix = null;
				long from = 0L;
				long b = 0L;
				int bits_in = 0;
				Hashtable dictionary = new Hashtable();
				int character;
				while ((character = fileInputStream.ap()) != -1)
				{
					// E.g. when nextcode reaches 513, block_maxcode goes from 512 to 1024 and
					// n_bits from 9 to 10, before the next code is emitted.
					if (nextcode > block_maxcode && n_bits < max_code_bits)
					{
						n_bits++;
						block_maxcode *= 2;
					}
					// A non-null result extends prefix; otherwise prefix's code is emitted and
					// prefix plus the new byte becomes entry nextcode.
					if ((object)ipz81bs.a(dictionary, prefix + (char)character) != null)
					{
						prefix = prefix + (char)character;
					}
					else
					{
						if (prefix != null)
						{
							if (nextcode < (1 << max_code_bits))
							{
								ipz81bs.a(dictionary, prefix + (char)character, "" + nextcode);
								++nextcode;
							}
							if (prefix != null && ipz81bs.a(dictionary, prefix) != null)
							{
								b = long.Parse((string)ipz81bs.a(dictionary, prefix));
							}
							else
							{
								b = prefix[0];
							}
							// Each code sits above the bits_in bits still pending; e.g. four 9-bit
							// codes make 36 pending bits, so the low 32 go out as four bytes and 4
							// remain.
							b <<= bits_in;
							from |= b;
							bits_in += n_bits;
							if (bits_in > 32)
							{
								fileOutputStream.bt(a(from), 0, 4);
								from >>= 32;
								bits_in -= 32;
							}
							prefix = "" + (char)character;
						}
						else
						{
							prefix = "" + (char)character;
						}
					}
				}
				// Emits the code of the string still pending at end of input; empty input leaves
				// prefix null, so only the header is written.
				if (prefix != null)
				{
					if (ipz81bs.a(dictionary, prefix) != null)
					{
						b = long.Parse((string)ipz81bs.a(dictionary, prefix));
					}
					else
					{
						b = prefix[0];
					}
					b <<= bits_in;
					from |= b;
					bits_in += n_bits;
					if (bits_in > 32)
					{
						fileOutputStream.bt(a(from), 0, 4);
						from >>= 32;
						bits_in -= 32;
					}
				}
				// Writes the at most 32 remaining bits a byte at a time, padding the last partial
				// byte with zero bits.
				for (int i = 0; bits_in > 0 && i < 4; i++)
				{
					if (bits_in <= 0)
					{
						break;
					}
					byte aByte = (byte)(from & unchecked((long)(0x0ff)));
					fileOutputStream.bk(aByte);
					from >>= 8;
					bits_in -= 8;
				}
			}
			catch (IOException ioe)
			{
				throw new ipz81x(150, ioe.Message);
			}
			finally
			{
				try
				{
					// Same ownership rule as p for base.h; the input is closed whether it came
					// from base.i or was opened here.
					if (fileOutputStream != null && (base.h == null || gp))
					{
						fileOutputStream.br();
					}
					if (fileInputStream != null)
					{
						fileInputStream.br();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Keeps the low 32 bits, least significant byte first; e.g. 0x100000102 gives 02 01 00 00.
		/// </summary>
		internal static byte[] a(long value)
		{
			byte[] bytes = new byte[4];
			for (int i = 0; i < 4; ++i)
			{
				byte aByte = (byte)(value & unchecked((long)(0x0ff)));
				bytes[i] = aByte;
				value >>= 8;
			}
			return bytes;
		}

		/// <summary>
		/// Method 1 decodes the single LZW stream; otherwise h and i run for each entry while j
		/// reports more, and the reader is closed at the end with errors ignored.
		/// </summary>
		public void o()
		{
			aq();
			if (compressionMethod == 1)
			{
				decompressUnix();
			}
			else
			{
				openArchive();
				aq();
				while (j())
				{
					h();
					i();
				}
				try
				{
					if (archiveReader != null)
					{
						archiveReader.br();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Extracts the entry whose header h has loaded. A cancelled entry is read through and
		/// dropped, and a false result from b(...) drains the entry the same way, so its data is
		/// consumed before the next entry.
		/// </summary>
		public void i()
		{
			go = false;
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			if (base.i == null && u.Equals(""))
			{
				this.a(119, "A valid archive stream or filename must be specified.");
			}
			if (compressionMethod == 1)
			{
				this.decompressUnix();
				return;
			}
			try
			{
				s = 0L;
				t = new ipz81b(u).b();
				openArchive();
				h();
				gm = 3;
				bool[] cancel = new bool[1];
				this.a(entryIndex, cancel);
				if (cancel[0])
				{
					this.skipEntry(archiveReader, 0);
				}
				else
				{
					if (!hv.Equals(""))
					{
						new ipz81b(hv).c();
					}
					string filename = (hv.Length > 0) ? hv + localFile : localFile;
					if (!b(filename, entryName, archiveReader, archiveReader.e(), 0))
					{
						this.skipEntry(archiveReader, 0);
					}
				}
				// If go was set mid-entry, entryIndex is not advanced and these reader calls are
				// skipped.
				if (!go)
				{
					archiveReader.bq();
					archiveReader.g();
					f(entryIndex++);
					h(0);
				}
				gm = 1;
				// Lets the next h call load the following entry's header.
				headerParsed = false;
			}
			catch (Exception ex)
			{
				try
				{
					if (archiveReader != null)
					{
						archiveReader.br();
					}
				}
				catch (Exception)
				{
				}
				this.a(ex);
			}
			finally
			{
				gm = 0;
			}
		}

		/// <summary>
		/// s follows the reader's j() value rather than a byte sum, and the stream must be an
		/// ipz81cq or the cast throws.
		/// </summary>
		private void skipEntry(ipz81i stream, int unused)
		{
			int len;
			byte[] buf = new byte[ipz81a7.j];
			while ((len = stream.aq(buf, 0, buf.Length)) > 0 && !go)
			{
				s = ((ipz81cq)stream).j();
				h(0);
			}
		}

		/// <summary>
		/// Method 1 has no stored header: entry and local names both come from w(u), with a
		/// trailing .Z removed or .uncompressed added, so data.Z gives data and data gives
		/// data.uncompressed. Otherwise an available entry's comment, name and time are read, and
		/// localFile is set from defaultExtractedName.
		/// </summary>
		public void h()
		{
			string contentName;
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			if (base.i == null && u.Equals(""))
			{
				this.a(119, "A valid archive filename must be specified.");
			}
			try
			{
				if (headerParsed)
				{
					return;
				}
				if (compressionMethod == 1)
				{
					if (u.Equals(""))
					{
						return;
					}
					contentName = w(u);
					if (contentName.EndsWith(".Z"))
					{
						contentName = contentName.Substring(0, contentName.LastIndexOf(".Z"));
					}
					else
					{
						contentName = contentName + ".uncompressed";
					}
					entryName = contentName;
					localFile = contentName;
					headerParsed = true;
					return;
				}
				openArchive();
				if (j())
				{
					archiveReader.d();
					fileComment = archiveReader.b();
					entryName = archiveReader.f();
					localFile = defaultExtractedName();
					entryModified = archiveReader.e();
				}
				headerParsed = true;
			}
			catch (IOException ioe)
			{
				try
				{
					if (archiveReader != null)
					{
						archiveReader.br();
					}
				}
				catch (IOException)
				{
				}
				// A failed header read discards the reader so that the next call reopens the
				// archive.
				archiveReader = null;
				throw new ipz81x((Exception)ioe);
			}
		}

		/// <summary>
		/// A non-empty localFile wins; otherwise the name is built from u, ending in .zipped unless
		/// u passes the .gz test. Either way the result goes through w.
		/// </summary>
		private string defaultCompressedName()
		{
			string filename = u + ".zipped";
			if (!localFile.Equals(""))
			{
				filename = localFile;
			}
			else if (u.Length > 4)
			{
				if (ipz81bf.a(u, u.Length - 3).Equals(".gz"))
				{
					filename = ipz81bf.a(u, 0, u.Length - 3);
				}
			}
			return w(filename);
		}

		/// <summary>
		/// Fallback names include entryIndex so that unnamed entries of one archive differ, e.g. u
		/// + ".2.unzipped" for the third entry.
		/// </summary>
		private string defaultExtractedName()
		{
			string filename;
			filename = u + "." + entryIndex + ".unzipped";
			if (!entryName.Equals(""))
			{
				filename = entryName;
			}
			else if (u.Length > 4)
			{
				if (ipz81bf.a(u, u.Length - 3).Equals(".gz"))
				{
					filename = ipz81bf.a(u, 0, u.Length - 3) + "." + entryIndex;
				}
			}
			filename = w(filename);
			return filename;
		}

		/// <summary>
		/// Runs h first unless gm is 1, so localFile holds its derived name, then checks the header
		/// and decodes codes through LzwInputStreamHelper into hv + localFile.
		/// </summary>
		private void decompressUnix()
		{
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			if (u.Equals(""))
			{
				this.a(119, "A valid archive filename must be specified.");
			}
			if (gm != 1)
			{
				h();
			}
			ipz81i fileInputStream = null;
			ipz81i fileOutputStream = null;
			try
			{
				fileInputStream = new ipz81g(u);
				fileOutputStream = new ipz81f(hv + localFile);
			}
			catch (IOException)
			{
				throw new ipz81x(119, "Archive file " + u + " was not found.");
			}
			try
			{
				int firstByte = fileInputStream.ap();
				if (firstByte < 0)
				{
					throw new ipz81x(102, "Unable to read magic number");
				}
				int magic = (firstByte & 255) << 8;
				firstByte = fileInputStream.ap();
				if (firstByte < 0)
				{
					throw new ipz81x(102, "Unable to read magic number");
				}
				magic += (firstByte & 255);
				// (0x1f << 8) + 0x9d = 8093, the two bytes compressUnix writes first.
				if (magic != 8093)
				{
					throw new ipz81x(102, "Invalid input magic number was 0x.");
				}
				int method = fileInputStream.ap();
				if (method < 0)
				{
					throw new ipz81x(102, "Unable to read header");
				}
				// Bit 128 enables clear code 256 and bits 0-4 give the widest code; bits 5 and 6
				// must be clear.
				bool blockMode = (method & 128) > 0;
				int maxCodeSize = method & 31;
				if (maxCodeSize > 16)
				{
					throw new ipz81x(102, "Data compressed with " + maxCodeSize + " but can only handle 16.");
				}
				if ((method & 32) > 0)
				{
					throw new ipz81x(102, "Header extension bit set");
				}
				if ((method & unchecked((int)(0x40))) > 0)
				{
					throw new ipz81x(102, "Header bit 6 set");
				}
				int codeSize = 9;
				int maxCode = 512 - 1;
				// True while more input may come; once fill gets nothing it turns false, and the
				// loop continues only while buffered bits exceed one code.
				bool eof = true;
				byte[] prefix = null;
				byte[][] dictionary = new byte[1 << maxCodeSize][];
				int free_ent = blockMode ? 257 : 256;
				LzwInputStreamHelper @in = new LzwInputStreamHelper();
				while (eof || @in.bitsAvailable() > codeSize)
				{
					// Before widening, the reader skips to the end of the current group of eight
					// codes, then maxCode doubles, e.g. 511 to 1023 at 10 bits.
					if (free_ent > maxCode && codeSize < maxCodeSize)
					{
						@in.alignToCode(codeSize);
						@in.compact();
						++codeSize;
						maxCode = (1 + maxCode) * 2 - 1;
					}
					if (@in.needsData(codeSize))
					{
						eof = @in.fill(fileInputStream);
					}
					if (!eof && @in.bitsAvailable() == 0)
					{
						break;
					}
					int code = @in.readCode(codeSize);
					// Clear code: skip to the group boundary and restart with an empty table and
					// 9-bit codes, adding no entry.
					if (blockMode && code == 256)
					{
						@in.alignToCode(codeSize);
						@in.compact();
						dictionary = new byte[1 << maxCodeSize][];
						free_ent = 257;
						codeSize = 9;
						maxCode = 512 - 1;
						prefix = null;
						continue;
					}
					byte[] decodedString = null;
					// An unknown code above 255 after an earlier string is the entry being defined
					// right now, so previous AB decodes as ABA; any other case is a literal byte.
					if (code > 255 && dictionary[code] != null && dictionary[code].Length > 0)
					{
						decodedString = dictionary[code];
					}
					else if (prefix != null && code > 255)
					{
						decodedString = appendByte(prefix, prefix[0]);
					}
					else
					{
						byte[] bytes = new byte[1];
						bytes[0] = (byte)(code);
						decodedString = bytes;
					}
					fileOutputStream.ag(decodedString);
					// Each code after the first defines entry free_ent as the previous string plus
					// this output's first byte; a full table takes no more entries.
					if (prefix != null && free_ent < dictionary.Length)
					{
						dictionary[free_ent++] = appendByte(prefix, decodedString[0]);
					}
					prefix = decodedString;
				}
			}
			catch (IOException ioe)
			{
				throw new ipz81x((Exception)ioe);
			}
			finally
			{
				try
				{
					if (fileInputStream != null)
					{
						fileInputStream.br();
					}
					if (fileOutputStream != null)
					{
						fileOutputStream.br();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Unlike p, the output is opened with ipz81f(u, true), and the cancel check runs before
		/// anything is opened.
		/// </summary>
		public void g()
		{
			if (compressionMethod == 1)
			{
				throw new ipz81x(702, "Append is not supported by the UnixCompress compression method.");
			}
			if (u.Length == 0)
			{
				this.a(119, "A valid archive filename must be specified.");
			}
			if (ac())
			{
				this.a(125, "Component is busy.");
			}
			bool[] cancelend = new bool[1];
			this.a(0, cancelend);
			if (cancelend[0])
			{
				return;
			}
			ipz81i fileOutputStream = null;
			ipz81c1 compressorOutputStream = null;
			ipz81i fileInputStream = sourceStream;
			try
			{
				s = 0L;
				if (u != null && !u.Equals(""))
				{
					if (new ipz81b(u).d().Equals(fileInputStream != null ? ipz81ch.d : new ipz81b(
						localFile).d()))
					{
						this.a(112, "File cannot be compressed to itself.");
					}
				}
				if (fileInputStream == null)
				{
					t = new ipz81b(localFile).b();
				}
				else
				{
					t = fileInputStream.ao();
				}
				gm = 2;
				// Taken before opening, and -1 when u does not exist, so that a stop through go
				// can restore the earlier file.
				long originalLength = File.Exists(u) ? new FileInfo(u).Length : -1L;
				fileOutputStream = (u != null && !u.Equals("")) ? new ipz81f(u, true) : null;
				compressorOutputStream = new ipz81c1(fileOutputStream, gn, gr ? this : null);
				if (fileInputStream == null)
				{
					fileInputStream = new ipz81g(localFile);
				}
				if (entryName.Equals(""))
				{
					entryName = defaultCompressedName();
				}
				compressorOutputStream.b(fileComment);
				compressorOutputStream.a(entryName);
				if (sourceStream == null)
				{
					compressorOutputStream.a(new ipz81b(localFile).j());
				}
				((ipz81a8)compressorOutputStream).a(base.q);
				byte[] buf = new byte[ipz81a7.j];
				int len;
				while ((len = fileInputStream.aq(buf, 0, ipz81a7.j)) > 0 && !go)
				{
					s += len;
					if (!gr)
					{
						this.a((byte[])null, 0, u, s);
					}
					compressorOutputStream.bt(buf, 0, len);
					h(0);
				}
				fileInputStream.br();
				compressorOutputStream.br();
				fileOutputStream.br();
				if (go && base.e)
				{
					// Only the appended member is removed; the members already in the archive are kept.
					if (originalLength < 0) new ipz81b(u).i();
					else using (FileStream fs = new FileStream(u, FileMode.Open)) fs.SetLength(originalLength);
					go = false;
				}
				gm = 1;
				f(0);
			}
			catch (Exception ex)
			{
				try
				{
					if (fileInputStream != null)
					{
						fileInputStream.br();
					}
					if (compressorOutputStream != null)
					{
						compressorOutputStream.br();
					}
					if (fileOutputStream != null)
					{
						fileOutputStream.br();
					}
					if (archiveReader != null)
					{
						archiveReader.br();
					}
				}
				catch (Exception)
				{
				}
				this.a(ex);
			}
			finally
			{
				gm = 1;
			}
		}

		/// <summary>
		/// Builds a new array and leaves data unchanged, which matters because prefix and
		/// dictionary entries share arrays.
		/// </summary>
		private static byte[] appendByte(byte[] data, byte value)
		{
			byte[] bytes = new byte[data.Length + 1];
			for (int i = 0; i < data.Length; i++)
			{
				bytes[i] = data[i];
			}
			bytes[data.Length] = value;
			return bytes;
		}

		protected internal override void a4()
		{
		}
	}
}
