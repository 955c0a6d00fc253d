/*
 * Reads, builds, appends to and deletes from tar archives, optionally wrapped in gzip or bzip2,
 * using 512-byte headers with the name at 0, mode at 100, octal size at 124, octal modification
 * time at 136, checksum at 148, type flag at 156 and link name at 157. Reading goes through
 * ReadHeaders, which first expands compressed input into a temporary file named by ol, then walks
 * header blocks with NextHeaderOffset into the raw header list of and the entry list kv, which
 * share indexes. a8 writes the selected kv entries through WriteEntry into a file or stream, via a
 * compressor when one is enabled. Deleting and appending rewrite an uncompressed archive in place.
 * The stream oe is shared by all of these; a6, a7 and f close and reopen it, with savedModified
 * recording the file time so that headers are read again only when the file changed in between.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	/// <exclude/>
	internal class ipz82dm : ipz82bk, ipz82bu, ipz82bc, ipz82cd
	{

		/// <summary>
		/// When true, output goes through the gzip writer and input is expanded to a temporary tar
		/// before headers are read; deleting and appending are refused.
		/// </summary>
		private bool useGzip = false;

		/* internal */ internal ipz82bn oe;

		/* internal */ internal nsoftware.core.j2cs.ipz82i of;

		/// <summary>
		/// Returns the entry list kv, not the raw header list of.
		/// </summary>
		public  nsoftware.core.j2cs.ipz82i g() { return kv; }

		private bool useBzip2 = false;


		/// <summary>
		/// Passed unchanged to the bzip2 writer in a8; the "BlockSize" setting in be reads and
		/// changes it.
		/// </summary>
		private int blockSize = 9;



		/// <summary>
		/// Set by a6 for compressed archives so that a7 leaves the stream as it is and f still
		/// closes it.
		/// </summary>
		private bool skipReopen = false;


		private bool setFilePermissions = false;



		/* internal */ internal String ol = "";



		/// <summary>
		/// True between a6 closing oe and the next a7 or f, so f does not close it a second time.
		/// </summary>
		private bool streamSuspended = false;
 


		/// <summary>
		/// File modification time taken in a6; a7 and ArchiveChanged compare it with the current
		/// one to decide whether headers must be read again.
		/// </summary>
		private long savedModified = 0;


		/// <summary>
		/// Zero bytes written after the last entry by a8 and by appending; the default of 1024 is
		/// two empty 512-byte blocks, and a header block with an empty name is where ReadHeaders
		/// stops.
		/// </summary>
		private int extraNullBytes = 1024;

		/// <summary>
		/// Every file made by CreateTempFile, deleted in a4.
		/// </summary>
		private ArrayList tempFiles = new ArrayList();

		/// <summary>
		/// Set by the progress callbacks a9 and ba when i(0) throws, and rethrown by Decompress
		/// once the compressor returns.
		/// </summary>
		internal ipz82b m = null;

		/// <summary>
		/// Kept in fields while Decompress runs so that bc can forward to the running gzip or bzip2
		/// reader.
		/// </summary>
		internal ipz82a5 n = null;

		internal ipz82bf o = null;



		/// <summary>
		/// The owner is kept in k only if it is an ipz82ai; when it is not, a9 and ba raise no
		/// progress event.
		/// </summary>
		public ipz82dm(Object owner, Object config) : base(config) 
		{
			if (owner is ipz82ai)
			{
				k = (ipz82ai)owner;
			}
		}

		/// <summary>
		/// Errors from ad("") are swallowed so that the temporary files are still deleted.
		/// </summary>
		public override void a4(bool flag)
		{
			try
			{
				ad("");
			}
			catch (Exception )
			{


			}

			foreach (nsoftware.core.j2cs.ipz82f tempFile in tempFiles)
			{
				tempFile.j();
			}
			tempFiles.Clear();

		}

		public void a5(byte[] buffer, int offset, int count)
		{
			a(buffer, count, kt, s);
		}

		/// <summary>
		/// Reads bytes from the current position of oe up to the first zero byte and casts each one
		/// to a char, so names are read one byte per character; running out of input before the
		/// zero byte throws.
		/// </summary>
		private String ReadName()
		{
			
			String name = "" ;
			
			int value;
			
			while ((value = oe.e()) > 0)
			
			{
			
				name = name + (char) (byte) value;
			}
			
			

			if (value == -1)
			
				throw new IOException("Expected null character not found.");


			return name;
		}
		/// <summary>
		/// Seeks to position and parses length bytes as octal, skipping spaces and zero bytes
		/// wherever they fall; for example "0000144" followed by a zero byte gives 100, and any
		/// other character throws error 103.
		/// </summary>
		private long ReadOctal(long position, int length)
		{
			
			long result = 0L ;
			
			oe.a(position);


			int i = 0;
			
			
			while (i < length)
			
			{
				
				byte value = (byte) oe.e() ;
				if (value >= '0' && value <= '7')
				
				{
					result = result * 8 + (value - '0');
				}
				else if (value != ' ' && value != '\0')
				{
					throw new ipz82b(103, "A numeric field in the header contains non-numeric data.") ;
				}
				i ++;
			}
			
			
			return result;
		}
		/// <summary>
		/// Builds the octal digits by repeated division by 8, most significant first; 100 gives
		/// 100/8=12 r4, 12/8=1 r4, 1/8=0 r1, so "144".
		/// </summary>
		private String ToOctal(long value)
		{
			
			if (value == 0)
			
				return "0";
			
			
			String digits = "";
			while (value != 0)
			
			{
				
				long quotient = value / 8 ;
				
				digits = (value - quotient * 8) + digits;
				
				value = quotient;
			}

			return digits;
		}
		/// <summary>
		/// Finds the block after an entry's data, rounded up to 512; a header at 0 with 100 data
		/// bytes ends at 612 and the next header is at 1024. It returns -1 when that offset is at
		/// or past the end of oe.
		/// </summary>
		private long NextHeaderOffset(long offset, long size)
		{
			
			long next;
			
			long end = offset + 512 + size ;
			
			long remainder = end % 512 ;
			
			if (remainder == 0)
			
				next = end ;
			
			else
				next = end + (512 - remainder);

			if (next >= oe.f())
				return -1;
			
			
			return next;
		}
		/// <summary>
		/// Fills an 8-byte uid or gid field with spaces, a '0' at index 5 and a zero byte at index
		/// 7, so no numeric owner is written.
		/// </summary>
		private byte[] BlankOctalField(int length)
		{
			
			byte[] field = new byte [length] ;
			
			
			for (int i = 0 ; i < length ; i ++)
			
				field[i] = 0x20 ;
			
			field[length - 3] = (byte) '0' ;
			
			field[length - 1] = 0 ;
			
			return field;
		}
		/// <summary>
		/// Right-aligns the digits before a trailing space; 100 in 12 bytes gives eight spaces,
		/// "144", then a space. Values needing more than length-1 digits throw.
		/// </summary>
		private byte[] OctalField(long value, int length)
		{
			
			byte[] field = new byte[length];
			
			int i = 0;
			
			
			while (i < length - 1)
			
			{
				field[i] = 0x20 ;
				i ++;
			}
			
			
			field[length - 1] = 0x20 ;
			
			
			String digits = ToOctal(value) ;
			
			if (digits.Length > length - 1)
			
				throw new IOException("Value too large");
			
			
			Array.Copy(ipz82be.d(digits), 0, field, length - 1 - digits.Length, digits.Length);
			return field;
		}
		/// <summary>
		/// Lays out the checksum as up to six right-aligned octal digits followed by a zero byte
		/// and a space.
		/// </summary>
		private byte[] ChecksumField(long checksum)
		{
			
			byte[] field = new byte [8] ;
			
			int i = 0;
			
			
			while (i < 8)
			
			{
				field[i] = 0x20 ;
				i ++;
			}
			
			
			// The last two bytes stay a zero byte at index 6 and the space set by the loop at
			// index 7.
			field[6] = 0 ;
			
			
			String digits = ToOctal(checksum) ;
			
			if (digits.Length > 6)
			
				throw new IOException("Checksum too large");
			

			Array.Copy(ipz82be.d(digits), 0, field, 6 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Sums every header byte, adding 256 because the checksum field is still all zero here
		/// while tar counts it as eight spaces (8 × 32 = 256).
		/// </summary>
		internal long a(byte[] header)
		{
			
			long sum = 0L ;
			
			for (int i = 0 ; i < header.Length ; i ++)
			
				sum += header[i];
			
			return sum + 256 ;
		}
		/// <summary>
		/// Starts from a zeroed 512-byte block so unused name and link bytes stay zero and the
		/// checksum field counts as zero in a().
		/// </summary>
		private byte[] BuildHeader(ipz82c9 entry)
		{
			
			byte[] header = new byte [512] ;

			int i = 0;
			while (i < 512)
			{

				header[i] = 0;
				i ++;
			}


			byte[] name = ipz82be.d(entry.od);

			Array.Copy(name, 0, header, 0, name.Length);

			// entry.f must hold at least eight bytes; they are copied as the mode field without
			// conversion.
			Array.Copy(entry.f, 0, header, 100, 8);
			
			Array.Copy(BlankOctalField(8), 0, header, 108, 8);


			Array.Copy(BlankOctalField(8), 0, header, 116, 8);


			Array.Copy(OctalField(entry.c, 12), 0, header, 124, 12);
			
			// Entry times are in milliseconds, as ReadHeaders multiplies the stored value by 1000,
			// so dividing by 1000 stores seconds.
			Array.Copy(OctalField(entry.d / 1000, 12), 0, header, 136, 12);

			// Type flag '2' (50) with a link name marks a symlink, '1' (49) a hard link, '5' (53)
			// a directory; regular files keep the zero byte.
			if (!entry.g.Equals(""))
			{
				header[156] = 50;
				byte[] symlink = ipz82be.d(entry.g);
				Array.Copy(symlink, 0, header, 157, symlink.Length);
			}
			else if (!entry.h.Equals(""))
			{
				header[156] = 49 ;
				byte[] hardlink = ipz82be.d(entry.h) ;
				Array.Copy(hardlink, 0, header, 157, hardlink.Length);
			}
			else if (entry.i)
			
				header[156] = 53;
			
			


			// Must be computed last, after every other field is in place.
			long checksum = a(header) ;
			
			Array.Copy(ChecksumField(checksum), 0, header, 148, 8);

			return header;
		}

		/// <summary>
		/// Closes the archive stream before other work and records the file time; compressed
		/// archives are only marked with skipReopen because the stream reads the temporary tar.
		/// </summary>
		protected internal override void a6()
		{
			if (useGzip || useBzip2)
			{
				skipReopen = true;
				return;
			}

			if (kq == null)
			{
				oe.g();

				streamSuspended = true;
				savedModified = new ipz82f(kt).k() ;
			}
		}

		/// <summary>
		/// Closes oe unless a6 already did, and clears the saved time so a later ArchiveChanged
		/// compares against zero.
		/// </summary>
		protected internal void f()
		{
			
			if (!streamSuspended || skipReopen)
			{
				oe.g();
				skipReopen = false;
			}
			else
				streamSuspended = false;

			savedModified = 0;
		}

		/// <summary>
		/// Reopens the archive after a6. A caller stream is rewound instead, and compressed
		/// archives reopen the decompressed temporary file named by ol.
		/// </summary>
		protected internal override void a7()
		{
			streamSuspended = false;
			
			if (skipReopen)
			
			{
			}
			else if (!useGzip && !useBzip2 && kq != null)
			{
				oe.a(0L);
			}
			else
			{
				ipz82f archive = new ipz82f(useGzip || useBzip2 ? ol : kt);
				oe = new ipz82bn(archive, "r");
				// Headers are read again only when km is not 1 and the file time differs from the
				// one a6 saved; a failure closes the new stream before rethrowing.
				if (km != 1 && savedModified != archive.k())
				{
					try
					{
						ReadHeaders();
					}
					catch (IOException ex)
					{
						oe.g();
						throw ex;
					}
				}
			}
		}

		public void b(ipz82g stream)
		{
			kq = stream;
		}

		public void a(ipz82g stream)
		{
			kp = stream;
		}



		/// <summary>
		/// Tells the append path whether headers must be read again; it is always false while
		/// skipReopen is set.
		/// </summary>
		private bool ArchiveChanged()
		{
			
			if (skipReopen)
			
				return false ;
			
			
			return savedModified != new ipz82f(kt).k();
		}



		public bool e()
		{
			return useGzip;
		}



		/// <summary>
		/// Changing this while ai() reports busy raises error 125 through a(), as do the other
		/// setters below.
		/// </summary>
		public void c(bool value)
		{
			if (ai())
				
				a(125, "Component is busy.");
			
			useGzip = value;
		}



		public bool h()
		{
			return useBzip2;
		}



		public void a(bool value)
		{
			
			if (ai())
				
				a(125, "Component is busy.");
			
			useBzip2 = value;
		}



		public int i()
		{
			return blockSize;
		}



		public void c(int value)
		{
			if (ai())
				
				a(125, "Component is busy.");
			
			blockSize = value;
		}



		public bool j()
		{
			return setFilePermissions;
		}



		/// <summary>
		/// Only false is accepted; true throws error 131 because permissions cannot be applied
		/// here.
		/// </summary>
		public void b(bool value)
		{
			if (value)
				
				throw new ipz82b(131, "Tar permissions not supported in .NET.");
			

			setFilePermissions = value;
		}

		/// <summary>
		/// Writes one kv entry: its header, then for regular files the data padded to a multiple of
		/// 512. Bytes go to output when it is not null and also to a() when ks is set and no
		/// compression is used.
		/// </summary>
		private void WriteEntry(int index, ipz82g output)
		{
			ipz82aj item = (ipz82aj)kv.b(index);
			String path = item.j();

			ipz82c9 header = new ipz82c9();
			header.od = item.f();

			// Link entries get a header with size 0 and the current time and no data.
			if (!(item.c().Equals("") && item.g().Equals("")))
			
			{
				header.c = 0;
				header.d = ipz82a.a();
				header.g = item.c();
				header.h = item.g();

				byte[] linkHeader = BuildHeader(header);
				if (output != null)
				{
					output.o(linkHeader);

				}
				if (ks)
				
					a(linkHeader, linkHeader.Length, kt, s);
				
				
			}
			else
			{
				// The one-element array lets a(index, skip) change the skip decision computed by
				// a(path, index).
				bool[] skip = new bool[1] { a(path, index) };
				a(index, skip);
				if (skip[0])
				
					return;
				

				ipz82f file = new ipz82f(path);
				ipz82g source = item.e();

				byte[] permissions = item.i();
				if (permissions != null)
				{
					header.f = permissions;
				}
				
				// Directories are written with size 0 and the directory flag; a caller stream
				// takes its size from a2(); otherwise size and time come from the file on disk.
				if (file.l())
				{
					header.c = 0;
					header.a();
					header.i = true;
					header.d = file.k();
				}
				else if (source != null)
				{
					header.c = source.a2();
				}
				else
				{
					header.c = file.c();
					header.d = file.k();
				}

				// Negative times are written as 0 because OctalField only formats non-negative
				// values.
				if (header.d < 0)
				
					header.d = 0;
				

				item.c(header.c);
				item.d(header.c);

				// Checked after the sizes are recorded on the item, so a missing file still throws
				// before any header is written.
				if (source == null && !file.i())
				
					throw new ipz82b(111, "File not found: " + path);
				

				byte[] headerBytes = BuildHeader(header);
				
				if (output != null)
				{
					
					output.o(headerBytes);
				}
				
				
				if (!useGzip && !useBzip2 && ks)
				
					a(headerBytes, headerBytes.Length, kt, s);
				
				
				if (file.l())
				
					return ;
				


				byte[] buffer = new byte [ipz82b4.j];
				
				int read = 0;
				

				if (source == null)
				
					source = new nsoftware.core.j2cs.ipz82e(path);
				


				int padding = 0;
				long written = 0;
				

				// Copies in blocks of ipz82b4.j bytes until the source returns -1 or base.d is
				// set; s keeps the running byte count passed to a().
				while ((read = source.a0(buffer, 0, ipz82b4.j)) != -1 && !base.d)
				
				{
					s += read;
					if (!ks)
					
						a(null, 0, kt, s);

					else if (!useGzip && !useBzip2)
						a(buffer, read, kt, s);

					if (output != null)
					{
						written += read;
						// Padding is only computed while output is not null; after 1000 bytes it
						// is 512 - 1000 % 512 = 24.
						padding = (int) (512 - written % 512);
						output.b5(buffer, 0, read);
					}


					((ipz82dc) this).i(0);
				}

				source.b2();


				// An exact multiple of 512 gives 512 here, which needs no padding.
				if (padding == 512)
				
					padding = 0;
				

				byte[] paddingBytes = new byte [padding] ;

				int i = 0;
				while (i < padding)
				
				{
					paddingBytes[i] = 0;

					i ++;
				}
				

				if (output != null)
				{
					output.o(paddingBytes);
				}
				if (!useGzip && !useBzip2 && ks)
				
					a(paddingBytes, padding, kt, s);
				

				g(index);
			}

		}

		/// <summary>
		/// Gives the name stored inside the gzip wrapper: "a.tar.gz" and "a.tgz" both become
		/// "a.tar", other names get ".temp.tar" appended and an empty name becomes "temp.tar".
		/// </summary>
		private String TempTarName(String archiveName)
		{
			if (archiveName.Equals(""))
				return "temp.tar";

			String name = ab(archiveName) ;
			
			if (name.EndsWith(".tar.gz"))
			
				return ipz82be.a(name, 0, name.Length - 3);
			
			
			if (name.EndsWith(".tgz"))
			
				return ipz82be.a(name, 0, name.Length - 4) + ".tar";
			
			
			return name + ".temp.tar" ;
		}



		/// <summary>
		/// Deletes entries matching filter, but not kx, by copying every other entry's header and
		/// data into a temporary file and putting that file at the archive's path.
		/// </summary>
		public void b(String filter)
		{

			if (ai())
			
				a(125, "Component is busy.");
			
			
			if (useGzip)
			
				a(122, ".tar.gz files cannot be deleted from.");
			
			
			if (useBzip2)
			
				a(122, ".bz2 files cannot be deleted from.");
			

			try
			{

				base.d = false;

				// Headers are read fresh so offsets in of match the file before copying.
				bd();
				a7();

				km = 2 ;
				
				
				ipz82f tempFile = ipz82f.a("ipwz", "tmp");
				ipz82j writer = new ipz82j(tempFile);


				oe.a(0L);
				
				byte[] buffer = new byte [1024] ;
				
				
				for (int i = 0 ; i < kv.a() ; i ++)
				
				{
					long length;
					
					// Each span runs from one header to the next, taken as the difference of data
					// offsets; the last one runs from its header (data offset minus 512) to the
					// end of the file, trailing zero blocks included.
					if (i == of.a() - 1)
					
						length = oe.f() - ((ipz82c9) of.c(i)).b + 512;
					
					else
						length = ((ipz82c9) of.c(i + 1)).b - ((ipz82c9) of.c(i)).b;

					String name = ((ipz82aj) kv.b(i)).f() ;
					
					// Entries that match filter but also match kx are kept.
					bool remove = a(name, filter, false) && !a(name, kx, false) ;

					if (remove)
					
						oe.a((int) length);
					
					else
					{
						int remaining = (int) length ;
						
						while (remaining > 0 && !base.d)
						
						{
							int count = remaining < 1024 ? remaining : 1024 ;
							
							oe.b(buffer, 0, count);

							writer.b5(buffer, 0, count);

							remaining -= count;
							((ipz82dc) this).i(0);
						}
						
						
						
						// When base.d is set mid-copy the temporary file is deleted and the
						// archive is left untouched.
						if (base.d)
						
						{
							writer.b2();
							tempFile.j();
							
							base.d = false;
							km = 1;
							return ;
						}
					}
				}
				
				
				writer.b2();
				f();

				// The original is deleted and tempFile.a is given its path, then the file there is
				// reopened and headers are read again.
				new ipz82f(kt).j();
				tempFile.a(new ipz82f(kt));
				oe = new ipz82bn(kt, "r");

				km = 1;
				bd();
			}
			catch (IOException ex)
			{
				base.a(ex);
			}
		}



		/// <summary>
		/// Appends one file under entryName to an uncompressed archive: it finds where the trailing
		/// zero blocks start, cuts the file there and writes the new header, data, padding and
		/// extraNullBytes zeros.
		/// </summary>
		public void b(String fileName, String entryName)
		{

			if (ai())
			
				a(125, "Component is busy.");
			
			
			if (useGzip)
			
				a(121, ".tar.gz files cannot be appended to.");
			
			

			if (useBzip2)
			
				a(121, ".bz2 files cannot be appended to.");
			

			base.d = false;
			
			try
			{
				this.s = 0;
				this.t = new ipz82f(fileName).c() ;

				// Headers are reread when not already loaded or when the file changed, since the
				// last entry's offsets are needed below.
				if (km != 1 || ArchiveChanged())
				
					bd();
				

				km = 2;

				
				oe = new ipz82bn(kt, "rw");
				ipz82c9 header = new ipz82c9();
				header.od = entryName;
				ipz82f source = new ipz82f(fileName);
				header.d = source.k();
				if (header.d < 0)
					header.d = 0;
				// When y(fileName) is true the entry is written as a directory with size 0 and no
				// data.
				if (y(fileName))
				{
					header.c = 0;
					header.i = true;
				}
				else
					header.c = source.c();
				if (!new ipz82f(fileName).i())
					throw new ipz82b(111, "File not found: " + fileName);

				
				byte[] headerBytes = BuildHeader(header);

				// Scans back from the end for the last nonzero byte; an all-zero file leaves
				// position at -1, which the rounding below turns into 0.
				long position = oe.f();
				while (--position >= 0L)
				
				{
					oe.a(position);
					if (oe.c() != 0)
					
						break;
				}
				
				// Rounds up to the block after that byte, but not before the end of the last entry's
				// padded data. Example: last data byte at 1100 gives 1536. The file is then cut to that
				// length.
				position = (position + 512) / 512 * 512;
				if (of != null && of.a() > 0)
				{
					ipz82c9 last = (ipz82c9) of.c(of.a() - 1);
					long dataEnd = (last.b + last.c + 511) / 512 * 512;
					if (position < dataEnd)
						position = dataEnd;
				}
				// The cut drops the old end-of-archive zero blocks so the new header takes their
				// place.
				oe.b(position);



				oe.a(position);
				oe.a(headerBytes);
				
				if (ks)
				
					a(headerBytes, headerBytes.Length, kt, s);
				
				
				
				if (y(fileName))
				{
					oe.a(new byte [extraNullBytes]);
					f();
					km = 0;
					bd();
					return ;
				}
				


				ipz82e reader = new ipz82e(fileName);
				byte[] buffer = new byte [ipz82b4.j];
				
				int read = 0;
				while ((read = reader.a0(buffer, 0, ipz82b4.j)) != -1 && !base.d)
				
				{
					
					s += read;
					
					if (ks)
					
						a(buffer, read, kt, s);
					else
						a(null, 0, kt, s);



					oe.a(buffer, 0, read);
					((ipz82dc) this).i(0);
				}
				reader.b2();


				// When base.d is set the file is cut back to position, removing the header just
				// written.
				if (base.d)
				
				{
					oe.b(position);
					f();
					
					km = 0;
					return ;
				}
				
				
				// A 1000-byte file needs 24 padding bytes; the extraNullBytes zeros follow in the
				// same write, but only the padding count goes to a().
				int padding = (int) (512 - source.c() % 512) ;
				if (padding == 512)
				
					padding = 0;
				

				byte[] nulls = new byte [padding + extraNullBytes] ;
				
				int i = 0;
				while (i < padding + extraNullBytes)
				
				{
					nulls[i] = 0;
					i ++;
				}

				oe.a(nulls);

				if (ks)
				
					a(nulls, padding, kt, s);
				

				f();
				km = 0;
				bd();


			}
			catch (IOException ex)
			{
				a(ex);
			}
			finally
			{
				// Any exit without km at 1 leaves it at 0, including after an exception.
				if (km != 1)
					km = 0;
			}
		}



		/// <summary>
		/// Writes every kv entry whose kw flag is set into a new archive, either the stream kp or
		/// the file kt, through a gzip or bzip2 writer when enabled.
		/// </summary>
		public override void a8()
		{
			
			if (ai())
			
				a(125, "Component is busy.");
			

			ipz82g output = null;
			try
			{
				if (!u())
					return;

				km = 2;


				// With no kp and an empty kt the target is null, so entries are still walked and
				// reported through a() but nothing is written.
				ipz82g target;
				if (kp != null)
				
					target = kp;

				else
					target = kt.Equals("") ? null : new ipz82j(kt);


				if (useGzip)
				{
					// The compressor gets this object as its progress listener only when ks is
					// set, so a9 and ba are called just in that case.
					output = new ipz82ee(target, ((ipz82b4)this).c, ks ? this : null);
					((ipz82ee) output).a(TempTarName(kt));
					((ipz82ee) output).a(kp != null ? kn : true);

				}
				else if (useBzip2)
				{
					output = new ipz82cv(target, blockSize, ks ? this : null);
					((ipz82cv) output).a(kp != null ? kn : true);

				}
				else
					output = target;


				for (int i = 0 ; i < kv.a() ; i ++)
				
					if (kw[i] && !base.d)
						WriteEntry(i, output);




				if (extraNullBytes > 0 && output != null)
				
				{
					byte[] nulls = new byte [extraNullBytes] ;
					
					int j = 0;
					while (j < extraNullBytes)
					
					{
						nulls[j] = 0;
						j++;
					}

					output.b5(nulls, 0, extraNullBytes);
				}
				
				
				// A caller's uncompressed stream kp is closed only when kn is set; files and
				// compressor wrappers are always closed.
				if ((useGzip || useBzip2 || kp == null || kn) && output != null)
				{
					output.b2();
				}


			}
			catch (IOException ex)
			{
				try
				{
					if ((useGzip || useBzip2 || kp == null || kn) && output != null)
					{
						output.b2();
					}
				}
				catch (Exception  )
				{
					// Ignore this exception while going down.
				}

				a(ex);
			}
			finally
			{
				km = 0;
			}

			// After an exception or when base.d is set, the partly written file at kt is deleted,
			// ignoring any error, and af() is called.
			if (base.d)
			
			{
				try
				{
					new ipz82f(kt).j();
				}
				catch (Exception  )
				{
					// Ignore
				}

				af();
			}

		}



		/// <summary>
		/// Progress callback from the compressor: forwards to the owner and then calls i(0),
		/// storing any ipz82b it throws in m instead of letting it cross the compressor.
		/// </summary>
		public void a9(long bytesDone, int percent)
		{
			if (k != null)
				k.ar(null, "", bytesDone, percent);
			
			try
			{
				((ipz82dc) this).i(0);
			}
			catch (ipz82b error)
			{
				
				m = error;
			}
		}



		public void ba(long bytesDone, int percent)
		{
			
			if (k != null)
				k.ar(null, "", bytesDone, percent);
			
			try
			{
				((ipz82dc) this).i(0);
			}
			catch (ipz82b error)
			{
				
				m = error;
			}
		}

		/// <summary>
		/// Records each temporary file so a4 can delete it.
		/// </summary>
		private ipz82f CreateTempFile(String prefix, String suffix)
		{
			ipz82f tempFile = ipz82f.a(prefix, suffix);
			tempFiles.Add(tempFile);
			return tempFile;
		}

		protected internal override void bb()
		{
			kv.Add(new ipz82aj());
		}

		/// <summary>
		/// Expands a gzip or bzip2 archive from kq, or from the file kt, into a new temporary file
		/// whose path is kept in ol for ReadHeaders and a7.
		/// </summary>
		private void Decompress()
		{

			ipz82f tempFile = CreateTempFile("tmp", ".tmp");


			ol = tempFile.e();
			m = null;

			
			// A caller stream kq takes precedence over the file path kt.
			ipz82g source = kq;
			if (source == null)
			
				source = new ipz82e(kt);
			

			if (useGzip)
			{
				ipz82dd gzipHandler = new ipz82dd(this);
				
				n = new ipz82a5(gzipHandler, this);
				n.b(source);
				n.g();
				n.e(ol);
				n.h();
				n.ad("");
				n = null;
			}
			else if (useBzip2)
			{
				ipz82bb bzip2Handler = new ipz82bb(this);

				o = new ipz82bf(bzip2Handler, this);
				o.b(source);
				o.e();
				o.c(ol);
				o.f();
				o.ad("");
				o = null;
			}


			// An error caught by a9 or ba during expansion is raised here, after the reader has
			// finished.
			if (m != null)
			
			{
				throw m;
			}

		}

		public override void bc()
		{
			base.bc();
			

			if (n != null)
				n.bc();
			

			if (o != null)
				o.bc();
			

		}

		/// <summary>
		/// Fills of with one header per entry and rebuilds kv from it, so indexes in both lists
		/// match.
		/// </summary>
		private void ReadHeaders()
		{
			long offset = 0;
			

			if (useGzip || useBzip2)
			
			{
				Decompress();
				
				if (base.d)
				
					return ;
				

				oe = new ipz82bn(ol, "r");
			}
			else if (kq != null)
			
				oe = new ipz82bn(kq);
			
			else
				oe = new ipz82bn(kt, "r");
			

			of = new ipz82i();


			// An empty archive skips the loop and leaves both lists empty.
			if (oe.f() == 0)
			
				offset = -1;
			
			while (offset != -1)
			
			{
				ipz82c9 header = null;
				try
				{
					header = ReadHeader(offset);
				}
				catch (ipz82b error)
				{
					a(error.b(), error.a(), of.a(), "");
				}
				
				// A header that is empty or failed to parse is reported through a() and the next
				// block is tried once; two such blocks in a row end the scan.
				if (header == null && (offset = NextHeaderOffset(offset, 0)) != -1)
				{
					try
					{
						header = ReadHeader(offset);
					}
					catch (ipz82b error)
					{
						a(error.b(), error.a(), of.a(), "");
					}
				}
				
				if (header == null)
				
					break;
				

				of.Add(header);
				
				offset = NextHeaderOffset(offset, header.c);
			}
			
			
			
			// Header times are seconds, so they are multiplied by 1000 before being turned into
			// the entry's date.
			kv.Clear();
			for (int i = 0 ; i < of.a() ; i ++)
			{
				ipz82c9 entry = (ipz82c9) of.b(i) ;

				kv.Add(new ipz82aj());

				((ipz82aj) kv.b(i)).a(nsoftware.core.j2cs.ipz82o.a(entry.d * 1000));
				((ipz82aj) kv.b(i)).h(aa(entry.od));
				((ipz82aj) kv.b(i)).d(ac(entry.od));
				((ipz82aj) kv.b(i)).c(entry.c);
				((ipz82aj) kv.b(i)).d(((ipz82aj) kv.b(i)).a());
				((ipz82aj) kv.b(i)).a(0);
				((ipz82aj) kv.b(i)).b(entry.f);
				((ipz82aj) kv.b(i)).f(entry.g);
				((ipz82aj) kv.b(i)).e(entry.h);
			}


		}


		/// <summary>
		/// Returns null for a block whose name is empty. Link names are read byte by byte from
		/// offset 157 until a zero byte; other entries take their mode from offset 100.
		/// </summary>
		private ipz82c9 ReadHeader(long offset)
		{
			oe.a(offset);




			ipz82c9 header = new ipz82c9();
			
			// b is the data offset, used by bf to read the contents and by deletion to measure
			// each entry's span.
			header.b = offset + 512;
			header.od = ReadName();
			

			if (header.od.Equals(""))
			
				return null ;
			

			header.c = ReadOctal(offset + 124, 12);
			
			header.d = ReadOctal(offset + 136, 12);
			
			header.e = ReadOctal(offset + 148, 8);
			
			oe.a(offset + 156);

			// Reading the flag leaves the stream at 157, where the link name starts.
			byte type = oe.c();
			
			


			if (type == '2')
			
			{
				ipz82ac symlink = new ipz82ac();
				while ((type = oe.c()) > 0)
					symlink.b(type);

				header.g = ipz82be.b(symlink.a());
			}
			
			
			else if (type == '1')
			
			{
				ipz82ac hardlink = new ipz82ac();
				while ((type = oe.c()) > 0)
					hardlink.b(type);

				header.h = ipz82be.b(hardlink.a());
			}
			
			
			else
			
			{
				// Only flag '5' marks a directory; any other flag, including a zero byte, is read
				// as a regular file.
				header.i = type == '5';

				oe.a(offset + 100);

				if (oe.b(header.f, 0, 8) < 8)
					throw new ipz82b(103, "Unable to read Tar headers.");
			}


			return header;
		}


		/// <summary>
		/// Checks that an archive stream or an existing file is given, then reads all headers and
		/// closes the archive; on IOException kv is emptied before the error is reported.
		/// </summary>
		public override void bd()
		{
			base.d = false;

			if (ai())
			{
				a(125, "Component is busy.");
			}

			if (kq == null && kt.Equals(""))
			{
				a(119, "A valid archive filename must be specified.");
			}

			if (kq == null && !new ipz82f(kt).i())
			{
				a(119, "Archive does not exist. Please specify a valid archive filename.");
			}

			try
			{
				if (oe != null)
				{
					f();
				}
				km = 1;
				base.d = false;

				this.ReadHeaders();
				f();
			}
			catch (IOException ex)
			{
				kv.Clear();
				ak();
				a(ex);
			}
		}

		/// <summary>
		/// Handles the named settings: when setting.b() is true the current value is returned as
		/// text, otherwise the value is applied through the matching setter and "" is returned.
		/// Unknown names go to the base class.
		/// </summary>
		protected internal override String be(ipz82c3 setting)
		{

			if (setting.a("setfilepermissions"))
			{
				if (setting.b())
					return "" + j();
				
				
				b(setting.h());
				return "";
			}


			if (setting.a("writetoprogressevent"))
			{
				if (setting.b())
					return "" + al();
				
				
				i(setting.h());
				return "";

			}


			if (setting.a("extranullbytes"))
			{
				if (setting.b())
					return "" + extraNullBytes;
				
				
				// Set directly, so unlike the other settings here it is not refused while ai()
				// reports busy.
				extraNullBytes = setting.g();

				return "";

			}

			if (setting.a("UseBzip2Compression"))
			{
				if (setting.b())
					return "" + h();
				
				
				a(setting.h());
				return "";

			}

			if (setting.a("BlockSize"))
			{
				if (setting.b())
					return "" + i();
				
				
				c(setting.g());
				return "";

			}

			return base.be(setting);
		}

		/// <summary>
		/// Compares full paths with a trailing separator, ignoring case, so "out2" is not inside
		/// "out" and "out/../x" resolves outside it; any exception counts as outside.
		/// </summary>
		private bool IsWithinFolder(String folder, String path)
		{
			try
			{
				String separator = Path.DirectorySeparatorChar.ToString();
				String root = Path.GetFullPath(folder.Length == 0 ? "." : folder);
				if (!root.EndsWith(separator))
					root += separator;
				String full = Path.GetFullPath(path.Length == 0 ? "." : path);
				if (!full.EndsWith(separator))
					full += separator;
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception )
			{
				return false;
			}
		}

		private void ApplyPermissions(int index)
		{
			throw new ipz82b(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>
		/// Extracts one entry under the folder ku: paths resolving outside it are reported as error
		/// 113, directories are created, links are reported as unsupported, and file data is read
		/// from oe starting at header.b for header.c bytes.
		/// </summary>
		protected internal override void bf(int index)
		{

			ipz82c9 header = (ipz82c9) of.c(index);

			if (!IsWithinFolder(ku, ku + ((ipz82aj) kv.b(index)).j()))
			{
				a("The entry path points outside the extraction directory.",
						      113, index, header.od);
				return;
			}
			
			if (header.i)
			{
				String path = ku + ((ipz82aj) kv.b(index)).j();

				ipz82f directory = new ipz82f(path);
				directory.d();

				if (!directory.l())
					a(113, "Failed to create necessary directories.");
			}
			else if (header.g.Length > 0)
			
				a("The current file is a symlink, and extracting " +
						      "symlinked files is not supported on the current " +
						      "platform.", 134, index, header.od);
			
			
			else if (header.h.Length > 0)
				
				a("The current file is a hardlink, and extracting " +
						      "hardlinked files is not supported on the current " +
						      "platform.", 135, index, header.od);
			
			
			else
			{
				ipz82c8 reader = new ipz82c8(oe, header.b, header.c);

				a(((ipz82aj) kv.b(index)).j(), ((ipz82aj) kv.b(index)).f(),
						  reader, header.d * 1000, index);
			}


			// ApplyPermissions always throws error 131.
			if (setFilePermissions)
				ApplyPermissions(index);
		}

		/// <summary>
		/// Closes the archive stream if open and drops the raw header list.
		/// </summary>
		protected internal override void bg()
		{
			
			if (oe != null)
				f();
			

			of = null;
		}
	}
}
